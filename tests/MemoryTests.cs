/*
 * Plays the Memory scene through host clicks and waits, checking cards, labels, panels, sounds and
 * coins between steps. Cards are found under the board and clicked by sibling index, and
 * ClearBoard matches every pair by its match key, so a round can be finished without knowing the
 * deal. The tests expect rounds of 4, then 6, then 8 cards, and a milestone after two rounds.
 * RunOutOfTime raises Time.timeScale to end a round quickly and sets it back to 1 afterwards.
 */
using System.Collections.Generic;
using System.Linq;
using Learning;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class MemoryTests
    {
        private const string Board = "Canvas/Board";

        /// <summary>
        /// Returns a snapshot in sibling order; call it again after a deal, since an earlier list
        /// still holds the previous round's cards.
        /// </summary>
        private static List<Card> Cards(Game game) => game.Find(Board).GetComponentsInChildren<Card>().ToList();
        /// <summary>
        /// The path depends on the card's current sibling position, so it is built just before each
        /// click.
        /// </summary>
        private static string PathOf(Card card) => $"{Board}/#{card.transform.GetSiblingIndex()}";
        private static string Label(Game game, string path) => game.Get<TextMeshProUGUI>(path).text;

        /// <summary>Clicks the board's pairs by their match keys, then waits for the round to end.</summary>
        private static void ClearBoard(Game game)
        {
            // Precondition: every match key appears an even number of times, or cards[i + 1] runs
            // past the end. Cards are clicked two at a time with a 0.2 s pause, and the final 0.4
            // s lets the next round be dealt.
            foreach (var pair in Cards(game).GroupBy(c => c.MatchKey))
            {
                var cards = pair.ToList();
                for (int i = 0; i < cards.Count; i += 2)
                    game.Do($"click {PathOf(cards[i])}", $"click {PathOf(cards[i + 1])}", "wait 0.2");
            }
            game.Do("wait 0.4");
        }

        /// <summary>Runs the clock 30 times faster until the round's time is up.</summary>
        private static void RunOutOfTime(Game game, float roundSeconds)
        {
            Time.timeScale = 30f;
            // Example: a 60 s round gives 60 / 30 + 0.2 = 2.2 s of wait. The invariant culture
            // keeps the decimal point a dot whatever the machine's culture.
            game.Do($"wait {(roundSeconds / 30f + 0.2f).ToString(System.Globalization.CultureInfo.InvariantCulture)}");
            // Restored to 1 so later waits run at normal speed.
            Time.timeScale = 1f;
        }

        [Fact]
        public void ARoundClearedDealsTheNextRound()
        {
            var game = new Game("Memory");
            var cards = Cards(game);
            Assert.Equal(4, cards.Count);
            Assert.Equal("Animals", Label(game, "Canvas/Title"));
            Assert.All(cards.GroupBy(c => c.MatchKey), g => Assert.Equal(2, g.Count()));
            // Each face sprite is named after its card's match key, and every back shows the logo
            // of the round's title.
            Assert.All(cards, c => Assert.Equal(c.MatchKey, c.faceImage.sprite.name));
            Assert.All(cards, c => Assert.Equal("Animals Logo", c.backImage.sprite.name));
            Assert.Single(cards.Select(c => c.plateImage.sprite.name).Distinct());

            ClearBoard(game);
            // Clearing round one deals six Fruits cards with a full timer, zero moves and no
            // milestone yet.
            Assert.Equal(6, Cards(game).Count);
            Assert.Equal("Fruits", Label(game, "Canvas/Title"));
            Assert.Equal("00:59", Label(game, "Canvas/Timer"));
            Assert.Equal(": 0", Label(game, "Canvas/Moves"));
            Assert.False(game.Find("Canvas/Milestone Panel").activeSelf);
            Assert.Contains("Match", game.Get<AudioSource>("Game Controller").played);
        }

        [Fact]
        public void AMismatchFlipsBothBack()
        {
            var game = new Game("Memory");
            var cards = Cards(game);
            var a = cards[0];
            var b = cards.First(c => c.MatchKey != a.MatchKey);
            game.Do($"click {PathOf(a)}", $"click {PathOf(b)}");
            // Two different cards stay face up right after the second click, and the pair counts
            // as one move.
            Assert.True(a.IsRevealed && b.IsRevealed && a.faceImage.enabled);
            Assert.Equal(": 1", Label(game, "Canvas/Moves"));

            // After 0.7 s both are face down and clickable again.
            game.Do("wait 0.7");
            Assert.All(new[] { a, b }, c =>
            {
                Assert.False(c.IsRevealed);
                Assert.False(c.faceImage.enabled);
                Assert.True(c.backImage.enabled && c.button.interactable);
            });
            Assert.Contains("Mismatch", game.Get<AudioSource>("Game Controller").played);
        }

        [Fact]
        public void RunningOutOfTimeThenRetryReplaysTheRound()
        {
            var game = new Game("Memory");
            ClearBoard(game);
            RunOutOfTime(game, 60);
            Assert.True(game.Find("Canvas/Fail Panel").activeSelf);
            Assert.Equal("Time's up!", Label(game, "Canvas/Fail Panel/Text"));
            Assert.Equal("00:00", Label(game, "Canvas/Timer"));
            // Once time runs out, every card is locked.
            Assert.All(Cards(game), c => Assert.False(c.button.interactable));

            // Retry replays round two: six cards, a full timer and clickable cards again.
            game.Do("click Canvas/Fail Panel/Retry", "wait 0.1");
            Assert.False(game.Find("Canvas/Fail Panel").activeSelf);
            Assert.Equal(6, Cards(game).Count);
            Assert.Equal("00:59", Label(game, "Canvas/Timer"));
            Assert.All(Cards(game), c => Assert.True(c.button.interactable));
        }

        [Fact]
        public void AMilestoneAddsItsCoinsOnce()
        {
            var game = new Game("Memory");
            // Starting from 40 coins, the first cleared round pays nothing; clearing round two
            // adds 150, giving 190.
            Accessories.SetTotalCoins(40);
            ClearBoard(game);
            Assert.False(game.Find("Canvas/Milestone Panel").activeSelf);
            Assert.Equal(40, Accessories.GetTotalCoins());

            ClearBoard(game);
            Assert.True(game.Find("Canvas/Milestone Panel").activeSelf);
            Assert.Equal("Great! 2 Rounds Clear", Label(game, "Canvas/Milestone Panel/Title"));
            Assert.Equal("+150 Coins", game.Get<Text>("Canvas/Milestone Panel/Coins").text);
            Assert.Equal(190, Accessories.GetTotalCoins());

            // Continue deals eight Animals cards and leaves the total at 190, so closing the panel
            // pays nothing more.
            game.Do("click Canvas/Milestone Panel/Continue", "wait 0.1");
            Assert.False(game.Find("Canvas/Milestone Panel").activeSelf);
            Assert.Equal(8, Cards(game).Count);
            Assert.Equal("Animals", Label(game, "Canvas/Title"));
            Assert.Equal(190, Accessories.GetTotalCoins());
        }

        [Fact]
        public void FaceUpClearedAndThirdCardClicksDoNothing()
        {
            var game = new Game("Memory");
            var cards = Cards(game);
            var a = cards[0];
            var partner = cards.First(c => c != a && c.MatchKey == a.MatchKey);
            var others = cards.Where(c => c.MatchKey != a.MatchKey).ToList();
            // Clicking the same card twice counts no move.
            game.Do($"click {PathOf(a)}", $"click {PathOf(a)}");
            Assert.Equal(": 0", Label(game, "Canvas/Moves"));
            // With a still face up, others[0] completes a mismatched pair, and others[1] is a
            // third card that stays face down.
            game.Do($"click {PathOf(others[0])}", $"click {PathOf(others[1])}");
            Assert.False(others[1].IsRevealed);
            Assert.Equal(": 1", Label(game, "Canvas/Moves"));

            // After the mismatch flips back, a and its partner match; the later click on the
            // cleared a changes nothing.
            game.Do("wait 0.7", $"click {PathOf(a)}", $"click {PathOf(partner)}", "wait 0.3", $"click {PathOf(a)}");
            Assert.True(a.IsCleared && partner.IsCleared);
            Assert.Equal(": 2", Label(game, "Canvas/Moves"));
            // others[0] opens a new pair, and a click on the cleared a neither reveals it nor
            // counts a move.
            game.Do($"click {PathOf(others[0])}", $"click {PathOf(a)}");
            Assert.True(others[0].IsRevealed);
            Assert.Equal(": 2", Label(game, "Canvas/Moves"));
        }

        [Fact]
        public void CardCountStaysEvenAndCapped()
        {
            var game = new Game("Memory");
            game.Get<GameControllerMemory>("Game Controller").increment = 9; // 4 + 9 = 13: rounded up to 14, the cap
            ClearBoard(game);
            var cards = Cards(game);
            Assert.Equal(14, cards.Count);
            Assert.All(cards.GroupBy(c => c.MatchKey), g => Assert.Equal(0, g.Count() % 2)); // 7 pairs of 4 faces
            // Fourteen cards in seven columns make two rows, checked by the distinct rounded
            // heights.
            Assert.Equal(7, game.Get<GridLayoutGroup>(Board).constraintCount);
            Assert.Equal(2, cards.Select(c => Mathf.RoundToInt(c.transform.position.y)).Distinct().Count());

            // Round three, after the milestone, stays at the cap of 14.
            ClearBoard(game);
            game.Do("click Canvas/Milestone Panel/Continue", "wait 0.1");
            Assert.Equal(14, Cards(game).Count);
        }

        [Fact]
        public void RestartReloadsTheGameAndHomeLoadsSceneZero()
        {
            var game = new Game("Memory");
            ClearBoard(game);
            RunOutOfTime(game, 60);
            game.Do("click Canvas/Fail Panel/Restart", "wait 0.1");
            // Restart reloads Memory, build index 5, back to round one's four cards with the fail
            // panel hidden.
            Assert.Equal(5, SceneManager.GetActiveScene().buildIndex);
            Assert.Equal(4, Cards(game).Count);
            Assert.False(game.Find("Canvas/Fail Panel").activeSelf);

            // With 30, the wait is 30 / 30 + 0.2 = 1.2 s at thirty times speed.
            RunOutOfTime(game, 30);
            game.Do("click Canvas/Fail Panel/Home", "wait 0.1");
            Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
        }
    }
}
