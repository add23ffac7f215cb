/*
 * MonoBehaviour whose Start and Update bodies are both empty.
 */
using UnityEngine;

public class ActionInvoker : MonoBehaviour {
	void Start () {
        
	}
	
	void Update () {
	
	}

}
