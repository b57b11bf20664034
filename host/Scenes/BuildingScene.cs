// Scene 2 "BuildingScene": the temple model's slots, the camera that orbits it, the pieces panel
// (one TempleElementUI per SolomonTemple piece), the placement popups and the welcome tutorial.
using System.Collections.Generic;
using Learning;
using RTLTMPro;
using TMPro;
using Unity.Cinemachine;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// Builds scene 2 from nothing: cameras, the temple slots, the controller that links them
        /// to the shop items, and the canvas with its panel, popups and tutorial; objects are made
        /// before the fields that refer to them are set.
        /// </summary>
        static void BuildBuildingScene()
        {
            // The MainCamera tag makes this the camera Camera.main returns.
            Build.Obj("Main Camera").AddComponent<Camera>().tag = "MainCamera";
            Build.Add<InputController>("Input Controller");

            // The temple model: hidden slots named after the pieces' prefabs, facing the camera.
            var temple = Build.Obj("Solomon Temple");
            var stone = Build.Material("Stone");
            var gold = Build.Material("Gold");
            var slots = new List<BuildingElement>();
            // Three slots, all with part index 0, named like the temple's first three pieces in
            // ShopItems; "Outer Wall (1)" gets no slot.
            foreach (var (name, part, x, y) in new[] { ("Pillar", 0, -3f, 0f), ("Gate", 0, 0f, -2f), ("Altar", 0, 0f, 2f) })
            {
                var slot = Build.Obj(name, temple.transform);
                slot.transform.localPosition = new Vector3(x, y, 0);
                slot.layer = LayerMask.NameToLayer("BuildingElement");
                // All three slots share the same two material objects, so a change to one material
                // shows on every slot.
                slot.AddComponent<MeshRenderer>().sharedMaterials = new[] { stone, gold };
                // Each slot gets a 1 by 2 by 1 box collider so raycasts can hit it.
                slot.AddComponent<BoxCollider>().size = new Vector3(1, 2, 1);
                var element = slot.AddComponent<BuildingElement>();
                element.partIndex = part;
                slots.Add(element);
            }

            // The camera orbits the focus at its distance; the slider sets the focus height.
            var focus = Build.Obj("Camera Focus");
            var cam = Build.Add<CinemachineCamera>("Building Camera");
            // With the focus at the origin and the camera at z -10, the starting gap equals the
            // orbit distance of 10 set below.
            cam.transform.position = new Vector3(0, 0, -10);
            cam.Priority = 10;
            var orbit = cam.gameObject.AddComponent<BuildingCamera>();
            orbit.focusedObject = focus.transform;
            orbit.distance = 10f;
            orbit.minY = 0f;
            orbit.maxY = 4f;

            // The canvas sits at half of 1280 by 720, so a child at 0,0 is in the middle and x
            // runs from -640 to 640; e.g. the slider at x 580, 30 wide, ends at 595, 45 short of
            // the right edge.
            var canvas = Build.Obj("Canvas", null, 640, 360, 1280, 720);
            canvas.AddComponent<Canvas>();
            var drag = Build.Add<Image>("Drag Image", canvas.transform, 0, 0, 120, 120);
            // The drag image starts hidden and never takes pointer hits, so it cannot block what
            // lies under the pointer during a drag.
            drag.enabled = false;
            drag.raycastTarget = false;

            var controller = Build.Add<BuildingTempleController>("Building Temple Controller");
            // Private fields are filled through Build.Set; ShopItems is built once per run and the
            // same array is shared with the Main scene.
            Build.Set(controller, "_shopItems", ShopItems);
            Build.Set(controller, "_cinemachineCam", cam);
            controller.dragImg = drag;
            controller.mismatchColor = new Color(1f, 0.3f, 0.3f);
            // The controller gets the three slot components made above, in creation order: Pillar,
            // Gate, Altar.
            controller.allBuildingElements = slots.ToArray();

            var slider = Build.Add<Slider>("Height Slider", canvas.transform, 580, 0, 30, 300);
            // Moving the slider calls the orbit's handler with the new value.
            slider.onValueChanged.AddPersistentListener(orbit.OnValueChangeSlider);

            // The pieces panel and its entry prefab.
            var ui = canvas.AddComponent<BuildingTempleUIController>();
            var pieces = Build.Obj("Pieces", canvas.transform, -560, 0, 140, 600);
            // One column of 140-unit cells: the temple's four pieces take 560 of the panel's 600,
            // so all four entries fit inside it.
            var grid = pieces.AddComponent<GridLayoutGroup>();
            grid.cellSize = new Vector2(140, 140);
            grid.constraint = GridLayoutGroup.Constraint.FixedColumnCount;
            grid.constraintCount = 1;
            Build.Set(ui, "_buildingItemsUIParent", pieces.transform);
            // The entry prefab is built once here; the UI controller receives its TempleElementUI
            // component, not the object.
            Build.Set(ui, "_templeElementUIPrefab", TempleElementPrefab());

            var info = Build.Add<BuildingInfoMsg>("Building Info Msg", canvas.transform, 0, 200, 400, 100);
            info.msgText = Build.Add<TextMeshProUGUI>("Msg Text", info.transform, 0, 0, 400, 100);
            // The message text starts hidden and already reads "Matched", with a UI_Scale on the
            // same object.
            info.msgText.text = "Matched";
            info.msgText.gameObject.AddComponent<UI_Scale>();
            info.msgText.gameObject.SetActive(false);
            // Two confetti systems stand 300 units either side of the message.
            info.particleSystems = new[] { Build.Add<ParticleSystem>("Confetti Left", info.transform, -300), Build.Add<ParticleSystem>("Confetti Right", info.transform, 300) };
            Build.Set(ui, "_buildingInfoMsg", info);

            var notEnough = Build.Add<NotEnoughElementUI>("Not Enough", canvas.transform);
            notEnough.mainObject = Build.Obj("Popup", notEnough.transform, 0, 0, 600, 300);
            notEnough.msgText = Build.Add<RTLTextMeshPro>("Msg Text", notEnough.mainObject.transform, 0, 0, 560, 200);
            notEnough.msgText.text = "You need to purchase more elements in order to place them here....";
            // The close button sits at the popup's top right, its half size being 300 by 150, and
            // hides only the popup's main object, not the Not Enough object itself.
            Build.Button("Close", notEnough.mainObject.transform, 270, 120, () => notEnough.mainObject.SetActive(false), 50, 50);
            notEnough.mainObject.SetActive(false);
            Build.Set(ui, "_notEnoughUI", notEnough);

            ui.HoldSpaceText = Build.Add<RTLTextMeshPro>("Hold Space Text", canvas.transform, 0, -320, 600, 40);
            ui.HoldSpaceText.text = "Hold C to keep the camera still";
            // The hint starts disabled.
            ui.HoldSpaceText.enabled = false;
            Build.Button("Shop Button", canvas.transform, 560, 300, ui.OnClickShopButton);

            // The tutorial: scaled to nothing until WelcomeUI pops it in on the first visit.
            var welcome = Build.Add<WelcomeUI>("Welcome", canvas.transform, 0, 0, 800, 500);
            welcome.gameObject.AddComponent<UI_Scale>();
            welcome.transform.localScale = Vector3.zero;
            // Three tutorial pages are stacked at the same place and size; each gets its own art,
            // an Animator, and Next and Previous buttons with no listener set here.
            var parts = new WelcomeUIPart[3];
            for (int i = 0; i < 3; i++)
            {
                parts[i] = Build.Add<WelcomeUIPart>($"Part {i + 1}", welcome.transform, 0, 0, 800, 500);
                Build.Add<Image>(parts[i].gameObject).sprite = Build.Art($"Welcome {i + 1}");
                parts[i].gameObject.AddComponent<Animator>();
                parts[i].nextBtn = Build.Button("Next", parts[i].transform, 300, -200);
                parts[i].previousBtn = Build.Button("Previous", parts[i].transform, -300, -200);
            }
            // The pages are handed over in order 1 to 3.
            Build.Set(welcome, "_allWelcomeUI", parts);
        }

        /// <summary>One panel entry: counts, piece image, final text, and the trigger that sends press and release.</summary>
        private static TempleElementUI TempleElementPrefab()
        {
            // 140 by 140, the same as the panel grid's cells.
            var go = Build.Prefab("Temple Element UI", 140, 140);
            go.AddComponent<Image>().sprite = Build.Art("Element Frame");
            var entry = go.AddComponent<TempleElementUI>();
            entry.btn = go.AddComponent<Button>();
            entry.canvasGroup = go.AddComponent<CanvasGroup>();
            entry.elementImg = Build.Add<Image>("Element Image", go.transform, 0, 10, 100, 100);
            // The piece image ignores pointer hits, so presses land on the entry's own image and
            // trigger.
            entry.elementImg.raycastTarget = false;
            entry.textContainer = Build.Obj("Counts", go.transform, 0, -55, 140, 30);
            entry.availableText = Build.Add<TextMeshProUGUI>("Available", entry.textContainer.transform, -30, 0, 60, 30);
            entry.totalText = Build.Add<TextMeshProUGUI>("Total", entry.textContainer.transform, 30, 0, 60, 30);
            // The final text starts disabled at the same spot as the counts.
            entry.finalText = Build.Add<TextMeshProUGUI>("Final Text", go.transform, 0, -55, 140, 30);
            entry.finalText.enabled = false;
            // The event trigger forwards pointer down and pointer up to the entry's handlers.
            var trigger = go.AddComponent<EventTrigger>();
            var down = new EventTrigger.Entry { eventID = EventTriggerType.PointerDown };
            down.callback.AddPersistentListener(entry.OnPointerDown);
            var up = new EventTrigger.Entry { eventID = EventTriggerType.PointerUp };
            up.callback.AddPersistentListener(entry.OnPointerUp);
            trigger.triggers.Add(down);
            trigger.triggers.Add(up);
            return entry;
        }
    }
}
