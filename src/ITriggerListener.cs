/// <summary>
/// Receives player entry and exit from a TriggerBehaviour, with the trigger object's name.
/// </summary>
public interface ITriggerListener
{
    void Triggered(string name);
    void Detriggered(string name);
}
