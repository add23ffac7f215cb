/*
 * A settings sticker that slides in and out, and holds toggles that mute sound and music through
 * SoundsController.
 */
using UnityEngine;

public class SettingPanel : MonoBehaviour
{

    public Animation animation;

    private bool musicOn;
    private bool soundOn;
    public GameObject musicEnabled;
    public GameObject soundEnabled;

    private bool hided = true;

    public void OnButtonClick()
    {
        if (hided)
        {
            Show();
        }
        else
        {
            Hide();
        }
    }

	// Use this for initialization
	void Awake ()
	{
	    Hide();

        // soundEnabled and musicEnabled are active exactly while their channel is muted. soundOn
        // and musicOn hold the opposite, unmuted state.
        soundOn = SoundsController.instance.isMuted;
        soundEnabled.SetActive(soundOn);
        soundOn = !soundOn;
        musicOn = SoundsController.instance.isMutedMusic;
        musicEnabled.SetActive(musicOn);
        musicOn = !musicOn;

	}

    void Show()
    {
        hided = false;
        animation.Play("ShowSticker");
    }

    void Hide()
    {
        hided = true;
        animation.Play("HideSticker");
    }


    /// <summary>
    /// The indicator is set from the old state before flipping. So turning sound off shows the
    /// indicator and then mutes it.
    /// </summary>
    public void SoundClick()
    {
        soundEnabled.SetActive(soundOn);
        soundOn = !soundOn;
        SoundsController.instance.SetMuted(!soundOn);
    }

    public void MusicClick()
    {
        musicEnabled.SetActive(musicOn);
        musicOn = !musicOn;
        SoundsController.instance.SetMutedMusic(!musicOn);
    }
}
