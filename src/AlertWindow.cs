/*
 * Shows a message popup with custom button text, using "In" and "Out" clips on the window and its
 * OK button.
 */
using UnityEngine;

using UnityEngine.UI;
using ExEvent;

public class AlertWindow : MonoBehaviour
{
    public Text messageText;
    public Text buttonText;

    public Animation animation;
    public Animation okButtonAnimation;

    public void ShowAndInitAsText(string text, string buttonText)
    {
        messageText.text = text;
        this.buttonText.text = buttonText;

        Show();
    }

    /// <summary>
    /// The button only hides the popup; the object stays active until Disable runs.
    /// </summary>
    public void Buy()
    {
        Hide();
    }

    void Show()
    {
        gameObject.SetActive(true);
        animation.Play("In");
        okButtonAnimation.Play("In");
    }

    /// <summary>
    /// Hide only plays the "Out" clips; Disable is the call that deactivates the object.
    /// </summary>
    public void Hide()
    {
        animation.Play("Out");
        okButtonAnimation.Play("Out");
    }


    public void Disable()
    {
        gameObject.SetActive(false);
    }
}
