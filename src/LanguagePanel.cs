/*
 * Builds one flag button per SmartLocalization supported language under this object from a prefab.
 * Clicking a button changes the active language.
 */
using UnityEngine;
using SmartLocalization;
using UnityEngine.UI;

public class LanguagePanel : MonoBehaviour
{
    public Button prefab;

    public void Start()
    {
        foreach (var lang in LanguageManager.Instance.GetSupportedLanguages())
        {
            Button button = Instantiate(prefab).GetComponent<Button>();
            button.transform.SetParent(transform);
            // SetParent keeps world scale by default, so the local scale is reset to one
            // afterwards.
            button.transform.localScale = Vector3.one;
            button.gameObject.SetActive(true);
            button.gameObject.name = lang.englishName;
            button.transform.GetChild(0).GetComponent<Image>().sprite = LanguageController.instance.GetFlag(lang.RealEnglishName());

            // Copying into a local gives each lambda its own language. Older C# compilers share
            // the foreach variable across iterations, which would make every button pick the last
            // language.
            var info = lang;
            button.onClick.AddListener(() => SetLanguage(info));
        }
    }

    public void SetLanguage(SmartCultureInfo info)
    {
        LanguageManager.Instance.ChangeLanguage(info);
    }
}
