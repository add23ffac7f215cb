/*
 * Key of a TutorialArrowMagnet; a StickerTutorial with NONE keeps its arrow where it was placed.
 */
public enum TutorialArrowMagnetTypes
{
    NONE
}
