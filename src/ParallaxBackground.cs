/*
 * Hands the camera's moves to the background layers: each x delta that parallaxCamera reports
 * moves every ParallaxLayer under this object by its own factor.
 */
using UnityEngine;

public class ParallaxBackground : MonoBehaviour
{
	public ParallaxCamera parallaxCamera;

	private ParallaxLayer[] parallaxLayers;

	private void Start()
	{
		this.parallaxCamera.onCameraTranslate += this.Move;
		this.parallaxLayers = GetComponentsInChildren<ParallaxLayer>();
	}

	private void Move(float delta)
	{
		foreach (ParallaxLayer layer in this.parallaxLayers)
		{
			layer.Move(delta);
		}
	}
}
