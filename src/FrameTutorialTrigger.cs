using UnityEngine;

public class FrameTutorialTrigger : MonoBehaviour {

	public FrameTutorialTypes type;
}
