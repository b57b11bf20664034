/*
 * Shows both dropdowns' selected indices in a text label on button click, or an error when the
 * placeholder dropdown has no selection.
 */
using TMPro;
using UnityEngine;

public class DropdownSample : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI text;

    [SerializeField] private TMP_Dropdown dropdownWithoutPlaceholder;
    [SerializeField] private TMP_Dropdown dropdownWithPlaceholder;

    public void OnButtonClick()
    {
        // Only dropdownWithPlaceholder is tested; a value of -1 means no option is chosen.
        text.text = dropdownWithPlaceholder.value > -1 ?
            $"Selected values:\n" +
            $"{dropdownWithoutPlaceholder.value} - {dropdownWithPlaceholder.value}" :
            "Error: Please make a selection";
    }
}
