/*
 * Swaps the mesh on the first child MeshFilter between the upright and crushed meshes, chosen by a
 * flag.
 */
using UnityEngine;

public class NailBoard : MonoBehaviour {

    public Mesh upright;
    public Mesh crushed;

    public void SetCrushed(bool val)
    {
        if(val)
            GetComponentInChildren<MeshFilter>().mesh = crushed;
        else
            GetComponentInChildren<MeshFilter>().mesh = upright;
    }
}
