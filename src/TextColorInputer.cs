/*
 * Copies color onto the TextMesh whenever it differs from the last applied value.
 */
using UnityEngine;

public class TextColorInputer : MonoBehaviour
{
	public TextMesh text;
	public Color color;
	private Color oldColor;

	private void Update ()
	{
		if (oldColor != color)
		{
			oldColor = color;
			text.color = color;
		}
	}
}
