/*
 * Shows the additions a shake needs as a row of slot images joined by add icons, and ticks them
 * off with one check icon per tap. PrepareFor lays out an optional sirup first, then each color,
 * then an optional topping; Tapped advances a counter that PrepareFor resets.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShakeAdditionController : MonoBehaviour {
	public Image[] slots;
	public Image[] checkIcons;
	public GameObject[] addIcons;

	public Sprite[] colors;
	public Sprite topping;
	public Sprite sirup;

	int sequenceIndex = 0;

	public void ResetPanel() {
		for (int i = 0; i < slots.Length; i++) {
			if (slots [i].gameObject.activeSelf) {
				slots [i].gameObject.SetActive (false);
			}
		}

		for (int i = 0; i < addIcons.Length; i++) {
			if (addIcons [i].activeSelf) {
				addIcons [i].SetActive (false);
			}
		}
	}

	/// <summary>
	/// With sirup, colors {1, -1} and a topping: slot 0 is sirup, add icon 0, slot 1 is colors[1],
	/// add icon 1, slot 2 is the topping.
	/// </summary>
	public void PrepareFor(int[] _colors, bool _topping, bool _sirup) {
		int index = 0;
		sequenceIndex = 0;

		for (int i = 0; i < checkIcons.Length; i++) {
			checkIcons [i].enabled = false;
		}

		if (_sirup) {
			slots[index].sprite = sirup;
			slots [index].gameObject.SetActive (true);
			index++;
		}

		for (int i = 0; i < _colors.Length; i++) {
			if (_colors [i] >= 0) {
				if (index > 0) {
					addIcons [index - 1].SetActive (true);
				}
				slots [index].gameObject.SetActive (true);
				slots[index].sprite = colors [_colors[i]];
                index++;
			} else if (slots[index].gameObject.activeSelf) {
				slots [index].gameObject.SetActive (false);
			}
		}

		if (_topping) {
			addIcons [index - 1].SetActive (true);
			slots [index].gameObject.SetActive (true);
			slots[index].sprite = topping;
		}
	}

	/// <summary>
	/// Taps beyond the last check icon are ignored.
	/// </summary>
	public void Tapped() {
		if (sequenceIndex < checkIcons.Length) {
            checkIcons [sequenceIndex++].enabled = true;
        }
	}
}
