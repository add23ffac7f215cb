/*
 * Language dropdown that rebuilds its options from LanguageController each time the list opens,
 * pairing each language name with its flag, and shows the current language's name and flag on the
 * closed control. A static _hided flag, shared with LanguageChoisePanelElement, tracks whether the
 * list is open; ClickFromButton toggles on it and Hide acts only when it is open. LateUpdate keeps
 * the list fully opaque, clears its sorting override and advances its animation by unscaled time.
 */
using UnityEngine;
using UnityEngine.UI;

public class LanguageChoisePanel : Dropdown
{
    /// <summary>
    /// Static, so one value is shared by every panel; true means closed.
    /// </summary>
    public static bool _hided = true;
    
    private GameObject list;

    private string[] languages;

    public Text settedLanguageText;

    public Image settedLanguageImage;

    Canvas listCanvas;

    RectTransform listRectTransform;

    bool skipNextValue = false;

    float lastAlpha;
    
    public Animation anim;

    #region UNITY METHODS

    /// <summary>
    /// Dropdown calls this when opening. Options are refreshed first so the new list shows the
    /// current languages, and the list's components are cached for LateUpdate.
    /// </summary>
    protected override GameObject CreateDropdownList(GameObject template)
    {
        UpdateOptions();
        list = base.CreateDropdownList(template);
        anim = list.GetComponent<Animation>();
        listCanvas = list.GetComponent<Canvas>();
        listRectTransform = list.GetComponent<RectTransform>();
        return list;
    }

    /// <summary>
    /// Declared with new, so it hides Dropdown.Hide instead of overriding it: calls made through a
    /// Dropdown reference run the base method and leave the flag unchanged. The same holds for
    /// Show.
    /// </summary>
    public new void Hide()
    {
        if (_hided)
            return;
        base.Hide();
        _hided = true;
    }

    protected override void OnDisable()
    {
        Hide();
        base.OnDisable();
    }

    public new void Show()
    {
        base.Show();
        _hided = false;
    }

    /// <summary>
    /// In play mode the panel takes its own picks and starts inactive; in edit mode it is left as it is.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        if (!Application.isPlaying)
            return;
        onValueChanged.AddListener(Call);
        gameObject.SetActive(false);
    }
    #endregion
    void UpdateOptions()
    {
        // Options are cleared first, so with no LanguageController the dropdown ends up empty.
        options = new System.Collections.Generic.List<OptionData>();

        if (LanguageController.instance == null)
            return;

        if (languages == null)
            languages = LanguageController.instance.GetLanguages();

        int index = LanguageController.instance.GetIndexOfCurrentLanguage();

        for (int i = 0; i < languages.Length; i++)
        {
            options.Add(new OptionData(languages[i], LanguageController.instance.GetFlag(languages[i])));
        }

        // The value follows the current language without switching to it, so any other one picked is a change.
        skipNextValue = value != index;
        value = index;

        SetSettedLanguage();
    }

    void SetSettedLanguage()
    {
        // The current-language index is used in both GetLanguages and GetSupportedLanguages: index
        // 2 reads the third entry of each.
        int index = LanguageController.instance.GetIndexOfCurrentLanguage();
        if (languages == null)
            languages = LanguageController.instance.GetLanguages();
        
        settedLanguageText.text = languages[index];
        settedLanguageImage.sprite = LanguageController.instance.GetFlag(LanguageController.GetSupportedLanguages()[index]);
    }

    /// <summary>
    /// Opens the list when the shared flag says closed, otherwise closes it.
    /// </summary>
    public void ClickFromButton()
    {
        if (_hided)
            Show();
        else
            Hide();
    }


    void Call(int index)
    {
        if (skipNextValue)
        {
            skipNextValue = false;
            return;
        }
        LanguageController.SetLanguage(LanguageController.GetLanguageIndex(index));
        SetSettedLanguage();
        _hided = true;
    }

    void LateUpdate()
    {
        if (gameObject.activeSelf && list != null)
        {
            // Forces full opacity every frame, overriding the fade that Dropdown applies to the
            // list's CanvasGroup.
            list.GetComponent<CanvasGroup>().alpha = 1f;
            // With overrideSorting off, the list draws in its parent canvas's order.
            if (listCanvas.overrideSorting)
                listCanvas.overrideSorting = false;
        }
        if (anim != null)
            if (anim.isPlaying)
                anim[anim.clip.name].time += Time.unscaledDeltaTime; 
    }
}
