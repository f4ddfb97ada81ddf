/*
 * Setting refresh writes color into the shared material's _Color once and then clears the flag;
 * this also runs in the editor.
 */
using UnityEngine;

[ExecuteInEditMode]
public class MeshColorSetter : MonoBehaviour
{
    public bool refresh;
    public new Renderer renderer;
    public Color color;

    [ExecuteInEditMode]
    private void Update()
    {
        if(refresh)
        {
            renderer.sharedMaterial.SetColor("_Color", color);
            refresh = false;
        }
    }
}
