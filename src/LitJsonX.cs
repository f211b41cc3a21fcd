// LitJson's old namespace; its types come in through the global using in Game.csproj.
namespace LitJsonX { }
