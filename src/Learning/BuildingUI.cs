/*
 * A list entry for a building. SetBuilding fills its label, image and type, and pressing on it
 * starts a drag by copying the label and sprite into MapUIController's shared drag image and text
 * and raising isDraggingImg.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

namespace Learning
{
    public class BuildingUI : MonoBehaviour, IPointerDownHandler
    {
        public TMP_Text buildingNameText;
        public Image buildingImg;
        public BuildingType buildingType;
        public void SetBuilding(string buildingName, Sprite buildingSprite, BuildingType buildingType)
        {
            buildingNameText.text = buildingName;
            buildingImg.sprite = buildingSprite;
            this.buildingType = buildingType;
        }

        /// <summary>
        /// Only the label text and sprite travel with the drag; buildingType is not passed to
        /// MapUIController.
        /// </summary>
        public void OnPointerDown(PointerEventData eventData)
        {
            Debug.Log($"PointerDown");
            MapUIController.Instance.dragImg.sprite = buildingImg.sprite;
            MapUIController.Instance.dragCityName = buildingNameText.text;
            MapUIController.Instance.dragImg.enabled = true;
            MapUIController.Instance.isDraggingImg = true;
            MapUIController.Instance.dragText.enabled = true;
            MapUIController.Instance.dragText.text = buildingNameText.text;
        }
    }
}
