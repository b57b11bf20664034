/*
 * Handles one slot of the temple that stays hidden until a matching element is placed there. When
 * the controller raises its element-change event, the targeted slot shows the mismatch colour and
 * then, if its name equals the prefab name of the shop item behind the dragged sprite, turns
 * green. It then waits for the left click to be released and checks saved purchase and use counts
 * before it becomes a placed element and saves itself. Slots that are not targeted drop their
 * highlight. On start, slots already placed are restored from saved data by name and partIndex.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;

namespace Learning
{
    public class BuildingElement : MonoBehaviour
    {
        /// <summary>
        /// Overwritten in Awake with the GameObject name. It is compared with prefab names and used
        /// as the key of saved entries.
        /// </summary>
        public string ElementName = string.Empty;
        public bool IsVisible;
        /// <summary>
        /// True once the slot is placed. Such slots stay rendered, and DisableParts only resets
        /// their colour.
        /// </summary>
        public bool IsHelperElement;
        /// <summary>
        /// Tells apart slots that share a name; it is stored in the saved listOfPartIndices.
        /// </summary>
        public int partIndex;
        private MeshRenderer _meshRenderer;
        private Color _defaultMaterialColor = Color.white;

        /// <summary>
        /// Lets only one handler run per element at a time. Because the handler awaits, events that
        /// arrive while it waits are ignored until it finishes.
        /// </summary>
        private bool CAN_CHECK_AUTHENTICATION = true;

        public Material[] GetAllMaterials()
        {
            return _meshRenderer.materials;
        }

        private void Awake()
        {
            ElementName = gameObject.name;
            _meshRenderer = GetComponent<MeshRenderer>();
            // The colour is captured before any highlighting so DisableParts can restore it.
            _defaultMaterialColor = _meshRenderer.material.color;
        }

        private void Start()
        {
            // The slot is hidden first; LoadElement then shows it again if saved data marks it as
            // placed.
            SetMaterialsToTransparent();
            LoadElement();
            BuildingTempleController.Instance.buildingElementChangeEvent += OnChangeBuildingElement;
        }

        private void SetMaterialsToTransparent()
        {
            if (IsHelperElement) return;
            _meshRenderer.enabled = false;
        }


        /// <summary>
        /// Every element gets this event; only the one passed in reacts, and the others call
        /// DisableParts.
        /// </summary>
        private async void OnChangeBuildingElement(BuildingElement buildingElement, TempleElementUI templeElementUI)
        {
            if (!CAN_CHECK_AUTHENTICATION) return;

            CAN_CHECK_AUTHENTICATION = false;
            Debug.Log("AUTHENTICATION 2 CHECK IS RUNNING");

            if (buildingElement == this)
            {
                EnableParts(BuildingTempleController.Instance.mismatchColor); //Prefab Building Part Sprite Colorize
                // Finds the shop item in the first shop list by the dragged UI sprite, so a match
                // depends on that sprite and the prefab name.
                BuildingItem buildingItem = BuildingTempleController.Instance.GetShopItems()[0]
                    .GetBuildingItemBySprite(templeElementUI.elementImg.sprite);

                if (ElementName == buildingItem.GetItemPrefab().name) //Check if draging item, matches the Prefab replaced one
                {
                    EnableParts(Color.green);
                    BuildingTempleController.Instance.GreenBuildingElementIsSelected(this);

                    // Polls every 100 ms until the controller reports that the left click was
                    // released.
                    while (BuildingTempleController.Instance.isHoldingLeftClick)
                    {
                        await Task.Delay(100);
                    }

                    // A slot left for another one before the release is not placed.
                    if (BuildingTempleController.Instance.CurrentBuildingElement != this) DisableParts();
                    else if (!CheckIfWeCanDropThisBuilding(templeElementUI))
                    {
                        // Yellow marks a refused drop; the renderer stays on and the selection
                        // flags are cleared.
                        _meshRenderer.material.color = Color.yellow;
                        BuildingTempleUIController.Instance.SetNotEnoughUI(
                            "You need to purchase more elements in order to place them here....");
                        BuildingTempleController.Instance.isBuildingElementSelected = false;
                        BuildingTempleController.Instance.isHoldingLeftClick = false;
                    }
                    else
                    {
                        Debug.Log("Building item matched");
                        IsHelperElement = true;
                        EnableParts(Color.white);
                        // The slot is marked as placed before saving, so later DisableParts calls
                        // keep it visible.
                        SaveElement(this);
                        BuildingTempleController.Instance.isBuildingElementSelected = false;

                        BuildingTempleUIController.Instance.GetBuildingInfoMsg().ShowMsg("Matched", buildingElement.transform);
                    }
                }
            }
            else
            {
                DisableParts();
            }

            CAN_CHECK_AUTHENTICATION = true;
        }

        /// <summary>
        /// Allows a drop when stored uses are fewer than purchases, for example 2 used of 3 bought
        /// gives true and 3 of 3 gives false. With no purchase data, or no purchase entry for the
        /// item id, it returns true. With no element data, or no element entry for the item, it is
        /// true only when totalPurchased is above 0. A use count that is not a number makes
        /// Int32.Parse throw.
        /// </summary>
        private bool CheckIfWeCanDropThisBuilding(TempleElementUI templeElementUI)
        {
            Debug.Log("AUTHENTICATION CHECK IS RUNNING");
            BuildingItemData savedData;
            GameData.TryLoadData(Accessories.buildingDataFileName, out savedData);
            if (savedData != null)
            {
                ItemData foundItem = savedData.itemDataList.Where((item) => item.itemId == templeElementUI.itemId)
                    .FirstOrDefault();
                if (foundItem != null)
                {
                    Debug.Log($"MajorTest, {foundItem.totalPurchased}");
                    BuildingElementData buildingElementData;
                    GameData.TryLoadData(Accessories.buildingElementFileName, out buildingElementData);

                    if (buildingElementData != null)
                    {
                        Debug.Log($"MajorTest, {foundItem.totalPurchased}");
                        var foundElementData =
                            buildingElementData.elementDataList
                                .Where((building) => building.itemId == templeElementUI.itemId)
                                .FirstOrDefault();
                        Debug.Log($"ElementData is null {foundElementData == null}");
                        if (foundElementData != null)
                        {
                            Debug.Log(
                                $"MajorTest, {foundElementData.usedForHowManyTimes}, totalPurchases {foundItem.totalPurchased}");
                            if (Int32.Parse(foundElementData.usedForHowManyTimes) < foundItem.totalPurchased)
                            {
                                Debug.Log("Part 1 ran");
                                return true;
                            }
                            
                            if (Int32.Parse(foundElementData.usedForHowManyTimes) >= foundItem.totalPurchased || foundItem.totalPurchased == 0)
                            {
                                Debug.Log("Part 2 ran");
                                return false;
                            }

                            return true;
                        }
                        else
                        {
                            if (foundItem.totalPurchased > 0) return true;
                            return false;
                        }
                    }
                    else
                    {
                        if (foundItem.totalPurchased > 0) return true;
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Shows the slot and colours its main material and every entry of materials; the collider
        /// is switched off while the slot is shown.
        /// </summary>
        private void EnableParts(Color defaultHighlightColor)
        {
            _meshRenderer.enabled = true;
            _meshRenderer.material.color = defaultHighlightColor;
            Material[] materials = _meshRenderer.materials;
            foreach (var material in materials)
            {
                material.color = defaultHighlightColor;
            }

            GetComponent<Collider>().enabled = false;
        }

        /// <summary>
        /// A placed slot only gets its default colour back; any other slot is hidden and its
        /// collider is switched on again.
        /// </summary>
        private void DisableParts()
        {
            if (IsHelperElement)
            {
                _meshRenderer.material.color = _defaultMaterialColor;
                return;
            }

            _meshRenderer.enabled = false;
            _meshRenderer.material.color = _defaultMaterialColor;
            GetComponent<Collider>().enabled = true;
        }

        /// <summary>
        /// Loads the saved element data, replaces the entry with this name by one whose count is
        /// one higher, and appends partIndex. For example, "Pillar" with count "2" and indices
        /// [0,1], placed at index 3, becomes "3" with [0,1,3]. The item id is taken from the
        /// controller's current UI entry.
        /// </summary>
        void SaveElement(BuildingElement buildingElement)
        {
            BuildingElementData savedData;
            GameData.TryLoadData(Accessories.buildingElementFileName, out savedData);

            BuildingElementData buildingElementData = new BuildingElementData();
            var partIndices = new System.Collections.Generic.List<int>();
            if (savedData == null)
            {
                buildingElementData.elementDataList.Add(new ElementData
                {
                    elementName = buildingElement.ElementName, usedForHowManyTimes = "1",
                    itemId = BuildingTempleController.Instance.currentTempleElementUI.itemId.ToString(),
                    listOfPartIndices = new[] { partIndex }.ToList(),
                });
            }
            else
            {
                // Reuses the loaded list, so the removal and addition below work on the loaded
                // data.
                buildingElementData.elementDataList = savedData.elementDataList;
                var found = buildingElementData.elementDataList
                    .Where((item) => item.elementName == buildingElement.ElementName)
                    .FirstOrDefault();
                int previous = 0;
                if (found != null)
                {
                    previous += int.Parse(found.usedForHowManyTimes);
                    buildingElementData.elementDataList.Remove(found);
                    partIndices = found.listOfPartIndices;
                    partIndices.Add(partIndex);
                }
                else
                {
                    partIndices.Add(partIndex);
                }

                buildingElementData.elementDataList.Add(new ElementData
                {
                    elementName = buildingElement.ElementName, usedForHowManyTimes = (1 + previous).ToString(),
                    itemId = BuildingTempleController.Instance.currentTempleElementUI.itemId.ToString(),
                    listOfPartIndices = partIndices
                });
            }

            // The file is deleted and then written again with the rebuilt data.
            GameData.DeleteData(Accessories.buildingElementFileName);
            GameData.SaveData(Accessories.buildingElementFileName, buildingElementData);
            // Rebuilds the shop UI so the entries read the new use counts.
            BuildingTempleUIController.Instance.SpawnBuildingItemsUI();
            
        }

        /// <summary>
        /// ContextMenu also lets this run from the Inspector.
        /// </summary>
        [ContextMenu("Load Data")]
        void LoadElement()
        {
            BuildingElementData savedData;
            GameData.TryLoadData(Accessories.buildingElementFileName, out savedData);
            if (savedData != null)
            {
                var element = savedData.elementDataList.Where((element) => element.elementName == ElementName)
                    .FirstOrDefault();
                if (element == null) return;
                // Only slots whose partIndex was saved are restored; other slots with the same
                // name stay hidden.
                if (!element.listOfPartIndices.Contains(partIndex)) return;
                IsHelperElement = true;
                EnableParts(Color.white);
            }
        }
    }
}
