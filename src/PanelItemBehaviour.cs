/*
 * Empty MonoBehaviour that adds no fields or behaviour to its object.
 */
using UnityEngine;

public class PanelItemBehaviour : MonoBehaviour
{
}
