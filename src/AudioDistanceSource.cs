/// <summary>
/// The stones' and thickets' sound as loud as the dog is near: the same part as the tractor's.
/// </summary>
public class AudioDistanceSource : PersonalCrutchableTractorAudioSource
{
}
