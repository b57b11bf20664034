/*
 * Drives the shop screen, which shows one ShopItem set at a time from ShopController's list. For
 * that set it builds an entry for each building piece, then overlays lock state and remaining
 * counts from the saved BuildingItemData file. The button of each locked entry is wired to the
 * shared ConfirmUI purchase popup. The left and right buttons wrap currentShopItemIndex and
 * rebuild the entries, with an animated swap of the building image. Coins are read and changed
 * through Accessories, and coinText mirrors the result. On a start where the "GiftOneItem" key is
 * absent, it first grants one gift piece into the saved data.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Image = UnityEngine.UI.Image;

namespace Learning
{
    public class ShopUIController : MonoBehaviour
    {
        /// <summary>
        /// Awake sets this, so it holds the controller that woke most recently.
        /// </summary>
        public static ShopUIController Instance;

        public Transform shopItemsParent;
        /// <summary>
        /// Holds the entries of the current set so the next spawn can destroy them.
        /// </summary>
        private List<ShopItemUI> _shopItemUIList = new List<ShopItemUI>();
        /// <summary>
        /// Each SpawnShopItems call takes its own number from this counter, and only the latest
        /// call may build after its delay.
        /// </summary>
        private int _spawnCount;
        public ShopItemUI shopItemUIPrefab;
        public Image referenceBuildingImage;
        public TMP_Text coinText;
        public Button leftBtn;
        public Button rightBtn;
        public UI_Scale purchaseScreen;
        public TMP_Text purchaseScreenText;
        public ConfirmUI confirmUI;
        ShopItem _currentShopItem;
        /// <summary>
        /// Index into ShopController.Instance.GetShopItemsAll(). SpawnShopItems reads this field to
        /// pick the set, so the arrow handlers update it before calling.
        /// </summary>
        public int currentShopItemIndex;
        public UI_Scale shopScreen;
        /// <summary>
        /// Piece given for free by GiftOneItem; its id is matched against the saved item list.
        /// </summary>
        public BuildingItem BuildingItemForGift;

        public Button VisitTempleBtn;
        public UI_Scale VisitTempleDisabledPopup;

        /// <summary>
        /// Read only by the Assign context-menu helper, which generates ids for these sets.
        /// </summary>
        [Header("IDs assignment")]
        [SerializeField] ShopItem[] _shopItems;

        void Awake()
        {
            Instance = this;

            coinText.text = Accessories.GetTotalCoins().ToString();
            // RefreshCoinsUI writes the same label again, but falls back to the "TotalCoins"
            // PlayerPrefs value if Accessories.GetTotalCoins throws.
            RefreshCoinsUI();
        }

        void Start()
        {
            // The gift runs before the first spawn, so the saved data that SpawnShopItems loads
            // already holds the gifted piece as unlocked.
            GiftOneItem();

            // Shows the set at currentShopItemIndex; its serialized value decides which set opens
            // first.
            SpawnShopItems(0);
            rightBtn.onClick.AddListener(OnPressButton_Right);
            leftBtn.onClick.AddListener(OnPressButton_Left);

            // The flag is cleared right after it is read, so the next scene load opens normally
            // unless something sets it again.
            if (Accessories.isGoingToShopDirectly)
            {
                Accessories.isGoingToShopDirectly = false;
                shopScreen.Execute();
            }

            // Each click checks the saved dropped cities again, so a city added since the last
            // click takes effect.
            VisitTempleBtn.onClick.AddListener(() => 
            {
                CheckIfVisitTempleCanBeEnabled();
            });

        }

        public void RefreshCoinsUI()
        {
            // The catch takes any exception from Accessories.GetTotalCoins and reads "TotalCoins"
            // from PlayerPrefs, or 0 when that key is absent. The label check uses Unity's object
            // test, so a missing or destroyed coinText is skipped.
            int coinAmount = 0;

            try
            {
                coinAmount = Accessories.GetTotalCoins();
            }
            catch
            {
                coinAmount = PlayerPrefs.GetInt("TotalCoins",0);
            }

            if (coinText)
            {
                coinText.text = coinAmount.ToString();
            }
        }

        /// <summary>
        /// Loads the scene at build index 4 only when the dropped-cities file holds a city named
        /// "Jerusalem". A missing file, an empty list or no match all show VisitTempleDisabledPopup
        /// instead.
        /// </summary>
        private void CheckIfVisitTempleCanBeEnabled()
        {
            GameData.TryLoadData<DroppableCityData>(Accessories.droppedCitiesFileName, out DroppableCityData droppableCityData);

            if (droppableCityData != null) 
            {
                List<string> cities = new List<string>();
                foreach (var item in droppableCityData.cityDataList)
                {
                    cities.Add(item.cityName);
                }

                if (cities.Contains("Jerusalem"))
                {
                    SceneManager.LoadScene(4);
                }
                else
                {
                    VisitTempleDisabledPopup.Execute();
                }
            }
            else
            {
                VisitTempleDisabledPopup.Execute();
            }
        }

        [ContextMenu("Deleta all playerPrefs")]
        void Del()
        {
            PlayerPrefs.DeleteAll();
            PlayerPrefs.Save();
        }

        /// <summary>
        /// The "GiftOneItem" key is written before the gift is applied, so the gift is never
        /// granted twice. With no building data to hold it yet, the key is taken back so a later
        /// start gives the gift.
        /// </summary>
        private void GiftOneItem()
        {
            if(PlayerPrefs.HasKey("GiftOneItem")) return;

            PlayerPrefs.SetInt("GiftOneItem", 1);


            GameData.TryLoadData<BuildingItemData>(Accessories.buildingDataFileName, out BuildingItemData buildingItemData);
            if (buildingItemData == null) { PlayerPrefs.DeleteKey("GiftOneItem"); return; }

            Debug.Log($"Part 2 is running");
                // temp only records whether the loop found a match: its itemId stays null unless
                // an entry has the gift's id.
                ItemData temp = new ItemData();

                // Only the entry with the gift piece's id is unlocked and gets totalPurchased = 1.
                foreach (var item in buildingItemData.itemDataList)
                {
                    if (item.itemId == BuildingItemForGift.GetItemId())
                    {
                        item.isLocked = false;
                        temp.itemId = BuildingItemForGift.GetItemId();
                        item.totalPurchased = 1;
                    }
                }

                // The gift gets an entry of its own only when the list has none for it.
                if (temp.itemId == null) buildingItemData.itemDataList.Add(new ItemData() { itemId = BuildingItemForGift.GetItemId(), totalPurchased = 1 });
                // The file is rewritten with the updated list, and this is the data SpawnShopItems
                // later reads to unlock the gift entry.
                GameData.DeleteData(Accessories.buildingDataFileName);
                GameData.SaveData(Accessories.buildingDataFileName, buildingItemData);

                // The element record names the gift prefab, one use and part index 0. Of this
                // record, only the item id is stored, under "giftedItemID" in PlayerPrefs.
                BuildingElementData buildingElementData = new BuildingElementData();
                ElementData eledata = new ElementData()
                {
                    elementName = BuildingItemForGift.GetItemPrefab().name,
                    usedForHowManyTimes = "1",
                    itemId = BuildingItemForGift.GetItemId(),
                    listOfPartIndices = new List<int>() { 0},
                };

                ElementData item_2 = eledata;
                buildingElementData.elementDataList.Add(item_2);

                PlayerPrefs.SetString("giftedItemID", item_2.itemId);

            

        }

        [ContextMenu("Spawn Shop Items")]
        void Spawn()
        {
            SpawnShopItems(0);
        }

        /// <summary>
        /// This is async void, so callers go on at once. The old entries are destroyed, the image
        /// fades out, and after 300 ms the call goes on only if no newer spawn has begun. Destroy
        /// takes effect at the end of the frame, while the list is cleared at once so later steps
        /// only see the new set.
        /// </summary>
        private async void SpawnShopItems(int shopItemIndex, bool isNavigatingRight = true)
        {   
            //Remove all old items
            foreach (var item in _shopItemUIList)
            {
                Destroy(item.gameObject);
            }
            _shopItemUIList.Clear();

            //Get the current shop item
            ShopItem shopItem = ShopController.Instance.GetShopItemsAll()[currentShopItemIndex];
            _currentShopItem = shopItem;

            //Disappear and spawn new sprite with animations
            referenceBuildingImage.enabled = true;

            Animator animator = referenceBuildingImage.GetComponent<Animator>();

            // Going right uses "Disappear" and "Appear", going left uses "Disappear2" and
            // "Appear2". Each state is entered with a 0.1 s cross-fade.
            string state = isNavigatingRight? "Disappear": "Disappear2";
            string state2 = isNavigatingRight ? "Appear" : "Appear2";

            animator.CrossFade(state, 0.1f);
            // A later spawn started during the delay builds the set; this one stops here.
            int spawn = ++_spawnCount;
            await Task.Delay(300);
            // Example: two right presses within 300 ms get numbers 1 and 2. The first call wakes,
            // sees that 1 differs from 2, and returns, so only the second set is built.
            if (spawn != _spawnCount) return;
            animator.CrossFade(state2, 0.1f);

            //Set building sprite
            referenceBuildingImage.sprite = shopItem.GetShopBuilding().GetBuildingSprite();

            //Set shop item ui
            foreach (var item in shopItem.GetBuildingItemsAll())
            {
                ShopItemUI newItem = Instantiate(shopItemUIPrefab, shopItemsParent);

                // Each entry starts from the piece's own locked flag and usable amount. The saved
                // file overrides both below when it has an entry for the piece.
                newItem.SetSprite(item.GetItemSprite(), shopItem.GetItemPrice(), new ItemData() { itemId = item._itemId, isLocked = item._isLocked , totalPurchased = item.GetTotalUsableAmount()});

                newItem.remainingShopItems.SetExactItems(item.GetExactTotalItems());

                //Add all available items into the array
                _shopItemUIList.Add(newItem);
            }

            //Check if any of them are already unlocked
            GameData.TryLoadData<BuildingItemData>(Accessories.buildingDataFileName, out BuildingItemData buildingItemData);

            // Entries with no saved match keep the values from the ShopItem asset, and a missing
            // file leaves every entry that way.
            if (buildingItemData != null) 
            {
                foreach (var _item in _shopItemUIList)
                {
                    // Matches by itemId, and the first saved entry with that id wins.
                    ItemData itemData = buildingItemData.itemDataList.FirstOrDefault(item => item.itemId == _item.GetItemData().itemId);
                    
                    if(itemData != null) 
                    { 
                        _item.SetLock(itemData.isLocked);
                        _item.remainingShopItems.SetRemainingItems(itemData.totalPurchased);
                    }    
                }
            }
            

            //Add button listners for each item
            foreach(var item in _shopItemUIList)
            {
                // Clears the button's runtime listeners first, so this purchase handler is the
                // only one it carries.
                item.btn.onClick.RemoveAllListeners();

                // Clicking an unlocked entry does nothing; only a locked entry opens the popup.
                item.btn.onClick.AddListener(() => 
                {
                    //If item is locked, then show confirmation popup
                    if (item.GetItemData().isLocked)
                    {
                        //Show confirm UI
                        confirmUI.itemImage.sprite = item.GetSprite();
                        confirmUI.Execute();

                        //Add yes btn clicked function
                        confirmUI.yesBtn.onClick.RemoveAllListeners();
                        // The yes handler is replaced each time the popup opens, so it always buys
                        // the entry that opened it.
                        confirmUI.yesBtn.onClick.AddListener(() =>
                        {
                            //check if enough coins
                            if (Accessories.GetTotalCoins() < item.GetPrice())
                            {
                                // With fewer coins than the price the popup stays open, the
                                // enough-coins notice plays, and nothing is charged. Example: 3
                                // coins and a price of 5 gives 3 < 5, so the handler returns here.
                                confirmUI.SetEnoughCoins();
                                return;
                            }
                            //Undo anyway
                            confirmUI.Undo();

                            item.SetLock(false);

                            // A negative delta deducts the price. Example: 12 coins and a price of
                            // 5 leave 7 on coinText.
                            SetTotalCoins(-item.GetPrice());

                            //Update in file
                            GameData.TryLoadData<BuildingItemData>(Accessories.buildingDataFileName, out BuildingItemData buildingItemData);
                            // A piece with no saved entry yet gets one, so the purchase is kept.
                            if (buildingItemData == null) buildingItemData = new BuildingItemData();
                            // Adds an entry for the piece when none exists, so the loop below
                            // always finds a match.
                            if (!buildingItemData.itemDataList.Any(d => d.itemId == item.GetItemData().itemId))
                                buildingItemData.itemDataList.Add(new ItemData() { itemId = item.GetItemData().itemId });

                            if (buildingItemData != null)
                            {
                                //Loop through all data and match the itemid
                                foreach (var _itemData in buildingItemData.itemDataList)
                                {
                                    if (_itemData.itemId == item.GetItemData().itemId)
                                    {
                                        Debug.Log($"ID matched {_itemData.itemId }");

                                        _itemData.isLocked = false;

                                        item.SetLock(false);
                                        // ReduceRemainingItems lowers the display's count, and
                                        // totalPurchased copies that count back. So the file
                                        // stores the remaining amount after this purchase.
                                        item.remainingShopItems.ReduceRemainingItems();
                                        _itemData.totalPurchased = item.remainingShopItems.GetRemainingItems();
                                        Debug.Log($"Remaining amount is {_itemData.totalPurchased}");

                                        break;
                                    }
                                }

                                // Saves the whole list, including the entry just changed.
                                GameData.SaveData(Accessories.buildingDataFileName, buildingItemData);
                            }
                        });

                        //Add no btn clicked function
                        confirmUI.noBtn.onClick.RemoveAllListeners();
                        // No closes the popup without charging or unlocking anything.
                        confirmUI.noBtn.onClick.AddListener(() => confirmUI.Undo());
                    }
                    
                    
                });
            }
        }

        /// <summary>
        /// Steps forward and wraps around: with 4 sets, index 3 goes to 0. It then rebuilds the
        /// entries with the rightward animation.
        /// </summary>
        public void OnPressButton_Right()
        {
            int length = ShopController.Instance.GetShopItemsAll().Length;

            if (currentShopItemIndex == length - 1)
            {
                currentShopItemIndex = 0;
            }
            else
            {
                currentShopItemIndex+=1;
            }

            SpawnShopItems(currentShopItemIndex);
        }

        /// <summary>
        /// Steps back and wraps around: with 4 sets, index 0 goes to 3. It then rebuilds the
        /// entries with the leftward animation.
        /// </summary>
        public void OnPressButton_Left()
        {
            int length = ShopController.Instance.GetShopItemsAll().Length;

            if (currentShopItemIndex == 0)
            {
                currentShopItemIndex = length - 1;
            }
            else
            {
                currentShopItemIndex -= 1;
            }

            SpawnShopItems(currentShopItemIndex, false);
        }

        /// <summary>
        /// Refreshes coinText from Accessories and returns the number parsed back from that text.
        /// </summary>
        public int GetTotalCoins()
        {
            coinText.text = Accessories.GetTotalCoins().ToString();
            return int.Parse(coinText.text);
        }

        /// <summary>
        /// coinsToAdd is a signed change: coin purchases pass a positive amount and item purchases
        /// pass the negative price. The label shows the new total that Accessories returns.
        /// </summary>
        public void SetTotalCoins(int coinsToAdd)
        {
            int totalCoins = Accessories.SetTotalCoins(coinsToAdd);
            Debug.Log($"Set coins method is called, {totalCoins}");
            coinText.text = totalCoins.ToString();
        }

      
        public void ShowPurchaseScreen(int coinsPurchased)
        {
            // The coins are added first, so the label is current when the purchase popup opens.
            SetTotalCoins(coinsPurchased);
            purchaseScreen.Execute();

            purchaseScreenText.text = $"You purchased {coinsPurchased}";
        }


        [ContextMenu("Set Test Coins")]
        private void SetTestCoins()
        {
            SetTotalCoins(testCoinsToAdd);
        }
        public int testCoinsToAdd = 20;

        [ContextMenu("Assign IDs")]
        void Assign()
        {
            List<ItemData> itemDatas = new List<ItemData>();

            foreach (ShopItem item in _shopItems)
            {
                foreach (BuildingItem _item in item.GetBuildingItemsAll())
                {
                    (string id, bool hasDuplicates) = Accessories.GetRandomID();
                    _item.SetItemId(id.ToString());

                    itemDatas.Add(new ItemData() { isLocked = true, itemId = id.ToString(), totalPurchased = _item.GetTotalUsableAmount() });
                }
            }

            GameData.SaveData(Accessories.playerDataFileName, new BuildingItemData() { itemDataList = itemDatas });
        }
    }
    [System.Serializable]
    public class TempData
    {
        public int id = 1;
        public string name = "Sample Player";
    }
}
