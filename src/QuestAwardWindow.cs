/*
 * Award window of grandma's location task: shows the task's award items with their counts; its
 * button gives them through TaskLocationController.GetAward and closes the window.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuestAwardWindow : MonoBehaviour
{
    public Image[] awardIcons;
    public Text[] awardCounts;

    private TaskLocationData task;

    public void ShowAsTask(TaskLocationData data)
    {
        task = data;
        AchievementWindowPanel.ShowAwards(data.award, awardIcons, awardCounts);

        gameObject.SetActive(true);
        SoundsController.instance.PlaySoundUI(AudioTypes.GET_REWARD, 0f);
        UIEvents.OnWindowShow.Call(gameObject);
    }

    /// <summary>
    /// Award button.
    /// </summary>
    public void TakeAward()
    {
        if (task == null)
            return;
        task = null;
        Singleton<TaskLocationController>.Instance.GetAward();
        SoundsController.instance.PlaySound(AudioTypes.COLLECTION_COMPLETED);
        Hide();
    }

    public void Hide()
    {
        gameObject.SetActive(false);
        UIEvents.OnWindowHide.Call(gameObject);
    }
}
