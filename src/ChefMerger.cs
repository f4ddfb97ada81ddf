/*
 * An edit-mode tool that runs once each time phase1 is ticked in the Inspector. It clones
 * stubChef, gives the clone the target's main sprite and its position, and, when the target has a
 * ChefController, copies the target's part positions and sprites onto the clone. It also copies
 * expression sprites and fire settings from the clone back onto the target's ChefController. The
 * copy loops use the clone's array lengths, so the target's arrays must be at least as long.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ChefMerger : MonoBehaviour {

	public GameObject target;
	public ChefController stubChef;
	public bool phase1 = false;

	void Update(){
		if(phase1){
			// Cleared first, so the merge runs only once per tick even though Update runs
			// repeatedly in edit mode.
			phase1 = false;
			ChefController cc = target.GetComponent<ChefController> ();
			ClientController zc = target.GetComponent<ClientController> ();
			GameObject go = Instantiate (stubChef.gameObject);
			ChefController chef = go.GetComponent<ChefController> ();
			ClientController cli = go.GetComponent<ClientController> ();
			go.transform.position = stubChef.transform.position;

			// The clone's children under child 1 are moved to the root before child 1 is moved, so
			// moving it does not drag them along. They are put back under it afterwards.
			Transform pngTr = go.transform.GetChild (1);
			Transform[] children = new Transform[pngTr.childCount];
			for (int i = 0; i < children.Length; i++)
				children [i] = pngTr.GetChild (i);
			for (int i = 0; i < children.Length; i++)
				children [i].parent = go.transform;
			 
			// A target with a ClientController takes its sprite from child 0. Any other target
			// uses child 1.
			pngTr.transform.position = target.transform.GetChild (zc != null ? 0 : 1).position;
			pngTr.GetComponent<SpriteRenderer> ().sprite = target.transform.GetChild (zc != null ? 0 : 1).GetComponent<SpriteRenderer> ().sprite;
			for (int i = 0; i < children.Length; i++)
				children [i].parent = pngTr;

			if (cc != null) {
				chef.index = cc.index;
				for (int i = 0; i < chef.normalEyes.Length; i++) {
					chef.normalEyes [i].transform.localPosition = cc.normalEyes [i].transform.localPosition;
					chef.normalEyes [i].sprite = cc.normalEyes [i].sprite;
				}

				chef.normalMouth.transform.localPosition = cc.normalMouth.transform.localPosition;
				chef.normalMouth.sprite = cc.normalMouth.sprite;

				for (int i = 0; i < chef.fireEyes.Length; i++) {
					chef.fireEyes [i].transform.localPosition = cc.fireEyes [i].transform.localPosition;
					chef.fireEyes [i].sprite = cc.fireEyes [i].sprite;
				}

				for (int i = 0; i < chef.lockedRenderers.Length; i++) {
					chef.lockedRenderers [i].transform.localPosition = cc.lockedRenderers [i].transform.localPosition;
					chef.lockedRenderers [i].sprite = cc.lockedRenderers [i].sprite;
				}

				for (int i = 0; i < chef.fire.Length; i++) {
					chef.fire [i].transform.localPosition = cc.fire [i].transform.localPosition;
				}

				chef.skinBack.transform.localPosition = cc.skinBack.transform.localPosition;

				chef.skinBody.sprite = cc.skinBody.sprite;

				for (int i = 0; i < chef.skinArms.Length; i++) {
					chef.skinArms[i].transform.localPosition = cc.skinArms[i].transform.localPosition;
					chef.skinArms [i].sprite = cc.skinArms [i].sprite;
				}

				chef.skinFront.transform.localPosition = cc.skinFront.transform.localPosition;
				chef.skinFront.sprite = cc.skinFront.sprite;

				for (int i = 0; i < chef.kigurumiHide.Length; i++) {
					chef.kigurumiHide [i].transform.localPosition = cc.kigurumiHide [i].transform.localPosition;
					chef.kigurumiHide [i].sprite = cc.kigurumiHide [i].sprite;
				}
					
				// The direction is reversed here: these values go from the clone onto the target.
				cc.normalMouthSprite = chef.normalMouthSprite;
				cc.openHappyMouthSprite = chef.openHappyMouthSprite;
				cc.openOnFireMouthSprite = chef.openOnFireMouthSprite;
				cc.normalEyesSprite = chef.normalEyesSprite;
				cc.closedHappyEyesSprite = chef.closedHappyEyesSprite;
				cc.closedArrowEyesSprite = chef.closedArrowEyesSprite;
				cc.closedAngryMouth = chef.closedAngryMouth;

				cc.fireSpeed = chef.fireSpeed;
				cc.fireEndScale = chef.fireEndScale;

				for (int i = 0; i < chef.armsRend.Length; i++) {
					chef.armsRend [i].transform.localPosition = cc.armsRend [i].transform.localPosition;
					chef.armsRend [i].sprite = cc.armsRend [i].sprite;
				}

				for (int i = 0; i < chef.arms.Length; i++) {
					chef.arms [i].transform.localPosition = cc.arms [i].transform.localPosition;
				}

				chef.armIdlePosition = cc.armIdlePosition;
				chef.armUpPosition = cc.armUpPosition;
			}
		}
	}
}
