/*
 * Checks the player car and the police cars of CopCar through whole levels: each test places cars,
 * sets wanted and enemy levels, steps frames through Host and reads back modes, wheel torques and
 * angles, lights, static readouts and the mission status. Cop modes are read by their numbers, and
 * timed rules by frame counts, 60 frames to a second. Play.Load restores every static field before
 * each level, so the statics read here start fresh in each test. Deriving from Played makes any
 * logged script error fail the test.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The player and police cars of CopCar, then the rules their jobs rest on.
public class CopCarTests : Played
{
	/// <summary>
	/// The CopCar on whichever car is selected.
	/// </summary>
	static CopCar Player { get { return Play.Car.GetComponent<CopCar>(); } }

	/// <summary>
	/// Puts the player at a spot on z with forward speed, so cops see it ahead of or behind them.
	/// </summary>
	static void PlacePlayer(float x, float z, float speed)
	{
		Play.Car.transform.position = new Vector3(x, 0.5f, z);
		Play.Car.rigidbody.velocity = new Vector3(0, 0, speed);
	}

	[Fact]
	public void PlayerSirenToggleNearestCopAndSpeed()
	{
		Play.Level();
		// H switches the player's roof lights and siren on; the siren button's touch switches them
		// off again.
		Play.Press(KeyCode.H);
		Assert.True(Player.RotationLight1.renderer.enabled);
		Assert.True(Player.Sirene.activeSelf);
		Scenes.Touch("_SireneButton", 0, 0);
		Host.Frames(2);
		Assert.False(Player.FrontLight2.renderer.enabled);
		Assert.False(Player.Sirene.activeSelf);

		Play.Car.rigidbody.velocity = new Vector3(0, 0, 5);
		Host.Frame();
		// Both readouts refresh each frame: the player's speed, and the distance to the nearest
		// cop, here Cop1.
		Assert.Equal(5f, CopCar.PlayerSpeed, 3);
		Assert.Equal(Vector3.Distance(Play.Car.transform.position, GameObject.Find("Cop1").transform.position), CopCar.NearestCop, 2);
	}

	[Fact]
	public void FallingBelowTheRoadFailsTheLevel()
	{
		Play.Level();
		// Below the road at y -20 the level fails with status 1.
		Play.Car.transform.position = new Vector3(100, -20, 100);
		Host.Frames(2);
		Assert.Equal(1, Play.Mission.MissionStatus);
		Assert.True(Play.Shows("You crashed"));
	}

	[Fact]
	public void StoppedNearACopWhileWantedIsBustedAfterSevenSeconds()
	{
		Play.Level();
		CopCar.SetWantedLevel(1);
		// Cop1 close by while the player is wanted and stopped: at frame 415 nothing has happened,
		// by 425 the arrest has come, around the 420 frames of seven seconds.
		GameObject.Find("Cop1").transform.position = new Vector3(104, 0.5f, 105);
		Host.Frames(415);
		Assert.Equal(0, Play.Mission.MissionStatus);
		Host.Frames(10);
		Assert.Equal(1, Play.Mission.MissionStatus);
		Assert.True(Play.Shows("You are busted"));
	}

	[Fact]
	public void OnTheRoofForFiveSecondsResetsOntoTheRoad()
	{
		Play.Level();
		// Off the road on its roof, after 302 frames, just past five seconds, the car stands
		// upright at (100, 1.5, 150) and the mission goes on.
		Play.Car.transform.position = new Vector3(107, 0.5f, 152);
		Play.Car.transform.rotation = Quaternion.Euler(0, 0, 180);
		Host.Frames(302);
		Assert.Equal(new Vector3(100, 1.5f, 150), Play.Car.transform.position);
		Assert.True(Play.Car.transform.up.y > 0.999f);
		Assert.Equal(0, Play.Mission.MissionStatus);
	}

	[Fact]
	public void WantedWhereItIsForbiddenShowsTheMessageOnce()
	{
		Play.Level();
		Play.Mission.FailLevelIfWanted = true;
		CopCar.SetWantedLevel(1);
		Host.Frames(2);
		Assert.True(Play.Shows("Failed - You must not get chased by police!"));
		// The flag is cleared once the message shows, so the message comes only once.
		Assert.False(Play.Mission.FailLevelIfWanted);
	}

	[Fact]
	public void BearingToTheNearestEnemyTurnsWithTheCamera()
	{
		Play.Level();
		Play.Cop("Cop2").EnemyMode = 1;
		Host.Frames(2);
		Vector3 d = GameObject.Find("Cop2").transform.position - Play.Car.transform.position;
		// The angle is the bearing atan2(dz, dx) in degrees, turned by the main camera's yaw less
		// 90.
		float expected = Mathf.Atan2(d.z, d.x) * 180 / 3.1415927f + MissionControl.MainCameraObjectEulerY - 90;
		Assert.Equal(expected, CopCar.NearestEnemyAngle, 2);
		Assert.Equal(d.magnitude, CopCar.NearestEnemyDistance, 2);
	}

	[Fact]
	public void ACopNoticesAFastPlayerAheadAndChasesWithSirens()
	{
		Play.Level();
		CopCar cop = Play.Cop("Cop1");
		// Ahead of Cop1 at z 220 and moving at 35, the player becomes wanted, and the cop goes to
		// mode 2 with lights, siren and a pitch of 0.95.
		PlacePlayer(100, 220, 35);
		Host.Frames(2);
		Assert.Equal(1, CopCar.WantedLevel);
		Assert.Equal(2, cop.Mode);
		Assert.True(cop.RotationLight1.renderer.enabled);
		Assert.True(cop.Sirene.activeSelf);
		Assert.Equal(0.95f, cop.Sirene.GetComponent<AudioSource>().pitch, 3);
	}

	[Fact]
	public void CopModesNoticeChaseReturnToTrackAndWaitAtRoadblocks()
	{
		Play.Level();
		CopCar cop = Play.Cop("Cop1");
		// At z 280 the same speed goes unnoticed: wanted stays 0 and the cop goes to mode 3.
		PlacePlayer(100, 280, 35);
		Host.Frames(2);
		Assert.Equal(0, CopCar.WantedLevel);
		Assert.Equal(3, cop.Mode);

		CopCar.SetWantedLevel(1);
		// Once wanted, a stopped player at z 200 draws mode 2, and at z 100 the cop drops back to
		// mode 3.
		PlacePlayer(100, 200, 0);
		Host.Frame();
		Assert.Equal(2, cop.Mode);
		PlacePlayer(100, 100, 0);
		Host.Frame();
		Assert.Equal(3, cop.Mode);

		CopCar.SetWantedLevel(0);
		// In mode 4 a player at 20 passes: the cop holds with 400 brake torque, while 35 starts a
		// chase and the wanted level.
		cop.Mode = 4;
		PlacePlayer(100, 200, 20);
		Host.Frame();
		Assert.Equal(4, cop.Mode);
		Assert.Equal(400f, cop.FL.brakeTorque);
		PlacePlayer(100, 200, 35);
		Host.Frame();
		Assert.Equal(2, cop.Mode);
		Assert.Equal(1, CopCar.WantedLevel);
	}

	[Fact]
	public void ABendAheadOverTheLimitBrakesAndLightsTheStopLights()
	{
		Play.Level();
		CopCar cop = Play.Cop("Cop1");
		// Driving straight down the road at 12, the cop neither brakes nor lights its stop lights.
		cop.transform.position = new Vector3(100, 0.5f, 250);
		cop.rigidbody.velocity = new Vector3(0, 0, -12);
		Host.Frame();
		Assert.Equal(0f, cop.FL.brakeTorque);
		Assert.False(cop.StopLightRL.renderer.enabled);

		// Turned to yaw 135 at 20, a bend lies ahead too fast, so it brakes, cuts motor and lights
		// the stop lamps.
		cop.transform.rotation = Quaternion.Euler(0, 135, 0);
		cop.rigidbody.velocity = new Vector3(20, 0, 0);
		Host.Frame();
		Assert.True(cop.FL.brakeTorque > 0);
		Assert.Equal(0f, cop.FL.motorTorque);
		Assert.True(cop.StopLightRL.renderer.enabled);
	}

	[Fact]
	public void SteeringIsRateLimitedAndGripFollowsTheEnemyType()
	{
		Play.Level();
		CopCar cop = Play.Cop("Cop1");
		// In mode 5 the arrow keys drive the cop: steering moves 10 degrees a frame and stops at
		// -40.
		cop.Mode = 5;
		Input.Hold(KeyCode.LeftArrow);
		float before = cop.FL.steerAngle;
		Host.Frame();
		Assert.Equal(before - 10, cop.FL.steerAngle);
		Host.Frames(5);
		Assert.Equal(-40f, cop.FL.steerAngle);
		// Grip is 550 at first; EnemyMode 2 sets the rear wheels to 0.8 stiffness and 375.
		Assert.Equal(550f, cop.FL.sidewaysFriction.extremumValue);
		Assert.Equal(0f, cop.FL.motorTorque);
		Input.Hold(KeyCode.UpArrow);
		Host.Frame();
		Assert.Equal(400f, cop.FL.motorTorque);

		cop.EnemyMode = 2;
		Host.Frame();
		Assert.Equal(0.8f, cop.RR.sidewaysFriction.stiffness);
		Assert.Equal(375f, cop.RR.sidewaysFriction.extremumValue);
	}

	[Fact]
	public void ABlockedCopReverses()
	{
		Play.Level();
		CopCar cop = Play.Cop("Cop1");
		Host.Frame();
		Assert.True(cop.FL.motorTorque > 0);
		// After six more frames of pushing without moving, the cop's motor torque turns negative.
		Host.Frames(6);
		Assert.True(cop.FL.motorTorque < 0);
	}

	[Fact]
	public void AnOutOfRangeCopRespawnsAtTheNearestFreeRoadblock()
	{
		Play.Level();
		CopCar cop = Play.Cop("Cop1");
		// Far out at z 2700, the cop moves within one frame to the roadblock at (106, 0.5, 320) in
		// mode 4 and records 2610.
		cop.transform.position = new Vector3(100, 0.5f, 2700);
		Host.Frame();
		Assert.Equal(new Vector3(106, 0.5f, 320), cop.transform.position);
		Assert.Equal(4, cop.Mode);
		Assert.Equal(2610f, cop.OutOfRangeDistance, 1);
	}

	[Fact]
	public void RespawnSkipsOccupiedRoadblocksAndRoadSpots()
	{
		Play.Level();
		CopCar cop = Play.Cop("Cop1");
		// Cop2 sits by that roadblock, so the respawn takes the road spot (100, 0, 300) in mode 3.
		GameObject.Find("Cop2").transform.position = new Vector3(104, 0.5f, 318);
		cop.transform.position = new Vector3(100, 0.5f, 2700);
		Host.Frame();
		Assert.Equal(new Vector3(100, 0, 300), cop.transform.position);
		Assert.Equal(3, cop.Mode);

		// With the roadblock gone and Cop2 near the 300 spot, the next spot at 320 is used.
		Object.DestroyImmediate(GameObject.Find("RoadBlock1"));
		GameObject.Find("Cop2").transform.position = new Vector3(100, 0.5f, 305);
		cop.transform.position = new Vector3(100, 0.5f, 2700);
		cop.OutOfRangeDistance = 400;
		Host.Frame();
		Assert.Equal(new Vector3(100, 0, 320), cop.transform.position);
	}

	[Fact]
	public void FindDistanceToSegmentClampsToTheEnds()
	{
		Play.Level();
		CopCar cop = Play.Cop("Cop1");
		Vector3 p1 = new Vector3(0, 0, 0), p2 = new Vector3(10, 0, 0);
		Assert.Equal(3f, cop.FindDistanceToSegment(new Vector3(4, 0, 3), p1, p2), 4);
		// The y of 7 is left out: 3 and 4 past p1 give 5, so distance is taken in the ground
		// plane, and ends clamp.
		Assert.Equal(5f, cop.FindDistanceToSegment(new Vector3(-3, 7, 4), p1, p2), 4);
		Assert.Equal(5f, cop.FindDistanceToSegment(new Vector3(13, 0, -4), p1, p2), 4);
		// A segment of zero length gives the distance to its point.
		Assert.Equal(5f, cop.FindDistanceToSegment(new Vector3(3, 0, 4), p1, p1), 4);
	}

	[Fact]
	public void DamagedEnemiesEndTheLevelWhenNoneIsLeft()
	{
		Play.Level();
		Play.Cop("Cop1").EnemyMode = 1;
		Play.Cop("Cop2").EnemyMode = 1;
		// Cop1 reaches 0 health while Cop2 still counts, so the status stays 0; when Cop2 falls
		// too it becomes 2, and the message shows the next frame.
		CopCar.AddDamage("Cop1", 10);
		Assert.Equal(70f, Play.Cop("Cop1").Health);
		CopCar.AddDamage("Cop1", 40);
		Assert.Equal(0f, Play.Cop("Cop1").Health);
		Assert.Equal(0, Play.Mission.MissionStatus);
		CopCar.AddDamage("Cop2", 50);
		Assert.Equal(2, Play.Mission.MissionStatus);
		Host.Frame();
		Assert.True(Play.Shows("Mission completed!"));
	}

	[Fact]
	public void StuckOrSunkenEnemiesLoseHealth()
	{
		Play.Level();
		// Sinking tail first: the road anchor is taken at the height of the point looked ahead at.
		CopCar sunken = Play.Cop("Cop1");
		sunken.EnemyMode = 1;
		sunken.transform.position = new Vector3(100, -15, 250);
		sunken.transform.rotation = Quaternion.Euler(-60, 180, 0);
		sunken.rigidbody.velocity = new Vector3(0, 0, -20);
		// The tilted, sunken Cop1 has lost health to 70 after 30 frames.
		Host.Frames(30);
		Assert.Equal(70f, sunken.Health, 0);

		CopCar stuck = Play.Cop("Cop2");
		stuck.EnemyMode = 1;
		// Cop2 never moves, so 601 frames bring it to 0 health.
		Host.Frames(601);
		Assert.Equal(0f, stuck.Health);
	}

	[Fact]
	public void TerminateStopsEveryCopAndBlocksTheWantedLevel()
	{
		Play.Level();
		CopCar.SetWantedLevel(1);
		Host.Frame();
		Assert.True(Play.Cop("Cop2").RotationLight2.renderer.enabled);
		// Terminate sets every cop to mode 0 with lights and siren off, and later wanted levels
		// are refused, leaving -1.
		CopCar.Terminate();
		foreach (CopCar cop in CopCar.Cars)
		{
			Assert.Equal(0, cop.Mode);
			Assert.False(cop.RotationLight2.renderer.enabled);
			Assert.False(cop.Sirene.activeSelf);
		}
		CopCar.SetWantedLevel(2);
		Assert.Equal(-1, CopCar.WantedLevel);
	}

	[Fact]
	public void MissionControlTakesNameRequestsAndKeepsTheFirstEnd()
	{
		Play.Level();
		// The mission object's name works as a request: Menu opens menu 1, and any other text
		// shows as a message while the name goes back to _Main.
		CarMain.MissionObject.name = "Menu";
		Host.Frame();
		Assert.Equal(1, Play.Mission.MenuIndex);
		Assert.Equal(1f, GameObject.Find("_Main").transform.localScale.y);
		CarMain.MissionObject.name = "Hello";
		Host.Frame();
		Assert.Equal("_Main", CarMain.MissionObject.name);
		Assert.True(Play.Shows("Hello"));
		// After 200 frames the message is gone.
		Host.Frames(200);
		Assert.False(Play.Shows("Hello"));

		Play.Mission.FailLevel("first");
		// The first ending wins: the failure set before finalizing keeps status 1 and its message.
		Play.Mission.FinalizeLevel();
		Host.Frames(2);
		Assert.Equal(1, CarMain.MissionStatus);
		Assert.True(Play.Shows("first"));
	}

	[Fact]
	public void TheWantedWidgetShowsWhileWanted()
	{
		Play.Level();
		GUITexture wanted = GameObject.Find("_Wanted").guiTexture;
		Assert.False(wanted.enabled);
		CopCar.SetWantedLevel(1);
		// The wanted widget is hidden until a wanted level is set, and shows from the next frame.
		Host.Frame();
		Assert.True(wanted.enabled);
	}
}
