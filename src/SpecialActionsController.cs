/*
 * Runs the one-day weekly special offer from a stored record that holds the offer's start date, a
 * closed flag and the GUID of the featured wear item. On load, LoadWeek reads or creates that
 * record, shows or hides the store sticker, and starts a real-time polling coroutine. That
 * coroutine either rechecks when the start arrives or closes the offer one day after it. Closing,
 * a finished purchase or a new item choice only set a dirty flag, and the record reaches the
 * database when SaveStatic is called. Pausing the app stops the timers, and resuming reruns
 * LoadWeek.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using NorbeLor;
using UnityEngine.Events;

public class SpecialActionsController : Singleton<SpecialActionsController>
{
    public GameObject weekActionSticker;
    private DBParametrData weekActionData;
    /// <summary>
    /// Marks weekActionData as changed since the last Save; Save writes only when this is set.
    /// </summary>
    private bool needSaveWeekActionData = false;
    public ActionBehaviour weekActionBehaviour;
    WearBehaviour weekActionWear;
    /// <summary>
    /// End of the countdown returned by GetTimerTime; stays null until ShowWeekAction runs.
    /// </summary>
    private DateTime? timeEndTime;

    public SpecialActionsController() : base()
    {
        // Registers the singleton as soon as the component is constructed.
        Singleton<SpecialActionsController>.Instance = this;
    }

    [ExEvent.ExEventHandler(typeof(ApplicationEvents.InitByLocation))]
    public void InitByLocation(ApplicationEvents.InitByLocation e)
    {
        if (LevelController.ISTutorialStarted())
        {
            Singleton<SpecialActionsController>.Instance = null;
            Destroy(gameObject);
        }
    }

    void OnStartWaitPushes()
    {
    }

    void OnEnable()
    {
        PushNotifyController.OnStartWaitPushes += OnStartWaitPushes;
    }

    void OnDisable()
    {
        PushNotifyController.OnStartWaitPushes -= OnStartWaitPushes;
    }

    [ExEvent.ExEventHandler(typeof(ApplicationEvents.OnLoad))]
    public void OnLoad(ApplicationEvents.OnLoad e)
    {
        LoadWeek();
    }

    public static void SaveStatic()
    {
        // Does nothing when no controller exists, for example after InitByLocation destroyed it in the tutorial.
        if (Singleton<SpecialActionsController>.Instance == null)
            return;
        Singleton<SpecialActionsController>.Instance.Save();
    }

    void Save()
    {
        if (needSaveWeekActionData && weekActionData != null)
        {
            Singleton<DBController>.Instance.AddObject(weekActionData, false);
            needSaveWeekActionData = false;
        }
    }

    void LoadWeek()
    {
        // Reuses the record already in memory, so the database is read only on the first call.
        if (weekActionData == null)
        {
            weekActionData = Singleton<DBController>.Instance.GetParamData((int)ParametrType.SPECIAL_ACTION, (int)SpecialActionType.WEEK);
        }

        // First run: the offer starts at midnight seven days from now, and the new record must be
        // saved.
        if(weekActionData == null)
        {
            weekActionData = new DBParametrData((int)ParametrType.SPECIAL_ACTION, (int)SpecialActionType.WEEK);
            weekActionData.DateTimeValue = DateTime.Now.AddDays(7).Date;
            needSaveWeekActionData = true;
        }
        // BoolValue false means the offer is open or not started yet; CloseWeekAction and OnFinish
        // set it true.
        if(!weekActionData.BoolValue)
        {
            if(weekActionData.DateTimeValue <= DateTime.Now)
            {
                // The offer lasts one day from its start date. Example with start at day D 00:00:
                // at D 15:00 the date D is not past D+1, so the sticker shows and closing waits
                // for D+1 00:00; on day D+2 the offer closes at once.
                if(DateTime.Now.Date>weekActionData.DateTimeValue.AddDays(1))
                {
                    CloseWeekAction();
                }
                else
                {
                    weekActionSticker.SetActive(true);
                    // If this deadline has already passed, for example later on day D+1, the
                    // coroutine's loop is skipped and CloseWeekAction runs during StartCoroutine.
                    StartCoroutine(WaitCloseActionCoroutine(weekActionData.DateTimeValue.AddDays(1), CloseWeekAction));
                }
            }
            else
            {
                weekActionSticker.SetActive(false);
                // Not started yet: hide the sticker and rerun this check one second after the
                // start time.
                StartCoroutine(WaitCloseActionCoroutine(weekActionData.DateTimeValue.AddSeconds(1), LoadWeek));
            }
        }
        else
        {
            weekActionSticker.SetActive(false);
            if(weekActionData.DateTimeValue > DateTime.Now)
            {
                StartCoroutine(WaitCloseActionCoroutine(weekActionData.DateTimeValue.AddSeconds(1), LoadWeek));
            }
        }

    }

    void CloseWeekAction()
    {
        weekActionSticker.gameObject.SetActive(false);
        // Also hides the store popup when it is showing this offer, so an expired offer does not
        // stay on screen.
        if (Singleton<DonatPopup>.Instance.isActiveAndEnabled && Singleton<DonatPopup>.Instance.currentMode == DonatType.ACTION)
        {
            Singleton<DonatPopup>.Instance.Hide();
        }
        weekActionData.BoolValue = true;
        needSaveWeekActionData = true;
    }

    public void ShowWeekAction()
    {
        Singleton<DonatPopup>.Instance.ShowAsAction(weekActionBehaviour);
        // The countdown ends one day after the start, the same moment LoadWeek uses to close the
        // offer.
        timeEndTime = weekActionData.DateTimeValue.AddDays(1);
    }

    /// <summary>
    /// Returns the featured wear item and remembers its GUID in the record. A remembered item whose
    /// state is no longer LOCK is dropped, and a new one is requested from WearController; a new
    /// GUID marks the record dirty. Returns null when there is no record or WearController offers
    /// no item.
    /// </summary>
    public WearBehaviour GetWearForAction()
    {
        if(weekActionData == null)
        {
            Debug.LogException(new NullReferenceException("WeekActionData"));
            return null;
        }
        if(weekActionWear == null && !string.IsNullOrEmpty(weekActionData.StringValue))
        {
            weekActionWear = Singleton<WearController>.Instance.GetWearBehaviour(weekActionData.StringValue);
        }
        if(weekActionWear != null)
        {
            if (Singleton<WearController>.Instance.GetStateOfWear(weekActionWear.ItemGUID.ToString()) != WearState.LOCK)
            {
                weekActionData.StringValue = null;
                weekActionWear = null;
            }
        }
        if (weekActionWear == null)
        {
            weekActionWear = Singleton<WearController>.Instance.GetWearForAction();
            if(weekActionWear != null)
            {
                weekActionData.StringValue = weekActionWear.ItemGUID.ToString();
                needSaveWeekActionData = true;
            }
        }

        return weekActionWear;
    }

    public void OnFinish(string storeId, bool withEvent, bool isRestore)
    {
        // Purchases of other store items are ignored; a match completes the purchase and closes
        // the offer.
        if (weekActionBehaviour.storeID == storeId)
        {
            weekActionBehaviour.FinishBuy(withEvent);
            weekActionData.BoolValue = true;
            needSaveWeekActionData = true;
            weekActionSticker.gameObject.SetActive(false);
        }
    }

    public DateTime? GetTimerTime()
    {
        return timeEndTime;
    }

    /// <summary>
    /// Polls once per real-time second, so the time scale does not slow it; the callback runs once
    /// dateFinish is no longer in the future.
    /// </summary>
    IEnumerator WaitCloseActionCoroutine(DateTime dateFinish, UnityAction callback)
    {
        while (dateFinish > DateTime.Now)
            yield return new WaitForSecondsRealtime(1f);
        callback();
    }

    IEnumerator WaitOpenActionCoroutine(DateTime dateFinish, UnityAction callback)
    {
        while (dateFinish < DateTime.Now)
            yield return new WaitForSecondsRealtime(1f);
        callback();
    }

    void OnApplicationPause(bool value)
    {
        if (value)
        {
            // Drops every pending timer of this component; on resume LoadWeek recomputes them from
            // the current clock, catching up on time spent paused.
            StopAllCoroutines();
        }
        else
        {
            LoadWeek();
        }
    }
}
