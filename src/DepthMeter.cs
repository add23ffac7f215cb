/*
 * Drives an on-screen depth gauge from the dog's height. Each frame the depth is the dog's y
 * position minus 0.8; at or above the surface, or while the sleep controller reports sleeping, the
 * gauge fades out at two alpha units per second, and otherwise it fades back in. SetDepth then
 * chooses one of three bands by depth. From 0 to 10 only the circle moves. From 10 to 80 the scale
 * and counter strips scroll. From 80 up the strips stay fixed and the circle moves again.
 */
using UnityEngine;
using UnityEngine.UI;

public class DepthMeter : MonoBehaviour {
    public Transform dogTransform;
    public float offsetToGround;
    public RectTransform scalesTransform;
    public RectTransform countersTransform;
    private float scalesTransformH;
    private float countersTransformH;
    public VerticalLayoutGroup[] layouts;
    public LayoutElement[] elements;
    private Vector2 scalesPos;
    private Vector2 countersPos;
    private Vector2 circlePos;
    public RectTransform circle;
    public float PanelHeight;     //panel height;
    public float PanelHeightWithCircleOffset;
    public CanvasGroup canvas;

    private bool visible = true;

    void Start () {
	    // Forces a layout pass so the rect heights and positions read below are the laid-out ones.
	    // The layout components are then disabled, so they stop setting these children's positions
	    // and the anchoredPosition writes in SetDepth take effect.
	    Canvas.ForceUpdateCanvases();
        countersTransformH = countersTransform.rect.height;
        scalesTransformH = scalesTransform.rect.height;
        scalesPos = scalesTransform.anchoredPosition;
        countersPos = countersTransform.anchoredPosition;
        circlePos = circle.anchoredPosition;
        for (int i = 0; i < layouts.Length; i++) {
            layouts[i].enabled = false;
        }
        for (int i = 0; i < elements.Length; i++) {
            elements[i].enabled = false;
        }
    }
	
	void Update () {
        float depth = dogTransform.position.y;
        depth -= 0.8f;
        // Forcing alpha to 0 here is followed by the fade logic below in the same frame, so
        // underground the gauge starts fading back in from zero.
        if (InventoryItemsController.IsOpenedOnRightSideNow()) {
            canvas.alpha = 0;
        }
        if (depth>0||(Singleton<SleepController>.Instance!=null&&Singleton<SleepController>.Instance.IsSleeping)) {
            depth = 0;
            // Fades out while either the visible flag is still set or some alpha remains, then
            // clamps at 0. The fade-in branch mirrors this and clamps at 1.
            if (visible || canvas.alpha != 0) {
                canvas.alpha-=Time.deltaTime*2;
                if (canvas.alpha <= 0) {
                    canvas.alpha = 0;
                    visible = false;
                }
            }
        } else if(!visible || canvas.alpha != 1) {
            canvas.alpha += Time.deltaTime * 2;
            if (canvas.alpha >= 1) {
                visible = true;
                canvas.alpha = 1;
            }
        }

        SetDepth(Mathf.Abs(depth));
    }

    /// <summary>
    /// When the app is paused the gauge is hidden at once. It then fades back in through Update.
    /// </summary>
    void OnApplicationPause(bool pause) {
        if (pause) {
            canvas.alpha = 0;
            visible = false;
        }
    }

    private void SetDepth(float depth) {
        if (depth <= 10) {
            SetUpDepth(depth);
            return;
        }
        if (depth >= 80) {
            SetDownDepth(depth);
            return;
        }


        // The mapping is t = depth/90 − 1/9, which is 0 at depth 10. For example, depth 45 gives t
        // ≈ 0.389 of the scale height, and depth 80 gives 7/9. The circle is held at the centre
        // for this whole band.
        scalesPos.y = Mathf.Lerp(0, scalesTransformH, (depth / 90) - (1/9f));
        countersPos.y = scalesPos.y;
        circlePos.y = 0;

        scalesTransform.anchoredPosition = scalesPos;
        countersTransform.anchoredPosition = countersPos;
        circle.anchoredPosition = circlePos;

    }

    private void SetUpDepth(float depth) {
        scalesPos.y = 0;
        countersPos.y = 0;
        scalesTransform.anchoredPosition = scalesPos;
        countersTransform.anchoredPosition = countersPos;
        // The circle goes from half of PanelHeightWithCircleOffset at depth 0 down to 0 at depth
        // 10. For example, depth 5 puts it at a quarter of that offset height.
        circlePos.y = Mathf.Lerp(0, PanelHeightWithCircleOffset/2, 1f-(depth/10));
        circle.anchoredPosition = circlePos;
    }

    private void SetDownDepth(float depth) {
        // The strips are pinned at a fixed offset derived from the scale height and the two panel
        // heights.
        scalesPos.y = scalesTransformH + ((PanelHeight - PanelHeightWithCircleOffset) / 2) - PanelHeight;
        countersPos.y = scalesPos.y;
        scalesTransform.anchoredPosition = scalesPos;
        countersTransform.anchoredPosition = countersPos;
        // The circle drops from 0 at depth 80 to minus half of PanelHeightWithCircleOffset at
        // depth 90. Lerp clamps t, so it stays there at greater depths.
        circlePos.y = Mathf.Lerp(0, -PanelHeightWithCircleOffset / 2, (depth-80)/10);
        circle.anchoredPosition = circlePos;
    }

}
