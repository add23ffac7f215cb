/// <summary>
/// Enemy kinds as an enum, numbered 0 to 3 in declared order.
/// </summary>
public enum EnemiesTypes
{
    INCELLDIACTIVE = 0,
    SHELL,
    LINE,
    SHOOTER
}
