/*
 * Holds one building material's data on a component: its sprite and prefab, an id and lock flag,
 * and two counts that both start at 3. ShopItem.Assign fills in the id and lock flag, and callers
 * match items by their sprite.
 */
using UnityEngine;

namespace Learning
{
    public class BuildingItem : MonoBehaviour
    {
        [SerializeField] private Sprite _itemSprite;
        [SerializeField] private GameObject _itemPrefab;

        /// <summary>
        /// Also serves as the remaining count, because SetTotalRemainingItems overwrites this same
        /// field and GetTotalUsableAmount then returns the value last set.
        /// </summary>
        [SerializeField] private int _totalUsableAmount = 3;
        [SerializeField] private int _exactTotalItems = 3;
        public string _itemId = string.Empty;
        public bool _isLocked = true;
        public Sprite GetItemSprite()
        {
            return _itemSprite;
        }

        public int GetTotalUsableAmount()
        {
            return _totalUsableAmount;
        }

        public int GetExactTotalItems()
        {
            return _exactTotalItems;
        }

        public string GetItemId()
        {
            return _itemId;
        }

        public void SetItemId(string id)
        {
            _itemId = id;
        }

        public void SetLockState(bool isLocked)
        {
            _isLocked = isLocked;
        }

        public void SetTotalRemainingItems(int remainingItems)
        {
            _totalUsableAmount = remainingItems;
        }

        public GameObject GetItemPrefab()
        {
            return _itemPrefab;
        }
    }
}
