// XGlobal names LitJson by its old namespace; the package's types come in through the global
// using of LitJson in Game.csproj.
namespace LitJsonX { }
