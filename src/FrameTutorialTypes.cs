/*
 * Pages of the frame tutorial. The names are the sprite names under FrameTutorial/FrameSprites and
 * the suffixes of the UI.FrameTutorial.Name/Text localization keys.
 */
public enum FrameTutorialTypes
{
    NONE,
    MOVE,
    DIG,
    PARAMS,
    PARAM_FOOD,
    PARAM_BAG,
    PARAM_ENERGY,
    PARAM_FEAR,
    PARAM_HEALTH,
    ITEMS,
    USEABLE_ITEMS,
    COLLECTIONS,
    CHEST,
    ENEMIES,
    PORTAL
}
