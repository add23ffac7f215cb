/*
 * Runs a spinning wheel of reward slots that the player turns with a swipe, one roll ball per
 * spin. OnPointerUp turns a fast drag into a direction and a force. StartMove plans the spin, and
 * RotateCoroutine turns the circle frame by frame: first at constant speed through a planned extra
 * angle, then decelerating. The slot it stops on is shown on AwardScreen, and UpdateInfo refreshes
 * the balls and panels. isRotateNow blocks new spins, buying and hiding while a spin runs.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class RollWindowController : AbstractWindow<RollWindowController>
, IPointerDownHandler
, IPointerUpHandler
{
    #region I/O Field

    public Text ballCount;
    public GameObject ballIncenter;
    public Image ballIncenterImage;
    public Image ballIncenterImage2;

    /// <summary>
    /// These are parallel arrays indexed like content. Each must hold at least content.Length
    /// entries.
    /// </summary>
    public Image[] slots;
    public Text[] slotTexts;
    public AspectRatioFitter[] SlotsAspectRatioFitters;

    public RollAwardScreen AwardScreen;

    public RectTransform circle;
    public Animator closeButton;

    private int mMessageIndex;
    #endregion

    public int mMessageWidth = 200;
    public int mMessageHeight = 64;
    readonly Vector2 mXAxis = new Vector2(1, 0);
    readonly Vector2 mYAxis = new Vector2(0, 1);
    readonly string[] mMessage = new string[]
    {
        "", "Swipe Left", "Swipe Right", "Swipe Top", "Swipe Bottom"
    };
    
    /// <summary>
    /// A release counts as a swipe only if it is longer than mMinSwipeDist pixels and faster than
    /// mMinVelocity pixels per second.
    /// </summary>
    public float mMinSwipeDist = 50.0f;
    public float mMinVelocity = 2000.0f;
    /// <summary>
    /// Used both as the half-width in degrees of each swipe cone and as the width of one wheel
    /// sector, which gives 8 sectors.
    /// </summary>
    private const float mAngleRange = 45;
    private Vector2 mStartPosition;
    private float mSwipeStartTime;

    public RollWindowController()
    {
        Singleton<RollWindowController>.Instance = this;
    }


    /// <summary>
    /// Each swipe handler stores its message index, calls the empty OnSwipe hook, then forwards the
    /// direction and speed to StartMove.
    /// </summary>
    void OnSwipeLeft(bool directionLeft, float force)
    {
        mMessageIndex = 1;
        OnSwipe(1, directionLeft, force);
        StartMove(directionLeft, force);
    }

    void OnSwipeRight(bool directionLeft, float force)
    {
        mMessageIndex = 2;
        OnSwipe(2, directionLeft, force);
        StartMove(directionLeft, force);
    }

    void OnSwipeTop(bool directionLeft, float force)
    {
        mMessageIndex = 3;
        OnSwipe(3, directionLeft, force);
        StartMove(directionLeft, force);
    }

    void OnSwipeBottom(bool directionLeft, float force)
    {
        mMessageIndex = 4;
        OnSwipe(4, directionLeft, force);
        StartMove(directionLeft, force);
    }

    /// <summary>
    /// Record which half of the screen the press began in, so a straight swipe can be turned into a
    /// turning sense.
    /// </summary>
    private bool downXPositive = false;
    private bool downYPositive = false;

    #region Interface Implementations

    public void OnPointerDown(PointerEventData eventData)
    {
        mStartPosition = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        mSwipeStartTime = Time.time;
        
        downXPositive = eventData.position.x - Screen.width / 2f > 0;
        downYPositive = eventData.position.y - Screen.height / 2f > 0;
    }

    void OnSwipe(int MessageIndex, bool directionLeft, float force)
    {
    }

    public int winSlot;
    private bool isRotateNow;

    /// <summary>
    /// Does nothing without balls or during a spin. When direction is true, the circle turns toward
    /// lower z angles.
    /// </summary>
    public void StartMove(bool direction, float force)
    {
        if (canSwipe == false || isRotateNow == true)
        {
            return;
        }
        IngameTutorial.instance.OnRoll();
        if (force < 1200)
        {
            force = 1200;
        }
        // Dry run of the deceleration that RotateCoroutine plays later, to predict where the
        // circle would stop. With force 1200, K is about 133.3 and finalK about 53.3. Each step
        // subtracts 6.67 and turns tempForce/120 degrees. Below 800, K drops by 4 per step while
        // it is still above finalK.
        var K = force/9;
        float tempForce = force;
        var angle = circle.rotation.eulerAngles;
        var finalK = Math.Abs(K * 0.4f);
        while (tempForce > 0)
        {
            tempForce -= 0.05f * K;
            if (direction)
                angle.z -= tempForce * 0.05f / 6;
            else
                angle.z += tempForce * 0.05f / 6;
            if (tempForce < 800 && finalK < K)
            {
                K -= 4;
            }
        }
        // Adds 58 and folds the result into 0–360, the same mapping used for the real stop. That
        // makes (int)startAngle/45 the predicted sector, 0 to 7.
        float startAngle = angle.z;
        startAngle += 58;
        startAngle -= (int) (startAngle/360)*360;
        if ( startAngle < 0)
        {
            startAngle = 360 + startAngle;
        }
        // Adds whole sectors from the predicted sector to winSlot. For example, with direction
        // false, winSlot 5 and predicted sector 2, this is 135 degrees. With direction true it
        // becomes 360 minus that.
        float cheatAngle = (direction ? 360 - (winSlot - ((int) startAngle/mAngleRange))*mAngleRange : (winSlot - ((int) startAngle/mAngleRange))*mAngleRange);
        // Adds a random 10 to 44 degrees in the turning sense, since integer Range excludes 45. A
        // negative total is wrapped by adding 360.
        if (direction)
            cheatAngle += -UnityEngine.Random.Range(10, 45);
        else
            cheatAngle += UnityEngine.Random.Range(10, 45);
        if (cheatAngle < 0)
        {
            cheatAngle += 360;
        }

        StopAllCoroutines();
        StartCoroutine(RotateCoroutine(direction, force,cheatAngle));
    }

    private bool canSwipe;
    public Animator animator;
    bool isPlayingNow = false;
    bool isClosingNow = false;

    /// <summary>
    /// Plays the planned spin: constant speed through cheatAngle, then the simulated deceleration,
    /// then the award step. Slot counts stay hidden throughout.
    /// </summary>
    private IEnumerator RotateCoroutine(bool direction, float force, float cheatAngle)
    {
        SetActiveCounts(false);
        var K = force/9;
        isRotateNow = true;
        // Chooses a whole number of frames and a speed that covers cheatAngle exactly (both
        // constants equal 1/120). For example, cheatAngle 100 at force 1200 gives 10, so sec is 11
        // and each frame turns about 9.09 degrees.
        float sec = cheatAngle/(Mathf.Abs(force)*0.008333334f);
        sec = 1 + (int)sec;
        float newForce = cheatAngle / (sec * 0.008333334f);
        float cheatAngleCounter = 0;
        float angle1 = circle.rotation.eulerAngles.z;
        int soundSlot = (int) (angle1/mAngleRange);
        int soundSlotNew = (int) (angle1/mAngleRange);
        while (cheatAngleCounter < cheatAngle)
        {
            if (UnityEngine.Mathf.Approximately(cheatAngleCounter, cheatAngle))
                break;
            cheatAngleCounter += Mathf.Abs(newForce) * 0.05f / 6;
            var angle = circle.rotation.eulerAngles;
            if (direction)
                angle.z -= newForce*0.05f / 6;
            else
                angle.z += newForce*0.05f / 6;
            // A scroll sound plays each time z crosses into another 45-degree sector.
            soundSlotNew = (int)(angle.z/mAngleRange);
            if (soundSlotNew != soundSlot)
            {
                soundSlot = soundSlotNew;
                SoundsController.instance.PlaySoundUI(AudioTypes.SCROLL);
            }
            circle.rotation = UnityEngine.Quaternion.Euler(angle);
            yield return new WaitForEndOfFrame();
        }
        var finalK = Math.Abs(K * 0.4f);
        // Runs step for step like the loop in StartMove, so it ends near that prediction shifted
        // by cheatAngle.
        while (force > 0)
        {
            var angle = circle.rotation.eulerAngles;
            force -= 0.05f * K;
            if (direction)
                angle.z -= force * 0.05f / 6;
            else
                angle.z += force * 0.05f / 6;
            circle.rotation = UnityEngine.Quaternion.Euler(angle);
            if (force < 800 && finalK < K)
            {
                K -= 4;
            }
            
            soundSlotNew = (int)(angle.z/mAngleRange);
            if (soundSlotNew != soundSlot)
            {
                soundSlot = soundSlotNew;
                SoundsController.instance.PlaySoundUI(AudioTypes.SCROLL);
            }
            yield return new WaitForEndOfFrame();
        }
        float finalAngle = circle.rotation.eulerAngles.z;
        finalAngle += 58;
        finalAngle -= (int) (finalAngle/360)*360;
        if ( finalAngle < 0)
        {
            finalAngle = 360 + finalAngle;
        }
        // Finds the sector of the real stop using the same +58 mapping.
        int slot = ((int) finalAngle)/45;
        yield return StartCoroutine(RotateCoroutine(slot));
        if (content[winSlot].item == null)
        {
            AwardScreen.OnDisable();
        }
        UpdateInfo();
    }

    private void ShowSlotScale()
    {
    }

    /// <summary>
    /// Shows the stopped slot's icon and count; gold uses an icon that depends on the count. Then
    /// it restores the counts and clears isRotateNow.
    /// </summary>
    IEnumerator RotateCoroutine(int slot)
    {
        var slotObj = slots[slot].transform;
        yield return new WaitForEndOfFrame();
        if (content[slot].item != null)
        {
            if (content[slot].item is GoldAsGoods)
            {
                AwardScreen.Show((content[slot].item as GoldAsGoods).GetIcon(content[slot].count), content[slot].count);
            }
            else
            {
                AwardScreen.Show(content[slot].item.GetIcon(), content[slot].count);
            }
            
        }
        SetActiveCounts(true);
        isRotateNow = false;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // Swipe speed is the drag length in pixels divided by the time since OnPointerDown.
        float mSwipeTime = Time.time - mSwipeStartTime;

        var mEndPosition = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        var mSwipe = mEndPosition - mStartPosition;
        var mSwipeVelocity = mSwipe.magnitude / mSwipeTime;

        if (mSwipeVelocity > mMinVelocity && mSwipe.magnitude > mMinSwipeDist)
        {
            // if the swipe has enough velocity and enough distance
            mSwipe.Normalize();

            // The angle to the x axis comes from the dot product of unit vectors. Under 45 degrees
            // is right and over 135 is left; anything else is tested against the y axis.
            float mSwipeAngle = Vector2.Dot(mSwipe, mXAxis);
            mSwipeAngle = Mathf.Acos(mSwipeAngle) * Mathf.Rad2Deg;
            // Left-Right swipe
            if (mSwipeAngle < mAngleRange)
            {
                // A right swipe in the upper half and a left swipe in the lower half both pass
                // true, so they turn the wheel the same way.
                OnSwipeRight(downYPositive,mSwipeVelocity);
            }
            else if (180.0f - mSwipeAngle < mAngleRange)
            {
                OnSwipeLeft(!downYPositive, mSwipeVelocity);
            }
            else
            {
                // Top-Bottom swipe
                mSwipeAngle = Vector2.Dot(mSwipe, mYAxis);
                mSwipeAngle = Mathf.Acos(mSwipeAngle) * Mathf.Rad2Deg;
                if (mSwipeAngle < mAngleRange)
                {
                    OnSwipeTop(!downXPositive, mSwipeVelocity);
                }
                else if (180.0f - mSwipeAngle < mAngleRange)
                {
                    OnSwipeBottom(downXPositive, mSwipeVelocity);
                }
                else
                {
                    mMessageIndex = 0;
                }
            }
        }
    }

    #endregion

    protected override void ContinueShow()
    {
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Content and winSlot are generated only when content is empty, so the same wheel is kept
    /// across openings.
    /// </summary>
    public override void OnEnable()
    {
        base.OnEnable();
        if (content == null || content.Length == 0)
        {
            GenerateContent();
            UpdateWinSlot();
        }
        closeButton.Play("In");
        animator.Play("Show");
        UpdateInfo();
        SetActiveCounts(true);
    }

    /// <summary>
    /// Negative counts show as 0. With no balls, the ad panel appears if RollController allows a
    /// video; otherwise the buy panel appears.
    /// </summary>
    public void UpdateInfo()
    {
        var balls = RollController.instance.GetBallsCount();
        if (balls < 0)
        {
            balls = 0;
        }
        ballCount.text = balls.ToString();
        ballIncenter.SetActive(balls > 0);
        ballIncenterImage.enabled = balls > 0;
        ballIncenterImage2.enabled = balls > 0;
        this.canSwipe = balls > 0;
        panelBuy.SetActive(balls <= 0 && !RollController.instance.CanShowVideo());
        panelAd.SetActive(balls <= 0 && RollController.instance.CanShowVideo());
        panelCount.SetActive(balls > 0);
    }

    public void OnAnimationCheckpoint()
    {
        isPlayingNow = !isPlayingNow;
    }

    /// <summary>
    /// Immediate close. It stops the coroutines, clears the busy flags, closes the award screen and
    /// resets the slots to their 0.65 scale.
    /// </summary>
    protected override void OnForceClose()
    {
        base.OnForceClose();
        gameObject.SetActive(false);
        isPlayingNow = false;
        isRotateNow = false;
        AwardScreen.CloseWindow(true);
        foreach (var image in slots)
        {
            image.transform.localScale = new Vector3(0.65f,0.65f,1f);
        }
        
        StopAllCoroutines();
    }

    public override void OnDisable()
    {
        base.OnDisable();
        isClosingNow = false;
    }

    public void OnClose()
    {
        if (isClosingNow)
        {
            OnHide();
            gameObject.SetActive(false);
        }
    }

    public void Close()
    {
        Hide();
    }

    /// <summary>
    /// Refused during a spin. Otherwise it sets isClosingNow so that OnClose can later deactivate
    /// the window.
    /// </summary>
    public override void Hide()
    {
        if (isRotateNow == true)
        {
            return;
        }
        base.Hide();
        isClosingNow = true;
        closeButton.Play("Out");
        animator.Play("Hide");
    }

    public GameObject panelBuy;
    public GameObject panelCount;
    public GameObject panelAd;
    public SlotContentEntry[] content;
    /// <summary>
    /// Empty entries hide their slot and text. Filled slots get an icon, a count and an aspect
    /// ratio taken from the sprite bounds. A missing AspectRatioFitter is fetched from the slot and
    /// cached.
    /// </summary>
    public void GenerateContent()
    {
        content = RollController.instance.GenerateSlotsContent();
        for (int i = 0; i < content.Length; i++)
        {
            var item = content[i].item;
            if (item == null)
            {
                slots[i].gameObject.SetActive(false);
                slotTexts[i].text = string.Empty;
                continue;
            }
            slots[i].gameObject.SetActive(true);
            if (item is GoldAsGoods)
            {
                slots[i].sprite = (item as GoldAsGoods).GetIcon(content[i].count);
            }
            else
            {
                slots[i].sprite = item.GetIcon();
            }
            slots[i].transform.localScale = new Vector3(0.65f,0.65f,1f);
            slotTexts[i].text = content[i].count.ToString();
            if (SlotsAspectRatioFitters[i] == null)
            {
                SlotsAspectRatioFitters[i] = slots[i].GetComponent<AspectRatioFitter>();
            }
            SlotsAspectRatioFitters[i].aspectRatio = slots[i].sprite.bounds.size.x / slots[i].sprite.bounds.size.y;
        }
    }

    /// <summary>
    /// Counts show only for slots holding an item, and for none while value is false.
    /// </summary>
    private void SetActiveCounts(bool value)
    {
        for (int i = 0; i < content.Length; i++)
        {
            slotTexts[i].gameObject.SetActive(value ? content[i].item != null : false);
        }
    }

    public void UpdateWinSlot()
    {
        winSlot = RollController.instance.GetWinSlot();
    }

    /// <summary>
    /// Costs 2 crystals and is ignored during a spin. Without enough crystals, the DONAT popup
    /// opens instead.
    /// </summary>
    public void BuyRollBall()

    {
        if (isRotateNow == true)
        {
            return;
        }
        
        if (Singleton<CrystalController>.Instance.CanBuy(2))
        {
            Singleton<CrystalController>.Instance.AddCrystals(-2);
            RollController.instance.OnGetBall();
            AwardScreen.ShowAsGetBall();
            UpdateInfo();
        }
        else
        {
            Singleton<DonatPopup>.Instance.ForceShow(DonatType.DONAT);
        }
    }

    public void ShowAd()
    {
        if (RollController.instance.CanShowVideo())
        {
            InGameAdController.ShowAd(ResultCallback);
        }
    }

    /// <summary>
    /// Every ad result is reported with its Awarded flag. Only a finished ad records the video and
    /// grants one ball.
    /// </summary>
    private void ResultCallback(bool showResult)
    {
        var dict = new Hashtable();
        dict.Add("Awarded", showResult);
        GameCenterController.ReportEvent("VIDEO_SHOW", dict);
        if (showResult)
        {
            RollController.instance.OnShowVideoFinish();
            RollController.instance.OnGetBall();
            AwardScreen.ShowAsGetBall();
            UpdateInfo();
        }
    }
}
