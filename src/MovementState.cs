/// <summary>
/// State of the dog. NONE, Normal and Stay are other names of Idle: the dog only ever sets Idle,
/// while auto-eat waits for NONE, the triggers for Normal and the bag for Stay.
/// </summary>
public enum MovementState
{
    Idle = 0,
    NONE = Idle,
    Normal = Idle,
    Stay = Idle,
    Run,
    Climb,
    ClimbIdle,
    JumpDown,
    Dig,
    CancelDig,
    Fall
}
