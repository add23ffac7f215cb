/*
 * Marks the camera whose image is blurred behind the main menu. The blur itself is a rendering
 * pass of the engine; the menu only keeps a reference to this component.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class BlurEffect : MonoBehaviour
{
}
