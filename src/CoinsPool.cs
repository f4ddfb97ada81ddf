/*
 * Keeps a growing pool of coin sprite objects for CoinsController, reached through the static
 * instance set in Awake. NewCoins hands out inactive coins first and creates new ones only for the
 * shortfall. DeactivateCoin marks a coin reusable, and the pool never shrinks. The curves, speed
 * and scale here are read by CoinsController every frame.
 */
using System.Collections.Generic;
using UnityEngine;

public class CoinsPool : MonoBehaviour
{
	public float randomOriginRadius;
	public Sprite[] coinTypeSprites;
	public float coinScale;
	public AnimationCurve orthogonalDeviation, speedChange;
	public float speed;

	public static CoinsPool instance;
	List<Coin> pool;

	void Awake()
	{
		instance = this;
		pool = new List<Coin>();
	}

	/// <summary>
	/// Parked coins wait at (30,30) until the next NewCoins call reuses them.
	/// </summary>
	public void DeactivateCoin(Coin coin)
	{
		coin.time = 0;
		coin.active = false;
		coin.instance.transform.position = new Vector3(30, 30);
	}

	/// <summary>
	/// Returns exactly qty coins, so qty must not be negative because the list capacity would
	/// reject it. The delay count runs across reused and new coins: delay 0.01 with 3 coins gives
	/// 0, 0.01 and 0.02.
	/// </summary>
	public List<Coin> NewCoins(int qty, float value, int type, Vector3 origin, bool forceCenter, float delay, string sortingLayer, int sortingOrder, int extraInfo = -1)
	{
		List<Coin> coins = new List<Coin>(qty);
		int added = 0;
		int delayCount = 0;
		for(int i = 0; i < pool.Count && added < qty; i++)
		{
			Coin currentCoin = pool[i];
			if(!currentCoin.active)
			{
				added++;
				coins.Add(currentCoin);
				currentCoin.spriteRenderer.sprite = coinTypeSprites[type];
				currentCoin.time = 0;
				currentCoin.active = true;
				currentCoin.randomizer = Random.Range(1f, -1f);
				// Unless forceCenter is set, the start is jittered within ±randomOriginRadius in x
				// and y and pushed 1 in z.
				currentCoin.origin = origin + (forceCenter ? Vector3.zero : new Vector3(Random.Range(-randomOriginRadius, randomOriginRadius), Random.Range(-randomOriginRadius, randomOriginRadius), 1));
				currentCoin.type = type;
				currentCoin.value = value;
				currentCoin.delay = delay * delayCount++;
				currentCoin.spriteRenderer.sortingLayerName = sortingLayer;
				currentCoin.spriteRenderer.sortingOrder = sortingOrder;
				currentCoin.extraInfo = extraInfo;
			}
		}
		// New coins join the pool already active, parked at (30,30) and scaled for the current
		// camera zoom.
		for(int i = 0; i < qty - added; i++)
		{
			Coin newCoin = new Coin();
			newCoin.instance = new GameObject();
			newCoin.instance.transform.SetParent(gameObject.transform);
			newCoin.spriteRenderer = newCoin.instance.AddComponent<SpriteRenderer>();
			newCoin.instance.transform.position = new Vector3(30, 30);
			newCoin.instance.transform.localScale = new Vector3(coinScale * Camera.main.orthographicSize / 5, coinScale * Camera.main.orthographicSize / 5, coinScale * Camera.main.orthographicSize / 5);
			newCoin.spriteRenderer.sprite = coinTypeSprites[type];
			newCoin.time = 0;
			newCoin.active = true;
			newCoin.randomizer = Random.Range(1f, -1f);
			newCoin.origin = origin + (forceCenter ? Vector3.zero : new Vector3(Random.Range(-randomOriginRadius, randomOriginRadius), Random.Range(-randomOriginRadius, randomOriginRadius), 1));
			newCoin.type = type;
			newCoin.value = value;
			newCoin.delay = delay * delayCount++;
			newCoin.spriteRenderer.sortingLayerName = sortingLayer;
			newCoin.spriteRenderer.sortingOrder = sortingOrder;
			newCoin.extraInfo = extraInfo;
			coins.Add(newCoin);
			pool.Add(newCoin);
		}
		return coins;
	}
}

public class Coin
{
	public int type;
	public SpriteRenderer spriteRenderer;
	public float time;
	public bool active;
	public float randomizer;
	public GameObject instance;
	public Vector3 origin;
	public float delay;
	public float value;
	public int extraInfo;
}
