/*
 * Tints this object's mesh material with the color set on the component.
 */
using UnityEngine;

public class TextColor : MonoBehaviour {

    public Color color;

    void Awake()
    {
        transform.GetComponent<MeshRenderer>().material.SetColor("_Color", color);
    }
}
