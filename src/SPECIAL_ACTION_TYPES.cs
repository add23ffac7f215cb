/*
 * What a special offer (ActionBehaviour) gives besides its crystals: a wear item, energy, or
 * unlimited energy.
 */
public enum SPECIAL_ACTION_TYPES
{
    CRYSTAL_WEAR,
    ENERGY,
    UNLIM_ENERGY_CRYSTALS
}
