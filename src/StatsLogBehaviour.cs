/*
 * Each frame shows the bar's value scaled by the upgrade maximum, cut to five characters, with the
 * maximum on the next line.
 */
using UnityEngine;
using UnityEngine.UI;

public class StatsLogBehaviour : MonoBehaviour {

    public Text text;
    public CircleBarBehaviour bar;
    public UpgradeWindowPanel upgrade;

    private void Update()
    {
        string str = (bar.Value * this.upgrade.GetMaxValue()).ToString();
        // Example: 1/3 × 100 prints "33.33333" and is cut to "33.33".
        if(str.Length > 5)
        {
            str = str.Substring(0, 5);
        }
        text.text = str + "\n" + this.upgrade.GetMaxValue();
    }
}
