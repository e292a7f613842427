/*
 * On wake, gives the mesh its own new material built from the set shader and texture.
 */
using UnityEngine;

public class MaterialSaver : MonoBehaviour
{
    public MeshRenderer mesh;

    public Shader shade;

    public Texture tex;

    private void Awake()
    {
        mesh.material = new Material(shade);
        mesh.material.mainTexture = tex;
        mesh.material.shader = shade;
    }
}
