using UnityEngine;

public class DogArrow : MonoBehaviour {
public Transform dog;
public Vector3 offset;

	// Use this for initialization
	void OnEnable () {
		transform.position = dog.position+offset;
	}
	
	// Update is called once per frame
	void Update () {
		transform.position = dog.position+offset;
	}
}
