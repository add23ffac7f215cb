/*
 * Shows the reward count as text. The image field is not touched here.
 */
using UnityEngine;
using UnityEngine.UI;

public class RewardPanel : MonoBehaviour
{
    public Image image;
    public Text label;

    public void Init(int count)
    {
        label.text = count.ToString();
    }
}
