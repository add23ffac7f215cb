// Stand-in for the AppMetrica SDK's location value, written from the game's calls.
public class Coordinates
{
    public double Latitude { get; set; }
    public double Longitude { get; set; }
}
