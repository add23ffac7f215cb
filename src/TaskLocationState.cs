/*
 * State of the current grandma task. Stored as an int in the task record (param 5500), where a new
 * record holds 0, so NOT_STARTED comes first.
 */
public enum TaskLocationState
{
    NOT_STARTED,
    WAIT_AVAILABLE,
    STARTED,
    WAIT_AWARD,
    COMPLETED
}
