/*
 * Shows up to three primary-color markers (red, blue, yellow) for a color index, either as UI
 * Images or as SpriteRenderers. Which set is used depends on whether the red Image is assigned.
 * Single colors show one marker at the middle anchor, and mixed colors show two or three at the
 * left, right and top anchors. Nothing shows unless Options.colorHelp is on. ExecuteInEditMode
 * together with the target and refresh fields lets the markers be previewed in the editor.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class ColorHelper : MonoBehaviour
{
	public Image red, blue, yellow;
	public Transform middle;
	public Transform left, right, top;
	public SpriteRenderer redSR, blueSR, yellowSR;
	/// <summary>
	/// target holds the color index used by the refresh preview, and refresh is a one-shot flag
	/// that Update clears.
	/// </summary>
	public int target;
	public bool refresh;

	/// <summary>
	/// Hides all three markers of whichever set is in use, chosen the same way as in Color.
	/// </summary>
	public void ResetHelper()
	{
		if(red != null)
		{
			if(red.enabled)
			{
				red.enabled = false;
			}
			if(blue.enabled)
			{
				blue.enabled = false;
			}
			if(yellow.enabled)
			{
				yellow.enabled = false;
			}
		}
		else
		{
			if(redSR.enabled)
			{
				redSR.enabled = false;
			}
			if(blueSR.enabled)
			{
				blueSR.enabled = false;
			}
			if(yellowSR.enabled)
			{
				yellowSR.enabled = false;
			}
		}
	}

	/// <summary>
	/// Entry point: with the option off the markers are hidden; otherwise the index goes to the
	/// Image or SpriteRenderer version.
	/// </summary>
	public void Color(int color)
	{
		if(!Options.colorHelp.content)
		{
			ResetHelper();
			return;
		}
		if(red != null)
		{
			ColorChange(color);
		}
		else
		{
			ColorChangeSR(color);
		}
	}

	/// <summary>
	/// Turns the index into an objective, then enables and places markers. Example: 4 becomes
	/// Green, so red is hidden, yellow sits at left and blue at right. An index outside 0 to 14,
	/// negatives included, stays White and hides all three.
	/// </summary>
	void ColorChange(int color)
	{
		QuestController.Objective objective = QuestController.Objective.White;
		switch(color)
		{
			case 0:
			objective = QuestController.Objective.Red;
			break;
			case 1:
			objective = QuestController.Objective.Yellow;
			break;
			case 2:
			objective = QuestController.Objective.Blue;
			break;
			case 3:
			objective = QuestController.Objective.Orange;
			break;
			case 4:
			objective = QuestController.Objective.Green;
			break;
			case 5:
			objective = QuestController.Objective.Purple;
			break;
			case 6:
			objective = QuestController.Objective.Brown;
			break;
			case 7:
			objective = QuestController.Objective.WhiteRed;
			break;
			case 8:
			objective = QuestController.Objective.WhiteYellow;
			break;
			case 9:
			objective = QuestController.Objective.WhiteBlue;
			break;
			case 10:
			objective = QuestController.Objective.WhiteOrange;
			break;
			case 11:
			objective = QuestController.Objective.WhiteGreen;
			break;
			case 12:
			objective = QuestController.Objective.WhitePurple;
			break;
			case 13:
			objective = QuestController.Objective.WhiteBrown;
			break;
			case 14:
			objective = QuestController.Objective.White;
			break;
		}
		// Each White-prefixed objective shows the same markers as its plain color.
		switch(objective)
		{
			case QuestController.Objective.White:
			red.enabled = false;
			blue.enabled = false;
			yellow.enabled = false;
			break;

			case QuestController.Objective.WhiteRed:
			case QuestController.Objective.Red:
			red.enabled = true;
			blue.enabled = false;
			yellow.enabled = false;
			red.transform.localPosition = middle.transform.localPosition;
			break;

			case QuestController.Objective.WhiteBlue:
			case QuestController.Objective.Blue:
			red.enabled = false;
			blue.enabled = true;
			yellow.enabled = false;
			blue.transform.localPosition = middle.transform.localPosition;
			break;

			case QuestController.Objective.WhiteYellow:
			case QuestController.Objective.Yellow:
			red.enabled = false;
			blue.enabled = false;
			yellow.enabled = true;
			yellow.transform.localPosition = middle.transform.localPosition;
			break;

			// Purple puts red at left and blue at right, and Orange puts yellow at left and red at
			// right.
			case QuestController.Objective.Purple:
			case QuestController.Objective.WhitePurple:
			red.enabled = true;
			blue.enabled = true;
			yellow.enabled = false;
			red.transform.localPosition = left.transform.localPosition;
			blue.transform.localPosition = right.transform.localPosition;
			break;

			case QuestController.Objective.Orange:
			case QuestController.Objective.WhiteOrange:
			red.enabled = true;
			blue.enabled = false;
			yellow.enabled = true;
			yellow.transform.localPosition = left.transform.localPosition;
			red.transform.localPosition = right.transform.localPosition;
			break;

			case QuestController.Objective.Green:
			case QuestController.Objective.WhiteGreen:
			red.enabled = false;
			blue.enabled = true;
			yellow.enabled = true;
			yellow.transform.localPosition = left.transform.localPosition;
			blue.transform.localPosition = right.transform.localPosition;
			break;

			// Brown needs all three: red at top, blue at right, yellow at left.
			case QuestController.Objective.Brown:
			case QuestController.Objective.WhiteBrown:
			red.enabled = true;
			blue.enabled = true;
			yellow.enabled = true;
			red.transform.localPosition = top.transform.localPosition;
			blue.transform.localPosition = right.transform.localPosition;
			yellow.transform.localPosition = left.transform.localPosition;
			break;
		}
	}

	/// <summary>
	/// Same index mapping and placement as ColorChange, applied to the SpriteRenderer markers.
	/// </summary>
	void ColorChangeSR(int color)
	{
		QuestController.Objective objective = QuestController.Objective.White;
		switch(color)
		{
			case 0:
			objective = QuestController.Objective.Red;
			break;
			case 1:
			objective = QuestController.Objective.Yellow;
			break;
			case 2:
			objective = QuestController.Objective.Blue;
			break;
			case 3:
			objective = QuestController.Objective.Orange;
			break;
			case 4:
			objective = QuestController.Objective.Green;
			break;
			case 5:
			objective = QuestController.Objective.Purple;
			break;
			case 6:
			objective = QuestController.Objective.Brown;
			break;
			case 7:
			objective = QuestController.Objective.WhiteRed;
			break;
			case 8:
			objective = QuestController.Objective.WhiteYellow;
			break;
			case 9:
			objective = QuestController.Objective.WhiteBlue;
			break;
			case 10:
			objective = QuestController.Objective.WhiteOrange;
			break;
			case 11:
			objective = QuestController.Objective.WhiteGreen;
			break;
			case 12:
			objective = QuestController.Objective.WhitePurple;
			break;
			case 13:
			objective = QuestController.Objective.WhiteBrown;
			break;
			case 14:
			objective = QuestController.Objective.White;
			break;
		}
		switch(objective)
		{
			case QuestController.Objective.White:
			redSR.enabled = false;
			blueSR.enabled = false;
			yellowSR.enabled = false;
			break;

			case QuestController.Objective.WhiteRed:
			case QuestController.Objective.Red:
			redSR.enabled = true;
			blueSR.enabled = false;
			yellowSR.enabled = false;
			redSR.transform.localPosition = middle.transform.localPosition;
			break;

			case QuestController.Objective.WhiteBlue:
			case QuestController.Objective.Blue:
			redSR.enabled = false;
			blueSR.enabled = true;
			yellowSR.enabled = false;
			blueSR.transform.localPosition = middle.transform.localPosition;
			break;

			case QuestController.Objective.WhiteYellow:
			case QuestController.Objective.Yellow:
			redSR.enabled = false;
			blueSR.enabled = false;
			yellowSR.enabled = true;
			yellowSR.transform.localPosition = middle.transform.localPosition;
			break;

			case QuestController.Objective.Purple:
			case QuestController.Objective.WhitePurple:
			redSR.enabled = true;
			blueSR.enabled = true;
			yellowSR.enabled = false;
			redSR.transform.localPosition = left.transform.localPosition;
			blueSR.transform.localPosition = right.transform.localPosition;
			break;

			case QuestController.Objective.Orange:
			case QuestController.Objective.WhiteOrange:
			redSR.enabled = true;
			blueSR.enabled = false;
			yellowSR.enabled = true;
			yellowSR.transform.localPosition = left.transform.localPosition;
			redSR.transform.localPosition = right.transform.localPosition;
			break;

			case QuestController.Objective.Green:
			case QuestController.Objective.WhiteGreen:
			redSR.enabled = false;
			blueSR.enabled = true;
			yellowSR.enabled = true;
			yellowSR.transform.localPosition = left.transform.localPosition;
			blueSR.transform.localPosition = right.transform.localPosition;
			break;

			case QuestController.Objective.Brown:
			case QuestController.Objective.WhiteBrown:
			redSR.enabled = true;
			blueSR.enabled = true;
			yellowSR.enabled = true;
			redSR.transform.localPosition = top.transform.localPosition;
			blueSR.transform.localPosition = right.transform.localPosition;
			yellowSR.transform.localPosition = left.transform.localPosition;
			break;
		}
	}

	/// <summary>
	/// When refresh is set in the inspector, this applies target once through the Image version and
	/// clears the flag; the attribute lets it run in edit mode.
	/// </summary>
	void Update()
	{
		if(refresh)
		{
			ColorChange(target);
			refresh = false;
		}
	}
}
