/// <summary>
/// Location data that adds a generation template, a top offset and an in-ground flag.
/// </summary>
public class PreCreatedLocationData : AbstractLocationData
{
    public bool ingroundLocation = false;
    public GenerateTemplate template;
    public int TopOffset = 0;

}
