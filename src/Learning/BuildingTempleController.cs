/*
 * Drives the temple-building interaction by turning pointer and left-button input from
 * InputController's static events into a hovered BuildingElement, a drag image and a switch of
 * camera rotation. Picking a tile in BuildingTempleUIController's list sets
 * isBuildingElementSelected and the sprite to drag. After that, each performed pointer move
 * raycasts the BuildingElement layer and assigns CurrentBuildingElement, whose setter raises
 * buildingElementChangeEvent together with the picked tile. Releasing the left button raises that
 * event with two nulls. Update reads the shared selection and hold flags each frame to show the
 * drag image and toggle majorRotation on the camera's BuildingCamera.
 */
using System;
using System.Linq;
using Unity.Cinemachine;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace Learning
{

    public class BuildingTempleController : MonoBehaviour
    {
        [SerializeField]
        private ShopItem[] _shopItems;
        [SerializeField]
        private CinemachineCamera _cinemachineCam;

        /// <summary>
        /// Mirrors the left button for every phase of the click action, so it is true only between
        /// press and release.
        /// </summary>
        public bool isHoldingLeftClick;
        public bool isBuildingElementSelected;
        public TempleElementUI currentTempleElementUI;

        public Image dragImg;
        public Color mismatchColor;
        public BuildingElement[] allBuildingElements;

        /// <summary>
        /// Raised with the element under the pointer and the tile chosen in the UI, or with two
        /// nulls when the left button is released.
        /// </summary>
        public Action<BuildingElement, TempleElementUI> buildingElementChangeEvent;
        private Ray _lastRay;
        private bool _hasRay;
        private BuildingElement _currentBuildingElement;
        private Action<InputAction.CallbackContext> _onScreenPoint, _onLeftClick;

        /// <summary>
        /// Set in Awake; BuildingTempleUIController reads it from its Start, which Unity runs after
        /// the Awake of every object loaded with the scene.
        /// </summary>
        public static BuildingTempleController Instance { get; set; }
        public Vector2 ScreenPosition { get; set; }

        public ShopItem[] GetShopItems()
        {
            return _shopItems;
        }

        public BuildingElement CurrentBuildingElement
        {
            get => _currentBuildingElement;
            // Raises buildingElementChangeEvent on every assignment, even when the same element is
            // assigned again.
            set
            {
                _currentBuildingElement = value;
                buildingElementChangeEvent?.Invoke(_currentBuildingElement, currentTempleElementUI);
            }
        }

        /// <summary>
        /// Compares T with CinemachineCamera first. Otherwise it fetches the BuildingCamera
        /// component on the Cinemachine camera's GameObject, and the as-cast yields null when that
        /// component isn't a T.
        /// </summary>
        public T GetCamera<T>() where T : BuildingCamera
        {
            if (typeof(T) == typeof(CinemachineCamera)) return _cinemachineCam as T;
            return _cinemachineCam.gameObject.GetComponent<BuildingCamera>() as T;
        }


        private void Awake()
        {
            Instance = this;
        }

        private void Start()
        {
            // Subscribed in Start and removed in OnDestroy, so the static event lets go of this
            // object when the scene unloads.
            InputController.screenPointEvent += _onScreenPoint = ctx =>
            {
                // Only the Performed phase updates ScreenPosition; started and canceled callbacks
                // from the same action are ignored.
                if (ctx.phase == InputActionPhase.Performed)
                {

                    ScreenPosition = ctx.ReadValue<Vector2>();

                    // Until a tile is chosen in the UI no raycast happens, so
                    // CurrentBuildingElement keeps its last value.
                    if (isBuildingElementSelected)
                    {
                        int layerMask = LayerMask.GetMask("BuildingElement");
                        _lastRay = Camera.main.ScreenPointToRay(ScreenPosition);
                        // Lets OnDrawGizmos draw the latest pointer ray.
                        _hasRay = true;
                        var allHits = Physics.RaycastAll(_lastRay, Mathf.Infinity, layerMask);
                        // The nearest BuildingElement hit is taken, raising buildingElementChangeEvent
                        // once.
                        foreach (var hit in allHits.OrderBy(h => h.distance))
                        {
                            if (hit.collider.gameObject.TryGetComponent(out BuildingElement buildingElement))
                            {
                                Debug.Log("Hit building element: " + buildingElement.ElementName);
                                CurrentBuildingElement = buildingElement;
                                break;
                            }
                        }
                    }
                }
            };






            InputController.screenLeftClickEvent += _onLeftClick = ctx =>
            {
                // Set for every phase: ReadValueAsButton is true on press and false on release,
                // and Update uses it to show the drag image.
                isHoldingLeftClick = ctx.ReadValueAsButton();

                if (ctx.ReadValueAsButton())
                {
                    Debug.Log("Clicked ofcourse");
                    var ray = Camera.main.ScreenPointToRay(ScreenPosition);


                    // With no maximum distance and no layer mask the ray is unbounded and can hit
                    // any layer; on a miss the hit's collider stays null and the handler returns.
                    Physics.Raycast(ray, out var rayHit);
                    if (rayHit.collider == null) return;
                    Debug.Log("Hit content is " + rayHit.collider.gameObject.name);
                }
                else
                {
                    Debug.Log("Released ofcourse");
                    // The nulls tell listeners that the drag ended with no element and no tile.
                    buildingElementChangeEvent?.Invoke(null, null);
                }
            };



            // Subscribes through the UI controller's Instance here, after its Awake has set it.
            BuildingTempleUIController.Instance.templeElementUIEvent += templeElementUI =>
            {
                Debug.Log("Element selected is " + templeElementUI.availableText.text + "/" + templeElementUI.totalText.text);
                isBuildingElementSelected = true;
                currentTempleElementUI = templeElementUI;


                // The tile's sprite becomes the drag image shown while the button is held.
                dragImg.sprite = templeElementUI.elementImg.sprite;
            };
        }

        private void Update()
        {
            // Dragging a tile (selected and held) shows the image at the pointer and turns
            // majorRotation off; any other state hides the image and turns majorRotation back on.
            if (isBuildingElementSelected && isHoldingLeftClick)
            {
                dragImg.enabled = true;
                dragImg.rectTransform.position = ScreenPosition;
                this.GetCamera<BuildingCamera>().majorRotation = false;
            }
            else if (!isBuildingElementSelected || !isHoldingLeftClick)
            {
                dragImg.enabled = false;
                this.GetCamera<BuildingCamera>().majorRotation = true;
            }
        }

        private void OnDestroy()
        {
            InputController.screenPointEvent -= _onScreenPoint;
            InputController.screenLeftClickEvent -= _onLeftClick;
        }

        private void OnDrawGizmos()
        {
            if (_hasRay)
            {
                Gizmos.color = Color.green;
                Gizmos.DrawRay(_lastRay.origin, _lastRay.direction * 100f);
            }
        }

        /// <summary>
        /// Paints every material of the given element green and resets the materials of all other
        /// elements to white; passing null turns all of them white.
        /// </summary>
        public void GreenBuildingElementIsSelected(BuildingElement buildingElement)
        {
            foreach (var item in allBuildingElements)
            {
                if (item != buildingElement)
                    foreach (var material in item.GetAllMaterials())
                    {
                        material.color = Color.white;
                    }
                else
                    foreach (var material in item.GetAllMaterials())
                    {
                        material.color = Color.green;
                    }
            }
        }
        /// <summary>
        /// Works like the green variant but marks the given element red.
        /// </summary>
        public void RedBuildingElementIsSelected(BuildingElement buildingElement)
        {
            foreach (var item in allBuildingElements)
            {
                if (item != buildingElement)
                    foreach (var material in item.GetAllMaterials())
                    {
                        material.color = Color.white;
                    }
                else
                    foreach (var material in item.GetAllMaterials())
                    {
                        material.color = Color.red;
                    }
            }
        }
    }
}
