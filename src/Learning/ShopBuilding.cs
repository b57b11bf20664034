/*
 * Holds a building's sprite and prefab, but only the sprite has a getter.
 */
using UnityEngine;

namespace Learning
{
    public class ShopBuilding : MonoBehaviour
    {
        [SerializeField] private Sprite _buildingSprite;
        [SerializeField] private GameObject _buildingPrefab;
        public Sprite GetBuildingSprite()
        {
            return _buildingSprite;
        }
    }
}
