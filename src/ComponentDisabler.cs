/*
 * Empty behaviour: Start and Update have no body.
 */
using UnityEngine;

public class ComponentDisabler : MonoBehaviour {

	void Start () {
	    
	}
	
	void Update () {
	    
	}
}
