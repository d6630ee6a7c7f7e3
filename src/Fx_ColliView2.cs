/*
 * Shows the BoxColliders of the direct children in two ways: as translucent gizmo cubes in the
 * editor, and at runtime as a textured quad on each collider's face. Both passes first make the
 * collider size positive on every axis and write it back to the collider. Start gives each child a
 * MeshFilter and a MeshRenderer with mat when they are missing, then builds a four-vertex mesh
 * from the collider's center and size.
 */
using UnityEngine;

public class Fx_ColliView2 : MonoBehaviour {

	public Material mat;
	public Color colorAny = new Color(0.1f, 1f, 0f, 0.2f);

	public void OnDrawGizmos(){
		BoxCollider colli = null;
		foreach (Transform it in transform) {
			colli = it.GetComponent<BoxCollider>();
			if(colli == null)
				continue;
			
			Vector3 ex = colli.size;
			ex.x = Mathf.Abs (ex.x);
			ex.y = Mathf.Abs (ex.y);
			ex.z = Mathf.Abs (ex.z);
			// The absolute size is written back to the real collider, so drawing gizmos also
			// changes a negative size on the component itself.
			colli.size = ex;
			
			Gizmos.color = colorAny;
			// Drawing in the child's local space lets the collider's center and size be used
			// without converting them to world space.
			Gizmos.matrix = it.localToWorldMatrix;
			Gizmos.DrawCube(Vector3.zero + colli.center, colli.size);
		}
	}
	
	public void Start () {
		foreach (Transform it in transform) {
			
			MeshFilter meshFilter = it.gameObject.GetComponent<MeshFilter>();
			if (meshFilter == null) {
				meshFilter = it.gameObject.AddComponent (typeof(MeshFilter)) as MeshFilter;
			}
			
			MeshRenderer meshRenderer = it.gameObject.GetComponent<MeshRenderer>();
			if (meshRenderer == null) {
				meshRenderer = it.gameObject.AddComponent (typeof(MeshRenderer)) as MeshRenderer;
			}
			meshRenderer.material = mat;
			
			Mesh quadMesh = new Mesh();
			quadMesh.Clear();
			
			// A child without a BoxCollider keeps the added filter and renderer and the material,
			// but it gets no mesh.
			BoxCollider colli = it.GetComponent<BoxCollider>();
			if(colli == null)
				continue;
			Vector3 ex1 = colli.size;
			ex1.x = Mathf.Abs (ex1.x);
			ex1.y = Mathf.Abs (ex1.y);
			ex1.z = Mathf.Abs (ex1.z);
			colli.size = ex1;
			
			//vertexs           
			Vector3 exCenter = colli.center;
			Vector3 ex = colli.size;
			// The corners lie on the collider face at half depth toward local +z. ex6 is
			// bottom-right, ex5 top-right, ex4 bottom-left and ex3 top-left. For example, size
			// (2,1,1) with a zero center gives ex6 = (1,-0.5,0.5).
			Vector3 ex6 = new Vector3(0.5f * ex.x + exCenter.x, -0.5f * ex.y + exCenter.y, 0.5f * ex.z + exCenter.z);
			Vector3 ex5 = new Vector3(0.5f * ex.x + exCenter.x, 0.5f * ex.y + exCenter.y, 0.5f * ex.z + exCenter.z);
			Vector3 ex4 = new Vector3(-0.5f * ex.x + exCenter.x, -0.5f * ex.y + exCenter.y, 0.5f * ex.z + exCenter.z);
			Vector3 ex3 = new Vector3(-0.5f * ex.x + exCenter.x, 0.5f * ex.y + exCenter.y, 0.5f * ex.z + exCenter.z);
			// Vertex order matters for the triangles and UVs set next. The bottom corners get v =
			// 1 and the top corners get v = 0, so the texture's v runs opposite to local y while u
			// follows x.
			quadMesh.vertices = new Vector3[] {ex6 , ex5, ex4, ex3};
			
			//triangle vertexs
			quadMesh.triangles = new int[] { 2, 1, 0 , 3, 1, 2};
			
			//UVs
			quadMesh.uv = new Vector2[] { new Vector2(1,1), new Vector2(1,0), new Vector2(0,1), new Vector2(0,0) };   
			
			
			//Recalculate various properties of the mesh.
			quadMesh.RecalculateBounds();
			quadMesh.RecalculateNormals();
			
			//Attach mesh to mesh filter.
			meshFilter.mesh = quadMesh; 
		}
	}
}
