/*
 * An empty behaviour: its Start and Update hooks do nothing.
 */
using Belnoren;
using UnityEngine;
using UnityEngine.UI;

public class PopStarsFX : MonoBehaviour {
	void Start () {
		
	}
	
	void Update () {
		
	}
}
