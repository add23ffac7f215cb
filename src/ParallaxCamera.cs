/*
 * Each frame, checks this object's x. When it changes, it sends old minus new x to
 * onCameraTranslate and adds that to fullDelta, so moving right by 2 sends −2. Because the
 * tracking starts from 0, the first report covers the whole x.
 */
using UnityEngine;

public class ParallaxCamera : MonoBehaviour
{
	public delegate void ParallaxCameraDelegate(float deltaMovement);

	public ParallaxCameraDelegate onCameraTranslate;

	private float oldPosition;

	public float fullDelta;

	private float delta;

	private void Start()
	{
		this.oldPosition = 0f;
	}

	private void Update()
	{
		if (transform.position.x != this.oldPosition)
		{
			this.delta = this.oldPosition - transform.position.x;
			this.fullDelta += this.delta;
			if (this.onCameraTranslate != null)
			{
				this.onCameraTranslate(this.delta);
			}
			this.oldPosition = transform.position.x;
		}
	}
}
