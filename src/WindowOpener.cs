/*
 * Shows the window named in the inspector when Open is called, for example from a button click.
 */
using UnityEngine;

public class WindowOpener : MonoBehaviour
{
    public string window;

	public void Open () {
	    UIEvents.ShowWindow.Call(window);
	}
}
