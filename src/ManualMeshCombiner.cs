/*
 * Merges the meshes of many objects into one mesh on a single created object, so they draw through
 * one renderer. Objects are added or removed by integer id. Every change rebuilds the combined
 * mesh from all stored filters and hides the renderers of the original objects.
 */
using UnityEngine;
using System.Collections.Generic;

public class ManualMeshCombiner
{
public GameObject MainGo;
private List<CombineInstance> combine;
private Dictionary<int, Component> meshFilters;
private MeshFilter thisMesh;
private Component tempComp;
/// <summary>
/// Last id issued; ids start at 1 and restart after Clear.
/// </summary>
private int _curId;
private CombineInstance tempCombInst;

public ManualMeshCombiner( Material material, Color color, string name, GameObject parent )
{
    Initialize( material, name, parent );
    MainGo.renderer.material.color = color;
}
public ManualMeshCombiner( Material material, string name, GameObject parent )
{
    Initialize( material, name, parent );
}
/// <summary>
/// Creates the combined object under parent, with a fresh mesh, the given material and shadows off.
/// </summary>
private void Initialize( Material material, string name, GameObject parent )
{
    MainGo = new GameObject();
    MainGo.AddComponent( typeof( MeshFilter ) );
    MainGo.AddComponent( typeof( MeshRenderer ) );
    MainGo.name = name;
    MainGo.renderer.castShadows = false;
    MainGo.renderer.receiveShadows = false;
    MainGo.renderer.material = material;
    MainGo.transform.parent = parent.transform;
    ( MainGo.GetComponent( typeof( MeshFilter ) ) as MeshFilter ).mesh = new Mesh();
    thisMesh = ( MainGo.GetComponent( typeof( MeshFilter ) ) as MeshFilter );
    meshFilters = new Dictionary<int, Component>();
    combine = new List<CombineInstance>();
    tempCombInst = new CombineInstance();
}
public void UpdateMeshes()
{
    combine.Clear();
    foreach( Component c in meshFilters.Values )
    {
        if( ( c as MeshFilter ).sharedMesh == null || thisMesh.mesh == ( c as MeshFilter ) ) continue;
        tempCombInst.mesh = ( c as MeshFilter ).sharedMesh;
        // CombineInstance is a struct, so adding the reused temporary stores a copy of it.
        tempCombInst.transform = c.transform.localToWorldMatrix;
        combine.Add( tempCombInst );
        // The originals are hidden because the combined mesh now draws them.
        c.renderer.enabled = false;
    }
    thisMesh.mesh.CombineMeshes( combine.ToArray() );
}
public int AddMesh( GameObject go )
{
    _curId++;
    tempComp = go.GetComponent( typeof( MeshFilter ) );
    // An object without a mesh filter has nothing to merge, so nothing is stored for it.
    if( tempComp != null ) meshFilters.Add( _curId, tempComp );
    go.transform.parent = MainGo.transform;
    UpdateMeshes();
    return _curId;
}
/// <summary>
/// Drops the id and rebuilds; the object's own renderer is not re-enabled here.
/// </summary>
public void RemoveMesh( int id )
{
    meshFilters.Remove( id );
    UpdateMeshes();
}
/// <summary>
/// Empties the combined mesh and destroys every child, which includes each object that was added.
/// </summary>
public void Clear()
{
    _curId = 0;
    meshFilters.Clear();
    combine.Clear();
    thisMesh.mesh.CombineMeshes( combine.ToArray() );
    foreach( Transform child in MainGo.transform )
        GameObject.Destroy( child.gameObject );
}
}
