public interface IBuyAble
{
    void OnBuy();

    void OnActivate();

    void OnDeactivate();
}
