/*
 * Fades a white image from opaque to clear over a given time. It uses unscaled time, so the fade
 * also runs when the time scale is zero. For example, FlashForTime(0.5) leaves alpha at 0.5 after
 * a quarter second.
 */
using UnityEngine;
using UnityEngine.UI;

public class Flash : MonoBehaviour {
	//Vars--------------------------------------------

	public Image sr;
	private float maxTime, time;

	public static Flash instance;
	//------------------------------------------------

	void Awake(){
		instance = this;
	}

	public void FlashForTime(float _time){
		maxTime = _time;
		time = _time;
		sr.enabled = true;//make it visible
		sr.color = new Color(1f,1f,1f,time/maxTime);//make it opaque
	}

	void Update(){
		if(time > 0){
			time -= Time.unscaledDeltaTime;
			sr.color = new Color(1f,1f,1f,time/maxTime);
		}else if(sr.enabled){
			sr.enabled = false;//make it dissapear
		}
	}
}
