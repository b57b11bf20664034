/*
 * Drives the Main scene's map through host commands, then checks cameras, panels, saved city data
 * and scene changes after each step. Each test builds a Game on a fresh save folder, so nothing
 * one test saves is read by another. Started and Drop wrap the command sequences most tests share,
 * and Saved rereads the dropped-city file the game writes. Do returns only after its commands have
 * run, so each assertion sees the state right after the last wait or release.
 */
using System.Linq;
using Learning;
using Unity.Cinemachine;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    public class MapTests
    {
        /// <summary>
        /// Path prefix of the map canvas; list entries are addressed below it, and #n picks the
        /// child at that sibling index.
        /// </summary>
        private const string Ui = "Canvas/Map Canvas";
        /// <summary>
        /// Screen points, in pixels, over each city's marker; a test that must miss every city uses
        /// a point below them instead.
        /// </summary>
        private const string Jerusalem = "640 360", Bethlehem = "840 460";

        /// <summary>Main on a new save folder, past the intro (the map canvas shows after 3 s), then the commands.</summary>
        private static Game Started(params string[] then)
        {
            var game = new Game("Main");
            // The wait goes first so the given commands run only once the map canvas is active;
            // 3.2 leaves 0.2 s of margin past the 3 s switch.
            game.Do(new[] { "wait 3.2" }.Concat(then).ToArray());
            return game;
        }

        /// <summary>Presses on a list entry, moves the pointer to a screen point and lets go.</summary>
        private static void Drop(Game game, string entry, string at) => game.Do($"down {Ui}/{entry}", $"point {at}", "release");

        /// <summary>
        /// Reloads the file on every call, so it reflects the last drop; returns null when the file
        /// can't be loaded or has no entry for the city, and SingleOrDefault throws if a city
        /// appears twice.
        /// </summary>
        private static CustomCityData Saved(string city)
        {
            GameData.TryLoadData(Accessories.droppedCitiesFileName, out DroppableCityData data);
            return data?.cityDataList.SingleOrDefault(c => c.cityName == city);
        }

        [Fact]
        public void IntroFliesInFadesAndHandsOverToTheMapCamera()
        {
            var game = new Game("Main");
            var earth = game.Get<CinemachineCamera>("Earth Camera");
            var black = game.Get<Animator>("Canvas/Black");
            Assert.False(game.Find(Ui).activeSelf);
            Assert.Equal(6, earth.Priority.Value);
            // Waits add up: the checks fall at 1.5, 2.9, 3.4 and 4.0 seconds after start, which
            // brackets the fade's black stretch and the handover at 3 s.
            game.Do("wait 1.5");
            Assert.InRange(Camera.main.transform.position.y, 38f, 50f); // 60 to 10 along the curve, 0.3 of it at half time
            game.Do("wait 1.4");
            Assert.Equal("Default_2", black.state); // black from 2.5 s to 3.5 s
            game.Do("wait 0.5");
            Assert.Equal(4, earth.Priority.Value);
            Assert.True(game.Find(Ui).activeSelf);
            // At 3.4 s the blend has ended, so the main camera sits exactly at the map's resting
            // point rather than somewhere along the curve.
            Assert.Equal(new Vector3(0, 10, 0), Camera.main.transform.position);
            game.Do("wait 0.6");
            // At 4.0 s, past the 3.5 s end of black, the animator is back in its default state.
            Assert.Equal("Default", black.state);
        }

        [Fact]
        public void CityDroppedOnItsOwnMarkerIsPlacedAndSaved()
        {
            var game = Started();
            var final = Game.The<UI_DragFinal>();
            var city = game.Find("Map/Jerusalem/Content/City").transform;
            // Holds the wrong city, entry #1, over Jerusalem's marker for 0.35 s without letting
            // go, so the marker's hover growth can be measured during the drag.
            game.Do($"down {Ui}/City List/#1", $"point {Jerusalem}", "wait 0.35");
            // The range accepts any scale from 1.15 to 1.31, so the check doesn't hinge on exact
            // tween timing.
            Assert.InRange(city.localScale.x, 1.15f, 1.31f);
            // Releasing the wrong city must show the failure panel with Text5, write no entry for
            // it and let the marker shrink back.
            game.Do("release", "wait 0.35");
            Assert.True(final.failureUI.activeSelf);
            Assert.True(final.Text5.enabled);
            Assert.Null(Saved("Bethlehem"));
            Assert.InRange(city.localScale.x, 1f, 1.1f);

            // Entry #0 is Jerusalem; dropped on its own marker it succeeds, is saved as valid and
            // shows the city image.
            Drop(game, "City List/#0", Jerusalem);
            Assert.True(final.successUI.activeSelf && !final.failureUI.activeSelf);
            Assert.True(final.Text1.enabled && !final.Text5.enabled);
            Assert.True(Saved("Jerusalem").isValidOnMap);
            Assert.True(game.Find("Map/Jerusalem/Content/City/City Image").activeSelf);
            game.Do("wait 0.35");
            Assert.InRange(city.localScale.x, 1f, 1.1f); // a quick pass over the marker leaves it as it was
        }

        [Fact]
        public void BuildingNeedsAllItsPiecesBoughtAndShowsAfterAReload()
        {
            var game = new Game("Splash"); // the shop needs the building data the splash writes
            // Polls in 0.1 s steps, at most 40 times (4 s), until the splash has loaded Main; the
            // loop ends after 4 s either way and the steps below still run.
            for (int i = 0; i < 40 && SceneManager.GetActiveScene().name != "Main"; i++) game.Do("wait 0.1");
            game.Do("wait 3.2", "menu BuildingA Assign IDs", "wait 0.3"); // A's two pieces get new ids, saved locked
            var final = Game.The<UI_DragFinal>();
            // Bethlehem is placed first, so the building drop that follows fails only on its
            // locked pieces, shown by Text3.
            Drop(game, "City List/#1", Bethlehem);
            Drop(game, "Building List/#1", Bethlehem);
            Assert.True(final.failureUI.activeSelf && final.Text3.enabled);
            Assert.False(Saved("Bethlehem").hasCorrectBuilding);

            // Grants test coins, opens the shop, pages right, then buys items #0 and #1 with a
            // confirm each; the waits separate the page change and the two purchases.
            game.Do("menu Shop UI Controller Set Test Coins", "click Canvas/Shop Button", "click Canvas/Shop Screen/Right", "wait 0.5",
                "click Canvas/Shop Screen/Items/#0", "click Canvas/Confirm/Yes", "wait 0.4", "click Canvas/Shop Screen/Items/#1", "click Canvas/Confirm/Yes",
                "click Canvas/Shop Screen/Close");
            Drop(game, "Building List/#1", Bethlehem);
            Assert.True(final.successUI.activeSelf && final.Text1.enabled);
            Assert.Equal("Building A", Saved("Bethlehem").buildingName);
            Assert.True(Saved("Bethlehem").hasCorrectBuilding);

            // Baseline count of screen-click subscribers taken before the reload, to compare with
            // the count after it.
            int handlers = InputController.screenClickEvent.GetInvocationList().Length;
            game.Do("scene Main");
            Assert.Equal(handlers, InputController.screenClickEvent.GetInvocationList().Length); // the old cities' are gone
            // After the reload the building sprite and city image can only come from the save;
            // Jerusalem, never placed in this test, stays hidden.
            var building = game.Get<SpriteRenderer>("Map/Bethlehem/Content/City/Building");
            Assert.True(building.enabled);
            Assert.Equal("BuildingA Building", building.sprite.name);
            Assert.True(game.Find("Map/Bethlehem/Content/City/City Image").activeSelf);
            Assert.False(game.Find("Map/Jerusalem/Content/City/City Image").activeSelf);
        }

        [Fact]
        public void ResultPanelShowsWhenReopenedWhileItCloses()
        {
            var game = Started();
            Drop(game, "City List/#1", Jerusalem);
            // Waits 0.35 s, then clicks OK to start the panel's close; the second drop follows at
            // once, while that close is still under way.
            game.Do("wait 0.35", $"click {Ui}/Drag Final/Failure/OK");
            Drop(game, "City List/#1", Jerusalem);
            game.Do("wait 0.35");
            Assert.True(game.Find($"{Ui}/Drag Final").activeSelf);
            // Full scale 0.35 s after the reopen shows the panel ended open, not shrunk by the
            // close that was running.
            Assert.Equal(Vector3.one, game.Find($"{Ui}/Drag Final").transform.localScale);
        }

        [Fact]
        public void CityPinsTurnTowardTheCameraUprightUnlessFree()
        {
            var game = Started("point 700 400", "press", "point 700 500", "release"); // the camera goes 1 along x
            var pin = game.Find("Map/Bethlehem/Content/City/Location").transform;
            var look = Camera.main.transform.position - pin.position;
            // Compares only the horizontal direction to the camera: the upright pin's forward must
            // match the flattened look vector to a dot product above 0.9999.
            Assert.True(Vector3.Dot(new Vector3(look.x, 0, look.z).normalized, pin.forward) > 0.9999f);
            Assert.Equal(Vector3.up, pin.up);
            // With the lock off, 0.1 s lets the pin face the camera fully, tilt included, checked
            // against the unflattened vector.
            pin.GetComponent<Billboard>().lockYAxis = false;
            game.Do("wait 0.1");
            Assert.True(Vector3.Dot(look.normalized, pin.forward) > 0.9999f);
        }

        [Fact]
        public void BuildingsNeedAPlacedCityOfTheirTypeAndAMissSavesNothing()
        {
            var game = Started();
            var final = Game.The<UI_DragFinal>();
            Drop(game, "Building List/#1", Bethlehem); // not placed yet
            Assert.True(final.failureUI.activeSelf && final.Text4.enabled);
            Drop(game, "City List/#1", Bethlehem);
            Drop(game, "Building List/#2", Bethlehem); // Building B
            Assert.True(final.failureUI.activeSelf && final.Text4.enabled);
            Drop(game, "City List/#0", "640 600"); // over no city
            // None of the misses saved anything: Jerusalem has no entry, and Bethlehem's entry,
            // made by its city drop, still has no building.
            Assert.Null(Saved("Jerusalem"));
            Assert.False(Saved("Bethlehem").hasCorrectBuilding);
            Assert.False(game.Get<SpriteRenderer>("Map/Bethlehem/Content/City/Building").enabled);
        }

        [Fact]
        public void TappingPlacedJerusalemOffersTheBuildingScene()
        {
            var game = Started($"point {Jerusalem}", "press", "release"); // nothing saved: no offer
            var final = Game.The<UI_DragFinal>();
            Assert.False(final.successUI.activeSelf);
            Drop(game, "City List/#0", Jerusalem);
            // The first Yes answers the placement result; after 0.5 s a tap on the now placed
            // Jerusalem brings the panel back with Text2 in place of Text1.
            game.Do("click Canvas/Map Canvas/Drag Final/Success/Yes", "wait 0.5", $"point {Jerusalem}", "press", "release");
            Assert.True(final.successUI.activeSelf && final.Text2.enabled && !final.Text1.enabled);
            game.Do("click Canvas/Map Canvas/Drag Final/Success/Yes");
            // The second Yes loads the building scene with no wait before the check.
            Assert.Equal("BuildingScene", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void InsideBuildingAsksThenLoadsSceneTwoOrCloses()
        {
            var game = Started($"click {Ui}/Go Inside", "wait 0.5");
            var panel = game.Find($"{Ui}/Inside Building");
            // On a fresh save the prompt names Jerusalem, and the panel has reached full scale
            // after 0.5 s.
            Assert.Equal("Want to start building in Jerusalem", game.Get<TMPro.TMP_Text>($"{Ui}/Inside Building/City Text").text);
            Assert.Equal(Vector3.one, panel.transform.localScale);
            game.Do($"click {Ui}/Inside Building/No", "wait 0.5");
            Assert.False(panel.activeSelf);
            game.Do($"click {Ui}/Go Inside", $"click {Ui}/Inside Building/Yes");
            // The load is delayed: right after Yes the active scene is still Main, and only after
            // 0.8 s is it build index 2.
            Assert.Equal("Main", SceneManager.GetActiveScene().name);
            game.Do("wait 0.8");
            Assert.Equal(2, SceneManager.GetActiveScene().buildIndex);
        }

        [Fact]
        public void LeftDragAndOneFingerPanTheMapButNotWhileAnImageIsDraggedAndTheSliderZooms()
        {
            var game = Started("point 700 400", "press", "point 800 450", "release");
            var cam = game.Find("Map Camera").transform;
            // Exact values on both axes pin the pan's scale as well as its direction.
            Assert.Equal(new Vector3(0.5f, 10, -1), cam.position); // the map follows the pointer
            game.Do($"down {Ui}/City List/#0", "point 900 500", "wait 0.1", "release");
            // Dragging a list entry, even with time passing, leaves the camera where the pan put
            // it.
            Assert.Equal(new Vector3(0.5f, 10, -1), cam.position);
            // A one-finger drag back over the same two points returns the camera to its start, so
            // touch pans at the same scale as the mouse.
            game.Do("touch 800 450", "touch 700 400", "touch");
            Assert.Equal(new Vector3(0, 10, 0), cam.position);
            game.Do("touch 300 450", "touch 200 400", "touch"); // the left third of the screen does not pan
            Assert.Equal(new Vector3(0, 10, 0), cam.position);
            game.Do($"slider {Ui}/Zoom 1", "wait 0.1");
            // At full slider the main camera's field of view is 15 after a 0.1 s update; the half
            // setting is checked on the virtual camera's lens straight after the change.
            Assert.Equal(15f, Camera.main.fieldOfView);
            game.Do($"slider {Ui}/Zoom 0.5");
            Assert.Equal(57.5f, game.Get<CinemachineCamera>("Map Camera").Lens.FieldOfView);
        }
    }
}
