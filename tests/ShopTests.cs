/*
 * Drives the Splash and Main scenes of the building shop. The splash assigns ids to every shop
 * piece, writes the player and building data files and loads Main. In Main, the shop screen lists
 * pieces per building set, sells them for coins and saves the result. Helpers start from the
 * splash and poll until Main is active, collect the visible piece widgets, and parse the JSON save
 * files in the game's data folder. Purchases are checked against the "coins" PlayerPrefs key.
 * Other tests cover coin packs bought through the store, language choice, the Visit Temple gate
 * and editor menu commands.
 */
using System.IO;
using System.Linq;
using Learning;
using TMPro;
using UnityEngine;
using UnityEngine.Localization.Settings;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    public class ShopTests
    {
        /// <summary>
        /// Path of the shop screen; the piece widgets sit under its Items child.
        /// </summary>
        private const string Shop = "Canvas/Shop Screen";

        /// <summary>Plays the splash until Main has loaded, on a new save folder or the given one.</summary>
        private static Game StartMain(string data = null) => ToMain(new Game("Splash", data));

        /// <summary>
        /// Polls in 0.1 s steps for at most 50 steps, giving Main about five seconds of game time
        /// to become active before the assert fails.
        /// </summary>
        private static Game ToMain(Game game)
        {
            for (int i = 0; i < 50 && SceneManager.GetActiveScene().name != "Main"; i++) game.Do("wait 0.1");
            Assert.Equal("Main", SceneManager.GetActiveScene().name);
            return game;
        }

        /// <summary>
        /// Only active children with a ShopItemUI are kept, so array indexes follow the visible
        /// order; in the first set, index 1 is the Gate.
        /// </summary>
        private static ShopItemUI[] Pieces(Game game) => game.Find($"{Shop}/Items").transform.Cast<Transform>()
            .Where(t => t.gameObject.activeSelf).Select(t => t.GetComponent<ShopItemUI>()).Where(p => p != null).ToArray();

        /// <summary>
        /// Both the player data and the building data files are read as BuildingItemData, from the
        /// folder named by game.Data.
        /// </summary>
        private static BuildingItemData Saved(Game game, string file)
            => JsonUtility.FromJson<BuildingItemData>(File.ReadAllText(Path.Combine(game.Data, file)));

        /// <summary>
        /// Opens the shop from a fresh start and waits 0.4 s for it to show.
        /// </summary>
        private static Game OpenShop()
        {
            var game = StartMain();
            game.Do($"click Canvas/Shop Button", "wait 0.4");
            return game;
        }

        [Fact]
        public void SplashGivesIdsWritesTheBuildingDataAndLoadsMain()
        {
            // The fade is off at first; by 1.2 s the logo is at full scale and the fade has begun.
            var splash = new Game("Splash");
            Assert.False(splash.Find("Canvas/Fade Out").activeSelf);
            splash.Do("wait 1.2");
            Assert.Equal(Vector3.one, splash.Find("Canvas/Splash Logo").transform.localScale);
            Assert.True(splash.Find("Canvas/Fade Out").activeSelf);

            var game = ToMain(splash);
            // Ten distinct ids with the buildingItem_ prefix are expected across all sets, and the
            // player file must list every id in set-then-piece order.
            var ids = Host.Scenes.ShopItems.SelectMany(s => s.GetBuildingItemsAll()).Select(b => b.GetItemId()).ToList();
            Assert.Equal(10, ids.Distinct().Count(id => id.StartsWith("buildingItem_")));
            Assert.Equal(ids, Saved(game, Accessories.playerDataFileName).itemDataList.Select(d => d.itemId));
            var building = Saved(game, Accessories.buildingDataFileName).itemDataList;
            // Each id needs a building entry; only presence is checked here, not the count.
            Assert.All(ids, id => Assert.Contains(building, d => d.itemId == id));

            // a later start keeps the building data it has, the gift included, and the pieces' ids
            var gift = building.First(d => d.itemId == ids[0]);
            // A second start on the same data folder must keep the first piece's lock state and
            // purchase count, and must not reassign the ids.
            StartMain(game.Data);
            var kept = Saved(game, Accessories.buildingDataFileName).itemDataList.First(d => d.itemId == ids[0]);
            Assert.Equal((gift.isLocked, gift.totalPurchased), (kept.isLocked, kept.totalPurchased));
            Assert.Equal(ids, Host.Scenes.ShopItems.SelectMany(s => s.GetBuildingItemsAll()).Select(b => b.GetItemId()));
        }

        [Fact]
        public void BuyingAPieceTakesCoinsAndIsSaved()
        {
            var game = OpenShop();
            // Index 1 is the Gate; with no coins, Yes only shows the warning and the piece stays
            // locked.
            var gate = Pieces(game)[1];
            game.Do($"click {Shop}/Items/#1", "wait 0.4");
            Assert.Equal("Gate", game.Get<UnityEngine.UI.Image>("Canvas/Confirm/Item").sprite.name);
            game.Do("click Canvas/Confirm/Yes", "wait 0.4");
            Assert.True(game.Find("Canvas/Confirm/Not Enough Coins").activeSelf);
            Assert.True(gate.GetItemData().isLocked);
            game.Do("click Canvas/Confirm/No", "wait 0.4");
            Assert.False(game.Find("Canvas/Confirm").activeSelf);

            // After the Set Test Coins menu and one Gate purchase, 15 coins remain both in
            // PlayerPrefs and on the Coins label, and GetRemainingItems reports 1.
            game.Do("menu Shop UI Controller Set Test Coins", $"click {Shop}/Items/#1", "wait 0.4", "click Canvas/Confirm/Yes", "wait 0.4");
            Assert.False(gate.GetItemData().isLocked);
            Assert.False(gate.lockImage.gameObject.activeSelf);
            Assert.Equal(1, gate.remainingShopItems.GetRemainingItems());
            Assert.Equal(15, PlayerPrefs.GetInt("coins"));
            Assert.Equal("15", game.Get<TMP_Text>($"{Shop}/Coins").text);

            // Reloading Main rebuilds the widgets, so the Gate is fetched again; the purchase and
            // the balance must survive the reload.
            game.Do("scene Main", "click Canvas/Shop Button", "wait 0.4");
            gate = Pieces(game)[1];
            Assert.False(gate.GetItemData().isLocked);
            Assert.Equal("1", gate.remainingShopItems.remainingItemsText.text);
            Assert.Equal("15", game.Get<TMP_Text>($"{Shop}/Coins").text);

            // Main started with no building data: the shop fills, a purchase is saved, the gift waits
            var items = Host.Scenes.ShopItems[0].GetBuildingItemsAll();
            // Giving the first set's pieces the ids piece_0, piece_1, … means no saved building
            // entry matches any of them.
            for (int i = 0; i < items.Length; i++) items[i].SetItemId("piece_" + i);
            game = new Game("Main");
            // The whole command run must log no error; the file then holds only the bought piece,
            // its purchase count equal to the widget's remaining count, and no GiftOneItem key.
            Assert.DoesNotContain("Error", game.Do("wait 0.4", "menu Shop UI Controller Set Test Coins", "click Canvas/Shop Button", "wait 0.4", $"click {Shop}/Items/#1", "wait 0.4", "click Canvas/Confirm/Yes"));
            Assert.Equal(4, Pieces(game).Length);
            var bought = Assert.Single(Saved(game, Accessories.buildingDataFileName).itemDataList);
            Assert.Equal(("piece_1", false, Pieces(game)[1].remainingShopItems.GetRemainingItems()), (bought.itemId, bought.isLocked, bought.totalPurchased));
            Assert.False(PlayerPrefs.HasKey("GiftOneItem"));
        }

        [Fact]
        public void FirstRunGiftsThePillarAndListsEachPieceOnce()
        {
            var game = OpenShop();
            var pieces = Pieces(game);
            // The first set lists its four pieces once each; only the Pillar is unlocked, showing
            // 1 against "/1" while the others show 0.
            Assert.Equal(new[] { "Pillar", "Gate", "Altar", "Outer Wall (1)" }, pieces.Select(p => p.GetSprite().name));
            Assert.Equal(new[] { false, true, true, true }, pieces.Select(p => p.GetItemData().isLocked));
            Assert.Equal(new[] { "1", "0", "0", "0" }, pieces.Select(p => p.remainingShopItems.remainingItemsText.text));
            Assert.All(pieces, p => Assert.Equal("/1", p.remainingShopItems.exactItemsText.text));
            // The gift is the first piece of the first set, the Pillar in the list above.
            var gift = Host.Scenes.ShopItems[0].GetBuildingItemsAll()[0].GetItemId();
            Assert.Single(Saved(game, Accessories.buildingDataFileName).itemDataList, d => d.itemId == gift); // no second entry
        }

        [Fact]
        public void NavigationWrapsAroundTheFourSets()
        {
            var game = OpenShop();
            // The Image and Animator share the Building object; the animator state shows which
            // transition is playing.
            var building = game.Get<UnityEngine.UI.Image>($"{Shop}/Building");
            var animator = game.Get<Animator>($"{Shop}/Building");
            // Left from the starting set wraps to BuildingC; Disappear2/Appear2 mark a left move
            // and Disappear/Appear a right one.
            game.Do($"click {Shop}/Left");
            Assert.Equal("Disappear2", animator.state);
            game.Do("wait 0.4");
            Assert.Equal("Appear2", animator.state);
            Assert.Equal("BuildingC Building", building.sprite.name);
            Assert.Equal(new[] { "C Roof", "C Wall" }, Pieces(game).Select(p => p.GetSprite().name));

            game.Do($"click {Shop}/Right");
            Assert.Equal("Disappear", animator.state);
            game.Do("wait 0.4");
            Assert.Equal("Appear", animator.state);
            Assert.Equal("SolomonTemple Building", building.sprite.name);
            Assert.Equal(4, Pieces(game).Length);

            game.Do($"click {Shop}/Right", $"click {Shop}/Right", "wait 0.4"); // two quick presses: one set
            // The pieces shown must match the set at ShopItems index 2.
            Assert.Equal("BuildingB Building", building.sprite.name);
            Assert.Equal(Host.Scenes.ShopItems[2].GetBuildingItemsAll().Length, Pieces(game).Length);
        }

        [Fact]
        public void ShopOpensAtOnceFromTheBuildingSceneThatOneTime()
        {
            // A normal start of Main has the shop closed.
            var game = StartMain();
            Assert.False(game.Find(Shop).activeSelf);
            // The Shop button in BuildingScene returns to Main with the shop already open; a later
            // plain load of Main has it closed, so the request applies once.
            game.Do("scene BuildingScene", "wait 0.2", "click Canvas/Shop Button", "wait 0.4");
            Assert.Equal("Main", SceneManager.GetActiveScene().name);
            Assert.True(game.Find(Shop).activeSelf);
            game.Do("scene Main", "wait 0.2");
            Assert.False(game.Find(Shop).activeSelf);
        }

        [Fact]
        public void VisitTempleNeedsJerusalemPlaced()
        {
            var game = StartMain();
            game.Do("click Canvas/Visit Temple", "wait 0.4");
            Assert.True(game.Find("Canvas/Visit Temple Disabled").activeSelf);

            // The dropped-cities file is written directly; with only Hebron the notice shows and
            // Main stays active, and adding Jerusalem lets Visit Temple load the Temple scene.
            var cities = new DroppableCityData();
            cities.cityDataList.Add(new CustomCityData { cityName = "Hebron" });
            GameData.SaveData(Accessories.droppedCitiesFileName, cities);
            game.Do("click Canvas/Visit Temple Disabled/OK", "wait 0.4", "click Canvas/Visit Temple", "wait 0.1");
            Assert.Equal("Main", SceneManager.GetActiveScene().name);
            Assert.True(game.Find("Canvas/Visit Temple Disabled").activeSelf);

            cities.cityDataList.Add(new CustomCityData { cityName = "Jerusalem" });
            GameData.SaveData(Accessories.droppedCitiesFileName, cities);
            game.Do("click Canvas/Visit Temple", "wait 0.1");
            Assert.Equal("Temple", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void CoinPackIsDeclinedUnlessTheStoreAnswersPaid()
        {
            var game = OpenShop();
            // The log returned by Do carries the store's failure message; no coins are added and
            // no purchase screen opens.
            var log = game.Do($"click {Shop}/Pack coins_500");
            Assert.Contains("Purchase failed for Product coins_500, Reason => The payment was declined.", log);
            Assert.Equal(0, PlayerPrefs.GetInt("coins"));
            Assert.False(game.Find("Canvas/Purchase Screen").activeSelf);

            // With AnswerPaid set, the 1000 and 100 packs add up to 1100, and the purchase screen
            // names the last pack bought.
            StoreStandIn.AnswerPaid = true;
            game.Do($"click {Shop}/Pack coins_1000", $"click {Shop}/Pack coins_100");
            Assert.Equal(1100, PlayerPrefs.GetInt("coins"));
            Assert.Equal("1100", game.Get<TMP_Text>($"{Shop}/Coins").text);
            Assert.True(game.Find("Canvas/Purchase Screen").activeSelf);
            Assert.Equal("You purchased 100", game.Get<TMP_Text>("Canvas/Purchase Screen/Text").text);
        }

        [Fact]
        public void LanguageChoiceIsRestoredAtTheNextStart()
        {
            var game = StartMain();
            // The locales are en, fr and he in that order, so Hebrew has index 2, which
            // languageIndex must hold after the reload.
            Assert.Equal("en", LocalizationSettings.SelectedLocale.Identifier.Code);
            Assert.Equal(new[] { "en", "fr", "he" }, LocalizationSettings.AvailableLocales.Locales.Select(l => l.Identifier.Code));
            game.Do("click Canvas/Language/French");
            Assert.Equal("fr", LocalizationSettings.SelectedLocale.Identifier.Code);
            game.Do("click Canvas/Language/Hebrew", "scene Main");
            Assert.Equal("he", LocalizationSettings.SelectedLocale.Identifier.Code);
            Assert.Equal(2, PlayerPrefs.GetInt("languageIndex"));
            // Reloading Main must not add locales.
            Assert.Equal(3, LocalizationSettings.AvailableLocales.Locales.Count);
        }

        [Fact]
        public void EditorMenusFontsAndRightToLeftText()
        {
            var game = StartMain();
            // The font set's current asset must also be on text under an inactive object.
            var font = game.Get<FontSet>("Font Set").CurrentFontAsset;
            Assert.Same(font, game.Get<TMP_Text>("Canvas/Purchase Screen/Text").font); // inactive

            // Exactly two logged lines must pair the given original text with its converted form.
            var log = game.Do("menu Canvas/Hebrew Text Fix");
            Assert.Equal(2, log.Split('\n').Count(l => l.Contains("Normal Text is : 123 (םלוע) םולש, Original text is שלום (עולם) 123")));

            // The first set has four pieces, so the second set's first piece sits at index 4 of
            // the flattened list; its id must change under Assign IDs.
            var before = Host.Scenes.ShopItems[1].GetBuildingItemsAll()[0].GetItemId();
            game.Do("menu Shop UI Controller Assign IDs");
            var ids = Host.Scenes.ShopItems.SelectMany(s => s.GetBuildingItemsAll()).Select(b => b.GetItemId()).ToList();
            Assert.NotEqual(before, ids[4]);
            // After reassignment the player file lists the new ids in order, all locked.
            var saved = Saved(game, Accessories.playerDataFileName).itemDataList;
            Assert.Equal(ids, saved.Select(d => d.itemId));
            Assert.All(saved, d => Assert.True(d.isLocked));

            // The menu is named as written; afterwards the GiftOneItem key is gone.
            game.Do("menu Shop UI Controller Deleta all playerPrefs");
            Assert.False(PlayerPrefs.HasKey("GiftOneItem"));
        }
    }
}
