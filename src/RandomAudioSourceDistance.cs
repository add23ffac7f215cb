/// <summary>
/// The ground objects' sound as loud as the dog is near: the same part as the tractor's.
/// </summary>
public class RandomAudioSourceDistance : PersonalCrutchableTractorAudioSource
{
}
