/*
 * Runs a chain of day-gated location tasks, and only on main level 1. Init loads a stored record
 * under key 5500 for the current level. It picks the task whose day matches the stored day string,
 * or day 0 if none is stored, and restores that task's state. A task moves from NOT_STARTED or
 * WAIT_AVAILABLE to STARTED, then WAIT_AWARD, then COMPLETED, after which the next day's task is
 * chosen. Every transition goes through SetStateOfTask. That method shows or hides grandma, writes
 * the state and day into the record, marks it for Save and raises OnTaskLocationStateChange.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ExEvent;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class TaskLocationController : Singleton<TaskLocationController>
{
	public TaskLocationData[] datas;
	private DBParametrData currentDataParam;
	private TaskLocationData currentData;
	/// <summary>
	/// Set whenever the record is created or changed; Save writes the record only while this is
	/// true.
	/// </summary>
	private bool needSave;

	public GameObject stickerAvailable;
	public GameObject stickerinProgress;
	public GameObject stickerCompleted;
	public QuestAwardWindow windowAward;

	/// <summary>
	/// True only for the duration of Init, and passed along to SetActiveGrandma.
	/// </summary>
	private bool grandmaForce;

	public TaskLocationController()
	{
		Instance = this;
	}

	public GrandmaCharacterController grandma
	{
		get { return GrandmaCharacterController.Instance;}
	}

	[ExEventHandler(typeof(ApplicationEvents.OnLoad))]
	public void OnLoad(ApplicationEvents.OnLoad e)
	{
		Init();
	}

	public static bool IsTaskLocationsEnabled()
	{
		return LevelController.currentMainLevel == 1;
	}

	private void Init()
	{
		if (!IsTaskLocationsEnabled())
			return;
		grandmaForce = true;
		currentDataParam = DBController.Instance.GetParamData(SaveController.TASKLOCATION, LevelController.currentMainLevel);
		if (currentDataParam == null)
		{
			currentDataParam = new DBParametrData(SaveController.TASKLOCATION, LevelController.currentMainLevel);
			// Stored date at midnight is the base for unlock times: GetLeftTime adds the task's
			// day to it, so a day-2 task unlocks two midnights after the first run.
			currentDataParam.DateTimeValue = DateTime.Now.Date;
			needSave = true;
		}
		if (String.IsNullOrEmpty(currentDataParam.StringValue))
		{
			// An empty string means no task has been chosen yet, so the chain starts at the day-0
			// entry; FirstOrDefault yields null if no entry matches.
			currentData = datas.FirstOrDefault(data => data.day == 0);
		}
		else
		{
			// The string holds the current task's day as written by SetStateOfTask; Int32.Parse
			// throws FormatException if it is not an integer.
			int day = Int32.Parse(currentDataParam.StringValue);
			currentData = datas.FirstOrDefault(data => data.day == day);
		}
		switch (GetStateOfCurrentTask())
		{
			case TaskLocationState.NOT_STARTED:
				MakeAvailableTask();
				break;
			case TaskLocationState.STARTED:
				MakeStartedTask();
				break;
			case TaskLocationState.WAIT_AWARD:
				MakeCompleteTaskProgress();
				break;
			case TaskLocationState.COMPLETED:
				// A completed task is re-applied and then the next day's task is chosen
				// immediately.
				SetStateOfTask(TaskLocationState.COMPLETED);
				TryStartNewTask();
				break;
			// Waiting is re-checked rather than resumed, because the unlock time may have passed
			// while the game was closed.
			case TaskLocationState.WAIT_AVAILABLE:
				MakeAvailableTask();
				break;
		}
		grandmaForce = false;
	}

	public void Save()
	{
		if (needSave)
			DBController.Instance.AddObject(currentDataParam);
	}

	public TaskLocationState GetStateOfCurrentTask()
	{
		if (currentDataParam == null)
			return TaskLocationState.NOT_STARTED;
		return (TaskLocationState) currentDataParam.IntValue;
	}

	private void MakeAvailableTask()
	{
		// Zero or negative time left means the task is unlocked: the sticker appears and grandma
		// is shown via NOT_STARTED.
		if (GetLeftTime().TotalSeconds <= 0)
		{
			stickerAvailable.SetActive(true);
			SetStateOfTask(TaskLocationState.NOT_STARTED);
			return;
		}
		SetStateOfTask(TaskLocationState.WAIT_AVAILABLE);
		StartCoroutine(WaitNewTaskCoroutine());
	}

	/// <summary>
	/// The countdown is stopped on pause and started again on resume, so only one countdown
	/// coroutine runs at a time; StopAllCoroutines stops every coroutine on this component.
	/// </summary>
	private void OnApplicationPause(bool pause)
	{
		if (pause)
		{
			if (GetStateOfCurrentTask() == TaskLocationState.WAIT_AVAILABLE)
			{
				StopAllCoroutines();
			}
		}
		else
		{
			if (GetStateOfCurrentTask() == TaskLocationState.WAIT_AVAILABLE)
			{
				StartCoroutine(WaitNewTaskCoroutine());
			}
		}
	}

	private TimeSpan GetLeftTime()
	{
		// Example: base date midnight of day X and task day 3, at 23:00 on day X+2, leaves one
		// hour.
		return currentDataParam.DateTimeValue.AddDays(currentData.day) - DateTime.Now;
	}

	private System.Collections.IEnumerator WaitNewTaskCoroutine()
	{
		while (true)
		{
			TimeSpan time = GetLeftTime();
			// Polls once a minute until the last minute, then every second; realtime waits ignore
			// Time.timeScale. Example: 90 s left gives one 60 s wait, then thirty 1 s waits.
			if (time.TotalMinutes > 1)
			{
				yield return new WaitForSecondsRealtime(60);
			}
			else if (time.TotalSeconds > 0)
			{
				yield return new WaitForSecondsRealtime(1);
			}
			else
			{
				break;
			}
		}
		// Time has run out here, so MakeAvailableTask takes its unlocked branch.
		MakeAvailableTask();
	}

	public void MakeStartedTask()
	{
		stickerAvailable.SetActive(false);
		stickerinProgress.SetActive(true);
		SetStateOfTask(TaskLocationState.STARTED);
	}

	private void MakeCompleteTaskProgress()
	{
		stickerinProgress.SetActive(false);
		stickerCompleted.SetActive(true);
		SetStateOfTask(TaskLocationState.WAIT_AWARD);
	}

	private void SetActiveGrandma(bool value, bool force)
	{
		if (grandma != null)
			grandma.gameObject.SetActive(value);
	}

	/// <summary>
	/// Every state change passes through here, so grandma visibility, the stored record and the
	/// event always stay in step.
	/// </summary>
	private void SetStateOfTask(TaskLocationState state)
	{
		switch (state)
		{
			case TaskLocationState.WAIT_AVAILABLE:
				SetActiveGrandma(false, grandmaForce);
				break;
			case TaskLocationState.NOT_STARTED:
				SetActiveGrandma(true, grandmaForce);
				break;
			case TaskLocationState.STARTED:
				SetActiveGrandma(false, grandmaForce);
				break;
			case TaskLocationState.WAIT_AWARD:
				SetActiveGrandma(true, grandmaForce);
				break;
			case TaskLocationState.COMPLETED:
				break;
			default:
				throw new ArgumentOutOfRangeException("state", state, null);
		}

		// Read before the record is overwritten so the event carries the previous state.
		TaskLocationState oldState = GetStateOfCurrentTask();
		if (currentDataParam == null)
		{
			currentDataParam = new DBParametrData(SaveController.TASKLOCATION, LevelController.currentMainLevel);
			// This path stores the full current time, while Init stores only the date.
			currentDataParam.DateTimeValue = DateTime.Now;
		}
		currentDataParam.IntValue = (int) state;
		if (currentData != null)
		{
			currentDataParam.StringValue = currentData.day.ToString();
		}
		needSave = true;
		TaskLocationEvents.OnTaskLocationStateChange.Call(oldState, state);
	}

	/// <summary>
	/// Opening the task either shows the award window, once the item has been collected, or marks
	/// the task as started.
	/// </summary>
	public void ShowTask()
	{
		if (GetStateOfCurrentTask() == TaskLocationState.WAIT_AWARD)
		{
			windowAward.ShowAsTask(currentData);
		}
		else
		{
			MakeStartedTask();
		}
	}

	public void GoToTaskLocation()
	{
		LevelController.Instance.GoToLocation(currentData.location);
	}

	public void OnGetTaskItem()
	{
		MakeCompleteTaskProgress();
	}

	/// <summary>
	/// Grants every award entry, hides the completed sticker, then advances the chain.
	/// </summary>
	public void GetAward()
	{
		foreach (var award in currentData.award)
		{
			award.item.OnGetByRoll(award.countSize, true, Vector2.zero);
		}
		stickerCompleted.SetActive(false);
		SetStateOfTask(TaskLocationState.COMPLETED);
		TryStartNewTask();
	}

	/// <summary>
	/// Takes the first entry in array order whose day exceeds the finished one, so datas needs
	/// ascending day order to advance one step at a time; if none is larger, the chain ends and the
	/// last task stays COMPLETED with grandma hidden.
	/// </summary>
	private void TryStartNewTask()
	{
		int oldDayQuest = currentData.day;
		foreach (var data in datas)
		{
			if (data.day > oldDayQuest)
			{
				currentData = data;
				MakeAvailableTask();
				break;
			}
		}
		if (GetStateOfCurrentTask() == TaskLocationState.COMPLETED)
		{
			SetActiveGrandma(false, grandmaForce);
		}
	}
}
