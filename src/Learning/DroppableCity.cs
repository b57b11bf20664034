/*
 * Asset for a city: its name, its sprite, its building's sprite and a serialized building name
 * exposed read-only. OnValidate copies the asset name into cityName in the editor, while
 * buildingName is set only by hand.
 */
using UnityEngine;


namespace Learning
{
    [CreateAssetMenu(fileName = "DroppableCity", menuName = "Scriptables/New DroppableCity")]
    public class DroppableCity : ScriptableObject
    {
        public string cityName;
        public Sprite citySprite;
        public Sprite buildingSprite;

        [SerializeField] string buildingName;
        public string BuildingName { get { return buildingName; } }

        void OnValidate()
        {
            cityName = name;
        }
        

        
    }
}
