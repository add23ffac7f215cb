/*
 * Shows a price tag. It picks the gold or crystal background, writes the amount, and sets the
 * right padding and height for that currency.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CostPanelBehaviour : MonoBehaviour
{
    public Text Cost;
    public Image Background;
    public HorizontalLayoutGroup Layout;
    public RectTransform Transform;

    public Sprite GoldSprite;
    public Sprite CrystalSprite;

    public int GoldPadding;
    public int CrystalPadding;

    public int GoldHeight;
    public int CrystalHeight;

    public void Set(int value, BuyAbleItem.CurrencyType currency)
    {
        // A zero price hides the layout object, but the sprite, text and sizes below are still
        // applied.
        Layout.gameObject.SetActive(value != 0);
        int padding;
        int height;


        switch (currency)
        {
            case BuyAbleItem.CurrencyType.Gold:
                Background.sprite = GoldSprite;
                Cost.text = value.ToString();
                padding = GoldPadding;
                height = GoldHeight;
                break;
            case BuyAbleItem.CurrencyType.Crystal:
                Background.sprite = CrystalSprite;
                Cost.text = value.ToString();
                padding = CrystalPadding;
                height = CrystalHeight;
                break;
            // Real-money prices throw. An undefined enum value returns before the padding and size
            // are touched.
            case BuyAbleItem.CurrencyType.Real:
                throw new NotImplementedException();
            default:
                return;
        }

        var padMods = Layout.padding;
        padMods.right = padding;
        Layout.padding = padMods;

        // sizeDelta is a Vector2 struct, so the height is changed on a copy and assigned back.
        var sizeMods = Transform.sizeDelta;
        sizeMods.y = height;
        Transform.sizeDelta = sizeMods;
    }
}
