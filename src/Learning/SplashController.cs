/*
 * Plays a timed splash sequence, then gives every building item in the shop items an id, saves
 * their lock and purchase state, and loads the next scene by build index. Animate is the driver:
 * fade-in, logo animation, fade-out, a fixed pause, then Assign followed by CheckForBuildingData.
 * The order matters because Assign writes ids onto the building items, and CheckForBuildingData
 * reads those ids back from the same items. Each awaited step resumes on Unity's main thread, so
 * the scene calls stay on it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace Learning {
    public class SplashController : MonoBehaviour {
        [SerializeField] ShopItem[] _shopItems = null;
        [Tooltip("using hotween based animations for the splash")]
        [SerializeField] UI_Scale _splashLogo = null;
        [SerializeField] GameObject _fadeIn;
        [SerializeField] GameObject _fadeOut;
        public float FadeInWait = 0.5f;
        public float FadeOutWait = 0.5f;
        public void Start() {
            Animate();
        }
        void CheckForOneTimeRegistryDeletion() {
            var deletionCode = "oneTimeRegistryDeletion6";
            if (PlayerPrefs.HasKey(deletionCode)) {
                return;
            }
            PlayerPrefs.SetInt(deletionCode, 1);
            PlayerPrefs.DeleteAll();
            PlayerPrefs.Save();
        }
        /// <summary>
        /// Builds one locked ItemData per building item, across all shop items in order, and saves
        /// the list.
        /// </summary>
        void Assign() {
            var itemData = new List<ItemData>();
            GameData.TryLoadData<BuildingItemData>(Accessories.buildingDataFileName, out BuildingItemData savedData);
            foreach (var item in _shopItems) {
                foreach (var buildingItem in item.GetBuildingItemsAll()) {
                    // A later run gives each building item back the id saved for it, in the same
                    // order, so its saved state stays its own; only the first run draws new ids.
                    var (id, success) = savedData != null && itemData.Count < savedData.itemDataList.Count
                        ? (savedData.itemDataList[itemData.Count].itemId, false) : Accessories.GetRandomID();
                    buildingItem.SetItemId($"{id}");
                    itemData.Add(new ItemData() {
                        isLocked = true,
                        itemId = $"{id}",
                        totalPurchased = buildingItem.GetTotalUsableAmount()
                    });
                }
                // Runs once per shop item and picks from the whole list built so far, so earlier
                // items can be picked again; if the list is still empty, Random.Range(0, 0)
                // returns 0 and the index throws.
                var luckyItemData = itemData[Random.Range(0, itemData.Count)];
                luckyItemData.isLocked = false;
                luckyItemData.totalPurchased = 1;
            }
            // Written under Accessories.playerDataFileName, while the load at the top of this
            // method reads Accessories.buildingDataFileName.
            GameData.SaveData<BuildingItemData>(Accessories.playerDataFileName, new BuildingItemData() {
                itemDataList = itemData
            });
        }
        /// <summary>
        /// Captures each building item's current id, lock flag and usable amount, so the ids are
        /// those Assign set just before.
        /// </summary>
        async void CheckForBuildingData() {
            bool success = GameData.TryLoadData<BuildingItemData>(Accessories.buildingDataFileName, out BuildingItemData buildingItemData);
            var itemData = new List<ItemData>();
            // The building data file is written only when loading it fails; an existing file
            // keeps the ids that Assign gave back to the items.
            if (!success) {
                foreach (var item in _shopItems) {
                    foreach (var buildingItem in item.GetBuildingItemsAll()) {
                        var id = buildingItem.GetItemId();
                        var isLocked = buildingItem._isLocked;
                        var totalPurchased = buildingItem.GetTotalUsableAmount();
                        itemData.Add(new ItemData() {
                            itemId = id,
                            isLocked = isLocked,
                            totalPurchased = totalPurchased,
                        });
                    }
                }
                GameData.SaveData<BuildingItemData>(Accessories.buildingDataFileName, new BuildingItemData() {
                    itemDataList = itemData                    
                });
            }
            // Needs a scene after this one in the build settings; the next index is loaded whether
            // or not data was written.
            SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1);
        }
        /// <summary>
        /// The context menu lets the sequence be replayed from the inspector.
        /// </summary>
        [ContextMenu("Animate splash logo")]
        async void Animate() {
            _fadeIn.gameObject.SetActive(true);
            // Seconds become whole milliseconds by truncation; with both defaults the logo starts
            // at 0.5 s, the fade-out at 1 s and the data work at 2 s.
            await Task.Delay((int)(FadeInWait * 1000f));
            _splashLogo.Execute();
            await Task.Delay((int)(FadeOutWait * 1000f));
            _fadeOut.gameObject.SetActive(true);

            await Task.Delay(1000);
            Assign();
            CheckForBuildingData();
        }
    }
}
