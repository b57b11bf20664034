/*
 * Exercises the MiniGame hidden-object puzzle: picking elements by screen point, hover, lives,
 * hints, coins, zoom and pan. The puzzle is read from the PuzzleController singleton on each use,
 * so after a restart the helpers see the new puzzle. Tray lists the elements to find in slot
 * order, and Wrong is every listed name not among them. Pick turns an element's world position
 * into a screen point, then presses, releases and waits.
 */
using System;
using System.Linq;
using Learning;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class MiniGameTests
    {
        private const string Bar = "Canvas/Bottom Bar";
        /// <summary>
        /// Wrong draws only from this list, so an element missing from it would never be used as a
        /// wrong pick.
        /// </summary>
        private static readonly string[] Names = { "Apple", "Bell", "Candle", "Drum", "Egg", "Fish" };

        /// <summary>
        /// A property, so each read goes back to the controller and sees a puzzle that has been
        /// replaced.
        /// </summary>
        private static Puzzle Puzzle => PuzzleController.Instance._currentPuzzle;
        private static PuzzleElement Element(string name) => Puzzle.GetPuzzleElements().Single(e => e.name == name);
        private static string[] Tray => Puzzle.GetBottomSprites().Select(s => s.sprite.name).ToArray();
        /// <summary>
        /// Example: with tray Apple, Drum, Fish, Wrong is Bell, Candle, Egg, kept in Names order.
        /// </summary>
        private static string[] Wrong => Names.Except(Tray).ToArray();
        /// <summary>
        /// Read as text so it compares directly with the on-screen coin label.
        /// </summary>
        private static string Coins => PlayerPrefs.GetInt("coins").ToString();

        private static string Point(Vector3 world)
        {
            var p = Camera.main.WorldToScreenPoint(world);
            // Invariant formatting keeps the decimal point a dot whatever the machine's culture.
            return FormattableString.Invariant($"point {p.x} {p.y}");
        }

        /// <summary>
        /// The wait defaults to 0; callers pass 0.6 to get past the half-second gap between picks,
        /// or 3.1 to let a found element finish flying into its slot.
        /// </summary>
        private static void Pick(Game game, string name, float wait = 0f)
            => game.Do(Point(Element(name).transform.position), "press", "release", FormattableString.Invariant($"wait {wait}"));

        [Fact]
        public void StartShowsThreeDistinctElementsInBothTrays()
        {
            var game = new Game("MiniGame");
            Assert.Equal(3, Tray.Distinct().Count());
            // The bottom bar's three slot images show the tray in the same order, and only the
            // tray's elements are marked correct.
            var images = Enumerable.Range(1, 3).Select(i => game.Get<Image>($"{Bar}/Slot {i}").sprite.name);
            Assert.Equal(Tray, images);
            Assert.All(Puzzle.GetPuzzleElements(), e => Assert.Equal(Tray.Contains(e.name), e.isCorrect));
            // The candle must sit at one of two points, so either layout passes.
            Assert.Contains((Vector2)Element("Candle").transform.position, new[] { new Vector2(1.5f, 1), new Vector2(-2.5f, -1) });
        }

        [Fact]
        public void HoverGrowsTheElementAndSoundsOnce()
        {
            var game = new Game("MiniGame");
            var drum = Element("Drum").transform;
            // A 0.3 s hover grows the drum to 1.2 and plays the hover sound once, not once per
            // frame.
            game.Do(Point(drum.position), "wait 0.3");
            Assert.Equal(1.2f, drum.localScale.x, 2);
            Assert.Equal(new[] { "Hover Sound" }, game.Get<AudioSource>("Audio Controller").played);
            // Moving the pointer away shrinks it back to 1.
            game.Do("point 640 700", "wait 0.3");
            Assert.Equal(1f, drum.localScale.x, 2);

            game.Do(Point(Element(Wrong[0]).transform.position), "wait 0.1");
            var at = Camera.main.WorldToScreenPoint(Element(Tray[0]).transform.position);
            UnityEngine.InputSystem.DeviceState.SetPointer(at); // a tap: the point and the press in one frame
            UnityEngine.InputSystem.DeviceState.SetButton("left", true);
            game.Do("release");
            // The tray element pressed in the same frame the pointer arrived is taken and no
            // longer selectable, while the wrong element hovered before stays selectable.
            Assert.Equal((false, true), (Element(Tray[0]).selectable, Element(Wrong[0]).selectable));
        }

        [Fact]
        public void RightPickDarkensItsSlotAndFliesIntoIt()
        {
            var game = new Game("MiniGame");
            var found = Tray[1];
            Pick(game, found);
            var slot = Puzzle.GetBottomSprites()[1];
            // The found element's slot, in the puzzle and in the bottom bar, dims to half red, and
            // the dark background plays its appear state.
            Assert.Equal(0.5f, slot.color.r, 2);
            Assert.Equal(0.5f, game.Get<Image>($"{Bar}/Slot 2").color.r, 2);
            Assert.Equal("Appear", Puzzle.darkBackground.GetComponent<Animator>().state);
            Pick(game, Tray[0], 0.6f); // blocked while the found element flies
            // At 0.6 s the found element is near the screen's middle, and the completed count of 1
            // shows the blocked pick added nothing.
            Assert.True(((Vector2)Element(found).transform.position).magnitude < 0.3f); // the screen's middle
            Assert.Equal(1, PuzzleController.Instance.totalCompletedPuzzles);
            // At 1.6 s it has grown to 1.8; at 3.2 s it is hidden within 0.7 of its slot and the
            // background is leaving.
            game.Do("wait 1");
            Assert.Equal(1.8f, Element(found).transform.localScale.x, 2);
            game.Do("wait 1.6");
            Assert.False(Element(found).gameObject.activeSelf);
            Assert.True(Vector2.Distance(slot.transform.position, Element(found).transform.position) < 0.7f);
            Assert.Equal("Disappear", Puzzle.darkBackground.GetComponent<Animator>().state);
        }

        [Fact]
        public void ThirdPickWinsTwentyCoinsAndLoadsTheMap()
        {
            var game = new Game("MiniGame");
            // Each pick waits 3.1 s, so the previous element has landed before the next press.
            foreach (var name in Tray) Pick(game, name, 3.1f);
            Assert.True(game.Find("Canvas/Winning Screen").activeSelf);
            // The win pays 20 coins, shown in the bar, and 3.1 s later loads build index 1.
            Assert.Equal("20", Coins);
            Assert.Equal("20", game.Get<TMP_Text>($"{Bar}/Coins").text);
            game.Do("wait 3.1");
            Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        }

        [Fact]
        public void WrongPicksCountOncePerNewElementAndRestartStartsAfresh()
        {
            var game = new Game("MiniGame");
            var hearts = Enumerable.Range(1, 3).Select(i => game.Get<Image>($"Canvas/Lives/Life {i}")).ToArray();
            Pick(game, Wrong[0]);
            Pick(game, Wrong[1], 0.6f); // within the half second: ignored
            Pick(game, Wrong[0], 0.6f); // the same element again: no life
            // One life is gone, and the hearts blacken from the last one.
            Assert.Equal(new[] { false, false, true }, hearts.Select(h => h.color == Color.black));
            Pick(game, Wrong[1], 0.6f);
            Pick(game, Wrong[0], 0.6f); // alternating costs a life each time
            // Three lost lives bring up the losing screen.
            Assert.True(game.Find("Canvas/Losing Screen").activeSelf);

            var lost = Puzzle;
            // Restart must print no error, put a new puzzle in place of the lost one, and restore
            // every heart.
            Assert.DoesNotContain("Error", game.Do("click Canvas/Losing Screen/Restart"));
            Assert.NotSame(lost, Puzzle);
            Assert.False(game.Find("Canvas/Losing Screen").activeSelf);
            Assert.All(Enumerable.Range(1, 3), i => Assert.NotEqual(Color.black, game.Get<Image>($"Canvas/Lives/Life {i}").color));
        }

        [Fact]
        public void HintCostsFiveCoinsAndShowsOneTrayElement()
        {
            var game = new Game("MiniGame");
            game.Do($"click {Bar}/Hint Button", $"click Canvas/Hint Screen/Yes");
            // With no coins, Yes opens the can't-purchase screen and charges nothing.
            Assert.True(game.Find("Canvas/Cant Purchase Screen").activeSelf);
            Assert.Equal("0", Coins);
            game.Do("click Canvas/Cant Purchase Screen/OK");

            // Seven coins cover the five-coin hint and leave 2.
            PlayerPrefs.SetInt("coins", 7);
            game.Do($"click Canvas/Hint Screen/Yes", "wait 0.7");
            Assert.Equal("2", Coins);
            Assert.False(game.Find("Canvas/Hint Screen").activeSelf);
            var hinted = game.Get<Image>("Canvas/Test Image").sprite.name;
            Assert.Contains(hinted, Tray);
            // The hinted element is drawn at sorting order 5, above the others at 2.
            Assert.All(Puzzle.GetPuzzleElements(), e => Assert.Equal(e.name == hinted ? 5 : 2, e.GetComponent<SpriteRenderer>().sortingOrder));
            Assert.Equal("Appear", Puzzle.darkBackground.GetComponent<Animator>().state);

            // The bar's animated hint appears only after another 2.5 s.
            Assert.False(game.Find($"{Bar}/Animated Hint").activeSelf);
            game.Do("wait 2.5");
            Assert.True(game.Find($"{Bar}/Animated Hint").activeSelf);
        }

        [Fact]
        public void HintsGoThroughTheTrayWithoutRepeating()
        {
            var game = new Game("MiniGame");
            var hinted = Enumerable.Range(0, 3).Select(_ =>
            {
                // Three hints in a row must cover all three tray elements, each once.
                game.Do("menu Puzzle Controller Use Hint");
                return game.Get<Image>("Canvas/Test Image").sprite.name;
            }).ToList();
            Assert.Equal(Tray.OrderBy(n => n), hinted.OrderBy(n => n));

            game = new Game("MiniGame"); // a found element is not hinted; no hint is left after the rest
            Pick(game, Tray[0], 3.1f);
            hinted = Enumerable.Range(0, 3).Select(_ =>
            {
                Assert.DoesNotContain("Error", game.Do("menu Puzzle Controller Use Hint"));
                // When no hint is left, the image keeps its last sprite, so Distinct leaves the
                // two remaining elements.
                return game.Get<Image>("Canvas/Test Image").sprite?.name;
            }).ToList();
            Assert.Equal(Tray.Skip(1).OrderBy(n => n), hinted.Distinct().OrderBy(n => n));
        }

        [Fact]
        public void WheelAndPinchZoomWithinTheLimits()
        {
            var game = new Game("MiniGame");
            var cam = game.Get<Camera>("Main Camera");
            // The wheel steps the orthographic size within limits: a scroll of 5 gives 3.1, a
            // large scroll stops at 2.1 and a large reverse at 5.9.
            game.Do("scroll 5"); // wheel up zooms in
            Assert.Equal(3.1f, cam.orthographicSize, 2);
            game.Do("scroll 100", "wait 0.1");
            Assert.Equal(2.1f, cam.orthographicSize, 2);
            game.Do("scroll -100", "wait 0.1");
            Assert.Equal(5.9f, cam.orthographicSize, 2);
            // Fingers 80 px apart, then 160 px apart, shrink the size from 5.9 to 5.8.
            game.Do("touch 600 360 680 360", "touch 560 360 720 360", "touch"); // fingers apart zoom in
            Assert.Equal(5.8f, cam.orthographicSize, 2);
            var zoom = game.Get<ZoomController>("Main Camera");
            // Pinning both limits to 5 moves the size to 5 within 0.1 s with no input, so the
            // limits are applied on updates, not only on zoom input.
            zoom.cameraMinSizeLimit = zoom.cameraMaxSizeLimit = 5f; // the default limits hold the size
            game.Do("wait 0.1");
            Assert.Equal(5f, cam.orthographicSize, 2);
        }

        [Fact]
        public void MiddleDragPansUntilABoundaryAndStopsOnRelease()
        {
            var game = new Game("MiniGame");
            var cam = game.Find("Main Camera").transform;
            var moves = game.Get<CameraBoundsCollider>("Main Camera").camMovement;
            // A middle-button drag 200 px to the left moves the camera 2 along x.
            game.Do("point 540 360", "middle press", "point 340 360");
            Assert.Equal(2f, cam.position.x, 2); // the view's right edge now overlaps the right boundary
            Assert.False(moves.canMoveRight);
            // Dragging further the same way is refused at the boundary.
            game.Do("point 40 360");
            Assert.Equal(2f, cam.position.x, 2);
            game.Do("point 240 360");
            Assert.Equal(0f, cam.position.x, 2); // back the other way: allowed, and the boundary is left
            Assert.True(moves.canMoveRight);
            // After the middle release, pointer moves no longer pan.
            game.Do("middle release", "point 40 360", "point 640 360");
            Assert.Equal(0f, cam.position.x, 2);
        }
    }
}
