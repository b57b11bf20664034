// Scene 6 "Sliding": the sliding puzzle (Swap and Sliding rounds on one board, timer, hints, win
// and fail panels).
using System.Collections.Generic;
using SlidingPuzzle;
using SlidingPuzzle.UI;
using Timer;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// Found by Scenes.Register through the name "BuildSliding". c is the canvas transform,
        /// used as the parent of most of the scene.
        /// </summary>
        static void BuildSliding()
        {
            var canvas = Build.Obj("Canvas", null, 640, 360, 1280, 720);
            canvas.AddComponent<Canvas>();
            var c = canvas.transform;

            // Named stores the config under "Puzzle Config" in the shared assets dictionary so
            // that Scenes.Asset can return it; a second asset given the same name would replace
            // it.
            var config = Named("Puzzle Config", Build.Asset<PuzzleConfig>("Puzzle Config"));
            config.sourceImage = Build.Art("Source Image", 300, 300);
            config.useTimer = true;
            config.endlessMode = true;
            var set = Named("Puzzle Set", Build.Asset<PuzzleSet>("Puzzle Set"));
            set.images = new List<Sprite> { Build.Art("Puzzle Image 1", 300, 300), Build.Art("Puzzle Image 2", 300, 300), Build.Art("Puzzle Image 3", 300, 300) };

            var tile = Build.Prefab("Tile", 128, 128).AddComponent<Tile>();
            var overlay = Build.Add<Image>("Highlight", tile.transform, 0, 0, 128, 128);
            overlay.color = new Color(1, 1, 1, 0);
            // The overlay starts fully clear, and with raycastTarget off it does not take clicks
            // meant for the tile.
            overlay.raycastTarget = false;
            Build.Set(tile, "highlightOverlay", overlay);

            var manager = Build.Add<PuzzleManager>("PuzzleManager", c);
            // The board is 400×400, sits 20 pixels below centre and is a child of the manager.
            var board = Build.Obj("Board", manager.transform, 0, -20, 400, 400);
            Build.Set(manager, "config", config);
            Build.Set(manager, "board", (RectTransform)board.transform);
            Build.Set(manager, "boardCanvasGroup", board.AddComponent<CanvasGroup>());
            Build.Set(manager, "tilePrefab", tile.gameObject);
            Build.Set(manager, "puzzleSet", set);
            Build.Set(manager, "nextRoundDelay", 6f);
            // The board's RectTransform is passed both as the board and as the scale target, so
            // both fields point to one object.
            Build.Set(manager, "boardScaleTarget", (RectTransform)board.transform);

            // Top bar: the two mode icons, the clock, the coins and the hint button.
            var top = Build.Obj("Top Bar", c, 0, 310, 1280, 80);
            var swapIcon = Build.Add<Image>("Swap Icon", top.transform, -100, 0, 60, 60);
            swapIcon.sprite = Build.Art("questionmark-nobg");
            var slideIcon = Build.Add<Image>("Sliding Icon", top.transform, 0, 0, 60, 60);
            slideIcon.sprite = Build.Art("sliding-icon");
            Build.Set(manager, "topIconSwap", swapIcon);
            Build.Set(manager, "topIconSliding", slideIcon);
            var timerObj = Build.Obj("Timer", top.transform, 200, 0, 160, 60);
            // The HUD, its Text label and the TimerController share one object. The HUD's label is
            // that Text, and the manager gets both the timer and the HUD.
            var hud = timerObj.AddComponent<TimerHUD>();
            Build.Set(hud, "label", timerObj.AddComponent<Text>());
            Build.Set(manager, "timer", timerObj.AddComponent<TimerController>());
            Build.Set(manager, "timerHUD", hud);
            var coins = Build.Add<Text>("Coins", top.transform, 400, 0, 160, 60);

            var hints = Build.Add<HintSystem>("Hint System", c);
            Build.Set(hints, "manager", manager);
            // The hint system and the manager hold references to each other, and each must be set
            // here.
            Build.Set(manager, "hintSystem", hints);
            var hintButton = Build.Button("Hint", top.transform, -400, 0, hints.UseHintSmart);
            // The hint count label is a child of the hint button, 60 right and 20 up from its
            // centre.
            Build.Set(hints, "hintCounterLabel", Build.Add<Text>("Hint Count", hintButton.transform, 60, 20, 40, 40));

            // Left column: Shuffle, Reset and Pause (wired by the manager's Awake).
            Build.Set(manager, "shuffleButton", Build.Button("Shuffle", c, -450, 100));
            Build.Set(manager, "resetButton", Build.Button("Reset", c, -450, 0));
            Build.Set(manager, "pauseButton", Build.Button("Pause", c, -450, -100));

            var pause = Build.Obj("Pause Panel", c, 0, 0, 500, 400);
            Build.Add<Image>(pause).sprite = Build.Art("Pause Panel");
            // The pause, win and fail panels are left active by this builder, unlike the buy and
            // not-enough-coins panels below.
            Build.Set(manager, "pausePanelGO", pause);
            Build.Set(manager, "resumeButton", Build.Button("Resume", pause.transform, 0, 100));
            Build.Set(manager, "resetInPauseButton", Build.Button("Reset", pause.transform, 0, 0));
            Build.Set(manager, "mainMenuButton", Build.Button("Main Menu", pause.transform, 0, -100));
            var toMenu = new UnityEngine.Events.UnityEvent();
            toMenu.AddPersistentListener(manager.OnClickhome);
            // A new UnityEvent with OnClickhome added as a persistent listener is handed to the
            // manager as onGoToMainMenu.
            Build.Set(manager, "onGoToMainMenu", toMenu);

            // Hint purchase.
            var buy = Build.Obj("Buy Hint Panel", c, 0, 0, 500, 400);
            Build.Add<Image>(buy).sprite = Build.Art("Buy Hint Panel");
            Build.Set(hints, "buyHintPanel", buy);
            Build.Set(hints, "buyCurrentCoinsLabel", Build.Add<Text>("Current Coins", buy.transform, 0, 120, 200, 50));
            Build.Set(hints, "buyCostLabel", Build.Add<Text>("Cost", buy.transform, 0, 60, 200, 50));
            // Confirm is both wired to OnConfirmBuyHint and stored on the hint system. Cancel is
            // only wired, and Close is only stored: it gets no handler here and is 50×50.
            Build.Set(hints, "buyConfirmButton", Build.Button("Confirm", buy.transform, -100, -60, hints.OnConfirmBuyHint));
            Build.Button("Cancel", buy.transform, 100, -60, hints.OnCancelBuyHint);
            Build.Set(hints, "buyCloseButton", Build.Button("Close", buy.transform, 220, 170, null, 50, 50));
            buy.SetActive(false);

            var poor = Build.Obj("Not Enough Coins Panel", c, 0, 0, 500, 300);
            Build.Add<Image>(poor).sprite = Build.Art("Not Enough Coins Panel");
            var poorCoins = Build.Add<Text>("Coins", poor.transform, 0, 50, 200, 50);
            Build.Set(hints, "notEnoughCoinsPanel", poor);
            // The top-bar coins and the panel's coins are given to the hint system as one list.
            Build.Set(hints, "coinLabels", new List<Text> { coins, poorCoins });
            poor.SetActive(false);

            // Win and fail panels.
            var win = Build.Obj("Win Panel", c, 0, 0, 500, 400);
            Build.Add<Image>(win).sprite = Build.Art("Win Panel");
            Build.Set(manager, "winPanelGO", win);
            Build.Set(manager, "winPanelScaleTarget", (RectTransform)win.transform);
            Build.Set(manager, "winCoinsTotalText", Build.Add<Text>("Total", win.transform, 0, 120, 200, 50));
            Build.Set(manager, "winCoinsGainText", Build.Add<Text>("Gain", win.transform, 0, 60, 300, 50));
            // The four win buttons are 110 wide with centres 120 apart (−180, −60, 60, 180),
            // leaving 10 pixels between them.
            Build.Button("Next", win.transform, -180, -120, manager.OnClickNextRound, 110);
            Build.Button("Restart", win.transform, -60, -120, manager.OnClickRestartRound, 110);
            Build.Button("Restart All", win.transform, 60, -120, manager.OnClickRestartAll, 110);
            Build.Button("Home", win.transform, 180, -120, manager.OnClickhome, 110);

            var fail = Build.Obj("Fail Panel", c, 0, 0, 500, 400);
            Build.Add<Image>(fail).sprite = Build.Art("Fail Panel");
            Build.Set(manager, "failPanelGO", fail);
            // Retry on the fail panel calls the same handler as Restart on the win panel.
            Build.Button("Retry", fail.transform, 0, -120, manager.OnClickRestartRound);

            var confetti = Build.Obj("Confetti", c, 0, 0, 1280, 720);
            // i from 0 to 2 places the fireworks at x −400, 0 and 400, all at y 200.
            for (int i = 0; i < 3; i++) Build.Add<ParticleSystem>("Firework " + (i + 1), confetti.transform, -400 + 400 * i, 200);
            // The firework group starts hidden and is handed to the manager as confettiGroup.
            confetti.SetActive(false);
            Build.Set(manager, "confettiGroup", confetti);

            var audio = Build.Add<AudioSource>("Audio", c);
            Build.Set(manager, "sfxSource", audio);
            Build.Set(manager, "sfxWin", Build.Clip("Win"));

            // The mode switch.
            var modes = Build.Add<UISegmentedMode>("Mode Switch", c, 450, 200, 240, 60);
            Build.Set(modes, "manager", manager);
            var swap = Build.Add<Toggle>("Swap", modes.transform, -60, 0, 110, 50);
            var sliding = Build.Add<Toggle>("Sliding", modes.transform, 60, 0, 110, 50);
            // The chained assignment puts both toggles in the same new ToggleGroup, so only one
            // mode can be on at a time.
            swap.group = sliding.group = modes.gameObject.AddComponent<ToggleGroup>();
            Build.Set(modes, "swapToggle", swap);
            Build.Set(modes, "slidingToggle", sliding);
        }
    }
}
