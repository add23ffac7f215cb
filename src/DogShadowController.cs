/*
 * Shows the shadow object only while the tracked transform is at or above height 1. While the
 * shadow is shown, this object's y is pinned to a fixed height and its z to zero.
 */
using UnityEngine;

public class DogShadowController : MonoBehaviour 
{
	public Transform _cachedTransform;
	public GameObject shadowGO;

	void FixedUpdate()
	{	
		if(shadowGO.activeInHierarchy)
		{
			if(_cachedTransform.position.y<1.0f)
			{
				shadowGO.SetActive(false);
			}
		}

		if(!shadowGO.activeInHierarchy)
		{
			if(_cachedTransform.position.y>=1.0f)
			{
				shadowGO.SetActive(true);
			}
		}
	}



	// Update is called once per frame
	void Update () 
	{
		if(shadowGO.activeSelf)
		    transform.position = new Vector3(transform.position.x,1.123958F,0);
	}
}
