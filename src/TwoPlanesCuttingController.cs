using UnityEngine;

/// <summary>
/// Runs in edit mode too, so the cut planes follow the plane objects in the editor.
/// </summary>
[ExecuteInEditMode]
public class TwoPlanesCuttingController : MonoBehaviour
{
    public GameObject plane1;
    public GameObject plane2;

    public Vector3 normal1;
    public Vector3 position1;

    public Vector3 normal2;
    public Vector3 position2;

    public Renderer rend;
    public Material material;

    void Start()
    {
        rend = GetComponent<Renderer>();
        UpdateShaderProperties();
    }

    // Update is called once per frame
    void Update()
    {
         UpdateShaderProperties();
    }

    private void UpdateShaderProperties()
    {
        // Assigning the shared material every frame resets rend.material; the planes are set
        // through rend.sharedMaterials, as reading rend.materials would copy the materials each frame.
        rend.material = this.material;

        // The planes' normals point along their local -Z axis in world space, and TransformVector
        // includes scale.
        normal1 = plane1.transform.TransformVector(new Vector3(0, 0, -1f));
        normal2 = plane2.transform.TransformVector(new Vector3(0, 0, -1f));

        position1 = plane1.transform.position;
        position2 = plane2.transform.position;

        // One read a frame: each read of sharedMaterials copies the array.
        var materials = rend.sharedMaterials;
        for (var m = 0; m < materials.Length; ++m)
        {
            // Only materials using the sliced shader receive the plane vectors.
            if (materials[m].shader.name == "Custom/HalfLambertVCLMSliced")
            {
                materials[m].SetVector("_Plane1Normal", normal1);
                materials[m].SetVector("_Plane1Position", position1);
                materials[m].SetVector("_Plane2Normal", normal2);
                materials[m].SetVector("_Plane2Position", position2);

            }
        }
    }
}
