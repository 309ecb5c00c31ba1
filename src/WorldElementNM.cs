/*
 * Turns batches of triangle geometry into Unity meshes grouped by material index, and holds small
 * data classes for road and track layout plus a cubic polynomial. Callers fill a buffer's
 * vectorlist and uvlist in step, three entries per triangle, then call Finalize, which builds the
 * mesh and empties those two lists for the next batch. MaterialBufferx makes a new static object
 * for each batch. MaterialBuffery instead grows one shared mesh per material, records the grid
 * cell (x,z) of every vertex so a cell's triangles can be blanked later and their slots reused,
 * and needs Apply after Finalize to upload its lists. PolySimple can press a triangle into a
 * terrain heightmap array by casting vertical rays.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class MaterialBufferx
{
	public int Triangles;
	public int MaterialIndex;
	public int MakeCollider;
	public int WrappingMode;
	public string MaterialName;
	public float Kp;
	public Material Mat;
	public List <Vector3>vectorlist=new List<Vector3>();
	public List <Vector2>uvlist=new List<Vector2>();
	public  List <PolySimple> Polys=new List <PolySimple>();


	public static Shader SimpleShader=null;

	public MaterialBufferx( int aMaterialIndex,int aMakeCollider,int aWrappingMode,string aMaterialName)
	{
		MaterialIndex=aMaterialIndex;
		MaterialName=aMaterialName;
		MakeCollider=aMakeCollider;
		WrappingMode=aWrappingMode;
	}

	public static int[] PolyCount=new int[200];

	public void Finalize1()
	{
		Debug.Log ("Hop");
	}

	/// <summary>
	/// Builds a separate child object from the current batch. For index 6 it returns at once,
	/// before the lists are cleared, so that batch's vertices stay in the lists.
	/// </summary>
	public void Finalize (GameObject parentObject,Vector3 center)
	{
		if (MaterialIndex==6)
		{
			return;
		}

		GameObject g=null;

		// Integer division drops a trailing partial triangle: 7 vertices give 2 triangles. uvlist
		// needs at least tricount*3 entries, or the indexing below throws.
		int tricount=vectorlist.Count/3;

		// A batch with no full triangle, or a material index of zero or below, creates nothing,
		// but the lists are still cleared at the end.
		if (tricount>0 && MaterialIndex>0)
		{
			g=new GameObject("WorldElementMat_"+MaterialIndex.ToString()+"_"+Kp.ToString("0")+" Tris="+tricount);

			g.transform.position=center;
			g.transform.parent=parentObject.transform;
			g.isStatic=true;

			// The attributes on RoadElement2 make AddComponent also add a MeshFilter, MeshRenderer
			// and MeshCollider, which is why the GetComponent calls here and for the collider find
			// them.
			RoadElement2 element=g.AddComponent<RoadElement2>();
			MeshFilter filter=g.GetComponent<MeshFilter>();
			filter.mesh=new Mesh();

			// The loaded material is the shared asset, so changing its shader affects every object
			// that uses it. A missing resource gets a plain material of its own.
			if (Mat==null)
				Mat=Resources.Load(MaterialName,typeof(Material)) as Material;
			if (Mat==null)
				Mat=new Material(Shader.Find("Mobile/Diffuse"));

			// Every material first gets the plain diffuse shader. The checks below replace it for
			// particular indices, and since their index sets do not overlap, at most one applies.
			// SimpleShader is static, so it ends up holding whatever shader was assigned last by
			// any buffer.
			SimpleShader = Shader.Find("Mobile/Diffuse");
			Mat.shader=SimpleShader;

			if (MaterialIndex==25)
			{
				SimpleShader = Shader.Find("Mobile/Particles/FensaniaFixFence");
				Mat.shader=SimpleShader;
			}

			if (MaterialIndex==30)
			{
				SimpleShader = Shader.Find("Mobile/Particles/FensaniaFixWood");
				Mat.shader=SimpleShader;
			}

			if (MaterialIndex==29)
			{
				SimpleShader = Shader.Find("Mobile/Particles/FensaniaFixWood");
				Mat.shader=SimpleShader;
			}

			if (MaterialIndex==66)
			{
				SimpleShader = Shader.Find("Mobile/Particles/FensaniaFixTrees");
				Mat.shader=SimpleShader;
			}

			if (MaterialIndex==67)
			{
				SimpleShader = Shader.Find("Mobile/Particles/FensaniaFixGrass");
				Mat.shader=SimpleShader;
			}

			if (MaterialIndex==113 || MaterialIndex==52 )
			{
				SimpleShader = Shader.Find("Mobile/Particles/Fensania Alpha Blended");
				Mat.shader=SimpleShader;
			}

			if (MaterialIndex==16)
			{
				SimpleShader = Shader.Find("Mobile/Particles/FensaniaFixFence");
				Mat.shader=SimpleShader;
			}

			if (MaterialIndex==59)
			{
				SimpleShader = Shader.Find("Mobile/Particles/Fensania Alpha Tree");
				Mat.shader=SimpleShader;
			}

			if (MaterialIndex==81 || MaterialIndex==82 ||  MaterialIndex==80)
			{
				SimpleShader = Shader.Find("Mobile/Particles/Additive");
				Mat.shader=SimpleShader;
			}

			// Kp has already been used in the object name above and is reset only afterwards.
			Kp=0;

			element.renderer.material=Mat;

			// filter.mesh was assigned above, so sharedMesh is normally set here and the null
			// branch is a fallback.
			Mesh mesh=filter.sharedMesh;

			if (mesh==null)
			{
				filter.mesh=new Mesh();
				mesh=filter.sharedMesh;
			}




			mesh.Clear();

			// No vertex is shared between triangles. Each triangle owns three consecutive
			// vertices, so the index buffer is the identity: for 2 triangles, tri is 0,1,2,3,4,5.
			Vector3[] v = new Vector3[tricount * 3];
			int[] tri = new int[tricount*3];
			Vector2[] uv = new Vector2[tricount * 3];

			// Running tally per material index. The array has 200 slots, so an index of 200 or
			// more throws here.
			PolyCount[MaterialIndex]+=tricount;

			for(int k=0;k<tricount;k++)
			{
				v[k*3]=vectorlist[k*3];
				v[k*3+1]=vectorlist[k*3+1];
				v[k*3+2]=vectorlist[k*3+2];
			}

			for(int k=0;k<tricount;k++)
			{
				uv[k*3]=uvlist[k*3];
				uv[k*3+1]=uvlist[k*3+1];
				uv[k*3+2]=uvlist[k*3+2];
			}

			for(int k=0;k<tricount;k++)
			{	
				tri[k*3]=k*3;
				tri[k*3+1]=k*3+1;
				tri[k*3+2]=k*3+2;	
			}

			mesh.vertices=v;
			mesh.triangles=tri;
			mesh.uv=uv;
			mesh.RecalculateNormals();
			mesh.RecalculateBounds();
			mesh.Optimize();

			// Index 2 geometry is built but not drawn. If MakeCollider is 1 it still becomes a
			// collider.
			if (MaterialIndex==2)
			{
				g.renderer.enabled=false;
			}


			// The collider shares the same mesh instance as the renderer.
			if (MakeCollider==1)
			{
				MeshCollider collider=g.GetComponent<MeshCollider>();
				collider.sharedMesh=mesh;
			}
		}
		vectorlist.Clear();
		uvlist.Clear();	
	}

}

/// <summary>
/// Keeps one persistent mesh per material, which later batches from different cells are merged
/// into.
/// </summary>
public class MaterialBuffery
{
	public int Triangles;
	public int MaterialIndex;
	public int MakeCollider;
	public int WrappingMode;
	public string MaterialName;
	public float Kp;
	public Material Mat;

	public int MaxSize=3000;
	public List <Vector3>vectorlist=new List<Vector3>();
	public List <int>triangleslist=new List<int>();
	/// <summary>
	/// xlist and zlist run parallel to meshverticeslist, one entry per vertex, and hold the cell
	/// that the vertex came from. A value of -1 marks a freed slot.
	/// </summary>
	public List <int>xlist=new List<int>();
	public List <int>zlist=new List<int>();
	public List <Vector2>uvlist=new List<Vector2>();
	public  List <PolySimple> Polys=new List <PolySimple>();

	Mesh mesh;

	public List <Vector3>meshverticeslist=new List<Vector3>();
	public List <int>meshtriangleslist=new List<int>();
	public List <Vector2>meshuvlist=new List<Vector2>();

	/// <summary>
	/// Freed vertex slots, in the order they were freed. Finalize reuses them from the front, three
	/// at a time.
	/// </summary>
	public List <int> freeindex=new List<int>();

	public int TriangleCount;
	public int DoApply;

	public static Shader SimpleShader=null;

	public MeshRenderer meshRenderer;
	MeshFilter meshFilter=null;
	GameObject gameObject;

	Vector3[]meshvertices;
	int[]meshtriangles;
	Vector2[]meshuv;


	public MaterialBuffery( int aMaterialIndex,int aMakeCollider,int aWrappingMode,string aMaterialName)
	{
		MaterialIndex=aMaterialIndex;
		MaterialName=aMaterialName;
		MakeCollider=aMakeCollider;
		WrappingMode=aWrappingMode;
	}

	public static int[] PolyCount=new int[200];

	public void Finalize1()
	{
		Debug.Log ("Hop");
	}

	/// <summary>
	/// Scans every stored vertex and collapses those from cell (x,z) onto the local origin, so
	/// their triangles become degenerate and draw nothing. UVs and indices are left in place. Only
	/// the vertex array is re-uploaded, directly to the mesh rather than through Apply. Collider
	/// objects made for that cell are not touched.
	/// </summary>
	public void DeleteTrianglesInCell (int x,int z)
	{
		int found=0;
		for (int i=0;i<meshverticeslist.Count; i++)
		{
			// Logs when the parallel lists have drifted apart. If xlist is shorter, the indexing
			// below throws.
			if (meshverticeslist.Count!=xlist.Count)
			{
				Debug.Log("MeshVertices="+meshverticeslist.Count+" xlist="+xlist.Count);
			}
			if (xlist[i]==x && zlist[i]==z)
			{
				meshverticeslist[i]=new Vector3(0,0,0);
				xlist[i]=-1;
				zlist[i]=-1;
				freeindex.Add(i);
				found++;
			}


		}

		if (found>0)
		{
			mesh.vertices=meshverticeslist.ToArray();
		}
	}


	/// <summary>
	/// Merges the current batch into the persistent lists and tags every vertex with cell (x,z).
	/// The mesh itself is updated only by Apply.
	/// </summary>
	public void Finalize (GameObject parentObject,Vector3 center,int x,int z)
	{
		GameObject gcol=null;
		if (MaterialIndex==6)
		{
			return;
		}
		int tricount=vectorlist.Count/3;

		// meshvertices being null marks the first call. On that call the holder object, the
		// material, the shader choice and the renderer are set up once, in the same way as in
		// MaterialBufferx.
		if (meshvertices==null)
		{
			Debug.Log("Create buffers for material "+MaterialIndex);
			meshvertices=new Vector3[MaxSize * 3];
			meshtriangles=new int[MaxSize * 3];
			meshuv=new Vector2[MaxSize * 3];

			for(int i=0;i<MaxSize*3;i++)
			{
				meshvertices[i]=new Vector3(UnityEngine.Random.Range (0,100),100+UnityEngine.Random.Range (0,100),UnityEngine.Random.Range (0,100));
				meshuv[i]=Vector2.zero;meshtriangles[i]=i;
			}

			TriangleCount=0;

			gameObject=new GameObject("WorldElementMat_"+MaterialIndex.ToString());

			gameObject.transform.position=center;
			gameObject.transform.parent=parentObject.transform;
			gameObject.isStatic=true;

			if (Mat==null)
				Mat=Resources.Load(MaterialName,typeof(Material)) as Material;
			if (Mat==null)
				Mat=new Material(Shader.Find("Mobile/Diffuse"));

			SimpleShader = Shader.Find("Mobile/Diffuse");
			Mat.shader=SimpleShader;

			if (MaterialIndex==25)
			{
				SimpleShader = Shader.Find("Mobile/Particles/FensaniaFixFence");
				Mat.shader=SimpleShader;
			}

			if (MaterialIndex==30)
			{
				SimpleShader = Shader.Find("Mobile/Particles/FensaniaFixWood");
				Mat.shader=SimpleShader;
			}

			if (MaterialIndex==29)
			{
				SimpleShader = Shader.Find("Mobile/Particles/FensaniaFixWood");
				Mat.shader=SimpleShader;
			}

			if (MaterialIndex==66)
			{
				SimpleShader = Shader.Find("Mobile/Particles/FensaniaFixTrees");
				Mat.shader=SimpleShader;
			}

			if (MaterialIndex==67)
			{
				SimpleShader = Shader.Find("Mobile/Particles/FensaniaFixGrass");
				Mat.shader=SimpleShader;
			}

			if (MaterialIndex==113 || MaterialIndex==52 )
			{
				SimpleShader = Shader.Find("Mobile/Particles/Fensania Alpha Blended");
				Mat.shader=SimpleShader;
			}

			if (MaterialIndex==16)
			{
				SimpleShader = Shader.Find("Mobile/Particles/FensaniaFixFence");
				Mat.shader=SimpleShader;
			}

			if (MaterialIndex==59)
			{
				SimpleShader = Shader.Find("Mobile/Particles/Fensania Alpha Tree");
				Mat.shader=SimpleShader;
			}

			if (MaterialIndex==81 || MaterialIndex==82 ||  MaterialIndex==80)
			{
				SimpleShader = Shader.Find("Mobile/Particles/Additive");
				Mat.shader=SimpleShader;
			}

			if (meshRenderer==null)
			{
				meshRenderer=gameObject.GetComponent<MeshRenderer>();
			}

			if (meshRenderer==null)
			{
				meshRenderer=gameObject.AddComponent<MeshRenderer>();
			}

			meshRenderer.material=Mat;

			Kp=0;

		}

		// DoApply is set only when a batch adds triangles, which is also the only path that
		// creates the mesh that Apply uses.
		if (tricount>0 && MaterialIndex>0)
		{
			PolyCount[MaterialIndex]+=tricount;
			TriangleCount=meshverticeslist.Count/3;
			DoApply=1;
			for(int i=0;i<tricount;i++)
			{
				// Freed slots come from DeleteTrianglesInCell in ascending order and in whole
				// triangles, because all three vertices of a triangle share a cell. Taking them
				// three at a time therefore refills an aligned triple i, i+1, i+2, which the
				// identity index buffer needs. For example, freed slots 6,7,8 receive the next
				// triangle and are then removed.
				if (freeindex.Count>=3)
				{
					int index0=freeindex[0];
					int index1=freeindex[1];
					int index2=freeindex[2];

					xlist[index0]=x;zlist[index0]=z;
					xlist[index1]=x;zlist[index1]=z;
					xlist[index2]=x;zlist[index2]=z;

					meshverticeslist[index0]=vectorlist[i*3];
					meshverticeslist[index1]=vectorlist[i*3+1];
					meshverticeslist[index2]=vectorlist[i*3+2];

					meshuvlist[index0]=uvlist[i*3];
					meshuvlist[index1]=uvlist[i*3+1];
					meshuvlist[index2]=uvlist[i*3+2];

					freeindex.RemoveAt(0);
					freeindex.RemoveAt(0);
					freeindex.RemoveAt(0);

				}
				else
				{
					xlist.Add(x);zlist.Add(z);
					xlist.Add(x);zlist.Add(z);
					xlist.Add(x);zlist.Add(z);

					meshverticeslist.Add(vectorlist[i*3]);
					meshverticeslist.Add(vectorlist[i*3+1]);
					meshverticeslist.Add(vectorlist[i*3+2]);

					meshuvlist.Add(uvlist[i*3]);
					meshuvlist.Add(uvlist[i*3+1]);
					meshuvlist.Add(uvlist[i*3+2]);
				}

			}

			
			// Batch-local indices 0..3n-1, which pair only with this batch's vectorlist and are
			// used only by the collider mesh below.
			for(int k=0;k<tricount;k++)
			{	
					triangleslist.Add(k*3);
					triangleslist.Add(k*3+1);
					triangleslist.Add(k*3+2);			
			}

			TriangleCount+=tricount;

			// Rebuilds the identity index list over all stored vertices, blanked ones included, so
			// freed triangles keep their place in the index buffer.
			meshtriangleslist.Clear();
			TriangleCount=meshverticeslist.Count/3;
			for(int i=0;i<TriangleCount;i++)
			{
				meshtriangleslist.Add(i*3);
				meshtriangleslist.Add(i*3+1);
				meshtriangleslist.Add(i*3+2);
			}



			// now setup triangle buffers

			if (TriangleCount>0)
			{
				
				if (meshFilter==null)
				{
					meshFilter=gameObject.GetComponent<MeshFilter>();
				}
				
				if (meshFilter==null)
				{
					meshFilter=gameObject.AddComponent<MeshFilter>();
				}
				
				// The mesh is created once and then reused by every later Finalize, Apply and
				// DeleteTrianglesInCell call.
				if (mesh==null)
				{
					meshFilter.mesh=new Mesh();
					mesh=meshFilter.sharedMesh;
				}
				
				if (MaterialIndex==2)
				{
					gameObject.renderer.enabled=false;
				}
				
				
				// Each call that adds triangles with MakeCollider set creates a new collider
				// object from this batch only, and registers it in WorldGenerator.ObjectsList with
				// the cell coordinates.
				if (MakeCollider==1)
				{
					gcol=new GameObject("Collider_"+MaterialIndex.ToString());			
					gcol.transform.position=center;
					gcol.transform.parent=parentObject.transform;
					gcol.isStatic=true;
					MeshCollider collider=gcol.AddComponent<MeshCollider>();
					Mesh mesh2=new Mesh();
					mesh2.vertices=vectorlist.ToArray();
					mesh2.triangles=triangleslist.ToArray();
					collider.sharedMesh=mesh2;
					WorldGenerator.ObjectsList.Add(new SceneObject (x,z,0,2,gcol));
				}
			}
		}


		// Only the batch lists are emptied. The mesh lists keep growing, apart from slots that are
		// reused.
		vectorlist.Clear();
		uvlist.Clear();	
		triangleslist.Clear();

	}

	/// <summary>
	/// Does nothing unless Finalize has queued changes. Clear comes first so that the new vertex,
	/// index and UV arrays are not checked against the old counts, and vertices are set before the
	/// triangles that refer to them.
	/// </summary>
	public void Apply ()
	{
		if (DoApply==0)
		{
			return;
		}

		mesh.Clear();
		mesh.vertices=meshverticeslist.ToArray();
		mesh.triangles=meshtriangleslist.ToArray();
		mesh.uv=meshuvlist.ToArray();
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();
		DoApply=0;
	}



}
/// <summary>
/// Stores a quad as four corners, their UVs, a level and four corner heights.
/// </summary>
public class PolySimple
{
	public int  MaterialIndex;

	public Vector3 p0;
	public Vector3 p1;
	public Vector3 p2;
	public Vector3 p3;
	public Vector2 uv0;
	public Vector2 uv1;
	public Vector2 uv2;
	public Vector2 uv3;
	public int Level;
	public int Height0;
	public int Height1;
	public int Height2;
	public int Height3;

	public PolySimple (int aMaterialIndex,
	                   Vector3 ap0,Vector3 ap1,Vector3 ap2,Vector3 ap3,
	                   Vector2 auv0,Vector2 auv1,Vector2 auv2,Vector2 auv3,
	                   int aLevel,int aHeight0,int aHeight1,int aHeight2,int aHeight3)

	{
		MaterialIndex=aMaterialIndex;
		p0=ap0;
		p1=ap1;
		p2=ap2;
		p3=ap3;
		uv0=auv0;uv1=auv1;uv2=auv2;uv3=auv3;
		Level=aLevel;
		Height0=aHeight0;
		Height1=aHeight1;
		Height2=aHeight2;
		Height3=aHeight3;
	}
	
	
	/// <summary>
	/// Returns the y of the point where the ray from line along dir hits triangle ABC, or -20000 on
	/// a miss. Misses include degenerate triangles, rays parallel to the plane and hits behind the
	/// origin. The distance along the ray has no upper limit. Example: A(0,0,0), B(1,0,0),
	/// C(0,0,1), origin (0.2,5000,0.3), dir (0,-10000,0) give r=0.5, s=0.2 and t=0.3, so the point
	/// is inside and the method returns 0.
	/// </summary>
	static float TriangleRayIntersection(Vector3 A,Vector3 B,Vector3 C,
	                         Vector3 line,Vector3 dir) 
	{ 
		
		Vector3 uu = B - A;
		Vector3 vv = C - A;
		Vector3 N=Vector3.Cross(uu,vv);
		if (N==Vector3.zero)
		{
			return -20000;
		}
		
		Vector3 w0 = line - A;
		
		double d = -Vector3.Dot(N,w0);
		double e = Vector3.Dot(N,dir);
		
		if (Mathf.Abs((float)e) < 0.00001f)
		{		
			// no intersection
			if (d == 0) // the segment lies in the plane
				return -20000;
			else
				return -20000; // no intersection
		}
		//we get here only if a unique intersection exists
		double r = d / e;
		if (r < 0.0)  //line segment before the points
		{
			return -20000;
		}
		
		
		Vector3 I = line + (float)r * dir;       // intersect point
		double uu2 = Vector3.Dot(uu,uu);
		double uv = Vector3.Dot(uu,vv);
		double vv2 = Vector3.Dot(vv,vv);
		
		double wu ;
		double wv ;
		
		Vector3 w =I- A;
		wu =Vector3.Dot(w,uu);
		wv =Vector3.Dot(w,vv);
		
		//Denominator
		double D = uv*uv - uu2*vv2; 
		
		// s and t are the barycentric weights along B-A and C-A. The point is inside when both are
		// at least 0 and their sum is at most 1.
		double s = (uv * wv - vv2 * wu) / D;
		if (s < 0.0 || s > 1.0)  // I is outside
		{
			return -20000;
		}
		
		
		double t = (uv * wu - uu2 * wv) / D;
		if (t < 0.0 || (s + t) > 1.0)   // I is outside T
		{
			return -20000;
		}
		
		return I.y;                  // I is in 
	}

	
	/// <summary>
	/// Overwrites heightmap samples under triangle r0,r1,r2 with the triangle's height, normalized
	/// to the terrain. heights is indexed [z,x].
	/// </summary>
	public void Flatten (Vector3 r0,Vector3 r1,Vector3 r2,Terrain terr,float [,] heights)
	{
		int width=terr.terrainData.heightmapWidth;
		int height=terr.terrainData.heightmapHeight;
		
		// Moves the corners into terrain-local space, with every corner 0.4 units lower.
		r0-=new Vector3(terr.transform.position.x ,terr.transform.position.y+0.4f,terr.transform.position.z);
		r1-=new Vector3(terr.transform.position.x ,terr.transform.position.y+0.4f,terr.transform.position.z);
		r2-=new Vector3(terr.transform.position.x ,terr.transform.position.y+0.4f,terr.transform.position.z);
		
		
		float minx=r0.x,minz=r0.z;
		float maxx=r0.x,maxz=r0.z;
		
		if (r1.x<minx) minx=r1.x;
		if (r2.x<minx) minx=r2.x;
		if (r1.z<minz) minz=r1.z;
		if (r2.z<minz) minz=r2.z;
		if (r1.x>maxx) maxx=r1.x;
		if (r2.x>maxx) maxx=r2.x;
		if (r1.z>maxz) maxz=r1.z;		
		if (r2.z>maxz) maxz=r2.z;		
		
		float m1x=0.5f*(minx+maxx);
		float m1z=0.5f*(minz+maxz);
		
		Vector3 ray;
		ray.x=0f;ray.y=-10000f;ray.z=0f;
		Vector3 rayorg;
		rayorg.x=10;rayorg.y=5000f;rayorg.z=10;
		
		float depth=0;
		float depth0=0f;
		float depth1=0f;
		float depth2=0f;
		
		// Widens the xz bounding box by 10 units on each side before it is converted into
		// heightmap sample indices.
		minx-=10;
		minz-=10;
		maxx+=10;
		maxz+=10;
		
		
		
		for(int xx=(int)(minx/terr.terrainData.heightmapScale.x);xx<=(int)(maxx/terr.terrainData.heightmapScale.x);xx++)
		{
			for(int zz=(int)(minz/terr.terrainData.heightmapScale.z);zz<=(int)(maxz/terr.terrainData.heightmapScale.z);zz++)
			{
				// depth starts at -19000, so the test below also passes for a miss. Misses are
				// then left out by the 0.09 threshold.
				depth=-19000f;
				rayorg.x=xx*terr.terrainData.heightmapScale.x;
				rayorg.z=zz*terr.terrainData.heightmapScale.z;			
				depth0=TriangleRayIntersection(r0,r1,r2,rayorg,ray);

				rayorg.x=xx*terr.terrainData.heightmapScale.x-0.1f;
				rayorg.z=zz*terr.terrainData.heightmapScale.z-0.1f;			
				depth1=TriangleRayIntersection(r0,r1,r2,rayorg,ray);

				rayorg.x=xx*terr.terrainData.heightmapScale.x+0.1f;
				rayorg.z=zz*terr.terrainData.heightmapScale.z+0.1f;			
				depth2=TriangleRayIntersection(r0,r1,r2,rayorg,ray);
				
				if (depth0>-10000)
				{
					depth=depth0;
				}		
				
				if (depth>=-19000f)
				{
					// Samples outside the heightmap are skipped. The int casts above truncate
					// toward zero, so the loop can start at a negative index.
					if (xx>=0 && zz>=0 && xx<width && zz<height)
					{
						if (depth>=0.09f)
						{				
							// This works out to (depth-0.05)/heightmapScale.y. For example, depth
							// 20.05 with scale.y 600 gives 0.0333. Values of 1 or more are not
							// written.
							float div=(depth-0.05f)*0.01f/(terr.terrainData.heightmapScale.y/100f);
							if (div<0)
							{
								div=1;
							}
							if (div<1.0f)
							{
								heights[zz,xx]=div;
							}
						}
					}					
				}		
				
			}
		}		
		
	}
	
	
	public void FlattenOld (Vector3 r0,Vector3 r1,Vector3 r2,Terrain terr,float [,] heights)
	{
	}	
	
	
}

/// <summary>
/// Data holder. The constructor does not set Index, so it stays 0 until assigned.
/// </summary>
public class RoadCenterPoint
{
	public int Type;
	public int Index;
	public float Start;
	public float End;
	public Vector3 p0;
	public Vector3 p1;

	public RoadCenterPoint(int aType, Vector3 ap0,Vector3 ap1,float aStart,float aEnd)
	{
		Type=aType;
		p0=ap0;
		p1=ap1;
		Start=aStart;
		End=aEnd;
	}
}

/// <summary>
/// Empty behaviour used by MaterialBufferx. Its attributes make Unity add a filter, renderer and
/// collider alongside it.
/// </summary>
[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshCollider))]

public class RoadElement2:MonoBehaviour
{
}

public class RoadPoint
{
	public int Type;
	public Vector3 p0;
	public Vector3 p1;
	public RoadPoint(int aType,Vector3 ap0,Vector3 ap1)
	{
		Type=aType;
		p0=ap0;
		p1=ap1;
	}
}

/// <summary>
/// Data holder; the constructor only copies its arguments.
/// </summary>
public class TrackElement
{
	public int Index;
	public int Order;
	public float StartKP;
	public float EndKP;
	public string Type;
	public float Width;
	public int MaterialIndex;
	public int WidthFunction;

	public TrackElement(int aIndex,int aOrder,int aMaterialIndex,float aWidth, float aStartKP,float aEndKP,int aWidthFunction,string aType)
	{
		Index=aIndex;
		Order=aOrder;
		MaterialIndex=aMaterialIndex;
		Width=aWidth;
		StartKP=aStartKP;
		EndKP=aEndKP;
		WidthFunction=aWidthFunction;
		Type=aType;
	}
}



/// <summary>
/// Cubic polynomial in u with fixed coefficients.
/// </summary>
public class Cubic
{
	float a, b, c, d;         /* a + b*u + c*u^2 +d*u^3 */
	
	public Cubic(float a, float b, float c, float d)
	{
		
		this.a = a;
		this.b = b;
		this.c = c;
		this.d = d;
	}
	
	/// <summary>
	/// Horner's form: a=1, b=2, c=0, d=1 and u=2 give ((2+0)*2+2)*2+1 = 13, which equals 1+4+0+8.
	/// </summary>
	public float eval(float u)
	{
		return (((d*u) + c)*u + b)*u + a;
	}
};
