/*
 * Animates reward coins flying from a point into the soft- and hard-currency counters and keeps
 * those counters' text in step. Initialize sets the sorting layer and the starting totals.
 * StartAnim borrows coins from the shared CoinsPool. Update moves each coin along a curved path
 * and adds its value to the shown total when it lands. Once the last coin lands, the totals are
 * reread from GeneralStats.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CoinsController : MonoBehaviour
{
	public Text coinsText, hardCoinsText;
	public Transform[] coinsTransform;
	List<Coin> coinsAnim, toDeactivate = new List<Coin>();
	float coinsf, hardCoinsf;
	string layer;
	int order;

	public void Initialize(string _layer, int _order = 1)
	{
		layer = _layer;
		order = _order;
		coinsf = GeneralStats.coins.content;
		hardCoinsf = GeneralStats.hardCoins.content;
		coinsText.text = Mathf.RoundToInt(coinsf).ToString();
		hardCoinsText.text = Mathf.RoundToInt(hardCoinsf).ToString();
	}

	public void StartAnim(int _coinType, Vector3 _origin, int _qty, bool _forceCenter = false)
	{
		if(coinsAnim == null)
		{
			coinsAnim = new List<Coin>();
		}
		float mult = 1;
		int qty = _qty;
		// _coinType 0 feeds the soft counter and 1 the hard one. Above 50 the flight is capped at
		// 50 coins that share the amount: 120 gives 50 coins worth 2.4 each, still 120 in total.
		if(_qty > 50)
		{
			mult = _qty / 50f;
			qty = 50;
		}
		coinsAnim.AddRange(CoinsPool.instance.NewCoins(qty, mult, _coinType, _origin, _forceCenter, .01f, layer, order));
	}

	void Update()
	{
		if(coinsAnim != null)
		{
			if(coinsAnim.Count > 0)
			{
				for(int i = 0; i < coinsAnim.Count; i++)
				{
					Coin currentCoin = coinsAnim[i];
					if(currentCoin.delay > 0)
					{
						currentCoin.delay -= Time.deltaTime;
					}
					else
					{
						// Eases from origin to the counter icon along the speedChange curve
						// sampled at time. The target moves by (20,20) when this controller sits
						// above y = 10.
						currentCoin.instance.transform.position = Vector3.Lerp(currentCoin.origin, coinsTransform[currentCoin.type].position - (transform.position.y > 10 ? new Vector3(20, 20, 0) : Vector3.zero), CoinsPool.instance.speedChange.Evaluate(currentCoin.time));
						// Adds a sideways bulge along a vector roughly perpendicular to the flight
						// line, shaped by orthogonalDeviation and the coin's signed randomizer, so
						// coins fly in varied arcs.
						currentCoin.instance.transform.position += new Vector3(currentCoin.origin.y - (coinsTransform[currentCoin.type].position.y - (transform.position.y > 10 ? 20 : 0)), -(currentCoin.origin.x - (coinsTransform[currentCoin.type].position.x - (transform.position.y > 10 ? 20 : 0))), 1).normalized * CoinsPool.instance.orthogonalDeviation.Evaluate(CoinsPool.instance.speedChange.Evaluate(currentCoin.time))
						 * currentCoin.randomizer;
						currentCoin.instance.transform.localScale = CoinsPool.instance.coinScale * Camera.main.orthographicSize / 5 * Vector3.one;
						// Arrival: the coin returns to the pool, its value goes into the matching
						// shown total, and the icon's parent pops to 1.2 scale.
						if(currentCoin.time > 1)
						{
							CoinsPool.instance.DeactivateCoin(currentCoin);
							currentCoin.instance.transform.position = new Vector3(30, 30);
							switch(currentCoin.type)
							{
								case 0:
								coinsf += currentCoin.value;
								coinsText.text = Mathf.RoundToInt(coinsf).ToString();
								MelvovexAudio.WEvent("collect_material_coins");
								break;

								case 1:
								hardCoinsf += currentCoin.value;
								hardCoinsText.text = Mathf.RoundToInt(hardCoinsf).ToString();
								MelvovexAudio.WEvent("collect_mateial_shells");
								break;
							}
							toDeactivate.Add(currentCoin);
							coinsTransform[currentCoin.type].parent.localScale = Vector3.one * 1.2f;
						}
						currentCoin.time += Time.deltaTime * CoinsPool.instance.speed;
					}
				}
			}
		}
		// Removal waits until after the loop so coinsAnim never changes while it is iterated. When
		// no coins remain, rereading GeneralStats drops float drift from fractional coin values.
		if(toDeactivate.Count > 0)
		{
			foreach(Coin c in toDeactivate)
			{
				coinsAnim.Remove(c);
			}
			toDeactivate.Clear();
			if(coinsAnim.Count == 0)
			{
				coinsf = GeneralStats.coins.content;
				hardCoinsf = GeneralStats.hardCoins.content;
				coinsText.text = Mathf.RoundToInt(coinsf).ToString();
				hardCoinsText.text = Mathf.RoundToInt(hardCoinsf).ToString();
			}
		}
		for(int i = 0; i < coinsTransform.Length; i++)
		{
			coinsTransform[i].parent.localScale = Vector3.Lerp(coinsTransform[i].parent.localScale, Vector3.one, Time.deltaTime * 10);
		}
	}

	/// <summary>
	/// Rereads totals only when nothing is flying, so a count-up in progress is not overwritten.
	/// </summary>
	public void SoftRefresh()
	{
		if(coinsAnim == null || coinsAnim.Count == 0)
		{
			coinsf = GeneralStats.coins.content;
			hardCoinsf = GeneralStats.hardCoins.content;
			coinsText.text = Mathf.RoundToInt(coinsf).ToString();
			hardCoinsText.text = Mathf.RoundToInt(hardCoinsf).ToString();
		}
	}

	/// <summary>
	/// Ends every flight without adding the coins' values, jumps the totals to GeneralStats and
	/// resets the icon scales.
	/// </summary>
	public void FinishAnimation()
	{
		if(coinsAnim != null)
		{
			for(int i = 0; i < coinsAnim.Count; i++)
			{
				Coin currentCoin = coinsAnim[i];
				CoinsPool.instance.DeactivateCoin(currentCoin);
				currentCoin.instance.transform.position = new Vector3(30, 30, 0);
			}
			coinsAnim.Clear();
			toDeactivate.Clear();
			if(coinsAnim.Count == 0)
			{
				coinsf = GeneralStats.coins.content;
				hardCoinsf = GeneralStats.hardCoins.content;
				coinsText.text = Mathf.RoundToInt(coinsf).ToString();
				hardCoinsText.text = Mathf.RoundToInt(hardCoinsf).ToString();
			}
			for(int i = 0; i < coinsTransform.Length; i++)
			{
				coinsTransform[i].parent.localScale = Vector3.one;
			}
		}
	}

	void OnDisable()
	{
		FinishAnimation();
	}
}
