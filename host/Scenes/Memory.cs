// Scene 5 "Memory": the memory-card game's board, HUD, fail panel and milestone panel.
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// Scenes.Register finds this method by the string "Build" plus the scene name in Names, so
        /// it must stay named BuildMemory. The controller sits on its own object outside the canvas
        /// and is the object every field below is filled on.
        /// </summary>
        static void BuildMemory()
        {
            var canvas = Build.Obj("Canvas", null, 640, 360, 1280, 720);
            canvas.AddComponent<Canvas>();
            var game = Build.Add<GameControllerMemory>("Game Controller");

            // The board is 900×400 and sits 40 pixels below the canvas centre. Cards made from
            // cardPrefab go under gridParent, and the GridLayoutGroup places them with 10 pixels
            // between cells in each direction.
            var board = Build.Obj("Board", canvas.transform, 0, -40, 900, 400);
            game.gridParent = (RectTransform)board.transform;
            game.gridLayout = board.AddComponent<GridLayoutGroup>();
            game.gridLayout.spacing = new Vector2(10, 10);
            // The card is built once as a prefab and handed to the controller as a template rather
            // than placed on the board.
            game.cardPrefab = MemoryCard();

            // Both themes carry four face sprites, each loaded by its face name in the order
            // given.
            game.themes = new List<ThemePack> { MemoryTheme("Animals", "Cat", "Dog", "Fish", "Bird"), MemoryTheme("Fruits", "Apple", "Pear", "Grape", "Lemon") };
            game.plateSets = new List<GameControllerMemory.PlateSet> { MemoryPlates("Blue"), MemoryPlates("Green") };
            game.milestoneInterval = 2;

            game.titleLabel = Build.Add<TextMeshProUGUI>("Title", canvas.transform, 0, 320, 400, 60);
            game.timerLabel = Build.Add<TextMeshProUGUI>("Timer", canvas.transform, -500, 320, 200, 60);
            // The HUD row sits at y 320: timer 500 pixels left of centre, title in the middle,
            // moves 500 pixels right.
            game.movesLabel = Build.Add<TextMeshProUGUI>("Moves", canvas.transform, 500, 320, 200, 60);

            game.audioSource = game.gameObject.AddComponent<AudioSource>();
            game.spawnClip = Build.Clip("Card Spawn");
            game.matchClip = Build.Clip("Match");
            game.mismatchClip = Build.Clip("Mismatch");
            game.matchVfxPrefab = MemoryVfx("Match Sparkle");
            game.mismatchVfxPrefab = MemoryVfx("Mismatch Puff");

            var fail = Build.Obj("Fail Panel", canvas.transform, 0, 0, 600, 400);
            Build.Add<Image>(fail).sprite = Build.Art("Fail Panel");
            game.failPanel = fail;
            game.failTimerText = Build.Add<TextMeshProUGUI>("Text", fail.transform, 0, 100, 500, 80);
            // The three fail buttons sit 180 pixels apart at y −100 and call the controller's
            // RetryRound, RestartGame and home.
            Build.Button("Retry", fail.transform, -180, -100, game.RetryRound);
            Build.Button("Restart", fail.transform, 0, -100, game.RestartGame);
            Build.Button("Home", fail.transform, 180, -100, game.home);

            var milestone = Build.Obj("Milestone Panel", canvas.transform, 0, 0, 600, 400);
            Build.Add<Image>(milestone).sprite = Build.Art("Milestone Panel");
            game.milestonePanel = milestone;
            game.milestoneTitle = Build.Add<TextMeshProUGUI>("Title", milestone.transform, 0, 100, 500, 80);
            // This label is a UnityEngine.UI Text, unlike the TextMeshProUGUI labels above, so it
            // has to match the type of milestoneCoinsLabel.
            game.milestoneCoinsLabel = Build.Add<Text>("Coins", milestone.transform, 0, 0, 300, 60);
            Build.Button("Continue", milestone.transform, 0, -120, game.OnMilestoneContinue);
        }

        private static Card MemoryCard()
        {
            // Children are added as Plate, Back, Face, then Face Text; Unity UI draws later
            // siblings on top, so this order decides how the card's layers stack.
            var go = Build.Prefab("Card", 120, 120);
            var card = go.AddComponent<Card>();
            card.plateImage = Build.Add<Image>("Plate", go.transform);
            card.button = go.AddComponent<Button>();
            card.backImage = Build.Add<Image>("Back", go.transform);
            card.faceImage = Build.Add<Image>("Face", go.transform);
            card.faceText = Build.Add<TextMeshProUGUI>("Face Text", go.transform);
            return card;
        }

        private static ThemePack MemoryTheme(string id, params string[] faces)
        {
            // Example: MemoryTheme("Fruits", "Apple", "Pear", "Grape", "Lemon") gives an asset
            // with themeId "Fruits", back art "Fruits Logo" and four face sprites in that order.
            var theme = Build.Asset<ThemePack>(id);
            theme.themeId = id;
            theme.backSprite = Build.Art(id + " Logo");
            theme.faceSprites = new List<Sprite>();
            foreach (var face in faces) theme.faceSprites.Add(Build.Art(face));
            return theme;
        }

        /// <summary>
        /// Art names come from the colour: "Blue" gives "Blue Plate With Text" for backWithText and
        /// "Blue Plate" for plain.
        /// </summary>
        private static GameControllerMemory.PlateSet MemoryPlates(string colour) => new GameControllerMemory.PlateSet
        {
            name = colour, backWithText = Build.Art(colour + " Plate With Text"), plain = Build.Art(colour + " Plate"),
        };

        private static GameObject MemoryVfx(string name)
        {
            var go = Build.Prefab(name);
            go.AddComponent<ParticleSystem>();
            go.AddComponent<LayoutElement>().ignoreLayout = true; // a particle effect, not a grid cell
            return go;
        }
    }
}
