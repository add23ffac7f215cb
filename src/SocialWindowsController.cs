/*
 * Runs a queue of social prompts stored as a string of characters in PlayerPrefs under
 * "SocialQueue", with "123" as the default. Start counts game runs, drops finished entries and,
 * from the second run on, acts on the first character. A '2' starts a countdown that ends by
 * showing the sticker wired to the rate window, and a '3' runs OnShare. WindowSuccess removes the
 * front entry, WindowCancel moves it to the back, OnShare removes every '3' and OnNewVersionStart
 * puts a '2' in front, and each of them saves the queue.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

public class SocialWindowsController : MonoBehaviour
{ 
    public static bool IS_FB_OPENED = false;

    public bool _IS_SOCIAL_OPENED = false;

    public bool IS_SOCIAL_OPENED
    {
        get { return _IS_SOCIAL_OPENED; }
        set { _IS_SOCIAL_OPENED = value; }
    }

    public UniversalSocialWindow window;
    public static SocialWindowsController instance;
    public GameObject sticker;

    public System.Action onStickerClickAction;
  
    string queue;
    bool loaded = false;
    /// <summary>
    /// Set by WindowSuccess; for the rest of the session, WindowCancel then leaves the queue alone.
    /// </summary>
    bool goodToday = false;

    bool tenMinutesTimer = false;

    bool PushTenMinutesTimerEnabled = false;
    /// <summary>
    /// Seconds left on the countdown. On pause it is saved in minutes under "tenMinutes", which
    /// Start reads back as the next countdown length.
    /// </summary>
    float PushTenMinutesTimerCount = 0.0f;

	public void CheckShareFBAward()
	{
		// Grants the share reward item and FBSHARE achievement progress whenever no '3' remains,
		// including when the queue is empty. Start calls it on every run that reaches its end.
		if (string.IsNullOrEmpty(queue) || !queue.Contains("3"))
		{
			Singleton<WearController>.Instance.GetShareAwardItem();
            AchievementEvents.OnProgressAdd.Call(AchievementConditionTypes.FBSHARE, 1.0f);
        }
	}
    void Start () {
        loaded = true;
        instance = this;

		if (LevelController.ISTutorialStarted())
			return;

		// A missing key counts as -1, so the first run is stored as 0 and the new_run check below
		// then skips the prompts.
		int new_run = PlayerPrefs.HasKey("GameRun") ? PlayerPrefs.GetInt("GameRun") : -1;
       
        queue = PlayerPrefs.HasKey("SocialQueue") ? PlayerPrefs.GetString("SocialQueue") : "123";

		if (queue.Contains("1"))
			queue = queue.Replace("1", string.Empty);

		bool tenMinutes = PlayerPrefs.HasKey("tenMinutes");

        PlayerPrefs.SetInt("GameRun", ++new_run);

		bool PushEnabled = PlayerPrefs.HasKey("PushRemoteEnabled");
		bool PushTime = PlayerPrefs.HasKey("PushTryDateTime");

		if (queue.Length <= 0)
			return;

		if (queue.Contains("3"))
        {
            // A '3' is removed for good once the share wear is reported as sold.
            if (Singleton<WearController>.Instance.IsShareWearSolded())
            {
                queue = queue.Replace("3", string.Empty);
                PlayerPrefs.SetString("SocialQueue", queue);
                PlayerPrefs.Save();
            }
        }

       	if (queue.Length <= 0)
				return;

		if (new_run == 0)
			return;

		switch (queue[0])
        {
            case '1':
                break;

            case '2':
                tenMinutesTimer = true;
                StartCoroutine(PushTenMinutesTimer(tenMinutes ? PlayerPrefs.GetFloat("tenMinutes") : 10.0f, window.ShowAsRateWindow));
                break;

            case '3':
				{
                  
                    OnShare();
                }
                break;
          
            case ' ':
                {
                    // Drops a leading space from the in-memory queue only; the stored value is not
                    // rewritten here.
                    queue = queue.Remove(0, 1);
                }
                break;
        }

		CheckShareFBAward();
    }

    public void WindowCancel()
	{
		if(LevelController.ISTutorialStarted())
			return;
		if (goodToday)
            return;
        // Moves the front entry to the back, so "23" becomes "32"; this needs a non-empty queue.
        queue += queue[0];
        queue = queue.Remove(0, 1);
        PlayerPrefs.SetString("SocialQueue", queue);
        PlayerPrefs.Save();

        sticker.SetActive(false);
    }

	void OnApplicationPause(bool b)
	{
		if(LevelController.ISTutorialStarted())
			return;

		if(b)
		{
			
			if(tenMinutesTimer)
			{
				// Stores the remaining countdown in minutes; for example, 150 seconds left saves
				// 2.5.
				PlayerPrefs.SetFloat("tenMinutes", PushTenMinutesTimerCount / 60.0f);
				PlayerPrefs.Save();
			}
			
		} else
		{
		    if(IS_SOCIAL_OPENED)
            {
                StartCoroutine(DisableSocialBlock());
            }
		}
	}

    IEnumerator DisableSocialBlock()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        IS_SOCIAL_OPENED = false;
    }

    public void WindowSuccess()
	{
		if(LevelController.ISTutorialStarted())
			return;
		goodToday = true;
        queue = queue.Remove(0, 1);
        PlayerPrefs.SetString("SocialQueue", queue);
        PlayerPrefs.Save();
        
        sticker.SetActive(false);
    }

    public void OnStickerClick()
    {
		if(LevelController.ISTutorialStarted())
			return;
		if (ItemPanelController.blockAnything)
			return;
        if(onStickerClickAction != null)
            onStickerClickAction();
    }

    void SetTimer(float sec)
    {
        // Cuts the value to whole seconds and always formats it as minutes:seconds, so 599 shows
        // "09:59"; hours are left out of the text.
        sec = (int)sec;
        int minutes = (int)sec / 60;
        if (minutes != 0)
            sec = sec % 60;
        int hour = minutes / 60;
        if (hour != 0)
            minutes = minutes % 60;

        string secText = sec.ToString();
        string minText = minutes.ToString();

        if (secText.Length < 2)
            secText = "0" + secText;
        if (minText.Length < 2)
            minText = "0" + minutes;
        sticker.GetComponentInChildren<UnityEngine.UI.Text>(true).text = minText + ":" + secText;
    }

    IEnumerator PushTenMinutesTimer(float minutes, System.Action action)
    {
        PushTenMinutesTimerEnabled = true;
        PushTenMinutesTimerCount = 60.0f * minutes;

        while(true)
        {
            // Each tick subtracts a second before it displays and waits, so a 10 minute countdown
            // first shows "09:59" and ends after 600 waits.
            PushTenMinutesTimerCount -= 1.0f;
            SetTimer(PushTenMinutesTimerCount);

            yield return new WaitForSeconds(1.0f);

            if(PushTenMinutesTimerCount <= 0)
            {
                // At zero, the passed action becomes the sticker's click action, and the sticker
                // is shown only if that action is non-null.
                onStickerClickAction = action;
                if (onStickerClickAction != null)
                {
                    sticker.SetActive(true);
                    sticker.GetComponent<Animation>().Play("ShowButton");
                }
                bool tenMinutes = PlayerPrefs.HasKey("tenMinutes");
                if (!tenMinutes)
                {
                    PlayerPrefs.SetInt("tenMinutes", 1);
                    PlayerPrefs.Save();
                }
                break;
            }
        }

        PushTenMinutesTimerCount += 1.0f;
        PushTenMinutesTimerEnabled = false;
    }

    public void OnShare()
	{
		if(LevelController.ISTutorialStarted())
			return;

        if (!string.IsNullOrEmpty(queue))
        {
            // The sticker is hidden only when the share entry was at the front.
            if(queue[0] == '3')
                sticker.gameObject.SetActive(false);
            queue = queue.Replace("3", string.Empty);
            PlayerPrefs.SetString("SocialQueue", queue);
            PlayerPrefs.Save();
        }
    }

    public void OnNewVersionStart()
    {
		if(LevelController.ISTutorialStarted())
			return;

        if (queue == null || !queue.Contains("2"))
        {
            if (queue != null)
                queue = "2" + queue;
            else
                queue = "2";
            // If Start has not loaded the queue yet, a leading space is added as well; for
            // example, a null queue becomes " 2".
            if(!loaded)
            {
                queue = " " + queue;
            }
        }
        else
        {
            return;
        }

        PlayerPrefs.SetString("SocialQueue", queue);
        PlayerPrefs.Save();
    }
}
