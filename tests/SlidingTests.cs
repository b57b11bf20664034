/*
 * Drives the "Sliding" scene, where PuzzleManager builds a grid of Tile objects for each round. A
 * round is played in Swap mode, where two tiles trade cells, or in Sliding mode, where a tile
 * moves into the one empty cell. Properties read manager state, private fields through game.Field,
 * and cell positions in world space; Host.Build.Set writes private fields to pick a round or
 * shorten the win sequence. Helpers solve a round either by dragging each misplaced tile to its
 * correct cell or, on a 3×3 sliding board, by a breadth-first search that yields the cells to tap.
 * The last tests run the puzzle modes, TilePool, Shuffler and the image bag directly on boards
 * built here.
 */
using System.Collections.Generic;
using System.Linq;
using PuzzleGame.Economy;
using SlidingPuzzle;
using Timer;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class SlidingTests
    {
        /// <summary>
        /// Board is the tile parent, Buy the hint purchase panel, and Hint a whole click command.
        /// </summary>
        private const string Board = "Canvas/PuzzleManager/Board", Buy = "Canvas/Buy Hint Panel", Hint = "click Canvas/Top Bar/Hint";
        /// <summary>
        /// Set by Start or by a test itself; every property below reads through it.
        /// </summary>
        private Game game;
        private PuzzleManager Manager => game.Get<PuzzleManager>("Canvas/PuzzleManager");
        private TimerController Timer => game.Get<TimerController>("Canvas/Top Bar/Timer");
        private string Clock => Label("Top Bar/Timer");
        private string Label(string path) => game.Get<Text>("Canvas/" + path).text;
        private int Round => game.Field<int>(Manager, "roundIndex");
        private string Picture => Manager.Config.sourceImage.name;
        private Tile Gap => Manager.Tiles.Single(t => t.isEmpty);
        private Tile At(int cell) => Manager.FindByCurrentIndex(cell);
        /// <summary>
        /// Tiles are addressed by sibling index under the board, e.g. ".../Board/#3".
        /// </summary>
        private string Path(Tile t) => $"{Board}/#{t.transform.GetSiblingIndex()}";
        /// <summary>
        /// Layout positions are relative to the board, so the board's world position is added
        /// before comparing with tile transforms.
        /// </summary>
        private Vector2 Cell(int i) => (Vector2)Manager.Board.position + Manager.Layout.PositionForIndex(i);
        private bool Shown(string path) => game.Find("Canvas/" + path).activeSelf;
        private GameObject Prefab => game.Field<GameObject>(Manager, "tilePrefab");

        // A new scene once its first round is set up; then, if asked, the given round as Reset restarts it.
        private void Start(int round = -1)
        {
            // The 0.8 s wait takes the round past its solved preview, once the clock is running.
            game = new Game("Sliding");
            game.Do("wait 0.8");
            // The default of -1 keeps the first round.
            if (round >= 0) Restart(round);
        }

        /// <summary>
        /// Setting roundIndex alone changes nothing until Reset rebuilds the round from it.
        /// </summary>
        private void Restart(int round) { Host.Build.Set(Manager, "roundIndex", round); game.Do("click Canvas/Reset", "wait 0.8"); }

        // No wait before the confetti and none of it: the win panel is in at once.
        private void QuickWin() => Host.Build.Set(Host.Build.Set(Manager, "winDelaySeconds", 0f), "confettiShowSeconds", 0f);

        /// <summary>
        /// Invariant formatting keeps a dot as the decimal separator in the coordinates under any
        /// culture.
        /// </summary>
        private void Drag(Tile t, int cell) => game.Do(System.FormattableString.Invariant($"drag {Path(t)} {Cell(cell).x} {Cell(cell).y}"));

        /// <summary>
        /// ToList snapshots the tiles because each drag swaps two of them; a tile already sent home
        /// by an earlier swap fails the check and is skipped.
        /// </summary>
        private void SolveByDrags() { foreach (var t in Manager.Tiles.ToList()) if (t.currentIndex != t.correctIndex) Drag(t, t.correctIndex); }

        // Breadth-first search over the 3×3 board ('8' is the gap): the cells to tap.
        private List<int> SlidingSolution()
        {
            // The state string holds, for cells 0 to 8, the correct index of the tile there;
            // "012345678" is solved.
            var start = string.Concat(Enumerable.Range(0, 9).Select(i => (char)('0' + At(i).correctIndex)));
            // Maps each reached state to its parent and the cell tapped to reach it; the start has
            // no parent.
            var from = new Dictionary<string, (string s, int n)> { [start] = (null, -1) };
            // The search stops once the solved state is reached; if it were unreachable, the queue
            // would empty and Dequeue would throw.
            for (var queue = new Queue<string>(new[] { start }); !from.ContainsKey("012345678");)
            {
                var s = queue.Dequeue();
                int e = s.IndexOf('8');
                // Neighbours of gap cell e: up and down by 3, and left or right only when that
                // stays in the row; e = 3 gives 0, 6 and 4, since 2 is the end of the row above.
                foreach (int n in new[] { e - 3, e + 3, e % 3 > 0 ? e - 1 : -1, e % 3 < 2 ? e + 1 : -1 }.Where(n => n >= 0 && n < 9))
                {
                    // The tile at n moves into the gap, so n is the cell tapped.
                    var c = s.ToCharArray(); c[e] = c[n]; c[n] = '8';
                    // TryAdd queues only unseen states, so each is expanded once and the first
                    // path found is a shortest one.
                    if (from.TryAdd(new string(c), (s, n))) queue.Enqueue(new string(c));
                }
            }
            var taps = new List<int>();
            // Walks parents back from the solved state, inserting at the front so the taps come
            // out in play order.
            for (var k = "012345678"; from[k].s != null; k = from[k].s) taps.Insert(0, from[k].n);
            return taps;
        }

        [Fact]
        public void RoundSetUpFollowsThePattern()
        {
            game = new Game("Sliding");
            // Before the wait, the board shows the solved picture and the clock is stopped.
            Assert.All(Manager.Tiles, t => Assert.Equal(t.correctIndex, t.currentIndex)); // the solved preview
            Assert.False(Timer.IsRunning);
            game.Do("wait 0.8");
            Assert.Equal((PuzzleMode.Swap, 3, 9, "01:00"), (Manager.CurrentMode, Manager.Config.gridSize, Manager.Tiles.Count, Clock));
            Assert.True(Timer.IsRunning);
            // Each tile shows its 100×100 slice of the picture with y counted from the bottom,
            // e.g. correctIndex 1 → (100, 200), and no tile starts in its own cell.
            Assert.All(Manager.Tiles, t => Assert.Equal((false, new Rect(t.correctIndex % 3 * 100, (2 - t.correctIndex / 3) * 100, 100, 100), Picture),
                (t.correctIndex == t.currentIndex, t.Img.sprite.rect, t.Img.sprite.texture.name)));
            // The active mode's icon is opaque and the other is dimmed to 0.35.
            Assert.Equal((1f, 0.35f), (game.Get<Image>("Canvas/Top Bar/Swap Icon").color.a, game.Get<Image>("Canvas/Top Bar/Sliding Icon").color.a));

            // Round 1 is 3×3 sliding with three minutes and a hidden gap image; round 4 is 4×4
            // swap with two minutes.
            Restart(1);
            Assert.Equal((PuzzleMode.Sliding, 3, "03:00", false), (Manager.CurrentMode, Manager.Config.gridSize, Clock, Gap.Img.enabled));
            Restart(4);
            Assert.Equal((PuzzleMode.Swap, 4, 16, "02:00"), (Manager.CurrentMode, Manager.Config.gridSize, Manager.Tiles.Count, Clock));
        }

        [Fact]
        public void TapsSlideAndDragsSwap()
        {
            Start(1);
            foreach (var first in new[] { "wait 0", "click Canvas/Shuffle" }) // Shuffle goes on from where the gap is
            {
                game.Do(first);
                int gap = Gap.currentIndex;
                // A tap on a tile not next to the gap changes nothing; a tap on a neighbour moves
                // it into the gap, and the gap takes the neighbour's old cell.
                var far = Manager.Tiles.First(t => !t.isEmpty && !Shuffler.AreAdjacent(3, t.currentIndex, gap));
                var near = Manager.Tiles.First(t => Shuffler.AreAdjacent(3, t.currentIndex, gap));
                int farAt = far.currentIndex, nearAt = near.currentIndex;
                game.Do($"click {Path(far)}");
                Assert.Equal((farAt, gap), (far.currentIndex, Gap.currentIndex));
                game.Do($"click {Path(near)}");
                Assert.Equal((gap, nearAt, Cell(gap)), (near.currentIndex, Gap.currentIndex, (Vector2)near.transform.position));
            }

            // On a fresh swap round, dragging the tile in cell 0 onto cell 5 trades both tiles'
            // cells and positions.
            Start();
            Tile a = At(0), b = At(5);
            Drag(a, 5);
            Assert.Equal((5, 0, Cell(5), Cell(0)), (a.currentIndex, b.currentIndex, (Vector2)a.transform.position, (Vector2)b.transform.position));
        }

        [Fact]
        public void SolvingPaysPlaysTheWinAndStartsTheNextRound()
        {
            Start();
            var first = Picture;
            SolveByDrags();
            // Solving pays 50 at once and stops the clock; the total label reaches 50 by 0.7 s.
            Assert.Equal((50, false, " Reward: +50"), (CoinBank.Balance, Timer.IsRunning, Label("Win Panel/Gain")));
            var firework = game.Get<ParticleSystem>("Canvas/Confetti/Firework 2");
            game.Do("wait 0.7");
            Assert.Equal("50", Label("Win Panel/Total"));
            game.Do("wait 1.5");
            Assert.True(firework.isPlaying);
            // About 5.6 s after the win the confetti has ended and the board is scaled to zero; by
            // 6.9 s round 1 is running in sliding mode with a new picture and no panel.
            game.Do("wait 3.4");
            Assert.False(Shown("Confetti") || firework.isPlaying);
            Assert.Equal((Vector3.zero, Vector3.one), (Manager.Board.localScale, game.Find("Canvas/Win Panel").transform.localScale));
            Assert.Contains("Win", game.Get<AudioSource>("Canvas/Audio").played);
            game.Do("wait 1.3");
            Assert.Equal((1, PuzzleMode.Sliding, Vector3.one), (Round, Manager.CurrentMode, Manager.Board.localScale));
            Assert.NotEqual(first, Picture);
            Assert.False(Shown("Win Panel") || Shown("Fail Panel"));
        }

        [Fact]
        public void SlidingWinPaysMoreAndNextAdvances()
        {
            Start(1);
            // QuickWin makes the win panel appear at once.
            QuickWin();
            // Each tap goes to the tile now in the solution's cell, which moves the gap there.
            foreach (int cell in SlidingSolution()) game.Do($"click {Path(At(cell))}");
            var last = Path(At(5));
            game.Do($"click {last}", $"click {last}"); // solved again while the win plays: it pays once
            // The sliding win pays 100, and pays it only once.
            Assert.Equal(100, CoinBank.Balance);
            // Next goes to round 2, a swap round with one minute.
            game.Do("wait 0.5", "click Canvas/Win Panel/Next", "wait 0.8");
            Assert.Equal((2, PuzzleMode.Swap, "01:00"), (Round, Manager.CurrentMode, Clock));
        }

        [Fact]
        public void ClockPausesExpiresAndTheRoundButtons()
        {
            Start(2);
            var image = Picture;
            // While paused for 1.2 s the clock stays at 01:00, and a drag is refused with a log
            // containing "blocked".
            game.Do("click Canvas/Pause", "wait 1.2");
            Assert.Equal((false, "01:00"), (Timer.IsRunning, Clock));
            Assert.Contains("blocked", game.Do($"drag {Path(At(0))} 640 340"));
            // 1.2 s after resuming, one whole second has gone from the display.
            game.Do("click Canvas/Pause Panel/Resume", "wait 1.2");
            Assert.Equal("00:59", Clock);

            // Forcing 0.3 s remaining lets time run out inside the 0.5 s wait, which shows the
            // fail panel.
            Host.Build.Set(Timer, "remainingF", 0.3f);
            game.Do("wait 0.5");
            Assert.Equal(("00:00", true), (Clock, Shown("Fail Panel")));
            // Retry restarts the same round with the same picture and a full minute.
            game.Do("click Canvas/Fail Panel/Retry", "wait 0.8");
            Assert.Equal((false, 2, image, "01:00"), (Shown("Fail Panel"), Round, Picture, Clock));

            SolveByDrags();
            game.Do("click Canvas/Reset", "wait 6"); // the won round's win sequence ends with it
            Assert.Equal((Vector3.one, false), (Manager.Board.localScale, Shown("Win Panel")));
            QuickWin();
            SolveByDrags();
            // Restart All returns to round 0 in swap mode.
            game.Do("wait 0.5", "click Canvas/Win Panel/Restart All", "wait 0.8");
            Assert.Equal((0, PuzzleMode.Swap), (Round, Manager.CurrentMode));
            // Main Menu from the pause panel loads build index 0.
            game.Do("click Canvas/Pause", "click Canvas/Pause Panel/Main Menu");
            Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
        }

        [Fact]
        public void HintsFreeThenBought()
        {
            Start();
            string Count() => Label("Top Bar/Hint/Hint Count");
            // One free hint at start; using it also writes 0 to hint_lifetime_left, and the -1
            // default tells a missing key apart from 0.
            Assert.Equal("1", Count());
            var wrong = Manager.Tiles.First(t => t.currentIndex != t.correctIndex);
            game.Do(Hint, "wait 0.2");
            Assert.Equal(("0", 0), (Count(), PlayerPrefs.GetInt("hint_lifetime_left", -1)));
            // Two HintPulse images appear on the board, and 1.5 s later the misplaced tile sits in
            // its cell.
            Assert.Equal(2, game.Find(Board).GetComponentsInChildren<Image>().Count(i => i.name == "HintPulse"));
            game.Do("wait 1.5");
            Assert.Equal(wrong.correctIndex, wrong.currentIndex); // then swapped home

            game.Do(Hint);
            // With no hints and no coins, Hint opens the buy panel showing 0 coins and a cost of
            // 20, with Confirm disabled.
            Assert.Equal(("0", "-20"), (Label("Buy Hint Panel/Current Coins"), Label("Buy Hint Panel/Cost")));
            Assert.False(game.Get<Button>($"{Buy}/Confirm").interactable);
            game.Get<HintSystem>("Canvas/Hint System").OnConfirmBuyHint(); // as Confirm would, were it on
            Assert.True(Shown("Not Enough Coins Panel"));
            game.Do($"click {Buy}/Cancel");
            Assert.False(Shown("Buy Hint Panel"));

            // 30 coins buy one hint for 20, leaving 10, and Confirm turns off again afterwards.
            CoinBank.AwardCoinsSafe(30);
            Restart(1);
            game.Do(Hint, $"click {Buy}/Confirm");
            Assert.Equal((10, "1", false), (CoinBank.Balance, Count(), game.Get<Button>($"{Buy}/Confirm").interactable));
            game.Do($"click {Buy}/Close", Hint, "wait 0.2");
            Assert.Equal("0", Count());
            int gap = Gap.currentIndex;
            // In sliding mode the target marker sits on the gap and the pulse on a neighbour.
            Assert.Equal(Cell(gap), (Vector2)game.Find($"{Board}/HintTarget").transform.position);
            var pulse = (Vector2)game.Find($"{Board}/HintPulse").transform.position;
            // Manhattan distance on the 3-wide grid, e.g. cells 0 and 5: |0−2| + |0−1| = 3.
            int Dist(int a, int b) => Mathf.Abs(a % 3 - b % 3) + Mathf.Abs(a / 3 - b / 3);
            // How much closer a tile gets to its correct cell by moving into the gap.
            int Gain(Tile t) => Dist(t.currentIndex, t.correctIndex) - Dist(gap, t.correctIndex);
            var near = Manager.Tiles.Where(t => Shuffler.AreAdjacent(3, t.currentIndex, gap)).ToList();
            // Ties are allowed: the pulsed tile's gain only has to equal the best gain.
            Assert.Equal(near.Max(Gain), Gain(near.Single(t => (Vector2)t.transform.position == pulse)));
        }

        [Fact]
        public void ModeSwitchRebuildsTheBoardInTheChosenMode()
        {
            Start();
            var swap = game.Get<Toggle>("Canvas/Mode Switch/Swap");
            Assert.True(swap.isOn);
            // Switching to sliding rebuilds the board: the Swap toggle goes off, its icon dims,
            // and a tap moves a neighbour into the gap; back in swap mode, no tile is empty.
            game.Do("toggle Canvas/Mode Switch/Sliding on", "wait 0.8");
            Assert.Equal((PuzzleMode.Sliding, false, 0.35f), (Manager.CurrentMode, swap.isOn, game.Get<Image>("Canvas/Top Bar/Swap Icon").color.a));
            int gap = Gap.currentIndex;
            var near = Manager.Tiles.First(t => Shuffler.AreAdjacent(3, t.currentIndex, gap));
            game.Do($"click {Path(near)}");
            Assert.Equal(gap, near.currentIndex);
            game.Do("toggle Canvas/Mode Switch/Swap on", "wait 0.8");
            Assert.Equal((PuzzleMode.Swap, false), (Manager.CurrentMode, Manager.Tiles.Any(t => t.isEmpty)));
        }

        // A caller's board: tiles from TilePool on the scene's Tile prefab, laid out solved.
        private PuzzleContext Context(int grid, bool gap)
        {
            // A bare 400×400 RectTransform serves as the board.
            var board = (RectTransform)new GameObject("Board " + grid).transform;
            board.sizeDelta = new Vector2(400, 400);
            // The last cell is the empty one.
            var ctx = new PuzzleContext { tiles = new List<Tile>(), board = board, layout = new BoardLayout(board.rect.size, grid, grid, 8), gridSize = grid, emptyIndex = grid * grid - 1 };
            TilePool.BuildOrResizeTiles(ctx.tiles, board, Prefab, grid * grid, ctx.layout);
            for (int i = 0; i < ctx.tiles.Count; i++)
            {
                // Tile i starts in cell i; the last tile is the gap only when gap is true.
                ctx.tiles[i].Init(null, null, i, i, gap && i == ctx.emptyIndex);
                ctx.tiles[i].Rect.anchoredPosition = ctx.layout.PositionForIndex(i);
            }
            return ctx;
        }

        [Fact]
        public void PuzzleModesKeepTwoBoardsAlike()
        {
            Start();
            foreach (bool sliding in new[] { false, true })
            {
                // Two identical boards shuffled with the same seed, 42, must end with the same
                // layout.
                PuzzleContext a = Context(3, sliding), b = Context(3, sliding);
                IPuzzleMode Mode(PuzzleContext c) { var m = sliding ? new SlidingMode() : (IPuzzleMode)new SwapMode(); m.Initialize(c); return m; }
                IPuzzleMode ma = Mode(a), mb = Mode(b);
                Assert.True(ma.IsSolved());
                ma.Shuffle(42); mb.Shuffle(42);
                int[] Layout(PuzzleContext c) => c.tiles.Select(t => t.currentIndex).ToArray();
                Assert.Equal(Layout(a), Layout(b));
                Assert.False(ma.IsSolved());

                // In swap mode the first click only selects and returns null; in sliding mode a
                // click on a tile away from the gap also returns null.
                var first = a.tiles.First(t => !sliding || !t.isEmpty && !Shuffler.AreAdjacent(3, t.currentIndex, a.emptyIndex));
                Assert.Null(ma.OnTileClicked(first));
                var second = sliding ? a.tiles.First(t => !t.isEmpty && Shuffler.AreAdjacent(3, t.currentIndex, a.emptyIndex)) : a.tiles[1];
                int from = second.currentIndex, to = sliding ? a.emptyIndex : first.currentIndex;
                // The move names its cells as (from, gap) in sliding mode and as (first tile's
                // cell, second tile's cell) in swap mode.
                var move = ma.OnTileClicked(second).Value;
                Assert.Equal(sliding ? (from, to) : (to, from), (move.A, move.B));
                Assert.Equal((to, a.layout.PositionForIndex(to)), (second.currentIndex, second.Rect.anchoredPosition));
                // Replaying the move on the other board must give the same layout and the same gap
                // cell.
                mb.ApplyRemoteMove(move);
                Assert.Equal(Layout(a).Append(a.emptyIndex), Layout(b).Append(b.emptyIndex));
            }

            // Resizing a 16-tile pool to 9 keeps all 16: those with correctIndex below 9 are
            // active at the smaller cell size, and the rest are inactive at their old width of 94.
            var pool = Context(4, false);
            var small = new BoardLayout(new Vector2(400, 400), 3, 3, 8);
            TilePool.BuildOrResizeTiles(pool.tiles, pool.board, Prefab, 9, small);
            Assert.Equal(16, pool.tiles.Count);
            Assert.All(pool.tiles, t => Assert.Equal(t.correctIndex < 9 ? (true, small.CellSize) : (false, 94f), (t.gameObject.activeSelf, t.Rect.sizeDelta.x)));
        }

        [Fact]
        public void ShuffleRules()
        {
            // AreAdjacent rejects row wraps (2 and 3 or 6 and 5 at width 3, 1 and 2 at width 2)
            // and a cell paired with itself.
            Assert.False(Shuffler.AreAdjacent(3, 2, 3) || Shuffler.AreAdjacent(3, 6, 5) || Shuffler.AreAdjacent(2, 1, 2) || Shuffler.AreAdjacent(3, 4, 4));
            Assert.True(Shuffler.AreAdjacent(3, 2, 5) && Shuffler.AreAdjacent(3, 4, 3));
            // For sizes 2 to 25 and 200 seeds each, Derangement must give a permutation with no
            // fixed point.
            for (int n = 2; n <= 25; n++)
                for (int seed = 0; seed < 200; seed++)
                {
                    var p = Shuffler.Derangement(n, new System.Random(seed));
                    Assert.Equal(Enumerable.Range(0, n), p.OrderBy(i => i));
                    Assert.DoesNotContain(Enumerable.Range(0, n), i => p[i] == i);
                }
        }

        [Fact]
        public void BagShowsEachImageOncePerCycle()
        {
            // With four 1×1 sprites, every run of four draws must give all four, across five
            // cycles.
            var set = ScriptableObject.CreateInstance<PuzzleSet>();
            for (int i = 0; i < 4; i++) set.images.Add(Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero));
            for (int cycle = 0; cycle < 5; cycle++)
                Assert.Equal(4, Enumerable.Range(0, 4).Select(_ => set.NextFromBag()).Distinct().Count());
        }
    }
}
