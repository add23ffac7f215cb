/*
 * An empty MonoBehaviour with no members; it adds no behaviour to its object.
 */
using UnityEngine;

public class IngameTutorialArrow : MonoBehaviour {

	
}
