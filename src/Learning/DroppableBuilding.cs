/*
 * Asset holding a building's display name, sprite and type. OnValidate overwrites buildingName
 * with the asset's own name on every editor change, so renaming the asset renames the building.
 */
using UnityEngine;


namespace Learning
{
    [CreateAssetMenu(fileName = "DroppableBuilding", menuName = "Scriptables/New DroppableBuilding")]
    public class DroppableBuilding : ScriptableObject
    {
        public string buildingName;
        public Sprite buildingSprite;
        public BuildingType buildingType;
        void OnValidate()
        {
            buildingName = name;
        }
    }
}
