// Scene 1 "Main", the shop: building sets and their pieces, coins and coin packs, the confirm
// popup, Visit Temple, the language buttons, fonts and the right-to-left text.
using Learning;
using RTLTMPro;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.Purchasing;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// Builds the shop half of Main; locales are registered before anything else in the scene
        /// is created.
        /// </summary>
        static partial void BuildMainShop(Transform canvas)
        {
            RegisterLocales();
            // The controller's private field is set to the shared ShopItems.
            Build.Set(Build.Add<ShopController>("Shop Controller"), "_shopItems", ShopItems);

            // The shop screen is a hidden popup; Shop Button calls Execute on it and Close calls
            // Undo.
            var screen = Popup("Shop Screen", canvas, 0, 0, 1280, 720);
            Build.Button("Shop Button", canvas, -560, 300, screen.Execute);
            Build.Button("Close", screen.transform, 560, 300, screen.Undo);

            var building = Build.Add<Image>("Building", screen.transform, 0, 150, 300, 300);
            building.gameObject.AddComponent<Animator>();
            var coins = Build.Text("Coins", screen.transform, 380, 300, "0");
            // Cells are 120 with 20 gaps, so the four temple pieces take 540 of the 1000 width.
            var items = Build.Add<GridLayoutGroup>("Items", screen.transform, 0, -130, 1000, 140);
            items.cellSize = new Vector2(120, 120);
            items.spacing = new Vector2(20, 0);
            items.childAlignment = TextAnchor.MiddleCenter;

            var confirm = Popup("Confirm", canvas, 0, 0, 500, 400);
            var confirmUI = confirm.gameObject.AddComponent<ConfirmUI>();
            confirmUI.itemImage = Build.Add<Image>("Item", confirm.transform, 0, 80, 150, 150);
            confirmUI.yesBtn = Build.Button("Yes", confirm.transform, -100, -120);
            confirmUI.noBtn = Build.Button("No", confirm.transform, 100, -120);
            // The not-enough-coins popup is a child of the confirm popup, so it can show only
            // while the confirm popup is active.
            confirmUI.enoughCoinsUI = Popup("Not Enough Coins", confirm.transform, 0, 0, 400, 200);
            Build.Button("OK", confirmUI.enoughCoinsUI.transform, 0, -60, confirmUI.enoughCoinsUI.Undo);

            var purchase = Popup("Purchase Screen", canvas, 0, 0, 500, 300);
            Build.Button("OK", purchase.transform, 0, -100, purchase.Undo);
            // Like the purchase screen, a hidden popup whose OK button calls Undo on it.
            var templePopup = Popup("Visit Temple Disabled", canvas, 0, 0, 500, 300);
            Build.Button("OK", templePopup.transform, 0, -100, templePopup.Undo);

            var ui = Build.Add<ShopUIController>("Shop UI Controller");
            ui.shopItemsParent = items.transform;
            ui.shopItemUIPrefab = ShopItemUIPrefab();
            ui.referenceBuildingImage = building;
            ui.coinText = coins;
            ui.leftBtn = Build.Button("Left", screen.transform, -400, 150);
            ui.rightBtn = Build.Button("Right", screen.transform, 400, 150);
            ui.purchaseScreen = purchase;
            ui.purchaseScreenText = Build.Text("Text", purchase.transform, 0, 40, "");
            ui.confirmUI = confirmUI;
            ui.shopScreen = screen;
            // The gift is the first piece of the first shop item, the Solomon Temple set.
            ui.BuildingItemForGift = ShopItems[0].GetBuildingItemsAll()[0];
            // The Visit Temple button gets no listener here.
            ui.VisitTempleBtn = Build.Button("Visit Temple", canvas, -560, 220);
            ui.VisitTempleDisabledPopup = templePopup;
            Build.Set(ui, "_shopItems", ShopItems);

            var iap = Build.Add<IAPController>("IAP Controller");
            // The pack ids are read from the controller's fields right after it is added, so they
            // are whatever those fields hold at creation.
            string[] packs = { iap.coins100, iap.coins500, iap.coins1000 };
            for (int i = 0; i < packs.Length; i++)
            {
                // Buttons at x -200, 0 and 200, named after their product id; each reports
                // purchase success and failure to the one IAP controller.
                var pack = Build.Button("Pack " + packs[i], screen.transform, -200 + 200 * i, -280).gameObject.AddComponent<CodelessIAPButton>();
                pack.productId = packs[i];
                pack.onPurchaseComplete.AddPersistentListener(iap.OnPurchaseComplete);
                pack.onPurchaseFailed.AddPersistentListener(iap.OnPurchaseFailed);
            }

            var language = Build.Add<UI_Language>("Language", canvas, 420, -300, 400, 60);
            // Three 120-wide buttons at -130, 0 and 130 leave 10-unit gaps, with no listeners set
            // here.
            language.EnglishBtn = Build.Button("English", language.transform, -130, 0, null, 120);
            language.FrenchBtn = Build.Button("French", language.transform, 0, 0, null, 120);
            language.HebrewBtn = Build.Button("Hebrew", language.transform, 130, 0, null, 120);

            var fonts = Build.Add<FontSet>("Font Set");
            fonts.CurrentFontAsset = Build.Asset<TMP_FontAsset>("Game Font");
            // The font set starts with one named font asset and automatic font setting on.
            fonts.SetFontsAutomatic = true;
            var hebrew = Build.Add<RTLTextMeshPro>("Hebrew Text", canvas, 0, 300, 400, 60);
            // A sample mixing Hebrew letters, brackets and digits, with UI_RTLFix on the same
            // object.
            hebrew.text = "שלום (עולם) 123";
            hebrew.gameObject.AddComponent<UI_RTLFix>();
        }

        /// <summary>The project's locales, in its order: English, French, Hebrew.</summary>
        private static void RegisterLocales()
        {
            // Locales are added only when none are registered, so building Main again in the same
            // run does not add them twice.
            if (LocalizationSettings.AvailableLocales.Locales.Count > 0) return;
            foreach (var (code, name) in new[] { ("en", "English (en)"), ("fr", "French (fr)"), ("he", "Hebrew (he)") })
            {
                var locale = Locale.CreateLocale(code);
                locale.LocaleName = name;
                LocalizationSettings.AvailableLocales.AddLocale(locale);
            }
        }

        private static ShopItemUI ShopItemUIPrefab()
        {
            // 120 by 120, the same as the items grid's cells.
            var prefab = Build.Prefab("Shop Item", 120, 120);
            prefab.AddComponent<Image>().sprite = Build.Art("Shop Item Frame");
            var ui = prefab.AddComponent<ShopItemUI>();
            ui.btn = prefab.AddComponent<Button>();
            ui.mainItemImage = Build.Add<Image>("Item", prefab.transform, 0, 10, 90, 90);
            // The lock sits in the top-right corner of the 120-unit frame.
            ui.lockImage = Build.Add<Image>("Lock", prefab.transform, 35, 35, 40, 40);
            ui.lockImage.sprite = Build.Art("Lock");
            var remaining = Build.Add<RemainingShopItems>("Remaining", prefab.transform, 0, -45, 80, 30);
            remaining.bacgkround = remaining.gameObject.AddComponent<Image>();
            remaining.bacgkround.sprite = Build.Art("Remaining Background");
            remaining.remainingItemsText = Build.Text("Remaining Text", remaining.transform, -15, 0, "0");
            // The counts start as the texts 0 and /3.
            remaining.exactItemsText = Build.Text("Exact Text", remaining.transform, 15, 0, "/3");
            ui.remainingShopItems = remaining;
            return ui;
        }

        private static UI_Scale Popup(string name, Transform parent, float x, float y, float w, float h)
        {
            // Every popup is a UI_Scale with blank art of its own name, inactive until shown.
            var popup = Build.Add<UI_Scale>(name, parent, x, y, w, h);
            popup.gameObject.AddComponent<Image>().sprite = Build.Art(name);
            popup.gameObject.SetActive(false);
            return popup;
        }
    }
}
