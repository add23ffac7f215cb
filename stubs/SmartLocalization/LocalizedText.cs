// Stand-in for the Smart Localization package: the component that keeps the UI Text on its
// GameObject showing the text of a key in the current language (refreshed on language change).
using UnityEngine;
using UnityEngine.UI;

namespace SmartLocalization.Editor
{
    public class LocalizedText : MonoBehaviour
    {
        /// <summary>The key whose text is shown.</summary>
        public string localizedKey;

        private LanguageManager subscribedTo;

        /// <summary>Sets the key and shows its text now and after every language change.</summary>
        public void SetKey(string key)
        {
            localizedKey = key;
            var manager = LanguageManager.Instance;
            if (!ReferenceEquals(subscribedTo, manager))
            {
                if (subscribedTo != null) subscribedTo.OnChangeLanguage -= OnChangeLanguage;
                manager.OnChangeLanguage += OnChangeLanguage;
                subscribedTo = manager;
            }
            Refresh(manager);
        }

        /// <summary>A key set in the scene shows its text once the component starts.</summary>
        private void Start()
        {
            if (!string.IsNullOrEmpty(localizedKey)) SetKey(localizedKey);
        }

        private void OnChangeLanguage(LanguageManager manager)
        {
            if (this == null) return;
            Refresh(manager);
        }

        private void Refresh(LanguageManager manager)
        {
            var text = GetComponent<Text>();
            if (text != null) text.text = manager.GetTextValue(localizedKey);
        }

        private void OnDestroy()
        {
            if (subscribedTo != null) subscribedTo.OnChangeLanguage -= OnChangeLanguage;
            subscribedTo = null;
        }
    }
}
