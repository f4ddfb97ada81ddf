/*
 * Flies pooled heart sprites from an origin to targetTransform and fills lvlBar as each one
 * arrives. StartAnim waits, then adds a batch from CoinsPool to the list Update walks. Update
 * counts down each coin's delay, moves it along the pool's curves, and retires it once its time
 * passes 1, adding its value to the fill target. When the list empties, the game-over controller's
 * NextAnim runs 0.25 seconds later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HeartsController : MonoBehaviour
{
    public Transform targetTransform;
    public Image lvlBar;
    private List<Coin> coinsAnim;
    private List<Coin> toDeactivate = new List<Coin>();
    private float startPercent;
    private float offset;

    public float heartDelay = 0.05f;

    public float lerpSpeed = 0.5f;

    private int index;
    public IEnumerator StartAnim(Vector3 _origin, int _qty, float value, int _index, float delayTime = 0)
    {
        yield return new WaitForSeconds(delayTime);
        index = _index;
        if (coinsAnim == null)
            coinsAnim = new List<Coin>();
        // The baseline is taken only when no coins are in flight, so a batch started mid-animation
        // keeps adding to the running offset.
        if (coinsAnim.Count == 0)
        {
            startPercent = lvlBar.fillAmount;
            offset = 0;
        }
        coinsAnim.AddRange(CoinsPool.instance.NewCoins(_qty, value, 2, _origin, true, heartDelay, "InGameInterfaceOverSpriteRenderers",10,_index));
    }

    void Update()
    {
        if (coinsAnim != null && coinsAnim.Count > 0)
        {
            for (int i = 0; i < coinsAnim.Count; i++)
            {
                var coin = coinsAnim[i];

                if (coin.delay > 0)
                {
                    coin.delay -= Time.deltaTime;
                    // When a coin's delay runs out, the game-over controller plays its happy
                    // reaction for that coin's extraInfo. The coin starts moving on the next
                    // frame.
                    if (coin.delay <= 0)
                    {
                        ClienchefsGameOverController.instance.StartHappy(coin.extraInfo);
                    }
                    continue;
                }

                coin.instance.transform.position = Vector3.Lerp(coin.origin, targetTransform.position - (transform.position.y > 10 ? new Vector3(20f, 20f, 0f) : Vector3.zero), CoinsPool.instance.speedChange.Evaluate(coin.time));

                // Adds a sideways drift: the vector (dy, -dx, 1) between origin and target is
                // normalized and scaled by the deviation curve and the coin's randomizer. From
                // origin (0,0) to target (3,4) it is (-4,3,1)/√26.
                coin.instance.transform.position += (new Vector3(coin.origin.y - (targetTransform.position.y - (transform.position.y > 10 ? 20f : 0)), -(coin.origin.x - (targetTransform.position.x - (transform.position.y > 10 ? 20f : 0))), 1)).normalized * CoinsPool.instance.orthogonalDeviation.Evaluate(CoinsPool.instance.speedChange.Evaluate(coin.time)) * coin.randomizer;

                coin.instance.transform.localScale = (CoinsPool.instance.coinScale * Camera.main.orthographicSize / 5) * Vector3.one;

                if (coin.time > 1)
                {
                    CoinsPool.instance.DeactivateCoin(coin);
                    coin.instance.transform.position = new Vector3(30, 30, 0);
                    offset += coin.value;

                    MelvovexAudio.WEvent("collect_mateial_shells", 0, 1, 1);

                    toDeactivate.Add(coin);
                }
                coin.time += Time.deltaTime * CoinsPool.instance.speed;
            }
        }
        // Moves the fill lerpSpeed of the remaining gap each frame; with 0.5, a gap of 0.2 becomes
        // 0.1. Coin values are thus in fill-amount units.
        lvlBar.fillAmount = Mathf.Lerp(lvlBar.fillAmount, startPercent + offset, lerpSpeed);

        if (toDeactivate.Count > 0)
        {
            // Removal waits until after the loop, so coinsAnim is not changed while it is being
            // indexed.
            foreach (var item in toDeactivate)
            {
                coinsAnim.Remove(item);
            }
            toDeactivate.Clear();

            if (coinsAnim.Count == 0)
            {
                Invoke("NextAnim", 0.25f);
            }
        }
    }

    public void NextAnim()
    {
        ClienchefsGameOverController.instance.NextAnim();
    }

    public void ResetBar()
    {
        startPercent = lvlBar.fillAmount;
        offset = 0;
    }
}
