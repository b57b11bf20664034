/*
 * Drives one building element button in the temple UI. It shows an available count (purchased
 * minus used) and a total count (all items minus used), both rebuilt from saved data. On pointer
 * down it refuses when nothing is available; otherwise it marks the controller as selecting and
 * invokes onClickAction. Once both counts reach zero, it shows "Completed", dims itself and
 * ignores all input.
 */
using System;
using System.Linq;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Learning
{
    public class TempleElementUI : MonoBehaviour
    {
        public TMP_Text availableText;
        public TMP_Text totalText;
        public GameObject textContainer;
        public Image elementImg;
        public string itemId;
        public Button btn;
        /// <summary>
        /// Set only by DisableUI. Every entry point returns early once it is set, so a completed
        /// entry is never filled again.
        /// </summary>
        public bool isDisabled;
        public CanvasGroup canvasGroup;
        public Action<TempleElementUI> onClickAction;
        public TMP_Text finalText;
        public string _buildingName;
        private void Start()
        {
            btn.onClick.AddListener(() =>
            {
                if (isDisabled) return;
                onClickAction?.Invoke(this);
            });
        }

        /// <summary>
        /// The passed counts are written first, then LoadUIData replaces them with counts taken
        /// from saved data.
        /// </summary>
        public void SetTempleElementUI(Sprite elementSprite, int available, int total,string itemId,string buildingName)
        {
            if (isDisabled) return;
            _buildingName = buildingName;
            elementImg.sprite = elementSprite;
            availableText.text = $"{available}";
            totalText.text = $"{total}";
            this.itemId = itemId;
            finalText.enabled = false;
            textContainer.SetActive(true);
            LoadUIData();
        }

        public void OnPointerDown()
        {
            if (isDisabled) return;
            // Reads the displayed texts back as numbers. For example, available "0" and total "2"
            // bring up the not-enough message and clear both controller flags.
            if (Int32.Parse(totalText.text) > Int32.Parse(availableText.text) && Int32.Parse(availableText.text) == 0)
            {
                BuildingTempleController.Instance.isBuildingElementSelected = false;
                BuildingTempleController.Instance.isHoldingLeftClick = false;
                BuildingTempleUIController.Instance.SetNotEnoughUI(
                    "You need to purchase more elements in order to place them here....");
                return;
            }
            // The flag is set before the callback runs, so the handler already sees a selection in
            // progress.
            BuildingTempleController.Instance.isBuildingElementSelected = true;
            onClickAction?.Invoke(this);
        }

        public void OnPointerUp()
        {
            if (isDisabled) return;
            BuildingTempleController.Instance.isBuildingElementSelected = false;
        }

        private void LoadUIData()
        {
            BuildingElementData savedData;
            GameData.TryLoadData(Accessories.buildingElementFileName, out savedData);

            BuildingItemData buildingData;
            GameData.TryLoadData(Accessories.buildingDataFileName, out buildingData);

            // Looks up the item by id in the first shop list to get its exact total.
            var foundItem = BuildingTempleController.Instance
                .GetShopItems()[0]
                .GetBuildingItemsAll()
                .Where((item) => item.GetItemId() == itemId)
                .FirstOrDefault();

            // Needs saved purchase data with an entry for itemId, because the chain uses its
            // totalPurchased directly.
            var itemDataList = buildingData.itemDataList
                .Where((item) => item.itemId == itemId)
                .FirstOrDefault()
                .totalPurchased;

            // Takes the use count from the first saved element entry with this item id; the count
            // stays 0 when there is none.
            int usedElementForHowManyTimes = 0;
            if (savedData != null)
            {
                var foundElementData =
                    savedData.elementDataList.FirstOrDefault((item) => item.itemId == itemId);
                if (foundElementData != null && !String.IsNullOrEmpty(foundElementData.usedForHowManyTimes))
                {
                    usedElementForHowManyTimes = int.Parse(foundElementData.usedForHowManyTimes);
                }
                else
                {
                    usedElementForHowManyTimes = 0;
                }
            }

            int exactTotalItems = foundItem.GetExactTotalItems();
            // With 3 purchased, 1 used and an exact total of 5, this shows 2 available and 4
            // total.
            availableText.text = $"{(itemDataList - usedElementForHowManyTimes)}";
            totalText.text = $"{(exactTotalItems - usedElementForHowManyTimes)}";
            // Both counts at zero mean every copy is placed, so the entry turns into a disabled
            // "Completed" label.
            if (availableText.text == "0" && totalText.text == "0")
            {
                DisableUI("Completed");
            }

            // The entry for the building named "Outer Wall (1)" is hidden after its counts are
            // set.
            if (_buildingName == "Outer Wall (1)")
            {
                gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Swaps the counts for a label, sets the alpha to half and blocks further input through
        /// isDisabled.
        /// </summary>
        private void DisableUI(string disableText)
        {
            finalText.enabled = true;
            finalText.text = disableText;
            textContainer.SetActive(false);
            canvasGroup.alpha = 0.5f;
            isDisabled = true;
        }
    }
}
