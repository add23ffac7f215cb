/// <summary>
/// Anything whose health can be changed from outside (spikes hurt every Healthable in their trigger).
/// A negative value is damage.
/// </summary>
public interface Healthable
{
    void AddHealth(float value);
}
