/*
 * Singleton holding the shop's ShopItem assets, set in Awake, with a lookup from a building-item
 * sprite to the shop item that contains it.
 */
using System.Linq;
using UnityEngine;

namespace Learning
{
    public class ShopController : MonoBehaviour
    {
        public static ShopController Instance;
        [SerializeField] private ShopItem[] _shopItems;

        public ShopItem[] GetShopItemsAll()
        {
            return _shopItems;
        }

        public ShopItem GetShopItemBySprite(Sprite sprite)
        {
            // The result is the first shop item in array order with a building item using this
            // sprite, or null when none has one.
            var item = _shopItems.Where(item => item.GetBuildingItemBySprite(sprite) != null);
            if (item == null)
            {
                return null;
            }
            else
            {
                return item.FirstOrDefault();
            }
        }

        private void Awake()
        {
            Instance = this;
        }
    }
}
