/*
 * Builds a vertical list of collection shelves and manages the window's open and close flow. Init
 * sorts the collections by indexInWindow and stacks a decor object followed by a shelf for each
 * one. Open may start a comic before showing the window. ContinueShow scrolls to the first
 * completed shelf and asks LightController to run the show transition, which ends in FinishShow.
 * Hide is guarded by isClosing and ends in FinishHide through LightController. OnDisable clears
 * isClosing again. The scaler's matchWidthOrHeight is 0 while the window is shown and 1 after it
 * has been hidden.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using System.Linq;

public class CollectionsWindow : AbstractWindow<CollectionsWindow>
{
    public Animation animator;

	public CollectionsShelf prefab;

	/// <summary>
	/// Filled in spawn order by SpawnShelf and read by OnCollectionUpdate, GetCompletedShelf and
	/// SetLoadedShelfs; it is never cleared, so each Init call appends another full set of shelves.
	/// </summary>
	public List<CollectionsShelf> shelfs = new List<CollectionsShelf>();
	public Transform shelfsParent;
	public GameObject[] decorBeforeShelf;
	public GameObject emptryDecor;
	public ScrollRect ScrollRect;
	public OnGroundCharacterController character;
	private bool isClosing = false;
	public CanvasScaler scaler;
    public VerticalLayoutGroup group;
    public Transform maskTransform;
    public RectTransform screenRect;

	public CollectionsWindow()
	{
		// Assigns the singleton from the constructor, so Instance is set as soon as the component
		// object is created rather than waiting for Awake.
		Singleton<CollectionsWindow>.Instance = this;
	}

	public void Init()
	{
	    List<Collection> collections = Singleton<CollectionController>.Instance.GetCollections().Keys.ToList();
        // Sorts ascending, so indexInWindow values 3, 1, 2 spawn in the order 1, 2, 3. The loop
        // index passed to SpawnShelf is the position after sorting, not indexInWindow itself.
        collections.Sort((first, second) => first.indexInWindow.CompareTo(second.indexInWindow));
		for (int i = 0; i < collections.Count; i++)
		{
			SpawnShelf(i, collections[i]);
		}
	}

	void SpawnShelf(int index, Collection collection)
	{
		// A designer-assigned decor is used only when the array reaches this index and the entry
		// is non-null; otherwise a fresh copy of the empty decor fills the gap. The assigned
		// object is reparented, not copied.
		if (decorBeforeShelf.Length > index && decorBeforeShelf[index] != null)
		{
			decorBeforeShelf[index].SetActive(true);
			decorBeforeShelf[index].transform.SetParent(shelfsParent);
			// Making each decor and then its shelf the last sibling keeps every decor directly
			// above its own shelf in the layout order.
			decorBeforeShelf[index].transform.SetAsLastSibling();
		}
		else
		{
			SpawnEmptyDecor();
		}
		GameObject shelfObject = Instantiate(prefab.gameObject);
		CollectionsShelf shelf = shelfObject.GetComponent<CollectionsShelf>();
		shelf.gameObject.SetActive(true);
		shelf.transform.SetParent(shelfsParent);
		shelf.transform.SetAsLastSibling();
		// SetParent keeps the world scale by default, so the local scale is reset to stop the
		// canvas scale from distorting the shelf.
		shelf.transform.localScale = Vector3.one;
		
		shelf.Init(collection);

		shelfs.Add(shelf);
	}

	void SpawnEmptyDecor()
	{
		GameObject decor = Instantiate(emptryDecor);
		decor.gameObject.SetActive(true);
		decor.transform.SetParent(shelfsParent);
		decor.transform.SetAsLastSibling();
	}

	protected override void OnForceClose()
	{
        // Any open award window is force-quit first, so it cannot stay on screen after the
        // collections window is gone.
        if (Singleton<CollectionController>.Instance.awardWindow.gameObject.activeInHierarchy)
        {
            Singleton<CollectionController>.Instance.awardWindow.ForceQuit();
        }
        base.OnForceClose();
	}

	//Сообщить о том что нужно обновить состояния
	public void OnCollectionUpdate(string guid, bool quest = false, bool fromLoad = false)
	{
		bool haveCompleted = Singleton<CollectionController>.Instance.HaveCollectionsCompleted();

        // Requires the GUID to resolve to a LocationItemData whose collection has a spawned shelf
        // and a matching shelf item; FirstOrDefault yields null otherwise, and the chained call
        // cannot complete.
        LocationItemData item = Singleton<ItemsController>.Instance.SearchByGUID(guid).GetComponent<LocationItemData>();
		shelfs.FirstOrDefault(shelf => shelf.collection == item.collection)
			.items.FirstOrDefault(shelfItem => shelfItem.item == item)
			.SetActive(true);
		// Completion is checked after the item is shown, so the newly activated item counts toward
		// it; quest is passed through unchanged.
		shelfs.FirstOrDefault(shelf => shelf.collection == item.collection).CheckCompleted(quest);
	}

	public void FinishShow()
	{
		gameObject.SetActive(true);
		// Callback for LightController.ShowCollectionWindow; FinishHide sets this back to 1.
		scaler.matchWidthOrHeight = 0f;
	}

	public void Close()
	{
		Hide();
		// The Out clip plays even when Hide returns early because a close is already in progress.
		animator.Play("Out");
	}

	public void Open()
	{
		// No window is shown while a comic is already active.
		if (ComicsController.IsComicsActive())
		{
			return;
		}
        // The branches are tested in order, so the comic in the second branch can only start once
        // the first condition fails, for example after the comics_2 key exists. Every path that
        // shows the window also marks the window music as opened.
        if (Singleton<CollectionController>.Instance.HaveCollectionsCompleted() && !PlayerPrefs.HasKey("comics_2"))
        {
            ComicsController.instance.ShowComics(1);
            Singleton<CollectionWindowMusic>.Instance.SetWindowOpened(true);
            Show();
        }
        else if (Singleton<CollectionController>.Instance.HaveAllCollectionsCompleted() && !PlayerPrefs.HasKey("comics_4"))
        {
            ComicsController.instance.ShowComics(3);
            Singleton<CollectionWindowMusic>.Instance.SetWindowOpened(true);
            Show();
        }
        else
        {
            Singleton<CollectionWindowMusic>.Instance.SetWindowOpened(true);
            Show();
        }
	}

	public override void OnDisable()
	{
		base.OnDisable();
		// Clearing the flag here lets the next Hide run after the window has been deactivated by
		// any route, including FinishHide.
		isClosing = false;
		Singleton<CollectionWindowMusic>.Instance.SetWindowOpened(false);
	}

	public override void Hide()
	{
		// Repeated Hide calls during one close are ignored until OnDisable clears isClosing, so
		// the click sound and the light transition run once.
		if (isClosing)
		{
			return;
		}
		isClosing = true;
		SoundsController.instance.PlaySoundUI(AudioTypes.CLICK, 0);
		Singleton<LightController>.Instance.HideCollectionWindow(FinishHide);
	}

	public void FinishHide()
	{
		gameObject.SetActive(false);
		scaler.matchWidthOrHeight = 1f;
        OnHide();
	}

	protected override void ContinueShow()
	{
		// The scroll target is chosen before the light transition starts, so the window appears
		// already positioned.
		CollectionsShelf completedShelf = GetCompletedShelf();

	    CenterOnChild(completedShelf == null ? null : completedShelf.GetComponent<RectTransform>());

		Singleton<LightController>.Instance.ShowCollectionWindow(FinishShow);
	}

	CollectionsShelf GetCompletedShelf()
	{
		CollectionsShelf shelf = null;
		for (int i = 0; i < shelfs.Count; i++)
		{
			// Uses activeSelf, so only the button's own active flag counts and not its parents'.
			// The first match in spawn order wins, and the result is null when no shelf qualifies.
			if (shelfs[i].completedButton != null && shelfs[i].completedButton.gameObject.activeSelf)
			{
				shelf = shelfs[i];
				break;
			}
		}
		return shelf;
	}

    void CenterOnChild(RectTransform child)
    {
		if (child == null)
		{
			// With no completed shelf, the scroll goes to the top (1 is the top for vertical
			// normalized position).
			ScrollRect.verticalNormalizedPosition = 1f;
			return;
		}
        float groupSize = group.GetComponent<RectTransform>().sizeDelta.y;
        float pos = -child.anchoredPosition.y;
        float diff = groupSize - pos;
        // This simplifies to the child's offset minus half the screen height. For example, with
        // groupSize 3000, screen 1000 and child y -1800: pos is 1800, diff is 1200, and y = 1500 +
        // 300 - 1000 + 500 = 1300.
        var position = new Vector2(0, groupSize / 2 + (groupSize / 2 - diff) - screenRect.sizeDelta.y + screenRect.sizeDelta.y / 2);

        if (position.y < 0) position.y = 0f;
        // Applied after the lower clamp, so this upper bound wins; for the example above it is
        // 2000 and 1300 is kept.
        if (position.y > groupSize - screenRect.sizeDelta.y)
        {
            position.y = groupSize - screenRect.sizeDelta.y;
        }
        // Moves the layout group itself instead of going through ScrollRect's normalized position.
        group.GetComponent<RectTransform>().anchoredPosition = position;
    }

	public void SetLoadedShelfs()
	{
		for(int i = 0; i<shelfs.Count; i++)
		{
			// Lets each shelf rebuild its own state, for example after saved data has been
			// applied.
			shelfs[i].UpdateState();
		}
	}
}
