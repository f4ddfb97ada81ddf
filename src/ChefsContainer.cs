/*
 * Sets MainMenuController.finishedAnimation to true whenever AllowInteraction is called.
 */
using UnityEngine;

public class ChefsContainer : MonoBehaviour {

	public void AllowInteraction(){
		MainMenuController.finishedAnimation = true;
	}
}
