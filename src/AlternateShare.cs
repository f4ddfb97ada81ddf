/*
 * Builds a picture for sharing. It spawns a chef prefab under catContainer, applies a skin if one
 * is given and picks a random matching pair of background and pattern colours. It then shows the
 * layout and asks HShare to prepare a main, skin or chef share. HShare calls Callback when it is
 * done, which hides the layout and runs the callback passed to the prepare call. Each prepare
 * destroys the previous chef, so only one chef is in the container at a time.
 */
using Belnoren;
using UnityEngine;

public class AlternateShare : MonoBehaviour
{
	public static AlternateShare instance;

	void Awake()
    {
		instance = this;
    }

	public GameObject all;

	/// <summary>
	/// backgroundColors and paternColors are paired by index, so paternColors needs at least as
	/// many entries as backgroundColors.
	/// </summary>
	public Color[] backgroundColors;
	public Color[] paternColors;

	public Transform catContainer;

	public SpriteRenderer[] paternCats;

	public SpriteRenderer background;

	ChefController chef;

	/// <summary>
	/// Kept until HShare calls Callback; a new prepare call replaces it.
	/// </summary>
	System.Action callbackFunction;

	public void PrepareForSkin(int skinIndex, System.Action _callback, bool mainMenu)
    {
		callbackFunction = _callback;

		// The old chef is destroyed and nulled, so the creation block below always runs.
		if (chef != null)
        {
			Destroy(chef.gameObject);
			chef = null;
		}

		if (chef == null)
		{
			// The prefab is the chef that GeneralStats assigns to the current scenario, unlike
			// PrepareForChef, which takes the index directly.
			chef = Instantiate(GameControl.instance.characterPrefabs[GeneralStats.GetChef(GeneralStats.actualScenario.content)]).GetComponent<ChefController>();

			chef.ActivateFire(false);

			chef.SetLocked(false);
			chef.SetLayer("PlayerFront");

			// Parented and reset to local identity, so the chef sits at the container's origin at
			// the container's scale.
			chef.gameObject.transform.SetParent(catContainer.transform);
			chef.transform.localPosition = Vector3.zero;
			chef.transform.localScale = Vector3.one;
			chef.transform.localRotation = Quaternion.identity;
		}

		// A negative index keeps the prefab's own look; any other index must be a key in every
		// SkinsController dictionary.
		if (skinIndex >= 0)
        {
			chef.SetSkin(SkinsController.instance.skinsBodiesDictionary[skinIndex],
										 SkinsController.instance.skinsArmsDictionary[skinIndex],
										 SkinsController.instance.skinsBackDictionary[skinIndex],
										 SkinsController.instance.skinsFrontDictionary[skinIndex],
										 SkinsController.instance.skinsBehindEyesDictionary[skinIndex],
										 SkinsController.instance.isKigurumiDictionary[skinIndex],
										 skinIndex);
        }

		// A single random index colours both the background and all pattern cats, so the two
		// always match.
		int index = Random.Range(0, backgroundColors.Length);

		background.color = backgroundColors[index];

		for(int i = 0; i < paternCats.Length; i++)
        {
			paternCats[i].color = paternColors[index];
        }

		all.SetActive(true);

		if (mainMenu)
			HShare.instance.PrepareMainShare(Callback);
		else
			HShare.instance.PrepareSkinShare(Callback);
	}

	public void PrepareForChef(int chefIndex, System.Action _callback)
    {
		callbackFunction = _callback;

		if (chef != null)
        {
			Destroy(chef.gameObject);
			chef = null;
		}

		if (chef == null)
		{
			chef = Instantiate(GameControl.instance.characterPrefabs[chefIndex]).GetComponent<ChefController>();

			chef.ActivateFire(false);

			chef.SetLocked(false);
			chef.SetLayer("PlayerFront");

			chef.gameObject.transform.SetParent(catContainer.transform);
			chef.transform.localPosition = Vector3.zero;
			chef.transform.localScale = Vector3.one;
			chef.transform.localRotation = Quaternion.identity;
		}

		int index = Random.Range(0, backgroundColors.Length);

		background.color = backgroundColors[index];

		for (int i = 0; i < paternCats.Length; i++)
		{
			paternCats[i].color = paternColors[index];
		}

		all.SetActive(true);

		HShare.instance.PrepareChefShare(Callback);
	}

	/// <summary>
	/// Hides the layout before running the stored callback.
	/// </summary>
	public void Callback()
    {
		all.SetActive(false);

		if(callbackFunction != null)
        {
			callbackFunction();
        }
    }
}
