/*
 * Tests for world streaming, the per-material mesh buffers, terrain flattening, the cubic helper
 * and the carried box. They load a level through Play and advance frames through Host. World
 * streaming is checked through WorldGenerator's Status grid of 20-unit cells, where 1 marks a
 * loaded cell. Mesh contents are checked by reading the baked objects found by name.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// World streaming, its buffers and geometry, and the carried box.
public class WorldTests : Played
{
	/// <summary>
	/// Looked up on "_Scene" at every access, so it always refers to the generator of the level
	/// most recently loaded.
	/// </summary>
	static WorldGenerator World { get { return Play.Find<WorldGenerator>("_Scene"); } }

	/// <summary>
	/// Puts the car at height 0.5 and then runs frames so streaming can react; tests pass 60 frames
	/// where they wait for cells to unload and reload.
	/// </summary>
	static void MoveCar(float x, float z, int frames = 3)
	{
		Play.Car.transform.position = new Vector3(x, 0.5f, z);
		Host.Frames(frames);
	}

	/// <summary>
	/// Reads the shared mesh of the object named exactly "WorldElementMat_" plus the index; if no
	/// such object exists, GameObject.Find returns null and this throws.
	/// </summary>
	static int Vertices(int material) { return GameObject.Find("WorldElementMat_" + material).GetComponent<MeshFilter>().sharedMesh.vertices.Length; }

	[Fact]
	public void CellsAroundTheCameraAreBakedIntoMaterialMeshesWithColliders()
	{
		Play.Level();
		Host.Frame();
		Vector3 cam = Play.Camera.transform.position;
		// Cell index is position divided by the 20-unit cell size, truncated; for example, a
		// camera x of 105 gives cell 5.
		int cx = (int)(cam.x / 20), cz = (int)(cam.z / 20);
		// Seven cells along an axis are loaded but the eighth is not, and the diagonal (6,6),
		// about 8.5 cells away, is not, so the loaded area is round rather than square.
		Assert.Equal(1, World.Status[cx, cz]);
		Assert.Equal(1, World.Status[cx + 7, cz]);
		Assert.Equal(0, World.Status[cx + 8, cz]);
		Assert.Equal(0, World.Status[cx + 6, cz + 6]);
		int cells = World.Status.Cast<int>().Count(s => s == 1);
		// two triangles a poly: grass twice and road once a cell
		Assert.Equal(cells * 12, Vertices(4));
		Assert.Equal(cells * 6, Vertices(14));
		Transform scene = GameObject.Find("_Scene").transform;
		// Colliders are counted among the direct children of _Scene, two for each loaded cell.
		Assert.Equal(cells * 2, Enumerable.Range(0, scene.childCount).Count(i => scene.GetChild(i).GetComponent<MeshCollider>() != null));
	}

	[Fact]
	public void TheGenerationModeBendsTheBakedCells()
	{
		Play.Load();
		// Set after loading but before the first frame, so the cells baked in that frame already
		// use mode 1.
		World.GenerationMode = 1;
		Host.Frame();
		// mode 1 keeps x and lifts y by 5 sin(0.02 x)
		Vector3[] road = GameObject.Find("WorldElementMat_14").GetComponent<MeshFilter>().sharedMesh.vertices;
		Assert.All(road, v => Assert.Equal(5 * Mathf.Sin(v.x * 0.02f), v.y, 3));
	}

	[Fact]
	public void CellsBeyondEightAreUnloadedAndFreedSlotsAreReused()
	{
		Play.Level();
		Vector3 cam = Play.Camera.transform.position;
		int cx = (int)(cam.x / 20), cz = (int)(cam.z / 20);
		int before = Vertices(14);

		// Moves the car eight cells of 20 units east of x 100; the starting cell is still loaded
		// at this distance.
		MoveCar(100 + 8 * 20, 100);
		Assert.Equal(1, World.Status[cx + 1, cz]);
		Assert.Equal(1, World.Status[cx, cz]);
		// At nine cells, given 60 frames, the starting cell is unloaded while cx+2, seven cells
		// away, stays loaded.
		MoveCar(100 + 9 * 20, 100, 60);
		Assert.Equal(0, World.Status[cx, cz]);
		Assert.Equal(1, World.Status[cx + 2, cz]);

		MoveCar(1000, 1000, 60);
		int far = Vertices(14);
		// Loading a distant area adds cells, so the road mesh grows.
		Assert.True(far > before);
		MoveCar(100, 100, 60);
		Assert.Equal(1, World.Status[cx, cz]);
		// The vertex count after returning equals the far count, so reloaded cells fill freed
		// slots instead of growing the buffer.
		Assert.Equal(far, Vertices(14));
	}

	[Fact]
	public void FinalizeBuildsOneMeshObjectForAMaterial()
	{
		GameObject parent = new GameObject("Parent");
		MaterialBufferx road = new MaterialBufferx(14, 1, 0, "Materials/1014) Road");
		road.vectorlist.AddRange(new[] { new Vector3(0, 0, 0), new Vector3(0, 0, 1), new Vector3(1, 0, 1) });
		road.uvlist.AddRange(new[] { new Vector2(0, 0), new Vector2(0, 1), new Vector2(1, 1) });
		// The offset becomes the child's position, and the name carries the material index, a 0
		// and the triangle count.
		road.Finalize(parent, new Vector3(5, 0, 5));
		GameObject g = parent.transform.GetChild(0).gameObject;
		Assert.Equal("WorldElementMat_14_0 Tris=1", g.name);
		Assert.Equal(new Vector3(5, 0, 5), g.transform.position);
		Assert.NotNull(g.GetComponent<RoadElement2>());
		Mesh mesh = g.GetComponent<MeshFilter>().sharedMesh;
		Assert.Equal(new[] { 0, 1, 2 }, mesh.triangles);
		// The collider uses the same mesh instance as the renderer.
		Assert.Same(mesh, g.GetComponent<MeshCollider>().sharedMesh);
		Assert.Equal("Materials/1014) Road", g.renderer.material.name);
		// Finalize empties the vertex list after building the mesh.
		Assert.Empty(road.vectorlist);

		// A material with no resource still gets its mesh, in both kinds of buffer.
		MaterialBufferx plain = new MaterialBufferx(14, 1, 0, "Materials/None");
		plain.vectorlist.AddRange(new[] { Vector3.zero, Vector3.forward, Vector3.right });
		plain.uvlist.AddRange(new[] { Vector2.zero, Vector2.zero, Vector2.zero });
		plain.Finalize(parent, Vector3.zero);
		Assert.Equal(3, parent.transform.GetChild(1).GetComponent<MeshFilter>().sharedMesh.vertices.Length);
		MaterialBuffery streamed = new MaterialBuffery(14, 1, 0, "Materials/None");
		streamed.vectorlist.AddRange(new[] { Vector3.zero, Vector3.forward, Vector3.right });
		streamed.uvlist.AddRange(new[] { Vector2.zero, Vector2.zero, Vector2.zero });
		// The streamed buffer takes two extra arguments, and Apply is called after Finalize before
		// its mesh is checked.
		streamed.Finalize(parent, Vector3.zero, 0, 0);
		streamed.Apply();
		Assert.Equal(3, parent.transform.GetChild(2).GetComponent<MeshFilter>().sharedMesh.vertices.Length);
	}

	[Fact]
	public void FinalizeHidesTheColliderMaterialAndSkipsMaterialSix()
	{
		GameObject parent = new GameObject("Parent");
		foreach (int index in new[] { 2, 6 })
		{
			MaterialBufferx buffer = new MaterialBufferx(index, 1, 0, "Materials/1014) Road");
			buffer.vectorlist.AddRange(new[] { Vector3.zero, Vector3.forward, Vector3.right });
			buffer.uvlist.AddRange(new[] { Vector2.zero, Vector2.zero, Vector2.zero });
			buffer.Finalize(parent, Vector3.zero);
		}
		// Only one child results, so the material 6 buffer produced no object.
		Assert.Equal(1, parent.transform.childCount);
		// The remaining child, from material 2, has its renderer disabled.
		Assert.False(parent.transform.GetChild(0).GetComponent<MeshRenderer>().enabled);
	}

	/// <summary>
	/// Builds a 33 by 33 heightmap, indexed [z, x] and filled with 0.5, then lifts the triangle by
	/// y and flattens it into the map.
	/// </summary>
	static float[,] Flatten(float y, params Vector3[] corners)
	{
		Terrain terrain = new GameObject("Terrain").AddComponent<Terrain>();
		float[,] heights = new float[33, 33];
		for (int z = 0; z < 33; z++) for (int x = 0; x < 33; x++) heights[z, x] = 0.5f;
		Vector3 up = new Vector3(0, y, 0);
		new PolySimple(0, Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero, Vector2.zero, Vector2.zero, Vector2.zero, Vector2.zero, 0, 0, 0, 0, 0)
			.Flatten(corners[0] + up, corners[1] + up, corners[2] + up, terrain, heights);
		return heights;
	}

	static readonly Vector3[] Road = { new Vector3(2, 0, 2), new Vector3(12, 0, 2), new Vector3(2, 0, 12) };

	[Fact]
	public void FlattenLowersTheHeightmapUnderARoadTriangle()
	{
		float[,] heights = Flatten(30.45f, Road);
		// Cell (x 3, z 3) lies inside the triangle (2,2), (12,2), (2,12), whose long edge is x + z
		// = 14.
		Assert.Equal(0.05f, heights[3, 3], 4);
		Assert.Equal(0.05f, heights[9, 2], 4);
	}

	[Fact]
	public void FlattenLeavesWhatTheRayMisses()
	{
		float[,] heights = Flatten(30.45f, Road);
		// x + z = 22 is past the long edge, z = 1 is below the triangle, and (20,20) is far
		// outside.
		Assert.Equal(0.5f, heights[11, 11]);
		Assert.Equal(0.5f, heights[1, 5]);
		Assert.Equal(0.5f, heights[20, 20]);
		Assert.Equal(0.5f, Flatten(30.45f, Road[0], Road[1], new Vector3(22, 0, 2))[2, 5]);
		// An inside point keeps 0.5 when the triangle is lifted only 0.45.
		Assert.Equal(0.5f, Flatten(0.45f, Road)[3, 3]);
	}

	[Fact]
	public void CubicEvaluatesItsPolynomial()
	{
		// 1 + 2·2 + 3·4 + 4·8 = 49, so the coefficients run from the constant term upward.
		Assert.Equal(49f, new Cubic(1, 2, 3, 4).eval(2));
	}

	[Fact]
	public void TheBoxTouchingGroundDetachesAndFailsTheLevel()
	{
		Play.Level();
		GameObject box = GameObject.Find("Box");
		// An untagged object detaches the box and sets MissionStatus to 1; the message appears
		// only after a frame.
		Host.Contact(box, new GameObject("Ground"), Vector3.zero);
		Assert.Null(box.transform.parent);
		Assert.Equal(1, Play.Mission.MissionStatus);
		Host.Frame();
		Assert.True(Play.Shows("Box hit the ground!"));
	}

	[Fact]
	public void TheBoxDoesNotFailInFreeModeOrOnOtherTags()
	{
		Play.Level(0, ("FreeMode", 1));
		GameObject box = GameObject.Find("Box");
		Host.Contact(box, new GameObject("Ground"), Vector3.zero);
		Assert.Null(box.transform.parent);
		Assert.Equal(0, Play.Mission.MissionStatus);

		Play.Level();
		box = GameObject.Find("Box");
		GameObject player = new GameObject("Truck");
		player.tag = "Player";
		// Touching a Player-tagged object keeps the box attached.
		Host.Contact(box, player, Vector3.zero);
		Assert.NotNull(box.transform.parent);
		box.GetComponent<WorldTouch>().FailLevelOnTouch = false;
		// With FailLevelOnTouch off, a Platform contact still detaches the box but leaves the
		// mission status at 0.
		Host.Contact(box, new GameObject("Platform") { tag = "Platform" }, Vector3.zero);
		Assert.Null(box.transform.parent);
		Assert.Equal(0, Play.Mission.MissionStatus);
	}
}
