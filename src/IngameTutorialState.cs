/*
 * Progress of one in-game tutorial. NOT_STARTED must stay 0: EnergyController and FoodController
 * compare the cast value with 0.
 */
public enum IngameTutorialState
{
    NOT_STARTED = 0,
    STARTED,
    SECOND_STAGE,
    THIRD_STAGE,
    FINISHED
}
