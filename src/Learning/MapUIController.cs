/*
 * Drives the map canvas. On Start it fills the city and building lists from MapController's
 * droppable assets. While a drag is on, it keeps the drag image and text under the pointer, and on
 * left-button release it ends the drag and judges the drop against the city marker under the
 * pointer. A dropped city must match the marker's name, while a building needs the marker's
 * isCityValid, its building type and every item of the matching shop item unlocked. A success
 * writes the city's record to the dropped-cities save file and updates the marker, and each judged
 * outcome is shown through uI_DragFinal.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace Learning
{
    /// <summary>
    /// The map's canvas: the city and building lists, the dragged image, and what a drop on a city
    /// marker does.
    /// </summary>
    public class MapUIController : MonoBehaviour
    {
        public static MapUIController Instance;

        [SerializeField] private GameObject _mapCanvas;
        [SerializeField] private Transform _cityListParent;
        [SerializeField] private CityUI _cityUIPrefab;
        [SerializeField] private Transform _buildingListParent;
        [SerializeField] private BuildingUI _buildingUIPrefab;

        public Image dragImg;
        public TMP_Text dragText;
        /// <summary>
        /// Holds the dragged item's name for either a city or a building. A drop tells the two
        /// apart by looking the name up among the droppable buildings, so a city sharing a
        /// building's name would be judged as that building.
        /// </summary>
        public string dragCityName;
        /// <summary>
        /// MapController reads this each frame to raise hover events, and Update below uses it to
        /// move the image; it is cleared on release.
        /// </summary>
        public bool isDraggingImg;
        public Animator blackImgAnimator;
        public UI_DragFinal uI_DragFinal;

        private void Awake()
        {
            Instance = this;
        }

        private void OnEnable()
        {
            InputController.screenLeftClickEvent += OnLeftClick;
        }

        private void OnDisable()
        {
            InputController.screenLeftClickEvent -= OnLeftClick;
        }

        /// <summary>
        /// Relies on MapController.Instance, which is set in MapController's Awake; Awake runs
        /// before any Start in the scene.
        /// </summary>
        private void Start()
        {
            dragImg.enabled = false;
            dragText.enabled = false;
            foreach (var city in MapController.Instance.GetDroppableCities())
            {
                Instantiate(_cityUIPrefab, _cityListParent).SetCity(city.cityName, city.citySprite);
            }
            foreach (var building in MapController.Instance.GetDroppableBuildings())
            {
                Instantiate(_buildingUIPrefab, _buildingListParent).SetBuilding(building.buildingName, building.buildingSprite, building.buildingType);
            }
        }

        private void Update()
        {
            if (!isDraggingImg) return;
            // The pointer position comes from MapController, which updates it on every Point
            // event.
            var pointer = MapController.Instance.pointerScreenPosition;
            dragImg.transform.position = new Vector3(pointer.x, pointer.y, 0);
            dragText.transform.position = new Vector3(pointer.x, pointer.y, 0);
        }

        public void SetCanvas(bool isActive)
        {
            _mapCanvas.SetActive(isActive);
        }

        private void OnLeftClick(InputAction.CallbackContext ctx)
        {
            // Acts only on the release (Canceled phase) of a drag in progress. The drag ends even
            // when no marker is under the pointer, and then nothing else happens.
            if (ctx.phase != InputActionPhase.Canceled || !isDraggingImg) return;
            isDraggingImg = false;
            dragImg.enabled = false;
            dragText.enabled = false;

            var mapCity = MapController.Instance.GetCityUnderPointer();
            if (mapCity == null) return;

            var building = MapController.Instance.GetDroppableBuildings().FirstOrDefault(b => b.buildingName == dragCityName);
            if (building == null) DropCity(mapCity);
            else DropBuilding(mapCity, building);
        }

        private void DropCity(MapCity mapCity)
        {
            // Only the marker whose name matches the dragged city accepts it; a failure names the
            // marker that was hit.
            if (mapCity.cityName != dragCityName)
            {
                uI_DragFinal.SetDragFinalUI(DragState.failure, FailureType.incorrectCity, mapCity.cityName);
                return;
            }
            // Marks the city as placed, then writes the whole file back before updating the
            // marker.
            var cityData = LoadCityData(mapCity.cityName, out var data);
            cityData.isValidOnMap = true;
            GameData.SaveData(Accessories.droppedCitiesFileName, data);
            mapCity.SetBuildingContent(true);
            uI_DragFinal.SetDragFinalUI(DragState.success, FailureType.none, mapCity.cityName);
        }

        private void DropBuilding(MapCity mapCity, DroppableBuilding building)
        {
            // The building and type checks come before the unlock check, so a wrong drop reports
            // incorrectBuilding even when items are also missing.
            if (!mapCity.isCityValid || mapCity.buildingType != building.buildingType)
            {
                uI_DragFinal.SetDragFinalUI(DragState.failure, FailureType.incorrectBuilding, mapCity.cityName);
                return;
            }
            // The items are checked against the shop item whose building type matches the dragged
            // building, found through MapController.
            if (!Accessories.AreAllItemsUnlockedForThisShopItem(MapController.Instance.GetDraggedShopItem()))
            {
                uI_DragFinal.SetDragFinalUI(DragState.failure, FailureType.notEnoughItems, mapCity.cityName);
                return;
            }
            var cityData = LoadCityData(mapCity.cityName, out var data);
            cityData.hasCorrectBuilding = true;
            cityData.buildingName = building.buildingName;
            GameData.SaveData(Accessories.droppedCitiesFileName, data);
            mapCity.SetBuildingSprite();
            uI_DragFinal.SetDragFinalUI(DragState.success, FailureType.none, mapCity.cityName);
        }

        /// <summary>
        /// The saved record for this city, added to the loaded (or new) data when missing.
        /// </summary>
        private static CustomCityData LoadCityData(string cityName, out DroppableCityData data)
        {
            // If loading leaves data null, a fresh DroppableCityData is used instead, so a first
            // drop still gets saved.
            GameData.TryLoadData(Accessories.droppedCitiesFileName, out data);
            if (data == null) data = new DroppableCityData();
            // Records are matched by city name, so repeated drops update one record instead of
            // adding duplicates. The returned record lives inside data, so changing it and saving
            // data persists the change.
            var cityData = data.cityDataList.FirstOrDefault(c => c.cityName == cityName);
            if (cityData == null)
            {
                cityData = new CustomCityData { cityName = cityName };
                data.cityDataList.Add(cityData);
            }
            return cityData;
        }
    }
}
