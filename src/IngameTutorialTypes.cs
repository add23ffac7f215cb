/*
 * The in-game hint tutorials; each name is also the PlayerPrefs key set once it is finished.
 */
public enum IngameTutorialTypes
{
    MOVE,
    BAG,
    FOOD,
    FEAR,
    SLEEP,
    FIRST_STICKER,
    FIRST_COMICS
}
