// The learning game's assets: made once a run and shared by every scene that uses them (scripts
// change them at run time, as SplashController gives the building items their ids).
using Learning;
using UnityEngine;

namespace Host
{
    public static partial class Scenes
    {
        private static ShopItem[] shopItems;

        /// <summary>SolomonTemple first (Pillar, Gate, Altar, "Outer Wall (1)"), then BuildingA, B and C with two pieces each.</summary>
        public static ShopItem[] ShopItems => shopItems ?? (shopItems = new[]
        {
            ShopItem(BuildingType.SolomonTemple, "Pillar", "Gate", "Altar", "Outer Wall (1)"),
            ShopItem(BuildingType.BuildingA, "A Roof", "A Wall"),
            ShopItem(BuildingType.BuildingB, "B Roof", "B Wall"),
            ShopItem(BuildingType.BuildingC, "C Roof", "C Wall"),
        });

        private static ShopItem ShopItem(BuildingType type, params string[] pieces)
        {
            var item = Named(type.ToString(), Build.Asset<ShopItem>(type.ToString()));
            Build.Set(item, "_itemPrice", 5);
            Build.Set(item, "_buildingType", type);
            var building = Build.Prefab(type + " Building").AddComponent<ShopBuilding>();
            Build.Set(building, "_buildingSprite", Build.Art(type + " Building"));
            Build.Set(item, "_shopBuilding", building);
            var items = new BuildingItem[pieces.Length];
            for (int i = 0; i < pieces.Length; i++)
            {
                items[i] = Build.Prefab(pieces[i] + " Item").AddComponent<BuildingItem>();
                Build.Set(items[i], "_itemSprite", Build.Art(pieces[i]));
                Build.Set(items[i], "_itemPrefab", Build.Prefab(pieces[i]));
                // The shop sells each piece once; the temple has one slot for each.
                if (type == BuildingType.SolomonTemple) Build.Set(Build.Set(items[i], "_exactTotalItems", 1), "_totalUsableAmount", 1);
            }
            Build.Set(item, "_buildingItems", items);
            return item;
        }
    }
}
