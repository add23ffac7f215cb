/*
 * An empty component; IngameTutorial only toggles its GameObject's active state.
 */
using UnityEngine;

public class InventoryTutorialArrow : MonoBehaviour {
}
