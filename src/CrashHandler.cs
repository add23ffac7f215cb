/*
 * Start has an empty body, so the component does nothing.
 */
using UnityEngine;

public class CrashHandler : MonoBehaviour
{
	void Start()
	{
	}
}
