/*
 * Holds only inspector-assigned references (background images and sprites, a tick, two texts, a
 * currency image with two coin sprites); no behavior.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpecialEventDayPanel: MonoBehaviour
{
	public Image normalBackground;
	public Sprite normalBackgroundSprite;
	public Sprite collectedBackgroundSprite;
	public Image selectedBackground;
	public Image tick;
	public Text topText;
	public Text bottomText;
	public Image currency;
	public Sprite softCoin;
	public Sprite hardCoin;
}
