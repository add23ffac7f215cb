/*
 * Screen-edge arrow that points from the player toward a world object. Start moves it under the UI
 * arrow parent. Each frame, Update intersects the player-to-target segment with the four edges of
 * the main canvas. It parks the icon just inside the first edge hit and turns it along the
 * direction. When no edge is crossed, the target is on screen and the image is hidden.
 */
using UnityEngine;
using UnityEngine.UI;

public class BeaconFlagBehaviour : MonoBehaviour
{
	public RectTransform   ScreenCanvas;
	public GameObject      Parent;

	private RectTransform  selfRectTransform;
	private Image          selfImage;

    public float		   yOffset;
		
	private Vector3        toTargetPoint1;
	private Vector3        toTargetPoint2;

	private Vector3[]      corners = new Vector3[4];

	// Use this for initialization
	void Start()
	{
		if(Parent == null)
		{
			throw new System.NullReferenceException("Parent");
		}

        ScreenCanvas = InterfaceController.instance.mainUiCanvas.GetComponent<RectTransform>();

        transform.SetParent(InterfaceController.instance.uiArrowsParent);
        transform.localScale = new Vector3(1, 1, 1);

		selfRectTransform = GetComponent<RectTransform>();
		selfImage         = GetComponent<Image>();

		if(selfImage == null)
		{
			// When the root has no Image, the first child's Image is the one shown and hidden.
			selfImage = transform.GetChild(0).GetComponent<Image>();
		}
	}

    // Update is called once per frame
    void Update()
    {

        //Set Arrow		
        ScreenCanvas.GetWorldCorners(corners);
        toTargetPoint1 = Singleton<PlayerController>.Instance.transform.position;

		toTargetPoint2 = Parent.transform.position;
        toTargetPoint2.y += yOffset;

		Vector3 cross = Vector3.zero;

        // Определяем точку пересечения вектора куда надо ползти с рамкой видимости (канвас)
		for(int i = 0; i < 4; ++i)
		{
			Vector3 corner1 = corners[i];
			// GetWorldCorners yields bottom-left, top-left, top-right and bottom-right, and & 3
			// wraps index 3 back to 0. Edges 0 to 3 are therefore left, top, right and bottom.
			Vector3 corner2 = corners[(i + 1) & 3];

			cross = CrossPoint(corner1.x, corner2.x, toTargetPoint1.x, toTargetPoint2.x,
                               corner1.y, corner2.y, toTargetPoint1.y, toTargetPoint2.y);

			if (cross == Vector3.zero)
				continue;
            // Если же есть, что задействуем ее как положение UI
            gameObject.transform.position = cross;
            //Корректируем расположение иконки с учетом ее сторон, чтоб все границы были в экране
            Vector2 anchoredPosition = selfRectTransform.anchoredPosition;
            // Moves the icon inward by half its size from the edge it sits on, so the whole icon
            // stays on screen.
            switch (i)
            {
                case 0:
                    anchoredPosition.x += selfRectTransform.rect.width * 0.5f;
                    break;
                case 1:
                    anchoredPosition.y -= selfRectTransform.rect.height * 0.5f;
                    break;
                case 2:
                    anchoredPosition.x -= selfRectTransform.rect.width * 0.5f;
                    break;
                case 3:
                    anchoredPosition.y += selfRectTransform.rect.height * 0.5f;
                    break;
            }
            selfRectTransform.anchoredPosition = anchoredPosition;
            selfRectTransform.localPosition = new Vector3(selfRectTransform.localPosition.x, selfRectTransform.localPosition.y, 0);

            // Рассчитываем угол для поворота иконки, чтоб она по направлению вектора была
			Vector3 direction = toTargetPoint2 - toTargetPoint1;
			
			float sign = Vector3.Angle(direction, Vector3.right);
			float tSign = Vector3.Angle(direction, Vector3.up);
			
            // Vector3.Angle is unsigned (0..180). For downward directions, the steps below reduce
            // to 360 minus the angle. Example: direction (1, -1) is 45 degrees from right and 135
            // from up, so the arrow turns to 315 degrees.
            if (tSign <= 90)
			{
				selfRectTransform.localRotation = Quaternion.AngleAxis (sign, Vector3.forward);
			}
			else
			{
				sign += 180;
				sign -= (sign - 270) * 2;
				sign += 180;
				selfRectTransform.localRotation = Quaternion.AngleAxis (sign - 180 , Vector3.forward);
			}

			break;
		}

        //Если вектор не пересекает канвас, то скрываем иконку, показывая что и так в камере
        selfImage.enabled = cross != Vector3.zero;
	}

    // Рассчитываем точку пересаеиения векторов
    private Vector3 CrossPoint(float x1, float x2, float x3, float x4,
                               float y1, float y2, float y3, float y4)
	{
		// The denominator d is the 2D cross product of the two segment directions. Near zero the
		// segments are parallel, so |m| > 1000 (that is, |d| < 0.001) counts as no hit.
		float m = 1.0f / ((y4 - y3) * (x2 - x1) - (x4 - x3) * (y2 - y1));

		if(Mathf.Abs(m) > 1000f)
		{
			return Vector3.zero;
		}

		// ua is the position along the canvas edge and ub the position along the player-to-target
		// segment; both must lie in [0, 1]. Example: edge (0,0)-(0,10) and segment (-5,5)-(5,5)
		// give d = -100, ua = ub = 0.5 and the point (0,5).
		float ua = ((x4 - x3) * (y1 - y3) - (y4 - y3) * (x1 - x3)) * m;
		float ub = ((x2 - x1) * (y1 - y3) - (y2 - y1) * (x1 - x3)) * m;

		if(ua <= 1 && ua >= 0 && ub <= 1 && ub >= 0)
		{
			return new Vector3(x1 + ua * (x2 - x1), y1 + ua * (y2 - y1), 0);
		}
		else
		{
			return Vector3.zero;
		}
	}
}
