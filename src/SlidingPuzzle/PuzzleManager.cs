/*
 * Runs a tile puzzle in Unity UI, round by round. For each round, RebuildThenShuffle uses
 * roundIndex to pick the image, mode and grid size. It then builds a solved board of tile prefabs,
 * shows it for a preview and shuffles it. After that it starts a countdown. Player moves go
 * through SwapTiles or TrySlide, and both call CheckWin. A win pauses the timer, pays coins,
 * counts up the total and plays the win sequence: delay, confetti, board shrink, then panel grow.
 * In endless mode the next round can also start on its own. Pause turns off board input and the
 * timer, and timer expiry shows the fail panel unless the win panel is already up.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using PuzzleGame.Economy;

namespace SlidingPuzzle
{
    /// <summary>
    /// Needs config, board and tilePrefab assigned; without them BuildSolved logs an error and
    /// builds no tiles.
    /// </summary>
    public class PuzzleManager : MonoBehaviour
    {
        [Header("Config")]
        [SerializeField] private PuzzleConfig config;
        /// <summary>
        /// Parent of the tiles: BuildSolved destroys every child it has, and its rect size sets the
        /// cell size.
        /// </summary>
        [SerializeField] private RectTransform board;
        [SerializeField] private GameObject tilePrefab;
        /// <summary>
        /// Gap between cells in the board's local units, passed to BoardLayout.
        /// </summary>
        [SerializeField] private float spacing = 8f;
        /// <summary>
        /// When false, RebuildThenShuffle leaves the timer paused after the shuffle.
        /// </summary>
        [SerializeField] private bool startTimerAfterShuffle = true;

        [Header("Round Randomizer (Mode)")]
        [SerializeField] private bool randomizeModePerRound = true;
        /// <summary>
        /// Compared with UnityEngine.Random.value, only when the alternating pattern is off; 0
        /// gives Sliding every round.
        /// </summary>
        [SerializeField][Range(0f, 1f)] private float swapWeight = 0.7f; // 70% Swap

        [Header("Round Progression (Grid)")]
        [SerializeField] private bool usePhasedGridProgression = true;
        [SerializeField] private int phase1Rounds = 5; // R1..R5 -> 3x3
        [SerializeField] private int phase2Rounds = 5; // R6..R10 -> 4x4
        [SerializeField] private int phase3Rounds = 5; // R11..R15 -> 5x5
                                                       // After phase3, pick random: 3x3/4x4/5x5

        [Header("UI")]
        [SerializeField] private Button shuffleButton;
        [SerializeField] private Button resetButton;
        [SerializeField] private GameObject winPanelGO;

        [SerializeField] private GameObject failPanelGO;

        [Header("Alternating Mode+Grid Pattern")]
        [SerializeField] private bool useAlternatingModeGridPattern = true;
        [SerializeField][Min(2)] private int startingGrid = 3;
        /// <summary>
        /// With startingGrid 3, rounds 0-3 are 3x3 and rounds 4-7 are 4x4, and the grid keeps
        /// growing by one with no upper limit.
        /// </summary>
        [SerializeField][Min(1)] private int roundsPerGrid = 4;  // 2 + 2 = 4

        [Header("Endless (optional)")]
        [SerializeField] private PuzzleSet puzzleSet; // leave empty to repeat sourceImage
        [SerializeField] private bool autoAdvanceOnWin = true;
        /// <summary>
        /// Counted in real time and raised to at least 0.5 s where CheckWin uses it.
        /// </summary>
        [SerializeField] private float nextRoundDelay = 1f;

        /// <summary>
        /// Real-time wait before the confetti; zero or less skips the wait.
        /// </summary>
        [SerializeField] private float winDelaySeconds = 2f;          // wait after the win
        [Header("Win FX (Board -> Panel)")]
        [SerializeField] private RectTransform boardScaleTarget;      // board RectTransform (auto-assign = this.board)
        [SerializeField] private RectTransform winPanelScaleTarget;   // WIN panel RectTransform (auto-assign)
        [SerializeField] private AudioSource sfxSource;
        [SerializeField] private AudioClip sfxWin;
        [SerializeField] private float winBoardScaleTime = 0.28f;     // seconds
        [SerializeField] private float winPanelScaleTime = 0.35f;     // seconds
        /// <summary>
        /// Applies to the coin count-up, the scale tweens and the confetti particle simulation; the
        /// confetti duration and the delays run on real time either way.
        /// </summary>
        [SerializeField] private bool useUnscaledTime = true;         // ignore timeScale

        [Header("Confetti (pre-placed)")]
        [Tooltip("Assign a parent GameObject that already contains all your fireworks ParticleSystems in the scene. Keep it disabled by default.")]
        [SerializeField] private GameObject confettiGroup;
        [Tooltip("How long to show the confetti when you win.")]
        [SerializeField] private float confettiShowSeconds = 3f;

        [Header("Win Panel Coins UI (legacy Text)")]
        [SerializeField] private Text winCoinsTotalText;   // shows total coins on Win Panel
        [SerializeField] private Text winCoinsGainText;    // shows "+50/+100" under the title
        /// <summary>
        /// Zero or less skips the count-up loop, and the total is written once.
        /// </summary>
        [SerializeField] private float coinsCountUpTime = 0.6f;

        [Header("Mode UI - Top Bar (Two Icons)")]
        [SerializeField] private Image topIconSwap;      // the "questionmark-nobg" icon
        [SerializeField] private Image topIconSliding;   // the "sliding-icon" icon
        [SerializeField] private Color activeIconColor = Color.white;
        [SerializeField] private Color inactiveIconColor = new Color(1f, 1f, 1f, 0.35f);
        [SerializeField][Range(0.5f, 1.5f)] private float activeIconScale = 1.0f;
        [SerializeField][Range(0.5f, 1.5f)] private float inactiveIconScale = 0.9f;

        /// <summary>
        /// Built in cell order, so tiles[i] has correct cell i; where each tile sits now is tracked
        /// by its currentIndex, not by list order.
        /// </summary>
        private readonly List<Tile> tiles = new List<Tile>();
        /// <summary>
        /// Side length actually built, at least 2, even if config.gridSize is lower.
        /// </summary>
        private int grid;
        /// <summary>
        /// Cell of the gap in Sliding mode. BuildSolved puts it in the last cell, and the sliding
        /// shuffle and TrySlide move it.
        /// </summary>
        private int emptyIndex;
        /// <summary>
        /// Zero-based round counter that drives mode, grid and image choice; only OnClickRestartAll
        /// resets it.
        /// </summary>
        [SerializeField] private int roundIndex = 0;
        /// <summary>
        /// Pending auto-advance; the Next, Restart and Restart All handlers stop it and clear it.
        /// </summary>
        private Coroutine nextRoundCo;

        // Panel coins countup coroutine
        private Coroutine coinsUICo;
        // The win sequence of this board; set until the next board is set up, so a win pays once.
        private Coroutine winSeqCo;

        /// <summary>
        /// Produces the tile sprites; slices[i] goes to the tile whose correct cell is i.
        /// </summary>
        private IImageSlicer slicer = new SpriteSlicer();
        /// <summary>
        /// Stays equal to roundIndex after a fetch, so restarting the same round keeps the same
        /// image.
        /// </summary>
        private int imageRoundStamp = -1; // which roundIndex last fetched a new random image

        public RectTransform Board => board;
        public BoardLayout Layout { get; private set; }
        /// <summary>
        /// Falls back to Swap when no config is assigned.
        /// </summary>
        public PuzzleMode CurrentMode => config != null ? config.mode : PuzzleMode.Swap;
        public PuzzleConfig Config => config;

        public IReadOnlyList<Tile> Tiles => tiles;
        public bool IsPaused { get; private set; }

        [Header("Timer")]
        [SerializeField] private Timer.TimerController timer;

        [Header("Hint (optional)")]
        [SerializeField] private HintSystem hintSystem;
        [SerializeField] private Timer.TimerHUD timerHUD;

        [Header("Pause")]
        [SerializeField] private GameObject pausePanelGO;
        [SerializeField] private CanvasGroup boardCanvasGroup;
        [SerializeField] private Button pauseButton;
        [SerializeField] private Button resumeButton;
        [SerializeField] private Button resetInPauseButton;
        [SerializeField] private Button mainMenuButton;
        [SerializeField] private UnityEngine.Events.UnityEvent onGoToMainMenu;

        /// <summary>
        /// Null for Screen Space Overlay canvases, which is what RectTransformUtility expects for
        /// them.
        /// </summary>
        public Camera UICamera
        {
            get
            {
                var canvas = board ? board.GetComponentInParent<Canvas>() : null;
                if (canvas != null && canvas.renderMode == RenderMode.ScreenSpaceCamera)
                    return canvas.worldCamera;
                return null;
            }
        }

        /// <summary>
        /// Wires the buttons and timer events and hides all panels before Start builds the first
        /// board.
        /// </summary>
        void Awake()
        {
            // Reshuffles the current board; it does not rebuild it, change the image or reset the
            // timer.
            if (shuffleButton) shuffleButton.onClick.AddListener(() => StartCoroutine(Shuffle()));
            if (resetButton) resetButton.onClick.AddListener(OnClickRestartRound);

            if (pauseButton) pauseButton.onClick.AddListener(PressPause);
            if (resumeButton) resumeButton.onClick.AddListener(PressResume);
            if (resetInPauseButton) resetInPauseButton.onClick.AddListener(OnClickRestartRound);
            if (mainMenuButton) mainMenuButton.onClick.AddListener(() => { onGoToMainMenu?.Invoke(); });

            if (timer != null)
            {
                timer.OnExpired += HandleTimerExpired;
                // The timer's tick event drives the HUD label; this class never writes it.
                if (timerHUD != null) timer.OnTick += timerHUD.UpdateLabel;
            }

            if (pausePanelGO) pausePanelGO.SetActive(false);
            if (winPanelGO) winPanelGO.SetActive(false);
            if (failPanelGO) failPanelGO.SetActive(false);
        }

        /// <summary>
        /// Gives the first board the same preview-then-shuffle flow as later rounds.
        /// </summary>
        IEnumerator Start()
        {
            yield return RebuildThenShuffle();
        }

        /// <summary>
        /// Undoes the timer subscriptions made in Awake, so the timer stops calling into a
        /// destroyed manager.
        /// </summary>
        void OnDestroy()
        {
            if (timer != null)
            {
                timer.OnExpired -= HandleTimerExpired;
                if (timerHUD != null) timer.OnTick -= timerHUD.UpdateLabel;
            }
        }

        // ---- Pause ----
        public void PressPause()
        {
            // Repeat presses are ignored, so a single PressResume undoes the pause.
            if (IsPaused) return;
            IsPaused = true;

            if (timer != null && config.useTimer) timer.Pause();

            // Turning off interaction and raycasts blocks drags and clicks; SwapTiles and TrySlide
            // also return early while paused.
            if (boardCanvasGroup)
            {
                boardCanvasGroup.interactable = false;
                boardCanvasGroup.blocksRaycasts = false;
            }
            if (pausePanelGO) pausePanelGO.SetActive(true);
        }

        public void PressResume()
        {
            if (!IsPaused) return;
            IsPaused = false;

            if (pausePanelGO) pausePanelGO.SetActive(false);

            if (boardCanvasGroup)
            {
                boardCanvasGroup.interactable = true;
                boardCanvasGroup.blocksRaycasts = true;
            }

            if (timer != null && config.useTimer) timer.StartTimer();
        }

        /// <summary>
        /// keepMode stops the rebuild from replacing the chosen mode. The grid is still recomputed
        /// for roundIndex, and the image stays because roundIndex is unchanged.
        /// </summary>
        public void SetMode(PuzzleMode m)
        {
            config.mode = m;
            UpdateModeTopBarIcons();
            StartCoroutine(RebuildThenShuffle(keepMode: true));
        }

        /// <summary>
        /// Full round setup: image, mode and grid, solved board, paused timer reset, preview wait,
        /// shuffle, then timer start and hint reset.
        /// </summary>
        IEnumerator RebuildThenShuffle(bool keepMode = false)
        {
            // Endless: change image only when roundIndex changes
            if (config != null && config.endlessMode && puzzleSet != null)
            {
                // A null source image forces a fetch even when the round hasn't changed.
                if (imageRoundStamp != roundIndex || config.sourceImage == null)
                {
                    var next = NextSpriteFromSet();
                    // If the set yields nothing, the old image stays but the stamp still moves to
                    // this round.
                    if (next != null) config.sourceImage = next;
                    imageRoundStamp = roundIndex;
                }
            }

            // choose mode & grid (alternating or normal randomization/progression)
            if (useAlternatingModeGridPattern)
            {
                ComputeAlternatingPattern(roundIndex, out var altMode, out var altGrid);
                if (!keepMode) config.mode = altMode;
                config.gridSize = altGrid;
            }
            else
            {
                if (randomizeModePerRound && !keepMode)
                {
                    // The draw happens on every rebuild, so restarting the same round can change
                    // its mode.
                    float r = UnityEngine.Random.value;
                    config.mode = (r < swapWeight) ? PuzzleMode.Swap : PuzzleMode.Sliding;
                }
                // With phased progression off, this returns config.gridSize, so the grid stays
                // what the config holds.
                config.gridSize = GetGridForRound(roundIndex);
            }

            UpdateModeTopBarIcons();

            // rebuild solved board & set timer and wait preview
            BuildSolved();

            if (timer != null && config.useTimer)
            {
                // Example: Sliding on a 4x4 grid gives 300 s; Swap on 6x6 gives 180 + 60 = 240 s.
                int seconds = SecondsFor(config.mode, config.gridSize);
                // Reset to the new time and paused, so the countdown does not run during the
                // solved preview or the shuffle. It starts only after the shuffle finishes.
                timer.ResetTimer(seconds, pause: true);
                timer.Pause();
            }

            // Waits in real time, so timeScale doesn't affect it; negative settings count as zero.
            float preview = Mathf.Max(0f, config.solvedPreviewSeconds);
            if (preview > 0f) yield return new WaitForSecondsRealtime(preview);

            yield return Shuffle();

            // A pause during the preview keeps the clock stopped; Resume starts it.
            if (timer != null && config.useTimer && startTimerAfterShuffle && !IsPaused)
                timer.StartTimer();

            if (hintSystem != null)
                hintSystem.ResetForNewRound();
            HideFail();
            HideWin();
            UpdateModeTopBarIcons();
        }

        // Alternating pattern computation:
        // mode alternates every round (even=Swap, odd=Sliding)
        // grid bumps every roundsPerGrid rounds starting from startingGrid
        private void ComputeAlternatingPattern(int round, out PuzzleMode mode, out int outGrid)
        {
            // Round 0 is Swap and round 1 is Sliding; with keepMode the mode is dropped, but the
            // grid still applies.
            mode = (round % 2 == 0) ? PuzzleMode.Swap : PuzzleMode.Sliding;
            int k = Mathf.Max(1, roundsPerGrid);
            // Negative rounds clamp to group 0.
            int groupIndex = Mathf.Max(0, round / k);
            // Example: startingGrid 3, roundsPerGrid 4, round 9 gives group 9/4 = 2, so grid 5 and
            // mode Sliding.
            outGrid = Mathf.Max(2, startingGrid + groupIndex);
        }

        /// <summary>
        /// Replaces every child of board with grid*grid new tiles placed at their solved cells; in
        /// Sliding mode the tile in the last cell is the gap and gets no sprite.
        /// </summary>
        private void BuildSolved()
        {
            // Clearing winSeqCo here lets CheckWin react again on the new board.
            StopWinSequence();
            HideWin(); HideFail();

            if (config == null || board == null || tilePrefab == null)
            {
                Debug.LogError("PuzzleManager: assign Config, Board and TilePrefab.");
                return;
            }

            var gl = board.GetComponent<GridLayoutGroup>();
            // The layout group is turned off so it can't override the anchoredPosition set on each
            // tile.
            if (gl) gl.enabled = false;

            for (int i = board.childCount - 1; i >= 0; i--)
                Destroy(board.GetChild(i).gameObject);
            tiles.Clear();

            // Forces a layout pass so board.rect has its current size before the cell size is
            // computed.
            Canvas.ForceUpdateCanvases();

            grid = Mathf.Max(2, config.gridSize);
            Layout = new BoardLayout(board.rect.size, grid, grid, spacing);

            var slices = config.sourceImage != null
                ? slicer.Slice(config.sourceImage, grid, grid)
                : new List<Sprite>(new Sprite[grid * grid]);

            for (int i = 0; i < grid * grid; i++)
            {
                var go = Instantiate(tilePrefab, board);
                var rt = go.GetComponent<RectTransform>();
                rt.localScale = Vector3.one;
                rt.sizeDelta = new Vector2(Layout.CellSize, Layout.CellSize);
                rt.anchoredPosition = Layout.PositionForIndex(i);

                var tile = go.GetComponent<Tile>();
                // Only Sliding mode has a gap; in Swap mode every cell shows a piece of the
                // picture.
                bool empty = (config.mode == PuzzleMode.Sliding) && (i == grid * grid - 1);
                Sprite spr = empty ? null : slices[i];
                // Both index arguments are i because the board starts solved.
                tile.Init(this, spr, i, i, empty);
                tiles.Add(tile);
            }

            // The gap starts in the last cell, where the empty tile was just made.
            emptyIndex = grid * grid - 1;

            // Undoes the zero scale that an earlier win tween left on the board, and keeps the win
            // panel at zero scale until the next win grows it.
            if (!boardScaleTarget) boardScaleTarget = board;
            if (winPanelGO && !winPanelScaleTarget) winPanelScaleTarget = winPanelGO.GetComponent<RectTransform>();
            if (boardScaleTarget) boardScaleTarget.localScale = Vector3.one;
            if (winPanelGO && winPanelScaleTarget) winPanelScaleTarget.localScale = Vector3.zero;

            UpdateModeTopBarIcons();
        }

        /// <summary>
        /// Mixes the existing tiles in place, with no rebuild; it finishes within one frame.
        /// </summary>
        IEnumerator Shuffle()
        {
            // Uses a new generator for each shuffle, separate from UnityEngine.Random.
            var rng = new System.Random();
            // Cancels a running win sequence, so shuffling after a win gives a playable board.
            StopWinSequence();

            if (CurrentMode == PuzzleMode.Swap)
            {
                int n = tiles.Count;
                // dest[i] is the new cell of tiles[i]; positions are set directly, with no
                // animation.
                int[] dest = Shuffler.Derangement(n, rng);
                for (int i = 0; i < n; i++)
                {
                    var t = tiles[i];
                    int newIdx = dest[i];
                    t.SetCurrentIndex(newIdx);
                    t.Rect.anchoredPosition = Layout.PositionForIndex(newIdx);
                }
            }
            else
            {
                // Example: 3x3 gives 9*16 = 144 moves and 2x2 gives 64; 8x8 would give 1024,
                // clamped to 1000.
                int steps = Mathf.Clamp(grid * grid * 16, 60, 1000);
                // The random moves begin from the current gap: the last cell after BuildSolved.
                Shuffler.SlidingRandomMoves(tiles, Layout, grid, ref emptyIndex, rng, steps);
            }

            HideFail(); HideWin();
            yield break;
        }

        // ---- Move logic ----
        public void SwapTiles(Tile a, Tile b, bool playerAction)
        {
            // Swaps the cells of two tiles; only calls marked playerAction check for a win.
            if (IsPaused) return;

            // Both indices are read before either is written, so no temporary tile is needed; a
            // tile swapped with itself stays put.
            int ia = a.currentIndex, ib = b.currentIndex;
            a.SetCurrentIndex(ib); b.SetCurrentIndex(ia);
            a.Rect.anchoredPosition = Layout.PositionForIndex(ib);
            b.Rect.anchoredPosition = Layout.PositionForIndex(ia);

            if (playerAction) CheckWin();
        }

        /// <summary>
        /// Moves the tile into the gap only when Shuffler.AreAdjacent accepts the pair. Example on
        /// 3x3 with the gap at 8: the tile at cell 5 moves to 8, and the gap moves to 5.
        /// </summary>
        public void TrySlide(Tile t)
        {
            if (IsPaused) return;
            if (!Shuffler.AreAdjacent(grid, t.currentIndex, emptyIndex)) return;
            int a = t.currentIndex;
            // The gap tile must be found before t takes its index; otherwise two tiles share
            // emptyIndex and the lookup could return t.
            var gap = FindByCurrentIndex(emptyIndex);
            t.SetCurrentIndex(emptyIndex);
            t.Rect.anchoredPosition = Layout.PositionForIndex(emptyIndex);
            if (gap != null) { gap.SetCurrentIndex(a); gap.Rect.anchoredPosition = Layout.PositionForIndex(a); }
            emptyIndex = a;
            // Unlike SwapTiles, every slide is treated as a player move and checks for a win.
            CheckWin();
        }

        /// <summary>
        /// Maps the screen point into board-local space. It returns the tile whose cell contains
        /// the point, or else the nearest non-gap tile by center distance. It returns null when the
        /// point can't be mapped or no tile qualifies.
        /// </summary>
        public Tile FindDropTarget(Vector2 screenPos, Tile ignore)
        {
            var cam = UICamera;
            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(board, screenPos, cam, out var local))
                return null;

            float cell = Layout.CellSize;
            foreach (var t in tiles)
            {
                if (t == null || t == ignore || t.isEmpty) continue;
                var p = t.Rect.anchoredPosition;
                // Each tile's cell is a cell-sized square centered on its anchored position.
                var r = new Rect(p - Vector2.one * (cell * 0.5f), new Vector2(cell, cell));
                if (r.Contains(local)) return t;
            }

            // This fallback handles points in the spacing between cells or outside the board.
            Tile best = null;
            float bestDist = float.MaxValue;
            foreach (var t in tiles)
            {
                if (t == null || t == ignore || t.isEmpty) continue;
                float d = (t.Rect.anchoredPosition - local).sqrMagnitude;
                if (d < bestDist) { bestDist = d; best = t; }
            }
            return best;
        }

        /// <summary>
        /// Linear scan that returns the first tile at that cell, or null.
        /// </summary>
        public Tile FindByCurrentIndex(int idx)
        {
            for (int i = 0; i < tiles.Count; i++)
                if (tiles[i].currentIndex == idx) return tiles[i];
            return null;
        }

        // ---- WIN / FAIL ----
        public void CheckWin()
        {
            // Once a win has started, further moves can't pay again until BuildSolved or Shuffle
            // clears winSeqCo.
            if (winSeqCo != null) return;
            for (int i = 0; i < tiles.Count; i++)
            {
                var t = tiles[i];
                // The gap tile is skipped, so only the picture tiles decide the win.
                if (t.isEmpty) continue;
                if (t.currentIndex != t.correctIndex) return;
            }

            // Stops the countdown so the fail panel can't appear during the win delay, while the
            // win panel is still hidden.
            if (timer != null) timer.Pause();

            // ---- COINS ----
            int reward = (CurrentMode == PuzzleMode.Swap) ? 50 : 100;

            // The balance is read before and after the award, so the count-up runs from the old
            // total to the new one.
            var prev = GetBankBalanceSafe();
            CoinBank.AwardCoinsSafe(reward);
            var next = GetBankBalanceSafe();

            if (winCoinsGainText) winCoinsGainText.text = $" Reward: +{reward}";

            // A running count-up is stopped first so that two never write the label.
            if (coinsUICo != null) StopCoroutine(coinsUICo);
            coinsUICo = StartCoroutine(CountUpCoins(prev, next));

            winSeqCo = StartCoroutine(PlayWinSequenceDelayed());

            // Auto-advance needs endless mode, a puzzle set and autoAdvanceOnWin all at once.
            if (config.endlessMode && puzzleSet != null && autoAdvanceOnWin)
                nextRoundCo = StartCoroutine(AdvanceNextRoundAfterDelay(Mathf.Max(0.5f, nextRoundDelay)));
        }

        /// <summary>
        /// Sets the reward label with the mode name and plays the win presentation; it does not
        /// check the board, pause the timer or pay coins.
        /// </summary>
        public void FlashWinEarly()
        {
            if (winCoinsGainText)
            {
                int reward = (CurrentMode == PuzzleMode.Swap) ? 50 : 100;
                winCoinsGainText.text = $"{CurrentModeName()} Reward: +{reward}";
            }
            StartCoroutine(PlayWinSequenceDelayed());
        }

        // ---- UI events ----
        public void OnClickNextRound()
        {
            // Cancels a pending auto-advance so the round doesn't advance twice.
            if (nextRoundCo != null) { StopCoroutine(nextRoundCo); nextRoundCo = null; }
            // Resuming first restores board input and clears IsPaused, which RebuildThenShuffle
            // checks before starting the timer.
            if (IsPaused) PressResume();

            if (winPanelGO && winPanelGO.activeSelf) winPanelGO.SetActive(false);
            if (failPanelGO && failPanelGO.activeSelf) failPanelGO.SetActive(false);

            AdvanceRound();
            // The rebuild runs after roundIndex has moved, so endless mode fetches a new image.
            StartCoroutine(RebuildThenShuffle());
        }

        public void OnClickRestartRound()
        {
            if (nextRoundCo != null) { StopCoroutine(nextRoundCo); nextRoundCo = null; }
            if (IsPaused) PressResume();

            if (winPanelGO && winPanelGO.activeSelf) winPanelGO.SetActive(false);
            if (failPanelGO && failPanelGO.activeSelf) failPanelGO.SetActive(false);

            // roundIndex is unchanged, so the image stays; the mode can still be redrawn when
            // random mode is on.
            StartCoroutine(RebuildThenShuffle());
        }

        public void OnClickhome()
        {
            // Loads the scene at build index 0.
            UnityEngine.SceneManagement.SceneManager.LoadScene(0);
        }

        public void OnClickRestartAll()
        {
            if (nextRoundCo != null) { StopCoroutine(nextRoundCo); nextRoundCo = null; }
            if (IsPaused) PressResume();

            if (winPanelGO && winPanelGO.activeSelf) winPanelGO.SetActive(false);
            if (failPanelGO && failPanelGO.activeSelf) failPanelGO.SetActive(false);

            // Back to the first grid and mode; endless mode fetches a new image only if the stamp
            // isn't already 0.
            roundIndex = 0;
            StartCoroutine(RebuildThenShuffle());
        }

        void AdvanceRound()
        {
            roundIndex += 1;
        }

        /// <summary>
        /// Advances the round after a real-time wait; RebuildThenShuffle hides the win and fail
        /// panels when it finishes.
        /// </summary>
        IEnumerator AdvanceNextRoundAfterDelay(float sec)
        {
            yield return new WaitForSecondsRealtime(sec);
            AdvanceRound();
            HideWin();
            yield return RebuildThenShuffle();
        }

        // ---- Endless helpers ----
        private Sprite NextSpriteFromSet()
        {
            // Returns null for a missing or empty set, so the caller keeps the current image.
            if (puzzleSet == null || puzzleSet.images == null || puzzleSet.images.Count == 0)
                return null;

            return puzzleSet.NextFromBag();
        }

        /// <summary>
        /// Shows fail only if the win panel isn't already up; the timer is left as it is.
        /// </summary>
        private void HandleTimerExpired()
        {
            if (winPanelGO && winPanelGO.activeSelf) return;
            ShowFail();
        }

        private void ShowFail()
        {
            if (!failPanelGO) return;
            if (!failPanelGO.activeSelf) failPanelGO.SetActive(true);
        }

        private void HideWin() { if (winPanelGO) winPanelGO.SetActive(false); }

        /// <summary>
        /// Confetti is hidden here because stopping the coroutine skips the SetActive(false) at the
        /// end of ShowConfettiForSeconds.
        /// </summary>
        private void StopWinSequence()
        {
            if (winSeqCo != null) StopCoroutine(winSeqCo);
            winSeqCo = null;
            if (confettiGroup) confettiGroup.SetActive(false);
        }
        private void HideFail() { if (failPanelGO) failPanelGO.SetActive(false); }

        // ---- Mode/Grid progression ----
        private int GetGridForRound(int r)
        {
            // Example with the default 5/5/5: rounds 0-4 give 3, rounds 5-9 give 4 and rounds
            // 10-14 give 5; from round 15 each call picks 3, 4 or 5 at random.
            if (!usePhasedGridProgression)
                return Mathf.Max(2, config.gridSize);

            int p2Start = phase1Rounds;
            int p3Start = phase1Rounds + phase2Rounds;
            int p4Start = phase1Rounds + phase2Rounds + phase3Rounds;

            if (r < p2Start) return 3;
            if (r < p3Start) return 4;
            if (r < p4Start) return 5;

            // Random.Range with int bounds leaves out the maximum, so the index is 0, 1 or 2.
            int[] outs = new int[] { 3, 4, 5 };
            return outs[UnityEngine.Random.Range(0, outs.Length)];
        }

        /// <summary>
        /// Fixed times for sizes 3 to 5, with Sliding given more time than Swap, then linear growth
        /// per extra row.
        /// </summary>
        private int SecondsFor(PuzzleMode m, int g)
        {
            if (m == PuzzleMode.Swap)
            {
                if (g == 3) return 60;
                if (g == 4) return 120;
                if (g == 5) return 180;
                // Example: Swap 7x7 gives 180 + 2*60 = 300 s.
                return 180 + (g - 5) * 60;
            }
            else
            {
                if (g == 3) return 180;
                if (g == 4) return 300;
                if (g == 5) return 480;
                // Example: Sliding 6x6 gives 480 + 120 = 600 s.
                return 480 + (g - 5) * 120;
            }
        }

        // ---- Coins on Win Panel (count-up) ----
        private IEnumerator CountUpCoins(int from, int to)
        {
            // Interpolates the shown total over coinsCountUpTime and rounds it each frame; the
            // final write also covers a duration of zero or less, when the loop never runs.
            float t = 0f;

            while (t < coinsCountUpTime)
            {
                t += (useUnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime);
                float k = Mathf.Clamp01(t / coinsCountUpTime);
                // Example: from 200 to 300 over 0.6 s, the label shows 250 at t = 0.3 s.
                int v = Mathf.RoundToInt(Mathf.Lerp(from, to, k));
                if (winCoinsTotalText) winCoinsTotalText.text = v.ToString();
                yield return null;
            }

            if (winCoinsTotalText) winCoinsTotalText.text = to.ToString();
        }

        // Safe balance read (supports Balance/Coins property or field)
        private int GetBankBalanceSafe()
        {
            // Looks for a public static int Balance or Coins on CoinBank by reflection, properties
            // before fields; a failure or no match falls back to the "coins" PlayerPrefs key, or 0
            // if unset.
            try
            {
                var t = typeof(CoinBank);

                var p = t.GetProperty("Balance", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static);
                if (p != null && p.PropertyType == typeof(int)) return (int)p.GetValue(null);

                p = t.GetProperty("Coins", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static);
                if (p != null && p.PropertyType == typeof(int)) return (int)p.GetValue(null);

                var f = t.GetField("Balance", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static);
                if (f != null && f.FieldType == typeof(int)) return (int)f.GetValue(null);

                f = t.GetField("Coins", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static);
                if (f != null && f.FieldType == typeof(int)) return (int)f.GetValue(null);
            }
            catch { /* ignore */ }

            return PlayerPrefs.GetInt("coins", 0);
        }

        // ---- Win sequence (wait -> confetti -> board shrink -> panel appear grow) ----
        private IEnumerator PlayWinSequenceDelayed()
        {
            // The waits use real time, so they run even while timeScale is zero.
            if (winDelaySeconds > 0f)
                yield return new WaitForSecondsRealtime(winDelaySeconds);

            yield return ShowConfettiForSeconds(confettiShowSeconds);
            yield return PlayWinSequence();
        }

        private IEnumerator ShowConfettiForSeconds(float seconds)
        {
            // With no confetti group there is no wait, so the panel follows the win delay at once.
            if (confettiGroup == null) yield break;

            if (!confettiGroup.activeSelf) confettiGroup.SetActive(true);

            // Includes inactive children, so systems under disabled objects are set up too.
            var systems = confettiGroup.GetComponentsInChildren<ParticleSystem>(true);
            foreach (var ps in systems)
            {
                var main = ps.main;
                main.useUnscaledTime = useUnscaledTime;
                // Clear then Play restarts each system from empty, even if it was left mid-burst.
                ps.Clear(true);
                ps.Play(true);
            }

            float t = 0f;
            while (t < seconds)
            {
                // The duration runs on real time no matter what useUnscaledTime is set to.
                t += Time.unscaledDeltaTime;
                yield return null;
            }

            foreach (var ps in systems)
                ps.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);

            confettiGroup.SetActive(false);
        }

        /// <summary>
        /// Shrinks the board to zero while the win panel grows from zero, each over its own
        /// duration in one shared loop.
        /// </summary>
        private IEnumerator PlayWinSequence()
        {
            if (!boardScaleTarget) boardScaleTarget = board;
            if (winPanelGO && !winPanelScaleTarget) winPanelScaleTarget = winPanelGO.GetComponent<RectTransform>();

            if (winPanelGO && !winPanelGO.activeSelf) winPanelGO.SetActive(true);

            // The panel starts at zero scale so it doesn't show at full size for a frame before
            // the tween.
            if (winPanelScaleTarget) winPanelScaleTarget.localScale = Vector3.zero;

            if (sfxSource && sfxWin) sfxSource.PlayOneShot(sfxWin);

            float t = 0f;
            Vector3 boardFrom = boardScaleTarget ? boardScaleTarget.localScale : Vector3.one;
            Vector3 boardTo = Vector3.zero;
            Vector3 panelFrom = Vector3.zero;
            Vector3 panelTo = Vector3.one;

            // Runs for the longer duration, and the clamp holds the shorter tween at its end
            // value. Example: with 0.28 s and 0.35 s, the board stays at zero while the panel
            // finishes.
            while (t < Mathf.Max(winBoardScaleTime, winPanelScaleTime))
            {
                float dt = useUnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
                t += dt;

                // A duration of zero or less skips that tween; the assignments after the loop snap
                // it to its final scale.
                if (boardScaleTarget && winBoardScaleTime > 0f)
                {
                    float k = Mathf.Clamp01(t / winBoardScaleTime);
                    boardScaleTarget.localScale = Vector3.Lerp(boardFrom, boardTo, k);
                }
                if (winPanelScaleTarget && winPanelScaleTime > 0f)
                {
                    float k = Mathf.Clamp01(t / winPanelScaleTime);
                    winPanelScaleTarget.localScale = Vector3.Lerp(panelFrom, panelTo, k);
                }
                yield return null;
            }

            if (boardScaleTarget) boardScaleTarget.localScale = Vector3.zero;
            if (winPanelScaleTarget) winPanelScaleTarget.localScale = Vector3.one;
        }

        /// <summary>
        /// Label text used only by FlashWinEarly.
        /// </summary>
        private string CurrentModeName()
        {
            return CurrentMode == PuzzleMode.Swap ? "Classic (Swap)" : "Sliding";
        }

        // ---- Top Bar Icons Management ----
        private void UpdateModeTopBarIcons()
        {
            // Both icons stay visible: the current mode's icon gets the active color and scale,
            // and the other gets the inactive ones.
            bool swapTurn = (CurrentMode == PuzzleMode.Swap);

            if (topIconSwap)
            {
                topIconSwap.color = swapTurn ? activeIconColor : inactiveIconColor;
                topIconSwap.transform.localScale = Vector3.one * (swapTurn ? activeIconScale : inactiveIconScale);
                if (!topIconSwap.gameObject.activeSelf) topIconSwap.gameObject.SetActive(true);
            }

            if (topIconSliding)
            {
                topIconSliding.color = swapTurn ? inactiveIconColor : activeIconColor;
                topIconSliding.transform.localScale = Vector3.one * (swapTurn ? inactiveIconScale : activeIconScale);
                if (!topIconSliding.gameObject.activeSelf) topIconSliding.gameObject.SetActive(true);
            }
        }
    }
}
