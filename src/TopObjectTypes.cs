/*
 * Category of a top decoration place (TopObjectPlace) and of a background object (BgObjectEntry).
 */
public enum TopObjectTypes
{
}
