/*
 * Entry in the language dropdown list. It shows its selected indicator when its position matches
 * the current language, and on toggle it marks the shared panel flag closed and plays a click.
 */
using UnityEngine;
using UnityEngine.UI;

public class LanguageChoisePanelElement : MonoBehaviour
{
    public LanguageChoisePanel panel;

    public GameObject choisedIndicator;
    #region UNITY METHODS

    public void Start()
    {
        // Counts the preceding siblings, then subtracts one so the first child is skipped. For
        // example, the third child maps to language index 1.
        int index = 0;
        foreach (Transform tr in transform.parent)
        {
            if (tr == transform)
                break;
            index++;
        }
        index--;

        choisedIndicator.SetActive(LanguageController.instance.GetIndexOfCurrentLanguage() == index);

        GetComponent<Toggle>().onValueChanged.AddListener(Call);
    }

    void Call(bool isOn)
    {
        LanguageChoisePanel._hided = true;
        SoundsController.instance.PlaySoundUI(AudioTypes.CLICK, 0f);
    }
    #endregion
    public void PlaySound()
    {
        
    }
}
