/*
 * One row of the achievement window: the current stage's task text, its progress, its award items
 * and, once the stage is COMPLETED, the button that takes the award. Init(stage, ...) binds the
 * row to a stage and Init(...) redraws the bound one; animate plays the row's animation and
 * instant sets the progress bar at once instead of filling it. The row also redraws itself when
 * its stage's progress changes or the stage completes.
 */
using System.Collections;
using ExEvent;
using UnityEngine;
using UnityEngine.UI;

public class AchievementWindowPanel : EventBehaviour
{
    public Text taskText;
    public Text progressText;
    public Image progressFill;
    public Image[] awardIcons;
    public Text[] awardCounts;
    public GameObject getAwardButton;
    public GameObject completedMark;
    public Animation panelAnimation;
    public float fillTime = 0.5f;

    private AchievementStage stage;

    public void Init(AchievementStage stage, bool animate, bool instant)
    {
        this.stage = stage;
        Init(animate, instant);
    }

    public void Init(bool animate, bool instant)
    {
        if (stage == null || stage.achievementData == null)
            return;

        taskText.text = stage.GetTaskText();

        var data = stage.achievementData;
        bool asBool = data.ShowAsBool || data.LowInsteadOfHightProgress;
        float value;
        if (stage.status != AchievementStageStatus.RUNNING)
            value = 1f;
        else if (asBool || stage.maxProgress <= 0)
            value = 0f;
        else
            value = Mathf.Clamp01(stage.progress / stage.maxProgress);

        if (progressText != null)
        {
            if (asBool)
                progressText.text = string.Empty;
            else
                progressText.text = (int)Mathf.Min(stage.progress, stage.maxProgress) + "/" + (int)stage.maxProgress;
        }

        SetAwards();

        if (getAwardButton != null)
            getAwardButton.SetActive(stage.status == AchievementStageStatus.COMPLETED);
        if (completedMark != null)
            completedMark.SetActive(stage.status == AchievementStageStatus.AWARDED);

        if (progressFill != null)
        {
            StopAllCoroutines();
            if (instant || !gameObject.activeInHierarchy)
                progressFill.fillAmount = value;
            else
                StartCoroutine(FillCoroutine(progressFill.fillAmount, value));
        }

        if (animate && panelAnimation != null && gameObject.activeInHierarchy)
            panelAnimation.Play();
    }

    private void SetAwards()
    {
        ShowAwards(stage.award, awardIcons, awardCounts);
    }

    /// <summary>
    /// Shows each award item's icon and count; the icons and counts beyond the awards are hidden.
    /// </summary>
    public static void ShowAwards(AchivementAwardEntry[] award, Image[] awardIcons, Text[] awardCounts)
    {
        for (int i = 0; i < awardIcons.Length; i++)
        {
            bool has = award != null && i < award.Length && award[i] != null && award[i].item != null;
            awardIcons[i].gameObject.SetActive(has);
            if (i < awardCounts.Length)
                awardCounts[i].gameObject.SetActive(has);
            if (!has)
                continue;

            var item = award[i].item;
            if (item is GoldAsGoods)
                awardIcons[i].sprite = (item as GoldAsGoods).GetIcon(award[i].countSize);
            else
                awardIcons[i].sprite = item.GetIcon();
            if (i < awardCounts.Length)
                awardCounts[i].text = award[i].countSize.ToString();
        }
    }

    IEnumerator FillCoroutine(float from, float to)
    {
        float time = 0f;
        while (time < fillTime)
        {
            time += Time.unscaledDeltaTime;
            progressFill.fillAmount = Mathf.Lerp(from, to, time / fillTime);
            yield return null;
        }
        progressFill.fillAmount = to;
    }

    /// <summary>
    /// Award button: asks AchievementsController to give the award of the completed stage.
    /// </summary>
    public void GetAward()
    {
        if (stage == null || stage.status != AchievementStageStatus.COMPLETED)
            return;
        SoundsController.instance.PlaySoundUI(AudioTypes.CLICK, 0f);
        AchievementEvents.OnClickGetAwardForAchievementStage.Call(stage);
    }

    [ExEventHandler(typeof(AchievementEvents.OnChangeAchievementStageData))]
    public void OnChangeAchievementStageData(AchievementEvents.OnChangeAchievementStageData e)
    {
        if (e.stage == stage)
            Init(false, false);
    }

    [ExEventHandler(typeof(AchievementEvents.OnCompleteAchievementStage))]
    public void OnCompleteAchievementStage(AchievementEvents.OnCompleteAchievementStage e)
    {
        if (e.stage == stage)
            Init(true, false);
    }
}
