/*
 * Key of a TutorialArrowMagnet; a StickerTutorial with NONE keeps its arrow where it was placed.
 * DAILY_BONUS: the daily bonus chest, whose place on the surface is drawn anew.
 */
public enum TutorialArrowMagnetTypes
{
    NONE,
    DAILY_BONUS
}
