/*
 * Data-only component holding a SpriteRenderer and an int array, hideInSkins.
 */
using UnityEngine;

public class CharacterPart : MonoBehaviour
{
    public SpriteRenderer rend;
    public int[] hideInSkins;
}
