/// <summary>
/// An object that saves and reloads its own state (SaveBehaviour looks for it).
/// </summary>
public interface ISaveObjectOnPause
{
    void NewSave();

    void Load();
}
