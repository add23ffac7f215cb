/*
 * Fills one tutorial page with its title, body text and sprite, shrinking the body font for long
 * or Chinese text.
 */
using System;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

public class FrameTutorialWindowElement : MonoBehaviour {

	public Image image;
	public Text name;
	public Text text;

	public void Init(string name, string text, Sprite sprite) {
		// Longer texts are checked first: over 200 characters get size 96 and 141 to 200 get 120;
		// otherwise, for a Chinese culture, over 30 get 86 and the rest 100.
		if (text.Length > 200) {
			this.text.resizeTextForBestFit = false;
			this.text.fontSize = 96;
			this.text.verticalOverflow = VerticalWrapMode.Overflow;
		} else if (text.Length > 140) { 
			this.text.resizeTextForBestFit = false;
			this.text.fontSize = 120;
			this.text.verticalOverflow = VerticalWrapMode.Overflow;
		} else if (LanguageManager.Instance.CurrentlyLoadedCulture.englishName.Contains ("Chinese")) {
			this.text.resizeTextForBestFit = false;
			if (text.Length > 30) {
				this.text.fontSize = 86;
			} else {
				this.text.fontSize = 100;
			}
			this.text.verticalOverflow = VerticalWrapMode.Overflow;
		} 
		
		// Shorter non-Chinese texts keep the component's current settings, which on a pooled page
		// may be those left by an earlier Init.
		this.text.text = text;
		this.name.text = name;
		this.image.sprite = sprite;
		// Sizes the image to the sprite's own pixel size.
		this.image.SetNativeSize();
	}
}
