/*
 * Holds a model's turning and attack transforms. GetMeshrenderers refills Renderers with the mesh
 * renderers on this object and its children.
 */
using UnityEngine;

public class ModelData : MonoBehaviour
{
    public Transform MoveTower;
    public Transform AttackPoint;
    public MeshRenderer[] Renderers;

    public void GetMeshrenderers()
    {
        Renderers = GetComponentsInChildren<MeshRenderer>();
    }
}
