/*
 * A ScriptableObject asset describing one shop entry: its price, its type, the building it belongs
 * to and the building items needed to create that building. Sprite lookups and an inspector
 * command that assigns ids and lock states to those items work from this data.
 */
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using static Learning.Accessories;

namespace Learning
{
    [CreateAssetMenu(fileName = "ShopItem", menuName = "Scriptables/New Shop Item")]
    public class ShopItem : ScriptableObject
    {
        [SerializeField] private int _itemPrice = 5;
        [Tooltip("All the materials/items of the building that we need, to create that building")]
        [SerializeField] private BuildingItem[] _buildingItems;

        [Tooltip("That specific building so we can organize building items based on their relative buildings")]
        [SerializeField] private ShopBuilding _shopBuilding;

        [SerializeField] private BuildingType _buildingType;
        public int GetItemPrice() => _itemPrice;

        public BuildingItem[] GetBuildingItemsAll() { return _buildingItems; }

        public ShopBuilding GetShopBuilding()
        {
            return _shopBuilding;
        }

        public BuildingItem GetBuildingItemBySprite(Sprite sprite)
        {
            // Uses Sprite reference equality; the first matching item wins, and FirstOrDefault
            // gives null when nothing matches.
            var item = _buildingItems.Where(item => item.GetItemSprite() == sprite);
            if (item == null)
            {
                return null;
            }
            else
            {
                return item.FirstOrDefault();
            }
        }

        public BuildingType GetBuildingType()
        {
            return _buildingType;
        }

        /// <summary>
        /// Marked async void, so the inspector command returns at the first await and the items are
        /// then updated one every 100 ms. Exceptions are not returned to the caller.
        /// </summary>
        [ContextMenu("Assign IDs")]
        public async void Assign()
        {
            foreach (BuildingItem item in _buildingItems)
            {
                var (id, isLocked) = GetRandomID();
                item.SetItemId(id);
                item.SetLockState(isLocked);
                item.SetTotalRemainingItems(item.GetTotalUsableAmount());
                await Task.Delay(100);
            }
        }
    }
}
