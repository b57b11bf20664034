// Scene 1 "Main": the shop (BuildMainShop) and the map (BuildMainMap) share one scene.
using UnityEngine;

namespace Host
{
    public static partial class Scenes
    {
        static void BuildMain()
        {
            var canvas = Build.Obj("Canvas", null, 640, 360, 1280, 720);
            canvas.AddComponent<Canvas>();
            Build.Add<Learning.InputController>("Input Controller");
            BuildMainShop(canvas.transform);
            BuildMainMap(canvas.transform);
        }

        static partial void BuildMainShop(Transform canvas);
        static partial void BuildMainMap(Transform canvas);
    }
}
