/// <summary>
/// Concrete location type that adds nothing to AbstractLocationData's fields.
/// </summary>
public class LocationData : AbstractLocationData { }
