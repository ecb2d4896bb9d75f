/*
 * Gives this object's particle system a mesh shape built from the public vertex and triangle
 * arrays, and assigns both arrays again every frame so edits to them show up.
 */
using UnityEngine;

public class ZoneMesh : MonoBehaviour
{
	public Vector3[] newVertices;
	public Vector2[] newUV;
	public int[] newTriangles;
	private Mesh mesh;

	private void Start()
	{
		mesh = new Mesh();
		ParticleSystem p = GetComponent<ParticleSystem>();
		ParticleSystem.ShapeModule shape = p.shape;
		shape.mesh = mesh;
		mesh.vertices = newVertices;
		mesh.triangles = newTriangles;
}

    void Update()
    {
		mesh.vertices = newVertices;
		mesh.triangles = newTriangles;
	}
}
