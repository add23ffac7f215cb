/*
 * A comics window button that replays its comic by index. It can be switched once into its enabled
 * look by turning preset objects on and off.
 */
using UnityEngine;

public class ComicsWindowsElement : MonoBehaviour
{
    public int comicsIndex;
    public GameObject[] enableOnEnable;
    public GameObject[] disableOnEnable;

    bool enabled;

    public void ClickButton()
    {
        ComicsController.instance.ShowComics(comicsIndex);
        
    }

    public void SetEnableState()
    {
        // The flag makes the switch happen only once per instance.
        if (enabled)
            return;
        enabled = true;
        foreach (GameObject go in enableOnEnable)
        {
            go.SetActive(true);
        }
        foreach (GameObject go in disableOnEnable)
        {
            go.SetActive(false);
        }
    }
}
