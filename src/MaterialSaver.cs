using UnityEngine;

public class MaterialSaver : MonoBehaviour
{
    public MeshRenderer mesh;

    public Shader shade;

    public Texture tex;

    public MaterialSaver()
    {
    }

    private void Awake()
    {
        mesh.materials[0] = new Material(shade);
        mesh.materials[0].mainTexture = tex;
        mesh.materials[0].shader = shade;
    }
}
