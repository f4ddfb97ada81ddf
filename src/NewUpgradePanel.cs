/*KitchenKids :: NewUpgradePanel */

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Upgrade row that forwards its button click, together with the index it was given, to the shared
/// UpgradesPanelController.
/// </summary>
public class NewUpgradePanel : MonoBehaviour {

    public Text               actualUpgradeInfo;
    public Text               nextUpgradeInfo;
    public Text               finalUpgradeInfo;
    public Text               lvl;
    public Text               price;
    public GameObject         button;
    public GameObject         progressBar;
    public Image              progress;
    public Image              tick;
    public Text               completed;
    public UpgradesPanelController controller;

    /// <summary>
    /// This row's position is assigned through SetIndex. It stays 0 until SetIndex is called, so an
    /// unset row reports index 0.
    /// </summary>
    int index;

    public void SetIndex(int i) {
        index = i;
    }

    public void Button() {
        controller.Button(index);
    }

}
