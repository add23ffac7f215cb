/// <summary>
/// Unlimited energy offers: a week, a month, or for ever (EnergyController.OnBuyUnlimEnergy).
/// </summary>
public enum UnlimEnergyType
{
    WEEK,
    MONTH,
    MAX
}
