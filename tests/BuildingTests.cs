/*
 * Plays the building scene through the Game harness: Start writes a fresh data folder holding a
 * purchase file, then each test feeds input strings to Game.Do and checks objects it finds by
 * path. The tests cover the first-visit tutorial, dragging or tapping pieces onto the temple's
 * slots, refusing unbought or mismatched pieces, what is saved and shown again after a reload, and
 * the camera's orbit, focus movement and zoom. Each call to Start makes its own folder, so no
 * saved file carries from one test to another, and a second Game on game.Data stands for a later
 * visit.
 */
using System;
using System.IO;
using System.Linq;
using Learning;
using RTLTMPro;
using TMPro;
using Unity.Cinemachine;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class BuildingTests
    {
        // The temple slots on screen (camera 10 units in front, 72 px a unit).
        private const string PillarAt = "point 424 360", GateAt = "point 640 216";
        /// <summary>
        /// Entry #i is shop item i, which Start names piece_i, so #0 and #1 match the first two
        /// numbers of its bought array.
        /// </summary>
        private const string Pillar = "Canvas/Pieces/#0", Gate = "Canvas/Pieces/#1";

        /// <summary>The files the splash and the shop leave: the pieces' ids and how many of each
        /// SolomonTemple piece was bought (Pillar and Gate; none of the rest); then scene 2.</summary>
        private static Game Start(int pillar, int gate = 0)
        {
            // A new folder per call keeps earlier tests' files out, and the checks that no element
            // file exists depend on that.
            var data = Path.Combine(Path.GetTempPath(), "games-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(data);
            Application.persistentDataPath = data;
            var items = Host.Scenes.ShopItems[0].GetBuildingItemsAll();
            // There is one count per shop item, so the shop's item list must hold no more than
            // four entries or the loop runs past this array.
            var bought = new[] { pillar, gate, 0, 0 };
            var file = new BuildingItemData();
            for (int i = 0; i < items.Length; i++)
            {
                // The scene's items get the same ids the records carry. For example, Start(0, 1)
                // gives piece_0 locked with 0 bought and piece_1 unlocked with 1.
                items[i].SetItemId("piece_" + i);
                file.itemDataList.Add(new ItemData { itemId = "piece_" + i, isLocked = bought[i] == 0, totalPurchased = bought[i] });
            }
            // The file is saved before the Game is made, so it is already there when the scene
            // loads.
            GameData.SaveData(Accessories.buildingDataFileName, file);
            return new Game("BuildingScene", data);
        }

        /// <summary>
        /// Gives the Available text, a slash, then the Total text, for example "0/1".
        /// </summary>
        private static string Counts(Game game, string entry)
            => game.Get<TMP_Text>(entry + "/Counts/Available").text + "/" + game.Get<TMP_Text>(entry + "/Counts/Total").text;

        /// <summary>
        /// The tests read a slot's renderer being enabled as that part being shown.
        /// </summary>
        private static MeshRenderer Slot(Game game, string path) => game.Get<MeshRenderer>("Solomon Temple/" + path);

        /// <summary>Holds C (the camera stays still), presses ENTRY, moves onto the slot and releases.</summary>
        private static string Place(Game game, string entry, string slot)
            => game.Do("key c press", $"down {entry}", slot, "release", "wait 0.5");

        [Fact]
        public void TutorialShowsOnlyOnTheFirstVisit()
        {
            var game = Start(1);
            var parts = new[] { 1, 2, 3 }.Select(i => game.Get<Animator>($"Canvas/Welcome/Part {i}")).ToArray();
            // On arrival only the first of the three parts plays its appear state.
            Assert.Equal(new[] { "Appear2", "Disappear2", "Disappear2" }, parts.Select(a => a.state));
            game.Do("click Canvas/Welcome/Part 1/Next", "wait 1");
            Assert.Equal(new[] { "Disappear2", "Appear2" }, parts.Take(2).Select(a => a.state));
            // Going back from part 3 brings part 2 in with "Appear", not the "Appear2" that Next
            // uses.
            game.Do("click Canvas/Welcome/Part 2/Next", "wait 1", "click Canvas/Welcome/Part 3/Previous", "wait 1");
            Assert.Equal("Appear", parts[1].state);
            Assert.False(game.Find("Canvas/Welcome").activeSelf);

            // A second Game on the same folder is a later visit: the tutorial stays scaled to zero
            // and its animator never enters a state.
            var later = new Game("BuildingScene", game.Data);
            Assert.Equal(Vector3.zero, later.Find("Canvas/Welcome").transform.localScale);
            Assert.Equal("", later.Get<Animator>("Canvas/Welcome/Part 1").state);
        }

        [Fact]
        public void PlacingTheBoughtPieceCompletesItsEntry()
        {
            // No Pillar and one Gate are bought, hence "0/1" and "1/1" below.
            var game = Start(0, 1);
            Assert.Equal(("0/1", "1/1"), (Counts(game, Pillar), Counts(game, Gate)));
            Assert.False(game.Find("Canvas/Pieces/#3").activeSelf); // "Outer Wall (1)"
            Place(game, Gate, GateAt);
            var gate = game.Get<TempleElementUI>(Gate);
            Assert.Equal("Completed", gate.finalText.text);
            Assert.True(gate.finalText.enabled);
            Assert.False(gate.textContainer.activeSelf);
            // A completed entry is dimmed to half opacity and shows the final text in place of its
            // counts.
            Assert.Equal(0.5f, gate.canvasGroup.alpha);
            Assert.True(Slot(game, "Gate").enabled);
            // Clicking a completed entry must not select a piece for building.
            game.Do("click " + Gate);
            Assert.False(Game.The<BuildingTempleController>().isBuildingElementSelected);
            Assert.Equal("0/1", Counts(game, Pillar)); // only the completed entry is greyed
        }

        [Fact]
        public void PlacingABoughtPieceKeepsItAndSavesItsPart()
        {
            var game = Start(1);
            // Moving the Gate slot 2 units further along the camera's view puts it under the same
            // screen point as the Pillar slot, so both are hit.
            var behind = game.Find("Solomon Temple/Gate").transform; // a slot behind the Pillar slot
            behind.position = Slot(game, "Pillar").transform.position + Camera.main.transform.forward * 2f;
            // There is no release yet, so the checks below see the slot while the piece still
            // hovers over it.
            game.Do("key c press", "down " + Pillar, PillarAt);
            Assert.False(Slot(game, "Gate").enabled); // the nearer slot is the target
            var slot = Slot(game, "Pillar");
            Assert.True(slot.enabled);
            Assert.All(slot.sharedMaterials, m => Assert.Equal(Color.green, m.color));
            Assert.True(game.Get<UnityEngine.UI.Image>("Canvas/Drag Image").enabled);
            game.Do("release", "wait 0.5");

            // After the drop the slot stays shown and its materials go from green back to white.
            Assert.True(slot.enabled);
            Assert.All(slot.sharedMaterials, m => Assert.Equal(Color.white, m.color));
            // The saved record keeps the use count as the string "1" and the index of each part
            // filled, here part 0 only.
            GameData.TryLoadData(Accessories.buildingElementFileName, out BuildingElementData saved);
            var entry = Assert.Single(saved.elementDataList);
            Assert.Equal(("Pillar", "1", "piece_0", 0), (entry.elementName, entry.usedForHowManyTimes, entry.itemId, entry.listOfPartIndices.Single()));
            Assert.Equal("Matched", game.Get<TMP_Text>("Canvas/Building Info Msg/Msg Text").text);
            Assert.True(game.Find("Canvas/Building Info Msg/Msg Text").activeSelf);
            // The message and the confetti play on a match, and after 3 seconds the message is
            // hidden again.
            Assert.True(game.Get<ParticleSystem>("Canvas/Building Info Msg/Confetti Left").isPlaying);
            game.Do("wait 3");
            Assert.False(game.Find("Canvas/Building Info Msg/Msg Text").activeSelf);
            Assert.False(game.Find("Canvas/Not Enough/Popup").activeSelf);
        }

        [Fact]
        public void WithNothingLeftTheEntryAndTheSlotRefuse()
        {
            var game = Start(0, 1);
            var popup = game.Find("Canvas/Not Enough/Popup");
            // Start(0, 1) left no Pillar, so this press, drag and drop tries to place a piece that
            // was never bought.
            game.Do("down " + Pillar, PillarAt, "release", "wait 0.5");
            Assert.True(popup.activeSelf); // pressing the entry: 0 bought, 1 to place
            Assert.False(Slot(game, "Pillar").enabled); // the press chose nothing
            game.Do("click Canvas/Not Enough/Popup/Close");
            Assert.False(popup.activeSelf);

            // Unlike a press, a click selects the entry even with none bought. Hovering its slot
            // tints it yellow, yet nothing is saved.
            game.Do("click " + Pillar, PillarAt, "wait 0.3"); // a tap chooses it all the same
            Assert.Equal(Color.yellow, Slot(game, "Pillar").sharedMaterials[0].color);
            Assert.False(File.Exists(Path.Combine(game.Data, Accessories.buildingElementFileName)));
        }

        [Fact]
        public void SlotOfAnotherNameShowsTheMismatchThenHides()
        {
            var game = Start(1);
            // With the Pillar over the Gate slot, the slot shows in the controller's mismatchColor
            // while hovered.
            game.Do("key c press", "down " + Pillar, GateAt);
            var gate = Slot(game, "Gate");
            Assert.True(gate.enabled);
            Assert.Equal(Game.The<BuildingTempleController>().mismatchColor, gate.sharedMaterials[0].color);
            game.Do("release", "wait 0.5");
            // After a drop on the wrong slot, that slot is hidden again, its collider stays
            // enabled and nothing is saved.
            Assert.False(gate.enabled);
            Assert.True(game.Get<BoxCollider>("Solomon Temple/Gate").enabled);
            Assert.False(File.Exists(Path.Combine(game.Data, Accessories.buildingElementFileName)));

            // C is still held from above, and passing over the right slot but dropping on another
            // places nothing.
            game.Do("down " + Pillar, PillarAt, GateAt, "release", "wait 0.5"); // its slot, then another
            Assert.False(Slot(game, "Pillar").enabled);
            Assert.False(File.Exists(Path.Combine(game.Data, Accessories.buildingElementFileName)));
        }

        [Fact]
        public void PlacedPartShowsAgainAfterAReload()
        {
            var game = Start(1, 1);
            Place(game, Pillar, PillarAt);
            // Handlers on the static C-press event outlive a scene, so their count is taken here
            // to compare after the reload.
            int handlers = InputController.c_press_event.GetInvocationList().Length;
            game.Do("scene BuildingScene", "wait 0.1");
            Assert.Equal(handlers, InputController.c_press_event.GetInvocationList().Length); // the old camera's is gone
            Assert.True(Slot(game, "Pillar").enabled);
            Assert.False(Slot(game, "Gate").enabled);
            // The filled slot shows again with its collider off, while the Gate, never placed,
            // stays hidden.
            Assert.False(game.Get<BoxCollider>("Solomon Temple/Pillar").enabled);
            Assert.Equal("Completed", game.Get<TempleElementUI>(Pillar).finalText.text);

            game.Do("key c release"); // held since the first visit, whose action is gone
            var log = Place(game, Gate, GateAt);
            Assert.DoesNotContain("Error", log); // the first visit's handlers are gone
            Assert.True(Slot(game, "Gate").enabled);
        }

        [Fact]
        public void PointerOrbitsTheCameraUnlessCIsHeldOrAPieceIsDragged()
        {
            var game = Start(1);
            var cam = game.Find("Building Camera").transform;
            var focus = game.Find("Camera Focus").transform;
            // The move to 640 360 happens with C held and is ignored, so only the 50 px after the
            // release orbits the camera.
            game.Do("key c press", "point 640 360", "key c release", "point 690 360", "wait 0.1");
            Assert.Equal(10f, cam.eulerAngles.y, 1); // 50 px at 0.2° a pixel
            Assert.Equal(10f, (cam.position - focus.position).magnitude, 2);
            Assert.Equal(cam.position, Camera.main.transform.position);
            // Large downward moves push the pitch to its limit: eulerAngles reads −60° as 300 in
            // its 0–360 range, and the yaw is untouched.
            game.Do("point 690 1000", "point 690 1400", "wait 0.1");
            Assert.Equal(300f, cam.eulerAngles.x, 1); // pitch held at 60°
            Assert.Equal(10f, cam.eulerAngles.y, 1);

            var at = cam.position;
            game.Do("key c press", "point 100 100", "key c release", "wait 0.1");
            Assert.Equal(at, cam.position);
            // A dragged piece keeps the camera still even after C is released, and the orbit comes
            // back only after the release.
            game.Do("key c press", "down " + Pillar, "key c release", GateAt, "point 900 300", "wait 0.1");
            Assert.Equal(at, cam.position);
            game.Do("release", "point 1000 300", "wait 0.1");
            Assert.NotEqual(at, cam.position);
        }

        [Fact]
        public void MoveKeysSlideTheFocusAndTheSliderLiftsIt()
        {
            var game = Start(1);
            var focus = game.Find("Camera Focus").transform;
            // 0.4 s at 5 units a second is about 2 units. The range allows for frame timing, and
            // the focus keeps a height of 0.
            game.Do("move 1 0", "wait 0.4", "move 0 0");
            Assert.InRange(focus.position.x, 1.5f, 3f); // 5 units a second along the camera's right
            Assert.Equal(0f, focus.position.y);
            var x = focus.position.x;
            // The wait checks that the focus stopped after "move 0 0". The slider then sets only
            // the height, to 2 at 0.5.
            game.Do("wait 0.2", "slider Canvas/Height Slider 0.5");
            Assert.Equal(new Vector3(x, 2f, 0f), focus.position);
        }

        [Fact]
        public void TempleZoomSetsTheFieldOfView()
        {
            // This Game is the Temple scene, made without a data folder.
            var game = new Game("Temple");
            game.Do("slider Canvas/Zoom Slider 1", "wait 0.1");
            Assert.Equal(20f, game.Get<CinemachineCamera>("Temple Camera").Lens.FieldOfView);
            Assert.Equal(20f, Camera.main.fieldOfView);
            // A slider value of 1 gives 20° and 0.25 gives 50°, and both fit a field of view of 60
            // − 40 × value.
            game.Do("slider Canvas/Zoom Slider 0.25");
            Assert.Equal(50f, SolomonTempleController.Instance.CinemachineFreeLook.Lens.FieldOfView);
        }
    }
}
