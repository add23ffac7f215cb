/*
 * Sets the panel title text, or hides the title object when the panel has no items.
 */
using UnityEngine;
using UnityEngine.UI;

public class CollectionPanelTitleBerhaviour : MonoBehaviour
{
    public GameObject Title;
    public Text TitleText;

    public void SetTile(string title)
    {
        TitleText.text = title;
    }

    public void Disable()
    {
        Title.SetActive(false);
    }
}
