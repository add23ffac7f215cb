/// <summary>
/// Enemy behaviour states as an enum, numbered 0 to 9 in declared order.
/// </summary>
public enum EnemyState
{
    Sleep = 0,
    WakingUp,
    Follow,
    FollowToCell,
    AgressiveFollow,
    Bite,
    Dig,
    GoOut,
    GoToSleep,
    TestGo
}
