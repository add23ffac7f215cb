/*
 * Plays the UI click sound on every click of the attached button, skipping it when no
 * SoundsController instance exists.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class ButtonClickSoundInvoker : MonoBehaviour
{
    private void Awake()
    {
        GetComponent<Button>().onClick.AddListener(Call);
    }

    private void Call()
    {
        if (SoundsController.instance != null)
        {
            SoundsController.instance.PlaySoundUI(AudioTypes.CLICK, 0f);
        }
    }
}
