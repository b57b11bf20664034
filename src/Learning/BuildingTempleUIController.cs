/*
 * Builds the clickable list of temple element tiles from the controller's shop data and relays a
 * tile click to templeElementUIEvent, which BuildingTempleController uses to start dragging. Start
 * fills the list and shows the hold-space prompt. The other public methods expose the info
 * message, set the not-enough text and leave for the shop scene.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RTLTMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Learning
{
    public class BuildingTempleUIController : MonoBehaviour
    {
        [SerializeField]
        private Transform _buildingItemsUIParent;
        [SerializeField]
        private TempleElementUI _templeElementUIPrefab;
        [SerializeField]
        private BuildingInfoMsg _buildingInfoMsg;

        /// <summary>
        /// Raised with the clicked tile; BuildingTempleController subscribes to it in its Start.
        /// </summary>
        public Action<TempleElementUI> templeElementUIEvent;

        public static BuildingTempleUIController Instance { get; set; }

        public BuildingInfoMsg GetBuildingInfoMsg()
        {
            return _buildingInfoMsg;
        }

        [SerializeField]
        private NotEnoughElementUI _notEnoughUI;
        public RTLTextMeshPro HoldSpaceText;

        /// <summary>
        /// Tracks the spawned tiles so that a respawn destroys the old ones first.
        /// </summary>
        private List<TempleElementUI> _spawnedTempleElementUIs = new List<TempleElementUI>();


        private void Awake()
        {
            Instance = this;
        }



        private void Start()
        {
            SpawnBuildingItemsUI();
            CheckForSpaceText();
        }

        private void CheckForSpaceText()
        {
            HoldSpaceText.enabled = true;
        }

        /// <summary>
        /// Can also be run from the Inspector context menu; each call rebuilds the list from
        /// scratch.
        /// </summary>
        [ContextMenu("Spawn Building Items UI")]
        public void SpawnBuildingItemsUI()
        {
            foreach (var item in _spawnedTempleElementUIs)
            {
                Destroy(item.gameObject);
            }
            _spawnedTempleElementUIs.Clear();

            // Takes the first shop item whose building type is SolomonTemple; its building items
            // define the tiles.
            var solomonTempleItems = BuildingTempleController.Instance.GetShopItems().Where(item => item.GetBuildingType() == BuildingType.SolomonTemple).FirstOrDefault();
            foreach (var item in solomonTempleItems.GetBuildingItemsAll())
            {
                var element = Instantiate(_templeElementUIPrefab, _buildingItemsUIParent);
                // Each tile gets the sprite, usable amount, total count, id and the prefab's name.
                element.SetTempleElementUI(item.GetItemSprite(), item.GetTotalUsableAmount(), item.GetExactTotalItems(), item.GetItemId(), item.GetItemPrefab().name);
                _spawnedTempleElementUIs.Add(element);
                element.onClickAction += templeElement =>
                {
                    Debug.Log("Binding called");
                    templeElementUIEvent?.Invoke(templeElement);
                };
            }
        }

        public void SetNotEnoughUI(string msg)
        {
            _notEnoughUI.SetMsg(msg);
        }

        public void OnClickShopButton()
        {
            // The static flag is set before scene index 1 loads, so code in that scene can read
            // it.
            Accessories.isGoingToShopDirectly = true;
            SceneManager.LoadScene(1);
        }
    }
}
