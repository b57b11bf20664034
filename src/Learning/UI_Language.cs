/*
 * Language picker built on Unity Localization. Start selects locale 0, then switches to the index
 * saved under "languageIndex" in PlayerPrefs if that key exists. The three buttons select locales
 * 0, 1 and 2 and save that index. All indices follow the order of AvailableLocales.Locales, so
 * reordering the locales changes what each button and saved value selects.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Localization.Settings;

namespace Learning {
    public class UI_Language : MonoBehaviour
    {
        public Button EnglishBtn;
        public Button FrenchBtn;
        public Button HebrewBtn;

        [ContextMenu("Get Current Locale")]
        List<UnityEngine.Localization.Locale> GetLocale()
        {
            return LocalizationSettings.AvailableLocales.Locales;
        }

        void LoadLanguage()
        {
            if (PlayerPrefs.HasKey("languageIndex"))
            {
                int index = PlayerPrefs.GetInt("languageIndex");
                // The saved index must lie within the available locales list; otherwise the
                // indexer throws.
                LocalizationSettings.SelectedLocale = LocalizationSettings.AvailableLocales.Locales[index];
            }
        }

        void Start()
        {
            LocalizationSettings.SelectedLocale = LocalizationSettings.AvailableLocales.Locales[0];
            LoadLanguage();

            EnglishBtn.onClick.AddListener(() =>
            {
                LocalizationSettings.SelectedLocale = LocalizationSettings.AvailableLocales.Locales[0];
                SaveLanguage(0);
            });

            FrenchBtn.onClick.AddListener(() =>
            {
                LocalizationSettings.SelectedLocale = LocalizationSettings.AvailableLocales.Locales[1];
                SaveLanguage(1);
            });

            HebrewBtn.onClick.AddListener(() =>
            {
                LocalizationSettings.SelectedLocale = LocalizationSettings.AvailableLocales.Locales[2];
                SaveLanguage(2);
            });

        }

        void SaveLanguage(int languageIndex)
        {
            PlayerPrefs.SetInt("languageIndex", languageIndex);
        }
    }
}
