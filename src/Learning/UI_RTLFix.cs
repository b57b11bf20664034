/*
 * Editor context-menu helper: Fix logs the RTL component's shown and original text, calls
 * UpdateText, then logs both again so they can be compared.
 */
using UnityEngine;

namespace Learning {
    public class UI_RTLFix : MonoBehaviour
    {
        [ContextMenu("Fix")]
        void Fix()
        {
            RTLTMPro.RTLTextMeshPro textMeshPro = GetComponent<RTLTMPro.RTLTextMeshPro>();

            Debug.Log($"Normal Text is : {textMeshPro.text}, Original text is {textMeshPro.OriginalText} ");

            textMeshPro.UpdateText();

            Debug.Log($"Normal Text is : {textMeshPro.text}, Original text is {textMeshPro.OriginalText} ");

        }
    }
}
