/*
 * State of the roll wheel: the balls the player holds, whether the wheel was ever discovered
 * (the first ball found opens it), and when a video last gave a ball. GenerateSlotsContent fills the
 * wheel's slots for the dog's current level and picks the winning slot by the slots' probability
 * borders. Everything is kept in ROLLBALLS_COUNT (level 0): IntValue = balls, BoolValue = discovered,
 * DateTimeValue = last video.
 */
using System;
using System.Linq;
using ExEvent;
using UnityEngine;
using Random = UnityEngine.Random;

public class RollController : EventBehaviour
{
    public static RollController instance;

    /// <summary>
    /// Where items won on the wheel are dropped when the bag has no room.
    /// </summary>
    public static Vector2 itemsSpawnPlace;

    public SlotAllContentEntry[] slotsContent;
    public GameObject sticker;
    public float videoCooldownSeconds = 3600;

    public bool wasOpened;

    private int balls;
    private DateTime lastVideoTime = DateTime.MinValue;
    private SlotContentEntry[] lastContent;
    private DBParametrData data;
    private bool needSave;

    public RollController()
    {
        instance = this;
    }

    void Start()
    {
        itemsSpawnPlace = transform.position;
    }

    [ExEventHandler(typeof(ApplicationEvents.OnLoad))]
    public void OnLoad(ApplicationEvents.OnLoad e)
    {
        data = Singleton<DBController>.Instance.GetParamData(SaveController.ROLLBALLS_COUNT, 0);
        if (data != null)
        {
            balls = data.IntValue;
            wasOpened = data.BoolValue;
            lastVideoTime = data.DateTimeValue;
        }
        UpdateSticker();
    }

    public int GetBallsCount()
    {
        return balls;
    }

    public void OnGetBall()
    {
        balls++;
        wasOpened = true;
        needSave = true;
        UpdateSticker();
    }

    /// <summary>
    /// Spends one ball on a spin of the wheel.
    /// </summary>
    public void UseBall()
    {
        if (balls > 0)
            balls--;
        needSave = true;
        UpdateSticker();
    }

    public bool CanShowVideo()
    {
        return InGameAdController.IsReady()
            && (UnbiasedTime.UtcNow() - lastVideoTime).TotalSeconds >= videoCooldownSeconds;
    }

    public void OnShowVideoFinish()
    {
        lastVideoTime = UnbiasedTime.UtcNow();
        needSave = true;
    }

    public SlotContentEntry[] GenerateSlotsContent()
    {
        int level = Mathf.Max(0, UpgradeBehaviour.GetCurrentLevelOfDog());
        var content = new SlotContentEntry[slotsContent.Length];
        float roll = Random.value;
        int win = -1;
        for (int i = 0; i < slotsContent.Length; i++)
        {
            var all = slotsContent[i];
            var entry = new SlotContentEntry();
            if (all.itemsByLevel != null && all.itemsByLevel.Length > 0)
            {
                int index = Mathf.Min(level, all.itemsByLevel.Length - 1);
                entry.item = all.itemsByLevel[index];
                if (all.countByLevel != null && all.countByLevel.Length > 0)
                    entry.count = all.countByLevel[Mathf.Min(index, all.countByLevel.Length - 1)];
            }
            if (win < 0 && entry.item != null && roll >= all.winProbabilityMinBorder && roll < all.winProbabilityMaxBorder)
                win = i;
            content[i] = entry;
        }

        // When no border holds the roll, any slot with an item wins.
        if (win < 0)
        {
            var filled = Enumerable.Range(0, content.Length).Where(i => content[i].item != null).ToArray();
            if (filled.Length > 0)
                win = filled[Random.Range(0, filled.Length)];
        }
        if (win >= 0)
            content[win].itWillBeWin = true;

        lastContent = content;
        return content;
    }

    public int GetWinSlot()
    {
        if (lastContent == null)
            return 0;
        for (int i = 0; i < lastContent.Length; i++)
        {
            if (lastContent[i].itWillBeWin)
                return i;
        }
        return 0;
    }

    public void NewSave()
    {
        if (!needSave)
            return;
        if (data == null)
            data = new DBParametrData(SaveController.ROLLBALLS_COUNT, 0);
        data.IntValue = balls;
        data.BoolValue = wasOpened;
        data.DateTimeValue = lastVideoTime;
        Singleton<DBController>.Instance.AddObject<DBParametrData>(data);
        needSave = false;
    }

    private void UpdateSticker()
    {
        if (sticker != null)
            sticker.SetActive(balls > 0);
    }
}
