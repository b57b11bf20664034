/*
 * A city marker on the map. At Start it subscribes to MapController's hover event and
 * InputController's click event, hides its extra content, then reads the dropped-cities JSON to
 * decide its validity and building sprite. Hover plays a scale animation driven by MapController's
 * duration, multiplier and curve. A click whose raycast hits this city's own collider fills
 * MapUIController's drag-final panel with a prompt whose Yes button loads BuildingScene. That
 * needs the city to have a saved record and be named "Jerusalem".
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Learning
{
    public class MapCity : MonoBehaviour
    {
        public string cityName;
        public SpriteRenderer buildingSpriteRen;
        public GameObject city;
        Vector3 _defaultScale;
        public MapHoveredState mapHoveredState = MapHoveredState.notHovered;
        public BuildingType buildingType;

        public GameObject allContent;
        
        public bool isCityValid;
        
        public SpriteRenderer locationSprite;
        public SpriteRenderer whiteSprite;
        public GameObject[] otherContent;
        /// <summary>
        /// Kept in a field so OnDestroy can remove the same delegate instance; a new lambda there
        /// would not match.
        /// </summary>
        private System.Action<InputAction.CallbackContext> _onClick;

        [ContextMenu("Set Names Correctly")]
        void SetNames()
        {
            cityName = name;
        }
        void Start()
        {
            MapController.Instance.mapCityHoveredEvent += OnHovered;
            // Captured before any hover animation runs, so unhovering always returns to the
            // starting scale.
            _defaultScale = city.transform.localScale;
            // Order matters: content starts hidden, LoadData may re-enable it and set a sprite,
            // and SetBuildingSprite then decides whether the renderer shows and may replace that
            // sprite.
            SetBuildingContent(false);
            LoadData();
            SetBuildingSprite();
            InputController.screenClickEvent += _onClick = (ctx) =>
            {
                if(ctx.phase == InputActionPhase.Performed)
                {
                    Debug.Log($"Phase is called {ctx.phase}");
                    // A 3D raycast, so only 3D colliders are hit; on a miss hitInfo.collider stays
                    // null.
                    Physics.Raycast(Camera.main.ScreenPointToRay(MapController.Instance.pointerScreenPosition), out var hitInfo);

                    if(hitInfo.collider != null)
                    {
                        hitInfo.collider.gameObject.TryGetComponent<MapCity>(out var mapCity);
                        if(mapCity != null)
                        {
                            // Every MapCity receives every click, so each one acts only when it is
                            // the object hit.
                            if(mapCity == this)
                            {
                                // True whenever the save holds a record with this city's name,
                                // whatever that record says about its building.
                                if(BothCityAndBuildingExists(this))
                                {
                                    if(this.cityName == "Jerusalem")
                                    {
                                        // Build a custom UI for it to show the build button
                                        var dragFinalUI = MapUIController.Instance.uI_DragFinal;
                                        dragFinalUI.SetDragFinalUI(DragState.success,FailureType.none,cityName,$"Do you want go inside {cityName} and start making the building?");
                                        // Cleared first so repeated clicks leave one listener
                                        // instead of stacking scene loads.
                                        dragFinalUI.YesBtn.onClick.RemoveAllListeners();
                                        dragFinalUI.YesBtn.onClick.AddListener(()=>
                                        {
                                            SceneManager.LoadScene("BuildingScene");
                                        });
                                    }
                                }
                            }
                        }
                    }
                }
                
            };
        }

        private void OnDestroy()
        {
            InputController.screenClickEvent -= _onClick;
        }
        /// <summary>
        /// allContent, locationSprite and whiteSprite are turned on whatever the argument; only
        /// otherContent and isCityValid follow it.
        /// </summary>
        public void SetBuildingContent(bool display = true)
        {   
            allContent.SetActive(true);
            foreach (var content in otherContent)
            {
                content.SetActive(display);
            }
            locationSprite.enabled = true;
            whiteSprite.enabled = true;
            isCityValid = display;
        }
        public void SetBuildingSprite()
        {
            var allBuildings = MapController.Instance.GetDroppableCities();
            DroppableCityData loadedData;
            GameData.TryLoadData<DroppableCityData>(Accessories.droppedCitiesFileName, out loadedData);

            // Hidden by default and shown only for a saved record with hasCorrectBuilding set.
            buildingSpriteRen.enabled = false;
            if(loadedData != null)
            {
                foreach (var cityData in loadedData.cityDataList)
                {
                    if(cityData.cityName == cityName)
                    {
                        if(cityData.hasCorrectBuilding)
                        {
                            Debug.Log($"CityName matched for correct building sprite : {cityData.cityName}");
                            buildingSpriteRen.enabled = true;
                            // The sprite comes from the DroppableCity whose cityName matches. With
                            // no such city or no sprite, the renderer stays enabled with whatever
                            // sprite it already had.
                            var requiredBuilding = allBuildings.Where(city => city.cityName == cityName)
                                                .FirstOrDefault();
                            if(requiredBuilding == null || requiredBuilding.buildingSprite == null)
                                break;
                            buildingSpriteRen.sprite = requiredBuilding.buildingSprite;
                            break;
                        }   
                    }
                }
            }
        }

        void LoadData()
        {
            DroppableCityData loadedData;
            GameData.TryLoadData<DroppableCityData>(Accessories.droppedCitiesFileName, out loadedData);

            // With no save file the state set earlier in Start stays as it is.
            if(loadedData == null)
                return;

            SetBuildingContent(false);
            
            foreach (var cityData in loadedData.cityDataList)
            {
                if(cityData.cityName == cityName)
                {
                    // Content is reset only once before the loop, so any matching record marked
                    // valid leaves the city shown.
                    if(cityData.isValidOnMap)
                    {
                        SetBuildingContent(true);
                    }
                    
                    if(cityData.hasCorrectBuilding)
                    {
                        // A record naming a building with no matching DroppableBuilding makes
                        // requiredBuilding null, and the resulting exception is logged here
                        // instead of ending the loop.
                        try
                        {
                            var allDroppableBuildings = MapController.Instance.GetDroppableBuildings();
                            Debug.Log($"TEST, DroppableBuildings => {allDroppableBuildings.Length}");
                            // This lookup uses the record's buildingName, unlike
                            // SetBuildingSprite, which looks up by city name.
                            var requiredBuilding = allDroppableBuildings.Where(building=> building.buildingName == cityData.buildingName).FirstOrDefault();
                            Debug.Log($"TEST, RequiredBuilding => {requiredBuilding != null}");
                            buildingSpriteRen.sprite = requiredBuilding.buildingSprite;
                        }
                        catch(System.Exception e)
                        {
                            Debug.Log($"Error => {e.Message}");
                        }
                    }
                }
            }
        }

        public void SetImg(Sprite citySprite)
        {
            Debug.Log($"Incoming sprite is {citySprite}");
            buildingSpriteRen.sprite = citySprite;
        }

        
        public void ShowBuildingMenu()
        {
        }

        public void OnHovered(bool isHovered, MapCity mapCity, ShopItem shopItem)
        {
            // The hover event is broadcast to every city, so others ignore it.
            if (mapCity != this) return;
            // A quick leave would otherwise race the scale-up still running.
            StopAllCoroutines();
            StartCoroutine(HoverCoroutine(isHovered));
        }
        bool BothCityAndBuildingExists(MapCity mapCity)
        {
            DroppableCityData loadedData;
            GameData.TryLoadData<DroppableCityData>(Accessories.droppedCitiesFileName, out loadedData);

            if(loadedData == null)
                return false;
            
            var requiredCity = loadedData.cityDataList.Where(cityData=> cityData.cityName == mapCity.cityName).
                                FirstOrDefault();

            if(requiredCity == null)
                return false;
            // Assuming cityName is unique
            return true;
        }

        /// <summary>
        /// Hovering scales from the current scale, and unhovering returns to the default. With a
        /// multiplier of 1.2, a hover starting from 1 ends near 1.2, and one starting mid-way at
        /// 1.1 heads for 1.32.
        /// </summary>
        IEnumerator HoverCoroutine(bool isHovering)
        {
            mapHoveredState = isHovering ? MapHoveredState.hovered : MapHoveredState.notHovered;
            float desiredDuration = MapController.Instance.animationDuration;
            float elapsedTime = 0;

            float scaleMultiplier = MapController.Instance.scaleMultiplier;
            Vector3 startScale;
            Vector3 targetScale;

            if (isHovering)
            {
                startScale = city.transform.localScale;
                targetScale = startScale * scaleMultiplier;
                Debug.Log($"Coroutine hovering");
            }
            else
            {
                startScale = city.transform.localScale;
                targetScale = _defaultScale;
                Debug.Log($"Coroutine Unhovering");
            }

            var curve = MapController.Instance.mapCityAnimationCurve;
            // t is elapsed time over duration, reshaped by the curve. The loop stops once elapsed
            // time passes the duration, so the last applied t is the last frame's sample at or
            // below 1.
            while (elapsedTime <= desiredDuration)
            {
                float t = elapsedTime / desiredDuration;

                t = curve.Evaluate(t);
                var newScale = Vector3.Lerp(startScale, targetScale, t);
                city.transform.localScale = newScale;

                elapsedTime += Time.deltaTime;
                yield return null; // Wait for the next frame
            }
        }
    }
}
