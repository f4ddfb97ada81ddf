/*
 * Only holds an array of UI Image references set in the Inspector.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkinPanelButtonController : MonoBehaviour
{
    public Image[] canvasImages;
}
