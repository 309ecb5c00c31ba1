/*
 * Drives the vehicles of a level along a road network. The road is held by RoadManager as two
 * parallel point lists, SortedCenterFrom and SortedCenterTo, where index i gives one segment. The
 * instance with IsPlayer set only tracks the player: its place along the road, its lateral offset,
 * the nearest cars, and the busted, crashed and overturned checks. It publishes the results
 * through static fields. Every other instance is an AI car that picks a steering goal by Mode,
 * sets motor torque, brake torque and sideways friction on its wheel colliders, and moves itself
 * near the player when it falls too far behind. Instances join the static Cars list in Start and
 * leave it in OnDestroy, and the static helpers act on that list. The AI reads player statics such
 * as PlayerTrackPointIndex and PlayerRoadPosX, so depending on update order it may see the
 * previous frame's values.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CopCar : MonoBehaviour {
	
	/// <summary>
	/// Only the front pair receives steering, and outside manual mode only the front pair receives
	/// motor torque; all four receive brake torque and sideways friction each frame.
	/// </summary>
	public WheelCollider FL;
	public WheelCollider FR;
	public WheelCollider RL;
	public WheelCollider RR;
	/// <summary>
	/// Distances, speed and relative direction in the AI are measured against this object; if it is
	/// still null during the first 10 frames, Update looks it up by the name "BusHybrid".
	/// </summary>
	public GameObject targetVehicle;
	
	/// <summary>
	/// CurrPos and NextPos are the start and end of the steering vector in modes 2 and 3.
	/// </summary>
	Vector3 CurrPos;
	Vector3 NextPos;
	/// <summary>
	/// AnchorPos is the winning segment projection plus a lateral lane offset; it keeps its old
	/// value in any frame where no segment is near the look-ahead point.
	/// </summary>
	Vector3 AnchorPos;
	Vector3 TrackVector;
	RoadManager WorldRoadManager;
	MissionControl MissionManager;
	
	public int Mode=3; // 0=stopped,3=Track,2=Follow,1=Simple,4=Port,5=Manual
	/// <summary>
	/// Collects one-letter markers during respawn (B, A, Y, N, !) and is otherwise only reset.
	/// </summary>
	string EventText=string.Empty;
	/// <summary>
	/// +1 drives forward and -1 reverses; it multiplies motor torque and wheel spin, and manual
	/// mode sets it to 0 when no arrow key is held.
	/// </summary>
	int Drive=1;
	int SireneActivated=1;

	/// <summary>
	/// Set to 1 in modes 2 and 3, which enables the blocked-vehicle reversal near the end of
	/// Update.
	/// </summary>
	int MustMove=0;
	/// <summary>
	/// Counts frames, not seconds, spent below speed 0.02; it resets only when Drive flips.
	/// </summary>
	int BlockedCounter=0;
	/// <summary>
	/// Seconds the player has spent nearly stopped with a car within 15 units while wanted.
	/// </summary>
	float BustedCounter=0;
	/// <summary>
	/// For the player, seconds spent overturned; for an enemy, seconds spent overturned or almost
	/// still.
	/// </summary>
	float OnRoofCounter=0;
	
	/// <summary>
	/// 2 means not yet armed, 1 means the car may respawn; it becomes 1 once the target is closer
	/// than 100 or farther than 2000.
	/// </summary>
	public int CanRespawn=2;
	
	public int IsPlayer=0;
	public int IsPolice=0;
	/// <summary>
	/// Shifts the car's lane by 3 units per index and its siren pitch by 0.05 per index; the player
	/// car sets it to -1.
	/// </summary>
	public int VehicleIndex=0;
	public int PlayerOnRoof=0;
	
	public float MaxSpeed=40f;
	/// <summary>
	/// Scales both the motor torque and the speed cap; the segment search resets it to 1 whenever
	/// it finds a segment.
	/// </summary>
	public float SpeedFactor = 1.0f;
	
	/// <summary>
	/// Target distance at which a respawn triggers; each respawn raises it to the current distance
	/// plus 10 (plus 30 on abort), never below 120.
	/// </summary>
	public float OutOfRangeDistance=400f;
	public float DistanceMode2To3=100f;
	
	
	public static float PlayerSpeed=0.0f;
	public static int IsPlayerPolice=0;
	public static int EnemyCount=0;
	
	/// <summary>
	/// -1 disables pursuit, 0 is calm, and 1 or more means the player is being chased; mode 3 only
	/// escalates from 0, while mode 4 escalates from any value of 0 or more.
	/// </summary>
	public static int WantedLevel=-1;
	
	/// <summary>
	/// Signed distance of the player from the nearest centre point; the sign tells which side of
	/// that segment the player is on.
	/// </summary>
	static float PlayerRoadPosX = 0.0f;
	static int PlayerTrackPointIndex=-1;
	static int OldPlayerTrackPointIndex=-1;
	/// <summary>
	/// +1 when the player's nearest index last went down, -1 when it went up; respawn subtracts it
	/// times a distance from the player index to pick a spot ahead of the player.
	/// </summary>
	static int PlayerTrackDirection=-1;
	
	public static List<CopCar> Cars = new List<CopCar>();
	/// <summary>
	/// Preset spots that respawn tries before ordinary road points.
	/// </summary>
	public static List<RoadBlockLocation> RoadBlockLocations = new List<RoadBlockLocation>();
	
	/// <summary>
	/// Record the most recent respawn by any car: position, heading, car index and level time.
	/// </summary>
	static float GlobalLastRespawnAngle = 0.0f;
	static int GlobalLastRespawnVehicleIndex = -1;
	static float GlobalLastRespawnTime = 0.0f;
	static Vector3 GlobalLastRespawnPos;
	float LastRespawnTime;
	
	float VehicleSpeed=0.0f;
	/// <summary>
	/// The steering angle actually applied, moved toward the requested angle by at most 10 degrees
	/// per frame.
	/// </summary>
	float RealSteer=0.0f;
	public float Health=100f;
	/// <summary>
	/// Incoming damage is multiplied by this; for example, AddDamage with 10 costs 30 health at the
	/// default 3.
	/// </summary>
	public float DamageFactor=3.0f;
	
	public static float NearestCop=10000f;
	
	/// <summary>
	/// Cleared once the player passes 80% of the track indices, and nothing here sets it back.
	/// </summary>
	public static int AllowGlobalRespawn=1;
	public static int CopsNear=0;
	public static float PlayerVerticalOffsetFromTrack=0f;
	
	
	/// <summary>
	/// LastMinDistance is written by GetNearestTrackPoint. closest is the projection written by
	/// FindDistanceToSegment, which the segment search reads right after a winning call.
	/// </summary>
	float LastMinDistance;
	Vector3 closest;

	/// <summary>
	/// AngleDifference is the angle between the car's and the target's forward vectors, from 0 to
	/// 180; values above 120 mean they face roughly opposite ways.
	/// </summary>
	float AngleDifference=0;
	float TargetDistance=0;
	
	/// <summary>
	/// NearestEnemyAngle is in degrees relative to the main camera's yaw. Both values start at 1
	/// and 2 but are overwritten by the player scan.
	/// </summary>
	public static float NearestEnemyAngle=1;
	public static float NearestEnemyDistance=2;
	
	/// <summary>
	/// A low-pass filtered copy of the target's forward vector, used to place the mode 2 lead point
	/// without jitter.
	/// </summary>
	Vector3 smoothedTargetForward;
	
	public int TrackDirection=0;
	/// <summary>
	/// Heading of the chosen segment in radians in the XZ plane, from Atan2 of its z and x extent.
	/// </summary>
	public float TrackAzimuth=0f;
	
	/// <summary>
	/// Any value above 0 marks an enemy. Enemies count toward CheckEnemyHealth, can die from lying
	/// still, get narrower steering and no cornering brakes, may reverse, and use fixed friction
	/// for values 1 and 2.
	/// </summary>
	public int EnemyMode=0;
	
	public static int DebugMode=0;
	
	/// <summary>
	/// A latch so that the lights and siren are switched on only once after the player becomes
	/// wanted; Terminate clears it.
	/// </summary>
	int IsSireneActive=0;
	
	public GameObject StopLightRL;
	public GameObject StopLightRR;
	public GameObject RotationLight1;
	public GameObject RotationLight2;
	public GameObject FrontLight1;
	public GameObject FrontLight2;
	public GameObject Sirene;
	public AudioSource sirenesound;
	
	public List<GameObject> Wheels = new List<GameObject>();
	
	
	
	// ============ FUNCTIONS =================
	
	public static void SetWantedLevel(int WL)
	{
		
		// While the level is -1 this call does nothing, so only a direct assignment can take
		// pursuit out of the disabled state.
		if (WantedLevel==-1)
			return;

	
		WantedLevel=WL;
	}
	
	/// <summary>
	/// Holds last frame's touch state so that only the press edge toggles the siren.
	/// </summary>
	bool LastSirenePress=false;
	GameObject sireneTouchPad;

	/// <summary>
	/// Tries once more to find the touch button after 0.1 seconds, for when it did not yet exist at
	/// Start.
	/// </summary>
	IEnumerator FindSireneButton()
	{
	  Debug.Log("WaitFindSireneButton");
	  yield return new WaitForSeconds(0.1f);
 
	  sireneTouchPad=GameObject.Find("_SireneButton");
    }


	// Use this for initialization
	void Start () {
	
		// Registration happens before the road lookup, so a car whose Start returns early is still
		// in Cars.
		Cars.Add(this);
		BustedCounter=0;
		OnRoofCounter=0;
		
		GameObject go;
		
		go = GameObject.Find("_Roads");
		if (go==null)
		{
			Debug.LogError("Cannot find Road object");
			return;	
		}
		
		WorldRoadManager=go.GetComponent<RoadManager>();
		
		if (WorldRoadManager==null)
		{
			Debug.LogError("Cannot find Road object manager");	
		}
		
		
		// These statics are shared, so the result depends on the order in which instances start:
		// the player car resets IsPlayerPolice, and any IsPolice car sets it and disables pursuit.
		if (IsPlayer==1)
			IsPlayerPolice=0;
		if (IsPolice==1)
		{
			WantedLevel=-1;
			IsPlayerPolice=1;
		}

		if (IsPlayerPolice==1    &&  WantedLevel>0)
		{
			WantedLevel=-1;
		}
		
		if (MissionManager==null)
		{
			go = GameObject.Find("_Main");
			if (go==null)
			{
				Debug.LogError("Cannot find Main object");	
			}
			MissionManager=go.GetComponent<MissionControl>();
		}
		
        if (IsPlayer==1)
        {
            // The player leaves Start here, so only AI cars get the lowered centre of mass below.
            VehicleIndex=-1;

            sireneTouchPad=GameObject.Find("_SireneButton");
		    if (sireneTouchPad==null)
		    {
                Debug.Log("SireneSound: Cannot find sirene button 1st time!");
                StartCoroutine(FindSireneButton());
		    }
            return;
        }

		Debug.Log("Center of mass first: "+rigidbody.centerOfMass);
		// A centre of mass 0.1 below the body origin makes the AI cars harder to tip.
		rigidbody.centerOfMass = new Vector3(0.0f,-0.1f,0.0f);		
		Debug.Log("Center of mass: "+rigidbody.centerOfMass);
		
		EventText=string.Empty;
		
	}
	
	
	void OnDestroy () {
		Cars.Remove(this);
	}
	
	
	/// <summary>
	/// Measures distance in the XZ plane only and stores the nearest point in closest. Example:
	/// p1=(0,0,0), p2=(10,0,0), pt=(4,5,3) gives t=40/100=0.4, closest=(4,5,0) and a result of 3.
	/// </summary>
	public float FindDistanceToSegment(Vector3 pt, Vector3 p1, Vector3 p2)
	{
		// closest keeps pt's height, except in the zero-length case, where closest=p1 takes p1's
		// height.
		closest.y = pt.y;
       float dx = p2.x - p1.x;
       float dz = p2.z - p1.z;

        if ((dx == 0) && (dz == 0))
        {
            closest = p1;
            dx = pt.x - p1.x;
            dz = pt.z - p1.z;
            return (Mathf.Sqrt(dx * dx + dz * dz));
        }

        // t is the projection of pt onto the segment as a fraction of its length; values below 0
        // snap to p1 and values above 1 snap to p2.
        float t = ((pt.x - p1.x) * dx + (pt.z - p1.z) * dz) / (dx * dx + dz * dz);

        if (t < 0)
        {
            //cp1
            closest.x = p1.x;
            closest.z = p1.z;
            dx = pt.x - p1.x;
            dz = pt.z - p1.z;
        }
        else if (t > 1)
        {//cp2
            closest.x = p2.x;
            closest.z = p2.z;
            dx = pt.x - p2.x;
            dz = pt.z - p2.z;
        }
        else
        {
            closest.x = p1.x + (t*dx);
            closest.z = p1.z + (t*dz);
            dx = pt.x - closest.x;
            dz = pt.z - closest.z;
        }

        return (Mathf.Sqrt(dx * dx + dz * dz));
		
		
		
	}
	
	
	/// <summary>
	/// Brute-force search over all centre points, returning the index of the nearest one. It also
	/// stores that distance in LastMinDistance, which the player code reads right after. Returns -1
	/// when there is no road data.
	/// </summary>
	int GetNearestTrackPoint(Vector3 point)
	{			
		
		if (WorldRoadManager==null  ||  WorldRoadManager.SortedCenterFrom==null  ||  WorldRoadManager.SortedCenterFrom.Count==0)
			return -1;
			
       int tp=-1;
       // If every point is 100000 or more away, tp stays -1.
       float mindist=100000f;
		
		for(int j=0;j<WorldRoadManager.SortedCenterFrom.Count;j++)
		{
			float dist = Vector3.Distance(point,WorldRoadManager.SortedCenterFrom[j]);
			if (dist<mindist)
			{
				tp=j;
				mindist=dist;
			}
		}
		
		LastMinDistance=mindist;
		
		return (tp);
	}
	
	
	void OnGUI()
	{
	}
	
	
	
	/// <summary>
	/// Crosses normal with vectorA and dots the result with vectorB; with an up normal, the sign
	/// shows on which side of vectorA the vector B lies.
	/// </summary>
	public static float SignedDotProduct( Vector3 vectorA,  Vector3 vectorB,  Vector3 normal ) 
  {
	Vector3 perpVector = Vector3.Cross( normal ,vectorA );
	return Vector3.Dot( perpVector ,vectorB );
  }


    /// <summary>
    /// Counts enemies with at least 1 health, so an enemy between 0 and 1 counts as dead. At zero
    /// it finalizes the level through the MissionManager of the first registered car, which also
    /// happens when there are no enemies at all.
    /// </summary>
    public static void CheckEnemyHealth()
    {
        int Enemies = 0;
        for (int i = 0; i < Cars.Count; i++)
        {
            if (Cars[i].EnemyMode>0)
            {
                if (Cars[i].Health >= 1.0f)
                    Enemies++;
            }
        }

        Debug.Log("LiveEnemies="+Enemies);

        if (Enemies == 0)
        {
            Cars[0].MissionManager.FinalizeLevel();
        }
    }


    /// <summary>
    /// Matches cars by GameObject name, so every car with that name is damaged. CheckEnemyHealth
    /// runs on each hit that leaves a car at 0 or less.
    /// </summary>
    public static void AddDamage(string name, float Value)
    {
        Debug.Log("Add Damage " + name + " Cars=" + Cars.Count);
        for (int i = 0; i < Cars.Count; i++)
        {

            Debug.Log(Cars[i].gameObject.name);
            if (Cars[i].gameObject.name == name)
            {
                Cars[i].Health -= Value*Cars[i].DamageFactor;
                if (Cars[i].Health<=0.0f)
                {
                    Cars[i].Health=0.0f;
                    CheckEnemyHealth();
                }
                Debug.Log(" - object found at index " + i + " health=" + Cars[i].Health.ToString("0") + "%");
            }
        }
    }
    /// <summary>
    /// Sets WantedLevel to -1 (the call works because the level is not yet -1), stops every car
    /// through mode 0 and switches off all lights and sirens.
    /// </summary>
    public static void Terminate()
    {
    	CopCar.SetWantedLevel(-1);
    	for (int i = 0; i < Cars.Count; i++)
        {
            Cars[i].Mode=0;
            Cars[i].IsSireneActive=0;
            Cars[i].RotationLight1.renderer.enabled = false;
            Cars[i].RotationLight2.renderer.enabled = false;
            Cars[i].FrontLight1.renderer.enabled = false;
            Cars[i].FrontLight2.renderer.enabled = false;
            Cars[i].Sirene.SetActive(false);
        }
    }
	
	// Update is called once per frame
	void Update () {
	
		
		// Selects a braking profile applied after the mode logic; within one frame a later
		// assignment replaces an earlier one.
		int MustBrake=0;
		float Damping=0.2f;
		float maxSteer=55.0f;
		float Direction=0.0f;
		float sAngle=0.0f;
		float HandBrake=0;
		float Dist=0;
		float Dvector=0;
		float TargetSteer=0.0f;

		float modAngle = 0;

		float angleOfTrackInFront = 10;
		float speedLimit = MaxSpeed;
		
		// Neither the player nor the AI does anything without a road manager.
		if (WorldRoadManager==null)
			return;
		
		if (Time.frameCount<10  &&  targetVehicle==null)
			targetVehicle=GameObject.Find("BusHybrid");
		
		
		if (IsPlayer==1)
		{

			// PlayerPosition
			bool SirenePress=false;
			
			if (sireneTouchPad!=null)
				SirenePress = sireneTouchPad.GetComponent<Joystick>().IsFingerDown();
			

			// Toggles on the H key or on the frame the touch pad goes down; the current state of
			// RotationLight1 decides the direction.
			if (Input.GetKeyDown(KeyCode.H)  ||  (sireneTouchPad!=null  &&  LastSirenePress==false  &&  SirenePress==true))		
			{	

				
				if (RotationLight1.renderer.enabled==false)
				{
					
					RotationLight1.renderer.enabled=true;
					RotationLight2.renderer.enabled=true;
					FrontLight1.renderer.enabled=true;
					FrontLight2.renderer.enabled=true;
                    Sirene.SetActive(true);
                }
				else
				{
					RotationLight1.renderer.enabled=false;
					RotationLight2.renderer.enabled=false;
					FrontLight1.renderer.enabled=false;
					FrontLight2.renderer.enabled=false;

                    Sirene.SetActive(false);
                }

			}       
			
			LastSirenePress=SirenePress;
			
			if (WantedLevel>0)
			{
				if (MissionManager!=null)
				{
					// The flag is cleared so that the failure message is shown only once.
					if (MissionManager.FailLevelIfWanted==true)
					{
						MissionManager.ShowMessage("Failed - You must not get chased by police!",7);
						MissionManager.FailLevelIfWanted=false;
					}
				}
				
				
			}
			
			
			float DistCross=0.0f;
			
			PlayerTrackPointIndex = GetNearestTrackPoint(transform.position); // where are we at track points
			
			
			if (PlayerTrackPointIndex>=0)
			{
					
				// The direction only changes when the nearest index changes, so it keeps its last
				// value while the player stays near one point.
				if (PlayerTrackPointIndex!=OldPlayerTrackPointIndex)
				{
				
					if (PlayerTrackPointIndex<OldPlayerTrackPointIndex)
						PlayerTrackDirection=1;
					else
						PlayerTrackDirection=-1;
						
					OldPlayerTrackPointIndex=PlayerTrackPointIndex;
				}
				
				// The sign of the 2D cross product of the segment direction and the from-to-player
				// vector tells the player's side; it is 0 when the player is exactly on the line,
				// which makes PlayerRoadPosX 0.
				DistCross = Mathf.Sign(  (WorldRoadManager.SortedCenterTo[PlayerTrackPointIndex].x-WorldRoadManager.SortedCenterFrom[PlayerTrackPointIndex].x)*(transform.position.z-WorldRoadManager.SortedCenterFrom[PlayerTrackPointIndex].z) - (WorldRoadManager.SortedCenterTo[PlayerTrackPointIndex].z-WorldRoadManager.SortedCenterFrom[PlayerTrackPointIndex].z)*(transform.position.x-WorldRoadManager.SortedCenterFrom[PlayerTrackPointIndex].x) );
				PlayerVerticalOffsetFromTrack = transform.position.y-WorldRoadManager.SortedCenterFrom[PlayerTrackPointIndex].y;
				
				// Falling more than 15 units below the nearest centre point fails the level,
				// except in mission type 3.
				if (PlayerVerticalOffsetFromTrack<-15.0f)
				{
					if (MissionManager.MissionType!=3) // No fail in springboard level before reaching endpoint
					{
						MissionManager.FailLevel("You crashed");
					}
				}
				
			}
			
			// Uses the straight distance to the nearest centre point, not the perpendicular
			// distance to the segment; with no track point DistCross stays 0.
			PlayerRoadPosX = DistCross*LastMinDistance;
			
			
			// The static results are reset every frame before the scan over all other cars.
			CopsNear=0;
			NearestCop=10000;
			NearestEnemyDistance=10000;
			
			for (int k=0; k<Cars.Count ; k++)
			{
				if (Cars[k]!=this)
				{
				
					float CarDistance = Vector3.Distance(transform.position,Cars[k].transform.position);
					if (CarDistance<NearestCop)
					{
						NearestCop=CarDistance;
					}
					
					// Only the increment depends on the 15-unit test; the enemy check below runs
					// for enemies at any distance.
					if (CarDistance<15.0f)
						CopsNear++;
						if (Cars[k].EnemyMode>0)
						{
						if (CarDistance<NearestEnemyDistance)
						{
							NearestEnemyDistance=CarDistance;

							// Atan2 gives the world heading of the enemy in degrees, which is then
							// made relative to the camera yaw with a 90-degree shift.
							NearestEnemyAngle=Mathf.Atan2(
								Cars[k].transform.position.z-transform.position.z,
								Cars[k].transform.position.x-transform.position.x
							) * 180 / Mathf.PI + MissionControl.MainCameraObjectEulerY-90.0f;
						}
					}
			}
			
			
			}
			
					
			if (CopsNear==0)
			{
				BustedCounter=0;
			}
						
			// The counter resets only when no car is within 15, so slow seconds add up even if the
			// player briefly moves in between; more than 7 seconds fails the level.
			if (CopsNear>0  &&  WantedLevel>0)
			{
				// stop detected
				if (rigidbody.velocity.magnitude<1.0f)
				{
					BustedCounter+=Time.smoothDeltaTime;
					if (BustedCounter>7.0f)
					{
						MissionManager.FailLevel("You are busted");
					}
				}
			}


            // An up vector with y below 0.2 means the car is tilted more than about 78 degrees.
            if (transform.up.y < 0.2f)
            {
                OnRoofCounter += Time.smoothDeltaTime;
                if (OnRoofCounter >= 5.0f)
                {
                    if (PlayerOnRoof == 0)
                    {
                        PlayerOnRoof = 1;
                        OnRoofCounter = 0.0f;

                        // After 5 seconds overturned: the player is busted if wanted with a car
                        // near, else put back on the road if a track point is known, else the
                        // level fails.
                        if (WantedLevel >= 1 && CopsNear > 0)
                        {
                            // If overturned then fail misisin
                            MissionManager.FailLevel("You are busted");
                        }
                        else
                        if (PlayerTrackPointIndex >= 0 && PlayerTrackPointIndex < WorldRoadManager.SortedCenterFrom.Count)
                        {
                            transform.position = WorldRoadManager.SortedCenterFrom[PlayerTrackPointIndex] + new Vector3(0.0f, 1.5f, 0.0f);

                            float FromX = WorldRoadManager.SortedCenterFrom[PlayerTrackPointIndex].x - WorldRoadManager.SortedCenterTo[PlayerTrackPointIndex].x;
                            float FromZ = WorldRoadManager.SortedCenterFrom[PlayerTrackPointIndex].z - WorldRoadManager.SortedCenterTo[PlayerTrackPointIndex].z;
                            float Angle = Mathf.Atan2(FromZ, FromX);
                            // Gives the yaw that faces from SortedCenterFrom toward
                            // SortedCenterTo. Example: from (0,0,0) to (0,0,10) gives Atan2(-10,0)
                            // = -π/2, and 90-90 = 0, which faces +z.
                            float tAngle = -Angle * 180.0f / 3.14159f - 90.0f;

                            transform.rotation = Quaternion.Euler(0.0f, tAngle, 0.0f);

                            rigidbody.angularVelocity = new Vector3(0.0f, 0.0f, 0.0f);
                            rigidbody.velocity = new Vector3(0.0f, 0.0f, 0.0f);

                            // Clearing the flag after a reset lets a later overturn be handled
                            // again.
                            PlayerOnRoof = 0;

                        }
                        else
                        {
                            // If overturned then fail misisin
                            MissionManager.FailLevel("You are dead");
                        }
                    }
                }
            }

            PlayerSpeed = rigidbody.velocity.magnitude;
			
			
			return;
		}  // player vehicle
		
		
		// The enemy counter is not reset here, so seconds spent lying still add up across separate
		// episodes; at 10 the enemy dies.
		if (EnemyMode>0)
		{
		if (transform.up.y<0.2f  ||  rigidbody.velocity.magnitude<0.1f)
			{
				OnRoofCounter +=Time.smoothDeltaTime;
				if (OnRoofCounter>=10.0f)
				{
					Health=0.0f;
					CheckEnemyHealth();
				}
			}
		
		}
		
		// --------------- COP AI STARTS HERE ---------------------
		
		Vector3 DirectionToTarget=Vector3.zero;
		
		float TargetSpeed=0;
		if (targetVehicle!=null)
		{
			TargetSpeed = targetVehicle.rigidbody.velocity.magnitude;
			TargetDistance = Vector3.Distance(transform.position,targetVehicle.transform.position);
			// In the car's local space, z above 0 means the target is ahead of it.
			DirectionToTarget = transform.InverseTransformPoint( targetVehicle.transform.position );
			
			AngleDifference = Vector3.Angle(transform.forward,targetVehicle.transform.forward);

        }

		VehicleSpeed = rigidbody.velocity.magnitude;
		
        // Looks 5 units plus 0.4 times the speed ahead; at speed 20 that is 13 units.
        Vector3 LookAheadPosition = transform.position + (((VehicleSpeed*0.4f + 5.0f))*transform.forward);

        int SegIndex = -1;
        float mindist = 100000f;
        // Only segments whose start point is within 40 of the look-ahead point are tested. If none
        // qualifies, SegIndex stays -1, Direction stays 0 and AnchorPos keeps last frame's value.
        for (int j = 0; j < WorldRoadManager.SortedCenterFrom.Count; j++)
        {
            
            // Distance to midpoint in the track
            float dist = Vector3.Distance(LookAheadPosition, WorldRoadManager.SortedCenterFrom[j]);
            
            // Since the RoadManager does not really create precise segments, then it is hard to find the closest
            // vector between current car posirition and the next segment posirion. So we make a vector from 
            // car current position and project the vector as a vector from car positon, and set
            // its length to 8.0f, and check the closest position... This does not give best anser we wish,
            // but it is the best we could find for now
            
            if (dist<40.0f)
            {
	            // This call rewrites closest on every test, but AnchorPos is read only inside the
	            // improving branch, so it uses the winning projection.
	            float dist2 = FindDistanceToSegment(LookAheadPosition,WorldRoadManager.SortedCenterFrom[j],WorldRoadManager.SortedCenterTo[j]);
	            if (dist2 < mindist)
	            {
		            SegIndex = j;
		            mindist = dist2;
		            SpeedFactor = 1.0f;

		            Vector3 TrackDir = new Vector3(WorldRoadManager.SortedCenterTo[j].x-WorldRoadManager.SortedCenterFrom[j].x,0.0f,WorldRoadManager.SortedCenterTo[j].z-WorldRoadManager.SortedCenterFrom[j].z);
		            TrackAzimuth = Mathf.Atan2(TrackDir.z,TrackDir.x);
		            float PositionOfRoadSegment = 0.0f;
		            if (WantedLevel>0)
		            {
		            	// Spreads the cars across the road around the player. Example: player at
		            	// +2 with index 3 gives 2-4+9=7, and index 0 gives -2; results are clamped
		            	// to ±7. When not wanted the offset is 0.
		            	PositionOfRoadSegment = PlayerRoadPosX-4.0f+3.0f*VehicleIndex;

                        if (PositionOfRoadSegment < -7.0f)
                            PositionOfRoadSegment = -7.0f;
                        if (PositionOfRoadSegment > 7.0f)
                        	PositionOfRoadSegment = 7.0f;

                    }

                    // pos
                    Vector3 OffsetTrack = new Vector3(Mathf.Cos(TrackAzimuth + 1.57075f) * PositionOfRoadSegment,0.0f,Mathf.Sin(TrackAzimuth + 1.57075f) * PositionOfRoadSegment);
		            
		            float PositionOfRoadSegmentInFront = 10.0f;

                    Vector3 OffsetTrackInFront = new Vector3(Mathf.Cos(TrackAzimuth) * -PositionOfRoadSegmentInFront, 0.0f, Mathf.Sin(TrackAzimuth) * -PositionOfRoadSegmentInFront);
                    if (j<PlayerTrackPointIndex  &&  WantedLevel>0)
                    {
                     OffsetTrackInFront = new Vector3(Mathf.Cos(TrackAzimuth) * PositionOfRoadSegmentInFront,0.0f,Mathf.Sin(TrackAzimuth) * PositionOfRoadSegmentInFront);
                	}
                	
                	
                	if (WantedLevel<0)
                	{
                	OffsetTrackInFront = new Vector3(Mathf.Cos(TrackAzimuth) * PositionOfRoadSegmentInFront,0.0f,Mathf.Sin(TrackAzimuth) * PositionOfRoadSegmentInFront);
    				}

		            AnchorPos = closest + OffsetTrack;
		            
		            // This points from the segment's end toward its start, the opposite of the
		            // road direction.
		            TrackVector = WorldRoadManager.SortedCenterFrom[j] - WorldRoadManager.SortedCenterTo[j];
		            // The same side test as for the player, applied to the look-ahead point.
		            Direction = Mathf.Sign(  (WorldRoadManager.SortedCenterTo[j].x-WorldRoadManager.SortedCenterFrom[j].x)*(LookAheadPosition.z-WorldRoadManager.SortedCenterFrom[j].z) - (WorldRoadManager.SortedCenterTo[j].z-WorldRoadManager.SortedCenterFrom[j].z)*(LookAheadPosition.x-WorldRoadManager.SortedCenterFrom[j].x) );
	            }
            }
        }



        int SegmentsAhead = 5;
        // Looks 5 segments past the match, clamped to the list. With no match, -1+5 gives 4; an
        // empty list gives -1, then 0, and the count check returns before any index is read.
        int j2 = SegIndex+SegmentsAhead;
        if (j2 >= WorldRoadManager.SortedCenterFrom.Count)
        {
            j2 = WorldRoadManager.SortedCenterFrom.Count-1;
        }
        if (j2 < 0)
            j2=0;

        if (WorldRoadManager.SortedCenterTo.Count <= 0)
        {
            Debug.LogWarning("Sorted center zero");
            return;
        }
        Vector3 TrackVector2 = WorldRoadManager.SortedCenterTo[j2] - WorldRoadManager.SortedCenterFrom[j2];
        float angleOfTrackInFront2 = Vector3.Angle(transform.forward, TrackVector2);


        // Board section
        float HeightDiff = WorldRoadManager.SortedCenterTo[j2].y-transform.position.y;

		if (Mode==3)
		{
            MustMove = 1;
            // Lowers the speed cap by the curve angle. Example: MaxSpeed 40 and a 30-degree bend
            // give 10, which is raised to the floor of 17; profile 5 applies only to non-enemies
            // beyond 12 degrees.
            speedLimit = MaxSpeed - angleOfTrackInFront2;

            if (speedLimit < 17.0f)
                speedLimit = 17.0f;

            if (angleOfTrackInFront2 > 12.0f && VehicleSpeed > speedLimit && Mode == 3 && EnemyMode==0)
            {
                Debug.DrawLine(transform.position, transform.position + new Vector3(0.0f, 10.0f, 0.0f), Color.red, 0);
                MustBrake = 5;
                Damping = 1.0f;
            }




        }

		float modDistanceToTrackFromCar = mindist*Direction;
		
		angleOfTrackInFront = Vector3.Angle(transform.forward,TrackVector);
		
			
			
		if (Mode==0)
		{
				// Stays still
				FL.brakeTorque=100.0f;
				FR.brakeTorque=100.0f;
				RL.brakeTorque=100.0f;
				RR.brakeTorque=100.0f;
				
				FL.motorTorque=0.0f;
				FR.motorTorque=0.0f;
				RL.motorTorque=0.0f;
				RR.motorTorque=0.0f;
		}	
			
			
		// A parked car joins the chase when the target passes within 100 faster than 30, or when
		// the player is already wanted and within 100; profile 1 holds it still meanwhile.
		if (Mode==4)
		{
		 // Stay still but waiting nearby
				
			if (TargetDistance<100.0f  &&  TargetSpeed>30.0f  &&  WantedLevel>=0)
			{
				WantedLevel=1;
				Mode=2;
			}
	
			if (WantedLevel==1 &&  TargetDistance<100.0f)
			{
				Mode=2;
			}
			
			MustBrake=1;

		}
	
		if (Mode==3)
		{
		
			// Escalation from calm needs the target within 50, faster than 30 and in front of the
			// car.
			if (WantedLevel==0	&&	TargetDistance<50.0f  &&  TargetSpeed>30.0f  && DirectionToTarget.z>0)
			{
				WantedLevel=1;
				Mode=2;
			}
	
			if (WantedLevel==1  &&  TargetDistance<60.0f)
			{
				Mode=2;
			}
	
			if (TargetDistance>150.0f)
			{
				Mode=3; // back to track following
			}
			
			
			FL.motorTorque=0.0f;
			FR.motorTorque=0.0f;
		
			// Front-wheel drive with 1400 torque, applied only while below the scaled speed cap.
			if (rigidbody.velocity.magnitude<SpeedFactor*MaxSpeed)
			{
				FL.motorTorque=1400.0f*SpeedFactor*Drive;
				FR.motorTorque=1400.0f*SpeedFactor*Drive;
			}
				

		
			sAngle=0.0f;
			
			CurrPos = transform.position;
			NextPos = AnchorPos;
		
      		if (EnemyMode>0)
			{
				// An enemy more than 10 below its anchor, while the player is not below the road,
				// loses 20 times DamageFactor health per second.
				float HeigtDiff = transform.position.y-AnchorPos.y;
				if (HeigtDiff<-10.0f  &&  PlayerVerticalOffsetFromTrack>-3.0f   )
				{
					Health -= DamageFactor*Time.smoothDeltaTime*20;
                    if (Health < 0.0f)
                    {
                        Health = 0.0f;
                    }
                    CheckEnemyHealth();
				}
				
			}
		
			Vector3 TargetVector = NextPos-CurrPos;
			
			
			Dist = Vector3.Distance(NextPos,CurrPos);
			
			// Projecting onto the car's left gives the steer sign; Vector3.Angle supplies only the
			// magnitude, from 0 to 180.
			Dvector = Vector3.Dot(TargetVector,-transform.right);
			
			modAngle = Vector3.Angle(TargetVector,transform.forward);
			
			// Hack
			if (modAngle>180.0f)
				modAngle-=180.0f;
			if (modAngle<-180.0f)
				modAngle+=180.0f;
			
				
			TargetSteer = Mathf.Sign(Dvector)*modAngle;
			
			maxSteer = 55.0f;
		
			// Enemies steer at most 25 degrees and skip the cornering brakes below.
			if (EnemyMode>0)
				maxSteer=25.0f;
		
		
			HandBrake=0;
			if (TargetSteer<-maxSteer)
			{
				TargetSteer=-maxSteer;
				HandBrake=1;
				
				if (EnemyMode==0)
					MustBrake=4;
			}
			
			if (TargetSteer>maxSteer)
			{
				TargetSteer=maxSteer;	
				HandBrake=1;
				if (EnemyMode==0)
					MustBrake=4;
			}
			
			// This runs after the clamp, so any non-enemy steer beyond 5 degrees ends up with
			// profile 3, replacing a 4 or 5 set earlier.
			if (Mathf.Abs(TargetSteer)>5)
			{
				Damping=Mathf.Abs(TargetSteer)*VehicleSpeed;
				if (EnemyMode==0)
					MustBrake=3;
			}
			
			
			float absMod = Mathf.Abs(angleOfTrackInFront2);
			// An enemy reverses when the road 5 segments ahead is more than 90 degrees off its
			// heading, and drives forward again below 15 degrees.
			if (EnemyMode>0)
			{
				if (absMod>90.0f)
					Drive=-1;
				if (Drive<0  &&  absMod<15.0f)
					Drive=1;
					
				Debug.Log(" Enemy Drive="+Drive+" Angle="+absMod);
			}
			
			
			
			// The sign is flipped so that a target on the car's left gives a negative steer angle,
			// which turns left.
			sAngle=-TargetSteer;

        }
		
		// Guided followmode
		if (Mode==1)
		{
			if (rigidbody.velocity.magnitude<MaxSpeed)
			{
				FL.motorTorque=400.0f;
				FR.motorTorque=400.0f;
			}
			else
			{
				FL.motorTorque=0.0f;
				FR.motorTorque=0.0f;
			}
			
			sAngle=0.0f;
			
			if (transform.position.x<-3.0f)
			{
				if (transform.forward.x<=0.0f)
				{
					sAngle=-2.0f;
				}
			}
			
			if (transform.position.x>3.0f)
			{
				if (transform.forward.x>=0.0f)
				{
					sAngle=2.0f;
				}
			}
			
		}
		
		
		// Follow player mode
		if (Mode==2)
		{
			CurrPos = transform.position;
			NextPos = targetVehicle.transform.position;
			
			MustMove=1;
			
			// Chasing falls back to track following beyond DistanceMode2To3, and stops entirely
			// once pursuit is disabled.
			if (WantedLevel==1  &&  TargetDistance>DistanceMode2To3)
			{
				Mode=3; // back to track following
			}
			
			if (WantedLevel==-1)
			{
				Mode=0;
			}
			

			
			float PredictionDistance=TargetDistance;
			
			if (PredictionDistance>3.0f)
				PredictionDistance=3.0f;
			
						
			
			
			if (DirectionToTarget.z>0.0f  &&  AngleDifference>120.0f)
			{
				NextPos = targetVehicle.transform.position + targetVehicle.transform.forward*TargetSpeed*0.5f;
			}
			else // plot predictions
			{
				// Predict where to go
				float ForwardDistance=-1.0f;
				NextPos = targetVehicle.transform.position + targetVehicle.transform.forward*ForwardDistance;
				
				
				
			}
			
			
			// Each frame moves the filtered vector 4·dt of the way toward the target's forward; at
			// 60 fps that is about 7%.
			float Prediction = Time.smoothDeltaTime*4.0f;
			smoothedTargetForward.x += (Prediction*(targetVehicle.transform.forward.x-smoothedTargetForward.x));
			smoothedTargetForward.y += (Prediction*(targetVehicle.transform.forward.y-smoothedTargetForward.y));
			smoothedTargetForward.z += (Prediction*(targetVehicle.transform.forward.z-smoothedTargetForward.z));
			
			// Aims ahead of the target by half its speed, never farther than the target itself is.
			// Example: speed 20 at distance 6 gives 6.
			float LeadDistance = TargetSpeed*0.5f;
			if (LeadDistance>TargetDistance)
				LeadDistance=TargetDistance;
			
			NextPos = targetVehicle.transform.position + smoothedTargetForward*LeadDistance;
			
			
			Debug.DrawLine( targetVehicle.transform.position, NextPos,Color.green);	
			Debug.DrawLine(CurrPos,NextPos,Color.white);
			
			Vector3 TargetVector = NextPos-CurrPos;
			
			Dist = Vector3.Distance(NextPos,CurrPos);

			
			Dvector = Vector3.Dot(TargetVector,-transform.right);
			
			
			modAngle = Vector3.Angle(TargetVector,transform.forward);
			
			Dvector=1.0f;
			
			Debug.DrawLine(transform.position,(transform.position+transform.right),Color.blue);
			Debug.DrawLine(transform.position,(transform.position+2.0f*transform.forward),Color.blue);
			
			Vector3 crossVec2 = Vector3.Cross(TargetVector,transform.forward);
			if (crossVec2.y>0.0f)
			{
				Dvector=-1.0f;
			}
			DirectionToTarget = transform.InverseTransformPoint(NextPos);
			
			// This local-space test sets the final sign: a goal on the right gives -1, a negative
			// TargetSteer and so a rightward steer.
			Dvector=1.0f;
			if (DirectionToTarget.x>0.0f)
			{
				Dvector= -1.0f;
			}
			
			
			
			if (modAngle>180.0f)
				modAngle-=180.0f;
			if (modAngle<-180.0f)
				modAngle+=180.0f;
			
			TargetSteer = Mathf.Sign(Dvector)*modAngle;
			

			
			if (Drive<0 && Mathf.Abs(TargetSteer)<15.0f)
			{
				Drive=1;
				if (DebugMode==1)
					Debug.Log(Time.frameCount+" - Drive front");
			}
			
			maxSteer = 55.0f;
			
			
			
			HandBrake=0;
			if (TargetSteer<-maxSteer)
			{
				TargetSteer=-maxSteer;
			}
			
			if (TargetSteer>maxSteer)
			{
				TargetSteer=maxSteer;
			}
			
			// While reversing, the steer is forced to the limit, so the car backs out in a tight
			// arc.
			if (Drive==-1)
			{
				TargetSteer=maxSteer;
			}
			
			sAngle=-TargetSteer;
			
			Debug.DrawLine( transform.position,transform.position+transform.forward*3.0f+transform.right*3.0f*sAngle/90.0f,Color.cyan);
			
			if (DebugMode==1)
				Debug.Log(	"Angle="+modAngle+
									" Dot="+Dvector+
									" Steer="+sAngle+
									" Dist="+Dist+
									" maxSteer="+maxSteer+
									" Handbrake="+HandBrake+
									" MustBrake="+MustBrake+
									" Sign="+Mathf.Sign(Dvector)+
									" Drive="+Drive);
			
			FL.motorTorque=0.0f;
			FR.motorTorque=0.0f;
		
			if (rigidbody.velocity.magnitude<MaxSpeed*SpeedFactor)
			{
				FL.motorTorque=1400*Drive*SpeedFactor;
				FR.motorTorque=1400*Drive*SpeedFactor;
			}
			
			
		}
	
		if (Mode==5)
		{
			// Manual mode drives all four wheels with 400 torque. With no arrow key held Drive
			// stays 0, so there is no torque and no braking.
			Drive=0;
			MustMove=0;
			MustBrake=0;
			SpeedFactor=1.0f;
			
			maxSteer=45.0f;
			
			if (Input.GetKey(KeyCode.UpArrow))
			{
				Drive=1;
			}
			
			if (Input.GetKey(KeyCode.DownArrow))
			{
				Drive=-1;
			}
			
			if (Input.GetKey(KeyCode.LeftArrow))
			{
				sAngle=-40.0f;
				
				if (sAngle<-maxSteer)
					sAngle=-maxSteer;
				
			}
			
			if (Input.GetKey(KeyCode.RightArrow))
			{
				sAngle=40.0f;
				
				if (sAngle>maxSteer)
					sAngle=maxSteer;
			}
			
			FL.motorTorque=400*Drive*SpeedFactor;
			FR.motorTorque=400*Drive*SpeedFactor;
			RL.motorTorque=400*Drive*SpeedFactor;
			RR.motorTorque=400*Drive*SpeedFactor;
			
		}

		// Brakes are cleared every frame, so only the profiles below decide the final brake
		// torque.
		FL.brakeTorque=0.0f;
		FR.brakeTorque=0.0f;
		RL.brakeTorque=0.0f;
		RR.brakeTorque=0.0f;
	
		// *******************************************************************
		// Muststop 1 - Hard stop - When moving too close to target - braking intensity not used	
		if (MustBrake==1 ||  MustBrake==10  ||  MustBrake==12)
		{
			FL.motorTorque=0.0f;
			FR.motorTorque=0.0f;
			RL.motorTorque=0.0f;
			RR.motorTorque=0.0f;
		
			FL.brakeTorque=400.0f;
			FR.brakeTorque=400.0f;
			RL.brakeTorque=500.0f;
			RR.brakeTorque=500.0f;
		}

		// Muststop 2 - When moving too close to target at high speed - braking intensity not used
		if (MustBrake==2  &   VehicleSpeed>10.0f)
		{
			FL.motorTorque=0.0f;
			FR.motorTorque=0.0f;
			RL.motorTorque=0.0f;
			RR.motorTorque=0.0f;
		
			FL.brakeTorque=400.0f;
			FR.brakeTorque=400.0f;
			RL.brakeTorque=500.0f;
			RR.brakeTorque=500.0f;
		}
			
		// Mustbrake 3 - Going too fast when curving
		if (MustBrake==3  &  VehicleSpeed>10.0f)
		{
			float mod = 500.0f;
			
			FL.motorTorque=0.0f;
			FR.motorTorque=0.0f;
			RL.motorTorque=0.0f;
			RR.motorTorque=0.0f;
		
			FL.brakeTorque=mod;
			FR.brakeTorque=mod;
			RL.brakeTorque=mod*1.1f;
			RR.brakeTorque=mod*1.1f;
		}
				
		// Mustbrake 4 - Going too fast when curving - very sharp
		if (MustBrake==4  &  VehicleSpeed>10.0f)
		{
			FL.motorTorque=0.0f;
			FR.motorTorque=0.0f;
			RL.motorTorque=0.0f;
			RR.motorTorque=0.0f;
		
			FL.brakeTorque=300.0f;
			FR.brakeTorque=300.0f;
			RL.brakeTorque=500.0f;
			RR.brakeTorque=500.0f;
		}

		// Mustbrake 5 - Going too fast when curving - minor
		if (MustBrake==5  &  VehicleSpeed>10.0f)
		{
			FL.motorTorque=0.0f;
			FR.motorTorque=0.0f;
			RL.motorTorque=0.0f;
			RR.motorTorque=0.0f;
		
			FL.brakeTorque=150.0f;
			FR.brakeTorque=150.0f;
			RL.brakeTorque=160.0f;
			RR.brakeTorque=160.0f;
		}

		// Car has been destroyed
		if (Health<=0)
		{
			FL.motorTorque=0.0f;
			FR.motorTorque=0.0f;
			RL.motorTorque=0.0f;
			RR.motorTorque=0.0f;
		
			FL.brakeTorque=150.0f;
			FR.brakeTorque=150.0f;
			RL.brakeTorque=160.0f;
			RR.brakeTorque=160.0f;
		}
		
		// Reverse the car if blocked
		if (MustMove==1  &&  VehicleSpeed<0.02f)
		{
			if (DebugMode==1)
				Debug.Log(Time.frameCount+" - Vehicle blocked");
			
			BlockedCounter++;
			if (BlockedCounter>5)
			{
				Drive=-Drive;
				BlockedCounter=0;
				if (DebugMode==1)
					Debug.Log(Time.frameCount+" - Invert drive");
				
			}
		}

		float SteerChange = 10.0f;
		
		// Small requests are applied at once; larger ones move 10 degrees per frame. Example:
		// going from 0 to -55 passes -10, -20, …, -50 and reaches -55 on the sixth frame.
		if (Mathf.Abs(sAngle)<SteerChange)
		{
			RealSteer=sAngle;	
		}
		else
		if (RealSteer<sAngle)
			{
				RealSteer+=SteerChange;
				if (RealSteer>sAngle)
					RealSteer=sAngle;
			}
		else
		if (RealSteer>sAngle)
			{
				RealSteer-=SteerChange;
				if (RealSteer<sAngle)
					RealSteer=sAngle;
			}
		
		if (DebugMode==1)
		Debug.Log(	"M="+Mode+
						" D="+Drive+
						" T="+Time.frameCount+
						" AngleOfTrackInFront="+angleOfTrackInFront2+
						" Sp="+VehicleSpeed+
						" MaxSpeed="+speedLimit+
						" MustBrake="+MustBrake+
						" HD="+HeightDiff+
						" St="+sAngle+
						" RSt="+RealSteer+
						" maxSteer="+maxSteer+
						" Dist="+Dist+
						" Sg="+Mathf.Sign(Dvector)+
						" rz="+DirectionToTarget.z+
						" ad="+AngleDifference);
		
		if (MustBrake>0)
		{
			StopLightRL.renderer.enabled=true;
			StopLightRR.renderer.enabled=true;
		}
		else
		{
			StopLightRL.renderer.enabled=false;
			StopLightRR.renderer.enabled=false;
		}
		
		FL.steerAngle=RealSteer;
		FR.steerAngle=RealSteer;
		
	
		
		// CenR (0..1) loosens grip at speed and when steering. Example: speed 40 gives 0.5. A steer
		// of 30 degrees adds (30-15)/60 = 0.25, so CenR is 0.75 and BaseFriction is 550-262.5=287.5.
		float	CenR = (VehicleSpeed-20.0f)/40.0f;
		if (CenR<0.0f)
			CenR=0.0f;
		
		float RealSteerA = Mathf.Abs(RealSteer)-15.0f;
		
		float	SteerEffect = RealSteerA/60.0f;
		if (SteerEffect<0.0f)
			SteerEffect=0.0f;

		if (VehicleSpeed>20.0f)
			CenR+=SteerEffect;
		
		if (CenR>1.0f)
			CenR=1.0f;

        // Track following always keeps full grip, whatever the speed or steer.
        if (Mode == 3)
            CenR = 0.0f;

        float BaseFriction = 550.0f-350.0f*CenR;
		
		// The floor of 275 matches the lowest value the formula can give at CenR 1 (550-350=200,
		// raised to 275).
		if (BaseFriction<275.0f)
			BaseFriction=275.0f;
		
		
		WheelCollider FLa = FL.GetComponent<WheelCollider>();
		WheelCollider FRa = FR.GetComponent<WheelCollider>();
		WheelCollider RLa = RL.GetComponent<WheelCollider>();
		WheelCollider RRa = RR.GetComponent<WheelCollider>();
		
		
		// WheelFrictionCurve is a struct, so each copy must be assigned back to the collider for
		// the change to take effect.
		WheelFrictionCurve tmpF = FLa.sidewaysFriction;
		// Non-enemies reuse the front-left stiffness for all four wheels; enemy modes 1 and 2
		// override both stiffness and extremum.
		float ResStiffness = tmpF.stiffness;

        if (EnemyMode==1)
        {
            ResStiffness = 0.65f;
 
            BaseFriction=275.0f;
            
        }
        
		if (EnemyMode==2)
        {
            ResStiffness = 0.8f;
            
            BaseFriction=375.0f;
        }
        
		tmpF.extremumValue = BaseFriction;
		// The front asymptote falls from 48 to 18 as CenR rises and the rear from 38 to 18, so the
		// front keeps more slide grip.
		tmpF.asymptoteValue = 48.0f-CenR*30.0f;
		tmpF.stiffness = ResStiffness;
		FLa.sidewaysFriction =tmpF;
		
		WheelFrictionCurve tmpF2 = FRa.sidewaysFriction;
		tmpF2.extremumValue = BaseFriction;
		tmpF2.asymptoteValue = 48.0f-CenR*30.0f;
		tmpF2.stiffness = ResStiffness;
		FRa.sidewaysFriction =tmpF2;
		
		WheelFrictionCurve tmpF3 = RLa.sidewaysFriction;
		tmpF3.extremumValue = BaseFriction;
		tmpF3.asymptoteValue = 38.0f-CenR*20.0f;
		tmpF3.stiffness = ResStiffness;
		RLa.sidewaysFriction =tmpF3;
		
		WheelFrictionCurve tmpF4 = RRa.sidewaysFriction;
		tmpF4.extremumValue = BaseFriction;
		tmpF4.asymptoteValue = 38.0f-CenR*20.0f;
		tmpF4.stiffness = ResStiffness;
		RRa.sidewaysFriction =tmpF4;
		
		if (DebugMode==1)
			Debug.Log(	"Speed="+VehicleSpeed+
							" RealSteer="+RealSteer+
							" Value="+BaseFriction+
							" Front="+(48.0f-CenR*30.0f)+
							" Back="+(38.0f-CenR*20.0f));
		
		
		// Respawn the cars
		if (CanRespawn==2)
		{
			// Respawn stays locked until the car has once been within 100 of the target or more
			// than 2000 away.
			if (TargetDistance<100  ||  TargetDistance>2000)
			{
				CanRespawn=1;
				if (DebugMode==1)
					Debug.Log("VEHICLE INDEX="+VehicleIndex+" NOW CAN RESPAWN"+" TargetDistance="+TargetDistance+" OutOfRangeDistance="+OutOfRangeDistance);
			}
		}

		// Past 80% of the track indices, no car respawns for the rest of the level.
		if (PlayerTrackPointIndex>WorldRoadManager.SortedCenterFrom.Count*0.8f)
		{
			AllowGlobalRespawn=0;
		}

		if (AllowGlobalRespawn==1)
		{
		Vector3  RespawnRoadLocation = new Vector3(0.0f,0.0f,0.0f);
		if (CanRespawn==1)
		{
			
			// Respawn when the car is beyond range, or when it lies upside down and motionless
			// more than 120 away.
			if (TargetDistance>OutOfRangeDistance  ||  (TargetDistance>120.0f &&  transform.up.y<-0.8f   &&   rigidbody.velocity.magnitude<0.001f))
			{
				EventText+="CR_";
				Debug.Log("RESPAWN INDEX="+VehicleIndex+" at pos "+transform.position+" with distance "+TargetDistance+" OutOfRangeDistance="+OutOfRangeDistance+" transform.up.y="+transform.up.y);
				// Where closest point to player (if out of range)?

				int track = 0;
				int InitialDistance = 20;



				int ExitCond=0;
				int TestCounter=0;

				Vector3 BlockPos = Vector3.zero;
				while (ExitCond==0)
				{
					TestCounter++;

					// Nine placement attempts run before this aborts; the abort raises the range
					// and returns, leaving the car where it is.
					if (TestCounter>=10)
					{
						OutOfRangeDistance=TargetDistance+30.0f;
						EventText+=" ABORT ";
						if (OutOfRangeDistance<120.0f)
							OutOfRangeDistance=120.0f;
							
						Debug.LogError("Retries="+TestCounter+" OutOfRangeDistance="+OutOfRangeDistance);
						ExitCond=1;
						return;
					}


					int Occupied=-1;
					// Example: player index 100 moving up (direction -1) with distance 20 gives
					// 120, ahead of the player; the result is kept within 5..Count-6.
					track=PlayerTrackPointIndex-PlayerTrackDirection*InitialDistance;
					if (track<5)
						track=5;
					if (track>=WorldRoadManager.SortedCenterFrom.Count-5)
						track=WorldRoadManager.SortedCenterFrom.Count-6;
					
					// Roadblocks win when one lies within 200 of the chosen track point and has no
					// car, this one included, within 8.
					if (RoadBlockLocations.Count>0)
					{
						EventText+="B";
						BlockPos = WorldRoadManager.SortedCenterFrom[track];
						Debug.Log("First we will check for RoadBlockLocations around position "+BlockPos);


						float RoadblockDistance = 10000.0f;
						int RoadblockIndex=-1;
						for(int j=0; j<RoadBlockLocations.Count;j++)
						{
							float Distance = Vector3.Distance(BlockPos,RoadBlockLocations[j].Position);
							
							int RBValid=1;
							for (int k=0; k<Cars.Count ; k++)
							{
								float DistanceNC = Vector3.Distance(RoadBlockLocations[j].Position,Cars[k].transform.position);

								if (DistanceNC<8)
								{
									// If this roa block position is occupada in any day, then dont use it
									RBValid=0;	
								}	
							}
							
							if (Distance<RoadblockDistance  &&  Distance<200.0f  &&  RBValid==1)
							{
								RoadblockDistance=Distance;
								RoadblockIndex=j;
							}
						}
							
						if (RoadblockIndex>=0)
						{
							
							
							
							EventText+="A";
							Debug.Log(" - found roadblock where to apply car at distance "+RoadblockDistance+" at id "+RoadblockIndex+"/"+RoadBlockLocations.Count);
							
							Debug.Log(" - pos = "+RoadBlockLocations[RoadblockIndex].Position);
							
							transform.position = RoadBlockLocations[RoadblockIndex].Position;
							transform.rotation = RoadBlockLocations[RoadblockIndex].Rotation;
							
							
							
							GlobalLastRespawnPos = RoadBlockLocations[RoadblockIndex].Position;

							GlobalLastRespawnAngle = 0;
							GlobalLastRespawnVehicleIndex = VehicleIndex;
							GlobalLastRespawnTime = Time.timeSinceLevelLoad;
							
							rigidbody.angularVelocity = new Vector3(0.0f,0.0f,0.0f);
							rigidbody.velocity = new Vector3(0.0f,0.0f,0.0f);

							
							OutOfRangeDistance=TargetDistance+10.0f;
							if (OutOfRangeDistance<120.0f)
								OutOfRangeDistance=120.0f;
							
							Debug.Log(" - OutOfRangeDistance = "+OutOfRangeDistance);
			
							// A car placed at a roadblock parks in mode 4 and waits for the player
							// to come by.
							Mode=4;
							
							return;
						}
					}
					
						
					if (track>=0  &&  track<WorldRoadManager.SortedCenterFrom.Count)
					{
						RespawnRoadLocation = WorldRoadManager.SortedCenterFrom[track];
					
			
					
					for (int k=0; k<Cars.Count ; k++)
					{
						if (Cars[k]!=this)
						{
							float DistanceNC = Vector3.Distance(RespawnRoadLocation,Cars[k].transform.position);
							
							// A spot is taken if any other car is within 12; each retry then looks
							// one point farther away.
							if (DistanceNC<12)
							{
								// it is Occupied
								Occupied=k;
							}
						}
					}
						
					if (Occupied==-1)
					{
						
						// place it likely to be on the road
						Debug.Log("Pos is OK for car "+VehicleIndex+" oldpos="+transform.position+" newpos="+RespawnRoadLocation+" tp="+track+" PlayerTrackPointIndex="+PlayerTrackPointIndex+" PlayerTrackDirection="+PlayerTrackDirection+" InitialDistance="+InitialDistance);

						EventText+="Y";
						ExitCond=1;
					}
					else
					{
						Debug.LogWarning("Occupied "+VehicleIndex+" with car "+Occupied+"  suggested pos="+RespawnRoadLocation+" occupied car pos="+Cars[Occupied].transform.position+" tp="+track);
						EventText+="N";
							
							InitialDistance++;
					}

				}
					else
					{
						// An out-of-range track index ends the whole Update without moving the
						// car.
						return;
					}

				}

				
				Vector3 OldPosition = transform.position;

				if (ExitCond==1  &&  track>=0  &&  track<WorldRoadManager.SortedCenterFrom.Count)
				{
					
					
					EventText+="!";
					transform.position = RespawnRoadLocation;

					float FromX = WorldRoadManager.SortedCenterFrom[track].x-WorldRoadManager.SortedCenterTo[track].x;
					float FromZ = WorldRoadManager.SortedCenterFrom[track].z-WorldRoadManager.SortedCenterTo[track].z;
					float Angle = Mathf.Atan2(FromZ,FromX);
					
					float AngleMod = -90.0f;
					int Change = UnityEngine.Random.Range(0,2);
					Change=0;
                    if (Change == 1)
                    {
                        AngleMod = 0.0f;
                        Mode = 4;
                    }
    					
                    if (Change == 2)
					{
						AngleMod=-90.0f;
						Mode=3;
					}
					
					// This value replaces the earlier choices; the two player directions differ by
					// 180 degrees, adding +90 or -90 to the base heading.
					AngleMod = PlayerTrackDirection * -90.0f;
					
					
					GlobalLastRespawnPos = RespawnRoadLocation;
					
					// The recorded heading is the base road angle without the direction
					// adjustment.
					GlobalLastRespawnAngle = -Angle*180.0f/3.14159f;
					GlobalLastRespawnVehicleIndex = VehicleIndex;
					GlobalLastRespawnTime = Time.timeSinceLevelLoad;
					
					float t2Angle = -Angle*180.0f/3.14159f + AngleMod;
					
					transform.rotation = Quaternion.Euler(0.0f,t2Angle,0.0f);
						
					// Velocities are cleared so that the placed car does not carry its old motion.
					rigidbody.angularVelocity = new Vector3(0.0f,0.0f,0.0f);
					rigidbody.velocity = new Vector3(0.0f,0.0f,0.0f);
				}
				else
				{
					transform.position = OldPosition+new Vector3(0.0f,3.0f,0.0f);
				}	
			}
		}
		}
			
		for (int k=0; k<Wheels.Count; k++)
		{
			// Spins the visual wheels by 1.8·speed·dt degrees; at speed 20 and 60 fps that is 0.6
			// degrees per frame, and reversed when Drive is -1.
			Wheels[k].transform.RotateAroundLocal( new Vector3(1.0f,0.0f,0.0f), 1.8f*VehicleSpeed*Time.deltaTime*Drive);
		}
		if (WantedLevel>0)
		{
			// Switched on only once per chase; the pitch spreads the cars apart, so index 2 plays
			// at 1.05.
			if (IsSireneActive==0)
			{
				IsSireneActive=1;
				RotationLight1.renderer.enabled=true;
				RotationLight2.renderer.enabled=true;
				FrontLight1.renderer.enabled=true;
				FrontLight2.renderer.enabled=true;
                Sirene.SetActive(true);

                Sirene.GetComponent<AudioSource>().pitch = 0.95f + VehicleIndex*0.05f;

			}
		}
		
	}
}
