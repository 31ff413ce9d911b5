/*
 * Builds a rock layout at start and merges it into one mesh on this object. Start first calls
 * CreateSideRocks and then CreateGameRocks. Each of these instantiates a prefab at positions
 * scaled by MainController.offsetX and MainController.offsetZ, gives it a random turn and parents
 * it to this transform. Once every rock is a child, Start moves the root to the origin, gathers
 * the MeshFilters under it, copies their meshes with their world matrices into a new mesh on this
 * object's own MeshFilter, and hides the child renderers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SideRocksCreator : MonoBehaviour
{

    /// <summary>
    /// Prefab placed around the outside of the layout by CreateSideRocks; 24 copies are made.
    /// </summary>
    public GameObject sideRock;
    /// <summary>
    /// Prefab placed in the inner columns by CreateGameRocks; 37 copies are made, each lowered to y
    /// = -0.3.
    /// </summary>
    public GameObject gameRock;

    /// <summary>
    /// Holds every instantiated rock in creation order, so each block reaches the object it has
    /// just added through rocks[rocks.Count - 1].
    /// </summary>
    private List<GameObject> rocks;
    // Use this for initialization
    void Start()
    {
        rocks = new List<GameObject>();
        // Both creators must run before the mesh gathering below, since only objects that are
        // already children at that point end up in the combined mesh.
        CreateSideRocks();
        CreateGameRocks();

        // Each child is shifted by the root's position before the root is zeroed and its rotation
        // is reset. After that, each child's localToWorldMatrix equals its transform relative to
        // this object, which is the frame of this object's mesh.
        foreach (Transform child in transform)
            child.position += transform.position;

        transform.position = Vector3.zero;
        transform.rotation = Quaternion.identity;

        // GetComponentsInChildren also returns the MeshFilter on this object itself. The combine
        // array has one slot fewer than the filters found, filters with no shared mesh are
        // skipped, and i counts only the slots that are filled.
        Component[] filters = GetComponentsInChildren(typeof(MeshFilter));
        CombineInstance[] combine = new CombineInstance[filters.Length - 1];
        int i = 0;
        for (int j = 0; j < filters.Length; j++)
        {
            if ((filters[j] as MeshFilter).sharedMesh == null)
                continue;
            combine[i].mesh = (filters[j] as MeshFilter).sharedMesh;
            combine[i++].transform = filters[j].transform.localToWorldMatrix;

            // The child stays in the scene but is no longer drawn, because its geometry is now
            // drawn through this object's combined mesh.
            filters[j].renderer.enabled = false;
        }
        (GetComponent(typeof(MeshFilter)) as MeshFilter).mesh = new Mesh();
        (GetComponent(typeof(MeshFilter)) as MeshFilter).mesh.CombineMeshes(combine);

        // The material of the first filter found is used for the whole combined mesh.
        renderer.material = filters[0].renderer.sharedMaterial;
    }

    void CreateSideRocks()
    {
        // Five pairs at x = ±2·offsetX, with z going 2, 1, 0, -1, -2 times offsetZ as i runs from
        // 0 to 4.
        for (int i = 0; i < 5; i++)
        {
            rocks.Add(Instantiate(sideRock,
                                  new Vector3(MainController.offsetX * 2, 0,
                                  MainController.offsetZ * 2 - MainController.offsetZ * i),
                                  Quaternion.identity) as GameObject);
            // With int arguments Range(0, 5) yields 0 to 4, so the turn about y is 0, 60, 120, 180
            // or 240 degrees, while every rock gets the same 270 about x.
            rocks[rocks.Count - 1].transform.Rotate(270, UnityEngine.Random.Range(0, 5) * 60, 0);
            rocks[rocks.Count - 1].transform.parent = transform;

            rocks.Add(Instantiate(sideRock,
                                  new Vector3(-MainController.offsetX * 2, 0,
                                  MainController.offsetZ * 2 - MainController.offsetZ * i),
                                  Quaternion.identity) as GameObject);
            rocks[rocks.Count - 1].transform.Rotate(270, UnityEngine.Random.Range(0, 5) * 60, 0);
            rocks[rocks.Count - 1].transform.parent = transform;
        }

        // One rock at each end of the z axis, at ±4·offsetZ with x = 0.
        rocks.Add(Instantiate(sideRock,
                              new Vector3(0, 0,
                              MainController.offsetZ * 4),
                              Quaternion.identity) as GameObject);
        rocks[rocks.Count - 1].transform.Rotate(270, UnityEngine.Random.Range(0, 5) * 60, 0);
        rocks[rocks.Count - 1].transform.parent = transform;

        rocks.Add(Instantiate(sideRock,
                              new Vector3(0, 0,
                              -MainController.offsetZ * 4),
                              Quaternion.identity) as GameObject);
        rocks[rocks.Count - 1].transform.Rotate(270, UnityEngine.Random.Range(0, 5) * 60, 0);
        rocks[rocks.Count - 1].transform.parent = transform;


        // Three rocks per quadrant along a diagonal: for i = 0, 1, 2 the x distance is 1.5, 1 and
        // 0.5 times offsetX and the z distance is 2.5, 3 and 3.5 times offsetZ. The four Add calls
        // mirror each point in x and z.
        for (int i = 0; i < 3; i++)
        {
            rocks.Add(Instantiate(sideRock,
                                 new Vector3(MainController.offsetX * 1.5f - MainController.offsetX / 2 * i, 0,
                                 MainController.offsetZ * 2.5f + MainController.offsetZ / 2 * i),
                                 Quaternion.identity) as GameObject);
            rocks[rocks.Count - 1].transform.Rotate(270, UnityEngine.Random.Range(0, 5) * 60, 0);
            rocks[rocks.Count - 1].transform.parent = transform;

            rocks.Add(Instantiate(sideRock,
                                 new Vector3(-(MainController.offsetX * 1.5f - MainController.offsetX / 2 * i), 0,
                                 MainController.offsetZ * 2.5f + MainController.offsetZ / 2 * i),
                                 Quaternion.identity) as GameObject);
            rocks[rocks.Count - 1].transform.Rotate(270, UnityEngine.Random.Range(0, 5) * 60, 0);
            rocks[rocks.Count - 1].transform.parent = transform;

            rocks.Add(Instantiate(sideRock,
                                 new Vector3(MainController.offsetX * 1.5f - MainController.offsetX / 2 * i, 0,
                                 -(MainController.offsetZ * 2.5f + MainController.offsetZ / 2 * i)),
                                 Quaternion.identity) as GameObject);
            rocks[rocks.Count - 1].transform.Rotate(270, UnityEngine.Random.Range(0, 5) * 60, 0);
            rocks[rocks.Count - 1].transform.parent = transform;

            rocks.Add(Instantiate(sideRock,
                                 new Vector3(-(MainController.offsetX * 1.5f - MainController.offsetX / 2 * i), 0,
                                 -(MainController.offsetZ * 2.5f + MainController.offsetZ / 2 * i)),
                                 Quaternion.identity) as GameObject);
            rocks[rocks.Count - 1].transform.Rotate(270, UnityEngine.Random.Range(0, 5) * 60, 0);
            rocks[rocks.Count - 1].transform.parent = transform;
        }
    }

    void CreateGameRocks()
    {
        // Game rocks form columns mirrored about x = 0 that get longer toward the centre. There
        // are 4 rocks at ±1.5·offsetX (z from 1.5 to -1.5 times offsetZ), 5 at ±offsetX, 6 at
        // ±0.5·offsetX and 7 at x = 0.
        for (int i = 0; i < 4; i++)
        {
            rocks.Add(Instantiate(gameRock,
                                  new Vector3(MainController.offsetX * 1.5f, -0.3f,
                                  MainController.offsetZ * 1.5f - MainController.offsetZ * i),
                                  Quaternion.identity) as GameObject);
            rocks[rocks.Count - 1].transform.Rotate(270, UnityEngine.Random.Range(0, 5) * 60, 0);
            rocks[rocks.Count - 1].transform.parent = transform;

            rocks.Add(Instantiate(gameRock,
                                  new Vector3(-MainController.offsetX * 1.5f, -0.3f,
                                  MainController.offsetZ * 1.5f - MainController.offsetZ * i),
                                  Quaternion.identity) as GameObject);
            rocks[rocks.Count - 1].transform.Rotate(270, UnityEngine.Random.Range(0, 5) * 60, 0);
            rocks[rocks.Count - 1].transform.parent = transform;
        }

        // z runs from 2·offsetZ down to -2·offsetZ in steps of offsetZ.
        for (int i = 0; i < 5; i++)
        {
            rocks.Add(Instantiate(gameRock,
                                  new Vector3(MainController.offsetX * 1, -0.3f,
                                  MainController.offsetZ * 2 - MainController.offsetZ * i),
                                  Quaternion.identity) as GameObject);
            rocks[rocks.Count - 1].transform.Rotate(270, UnityEngine.Random.Range(0, 5) * 60, 0);
            rocks[rocks.Count - 1].transform.parent = transform;

            rocks.Add(Instantiate(gameRock,
                                  new Vector3(-MainController.offsetX * 1, -0.3f,
                                  MainController.offsetZ * 2 - MainController.offsetZ * i),
                                  Quaternion.identity) as GameObject);
            rocks[rocks.Count - 1].transform.Rotate(270, UnityEngine.Random.Range(0, 5) * 60, 0);
            rocks[rocks.Count - 1].transform.parent = transform;
        }

        // z runs from 2.5·offsetZ down to -2.5·offsetZ.
        for (int i = 0; i < 6; i++)
        {
            rocks.Add(Instantiate(gameRock,
                                  new Vector3(MainController.offsetX * 0.5f, -0.3f,
                                  MainController.offsetZ * 2.5f - MainController.offsetZ * i),
                                  Quaternion.identity) as GameObject);
            rocks[rocks.Count - 1].transform.Rotate(270, UnityEngine.Random.Range(0, 5) * 60, 0);
            rocks[rocks.Count - 1].transform.parent = transform;

            rocks.Add(Instantiate(gameRock,
                                  new Vector3(-MainController.offsetX * 0.5f, -0.3f,
                                  MainController.offsetZ *2.5f - MainController.offsetZ * i),
                                  Quaternion.identity) as GameObject);
            rocks[rocks.Count - 1].transform.Rotate(270, UnityEngine.Random.Range(0, 5) * 60, 0);
            rocks[rocks.Count - 1].transform.parent = transform;
        }

        // The centre column is placed once and not mirrored, with z from 3·offsetZ down to
        // -3·offsetZ.
        for (int i = 0; i < 7; i++)
        {
            rocks.Add(Instantiate(gameRock,
                                  new Vector3(0, -0.3f,
                                  MainController.offsetZ * 3 - MainController.offsetZ * i),
                                  Quaternion.identity) as GameObject);
            rocks[rocks.Count - 1].transform.Rotate(270, UnityEngine.Random.Range(0, 5) * 60, 0);
            rocks[rocks.Count - 1].transform.parent = transform;
        }
    }
}
