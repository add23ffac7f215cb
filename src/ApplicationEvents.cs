/*
 * Events of a location load, raised by LoadingScreen in this order: OnLoad once the save is open
 * (controllers read their saved values), InitByLocation once the location's map stands (objects
 * take their place in it), OnFinishLoad when every saved object is back and play can start.
 */
using ExEvent;

namespace ApplicationEvents
{
    public sealed class OnLoad : BaseEvent
    {
        public static void Call()
        {
            BaseEvent.Call(new OnLoad());
        }
    }

    public sealed class InitByLocation : BaseEvent
    {
        public static void Call()
        {
            BaseEvent.Call(new InitByLocation());
        }
    }

    public sealed class OnFinishLoad : BaseEvent
    {
        public static void Call()
        {
            BaseEvent.Call(new OnFinishLoad());
        }
    }
}
