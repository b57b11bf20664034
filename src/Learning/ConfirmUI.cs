/*
 * Confirmation popup for buying a shop item: Execute and Undo drive the UI_Scale on this object,
 * and SetEnoughCoins plays the separate enoughCoinsUI scale when coins fall short.
 */
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Learning {
    public class ConfirmUI : MonoBehaviour, IUIElement
    {
        public Image itemImage;
        public Button yesBtn;
        public Button noBtn;
        public UI_Scale enoughCoinsUI;

        public void SetEnoughCoins()
        {
            enoughCoinsUI.Execute();
        }

        public void Execute()
        {
            GetComponent<UI_Scale>().Execute();
        }

        public void Undo()
        {
            GetComponent<UI_Scale>().Undo();
        }
    }
}
