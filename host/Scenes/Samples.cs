// Scene 7 "Samples": the effect and UI samples.
using System.Collections.Generic;
using CarRacing;
using Confetti2;
using EpicToonFX;
using SlidingPuzzle;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        static void BuildSamples()
        {
            var canvas = Build.Obj("Canvas", null, 640, 360, 1280, 720);
            canvas.AddComponent<Canvas>();

            var rotator = Build.Add<Rotator>("Rotator");
            // The curve goes from 1 at time 0 to 3 at time 2.
            rotator.curve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(2, 3));
            rotator.speed = 1f;

            var tilted = Build.Obj("Tilted");
            // The parent is tilted 45° about z, so its local axes differ from the world axes.
            tilted.transform.rotation = Quaternion.Euler(0, 0, 45);
            var local = Build.Add<ETFXRotation>("Local Rotation", tilted.transform);
            local.rotateVector = new Vector3(0, 90, 0);
            local.rotateSpace = ETFXRotation.spaceEnum.Local;
            // The two rotators share rotateVector and differ only in rotateSpace, so the tilt
            // above is what makes their spins differ.
            var world = Build.Add<ETFXRotation>("World Rotation", tilted.transform);
            world.rotateVector = new Vector3(0, 90, 0);
            world.rotateSpace = ETFXRotation.spaceEnum.World;

            var audio = Build.Add<AudioSource>("Pitch Randomizer");
            audio.gameObject.AddComponent<ETFXPitchRandomizer>();

            var skyDropdown = Build.Add<Dropdown>("Skybox Dropdown", canvas.transform, -400, 250, 200, 40);
            skyDropdown.options = new List<Dropdown.OptionData> { new Dropdown.OptionData("Day"), new Dropdown.OptionData("Sunset"), new Dropdown.OptionData("Night") };
            var changer = skyDropdown.gameObject.AddComponent<SkyboxChanger>();
            // Skybox order matches the option order, so option 0 "Day" lines up with "Day Skybox".
            changer.Skyboxes = new[] { Build.Material("Day Skybox"), Build.Material("Sunset Skybox"), Build.Material("Night Skybox") };
            // The listener drops the chosen index and calls ChangeSkybox, which reads the state
            // itself.
            skyDropdown.onValueChanged.AddPersistentListener(_ => changer.ChangeSkybox());

            var sample = Build.Add<DropdownSample>("Dropdown Sample", canvas.transform, 0, 250, 300, 60);
            var plain = Build.Add<TMP_Dropdown>("Dropdown", sample.transform, -100, -60, 180, 40);
            plain.options = new List<TMP_Dropdown.OptionData> { new TMP_Dropdown.OptionData("A"), new TMP_Dropdown.OptionData("B"), new TMP_Dropdown.OptionData("C") };
            var withPlaceholder = Build.Add<TMP_Dropdown>("Dropdown With Placeholder", sample.transform, 100, -60, 180, 40);
            withPlaceholder.options = new List<TMP_Dropdown.OptionData> { new TMP_Dropdown.OptionData("X"), new TMP_Dropdown.OptionData("Y") };
            withPlaceholder.placeholder = Build.Add<TextMeshProUGUI>("Placeholder", withPlaceholder.transform);
            // −1 is not an option index, so no option starts selected.
            withPlaceholder.value = -1;
            var text = Build.Add<TextMeshProUGUI>("Text", sample.transform, 0, -120, 300, 60);
            // The strings must match the names of DropdownSample's members exactly.
            Build.Set(sample, "text", text);
            Build.Set(sample, "dropdownWithoutPlaceholder", plain);
            Build.Set(sample, "dropdownWithPlaceholder", withPlaceholder);
            Build.Button("Show Button", sample.transform, 0, -180, sample.OnButtonClick);

            Build.Add<TargetFrameRate>("Target Frame Rate");
            var timeSlider = Build.Add<Slider>("Time Slider", canvas.transform, 400, 250, 200, 30);
            // 1 is the top of a new Slider's default 0–1 range.
            timeSlider.value = 1f;
            timeSlider.gameObject.AddComponent<Confetti2TimeSlider>();

            var gate = Build.Add<SplashSceneController>("Splash Scene Controller");
            var parental = Build.Obj("Parental Gate", canvas.transform, 0, 0, 600, 400);
            Build.Button("Continue", parental.transform, 0, -100, gate.TurnOnSplash);
            var splash = Build.Obj("Splash", canvas.transform, 0, 0, 600, 400);
            Build.Add<Image>(splash).sprite = Build.Art("Splash Logo");
            // The gate object and the splash object go into the controller's lists; Continue calls
            // TurnOnSplash. Neither panel is hidden by this builder.
            gate.parentalObjs.Add(parental);
            gate.splashObjs.Add(splash);

            var confetti = Build.Prefab("Confetti").AddComponent<ParticleSystem>();
            var panel = Build.Obj("Success Panel", canvas.transform, 0, -200, 400, 200);
            var fx = panel.AddComponent<PanelShowFX>();
            // The panel's CanvasGroup, a scale root the size of the panel, the confetti prefab and
            // the panel's RectTransform are given to PanelShowFX by name.
            Build.Set(fx, "panel", panel.AddComponent<CanvasGroup>());
            var scaleRoot = Build.Obj("Scale Root", panel.transform, 0, 0, 400, 200);
            Build.Set(fx, "scaleRoot", scaleRoot.transform);
            Build.Set(fx, "confettiPrefab", confetti);
            Build.Set(fx, "confettiTarget", (RectTransform)panel.transform);
            // Show Panel is a child of the canvas, not of the panel, so it stays clickable after
            // the panel is hidden below.
            Build.Button("Show Panel", canvas.transform, 500, -300, fx.Show);
            panel.SetActive(false);
        }
    }
}
