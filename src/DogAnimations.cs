/// <summary>
/// Animations of the dog. DontDig and DontDigDown are the side and the downward "can't dig".
/// </summary>
public enum DogAnimations
{
    Idle = 0,
    Dig = 1,
    DigDown = 2,
    JetPack = 3,
    FlyDown = 4,
    DontDig = 5,
    DontDigDown = 6,
    JumpDown,
    Death,
    EatIdle,
    FoodEnd,
    FoodIsComing
}
