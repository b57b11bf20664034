/*
 * Exercises the "Samples" scene through Game, which takes text commands such as click, dropdown,
 * slider and wait and reads components back by scene path. Each test starts its own Game. The one
 * exception is the parental-gate test, which hands the first Game's Data to a second Game so that
 * the second sees what the first saved. The tests cover dropdown validation, skybox switching, a
 * gate shown only on the first run, rotators and a pitch randomizer, frame-rate settings, and a
 * panel whose confetti removes itself.
 */
using Confetti2;
using EpicToonFX;
using TMPro;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class SamplesTests
    {
        /// <summary>
        /// Root path of the dropdown sample; every path in the first test is built from it.
        /// </summary>
        private const string Sample = "Canvas/Dropdown Sample";

        [Fact]
        public void DropdownSampleNeedsAPlaceholderChoice()
        {
            var game = new Game("Samples");
            // Clicking Show before any choice must give the error text; after a pick on each
            // dropdown, the result line lists both picks in order.
            game.Do($"click {Sample}/Show Button");
            Assert.Equal("Error: Please make a selection", game.Get<TextMeshProUGUI>($"{Sample}/Text").text);
            game.Do($"dropdown {Sample}/Dropdown 2", $"dropdown {Sample}/Dropdown With Placeholder 1", $"click {Sample}/Show Button");
            Assert.Equal("Selected values:\n2 - 1", game.Get<TextMeshProUGUI>($"{Sample}/Text").text);
        }

        [Fact]
        public void SkyboxFollowsTheDropdown()
        {
            var game = new Game("Samples");
            game.Do("dropdown Canvas/Skybox Dropdown 2");
            Assert.Equal("Night Skybox", RenderSettings.skybox.name);
        }

        [Fact]
        public void ParentalGateShowsOnlyOnTheFirstRun()
        {
            var game = new Game("Samples");
            Assert.True(game.Find("Canvas/Parental Gate").activeSelf);
            Assert.False(game.Find("Canvas/Splash").activeSelf);
            game.Do("click Canvas/Parental Gate/Continue");
            Assert.True(game.Find("Canvas/Splash").activeSelf);

            // The second Game reuses the first one's Data, so it sees what the Continue click
            // stored and skips the gate.
            var later = new Game("Samples", game.Data);
            Assert.False(later.Find("Canvas/Parental Gate").activeSelf);
            Assert.True(later.Find("Canvas/Splash").activeSelf);
        }

        [Fact]
        public void RotatorsTurnByCurveAndSpace()
        {
            var game = new Game("Samples");
            game.Do("wait 0.5");
            var yaw = game.Find("Rotator").transform.eulerAngles.y;
            Assert.InRange(yaw, 25f, 50f); // curve 1..1.5 × speed 1 each frame, about 30 frames
            var local = game.Find("Tilted/Local Rotation").transform.localEulerAngles;
            var world = game.Find("Tilted/World Rotation").transform.localEulerAngles;
            Assert.Equal(0f, local.x, 2);
            Assert.NotEqual(0f, world.x, 1); // turning about the scene's up tilts it in its parent
            var pitch = game.Get<AudioSource>("Pitch Randomizer").pitch;
            Assert.InRange(pitch, 0.9f, 1.1f);
            Assert.NotEqual(1f, pitch); // the randomizer ran
        }

        [Fact]
        public void FrameRateAndTimeSlider()
        {
            var game = new Game("Samples");
            // The dump output must report a 60 fps target with vSync off.
            Assert.Contains("; targetFrameRate 60; vSyncCount 0", game.Do("dump"));
            // The slider at 0.25 must set the global time scale to exactly that value.
            game.Do("slider Canvas/Time Slider 0.25", "wait 0.1");
            Assert.Equal(0.25f, Time.timeScale);
        }

        [Fact]
        public void PanelShowsWithConfettiThatGoesAway()
        {
            var game = new Game("Samples");
            game.Do("click Canvas/Show Panel", "wait 0.5");
            Assert.Equal(1f, game.Get<CanvasGroup>("Canvas/Success Panel").alpha);
            Assert.Equal(Vector3.one, game.Find("Canvas/Success Panel/Scale Root").transform.localScale);
            Assert.True(game.Get<ParticleSystem>("Canvas/Success Panel/Confetti(Clone)").isPlaying);
            // About 4.1 s after the click the spawned confetti clone must be gone, so it is looked
            // up with TryFind, which is expected to give null.
            game.Do("wait 3.6");
            Assert.Null(Host.Shell.TryFind("Canvas/Success Panel/Confetti(Clone)"));
        }
    }
}
