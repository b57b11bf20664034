/*
 * Holds the view and data of one shop entry. SetSprite loads its sprite, price and ItemData and
 * hands the purchased count to the remaining-items display. SetLock shows or hides the lock image
 * and writes the same flag into the held ItemData.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Learning {
    public class ShopItemUI : MonoBehaviour
    {
        [SerializeField] Sprite _itemSprite;
        [SerializeField] ItemData _itemData;
        [SerializeField] int _price = 5;
        public Button btn;
        public Image lockImage;
        public Image mainItemImage;
        public RemainingShopItems remainingShopItems;

        #region Getters and Setters
        public ItemData GetItemData()
        {
            return _itemData;
        }

        public Sprite GetSprite()
        {
            return _itemSprite;
        }

        public int GetPrice() { return _price; }

        public void SetLock(bool isLocked)
        {
            lockImage.gameObject.SetActive(isLocked);
            // This writes through to the ItemData object given to SetSprite, so the controller's
            // later GetItemData().isLocked checks see the change.
            _itemData.isLocked = isLocked;
        }
        #endregion

        public void SetSprite(Sprite sprite, int price, ItemData itemData)
        {
            _itemSprite = sprite;
            _price = price;
            _itemData = itemData;

            remainingShopItems.SetRemainingItems(itemData.totalPurchased);

            mainItemImage.sprite = sprite;
        }

        void Start()
        {
        }
    }
}
