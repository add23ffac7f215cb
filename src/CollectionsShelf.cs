/*
 * Shows one collection: its title state, its item icons and its award button. Init localizes the
 * name, fills the CollectionShelfItem array in order with each item's collected state, and then
 * checks completion. Shelf state is stored in CollectionController under the collection's GUID. A
 * stored state other than NotCompleted is applied without saving; otherwise completion is computed
 * from the items. SetState switches the three title objects. OnEnable starts the button animation
 * when the award button is active, and Update plays a scroll sound when the shelf crosses world y
 * 0.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;
using SmartLocalization.Editor;

public enum ShelfStates
{
    NotCompleted, Completed, Awarded
}

public class CollectionsShelf : MonoBehaviour
{
    public GameObject nameCompleted;
    public GameObject nameNotCompleted;
    public GameObject nameButton;
    public Text nameCompletedText;
    public Text nameNotCompletedText;
    public CollectionShelfItem[] items;
    public Collection collection;
    public Transform completedButton;
    private bool wasSounded = false;
    private float lastPos = 0;

    void Awake()
    {
        for (int i = 0; i < items.Count(); i++)
        {
            var rt = items[i].transform.GetChild(0).GetComponent<RectTransform>();
            // Each item's first child is set to 80 by 80.
            rt.sizeDelta = new Vector2(80, 80);
        }
    }

    public void TakeAward()
    {
        StopAllCoroutines();
        SoundsController.instance.PlaySoundUI(AudioTypes.CLICK);
        // The award window receives this shelf so its TakeAward can mark the shelf Awarded.
        Singleton<CollectionController>.Instance.awardWindow.InitAndShow(this.collection, this);
    }

    public void Init(Collection collection)
    {
        nameCompletedText.text = LanguageManager.Instance.GetTextValue(collection.Name);
        nameCompletedText.gameObject.AddComponent<LocalizedText>().SetKey(collection.Name);

        nameNotCompletedText.text = LanguageManager.Instance.GetTextValue(collection.Name);
        nameNotCompletedText.gameObject.AddComponent<LocalizedText>().SetKey(collection.Name);

        this.collection = collection;
        var collectionController = Singleton<CollectionController>.Instance;
        var items = Singleton<CollectionController>.Instance.GetCollectionItems(collection);
        int i = 0;
        // Items fill the array by index in the order returned, so the array must hold at least
        // that many.
        foreach (var item in items)
        {
            var isCollected = collectionController.IsItemCollected(item.GuidForObject.ItemGUIDString);
            this.items[i].Init(item);
            this.items[i].SetActive(isCollected);
            i++;
        }

        CheckCompleted(false);
    }

    public void CheckCompleted(bool withQuestCheck)
    {
        var collectionController = Singleton<CollectionController>.Instance;
        ShelfStates state = collectionController.ShelfStateses[collection.GetGuid().ItemGUIDString];
        if (state != ShelfStates.NotCompleted)
        {
            SetState(state, false);
            return;
        }
        // The shelf is complete only if every item is collected; the loop stops at the first one
        // that is not.
        bool completed = true;
        for (int i = 0; i < items.Length; i++)
        {
            if (!collectionController.IsItemCollected(items[i].item.GuidForObject.ItemGUIDString))
            {
                completed = false;
                break;
            }
        }   
        
        // The computed state is saved, since saveData defaults to true.
        SetState(completed ? ShelfStates.Completed : ShelfStates.NotCompleted);
    }

    void OnEnable()
    {
        if (nameButton.activeInHierarchy)
        {
            StartCoroutine(AwardAnim());
        }
    }

    public void SetState(ShelfStates state, bool saveData = true)
    {
        if (saveData)
        {
            Singleton<CollectionController>.Instance.SetShelftState(collection.GetGuid().ItemGUIDString, state);
        }
        switch (state)
        {
            case ShelfStates.NotCompleted:
                nameNotCompleted.SetActive(true);
                nameCompleted.SetActive(false);
                nameButton.SetActive(false);
                break;
            case ShelfStates.Completed:
                nameNotCompleted.SetActive(false);
                nameCompleted.SetActive(false);
                nameButton.SetActive(true);
                // GetChild throws when nameButton has no children, as after an earlier detach. The
                // error is swallowed and the previous completedButton is kept.
                try
                {
                    completedButton = nameButton.transform.GetChild(0);
                }
                catch (System.Exception)
                {
                    
                }
                // The button is moved beside nameButton, so AwardAnim can pulse it without it
                // turning with nameButton. For the same reason, Awarded must hide it separately.
                completedButton.SetParent(nameButton.transform.parent);
                 Singleton<CollectionController>.Instance.CheckAndEnableStickerIfItNeed();
                break;
            case ShelfStates.Awarded:
                nameNotCompleted.SetActive(false);
                nameCompleted.SetActive(true);
                nameButton.SetActive(false);
                if (completedButton != null)
                {
                    completedButton.gameObject.SetActive(false);
                }

                Singleton<CollectionController>.Instance.CheckAndEnableStickerIfItNeed();
                break;
        }
    }

    /// <summary>
    /// Each frame nameButton turns 1 degree, and completedButton's scale moves by 0.005 between
    /// about 0.9 and 1.1. For example, from 1.0 it passes 1.1 after about 20 frames, then starts
    /// shrinking.
    /// </summary>
    IEnumerator AwardAnim()
    {
        bool plus = true;
        while (true)
        {
            Vector3 rotation = nameButton.transform.localRotation.eulerAngles;
            rotation.z += 1f;
            nameButton.transform.localRotation = Quaternion.Euler(rotation);
            
            Vector3 scale = completedButton.localScale;
            if (plus)
            {
                if (completedButton.localScale.x < 1.1f)
                {
                    scale.x += 0.005f;
                    scale.y += 0.005f;
                }
                else
                {
                    plus = false;
                }
            }
            else
            {
                if (completedButton.localScale.x > 0.9f)
                {
                    scale.x -= 0.005f;
                    scale.y -= 0.005f;
                }
                else
                {
                    plus = true;
                }
            }

            completedButton.localScale = scale;

            yield return 0;
        }
    }

    void Update()
    {
        float val = this.transform.position.y;
        // The sound plays on a frame where world y changes sign. A value of exactly 0 on either
        // frame does not count.
        if ((lastPos > 0 && val < 0) || (lastPos < 0 && val > 0))
        {
            if (!wasSounded)
            {
                SoundsController.instance.PlaySound(AudioTypes.SCROLL);
                wasSounded = true;
            }
        }
        else
        {
            wasSounded = false;
        }

        lastPos = val;
    }

    public void UpdateState()
    {
        // Re-applies the controller's current state without saving it again.
        this.SetState(Singleton<CollectionController>.Instance.GetCollectionState(this.collection), false);
    }
}
