/*
 * Popup for a completed collection's reward, driving a Spine skeleton through In, Idol and Out.
 * InitAndShow shows the wear icon if that wear is not owned, or else the gold or crystal amount.
 * It then plays In and hooks StateOnEnd to End and Complete. When In ends, StateOnEnd switches to
 * looping Idol. TakeAward, accepted only during Idol, grants the reward, plays Out and marks the
 * shelf Awarded. When Out ends, the window is disabled.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CollectionAwardWindow : MonoBehaviour
{
    public GameObject goldImage;
    public GameObject crystalImage;
    public UnityEngine.UI.Text award;
    public UnityEngine.UI.Text title;
    private Collection collection;
    public Spine.Unity.SkeletonAnimation animation;
    private CollectionsShelf shelf;
    public ParticleSystem[] particles;
    public Animator animator;
    
    public List<string> slotsToDisable;
	public GameObject ItemRewardGo;
	public UnityEngine.UI.Image ItemRewardImage;

	void Start () {
        
	}

    void StateOnEnd(Spine.TrackEntry trackEntry)
    {
        
        // The end of Out closes the window.
        if (trackEntry.animation.name.Equals("Out"))
        {
            DisableWindow();
        }
        if (trackEntry.animation.name.Equals("In"))
        {
            animation.loop = true;
            animation.AnimationName = "Idol";
            animation.Initialize(true);
            // Initialize rebuilds the skeleton, so the listed slots' attachments are removed again
            // afterward.
            slotsToDisable.ForEach(s => animation.skeleton.FindSlot(s).attachment = null);
            
            animation.state.End += StateOnEnd;
            slotsToDisable.ForEach(s => animation.skeleton.FindSlot(s).attachment = null);
            animation.state.SetAnimation(trackEntry.TrackIndex, "Idol", true);
        }
    }
    
    void OnEnable()
    {
        for (int i = 0; i < particles.Length; i++)
        {
            particles[i].GetComponent<Renderer>().sortingLayerName = "Default";
        }
        
        SoundsController.instance.PlaySoundUI(AudioTypes.GET_REWARD);
    }

    void StateOnEvent(Spine.TrackEntry trackEntry, Spine.Event @event)
    {
        animation.state.Event += StateOnEvent;
        this.DisableWindow();
    }

    public void InitAndShow(Collection collection, CollectionsShelf shelf)
    {
        
        this.gameObject.SetActive(true);
        this.collection = collection;
        this.shelf = shelf;

        // Gold is chosen when crystalReward is 0 or less. For example, crystal 0 and money 500
        // show 500 with the gold image.
        bool isGold = collection.crystalReward <= 0;

		// A wear reward is shown only if the wear is not yet owned; an owned wear falls back to
		// the currency display.
		if (collection.wear != null && Singleton<WearController>.Instance.GetStateOfWear(this.collection.wear) == WearState.NotOwned)
		{
			award.gameObject.SetActive(false);
			goldImage.SetActive(false);
			crystalImage.SetActive(false);

			ItemRewardGo.SetActive(true);

			ItemRewardImage.sprite = collection.wear.icon;
			ItemRewardImage.GetComponent<UnityEngine.UI.AspectRatioFitter>().aspectRatio = ItemRewardImage.sprite.bounds.size.x / ItemRewardImage.sprite.bounds.size.y; 
		}
		else
		{
			award.text = (isGold ? collection.moneyReward : collection.crystalReward) + string.Empty;
			goldImage.SetActive(isGold);
			crystalImage.SetActive(!isGold);
			award.gameObject.SetActive(true);

			ItemRewardGo.SetActive(false);
		}
        
        animation.Initialize(true);
        slotsToDisable.ForEach(s => animation.skeleton.FindSlot(s).attachment = null);
        animation.AnimationName = null;
        animation.state.SetAnimation(0, "In", false);
        // Time is reset to 0 and one frame is applied, so In starts from its first pose at once.
        animation.state.GetCurrent(0).TrackTime = 0;
        animation.Update(Time.deltaTime);
        animation.state.End += StateOnEnd;
        animation.state.Complete += StateOnEnd;
        SoundsController.instance.PlaySound(AudioTypes.GET_REWARD);
    }

    public void ForceQuit()
    {
        this.DisableWindow();
    }
    
    public void DisableWindow()
    {
        animation.loop = false;
        animation.AnimationName = "In";
        // The current track is moved to its end before the object is deactivated.
        animation.state.GetCurrent(0).trackTime = animation.state.GetCurrent(0).Animation.Duration;
        this.gameObject.SetActive(false);
    }

    public void TakeAward()
    {
        // Taking the award is allowed only while Idol plays, so taps during In or Out do nothing.
        if ("Idol" != animation.AnimationName) return;
        collection.TakeReward();
        animation.Initialize(true);
        slotsToDisable.ForEach(s => animation.skeleton.FindSlot(s).attachment = null);
        animation.loop = false;
        animation.AnimationName = "Out";
        animation.state.End += StateOnEnd;
        animation.state.Complete += StateOnEnd;
        animator.Play("CloseTurnQuestWindow");
        animation.Update();
        // The shelf saves the Awarded state, because SetState saves by default.
        shelf.SetState(ShelfStates.Awarded);
        SoundsController.instance.PlaySound(AudioTypes.COLLECTION_COMPLETED);
    }
}
