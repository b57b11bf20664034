/*
 * Shows a shop item's remaining count and a "/total" label, keeping the remaining count only as
 * text that later reads parse back.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Learning
{
    public class RemainingShopItems : MonoBehaviour
    {
        public Image bacgkround;
        public TMP_Text remainingItemsText;
        public TMP_Text exactItemsText;

        private int _exactItems;
        public void SetRemainingItems(int totalItems)
        {

            try
            {
                remainingItemsText.text = totalItems.ToString();
            }
            catch (Exception e)
            {
                Debug.LogError($"Remaining items => {e.Message}");
            }
        }

        public void SetExactItems(int exactItems)
        {
            // For example, 3 is shown as "/3".
            exactItemsText.text = "/" + exactItems.ToString();
            _exactItems = exactItems;
        }

        public void ReduceRemainingItems()
        {
            // Parses the displayed text, adds one and writes it back; int.Parse throws
            // FormatException if the text is not a whole number.
            int currentRemainingItems = int.Parse(remainingItemsText.text);
            currentRemainingItems++;
            remainingItemsText.text = currentRemainingItems.ToString();
        }

        public int GetRemainingItems()
        {
            return int.Parse(remainingItemsText.text);
        }
    }
}
