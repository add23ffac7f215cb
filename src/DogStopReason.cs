/// <summary>
/// Three reasons for the dog to stop: Just, Sleep and Death.
/// </summary>
public enum DogStopReason
{
    Just,
    Sleep,
    Death
}
