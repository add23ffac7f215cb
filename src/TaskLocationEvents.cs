/*
 * Event raised by SetStateOfTask on every task state change, carrying the previous and new state;
 * Call builds it and dispatches it through BaseEvent.Call.
 */
using ExEvent;

public class TaskLocationEvents
{

	public sealed class OnTaskLocationStateChange : BaseEvent
	{
		public OnTaskLocationStateChange(TaskLocationState oldValue, TaskLocationState newValue)
		{
			this.oldValue = oldValue;
			this.newValue = newValue;
		}

		public TaskLocationState oldValue { get; private set; }

		public TaskLocationState newValue { get; private set; }

		public static void Call(TaskLocationState oldValue, TaskLocationState newValue)
		{
			BaseEvent.Call(new OnTaskLocationStateChange(oldValue, newValue));
		}
	}

}
