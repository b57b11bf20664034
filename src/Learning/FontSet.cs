/*
 * Replaces the font of every TextMeshPro text in loaded scenes, inactive ones included, with
 * CurrentFontAsset. It runs at Start when SetFontsAutomatic is ticked, or on demand from the
 * component's context menu.
 */
using TMPro;
using UnityEngine;

namespace Learning
{
    public class FontSet : MonoBehaviour
    {
        public TMP_FontAsset CurrentFontAsset;

        public bool SetFontsAutomatic;

        void Start()
        {
            if(!SetFontsAutomatic)
                return;
            SetFont();
        }

        [ContextMenu("Set Font")]
        void SetFont()
        {
            // Sort mode None skips ordering, which does not matter here since every result gets
            // the same font.
            var sceneTmpObjects = FindObjectsByType<TMP_Text>(FindObjectsInactive.Include,FindObjectsSortMode.None);

            if(sceneTmpObjects == null || sceneTmpObjects.Length == 0)
                return;

            foreach (var item in sceneTmpObjects)
            {
                item.font = CurrentFontAsset;
            }
        }
    }
}
