using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class NetworkModeEdgeLoop : MonoBehaviour 
{
    //set by hand
    public float ExtrudeHeight = 1f;

    public bool flipNormals;

    public bool flipWalls;


	/// <summary>
	/// Only pointA of each edge feeds the top and bottom faces, so edges must run in order around
	/// the outline, each pointB being the next edge's pointA.
	/// </summary>
	public EdgeLoop.Edge[] loop;
	MeshFilter meshFilter;


	void Start()
	{
		// Removes only this component once Start runs; the built mesh stays on the MeshFilter, so
		// Build has to happen before then.
		Destroy(this);
	}

	public void Init()
	{
		Build();
	}

	public void Build()
	{
		Material baseMat = null;

		//triangulator: compute faces
		Vector2[] vec2Array = new Vector2[loop.Length];
		int vec2ArrayCount = 0;
		// Drops y and projects each point onto the x,z plane for the 2D triangulator.
		foreach (EdgeLoop.Edge os in loop)
		{

			Vector2 vecTemp = new Vector2(os.pointA.x, os.pointA.z);
			vec2Array[vec2ArrayCount] = vecTemp;
			vec2ArrayCount++;
		}
		Triangulator triangulator = new Triangulator(vec2Array);
		int[] indices = triangulator.Triangulate(flipNormals);
		
		Vector3[] vertices = new Vector3[vec2Array.Length];
		for (int i = 0; i < vertices.Length; i++)
		{
			vertices[i] = new Vector3(vec2Array[i].x, 0, vec2Array[i].y);
		}
		Mesh topMesh = new Mesh();
		topMesh.vertices = vertices;
		topMesh.triangles = indices;
		
		
		GetComponent<Renderer>().material = baseMat;
		meshFilter = gameObject.GetComponent<MeshFilter>();
		// Extrude works on a copy of the vertices, so the array stays at y = 0 for the bottom
		// face.
		meshFilter.mesh = Extrude(topMesh);

		// Create bottom face as a mesh, separate from the extruded sides...
		GameObject bottomChild = new GameObject();

		Mesh bottomMesh = new Mesh();
		bottomMesh.vertices = vertices;
		// The opposite flag makes the bottom face point the other way from the top.
		bottomMesh.triangles = triangulator.Triangulate(!flipNormals);

		bottomMesh.RecalculateNormals();

		bottomMesh.RecalculateBounds();


		MeshFilter bottomMeshFiliter = bottomChild.AddComponent<MeshFilter>();

		MeshRenderer thisRenderer = bottomChild.AddComponent<MeshRenderer>();
		thisRenderer.material = baseMat;

        //we want to keep the bottom mesh from the original object,
        //so we let this MeshFilter retain the bottomMesh
		bottomMeshFiliter.mesh = bottomMesh;

		//we make the bottomChild child of this object, so that we can combine them later
		bottomChild.transform.parent = transform;


		//wall edges
		//For each edge in the loop, make a mesh from the edge
		foreach (EdgeLoop.Edge edge in loop)
		{
            //contains the mesh's verts
			Vector3[] vertices2 = new Vector3[]
		    {
                new Vector3(edge.pointA.x, 0, edge.pointA.z), 
                new Vector3(edge.pointB.x, 0, edge.pointB.z),

                //2 top verts
                new Vector3(edge.pointA.x, transform.position.y + ExtrudeHeight, edge.pointA.z),
                new Vector3(edge.pointB.x, transform.position.y + ExtrudeHeight, edge.pointB.z)
            };


            //contains the mesh's triangles
            List<int> vertexIndices = new List<int>();
            // Verts 0,1 are bottom A,B and 2,3 are top A,B, so these two triangles cover the wall
            // quad.
            vertexIndices.Add (3);
            vertexIndices.Add (1);
            vertexIndices.Add (2);   

            vertexIndices.Add (2);
            vertexIndices.Add (1);
            vertexIndices.Add (0);
			

			// Each flag reverses the winding; setting both restores the default order.
			if (flipNormals)
			{
				vertexIndices.Reverse();
			}


			if (flipWalls)
			{
				vertexIndices.Reverse();
			}

			Mesh edgeMesh = new Mesh();
			edgeMesh.vertices = vertices2;
			edgeMesh.triangles = vertexIndices.ToArray();
			edgeMesh.RecalculateBounds();
			edgeMesh.RecalculateNormals();
			


			GameObject edgeMeshGO = new GameObject();
			MeshRenderer temp1 = edgeMeshGO.AddComponent<MeshRenderer>();
            temp1.material = baseMat;
			meshFilter = edgeMeshGO.AddComponent<MeshFilter>();
            
            meshFilter.mesh = edgeMesh;
			edgeMeshGO.transform.parent = transform;
		}

		Combine();
    
    }

	public Mesh Extrude(Mesh mesh)
	{
		//raises every vertex of the given mesh to the extrude height
		int[] tris = mesh.triangles;
		Vector3[] verts = mesh.vertices;
		Mesh topMesh = new Mesh();


		//for each triangle set the y to extrude height
		for (int i = 0; i < mesh.triangles.Length / 3; i++)
		{
			// Top height is transform.position.y + ExtrudeHeight, e.g. y 2 and height 1 give 3,
			// while the bottom stays at 0.
			verts[tris[i*3]].y = transform.position.y + ExtrudeHeight;
			verts[tris[i*3 + 1]].y = transform.position.y + ExtrudeHeight;
			verts[tris[i*3 + 2]].y = transform.position.y + ExtrudeHeight;
		}
		
		topMesh.vertices = verts;
		topMesh.triangles = tris;
		topMesh.RecalculateBounds();
		topMesh.RecalculateNormals();		
		return topMesh;
	}

	// Combine extruded mesh with bottom mesh
	void Combine()
	{
		// Includes this object's own filter holding the top mesh, plus the bottom and wall
		// children.
		Component[] meshFilters = GetComponentsInChildren<MeshFilter>();
		CombineInstance[] combine = new CombineInstance[meshFilters.Length];

		for (int i = 0; i < meshFilters.Length; i++)
		{
			MeshFilter meshFilter = (MeshFilter)meshFilters[i];

			//combine the child and parent meshes
			combine[i].mesh = meshFilter.sharedMesh;
			combine[i].transform = meshFilter.gameObject == transform.gameObject ? Matrix4x4.identity : meshFilter.transform.localToWorldMatrix;

			// Don't destroy the parent object's mesh filter since we need it to hold the combined mesh...
			if (meshFilters[i].gameObject != transform.gameObject)
			{
				// Safe here because this child's sharedMesh was already stored in combine.
				DestroyImmediate(meshFilters[i].gameObject);
			}

		}
			
		//finished
		transform.GetComponent<MeshFilter>().sharedMesh = new Mesh();
		// Merges into one submesh and applies each transform.
		transform.GetComponent<MeshFilter>().sharedMesh.CombineMeshes(combine, true, true);
		transform.gameObject.SetActive(true);		
	}
}
