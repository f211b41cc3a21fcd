// Every scene other than "Garage" is a race scene: the race itself is not in this code, only what the
// loading screen and the race start use: the race camera (XCarCamera, the main camera), RaceScene, the
// AudioPlayer, the race's button input and a label with the scene name.
using UnityEngine;
using static SceneKit;

static class RaceBuilder
{
    public static void Build(string scene)
    {
        Begin();
        Audio("Tap");
        GameObject cam = Obj(null, "Main Camera");
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        cam.AddComponent<XCarCamera>();
        Obj(null, "RaceScene").AddComponent<RaceScene>();
        GameObject input = Obj(null, "Input");
        input.AddComponent<XCarButtonInput>();
        input.AddComponent<XInputDevice>();
        Label(CanvasRoot("RaceCanvas").transform, "Scene", scene);
    }
}
