/*
 * Places the active children on a ring around this object, the first at startAngle and the rest
 * spaced evenly (or by `step` degrees when it is set), counter-clockwise. Runs while enabled.
 */
using UnityEngine;

public class CircleLayoutGroup : MonoBehaviour
{
    public float radius = 100f;
    public float startAngle = 90f;
    public float step;

    void OnEnable()
    {
        Arrange();
    }

    void LateUpdate()
    {
        Arrange();
    }

    private void Arrange()
    {
        int count = 0;
        foreach (Transform child in transform)
        {
            if (child.gameObject.activeSelf)
                count++;
        }
        if (count == 0)
            return;
        float delta = step != 0f ? step : 360f / count;
        int i = 0;
        foreach (Transform child in transform)
        {
            if (!child.gameObject.activeSelf)
                continue;
            float angle = (startAngle + delta * i) * Mathf.Deg2Rad;
            child.localPosition = new Vector3(Mathf.Cos(angle) * radius, Mathf.Sin(angle) * radius, child.localPosition.z);
            i++;
        }
    }
}
