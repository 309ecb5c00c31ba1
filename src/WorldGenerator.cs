/*
 * Streams a 100 by 100 grid of tiles around the camera. Start fills Cells with tile ids and clears
 * Status, and then Update calls UpdateScene every frame. UpdateScene builds each unbuilt cell
 * within seven cells of the camera through ProcessTile. ProcessTile loads the cell's text file
 * into the shared Polys cache, maps each quad into the cell's world square, warps it with
 * TransformCoord and appends triangles and UVs to the per-material buffers made in
 * CreateMaterials. Entries beyond eight cells are removed through DeleteTile or destroyed, and the
 * buffers are applied only when something changed.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;

/// <summary>
/// Records something placed for grid cell x, z so UpdateScene can remove it later. Status 1 marks a
/// built tile, which has no GameObject and is removed through DeleteTile. Status 2 marks an
/// instantiated object, which is destroyed on removal. type holds the cell id for tiles and 0 for
/// the garbage prop.
/// </summary>
public class SceneObject 
{
	public int x, z, type, status;
	public GameObject gameObject;
	

	public SceneObject(int ax, int az, int atype, int astatus, GameObject aGameObject)
	{
		x = ax;
		z = az;
		type = atype;
		status = astatus;
		gameObject = aGameObject;
	}
}

public class WorldGenerator : MonoBehaviour
{
	/// <summary>
	/// Passed to TransformCoord for every vertex; 0, and any mode it has no branch for, leaves
	/// geometry unwarped.
	/// </summary>
	public int GenerationMode = 0;															// Specifies the Grid Generation Mode
	private GameObject Scene;
	private GameObject MainCamera;
	int SizeX = 100;																		// size of grid X
	int SizeY = 100;																		// size of grid Z
	int Frames = 0;
	/// <summary>
	/// Indexed by material id: ProcessTile uses a poly's material id directly as the list position,
	/// so CreateMaterials must add entries in id order starting at 0.
	/// </summary>
	private static List<MaterialBuffery> MaterialBuffers = new List<MaterialBuffery>();
	public static List<PolySimple> Polys = new List<PolySimple>();
	public static List<SceneObject> ObjectsList = new List<SceneObject>();

	/// <summary>
	/// Resource path of the cell file whose quads are held in the static Polys list; ProcessTile
	/// compares the next path against it to skip reparsing.
	/// </summary>
	public static string LastCellType = "";

	/// <summary>
	/// Indexed [x, z]; these sizes must stay in step with SizeX and SizeY, which UpdateScene
	/// bounds-checks against.
	/// </summary>
	public int[,] Cells = new int[100,100];													// initialize empty grid
	/// <summary>
	/// Per-cell build flag: 0 means no geometry yet, 1 means ProcessTile has run for the cell;
	/// DeleteTile sets it back to 0 so the cell is rebuilt when the camera returns.
	/// </summary>
	public int[,] Status = new int[100,100];

	public int GX = 4;
	public int GY = 12;
	
	/// <summary>
	/// World units per grid cell: cell X, Y covers x from X*20 to X*20+20 and z likewise, and
	/// UpdateScene divides the camera position by it to find the camera's cell.
	/// </summary>
	float CellSize = 20.0f;																	// Size of the cell (matches road DW)

	

	void Start () 
	{
		// Must run before any ProcessTile call, which indexes MaterialBuffers by material id;
		// Unity calls Start before the first Update.
		CreateMaterials();																	// Generate buffers for each material

		// loop all grids
		for(int x = 0; x < SizeX; x++)
		{			
			for(int y = 0; y < SizeY; y++)
			{
				// Each value is a tile id; ProcessTile loads Cells/Cell plus the id as four
				// digits, so every id stored here needs a matching TextAsset under Resources.
				Cells[x,y] = 2000 + UnityEngine.Random.Range(0, 15);

				if(y % 7 == 0)																// dividing grid into lines
					Cells[x,y] = 2010;

				if((y - 1) % 7 == 0)
					Cells[x,y] = 2011;

				if((y + 1) % 7 == 0)
					Cells[x,y] = 2011;

				if(x % 4 == 0 || y % 4 == 0)
					Cells[x,y] = 2002;

				if(x == 0 || y == 0 || x == SizeX-1 || y == SizeY - 1)						// if this is edge of the grid
					Cells[x,y] = 2005 + UnityEngine.Random.Range(0, 2);
						
				
				Cells[x,y] = 2010;
				Status[x,y] = 0;
			}
		}

		Debug.Log("Generate world " + Cells[1,1]);
		// Scene becomes the parent passed to every ProcessTile call, and UpdateScene reads
		// MainCamera's position every frame, so an object named _MainCamera must exist when Start
		// runs.
		Scene = GameObject.Find("_Scene");
		MainCamera = GameObject.Find("_MainCamera");
	}

	void CreateMaterials()																		// Create Materials
	{
		// Each buffer takes its material id, MakeCollider, WrappingMode and resource. Buffers built
		// with WrappingMode 1 get world-space planar UVs in ProcessTile; 0 keeps the UVs stored in
		// the cell file.
		int MakeCollider = 1;

		// MaterialBuffers is static and shared by every instance, so it is emptied before the 117
		// buffers, ids 0 to 116, are added again.
		MaterialBuffers.Clear();
	
		// List position equals the first argument on every line below; a cell file naming a
		// material id above 116 makes ProcessTile throw when it indexes the list.
		MaterialBuffers.Add(new MaterialBuffery(0,  1, 0, "Materials/grass"));													// 0
		MaterialBuffers.Add(new MaterialBuffery(1,  1, 0, "Materials/1001) RoadTextures"));										// 1
		MaterialBuffers.Add(new MaterialBuffery(2,  1, 0, "Materials/1002) Collider"));											// 2
		MaterialBuffers.Add(new MaterialBuffery(3,  1, 0, "Materials/1023) Mud"));												// 3
		MaterialBuffers.Add(new MaterialBuffery(4,  1, 1, "Materials/1004) Grass"));											// 4
		MaterialBuffers.Add(new MaterialBuffery(5,  0, 0, "Materials/1005) Vegetation"));										// 5
		MaterialBuffers.Add(new MaterialBuffery(6,  1, 0, "Materials/1006) Pavement"));											// 6
		MaterialBuffers.Add(new MaterialBuffery(7,  1, 0, "Materials/1007) RoadShoulders"));									// 7
		MaterialBuffers.Add(new MaterialBuffery(8,  1, 0, "Materials/1008) Building"));											// 8
		MaterialBuffers.Add(new MaterialBuffery(9,  1, 0, "Materials/1009) Building"));											// 9
		MaterialBuffers.Add(new MaterialBuffery(10, 1, 0, "Materials/1010) Building"));											// 10
		MaterialBuffers.Add(new MaterialBuffery(11, MakeCollider, 0, "Materials/1011) RoadTrack"));													// 11
		MaterialBuffers.Add(new MaterialBuffery(12, 1, 0, "Materials/1012) Signs"));											// 12
		MaterialBuffers.Add(new MaterialBuffery(13, 1, 0, "Materials/1013) Corn"));												// 13
		MaterialBuffers.Add(new MaterialBuffery(14, 1, 0, "Materials/1014) Road"));												// 14
		MaterialBuffers.Add(new MaterialBuffery(15, 1, 0, "Materials/1015) RoadShoulders"));									// 15
		MaterialBuffers.Add(new MaterialBuffery(16, 1, 0, "Materials/1016) ChainFence"));										// 16
		MaterialBuffers.Add(new MaterialBuffery(17, 1, 0, "Materials/1017) CementWall"));										// 17
		MaterialBuffers.Add(new MaterialBuffery(18, 1, 0, "Materials/1018) Village1"));											// 18
		MaterialBuffers.Add(new MaterialBuffery(19, 1, 0, "Materials/1019) Village2"));											// 19
		MaterialBuffers.Add(new MaterialBuffery(20, 1, 0, "Materials/1020) Village3"));											// 20
		MaterialBuffers.Add(new MaterialBuffery(21, 1, 0, "Materials/1021) Asphalt"));											// 21
		MaterialBuffers.Add(new MaterialBuffery(22, 1, 1, "Materials/1022) Dirt"));												// 22
		MaterialBuffers.Add(new MaterialBuffery(23, 1, 0, "Materials/1023) Mud"));												// 23
		MaterialBuffers.Add(new MaterialBuffery(24, 1, 0, "Materials/1024) Highway"));											// 24
		MaterialBuffers.Add(new MaterialBuffery(25, 1, 0, "Materials/1025) RoadFence"));										// 25
		MaterialBuffers.Add(new MaterialBuffery(26, 1, 0, "Materials/1026) WallBrick"));										// 26
		MaterialBuffers.Add(new MaterialBuffery(27, 1, 0, "Materials/1027) WallCement"));										// 27
		MaterialBuffers.Add(new MaterialBuffery(28, 1, 0, "Materials/1028) RockWall"));											// 28
		MaterialBuffers.Add(new MaterialBuffery(29, 1, 0, "Materials/1029) WoodTile"));											// 29
		MaterialBuffers.Add(new MaterialBuffery(30, 0, 0, "Materials/1030) Signs"));											// 30
		MaterialBuffers.Add(new MaterialBuffery(31, 1, 0, "Materials/1031) Building03"));										// 31
		MaterialBuffers.Add(new MaterialBuffery(32, 1, 0, "Materials/1032) Building04"));										// 32
		MaterialBuffers.Add(new MaterialBuffery(33, 1, 0, "Materials/1033) Tunnel"));											// 33
		MaterialBuffers.Add(new MaterialBuffery(34, 1, 0, "Materials/1034) Containers"));										// 34
		MaterialBuffers.Add(new MaterialBuffery(35, 1, 0, "Materials/1035) Fences"));											// 35
		MaterialBuffers.Add(new MaterialBuffery(36, 1, 0, "Materials/1036) Water"));											// 36
		MaterialBuffers.Add(new MaterialBuffery(37, 1, 0, "Materials/1037) Rock"));												// 37
		MaterialBuffers.Add(new MaterialBuffery(38, 1, 0, "Materials/1038) Hedge"));											// 38
		MaterialBuffers.Add(new MaterialBuffery(39, 1, 1, "Materials/1039) Sand"));												// 39
		MaterialBuffers.Add(new MaterialBuffery(40, 1, 1, "Materials/1040) Straw"));											// 40
		MaterialBuffers.Add(new MaterialBuffery(41, 1, 0, "Materials/1041) PoliceVan"));										// 41
		MaterialBuffers.Add(new MaterialBuffery(42, 1, 0, "Materials/1042) Wall"));												// 42
		MaterialBuffers.Add(new MaterialBuffery(43, 1, 0, "Materials/1043) Wood"));												// 43
		MaterialBuffers.Add(new MaterialBuffery(44, 1, 0, "Materials/1044) Ads1"));												// 44
		MaterialBuffers.Add(new MaterialBuffery(45, 1, 0, "Materials/1045) House1"));											// 45
		MaterialBuffers.Add(new MaterialBuffery(46, 1, 0, "Materials/1046) House2"));											// 46
		MaterialBuffers.Add(new MaterialBuffery(47, 1, 0, "Materials/1047) House3"));											// 47
		MaterialBuffers.Add(new MaterialBuffery(48, 1, 0, "Materials/1048) Roof1"));											// 48
		MaterialBuffers.Add(new MaterialBuffery(49, 1, 0, "Materials/1049) Garage1"));											// 49
		MaterialBuffers.Add(new MaterialBuffery(50, 1, 0, "Materials/1050) Skyscapers1"));										// 50
		MaterialBuffers.Add(new MaterialBuffery(51, 1, 0, "Materials/1051) Warehouse"));										// 51
		MaterialBuffers.Add(new MaterialBuffery(52, 1, 0, "Materials/1052) Rock"));												// 52
		MaterialBuffers.Add(new MaterialBuffery(53, 1, 0, "Materials/1053) MountainRoad"));										// 53
		MaterialBuffers.Add(new MaterialBuffery(54, 1, 0, "Materials/1054) Tran"));												// 54
		MaterialBuffers.Add(new MaterialBuffery(55, 1, 0, "Materials/1055) Bark"));												// 55
		MaterialBuffers.Add(new MaterialBuffery(56, 0, 0, "Materials/1056) Green"));											// 56
		MaterialBuffers.Add(new MaterialBuffery(57, 0, 0, "Materials/1056) Green"));											// 57
		MaterialBuffers.Add(new MaterialBuffery(58, 1, 0, "Materials/1058) Ind1"));												// 58
		MaterialBuffers.Add(new MaterialBuffery(59, 0, 0, "Materials/1059) Ind2"));												// 59
		MaterialBuffers.Add(new MaterialBuffery(60, 1, 0, "Materials/1060) CityWooden"));										// 60
		MaterialBuffers.Add(new MaterialBuffery(61, 1, 0, "Materials/1061) ParkingPlace"));										// 61
		MaterialBuffers.Add(new MaterialBuffery(62, 1, 0, "Materials/1062) BrickHouse"));										// 62
		MaterialBuffers.Add(new MaterialBuffery(63, 1, 0, "Materials/1063) Square1"));											// 63
		MaterialBuffers.Add(new MaterialBuffery(64, 1, 0, "Materials/1064) Square2"));											// 64
		MaterialBuffers.Add(new MaterialBuffery(65, 1, 0, "Materials/1065) Crossing"));											// 65
		MaterialBuffers.Add(new MaterialBuffery(66, 0, 0, "Materials/1066) Plants"));											// 66
		MaterialBuffers.Add(new MaterialBuffery(67, 0, 0, "Materials/1067) Plants"));											// 67
		MaterialBuffers.Add(new MaterialBuffery(68, 1, 0, "Materials/1068) Highrise"));											// 68
		MaterialBuffers.Add(new MaterialBuffery(69, 1, 0, "Materials/1069) Geto"));												// 69
		MaterialBuffers.Add(new MaterialBuffery(70, 1, 0, "Materials/1070) Warehouse"));										// 70
		MaterialBuffers.Add(new MaterialBuffery(71, 1, 0, "Materials/1071) Parkhouse"));										// 71
		MaterialBuffers.Add(new MaterialBuffery(72, 1, 0, "Materials/1072) Industry"));											// 72
		MaterialBuffers.Add(new MaterialBuffery(73, 1, 0, "Materials/1073) GarageDoor"));										// 73
		MaterialBuffers.Add(new MaterialBuffery(74, 1, 0, "Materials/1074) MetalRoof"));										// 74
		MaterialBuffers.Add(new MaterialBuffery(75, 1, 0, "Materials/1075) Concrete"));											// 75
		MaterialBuffers.Add(new MaterialBuffery(76, 1, 0, "Materials/1076) Bricks"));											// 76
		MaterialBuffers.Add(new MaterialBuffery(77, 1, 0, "Materials/1077) IndProps"));											// 77
		MaterialBuffers.Add(new MaterialBuffery(78, 1, 0, "Materials/1078) Shops"));											// 78
		MaterialBuffers.Add(new MaterialBuffery(79, 1, 0, "Materials/1079) TrafficLights"));									// 79
		MaterialBuffers.Add(new MaterialBuffery(80, 0, 0, "Materials/1080) LightRed"));											// 80
		MaterialBuffers.Add(new MaterialBuffery(81, 1, 0, "Materials/1081) WrongWay"));											// 81
		MaterialBuffers.Add(new MaterialBuffery(82, 1, 0, "Materials/1082) LightGreen"));										// 82
		MaterialBuffers.Add(new MaterialBuffery(83, 1, 0, "Materials/1083) Tende"));											// 83
		MaterialBuffers.Add(new MaterialBuffery(84, 1, 0, "Materials/1084) Logos"));											// 84
		MaterialBuffers.Add(new MaterialBuffery(85, 1, 0, "Materials/1085) Dirt1"));											// 85
		MaterialBuffers.Add(new MaterialBuffery(86, 1, 0, "Materials/1086) Dirt2"));											// 86
		MaterialBuffers.Add(new MaterialBuffery(87, 1, 0, "Materials/1087) Dirt3"));											// 87
		MaterialBuffers.Add(new MaterialBuffery(88, 1, 0, "Materials/1088) Farmland"));											// 88
		MaterialBuffers.Add(new MaterialBuffery(89, 1, 0, "Materials/1089) Flowers"));											// 89
		MaterialBuffers.Add(new MaterialBuffery(90, 1, 0, "Materials/1090) WoodHouse"));										// 90
		MaterialBuffers.Add(new MaterialBuffery(91, 1, 0, "Materials/1091) Stripes1"));											// 91
		MaterialBuffers.Add(new MaterialBuffery(92, 1, 0, "Materials/1092) SkyscapersA"));										// 92
		MaterialBuffers.Add(new MaterialBuffery(93, 1, 0, "Materials/1093) SkyscapersB"));										// 93
		MaterialBuffers.Add(new MaterialBuffery(94, 1, 0, "Materials/1094) SkyscapersC"));										// 94
		MaterialBuffers.Add(new MaterialBuffery(95, 1, 0, "Materials/1095) SkyscapersD"));										// 95
		MaterialBuffers.Add(new MaterialBuffery(96, 1, 0, "Materials/1096) SkyscapersE"));										// 96
		MaterialBuffers.Add(new MaterialBuffery(97, 1, 0, "Materials/1097) SkyscapersF"));										// 97
		MaterialBuffers.Add(new MaterialBuffery(98, 1, 0, "Materials/1098) SkyscapersG"));										// 98
		MaterialBuffers.Add(new MaterialBuffery(99, 1, 0, "Materials/1099) SkyscapersH"));										// 99
		MaterialBuffers.Add(new MaterialBuffery(100,1, 0, "Materials/1100) WhiteHouse"));										// 100
		MaterialBuffers.Add(new MaterialBuffery(101,MakeCollider, 0, "Materials/1101) RoadElement1"));												// 101
		MaterialBuffers.Add(new MaterialBuffery(102,1, 0, "Materials/1102) GasStation"));										// 102
		MaterialBuffers.Add(new MaterialBuffery(103,1, 0, "Materials/1091) Stripes1"));											// 103
		MaterialBuffers.Add(new MaterialBuffery(104,1, 0, "Materials/1104) FireStation"));										// 104
		MaterialBuffers.Add(new MaterialBuffery(105,1, 0, "Materials/1105) Windows1"));											// 105
		MaterialBuffers.Add(new MaterialBuffery(106,1, 0, "Materials/1106) Windows2"));											// 106
		MaterialBuffers.Add(new MaterialBuffery(107,1, 0, "Materials/1107) Windows3"));											// 107
		MaterialBuffers.Add(new MaterialBuffery(108,1, 0, "Materials/1108) RolloDoors"));										// 108
		MaterialBuffers.Add(new MaterialBuffery(109,1, 0, "Materials/1109) Sidewalk"));											// 109
		MaterialBuffers.Add(new MaterialBuffery(110,1, 0, "Materials/1110) Wall"));												// 110
		MaterialBuffers.Add(new MaterialBuffery(111,1, 0, "Materials/1111) Road"));												// 111
		MaterialBuffers.Add(new MaterialBuffery(112,1, 0, "Materials/1112) NY"));												// 112
		MaterialBuffers.Add(new MaterialBuffery(113,1, 0, "Materials/1113) Sydney"));											// 113
		MaterialBuffers.Add(new MaterialBuffery(114,1, 0, "Materials/1115) RoadToGrass"));										// 114
		MaterialBuffers.Add(new MaterialBuffery(115,1, 0, "Materials/1115) RoadToGrass"));										// 115
		MaterialBuffers.Add(new MaterialBuffery(116,1, 0, "Materials/1116) Grass"));											// 116
	}

					
	/// <summary>
	/// Adds the interpolated base height P.y to the file's stored y offset p.y; with flat corners
	/// P.y is 0, so a stored 2.5 gives 2.5. A stored y of exactly -1.11 is a marker that pins the
	/// vertex at -50, and the test is an exact float comparison, so the file must hold -1.11
	/// itself.
	/// </summary>
	private static float GetHeight(Vector3 P, Vector3 p, int HeightMode, float f0, float f1) 
	{
		// original height
		if(p.y == -1.11f) return -50;														// marking for plane < 0
		return (P.y + p.y); 
	}

	/// <summary>
	/// Warps a world-space point with sine waves of its own position: modes 1, 3, 5 and 13 shift z
	/// and y by functions of x, modes 2, 4, 6 and 14 shift x and y by functions of z, and any other
	/// mode returns the point unchanged. The shift depends only on the input point, so a vertex
	/// shared by two neighbouring tiles lands on the same spot in both and seams stay closed.
	/// </summary>
	private static Vector3 TransformCoord(int Mode, Vector3 source)
	{
		Vector3 output = source;
		// Worked mode 1 at x 100: z gains 25*sin(0.9), about 19.6, and y gains 5*sin(2.0), about
		// 4.55.
		if(Mode == 1)
		{
			output.z = source.z + 15 * Mathf.Sin(source.x * 0.006f);
			output.z = source.z + 25 * Mathf.Sin(source.x * 0.009f);
			output.y = source.y + 5 * Mathf.Sin(source.x * 0.02f);
		}
		else if(Mode == 2)
		{
			output.x = source.x + 15 * Mathf.Sin(source.z * 0.006f);
			output.x = source.x + 25 * Mathf.Sin(source.z * 0.009f);
			output.y = source.y + 5 * Mathf.Sin(source.z * 0.02f);
		}

		// This chain is separate from the one above, but every branch tests a different mode
		// value, so at most one warp is applied.
		if(Mode == 3)
		{
			output.z = source.z + 15 * Mathf.Sin(source.x * 0.016f);
			output.z = source.z + 25 * Mathf.Sin(source.x * 0.019f);
			output.y = source.y + 5 * Mathf.Sin(source.x * 0.03f);
		}
		else if(Mode == 4)
		{
			output.x = source.x + 15 * Mathf.Sin(source.z * 0.016f);
			output.x = source.x + 25 * Mathf.Sin(source.z * 0.019f);
			output.y = source.y + 5 * Mathf.Sin(source.z * 0.03f);
		}
		else if(Mode == 5)
		{
			output.z = source.z + 11 * Mathf.Sin(source.x * 0.016f);
			output.z = source.z + 11 * Mathf.Sin(source.x * 0.019f);
			output.y = source.y + 1 * Mathf.Sin(source.x * 0.03f);
		}
		else if(Mode == 6)
		{
			output.x = source.x + 15 * Mathf.Sin(source.z * 0.016f);
			output.x = source.x + 25 * Mathf.Sin(source.z * 0.019f);
			output.y = source.y + 1 * Mathf.Sin(source.z * 0.03f);
		}

		if(Mode == 13)
		{
			output.z = source.z + 15 * Mathf.Sin(source.x * 0.011f);
			output.z = source.z + 25 * Mathf.Sin(source.x * 0.011f);
			output.y = source.y + 2 * Mathf.Sin(source.x * 0.03f);
		}
		else if(Mode == 14)
		{
			output.x = source.x + 15 * Mathf.Sin(source.z * 0.011f);
			output.x = source.x + 25 * Mathf.Sin(source.z * 0.011f);
			output.y = source.y + 2 * Mathf.Sin(source.z * 0.03f);
		}
		else if(Mode == 7)
		{
		}

		return output;
	}

	/// <summary>
	/// Builds one grid cell's geometry from corners p0 to p3, passed by UpdateScene as (x,z),
	/// (x,z+C), (x+C,z+C) and (x+C,z). Each quad in the cell file is mapped into that square by
	/// bilinear interpolation, warped, split into two triangles and appended to its material's
	/// buffer. Every buffer that holds vertices is then finalized for cell x, z.
	/// </summary>
	void ProcessTile(int index, int x, int z, int GenerationMode, GameObject parent, string tiletype, Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3)
	{
		// Format 0000 pads to four digits: index 2010 gives Cells/Cell2010 and index 7 gives
		// Cells/Cell0007.
		string file_to_process = "Cells/Cell" + index.ToString("0000");
		
		// Polys and LastCellType are static, so consecutive tiles with the same id reuse the
		// parsed quads instead of loading and splitting the file again.
		if(file_to_process != LastCellType) // Minimize access to file
		{

			Polys.Clear();
			{
				// Resources.Load returns null when no TextAsset exists at that path, and reading
				// its text then throws, so every id placed in Cells needs a file.
				TextAsset binAsset = (TextAsset) Resources.Load(file_to_process, typeof(TextAsset));
        		StringReader sr = new StringReader(binAsset.text);
        
 				using(sr)
    			{
    				string line;
    				while ((line = sr.ReadLine())!= null) 
     				{
						if(line != null)
						{
	
							String[] words = line.Split(';');
							// A poly record needs 22 semicolon-separated fields: the tag, the
							// material id, four x;y;z corners and four u;v pairs. Fewer fields
							// make the indexing throw.
							if(words[0] == "poly")
							{

								Polys.Add(new PolySimple(

									int.Parse(words[1]),	// material_id

									new Vector3(
       									float.Parse(words[2]),
    									float.Parse(words[3]),
       									float.Parse(words[4])),
									new Vector3(
       									float.Parse(words[5]),
    									float.Parse(words[6]),
       									float.Parse(words[7])),
									new Vector3(
       									float.Parse(words[8]),
    									float.Parse(words[9]),
       									float.Parse(words[10])),
									new Vector3(
       									float.Parse(words[11]),
    									float.Parse(words[12]),
       									float.Parse(words[13])),
									new Vector2(
       									float.Parse(words[14]),
    									float.Parse(words[15])),
									new Vector2(
       									float.Parse(words[16]),
    									float.Parse(words[17])),
									new Vector2(
       									float.Parse(words[18]),
    									float.Parse(words[19])),
									new Vector2(
       									float.Parse(words[20]),
    									float.Parse(words[21])), 0, 1, 1, 1,1
									));
							
							}

							if(words[0] == "roadpoint")
							{
								int idx = int.Parse(words[1]);
							}
						}

    				}
    				sr.Close();
    			}
			}
		}

		LastCellType = file_to_process;
		
		float scale = 1;																// scaling is 1
		float offset = 0;

		// A zero origin, so subtracting it keeps vertices in world coordinates; the same value
		// goes to Finalize.
		Vector3 cellpos = Vector3.zero;
		
		for(int i = 0; i < Polys.Count; i++)											// loop
		{
			
			int _Material = Polys[i].MaterialIndex;

			// The stored corner's x is the fraction along world z and its z the fraction along
			// world x, because m0 and m1 run from p0 to p1 and from p3 to p2. For cell 2,3 the
			// corners are (40,0,60), (40,0,80), (60,0,80) and (60,0,60); u 0.25 and v 0.5 give m0
			// (40,0,65), m1 (60,0,65) and P0 (50,0,65).
			float _u0 = Polys[i].p0.x;
			float _v0 = Polys[i].p0.z;
			
			Vector3 m0 = (_u0 * p1 + (1 - _u0) * p0);									// interpolation steps
			Vector3 m1 = (_u0 * p2 + (1 - _u0) * p3);
			Vector3 P0 = (_v0 * m1 + (1 - _v0) * m0);									// interpolation output
									
			// Height is set before the warp, so TransformCoord adds its y wave on top of the file
			// height.
			P0.y = GetHeight(P0, Polys[i].p0, Polys[i].Height0, scale, offset);			// picks height
			P0 = TransformCoord(GenerationMode, P0);

			float _u1 = Polys[i].p1.x;
			float _v1 = Polys[i].p1.z;
			
			Vector3 m2 =  (_u1 * p1 + (1 - _u1) * p0);									// interpolations steps
			Vector3 m3 =  (_u1 * p2 + (1 - _u1) * p3);
			Vector3 P1 =  (_v1 * m3 + (1 - _v1) * m2);									// output


			P1.y = GetHeight(P1, Polys[i].p1, Polys[i].Height1, scale, offset); 		// picks height
			P1 = TransformCoord(GenerationMode, P1);

			float _u2 = Polys[i].p2.x;
			float _v2 = Polys[i].p2.z;
			
			Vector3 m4 =  (_u2 * p1 + (1 - _u2) * p0);									// interpolation steps
			Vector3 m5 =  (_u2*p2    +   (1-_u2)*p3);
			Vector3 P2 =  (_v2 * m5  +   (1-_v2)*m4);

			P2.y = GetHeight(P2, Polys[i].p2, Polys[i].Height2, scale, offset); 		// picks height
			P2 = TransformCoord(GenerationMode, P2);

			float _u3 = Polys[i].p3.x;
			float _v3 = Polys[i].p3.z;
			
			Vector3 m6 =  (_u3 * p1 + (1 - _u3) * p0);									// interpolation steps
			Vector3 m7 =  (_u3*p2   +   (1-_u3) * p3);
			Vector3 P3 =  (_v3 * m7 +   (1-_v3) * m6);

			P3.y = GetHeight(P3, Polys[i].p3, Polys[i].Height3, scale, offset); 		// picks height
			P3 = TransformCoord(GenerationMode, P3);
			
			// Each quad becomes triangles P0,P1,P2 and P0,P2,P3, six vertices in all; this order
			// sets the winding, so the file's corner order decides which way the triangles face.
			MaterialBuffers[_Material].vectorlist.Add(P0 - cellpos);
			MaterialBuffers[_Material].vectorlist.Add(P1 - cellpos);
			MaterialBuffers[_Material].vectorlist.Add(P2 - cellpos);
			MaterialBuffers[_Material].vectorlist.Add(P0 - cellpos);
			MaterialBuffers[_Material].vectorlist.Add(P2 - cellpos);
			MaterialBuffers[_Material].vectorlist.Add(P3 - cellpos);
				
			// UVs are appended in the same six-vertex order so the vertex and UV lists stay
			// index-aligned; a WrappingMode other than 0 or 1 would add vertices without UVs.
			if(MaterialBuffers[_Material].WrappingMode == 0)
			{
				MaterialBuffers[_Material].uvlist.Add(Polys[i].uv0);			// uv are actual texture coordinates
				MaterialBuffers[_Material].uvlist.Add(Polys[i].uv1);
				MaterialBuffers[_Material].uvlist.Add(Polys[i].uv2);
				MaterialBuffers[_Material].uvlist.Add(Polys[i].uv0);
				MaterialBuffers[_Material].uvlist.Add(Polys[i].uv2);
				MaterialBuffers[_Material].uvlist.Add(Polys[i].uv3);
			}
			else if(MaterialBuffers[_Material].WrappingMode == 1)
			{
				// Planar mapping from the warped world x and z: one texture repeat per 10 units,
				// measured from the quad's smallest x and z snapped down to a multiple of 10. With
				// smallest x 47.3, mx is floor(4.73)*10 = 40, and a vertex at x 50 gets u 1.0.
				// Origins differ between quads only by whole repeats.
				float Scaler = 0.1f;
				float mx = P0.x;
				float mz = P0.z;

				if(P1.x < mx) mx = P1.x;
				if(P2.x < mx) mx = P2.x;
				if(P3.x < mx) mx = P3.x;

				if(P1.z < mz) mz = P1.z;
				if(P2.z < mz) mz = P2.z;
				if(P3.z < mz) mz = P3.z;

				mx = Mathf.Floor(mx * 0.1f) * 10.0f;
				mz = Mathf.Floor(mz * 0.1f) * 10.0f;

				MaterialBuffers[_Material].uvlist.Add(new Vector2((P0.x-mx)*Scaler, (P0.z-mz)*Scaler));			// uv are actual texture coordinates
				MaterialBuffers[_Material].uvlist.Add(new Vector2((P1.x-mx)*Scaler, (P1.z-mz)*Scaler));
				MaterialBuffers[_Material].uvlist.Add(new Vector2((P2.x-mx)*Scaler, (P2.z-mz)*Scaler));
				MaterialBuffers[_Material].uvlist.Add(new Vector2((P0.x-mx)*Scaler, (P0.z-mz)*Scaler));
				MaterialBuffers[_Material].uvlist.Add(new Vector2((P2.x-mx)*Scaler, (P2.z-mz)*Scaler));
				MaterialBuffers[_Material].uvlist.Add(new Vector2((P3.x-mx)*Scaler, (P3.z-mz)*Scaler));
			}

			// Set only while Kp is still 0, from this tile's p0 corner x; a tile in grid column 0
			// has corner x 0 and so leaves Kp at 0 for a later tile.
			if(MaterialBuffers[_Material].Kp == 0) MaterialBuffers[_Material].Kp = p0.x;	// storing effect for better wrapping
		}

		for(int i = 0; i < MaterialBuffers.Count; i++)									// loop all material buffers to apply
		{
			// Only buffers that received vertices from this tile are finalized; DeleteTile later
			// passes every buffer the same x, z.
			if(MaterialBuffers[i].vectorlist.Count > 0)									// if any vectors added, then it worth to store
			{
				MaterialBuffers[i].Finalize(parent, cellpos, x, z);
			}
		}

		//setting garbage in cells!!
		if(index == 3002 && x % 3 == 0)
		{
				// For tile id 3002 in every third column, a garbage prop is placed 80% across the
				// cell on both axes and 1 unit up: cell 3,5 gives (76,1,116). It is listed with
				// status 2 and the cell's coordinates, so UpdateScene destroys it together with
				// its cell.
				GameObject mGarbage = Instantiate(Resources.Load("Prefabs/Garbage"), new Vector3(x* CellSize + CellSize * 0.8f, 1, z * CellSize + CellSize * 0.8f), Quaternion.identity) as GameObject;
				ObjectsList.Add(new SceneObject(x, z, 0, 2, mGarbage));

		}
	}

	/// <summary>
	/// Clears the Status flag so UpdateScene can rebuild the cell, and calls DeleteTrianglesInCell
	/// on every buffer, not only those the tile used; the changes take effect in the Apply pass at
	/// the end of UpdateScene.
	/// </summary>
	void DeleteTile(int x, int z)
	{
		Status[x,z] = 0;
		for(int i = 0; i < MaterialBuffers.Count; i++)									// loop all material buffers to delete
		{
			MaterialBuffers[i].DeleteTrianglesInCell(x,z);
		}

	}

	/// <summary>
	/// Builds every unbuilt in-bounds cell within radius 7 of the camera cell and removes
	/// ObjectsList entries farther than 8. Because of the gap between 7 and 8, a camera moving back
	/// and forth over a cell boundary does not drop and rebuild edge cells each frame. A cell at
	/// distance 7.5 is not built, but if it is already built it is kept.
	/// </summary>
	void UpdateScene()
	{
		int UpdateArguments = 0;
		
		// Now we take all cells around camera within DistanceToDraw
		// then we construct 3D models; and check if all 3D models are already exist
		
		int CamGX = (int)(MainCamera.transform.position.x / CellSize);		// grid size
		int CamGY = (int)(MainCamera.transform.position.z / CellSize);
		
		int DistanceToDraw = 7;	

		
		for(int X = CamGX - DistanceToDraw; X <= CamGX + DistanceToDraw; X++)
		{
			for(int Y = CamGY - DistanceToDraw; Y <= CamGY + DistanceToDraw; Y++)
			{
				if((X >= 0) && (Y >=0) && (X < SizeX) && (Y < SizeY))
				{

					// Distance is measured in cell units between cell indices, which trims the 15
					// by 15 loop square to a circle: offset (7,0) is drawn, and offset (5,5), at
					// about 7.07, is not.
					float dist = Vector3.Distance(new Vector3(CamGX, 0.0f, CamGY), new Vector3(X, 0.0f, Y));
					
					if(dist <= DistanceToDraw)
					{
						if(Status[X,Y] == 0)
						{
							ProcessTile(
								Cells[X,Y], X, Y, GenerationMode, Scene, "none", 
								new Vector3(CellSize * X, 0.0f, CellSize * Y), 						new Vector3(CellSize * X, 0.0f, CellSize * Y + CellSize),
								new Vector3(CellSize * X + CellSize, 0.0f, CellSize*Y + CellSize),	new Vector3(CellSize * X + CellSize, 0.0f, CellSize*Y));
									
							Status[X,Y] = 1;
							// Tile entries carry status 1 and no GameObject, and the Status guard
							// above keeps each cell listed at most once while it is built.
							ObjectsList.Add(new SceneObject(X, Y, Cells[X,Y], 1, null));
							UpdateArguments++;										// we add so update is required
						}
					}
				}
			}
		}

		

		for(int i = 0; i < ObjectsList.Count; i++)										// now check what objects are exceed visibility range
		{
			float dist = Vector3.Distance(new Vector3(CamGX, 0.0f, CamGY), new Vector3(ObjectsList[i].x, 0.0f, ObjectsList[i].z));
			
			if(dist > DistanceToDraw+1)
			{
				// The same distance test covers tiles and spawned props; each is removed according
				// to its status.
				if(ObjectsList[i].status == 1) DeleteTile(ObjectsList[i].x, ObjectsList[i].z);								// delete triangles
				if(ObjectsList[i].status == 2)
				{
					if (ObjectsList[i].gameObject == null) {
						Debug.LogError ("Handle to object is null");
					}
					DestroyObject(ObjectsList[i].gameObject);
				}

				// Removal shifts later entries down one slot, so the same index is checked again.
				ObjectsList.RemoveAt(i);
				i--;
				UpdateArguments++;														// we delete so update is requires
			}
		}

		// Apply runs on every buffer, including untouched ones, and only on frames where a tile
		// was built or an entry removed.
		if(UpdateArguments > 0)
		{
			for(int i = 0; i < MaterialBuffers.Count; i++)								// loop all material buffers to apply
			{
				MaterialBuffers[i].Apply();
			}
		}
	}

	void Update()
	{
		Frames++;
		
		UpdateScene();
	}


}
