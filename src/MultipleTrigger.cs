/*
 * Opens the kennel stickers when the player enters this area and closes them when the player
 * leaves. Entry schedules DelayedOnTriggerEnter2D 0.15 s later. That method marks the player
 * inside and shows the stickers unless the dog is sleeping or dead. Exit clears the mark and hides
 * the stickers with a sound. isShowed makes Show and HideSound act only on a change. blocked, set
 * when the tutorial has started, makes Show a no-op. The sticker click handlers route to
 * resurrect, upgrade, wear shop, sleep and eat.
 */
using System.Collections.Generic;
using UnityEngine;
using ExEvent;

public class MultipleTrigger : Singleton<MultipleTrigger>
{
	public List<KennelSticker> Animators;
	private bool playerInside;
	public bool triggered;
	public bool blocked;
	/// <summary>
	/// Starts true, so ForceHide or HideSound must clear it before Show can open the stickers.
	/// </summary>
	public bool isShowed = true;

	public MultipleTrigger()
	{
		Instance = this;
	}

	protected override void Awake()
	{
		base.Awake();
		// Moves the object one unit right; Start moves it back, so it returns to its placed
		// position.
		transform.position = new Vector3(transform.position.x + 1, transform.position.y, transform.position.z);
	}

	private void Start()
	{
		transform.position = new Vector3(transform.position.x - 1, transform.position.y, transform.position.z);
	}

    [ExEventHandler(typeof(ApplicationEvents.OnFinishLoad))]
	public void OnFinishLoad(ApplicationEvents.OnFinishLoad e)
	{
		if (LevelController.ISTutorialStarted())
		{
			ForceHide();
			blocked = true;
		}
	}

	/// <summary>
	/// Deactivates the sticker objects directly, with no animation or sound, and clears isShowed.
	/// </summary>
	private void ForceHide()
	{
		isShowed = false;
		foreach (var animator in Animators)
		{
			if (animator != null)
				animator.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Reopens the stickers only if the player is still inside and alive.
	/// </summary>
	public void TryOpenAfterWindow()
	{
		if (triggered && DeathContoller.Instance.IsAlive)
		{
			Show();
		}
	}

	public virtual void OnTriggerEnter2D(Collider2D other)
	{
		if (CheckPlayer(other))
		{
			// The 0.15 s delay goes through Invoke by method name, so renaming
			// DelayedOnTriggerEnter2D breaks it silently.
			Invoke("DelayedOnTriggerEnter2D", 0.15f);
		}
	}

	private void DelayedOnTriggerEnter2D()
	{
		triggered = true;
		// triggered is set even while sleeping or dead, so TryOpenAfterWindow can open later.
		if (!SleepController.Instance.IsSleeping && DeathContoller.Instance.IsAlive)
		{
			Show();
			TutorialController.OnGoToKennel();
		}
	}

	private void OnApplicationPause(bool pause)
	{
		// Pausing closes the stickers instantly without sound.
		if (pause)
			ForceHide();
	}

	public virtual void OnTriggerExit2D(Collider2D other)
	{
		if (CheckPlayer(other))
		{
			CancelInvoke("DelayedOnTriggerEnter2D");
			triggered = false;
			HideSound();
		}
	}

	private bool CheckPlayer(Collider2D other)
	{
		playerInside = other != null && other.GetComponent<PlayerController>() != null;
		return playerInside;
	}

	public void Show()
	{
		if (blocked)
			return;
		if (isShowed)
			return;
		if (IngameTutorial.instance != null)
			IngameTutorial.instance.OnKennel();
		SoundsController.instance.PlaySound(AudioTypes.KENNEl_STICKERS_OPEN);
		isShowed = true;
		foreach (var animator in Animators)
		{
			if (animator != null)
				animator.Show();
		}
	}

	public void Hide()
	{
		// While ItemPanelController.blockAnything is set, Hide leaves the stickers open.
		if (ItemPanelController.blockAnything)
			return;
		HideSound();
	}

	/// <summary>
	/// soundPlay false closes the stickers silently; the tutorial hook still runs.
	/// </summary>
	public void HideSound(bool soundPlay = true)
	{
		if (!isShowed)
			return;
		if (IngameTutorial.instance != null)
			IngameTutorial.instance.OffKennel();
		if (soundPlay)
			SoundsController.instance.PlaySound(AudioTypes.KENNEL_STICKERS_CLOSE);
		isShowed = false;
		foreach (var animator in Animators)
		{
			if (animator != null)
				animator.Hide();
		}
	}

	public void OnClickHealthSticker()
	{
		DeathContoller.Instance.InstantRessurect();
	}

	public void OnClickUpgrade()
	{
		UpgradeWindow.Instance.Show();
	}

	public void OnClickWear()
	{
		WearShopController.Instance.Show();
	}

	public void OnClickSleep()
	{
		SleepController.Instance.SleepFromButton();
		VegetableAutoSleepController.instance.RegisterAction(false);
	}

	public void OnClickEat()
	{
		AutoEatController.Instance.StartEat();
		VegetableAutoSleepController.instance.RegisterAction(false);
	}
}
