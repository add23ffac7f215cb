/// <summary>
/// An object placed on the map that can be picked back into the inventory while the dog stands
/// by it.
/// </summary>
public interface IReturableToBag
{
    void ReturnToBag();

    void OnTriggerOn();

    void OnTriggerOff();
}
