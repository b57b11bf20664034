/*
 * A list entry for a city. SetCity fills its label and image, and pressing on it starts a drag by
 * copying the name and sprite into MapUIController's shared drag image and text and raising
 * isDraggingImg.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


namespace Learning
{
    public class CityUI : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public TMP_Text cityNameText;
        public Image cityImg;
        public void SetCity(string cityName, Sprite citySprite)
        {
            cityNameText.text = cityName;
            cityImg.sprite = citySprite;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            Debug.Log($"PointerDown");
            MapUIController.Instance.dragImg.sprite = cityImg.sprite;
            MapUIController.Instance.dragCityName = cityNameText.text;
            MapUIController.Instance.dragImg.enabled = true;
            MapUIController.Instance.isDraggingImg = true;
            MapUIController.Instance.dragText.enabled = true;
            MapUIController.Instance.dragText.text = cityNameText.text;
        }

        /// <summary>
        /// Empty, so nothing set on pointer down is cleared here.
        /// </summary>
        public void OnPointerUp(PointerEventData eventData)
        {
        }
    }
}
