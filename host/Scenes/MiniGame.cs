// Scene 3 "MiniGame": find the objects in a picture. The camera's size 3.6 makes one world unit
// 100 screen pixels, with the world's origin at the screen's middle (640, 360).
using Learning;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// Found by Scenes.Register through the name "BuildMiniGame". The camera at z −10 looks
        /// toward the sprites at z 0; an orthographic size of 3.6 is half the view height, so the
        /// view is 7.2 units tall.
        /// </summary>
        static void BuildMiniGame()
        {
            var cam = Build.Add<Camera>("Main Camera");
            cam.tag = "MainCamera";
            cam.orthographic = true;
            cam.orthographicSize = 3.6f;
            cam.transform.position = new Vector3(0, 0, -10);
            // Unity 2D only reports trigger contacts when one of the two objects has a
            // Rigidbody2D, and the boundary boxes have none, so the camera carries it.
            cam.gameObject.AddComponent<Rigidbody2D>();
            var bounds = cam.gameObject.AddComponent<CameraBoundsCollider>();
            // The BoxCollider2D is read from the camera's object once CameraBoundsCollider is on
            // it. As a trigger it reports overlaps with the Boundary boxes without being pushed by
            // them.
            bounds.GetComponent<BoxCollider2D>().isTrigger = true;
            bounds.camMovement = new CamMovement();
            var zoom = cam.gameObject.AddComponent<ZoomController>();
            zoom.mainCamera = cam;
            // The orthographic size may range from 2 to 6. At 2 the view is 4 units tall and about
            // 7.1 wide.
            zoom.cameraMinSizeLimit = 2f;
            zoom.cameraMaxSizeLimit = 6f;
            zoom.zoomMultiplier = 0.1f;
            zoom.cameraMoveMultiplier = 1f;

            // The picture's edges: the view (12.8 × 7.2) has 1.6 units of room on each side.
            var edges = Build.Obj("Boundaries");
            // Each side box is 1 wide and centred at ±8.5, so its inner edge is at ±8. The top and
            // bottom boxes are centred at ±5.5, so their inner edges are at ±5, and at 18 wide
            // they span −9 to 9 and overlap the side boxes at the corners.
            MiniBoundary("left", edges.transform, -8.5f, 0, 1, 12);
            MiniBoundary("right", edges.transform, 8.5f, 0, 1, 12);
            MiniBoundary("up", edges.transform, 0, 5.5f, 18, 1);
            MiniBoundary("down", edges.transform, 0, -5.5f, 18, 1);

            var canvas = Build.Obj("Canvas", null, 640, 360, 1280, 720);
            canvas.AddComponent<Canvas>();
            var ui = canvas.AddComponent<MiniGameUIController>();

            var bar = Build.Obj("Bottom Bar", canvas.transform, 0, -300, 1280, 120);
            // The bar is 120 tall and centred 300 below the canvas middle, so it spans the bottom
            // 120 pixels. Its three slots sit 150 apart.
            ui.bottomImages = new[] { MiniImage("Slot 1", bar.transform, -150, 0, "Empty Slot"), MiniImage("Slot 2", bar.transform, 0, 0, "Empty Slot"), MiniImage("Slot 3", bar.transform, 150, 0, "Empty Slot") };
            ui.bottomCoinText = Build.Text("Coins", bar.transform, 520, 0, "0", 300, 60);
            var lives = Build.Obj("Lives", canvas.transform, -520, 310, 200, 60);
            ui.lives = new[] { MiniImage("Life 1", lives.transform, -60, 0, "Heart"), MiniImage("Life 2", lives.transform, 0, 0, "Heart"), MiniImage("Life 3", lives.transform, 60, 0, "Heart") };

            ui.winningScreen = MiniImage("Winning Screen", canvas.transform, 0, 0, "Well Done Panel", 600, 400).gameObject;
            // The coin text is a child of the winning screen, so it is hidden and shown along with
            // it.
            ui.coinText = Build.Text("Coin Text", ui.winningScreen.transform, 0, -100, "+20", 300, 60);
            ui.winningScreen.SetActive(false);
            ui.losingScreen = MiniImage("Losing Screen", canvas.transform, 0, 0, "Try Again Panel", 600, 400).gameObject;
            // No handler is passed for Restart or for the Yes button below; the UI controller only
            // gets references to them.
            ui.restartBtn = Build.Button("Restart", ui.losingScreen.transform, 0, -150);
            ui.losingScreen.SetActive(false);

            // MiniPopup uses the panel's name as its art name too, so this panel loads the "Hint
            // Screen" art.
            ui.hintScreenUI = MiniPopup("Hint Screen", canvas.transform, 0, 0, "Use a hint for 5 coins?");
            ui.hintScreenYesBtn = Build.Button("Yes", ui.hintScreenUI.transform, -100, -150);
            Build.Button("No", ui.hintScreenUI.transform, 100, -150, ui.hintScreenUI.Undo);
            ui.cantPurchaseScreenUI = MiniPopup("Cant Purchase Screen", canvas.transform, 0, 0, "Not enough coins");
            Build.Button("OK", ui.cantPurchaseScreenUI.transform, 0, -150, ui.cantPurchaseScreenUI.Undo);
            // The hint button in the bar opens the hint popup through Execute, and the popup's No
            // button closes it through Undo.
            Build.Button("Hint Button", bar.transform, -520, 0, ui.hintScreenUI.Execute);
            // The hint hand sits 90 pixels above the hint button and starts hidden.
            ui.animatedHintUI = MiniImage("Animated Hint", bar.transform, -520, 90, "Hint Hand").gameObject.AddComponent<UI_Scale>();
            ui.animatedHintUI.gameObject.SetActive(false);

            var puzzles = Build.Add<PuzzleController>("Puzzle Controller");
            puzzles.testSprite = MiniImage("Test Image", canvas.transform, 560, 200, "Nothing");
            // The controller's "_puzzles" member gets a one-item array holding the market puzzle
            // prefab.
            Build.Set(puzzles, "_puzzles", new[] { MiniMarketPuzzle() });

            var hover = Build.Add<AudioSource>("Audio Controller");
            hover.clip = Build.Clip("Hover Sound");
            // The AudioController is handed the AudioSource on its own object, which holds the
            // hover clip.
            hover.gameObject.AddComponent<AudioController>().puzzleElementHoverAudio = hover;
            Build.Add<InputController>("Input Controller");
        }

        /// <summary>The puzzle prefab: a picture with six things to find (Candle and Egg start at one of their two spots) and the tray.</summary>
        static Puzzle MiniMarketPuzzle()
        {
            var puzzle = Build.Prefab("Puzzle").AddComponent<Puzzle>();
            puzzle.puzzleImage = Build.Art("Market Picture");
            // The picture renderer shows the same sprite that is stored in puzzleImage.
            Build.Add<SpriteRenderer>("Picture", puzzle.transform).sprite = puzzle.puzzleImage;
            var elements = new[]
            {
                MiniElement("Apple", puzzle.transform, -4, 1.5f), MiniElement("Bell", puzzle.transform, -1.5f, 2),
                MiniElement("Candle", puzzle.transform, 1.5f, 1, -2.5f, -1), MiniElement("Drum", puzzle.transform, 4, 2),
                MiniElement("Egg", puzzle.transform, -4.5f, -1.5f, 3, -1.5f), MiniElement("Fish", puzzle.transform, 0, -0.5f),
            };
            // The six elements go into the puzzle's "_puzzleElements" member in the order listed
            // above.
            Build.Set(puzzle, "_puzzleElements", elements);
            // The three tray slots sit 1.5 units apart at y −3.
            puzzle._bottomSprites = new[] { MiniTraySlot(puzzle.transform, -1.5f), MiniTraySlot(puzzle.transform, 0), MiniTraySlot(puzzle.transform, 1.5f) };
            var dark = Build.Add<SpriteRenderer>("Dark Background", puzzle.transform);
            dark.sprite = Build.Art("Dark Background");
            dark.color = new Color(0, 0, 0, 0.6f);
            // At sorting order 3 the dark layer covers the picture and elements, which keep the
            // renderers' default order of 0. The tray slots at order 6 still draw above it.
            dark.sortingOrder = 3;
            dark.gameObject.AddComponent<Animator>();
            puzzle.darkBackground = dark;
            // The curve rises from 0 at time 0 to 1 at time 1.
            puzzle.scalingAnimationCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
            return puzzle;
        }

        /// <summary>An element at x,y; each further x,y pair is a spawn point (a child at that place in the picture).</summary>
        static PuzzleElement MiniElement(string name, Transform parent, float x, float y, params float[] spots)
        {
            var sr = Build.Add<SpriteRenderer>(name, parent, x, y);
            sr.sprite = Build.Art(name);
            sr.gameObject.AddComponent<BoxCollider2D>();
            // Spot 1 is made only when extra spots are given, and no offset is passed for it.
            // Spots must come in x,y pairs.
            if (spots.Length > 0) Build.Obj(name + " Spot 1", sr.transform);
            for (int i = 0; i < spots.Length; i += 2)
                Build.Obj($"{name} Spot {i / 2 + 2}", sr.transform, spots[i] - x, spots[i + 1] - y);
            return sr.gameObject.AddComponent<PuzzleElement>();
        }

        static SpriteRenderer MiniTraySlot(Transform parent, float x)
        {
            // Example: x −1.5 gives "Tray Left", x 0 gives "Tray Middle" and x 1.5 gives "Tray
            // Right".
            var sr = Build.Add<SpriteRenderer>("Tray " + (x == 0 ? "Middle" : x < 0 ? "Left" : "Right"), parent, x, -3);
            sr.sortingOrder = 6;
            return sr;
        }

        static void MiniBoundary(string name, Transform parent, float x, float y, float w, float h)
        {
            var box = Build.Add<BoxCollider2D>(name, parent, x, y);
            // The "Boundary" tag is what lets these boxes be told apart from the elements' own
            // colliders.
            box.tag = "Boundary";
            box.size = new Vector2(w, h);
        }

        /// <summary>
        /// Images are 100×100 unless a size is given.
        /// </summary>
        static Image MiniImage(string name, Transform parent, float x, float y, string art, float w = 100, float h = 100)
        {
            var image = Build.Add<Image>(name, parent, x, y, w, h);
            image.sprite = Build.Art(art);
            return image;
        }

        static UI_Scale MiniPopup(string name, Transform parent, float x, float y, string question)
        {
            var panel = MiniImage(name, parent, x, y, name, 600, 400);
            Build.Text("Text", panel.transform, 0, 80, question, 300, 60);
            // The panel is hidden before UI_Scale is added to it, so every popup starts closed.
            panel.gameObject.SetActive(false);
            return panel.gameObject.AddComponent<UI_Scale>();
        }
    }
}
