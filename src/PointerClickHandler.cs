/*
 * Declares a component that only holds a private PointerBehaviour reference.
 */
using UnityEngine;

public class PointerClickHandler : MonoBehaviour {


    PointerBehaviour pointer;
}
