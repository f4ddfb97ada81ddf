/*
 * Animates coins flying from a world point to the coin or hard-coin icon, and counts the displayed
 * totals up as each coin lands. StartAnim takes coins from CoinsPool into the in-flight list, and
 * Update moves them along curves from CoinsPool, credits their value on arrival and then removes
 * them. When the list empties, and in SoftRefresh and FinishAnimation, the labels resync to the
 * totals from Cooking.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class IngameCoinsController : MonoBehaviour {

	public Text coinsText;
	public Text hardCoinsText;

	public Transform[] coinsTransform;

	List<Coin> coinsAnim;
	float coinsf;
	float hardCoinsf;

	string layer;
	int order;

	List<Coin> toDeactivate = new List<Coin>();

	public void Initialize(string _layer, int _order) {
		layer = _layer;
		order = _order;
		coinsf = 0;
		hardCoinsf = 0;
		coinsText.text = Mathf.RoundToInt(coinsf) + string.Empty;
		hardCoinsText.text = Mathf.RoundToInt(hardCoinsf) + string.Empty;
	}

	public void StartAnim(int _coinType, Vector3 _origin, int _qty, bool _forceCenter = false) {
		if (coinsAnim == null) {
			coinsAnim = new List<Coin>();
		}
		float coinMul = 1f;
		int qty = _qty;
		// Caps the flying coins at 50 and spreads the amount over them; for example, 200 gives 50
		// coins at multiplier 4.
		if (_qty > 50) {
			coinMul = _qty / 50f;
			qty = 50;
		}
		coinsAnim.AddRange(CoinsPool.instance.NewCoins(qty, coinMul, _coinType, _origin, _forceCenter, 0.01f, layer, order));
	}

	// Update is called once per frame
	void Update() {

		if (coinsAnim != null && coinsAnim.Count > 0) {
			for(int i = 0; i < coinsAnim.Count; i++) {
				Coin c = coinsAnim[i];

				if (c.delay > 0) {
					c.delay -= Time.deltaTime;
					continue;
				}

				// The eased fraction from speedChange drives the move; the target shifts by 20 on
				// x and y when this object sits above y 10.
				c.instance.transform.position = Vector3.Lerp(c.origin, coinsTransform[c.type].position - (transform.position.y > 10 ? new Vector3(20,20,0) : Vector3.zero), CoinsPool.instance.speedChange.Evaluate(c.time));
				// Adds a sideways offset: the vector (dy, -dx, 1) is perpendicular to the path in
				// the plane, and it is normalized, then scaled by the deviation curve and the
				// coin's randomizer.
				c.instance.transform.position += (new Vector3(
					(c.origin.y) - (coinsTransform[c.type].position.y - (transform.position.y > 10f ? 20f : 0f)),
          ((-(c.origin.x - (coinsTransform[c.type].position.x - (transform.position.y > 10f ? 20f : 0f)))))
					, 1f).normalized * CoinsPool.instance.orthogonalDeviation.Evaluate(CoinsPool.instance.speedChange.Evaluate(c.time)) * c.randomizer);
				c.instance.transform.localScale = 1 * CoinsPool.instance.coinScale * (Camera.main.orthographicSize/5f) * Vector3.one;

				// An arrived coin is parked off screen, credited by type (0 to coins, 1 to hard
				// coins) and queued for removal, and its icon pulses to 1.2 before easing back
				// below.
				if (c.time > 1) {
					CoinsPool.instance.DeactivateCoin(c);
					c.instance.transform.position = new Vector3(30, 30, 0);
					switch (c.type) {
						case 0:
							coinsf += c.value;
							coinsText.text = Mathf.RoundToInt(coinsf) + string.Empty;
							break;
						case 1:
							hardCoinsf += c.value;
							hardCoinsText.text = Mathf.RoundToInt(hardCoinsf) + string.Empty;
							break;
					}
					toDeactivate.Add(c);
					coinsTransform[c.type].localScale = Vector3.one * 1.2f;
				}

				c.time += Time.deltaTime * CoinsPool.instance.speed;

			}
		}

		// Removal happens after the loop so that the indexed loop is not disturbed.
		if (toDeactivate.Count > 0) {
			foreach(Coin c in toDeactivate) {
				coinsAnim.Remove(c);
			}
			toDeactivate.Clear();
			// Once every coin has landed, the labels take Cooking's totals, so the shown values
			// match those rather than the sum of animated values.
			if (coinsAnim.Count == 0) {
				coinsf = Cooking.instance.GetCoinsTotalPool();
				hardCoinsf = Cooking.instance.GetHardCoinsTotalPool();
				coinsText.text = Mathf.RoundToInt(coinsf) + string.Empty;
				hardCoinsText.text = Mathf.RoundToInt(hardCoinsf) + string.Empty;
			}
		}

		for (int i = 0; i < coinsTransform.Length; i++) {
			coinsTransform[i].localScale = Vector3.Lerp(coinsTransform[i].localScale, Vector3.one, Time.deltaTime * 10f);
		}
	}

	public void SoftRefresh() {
		// Skipped while coins are in flight, so the counters do not jump ahead of the animation.
		if (coinsAnim == null || coinsAnim.Count == 0) {
			coinsf = Cooking.instance.GetCoinsTotalPool();
			hardCoinsf = Cooking.instance.GetHardCoinsTotalPool();
			coinsText.text = Mathf.RoundToInt(coinsf) + string.Empty;
			hardCoinsText.text = Mathf.RoundToInt(hardCoinsf) + string.Empty;
		}
	}

	public void FinishAnimation() {
		for (int i = 0; i < coinsAnim.Count; i++) {
			Coin c = coinsAnim[i];
			CoinsPool.instance.DeactivateCoin(c);
			c.instance.transform.position = new Vector3(30, 30, 0);
		}
		coinsAnim.Clear();
		toDeactivate.Clear();
		if (coinsAnim.Count == 0) {
			coinsf = Cooking.instance.GetCoinsTotalPool();
			hardCoinsf = Cooking.instance.GetHardCoinsTotalPool();
			coinsText.text = Mathf.RoundToInt(coinsf) + string.Empty;
			hardCoinsText.text = Mathf.RoundToInt(hardCoinsf) + string.Empty;
		}

		for (int i = 0; i < coinsTransform.Length; i++) {
		    coinsTransform[i].localScale = Vector3.one ;
		}
	}
}
