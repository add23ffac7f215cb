/*
 * Component whose only callback, OnDisable, has an empty body.
 */
using UnityEngine;

public class AlwaysPlaySound : MonoBehaviour {
    
	void OnDisable () {
	}

}
