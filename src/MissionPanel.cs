/*KitchenKids :: MissionPanel */

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows one mission icon at a time: an instantiated ingredient, an extra sprite, an aux image or
/// an instantiated chef. Each Prepare method, and ClearIcon, first removes whatever the other kinds
/// left behind and resets colorHelper, so icons never stack.
/// </summary>
public class MissionPanel : MonoBehaviour {

    public Image progressionBar;
    public GameObject progressionBarObject;

    public Text description;
    public Text progressionText;
    public Text prizeText;
    public CanvasGroup claimButton;

    public Transform ingredientTransform;
    public Transform chefTransform;
    public SpriteRenderer extraSpriteRenderer;
    public Image auxIcon;

    public Image background;
    public Image checkIcon;
    public Image notifIcon;

    public ColorHelper colorHelper;

    /// <summary>
    /// This panel owns the spawned ingredient and destroys it before showing any other icon. After
    /// Destroy the field is not set to null, but Unity's overloaded null check treats the destroyed
    /// object as null once it is gone.
    /// </summary>
    [HideInInspector]
    public Ingredient ingredient;

    /// <summary>
    /// This is the spawned chef preview, handled the same way as the ingredient: it is created only
    /// by PrepareForRestaurant and destroyed by every other Prepare call and by ClearIcon.
    /// </summary>
    [HideInInspector]
    public ChefController chef;

    /*Prepara el panel apara el nuevo ingrediente (la key del diccionario en el GC)*/
    public void PrepareForIngredient(int index, int zone) {

        // Destroy is deferred to the end of the frame, so the old chef may still render for this
        // frame while the new icon is set up.
        if (chef != null) {
            GameObject.Destroy(chef.gameObject);
        }

        if (ingredient != null) {
            GameObject.Destroy(ingredient.gameObject);
        }

        colorHelper.ResetHelper();
        auxIcon.enabled = false;

        // A negative zone means the scenario currently in play; otherwise zone indexes
        // GameControl's scenario list. For example, zone 2 with index 5 takes
        // burguerIngredientPrefabs[5] from scenarios[2]. The instance is parented to
        // ingredientTransform.
        ingredient = GameObject.Instantiate(zone < 0 ? GameControl.instance.actualScenario.burguerIngredientPrefabs[index] : GameControl.instance.scenarios[zone].GetComponent<ScenarioContoller>().burguerIngredientPrefabs[index], ingredientTransform).GetComponent<Ingredient>();
        // Moves the world sprite onto the interface sorting layer so it draws with the panel
        // instead of behind the UI.
        ingredient.spriteRenderer.sortingLayerName = "InGameInterface";
        ingredient.spriteRenderer.sortingOrder = 1;
        // Resets the local transform so the icon sits exactly on the anchor, whatever offset,
        // rotation or scale the prefab carries.
        ingredient.transform.localPosition = Vector3.zero;
        ingredient.transform.localRotation = Quaternion.identity;
        ingredient.transform.localScale = Vector3.one;

        // Clears any extra sprite from an earlier PrepareForExtra so only the ingredient shows.
        extraSpriteRenderer.sprite = null;
    }
    /*Prepara el panel para el nuevo Extra (la key del diccionario en el GC)*/
    public void PrepareForExtra(int index, int zone) {

        if (chef != null) {
            GameObject.Destroy(chef.gameObject);
        }

        if (ingredient != null) {
            GameObject.Destroy(ingredient.gameObject);
        }

        auxIcon.enabled = false;
        colorHelper.ResetHelper();
        // Uses the same zone rule as PrepareForIngredient: negative means the current scenario,
        // otherwise scenarios[zone].
        extraSpriteRenderer.sprite = zone < 0 ? GameControl.instance.actualScenario.extraSprites[index] : GameControl.instance.scenarios[zone].GetComponent<ScenarioContoller>().extraSprites[index];
    }
    /*Prepara el panel apara el nuevo icono aux*/
    public void PrepareForAux(Sprite aux) {
        auxIcon.enabled = true;
        auxIcon.sprite = aux;

        if (ingredient != null) {
            GameObject.Destroy(ingredient.gameObject);
        }

        extraSpriteRenderer.sprite = null;

        if (chef != null) {
            GameObject.Destroy(chef.gameObject);
        }
        colorHelper.ResetHelper();
    }
    /*Prepara el panel para el nuevo Chef (la key del diccionario en el GC)*/
    public void PrepareForRestaurant(int index) {

        auxIcon.enabled = false;
        if (ingredient != null) {
            GameObject.Destroy(ingredient.gameObject);
        }

        extraSpriteRenderer.sprite = null;
        colorHelper.ResetHelper();

        if (chef != null) {
            GameObject.Destroy(chef.gameObject);
        }
        // GeneralStats.GetChef turns the restaurant index into an index into characterPrefabs, and
        // the chef is parented under chefTransform.
        chef = GameObject.Instantiate(GameControl.instance.characterPrefabs[GeneralStats.GetChef(index)], chefTransform).GetComponent<ChefController>();
        chef.SetLayer("InGameInterfaceSpriteRenderers");
        chef.transform.localPosition = Vector3.zero;
        chef.transform.localRotation = Quaternion.identity;
        chef.transform.localScale = Vector3.one;
        chef.ActivateFire(false);
    }

    /// <summary>
    /// Leaves the panel with no icon at all: the aux image is hidden, the extra sprite is cleared
    /// and any spawned ingredient or chef is destroyed.
    /// </summary>
    public void ClearIcon() {
        colorHelper.ResetHelper();
        auxIcon.enabled = false;
        if (ingredient != null) {
            GameObject.Destroy(ingredient.gameObject);
        }

        extraSpriteRenderer.sprite = null;
        if (chef != null) {
            GameObject.Destroy(chef.gameObject);
        }
    }

}
