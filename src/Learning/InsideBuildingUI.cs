/*
 * Confirmation popup for entering a city. ShowUI plays the UI_Scale show animation and sets the
 * prompt, No plays it back, and Yes plays it back, waits half a second, then loads the scene at
 * buildingMechanicsSceneIndex. It needs a UI_Scale on the same object.
 */
using System.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Learning
{
    
    public class InsideBuildingUI : MonoBehaviour
    {
        public Button yesBtn;
        public Button noBtn;
        public int buildingMechanicsSceneIndex;

        public TMP_Text cityNameText;
        private UI_Scale _uiScale;

        void Awake()
        {
            _uiScale = GetComponent<UI_Scale>();
        }

        public void ShowUI(string cityName)
        {
            _uiScale.Execute();

            cityNameText.text = "Want to start building in " + cityName;
        }

        void Start()
        {
            _uiScale = GetComponent<UI_Scale>();
            yesBtn.onClick.AddListener(OnYesClicked);
            noBtn.onClick.AddListener(OnNoClicked);
        }

        private void OnNoClicked()
        {
            _uiScale.Undo();
        }

        private async void OnYesClicked()
        {
            _uiScale.Undo();
            // The half-second wait gives the closing animation time to play before the scene is
            // replaced.
            await Task.Delay(500);
            SceneManager.LoadScene(buildingMechanicsSceneIndex);
        }
    }

}
