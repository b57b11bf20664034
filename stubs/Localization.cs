// Stand-in for Unity's Localization package (UnityEngine.Localization.Locale and
// UnityEngine.Localization.Settings.LocalizationSettings): own plain code so the project's scripts
// run outside Unity. The host registers the project's locales, in the project's order, with
// LocalizationSettings.AvailableLocales.AddLocale(Locale.CreateLocale("en")) (or
// Locales.Add). SelectedLocale is the one set last; before any is set it reads as the first
// available locale (null when there is none).
using System;
using System.Collections.Generic;

namespace UnityEngine.Localization
{
    [Serializable]
    public struct LocaleIdentifier
    {
        [SerializeField] private string m_Code;

        public LocaleIdentifier(string code) { m_Code = code; }

        public string Code => m_Code;
        public override string ToString() => m_Code;
    }

    public class Locale : ScriptableObject
    {
        [SerializeField] private LocaleIdentifier m_Identifier;
        [SerializeField] private string m_LocaleName;

        public LocaleIdentifier Identifier { get => m_Identifier; set => m_Identifier = value; }
        public string LocaleName { get => m_LocaleName; set => m_LocaleName = value; }

        /// <summary>A locale for a code such as "en", "fr", "he"; its name and LocaleName are the code
        /// until the host sets LocaleName (e.g. "English (en)").</summary>
        public static Locale CreateLocale(string code)
        {
            var locale = CreateInstance<Locale>();
            locale.m_Identifier = new LocaleIdentifier(code);
            locale.m_LocaleName = code;
            locale.name = code;
            return locale;
        }

        public override string ToString() => LocaleName ?? Identifier.Code;
    }
}

namespace UnityEngine.Localization.Settings
{
    public interface ILocalesProvider
    {
        List<Locale> Locales { get; }
        void AddLocale(Locale locale);
    }

    public class LocalesProvider : ILocalesProvider
    {
        public List<Locale> Locales { get; } = new List<Locale>();

        public void AddLocale(Locale locale) { if (!Locales.Contains(locale)) Locales.Add(locale); }
    }

    public static class LocalizationSettings
    {
        private static readonly LocalesProvider available = new LocalesProvider();
        private static Locale selected;

        public static ILocalesProvider AvailableLocales => available;

        public static Locale SelectedLocale
        {
            get
            {
                if (selected == null && available.Locales.Count > 0) selected = available.Locales[0];
                return selected;
            }
            set => selected = value;
        }
    }
}
