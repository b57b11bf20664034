// Scene 4 "Temple": the finished Solomon temple, seen through its camera, with a zoom slider.
using Learning;
using Unity.Cinemachine;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        static void BuildTemple()
        {
            // Tagged MainCamera so that Camera.main finds it; this is the camera that the
            // Cinemachine camera set up below drives.
            Build.Obj("Main Camera").AddComponent<Camera>().tag = "MainCamera";
            Build.Add<InputController>("Input Controller");
            Build.Add<MeshRenderer>("Solomon Temple").sharedMaterials = new[] { Build.Material("Stone"), Build.Material("Gold") };

            var cam = Build.Add<CinemachineCamera>("Temple Camera");
            cam.transform.position = new Vector3(0, 3, -12);
            // Priority 10 ranks this camera above any Cinemachine camera left at the default
            // priority of 0.
            cam.Priority = 10;
            cam.Lens.FieldOfView = 60f;
            var temple = Build.Add<SolomonTempleController>("Solomon Temple Controller");
            // Fills the controller's private serialized camera field by its name; the zoom UI
            // reaches the camera through SolomonTempleController.
            Build.Set(temple, "_cinemachineFreeLook", cam);

            var canvas = Build.Obj("Canvas", null, 640, 360, 1280, 720);
            canvas.AddComponent<Canvas>();
            var zoom = Build.Add<Slider>("Zoom Slider", canvas.transform, 580, 0, 30, 300);
            var ui = canvas.AddComponent<SolomonTempleUIController>();
            // The slider is wired to the UI controller by field name. The 60 maximum matches the
            // lens field of view set above, so the view starts at the top of the zoom range.
            Build.Set(ui, "_slider", zoom);
            Build.Set(ui, "_camZoomMaxValue", 60f);
            Build.Set(ui, "_camZoomMinValue", 20f);
        }
    }
}
