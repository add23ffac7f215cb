/*
 * Switches the assigned GameObject off when Disable is called; null is ignored.
 */
using UnityEngine;

public class Disabler : MonoBehaviour {
public GameObject go; 


	public void Disable () {
		if(go!=null)go.SetActive(false);
	}
}
