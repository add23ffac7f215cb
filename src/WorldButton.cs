/*
 * A pooled on-screen action button. A trigger calls Init with a type, may then call InitAsChest,
 * InitAsGateButton or InitAsTunnelButton, and then calls Show. Show and Hide play the same clip
 * backward or forward, and the clip's speed records which way it last ran. An animation event at
 * the end of the clip calls OnEndTrigger, which hands the button back to the controller after a
 * hide. OnClick runs the action for the current type and then hides the button.
 */
using System;
using NorbeLor.Gates;
using NorbeLor.Tunnel;
using UnityEngine;
using UnityEngine.UI;

public class WorldButton : MonoBehaviour
{
    protected const string ANIMATION_NAME = "WorldButtonShow";

    public Image icon;
    public SmartLocalization.Editor.LocalizedText text;
    public Animation animation;

    private WorldButtonsTypes currentType;
    private Action OnHideAction;
    protected ChestBehaviour currentChest;
    private GateBehaviour gate;
    private TunnelBehaviour tunnel;

    private void Awake()
    {
        transform.position = new Vector3(transform.position.x + 0.1f, transform.position.y, transform.position.z);
    }

    void Start ()
	{
	  // Cancels the 0.1 shift made in Awake, so after Start the button is back at its placed x
	  // position.
	  transform.position = new Vector3(transform.position.x - 0.1f, transform.position.y, transform.position.z);
	}
	
    public void Init(WorldButtonsTypes type)
    {
        currentType = type;
        WorldButtonSettings settings = InterfaceController.instance.GetSettingsForType(type);
        // With no settings for this type, the button goes straight back to the controller and
        // keeps its previous text and icon.
        if (settings == null)
        {
            InterfaceController.instance.DisableWorldButton(this);
            return;
        }

        // Once every portal part is collected, the portal button reads Open instead of its
        // configured text.
        if (type == WorldButtonsTypes.PORTAL_SETPART && Singleton<PortalController>.Instance.AllPartsCollected())
        {
            text.SetKey("UI.WorldButtons.Open");
        }
        else
        {
            text.SetKey(settings.text);
        }

        icon.sprite = settings.icon;
        // Resizes the image to the new sprite's own pixel size, so icons of different sizes are
        // not stretched.
        icon.SetNativeSize();
    }

    public void Show()
    {
        // Plays the clip backward from its end, so a speed of -1 marks a button that is being
        // shown.
        animation[ANIMATION_NAME].speed = -1;
        animation[ANIMATION_NAME].time = animation[ANIMATION_NAME].length;
        animation.Play(ANIMATION_NAME);
    }

    public void Hide()
    {
        // Plays the clip forward from the start; a speed of 1 is the hiding state that OnClick and
        // OnEndTrigger check.
        animation[ANIMATION_NAME].speed = 1;
        animation[ANIMATION_NAME].time = 0;
        animation.Play(ANIMATION_NAME);
    }

    /// <summary>
    /// I call animation event for deactivate this buttons
    /// </summary>
    public void OnEndTrigger()
    {
        // Only a finished hide, marked by a speed of 1, disables the button and runs the hide
        // callback; a finished show leaves the button up.
        if (animation[ANIMATION_NAME].speed == 1)
        {
            InterfaceController.instance.DisableWorldButton(this);
            if (OnHideAction != null)
            {
                OnHideAction();
            }
        }
    }

    public void OnClick()
    {
        // Taps are ignored while the button is hiding or the item panel is open, so a hiding
        // button cannot fire its action again.
        if (animation[ANIMATION_NAME].speed == 1 || Singleton<InventoryItemsController>.Instance.itemPanelController.IsOpened())
        {
            return;
        }

        switch (currentType)
        {
            case WorldButtonsTypes.SELL:
                Singleton<BagController>.Instance.RemoveAllFromBag();
                break;
            case WorldButtonsTypes.SHOP:
                Singleton<NewShopController>.Instance.Show();
                break;
            case WorldButtonsTypes.ROLL:
                Singleton<RollWindowController>.Instance.Show();
                break;
            case WorldButtonsTypes.COLLECTIONS:
                Singleton<CollectionsWindow>.Instance.Open();
                break;
            case WorldButtonsTypes.PORTAL_SETPART:
                Singleton<PortalController>.Instance.OnTrigger();
                break;
            case WorldButtonsTypes.ACHIEVEMENTS:

                // On level 1 the achievements button shows the location task instead of the
                // achievement window.
                if (LevelController.currentLevel == 1)
                {
                    Singleton<TaskLocationController>.Instance.ShowTask();
                }
                else
                {
                    Singleton<AchievementWindow>.Instance.Show();
                } 
                
                break;
            case WorldButtonsTypes.COMICSES:
                Singleton<LevelChangeWindow>.Instance.Show();
                break;
            case WorldButtonsTypes.DAILY:
                DailyBonusController.instance.Open();
                break;
            case WorldButtonsTypes.TOP_CHEST:
                Singleton<ChestWindowController>.Instance.Show();
                break;
            case WorldButtonsTypes.UNDERGROUND_CHEST:
                // Needs InitAsChest to have been called first, just as GATE needs InitAsGateButton
                // and TUNNEL needs InitAsTunnelButton.
                currentChest.StartOpen();
                break;
            case WorldButtonsTypes.LOCATION_TASK_HOLE:
                Singleton<TaskLocationController>.Instance.GoToTaskLocation();
                break;
            case WorldButtonsTypes.GATE:
                gate.UseGate();
                break;
            case WorldButtonsTypes.TUNNEL:
                tunnel.OnProgressComplited();
                break;
        }

        // Every tap that passes the guard hides the button and registers an action with the
        // auto-sleep controller, whatever the type.
        Hide();
        VegetableAutoSleepController.instance.RegisterAction(true);
    }

    public void AddActionOnHide(Action action)
    {
        // A null action is ignored and any earlier callback stays; otherwise the new action
        // replaces it, because only one callback is kept.
        if (action == null)
        {
            return;
        }
        OnHideAction = action;
    }
    
    public void InitAsChest(ChestBehaviour chestBehaviour)
    {
        currentChest = chestBehaviour;
    }

    public void InitAsGateButton(GateBehaviour gate)
    {
        this.gate = gate;
    }

    public void InitAsTunnelButton(TunnelBehaviour tunnel)
    {
        this.tunnel = tunnel;
    }
}
