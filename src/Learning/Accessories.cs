/*
 * Static helpers shared by the map, shop and mini-game code. They hold the JSON file names that
 * GameData resolves, a coin total kept in PlayerPrefs under the key "coins", and a lock check over
 * a shop item's building items. They also split camel case for display and create fresh building
 * item ids. GetTotalCoins and SetTotalCoins share that key, so SetTotalCoins always adds to
 * whatever is stored. GetRandomID reads the whole building data file, appends one locked entry and
 * writes the whole file back.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Learning
{
    public static class Accessories
    {
        /// <summary>
        /// Bare file names only; GameData joins each one onto Application.persistentDataPath.
        /// </summary>
        public static readonly string buildingDataFileName = "BuildingData.json";
        public static readonly string playerDataFileName = "PlayerData.json";
        public static readonly string droppedCitiesFileName = "DroppedCitiesData.json";
        public static readonly string buildingElementFileName = "BuildingElementData.json";

        /// <summary>
        /// Being static, its value lasts across scene loads for as long as the process runs.
        /// </summary>
        public static bool isGoingToShopDirectly = false;

        /// <summary>
        /// When the key is missing this returns 0 rather than reading it.
        /// </summary>
        public static int GetTotalCoins()
        {
            if (PlayerPrefs.HasKey("coins"))
            {
                Debug.Log($"Existing coin text, {PlayerPrefs.GetInt("coins")}");
                return PlayerPrefs.GetInt("coins");
            }
            else
            {
                // PlayerPrefs.GetInt returns its default of 0 for an absent key, so this log
                // always shows 0.
                Debug.Log($"Existing coin text, nothing exist {PlayerPrefs.GetInt("coins")}");
                return 0;
            }
        }
        /// <summary>
        /// Adds to the stored total rather than replacing it, and a negative argument spends coins
        /// with no floor at zero. For example, 12 stored plus -5 saves and returns 7. Save flushes
        /// to disk at once.
        /// </summary>
        public static int SetTotalCoins(int coinsToAdd)
        {
            int totalCoins = GetTotalCoins();
                totalCoins += coinsToAdd;
                PlayerPrefs.SetInt("coins", totalCoins);
                PlayerPrefs.Save();
            return totalCoins;
        }

        /// <summary>
        /// Returns false as soon as any of the shop item's building items has a matching entry
        /// marked locked. Items with no entry in the file count as unlocked, and a shop item with
        /// no building items gives true.
        /// </summary>
        public static bool AreAllItemsUnlockedForThisShopItem(ShopItem shopItem)
        {
            // Load the existing data
            GameData.TryLoadData<BuildingItemData>(buildingDataFileName , out BuildingItemData loadedData);

            // Store in a variable the data and check for criterias
            Debug.Log($"Data length is {loadedData.itemDataList.Count}");
            // Every building item is compared against every saved entry, so the cost grows with
            // both list lengths.
            foreach (var buildingItem in shopItem.GetBuildingItemsAll())
            {
                foreach (var itemData in loadedData.itemDataList)
                {
                    if (itemData.itemId == buildingItem.GetItemId())
                    {
                        Debug.Log($"Item ID matched");
                        if (itemData.isLocked == true)
                        {
                            Debug.Log("Item ID is locked");
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Inserts a space before every capital except one at the very start: "BigCityHall" becomes
        /// "Big City Hall". A run of capitals splits letter by letter, so "ABTest" becomes "A B
        /// Test".
        /// </summary>
        public static string SeparateCamelCase(string input)
        {
            return Regex.Replace(input, "(?<!^)([A-Z])", " $1");
        }

        public static (string, bool) GetRandomID()
        {
            // Generate a randonm id name
            int rangeMin = 100;
            // The integer form of Random.Range excludes its upper bound, so ids run from 0 to
            // 99999. A draw of 4217 gives "buildingItem_4217".
            var randomId = Random.Range(0, 100000);
            var randomIdName = $"buildingItem_{randomId}";

            // Load the data
            var updatedData = new BuildingItemData();
            BuildingItemData existingBuildingItemData;
            // If the file is missing or unreadable, the existing data comes back null and the else
            // branch saves a file holding only the new entry.
            GameData.TryLoadData<BuildingItemData>(buildingDataFileName ?? "", out existingBuildingItemData);
            List<ItemData> itemDataList = new List<ItemData>();
            ItemData newItemData = new ItemData
            {
                itemId = randomIdName,
                isLocked = true
            };

            if(existingBuildingItemData != null)
            {
                bool containsRandomId = false;
                foreach (var existingData in existingBuildingItemData.itemDataList)
                {
                    if (existingData.itemId == randomIdName)
                    {
                        containsRandomId = true;
                        break;
                    }
                }
                
                // An id that is already taken is drawn again, so every entry is kept.
                if(!containsRandomId)
                {
                    foreach (var existingData in existingBuildingItemData.itemDataList)
                    {
                        itemDataList.Add(existingData);
                    }
                    itemDataList.Add(newItemData);
                }
                else
                {
                    // Each redraw reloads the file, and recursion deepens only when a drawn id
                    // collides with a saved one.
                    return GetRandomID();
                }
            }
            else
            {
                itemDataList.Add(newItemData);
            }            

            // The saved list is the previous entries in their old order followed by the new locked
            // entry.
            updatedData = new BuildingItemData
            {
                itemDataList = itemDataList
            };

            GameData.SaveData(buildingDataFileName, updatedData);
            // Every path that reaches a return yields true, including the result passed back up
            // from a redraw.
            return (randomIdName,true); // means new id generated
        }
    }
}
