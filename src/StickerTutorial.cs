/*
 * Guides the player to stickers with arrows. On Start, unless a level tutorial is running, the
 * first sticker to arrive while FIRST_STICKER is not started takes the static slot and has
 * InterfaceController point the shared arrow at it. Opening that sticker finishes FIRST_STICKER
 * and hides the shared arrow. Opening any sticker then shows its own world and UI arrows, tinted
 * with arrowColors and, if its magnet type is registered, moved sideways to that magnet. OnClose
 * hides those own arrows again.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// For magnit tutorial
/// </summary>
public class StickerTutorial : MonoBehaviour
{
    public TutorialArrowMagnetTypes type = TutorialArrowMagnetTypes.NONE;

    public GameObject arrow;

    public BeaconFlagBehaviour uiArrow;

    public Color arrowColors;
    private Image arrowRenderer;
    private Image uiArrowRenderer;

    /// <summary>
    /// Static across all instances, so only one sticker plays the first-sticker role; only
    /// StartFirstStickerTutorial assigns it.
    /// </summary>
    private static StickerTutorial currentFirstTutorialSticker;

    void Start()
    {
        // The renderers are cached before the early return, so OnOpen can recolour the arrows even
        // when the first-sticker tutorial is skipped.
        this.arrowRenderer = this.arrow.transform.GetChild(0).GetComponent<Image>();
        this.uiArrowRenderer = this.uiArrow.transform.GetChild(0).GetComponent<Image>();

        if (LevelController.ISTutorialStarted() == true)
        {
            return;
        }
        StartFirstStickerTutorial();
    }

    void OnDisable()
    {
        // On leaving the scene the interface may be gone first, and its arrow with it.
        if (currentFirstTutorialSticker == this && InterfaceController.instance != null)
        {
            InterfaceController.instance.stickerTutorialArrow.gameObject.SetActive(false);
        }
    }

    void StartFirstStickerTutorial()
    {
        if (IngameTutorial.GetKey(IngameTutorialTypes.FIRST_STICKER) != IngameTutorialState.NOT_STARTED)
        {
            return;
        }
        if (currentFirstTutorialSticker != null)
        {
            return;
        }
        // Forces the UI layout to recalculate before the shared arrow is shown at this sticker.
        Canvas.ForceUpdateCanvases();
        InterfaceController.instance.ShowTutorialArrow(this);
        currentFirstTutorialSticker = this;
    }

    public void OnClose()
    {
        // Both arrows are hidden only when the world arrow is currently shown.
        if (this.arrow != null && this.arrow.activeInHierarchy == true)
        {
            this.arrow.SetActive(false);
            this.uiArrow.gameObject.SetActive(false);
        }
    }

    public void OnOpen()
    {
        if (currentFirstTutorialSticker == this)
        {
            IngameTutorial.SetKey(IngameTutorialTypes.FIRST_STICKER, IngameTutorialState.FINISHED);
            InterfaceController.instance.stickerTutorialArrow.gameObject.SetActive(false);
        }
        StartWorldStickerTutorial();
    }

    private void StartWorldStickerTutorial()
    {
        // Additive locations get no world or UI arrow.
        if (LevelController.currentLevelData.IsAdditiveLocation == true)
        {
            return;
        }
        this.arrowRenderer.color = this.arrowColors;
        this.uiArrowRenderer.color = this.arrowColors;

        this.arrow.SetActive(true);
        if (this.type != TutorialArrowMagnetTypes.NONE && TutorialArrowMagnet.dict.ContainsKey(this.type))
        {
            // Only x moves to the magnet; y and z stay. Example: a magnet at x = 10 with offsetX
            // 1.5 puts the arrow at x = 11.5.
            this.arrow.transform.position = new Vector3(TutorialArrowMagnet.dict[this.type].transform.position.x + TutorialArrowMagnet.dict[this.type].offsetX, this.arrow.transform.position.y, this.arrow.transform.position.z);
        }
        this.uiArrow.gameObject.SetActive(true);
    }
}
