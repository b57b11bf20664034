using System;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Learning
{
    /// <summary>
    /// Map-wide state: the droppable assets, the pointer, and the hover events raised while an
    /// image is dragged over the city markers.
    /// </summary>
    public class MapController : MonoBehaviour
    {
        public static MapController Instance;

        [SerializeField] private DroppableCity[] _droppableCities;
        [SerializeField] private DroppableBuilding[] _droppableBuildings;

        public float cameraMoveMultiplier = 0.05f;
        public float animationDuration = 0.25f;
        public float scaleMultiplier = 1.3f;
        public AnimationCurve mapCityAnimationCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));

        public Vector2 pointerScreenPosition;
        public bool isHoldingLeftClick;

        /// <summary>
        /// (true, city, shopItem) when the dragged image comes over a city, (false, ...) when it
        /// leaves; shopItem is the dragged building's shop item, null for a city.
        /// </summary>
        public Action<bool, MapCity, ShopItem> mapCityHoveredEvent;

        private MapCity _hoveredCity;

        private void Awake()
        {
            Instance = this;
        }

        private void OnEnable()
        {
            InputController.screenPointEvent += OnPoint;
            InputController.screenLeftClickEvent += OnLeftClick;
        }

        private void OnDisable()
        {
            InputController.screenPointEvent -= OnPoint;
            InputController.screenLeftClickEvent -= OnLeftClick;
        }

        public DroppableCity[] GetDroppableCities() => _droppableCities;

        public DroppableBuilding[] GetDroppableBuildings() => _droppableBuildings;

        private void OnPoint(InputAction.CallbackContext ctx)
        {
            pointerScreenPosition = ctx.ReadValue<Vector2>();
        }

        private void OnLeftClick(InputAction.CallbackContext ctx)
        {
            isHoldingLeftClick = ctx.phase != InputActionPhase.Canceled;
        }

        /// <summary>
        /// The MapCity under the pointer, or null.
        /// </summary>
        public MapCity GetCityUnderPointer()
        {
            if (Camera.main == null) return null;
            Physics.Raycast(Camera.main.ScreenPointToRay(pointerScreenPosition), out var hitInfo);
            return hitInfo.collider != null ? hitInfo.collider.GetComponent<MapCity>() : null;
        }

        /// <summary>
        /// The shop item of the dragged building's type, or null when a city is dragged.
        /// </summary>
        public ShopItem GetDraggedShopItem()
        {
            var building = _droppableBuildings.FirstOrDefault(b => b.buildingName == MapUIController.Instance.dragCityName);
            if (building == null || ShopController.Instance == null) return null;
            return ShopController.Instance.GetShopItemsAll().FirstOrDefault(item => item.GetBuildingType() == building.buildingType);
        }

        private void Update()
        {
            var city = MapUIController.Instance != null && MapUIController.Instance.isDraggingImg ? GetCityUnderPointer() : null;
            if (city == _hoveredCity) return;
            var shopItem = GetDraggedShopItem();
            if (_hoveredCity != null) mapCityHoveredEvent?.Invoke(false, _hoveredCity, shopItem);
            _hoveredCity = city;
            if (city != null) mapCityHoveredEvent?.Invoke(true, city, shopItem);
        }
    }
}
