/*
 * Draws a shake in a glass from layered sprite renderers. Reset hides every layer and resets the
 * ColorHelper, while DoColor, DoSirup and DoTopping each switch on the layers they need and pick
 * sprites. DoColor maps up to four color codes to one sprite index and a ColorHelper color; sirup
 * and topping indices select sprites directly.
 */
using UnityEngine;

public class Shake : MonoBehaviour 
{
	public SpriteRenderer shake;
	public SpriteRenderer glassFront;
	public SpriteRenderer glassBack;
	public SpriteRenderer sirupBottom;
	public SpriteRenderer sirupTop;
	public SpriteRenderer[] toppings;

	public Sprite[] normalShakeSprites;
	public Sprite[] milkShakeSprites;
	public Sprite[] bottomSirupSprites;
	public Sprite[] topSirupSprites;

	public Sprite milkSprite;

	public ColorHelper colorHelper;

	/// <summary>
	/// Each renderer is checked before it is turned off, and the color helper is reset as well.
	/// </summary>
	public void Reset()
	{
		if (shake.enabled)
			shake.enabled = false;
		if (glassFront.enabled)
			glassFront.enabled = false;
		if (glassBack.enabled)
			glassBack.enabled = false;
		if (sirupBottom.enabled)
			sirupBottom.enabled = false;
		if (sirupTop.enabled)
			sirupTop.enabled = false;
		
		foreach(SpriteRenderer st in toppings)
			if (st.enabled)
				st.enabled = false;

		colorHelper.ResetHelper ();
	}

	/// <summary>
	/// Codes 0-2 are colors, 3 picks the milk variant, and any other value (the default -1) is
	/// ignored. With value = sum of (code+1) + blends - 1: code 0 gives 0, code 2 gives 2, codes 0
	/// and 1 give 1+2+1-1 = 3, codes 1 and 2 give 5, and codes 0, 1 and 2 give 6.
	/// </summary>
	public void DoColor(int color1 = -1, int color2 = -1, int color3 = -1, int color4 = -1)
	{
		if (!glassFront.enabled)
			glassFront.enabled = true;
		if (!glassBack.enabled)
			glassBack.enabled = true;
		if (!shake.enabled)
			shake.enabled = true;

		int blends = -1;

		if (color1 >= 0 && color1 <= 2)
			blends++;
		if (color2 >= 0 && color2 <= 2)
			blends++;
		if (color3 >= 0 && color3 <= 2)
			blends++;
		if (color4 >= 0 && color4 <= 2)
			blends++;

		// No colors (-1) or one color (0) become 0; two or more become 1.
		blends = Mathf.Clamp (blends, 0, 1);

		int value = (color1 >= 0 && color1 <= 2 ? color1 + 1 : 0) +
					(color2 >= 0 && color2 <= 2 ? color2 + 1 : 0) +
					(color3 >= 0 && color3 <= 2 ? color3 + 1 : 0) +
					(color4 >= 0 && color4 <= 2 ? color4 + 1 : 0) +
					blends - 1;

		if (value != -1) {
			// Any code 3 switches to the milk sprite set, using the same index.
			if (color1 == 3 ||
				color2 == 3 ||
				color3 == 3 ||
				color4 == 3) {
				shake.sprite = milkShakeSprites [value];
				// Each index has its own ColorHelper code, and the milk set uses different codes
				// from the normal set.
				switch (value) {
				case 0:
					colorHelper.Color (7);
					break;
				case 1:
					colorHelper.Color (9);
					break;
				case 2:
					colorHelper.Color (8);
					break;
				case 3:
					colorHelper.Color (12);
					break;
				case 4:
					colorHelper.Color (10);
					break;
				case 5:
					colorHelper.Color (11);
					break;
				case 6:
					colorHelper.Color (13);
					break;
				}
			} else {
				shake.sprite = normalShakeSprites [value];
				switch (value) {
				case 0:
					colorHelper.Color (0);
					break;
				case 1:
					colorHelper.Color (2);
					break;
				case 2:
					colorHelper.Color (1);
					break;
				case 3:
					colorHelper.Color (5);
					break;
				case 4:
					colorHelper.Color (3);
					break;
				case 5:
					colorHelper.Color (4);
					break;
				case 6:
					colorHelper.Color (6);
					break;
				}
			}
		} else {
			// Reached when no code is in 0-2, whether or not a 3 was passed.
			shake.sprite = milkSprite;
			colorHelper.Color (14);
		}
	}

	public void DoSirup(int sirup)
	{
		if (!glassFront.enabled)
			glassFront.enabled = true;
		if (!glassBack.enabled)
			glassBack.enabled = true;
		
		if (!sirupBottom.enabled)
			sirupBottom.enabled = true;

		if (!sirupTop.enabled)
			sirupTop.enabled = true;

		// One index selects both sirup layers, so both arrays need an entry at it.
		sirupBottom.sprite = bottomSirupSprites [sirup];
		sirupTop.sprite = topSirupSprites [sirup];
	}

	public void DoTopping(int topping)
	{
		if (!toppings [topping].enabled)
			toppings [topping].enabled = true;

		// Every topping slot uses the current scenario's cream sprite.
		toppings [topping].sprite = GameControl.instance.actualScenario.creamSprite;
	}
}
