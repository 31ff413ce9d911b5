using UnityEngine;
/// <summary>
/// MeshCombiner is a component that allows to optimize a gameObject, by combining all the individual subgameObjects containing 3d parts belonging to this gameObject in one big mesh entity
/// </summary>
public class MeshCombiner : MonoBehaviour
{
    /// <summary>
    /// Merges every child mesh into this object's mesh so they are drawn in one pass.
    /// </summary>
    void Start()
    {
        // Translate and rotate transform back to world space
        foreach (Transform child in transform)
            child.position += transform.position;

        // Child matrices are baked in world space, so this object must sit at the origin unrotated
        // or its transform would apply twice.
        transform.position = Vector3.zero;
        transform.rotation = Quaternion.identity;

        // Make sure we only list mesh filters that actually
        // contain an existing mesh
        Component[] filters = GetComponentsInChildren(typeof(MeshFilter));
        // The array has one slot fewer than filters, so exactly one filter found, this object's
        // included, must lack a shared mesh.
        CombineInstance[] combine = new CombineInstance[filters.Length - 1];
        int i = 0;
        for (int j = 0; j < filters.Length; j++)
        {
            if ((filters[j] as MeshFilter).sharedMesh == null)
                continue;
            combine[i].mesh = (filters[j] as MeshFilter).sharedMesh;
            combine[i++].transform = filters[j].transform.localToWorldMatrix;

            // Hidden so the rock is not drawn twice.
            filters[j].renderer.enabled = false;
        }
        (GetComponent(typeof(MeshFilter)) as MeshFilter).mesh = new Mesh();
        (GetComponent(typeof(MeshFilter)) as MeshFilter).mesh.CombineMeshes(combine);

        // Use the material of the first child
        renderer.material = filters[0].renderer.sharedMaterial;
    }

    void Update()
    {
    }

}
