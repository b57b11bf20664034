// Scene 1 "Main", the map: city markers under a camera looking down, the city and building lists
// whose images are dragged onto them, the drop result, going inside Jerusalem, the intro fly-in
// and the map camera with its zoom slider.
using System.Linq;
using Learinng;
using Learning;
using RTLTMPro;
using TMPro;
using Unity.Cinemachine;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// Builds the map half of the Main scene under the shared canvas; it runs after
        /// BuildMainShop, which matters for the sibling order set below.
        /// </summary>
        static partial void BuildMainMap(Transform canvas)
        {
            var main = Build.Add<Camera>("Main Camera");
            main.tag = "MainCamera";
            // Half the screen height is 360 pixels, so at 100 pixels a unit the orthographic
            // half-height is 3.6.
            main.orthographicSize = 3.6f; // 100 pixels to a unit

            var map = Build.Obj("Map").transform;
            // Three cities for three of the four building types; BuildingC gets no marker, so its
            // building has no city to match.
            var cities = new[]
            {
                MapMarker(map, "Jerusalem", BuildingType.SolomonTemple, 0, 0),
                MapMarker(map, "Bethlehem", BuildingType.BuildingA, -1, 2),
                MapMarker(map, "Hebron", BuildingType.BuildingB, 1, -2),
            };
            // One droppable building per shop item, in ShopItems order, each showing the same
            // sprite as the shop's building of that type.
            var buildings = ShopItems.Select(item =>
            {
                var type = item.GetBuildingType();
                var building = Build.Asset<DroppableBuilding>(Accessories.SeparateCamelCase(type.ToString()));
                // buildingName copies whatever name the asset was given from the type.
                building.buildingName = building.name;
                building.buildingSprite = item.GetShopBuilding().GetBuildingSprite();
                building.buildingType = type;
                return building;
            }).ToArray();

            var controller = Build.Add<MapController>("Map Controller");
            Build.Set(controller, "_droppableCities", cities);
            Build.Set(controller, "_droppableBuildings", buildings);
            controller.cameraMoveMultiplier = 0.01f;

            var mapCanvas = Build.Obj("Map Canvas", canvas, 0, 0, 1280, 720);
            // Moving the map canvas to the first child makes it draw before, and so beneath, the
            // shop screens already under the canvas.
            mapCanvas.transform.SetSiblingIndex(0); // under the shop's screens
            // The black cover is added after the map canvas, so it draws over it; it ignores
            // pointer hits so taps reach what lies beneath.
            var black = Build.Add<Image>("Black", canvas, 0, 0, 1280, 720);
            black.sprite = Build.Art("Black");
            black.raycastTarget = false;

            // The list entry prefabs: image on the root and a name text 40 units below its centre,
            // left empty.
            var cityUI = Build.Prefab("City UI").AddComponent<CityUI>();
            cityUI.cityImg = cityUI.gameObject.AddComponent<Image>();
            cityUI.cityNameText = Build.Text("Name", cityUI.transform, 0, -40, "");
            var buildingUI = Build.Prefab("Building UI").AddComponent<BuildingUI>();
            buildingUI.buildingImg = buildingUI.gameObject.AddComponent<Image>();
            buildingUI.buildingNameText = Build.Text("Name", buildingUI.transform, 0, -40, "");

            var ui = Build.Add<MapUIController>("Map UI Controller");
            Build.Set(ui, "_mapCanvas", mapCanvas);
            // The lists stand at x -540 and 540; 120 wide, each spans 480 to 600 from the centre
            // on its side.
            Build.Set(ui, "_cityListParent", MapList("City List", mapCanvas.transform, -540));
            Build.Set(ui, "_cityUIPrefab", cityUI);
            Build.Set(ui, "_buildingListParent", MapList("Building List", mapCanvas.transform, 540));
            Build.Set(ui, "_buildingUIPrefab", buildingUI);
            // The drag image and text ignore pointer hits, so the drop target under the pointer
            // stays reachable.
            ui.dragImg = Build.Add<Image>("Drag Image", mapCanvas.transform);
            ui.dragImg.raycastTarget = false;
            ui.dragText = Build.Text("Drag Text", mapCanvas.transform, 0, 0, "");
            ui.dragText.raycastTarget = false;
            ui.blackImgAnimator = black.gameObject.AddComponent<Animator>();

            // The result panel starts at zero scale, with the success and failure panels hidden
            // and all five texts disabled.
            var final = Build.Add<UI_DragFinal>("Drag Final", mapCanvas.transform, 0, 0, 500, 300);
            var finalScale = final.gameObject.AddComponent<UI_Scale>();
            final.transform.localScale = Vector3.zero;
            final.successUI = MapPanel("Success", final.transform);
            final.failureUI = MapPanel("Failure", final.transform);
            final.Text1 = MapRtl("Placed Text", final.successUI.transform, "Well done! That is the right place.");
            final.Text2 = MapRtl("Go Inside Text", final.successUI.transform, "Do you want to go inside and start making the building?");
            // Yes here and OK below both call Undo on the one UI_Scale that sits on the result
            // panel.
            final.YesBtn = Build.Button("Yes", final.successUI.transform, 0, -100, finalScale.Undo);
            final.Text3 = MapRtl("Not Enough Items Text", final.failureUI.transform, "You do not have all the pieces of this building yet.");
            final.Text4 = MapRtl("Incorrect Building Text", final.failureUI.transform, "This building does not belong here.");
            final.Text5 = MapRtl("Incorrect City Text", final.failureUI.transform, "This is not the right city.");
            Build.Button("OK", final.failureUI.transform, 0, -100, finalScale.Undo);
            ui.uI_DragFinal = final;

            var inside = Build.Add<InsideBuildingUI>("Inside Building", mapCanvas.transform, 0, 0, 500, 300);
            inside.gameObject.AddComponent<Image>().sprite = Build.Art("Inside Building Panel");
            inside.gameObject.AddComponent<UI_Scale>();
            inside.transform.localScale = Vector3.zero;
            inside.cityNameText = Build.Text("City Text", inside.transform, 0, 60, "");
            inside.yesBtn = Build.Button("Yes", inside.transform, -100, -100);
            inside.noBtn = Build.Button("No", inside.transform, 100, -100);
            // Index 2 is the building scene that BuildBuildingScene makes.
            inside.buildingMechanicsSceneIndex = 2;
            // This button opens the inside-building panel for Jerusalem directly, without any
            // drop.
            Build.Button("Go Inside", mapCanvas.transform, 540, 300, () => inside.ShowUI("Jerusalem"));

            // The map camera looks straight down from 10 units up, with priority 5.
            var mapCam = MapView("Map Camera", new Vector3(0, 10, 0)).AddComponent<CinemachineCamera>();
            mapCam.Priority = 5;
            mapCam.Lens.FieldOfView = 100;
            var mapCamera = mapCam.gameObject.AddComponent<MapCamera>();
            mapCamera.camMovement = new CamMovement();
            mapCamera.slider = Build.Add<Slider>("Zoom", mapCanvas.transform, 0, -260, 300, 30);

            // Fly-in: the start is 60 units straight above the origin, the end is a new object at
            // the map camera's position (0, 10, 0), and the Earth camera begins at the start.
            var start = MapView("Earth Start", new Vector3(0, 60, 0));
            var earth = MapView("Earth Camera", start.transform.position).AddComponent<CinemachineCamera>();
            var fly = earth.gameObject.AddComponent<EarthCamera>();
            Build.Set(fly, "_startTransform", start.transform);
            Build.Set(fly, "_endTransform", MapView("Earth End", mapCam.transform.position).transform);
            // The curve is at 0.3 at half time and reaches 1 at the end, so the move starts slowly
            // and speeds up.
            Build.Set(fly, "_animationCurve", new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 0.3f), new Keyframe(1, 1)));
        }

        /// <summary>A city marker at x,z on the map and its DroppableCity asset.</summary>
        private static DroppableCity MapMarker(Transform map, string name, BuildingType type, float x, float z)
        {
            // Each marker sits flat on the map at y 0, with a box collider so it can be hit.
            var marker = Build.Add<MapCity>(name, map);
            marker.transform.localPosition = new Vector3(x, 0, z);
            marker.gameObject.AddComponent<BoxCollider>();
            marker.cityName = name;
            marker.buildingType = type;
            // Hierarchy is marker, Content, City, then the sprites; every sprite sits at the City
            // object's origin.
            marker.allContent = Build.Obj("Content", marker.transform);
            marker.city = Build.Obj("City", marker.allContent.transform);
            marker.locationSprite = MapSprite("Location", marker.city.transform, Build.Art("Location Pin"));
            // Only the location pin gets a Billboard.
            marker.locationSprite.gameObject.AddComponent<Billboard>();
            marker.whiteSprite = MapSprite("White", marker.city.transform, Build.Art("White Circle"));
            var asset = Build.Asset<DroppableCity>(name);
            asset.cityName = name;
            asset.citySprite = Build.Art(name);
            // The building sprite comes from the shop item of the same type; First throws if
            // ShopItems has none of that type.
            asset.buildingSprite = ShopItems.First(i => i.GetBuildingType() == type).GetShopBuilding().GetBuildingSprite();
            // otherContent holds only the city image; the building renderer below starts with no
            // sprite.
            marker.otherContent = new[] { MapSprite("City Image", marker.city.transform, asset.citySprite).gameObject };
            marker.buildingSpriteRen = MapSprite("Building", marker.city.transform, null);
            return asset;
        }

        /// <summary>An object at position looking down: screen right is world +z, screen up is world -x.</summary>
        private static GameObject MapView(string name, Vector3 position)
        {
            var go = Build.Obj(name);
            go.transform.position = position;
            // Euler(90, -90, 0) turns forward to straight down, up to world -x and right to world
            // +z; e.g. Bethlehem at x -1, z 2 shows 2 right and 1 up of Jerusalem, Hebron at x 1,
            // z -2 the opposite way.
            go.transform.rotation = Quaternion.Euler(90, -90, 0);
            return go;
        }

        private static SpriteRenderer MapSprite(string name, Transform parent, Sprite sprite)
        {
            var renderer = Build.Add<SpriteRenderer>(name, parent);
            // Local zero puts each sprite on its parent's origin.
            renderer.transform.localPosition = Vector3.zero;
            renderer.sprite = sprite;
            return renderer;
        }

        private static Transform MapList(string name, Transform parent, float x)
        {
            // Four 100-unit cells with three 10-unit gaps need 430 of the 460 height, room for all
            // four building types.
            var list = Build.Add<GridLayoutGroup>(name, parent, x, 0, 120, 460);
            list.cellSize = new Vector2(100, 100);
            list.spacing = new Vector2(0, 10);
            list.constraint = GridLayoutGroup.Constraint.FixedColumnCount;
            list.constraintCount = 1;
            list.childAlignment = TextAnchor.MiddleCenter;
            return list.transform;
        }

        private static GameObject MapPanel(string name, Transform parent)
        {
            var panel = Build.Add<Image>(name, parent, 0, 0, 500, 300);
            panel.sprite = Build.Art(name + " Panel");
            // Panels start hidden.
            panel.gameObject.SetActive(false);
            return panel.gameObject;
        }

        private static RTLTextMeshPro MapRtl(string name, Transform parent, string text)
        {
            // Every text shares the same place, 40 above its panel's centre, and starts disabled.
            var t = Build.Add<RTLTextMeshPro>(name, parent, 0, 40, 460, 120);
            t.text = text;
            t.enabled = false;
            return t;
        }
    }
}
