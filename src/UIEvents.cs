/*
 * Window events. ShowWindow asks for the window with the given object name to open (raised by
 * WindowOpener, handled by InterfaceController). OnWindowShow and OnWindowHide carry the window's
 * game object and are raised when a window opens and after it has closed.
 */
using UnityEngine;
using ExEvent;

public class UIEvents
{
    public sealed class ShowWindow : BaseEvent
    {
        public ShowWindow(string window)
        {
            this.window = window;
        }

        public string window
        {
            get;
            private set;
        }

        public static void Call(string window)
        {
            BaseEvent.Call(new ShowWindow(window));
        }
    }

    public sealed class OnWindowShow : BaseEvent
    {
        public OnWindowShow(GameObject type)
        {
            this.type = type;
        }

        public GameObject type
        {
            get;
            private set;
        }

        public static void Call(GameObject type)
        {
            BaseEvent.Call(new OnWindowShow(type));
        }
    }

    /// <summary>
    /// Raised once the window is no longer counted as opened, so handlers can check
    /// InterfaceController.IsAnyWindowsOpened for what is left.
    /// </summary>
    public sealed class OnWindowHide : BaseEvent
    {
        public OnWindowHide(GameObject type)
        {
            this.type = type;
        }

        public GameObject type
        {
            get;
            private set;
        }

        public static void Call(GameObject type)
        {
            BaseEvent.Call(new OnWindowHide(type));
        }
    }
}
