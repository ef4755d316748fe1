/*
 * Xunit tests that build small scenes, run frames and check what the game's scripts produce:
 * fields, positions, debug lines, gizmos and console text. Every test except the angle helper test
 * starts from Engine.Clear, either directly or through Flyer, StaticWing or Ground. Each then adds
 * components with Make, sets fields, advances the scene with Frames and reads the results. Tests
 * share static state (the scene, Input.axes and Input.buttons, Debug.lines, Game.ShowDebug,
 * manager instances), which is why the assembly turns off parallel runs. Capture, Near and Same
 * turn console output, vectors and rotations into assertions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each job through the scripts as the scene joins them, frames run by the engine stand-in's loop.
/// </summary>
public class FlightTests
{
	/// <summary>
	/// Swaps Console.Error or Console.Out for a StringWriter and runs the action. The finally block
	/// restores the old writer even when an assertion inside the action throws, so later tests
	/// still write to the real console. If the action throws, the exception propagates and no text
	/// is returned.
	/// </summary>
	static string Capture(Action action, bool errors = false)
	{
		StringWriter writer = new StringWriter();
		// The current writer is saved before the swap so that exactly this one is put back.
		TextWriter old = errors ? Console.Error : Console.Out;
		if(errors) Console.SetError(writer); else Console.SetOut(writer);
		try { action(); }
		finally { if(errors) Console.SetError(old); else Console.SetOut(old); }
		// The buffer holds only what was written while the action ran.
		return writer.ToString();
	}
	
	/// <summary>
	/// Tests measure time in frames, so every timing below is a frame count passed here; a count of
	/// zero or less runs nothing.
	/// </summary>
	static void Frames(int count)
	{
		for(int i = 0; i < count; i++) Engine.Frame();
	}
	
	/// <summary>
	/// The parent is set before the local position so the position is taken relative to that
	/// parent; with a null parent it is the world position.
	/// </summary>
	static GameObject Make(Transform parent, Vector3 localPosition)
	{
		GameObject go = new GameObject("Object");
		go.transform.parent = parent;
		go.transform.localPosition = localPosition;
		return go;
	}
	
	/// <summary>
	/// Passes when the straight-line distance is strictly below the tolerance; the message shows
	/// both vectors for a failing case.
	/// </summary>
	static void Near(Vector3 expected, Vector3 actual, float tolerance = 1e-3f)
	{
		Assert.True(Vector3.Distance(expected, actual) < tolerance, expected + " != " + actual);
	}
	
	/// <summary>
	/// Compares unit quaternions by the absolute value of their 4D dot product, so q and -q, which
	/// are the same rotation, both pass. A dot of 1 or -1 is a match; 0.99999 leaves room for float
	/// rounding in Euler conversions.
	/// </summary>
	static void Same(Quaternion expected, Quaternion actual)
	{
		float dot = expected.x * actual.x + expected.y * actual.y + expected.z * actual.z + expected.w * actual.w;
		Assert.True(Mathf.Abs(dot) > 0.99999f, string.Format("{0} {1} {2} {3}", actual.x, actual.y, actual.z, actual.w));
	}
	
	/// <summary>
	/// The example's scene, with input acting at full strength whatever the speed.
	/// </summary>
	static PlayerController Flyer(bool gamepad = false)
	{
		// speedInputScale is replaced after Build so it overrides whatever curve the built
		// controller carries; its single key at value 1 gives the constant.
		Engine.Clear();
		PlayerController controller = Flight.Build(gamepad).GetComponent<PlayerController>();
		controller.speedInputScale = new AnimationCurve(new Keyframe(0, 1));
		return controller;
	}
	
	/// <summary>
	/// A wing held still in a 10 m/s wind along its chord, alpha 15 from its offset, open half way
	/// (1 m between its opening points), its bodies taking 0.75 and 0.25 of its forces; a right
	/// arm's points are mirrored.
	/// </summary>
	static Wing StaticWing(Type kind, float height, Side side = Side.Left)
	{
		// The lift curve peaks at 15 degrees, so an alpha of 15 hits its maximum. The drag curve
		// and the opening curve share one linear 0-to-1 curve object.
		Engine.Clear();
		GameObject managers = new GameObject("Managers");
		WingManager curves = managers.AddComponent<WingManager>();
		curves.m_cLiftCurveWing = new AnimationCurve(new Keyframe(0, 0), new Keyframe(15, 1), new Keyframe(90, 0));
		curves.m_cDragCurveWing = curves.m_wingOpenFactorCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
		curves.m_sideFactorCurve = new AnimationCurve(new Keyframe(0, 1));
		managers.AddComponent<Atmosphere>().m_windVelocity = new Vector3(0, -10, 0);
		// The points that control opening are 0 and 2 for an arm and 1 and 2 for other wings, 1 m
		// apart in both layouts. With closed 0.5 and open 1.5, 1 m is half way, so the open factor
		// is 0.5. A right arm mirrors its third point to x = 1.
		Vector3[] points = kind == typeof(WingArm)
			? new[] { new Vector3(0, -0.5f, 0), new Vector3(0, 0.5f, 0), new Vector3(side == Side.Left ? -1 : 1, -0.5f, 0) }
			: new[] { new Vector3(0, 0.5f, 0), new Vector3(-0.5f, -0.5f, 0), new Vector3(0.5f, -0.5f, 0) };
		// Height lifts every point, and the tests use it as the altitude for air density.
		Transform[] transforms = points.Select(p => Make(null, p + Vector3.up * height).transform).ToArray();
		// The wing is placed at the centroid of its three points.
		Wing wing = (Wing)Make(null, (transforms[0].position + transforms[1].position + transforms[2].position) / 3).AddComponent(kind);
		wing.m_points = transforms;
		wing.m_side = side;
		// The two bodies start at rest at the origin and at (1, 1, 1).
		wing.m_bodies = new List<Rigidbody> { Make(null, Vector3.zero).AddComponent<Rigidbody>(), Make(null, Vector3.one).AddComponent<Rigidbody>() };
		wing.m_forceDistribution = new List<float> { 0.75f, 0.25f };
		wing.m_wingDimensions = new Vector2(1, 1);
		wing.m_wingOpenDistance = 1.5f;
		wing.m_wingClosedDistance = 0.5f;
		wing.alphaOffset = 15;
		if(wing is WingLeg) ((WingLeg)wing).rollFactor = 0.5f;
		return wing;
	}
	
	/// <summary>
	/// The CS_Cloud field named by value is read by reflection, so one body checks either script.
	/// The checks fall in the first fade out (about 0.75), then the hold at zero, then the hold at
	/// one, and finally 150 frames after the first check, back in the fade out.
	/// </summary>
	[Theory]
	[InlineData(typeof(FadeCloud), "Fading")]
	[InlineData(typeof(ChangeShadingInfluence), "ShadingGroupInfluence")]
	public void CloudValueFadesOutHoldsFadesBackInAndRepeats(Type script, string value)
	{
		Engine.Clear();
		GameObject cloud = new GameObject("Cloud");
		CS_Cloud values = cloud.AddComponent<CS_Cloud>();
		// dynamic lets one body set duration and waitDuration on either script type; the members
		// are bound when the line runs.
		dynamic fade = cloud.AddComponent(script);
		fade.duration = 0.5f;
		fade.waitDuration = 1f;
		Func<float> read = () => (float)typeof(CS_Cloud).GetField(value).GetValue(values);
		Frames(8);
		Assert.InRange(read(), 0.7f, 0.8f);
		Frames(22);
		Assert.Equal(0f, read());
		Frames(80);
		Assert.Equal(1f, read());
		// One whole cycle after the first check, it is fading out again.
		Frames(48);
		Assert.InRange(read(), 0.7f, 0.8f);
	}
	
	[Theory]
	[InlineData(typeof(FadeCloud))]
	[InlineData(typeof(ChangeShadingInfluence))]
	public void CloudScriptWithoutACloudLogsItsError(Type script)
	{
		// With no CS_Cloud on the object, the script's error reaches the error stream during the
		// first frame.
		Engine.Clear();
		new GameObject("Sky").AddComponent(script);
		Assert.Contains(script.Name + " script is not in a GameObject that contains a CS_Cloud!", Capture(() => Frames(1), true));
	}
	
	/// <summary>
	/// Ground on layer 9: a hill 100 m high at the origin on a plain at 0, under a box of another
	/// layer.
	/// </summary>
	static void Ground()
	{
		Engine.Clear();
		// Groups of four: x, y, cube size, layer. A 100 m cube centred at y 50 tops out at 100
		// (the hill). A 10000 m cube centred at -5000 tops out at 0 (the plain). A 10 m cube on
		// layer 0 spans y 145 to 155.
		float[] boxes = { 0, 50, 100, 9, 0, -5000, 10000, 9, 0, 150, 10, 0 };
		for(int i = 0; i < boxes.Length; i += 4)
		{
			GameObject box = Make(null, new Vector3(boxes[i], boxes[i + 1], 0));
			// z stays 0, so the hill covers x from -50 to 50.
			box.layer = (int)boxes[i + 3];
			box.AddComponent<BoxCollider>().size = Vector3.one * boxes[i + 2];
		}
	}
	
	[Fact]
	public void PlaceOnSurfaceDropsOntoTheGroundOnceAtStart()
	{
		// Hill top 100 plus pivot offset 1 gives 101. Moving the tree to 130 afterwards sticks,
		// because the drop happens only once.
		Ground();
		GameObject tree = Make(null, new Vector3(0, 120, 0));
		PlaceOnSurface place = tree.AddComponent<PlaceOnSurface>();
		place.GroundLayer = 1 << 9;
		place.PivotOffset = 1;
		Frames(1);
		Assert.Equal(101f, tree.transform.position.y, 3);
		tree.transform.position = new Vector3(0, 130, 0);
		Frames(1);
		Assert.Equal(130f, tree.transform.position.y, 3);
	}
	
	[Fact]
	public void KeepOnSurfaceFollowsTheGroundEveryFrame()
	{
		// Starting at 40, inside the hill, the rock still ends on its top at 100 + 2. At x 500 it
		// is clear of the hill, so it lands on the plain at 0 + 2.
		Ground();
		GameObject rock = Make(null, new Vector3(0, 40, 0));
		KeepOnSurface keep = rock.AddComponent<KeepOnSurface>();
		keep.GroundLayer = 1 << 9;
		keep.PivotOffset = 2;
		Frames(1);
		Assert.Equal(102f, rock.transform.position.y, 3);
		rock.transform.position = new Vector3(500, 40, 0);
		Frames(1);
		Assert.Equal(2f, rock.transform.position.y, 3);
	}
	
	[Fact]
	public void BoneVisualizerDrawsGreenLinesThroughTheHierarchy()
	{
		// The expected lines run from each parent to each child, depth first: root to a, a to its
		// child b, then root to c. All are green, and their order must match Debug.lines.
		Engine.Clear();
		GameObject root = Make(null, Vector3.zero);
		root.AddComponent<BoneVisualizer>();
		Transform a = Make(root.transform, Vector3.right).transform, b = Make(a, Vector3.one).transform, c = Make(root.transform, Vector3.forward).transform;
		Frames(1);
		Assert.Equal(new[] { (Vector3.zero, a.position, Color.green), (a.position, b.position, Color.green), (Vector3.zero, c.position, Color.green) }, Debug.lines);
	}
	
	[Fact]
	public void CenterOfMassFinderWeighsTheBodiesBelowItsParent()
	{
		// With the limb's mass taken as 1, the mass-weighted x is (2*0 + 1*3)/3 = 1, giving world
		// (1, 10, 0). Measured from the finder at (0, 11, 0), that is (1, -1, 0), so centerOfMass
		// is local to the finder. Moving the limb to 6 gives x = 2.
		Engine.Clear();
		GameObject body = Make(null, new Vector3(0, 10, 0));
		body.AddComponent<Rigidbody>().mass = 2;
		GameObject limb = Make(body.transform, new Vector3(3, 0, 0));
		limb.AddComponent<Rigidbody>();
		CenterOfMassFinder finder = Make(body.transform, Vector3.up).AddComponent<CenterOfMassFinder>();
		Frames(1);
		Near(new Vector3(1, -1, 0), finder.centerOfMass);
		limb.transform.localPosition = new Vector3(6, 0, 0);
		Frames(1);
		Near(new Vector3(2, -1, 0), finder.centerOfMass);
		// With continuous updates off, the last result is kept even though the limb moves.
		finder.m_UpdateContinuously = false;
		limb.transform.localPosition = Vector3.zero;
		Frames(1);
		Near(new Vector3(2, -1, 0), finder.centerOfMass);
		// Engine.Draw runs gizmo drawing, and the finder must draw one red sphere of radius 0.05
		// at its centre of mass.
		Engine.Draw();
		Assert.Equal((finder.transform.TransformPoint(finder.centerOfMass), 0.05f, Color.red), Gizmos.spheres.Single());
	}
	
	[Fact]
	public void PlayerStatisticsMeasureTheFall()
	{
		PlayerStatistics stats = Flyer().m_body;
		foreach(string layer in new[] { "Player", "Camera" })
		{
			// The boxes lie on the Player and Camera layers under the falling flyer. Altitude
			// still equals height, so those layers do not count as ground.
			GameObject box = Make(null, new Vector3(0, 500, 0));
			box.layer = LayerMask.NameToLayer(layer);
			box.AddComponent<BoxCollider>().size = new Vector3(100, 1, 100);
		}
		// 96 frames let the fall settle before the four sampled frames.
		Frames(96);
		Vector3[] positions = new Vector3[4];
		for(int i = 0; i < 4; i++)
		{
			// An upward kick before the third frame gives a jerk.
			if(i == 2) stats.rigidbody.velocity += Vector3.up;
			Frames(1);
			positions[i] = stats.transform.position;
		}
		// Velocities are finite differences of positions over deltaTime. Acceleration is compared
		// with the per-frame change in velocity, and jerk with the second difference, both within
		// 0.02.
		Vector3 velocity = (positions[3] - positions[2]) / Time.deltaTime, previous = (positions[2] - positions[1]) / Time.deltaTime;
		Vector3 first = (positions[1] - positions[0]) / Time.deltaTime;
		// The test expects airflow to be the body's velocity less (2, 0, 1), the air's own motion
		// in the built scene.
		Vector3 airflow = stats.rigidbody.velocity - new Vector3(2, 0, 1);
		Assert.Equal(positions[3].y, stats.seaLevel);
		Assert.Equal(positions[3].y, stats.altitude, 3);
		Near(velocity - previous, stats.acceleration, 0.02f);
		Near(velocity - 2 * previous + first, stats.jerk, 0.02f);
		Near(airflow, stats.relativeVelocity);
		Assert.Equal(airflow.magnitude, stats.trueAirspeed, 3);
		// The angle of attack is the signed angle from forward to the airflow about the right
		// axis, checked to whole degrees.
		Assert.Equal(Math.AngleSigned(Vector3.forward, airflow, Vector3.right), stats.angleOfAttack, 0);
		// The glide ratio is taken in the last step's FixedUpdate, before it moved the flyer.
		Assert.Equal(Mathf.Sqrt(previous.x * previous.x + previous.z * previous.z) / -previous.y, stats.glideRatio, 3);
		// In the built pose, both angles to the ground are zero.
		Assert.Equal(0f, stats.angleToGroundY, 3);
		Assert.Equal(0f, stats.angleToGroundX, 3);
		// Turning about the head (world z) reads as the body's y; below the noise floor it is zero.
		stats.rigidbody.angularVelocity = new Vector3(0, 0, 2);
		Frames(1);
		Near(new Vector3(0, 2, 0), stats.angularVelocity);
		// A spin of 0.3 reads as zero while 2 passes, so the noise floor lies between them.
		stats.rigidbody.angularVelocity = new Vector3(0, 0, 0.3f);
		Frames(1);
		Assert.Equal(Vector3.zero, stats.angularVelocity);
		// Turned head down by 30 degrees, towards the belly.
		stats.transform.rotation = stats.transform.rotation * Quaternion.Euler(30, 0, 0);
		Frames(1);
		Assert.Equal(30f, stats.angleToGroundX, 2);
	}
	
	[Fact]
	public void PlayerGUIShowsTheFlightOnItsHud()
	{
		PlayerStatistics stats = Flyer().m_body;
		Frames(100);
		Vector3 velocity = stats.rigidbody.velocity;
		// Splitting on Environment.NewLine with RemoveEmptyEntries drops blank lines, leaving one
		// entry per HUD line.
		string[] hud = Capture(Engine.Draw).Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);
		Assert.Equal(new[] {
			string.Format("Angle of Attack: {0:0} deg", stats.angleOfAttack),
			string.Format("Glide Ratio: {0:0.0}", stats.glideRatio),
			string.Format("Speed: {0:0} Km/h", velocity.magnitude * 3.6f),
			string.Format("Vertical Speed: {0:0} m/s", -velocity.y),
			string.Format("Altitude: {0:0}m", stats.altitude),
			string.Format("Sea Level: {0:0}m", stats.seaLevel) }, hud);
		// After 100 frames the flyer sinks at 15 to 25 m/s and sits 970 to 990 m above sea level.
		Assert.InRange(-velocity.y, 15f, 25f);
		Assert.InRange(stats.seaLevel, 970f, 990f);
	}
	
	[Theory]
	[InlineData(typeof(WingArm), 0f, Side.Left)]
	[InlineData(typeof(WingArm), 0f, Side.Right)]
	[InlineData(typeof(WingLeg), 8500f, Side.Left)]
	public void WingLiftAndDragPushItsBodies(Type kind, float height, Side side)
	{
		Wing wing = StaticWing(kind, height, side);
		Frames(1);
		// Density falls by a factor of e every 8500 m: 1.225 at 0 m, and about 0.45 of that at
		// 8500 m.
		float density = 1.225f * Mathf.Exp(-height / 8500f);
		// 0.5 rho v^2 S C, open half way; C is 54 times the lift curve and 16 times the drag curve.
		float lift = 0.5f * density * 100 * 0.5f * 54 * 0.5f * Time.deltaTime, drag = 0.5f * density * 100 * 0.5f * 16 * 0.5f;
		// Drag points along the wind (-y) and lift along -z.
		Vector3 force = new Vector3(0, -drag * Time.deltaTime, -lift);
		Near((wing.m_points[0].position + wing.m_points[1].position + wing.m_points[2].position) / 3, wing.transform.position);
		Assert.Equal(0.5f, wing.wingOpenFactor, 4);
		Assert.Equal(10f, wing.trueAirspeed, 3);
		Assert.Equal(15f, wing.alpha, 2);
		Assert.Equal(lift, wing.lift, 3);
		Assert.Equal(drag, wing.drag, 2);
		Near(force, wing.liftVector + wing.dragVector);
		// From rest, one frame leaves each body with gravity plus its share of the force, times
		// deltaTime, which is acceleration as for a mass of 1.
		Near((Physics.gravity + 0.75f * force) * Time.deltaTime, wing.m_bodies[0].velocity);
		Near((Physics.gravity + 0.25f * force) * Time.deltaTime, wing.m_bodies[1].velocity);
	}
	
	[Theory]
	[InlineData(typeof(WingArm), 0)]
	[InlineData(typeof(WingLeg), 1)]
	public void WingClosesBelowItsClosedDistance(Type kind, int partner)
	{
		Wing wing = StaticWing(kind, 0);
		// Moving point 2 to 0.4 m from its partner puts it under the 0.5 m closed distance, so the
		// wing closes and gives no lift.
		wing.m_points[2].position = wing.m_points[partner].position + new Vector3(0.4f, 0, 0);
		Frames(1);
		Assert.Equal(0f, wing.wingOpenFactor);
		Assert.Equal(0f, wing.lift);
	}
	
	[Fact]
	public void DebugLinesShowEachWingsForcesWhileSwitchedOn()
	{
		WingLeg wing = (WingLeg)StaticWing(typeof(WingLeg), 0);
		Game.ShowDebug = true;
		Frames(1);
		Game.ShowDebug = false;
		Vector3 force = (wing.liftVector + wing.dragVector) * Wing.DEBUG_FORCE_SCALE;
		// The five lines, in order: reversed relative velocity, lift, drag, then each body's share
		// of the total force, 0.75 and 0.25.
		Assert.Equal(new[] { Color.white, Color.green, Color.red, Color.cyan, Color.cyan }, Debug.lines.Select(l => l.color));
		Near(-wing.relativeVelocity * Wing.DEBUG_VELOCITY_SCALE, Debug.lines[0].end - Debug.lines[0].start);
		Near(wing.liftVector * Wing.DEBUG_FORCE_SCALE, Debug.lines[1].end - Debug.lines[1].start);
		Near(wing.dragVector * Wing.DEBUG_FORCE_SCALE, Debug.lines[2].end - Debug.lines[2].start);
		Near(force * 0.75f, Debug.lines[3].end - Debug.lines[3].start);
		Near(force * 0.25f, Debug.lines[4].end - Debug.lines[4].start);
		// With ShowDebug off, the next frame leaves no lines, so Debug.lines is cleared each
		// frame.
		Frames(1);
		Assert.Empty(Debug.lines);
	}
	
	[Fact]
	public void LiftLineTurnsYellowPastTheAngleOfPeakLift()
	{
		Wing wing = StaticWing(typeof(WingArm), 0);
		// The lift curve peaks at 15: 20 is half way to full yellow.
		wing.alphaOffset = 20;
		Game.ShowDebug = true;
		Frames(1);
		Game.ShowDebug = false;
		Assert.Equal(0.5f, Debug.lines[1].color.r, 3);
	}
	
	[Fact]
	public void WingAnchorSitsBetweenItsTargetsOnlyWhileInterpolating()
	{
		Engine.Clear();
		// The anchor should sit at the midpoint of (2, 0, 0) and (0, 4, 2), which is (1, 2, 1).
		WingAnchor anchor = Make(null, Vector3.zero).AddComponent<WingAnchor>();
		anchor.m_interpolatePosition = true;
		anchor.m_targets = new[] { Make(null, new Vector3(2, 0, 0)).transform, Make(null, new Vector3(0, 4, 2)).transform };
		// Without interpolation or targets, the anchor turns itself off and stays where it was
		// placed.
		WingAnchor idle = Make(null, Vector3.one).AddComponent<WingAnchor>();
		Frames(1);
		Near(new Vector3(1, 2, 1), anchor.transform.position);
		Assert.False(idle.enabled);
		Near(Vector3.one, idle.transform.position);
	}
	
	[Fact]
	public void KeyboardTurnsAxesAndCloseButtonsIntoJointTargets()
	{
		PlayerController controller = Flyer();
		Input.axes["p1_pitch"] = 1;
		// The left yaw key alone gives a yaw of 0.5.
		Input.axes["p1_yawLeft"] = 1;
		Input.buttons.UnionWith(new[] { "p1_legsclose", "p1_armlclose" });
		Frames(1);
		// A target of (5, 0, 0) is the torso's rest pose in these tests. Here, pitch and yaw move
		// it, and the left-arm close button shows as a -0.025 z offset on that arm alone.
		Same(Quaternion.Euler(-15, 0, -10), controller.m_jointTorso.targetRotation);
		Same(Quaternion.Euler(-39, 30, -52), controller.m_jointArmLUpper.targetRotation);
		Same(Quaternion.Euler(-36.75f, -30, 45), controller.m_jointArmRUpper.targetRotation);
		Near(new Vector3(0, 0, -0.025f), controller.m_jointArmLUpper.targetPosition);
		// The two upper legs mirror each other in y and z.
		Same(Quaternion.Euler(16.9f, -26, 10), controller.m_jointLegLUpper.targetRotation);
		Same(Quaternion.Euler(16.9f, 26, -10), controller.m_jointLegRUpper.targetRotation);
		
		// Pitch down, roll and arm close together stop the lower arm and leg at their maximum.
		controller = Flyer();
		Input.axes["p1_pitch"] = -1;
		Input.axes["p1_roll"] = 1;
		Input.buttons.Add("p1_armlclose");
		Frames(1);
		// 75 and -12 are where the lower arm and lower leg stop.
		Same(Quaternion.Euler(75, 0, 0), controller.m_jointArmLLower.targetRotation);
		Same(Quaternion.Euler(-12, 0, 0), controller.m_jointLegRLower.targetRotation);
	}
	
	[Fact]
	public void GamepadShapesTheStickIntoJointTargetsAndLegRoll()
	{
		PlayerController controller = Flyer(true);
		Input.axes["p1_pitch"] = 0.5f;
		Input.axes["p1_roll"] = 0.5f;
		Input.axes["p1_yaw"] = 0.2f;
		Input.buttons.Add("p1_legsclose");
		Frames(1);
		// A diagonal push is capped at 1 and gives pitch and roll of 1/sqrt(2); roll also yaws.
		float a = Mathf.Sqrt(0.5f);
		Same(Quaternion.Euler(5 - 20 * a, -18 * a, -18 * a - 4), controller.m_jointTorso.targetRotation);
		Same(Quaternion.Euler(15.4f * a + 1.5f, -30 * a - 26, 16), controller.m_jointLegLUpper.targetRotation);
		Assert.Equal(0.25f * a, controller.m_wingLegUpper.rollFactor, 4);
		
		// With the keyboard scheme, a roll of 0.5 gives the lower leg a roll factor of -0.125.
		controller = Flyer();
		Input.axes["p1_roll"] = 0.5f;
		Frames(1);
		Assert.Equal(-0.125f, controller.m_wingLegLower.rollFactor, 4);
	}
	
	[Fact]
	public void StabilisationCountersTurningUnlessSwitchedOff()
	{
		PlayerController controller = Flyer();
		// The spin is (1, 1, 1) in the body's own axes. After two frames, stabilisation shifts the
		// rest pose (5, 0, 0) by 10 on each axis.
		controller.m_body.rigidbody.angularVelocity = controller.m_body.transform.TransformDirection(Vector3.one);
		Frames(2);
		Same(Quaternion.Euler(15, 10, 10), controller.m_jointTorso.targetRotation);
		// With stabilisation off, the torso target returns to the rest pose.
		controller.m_stabilize = false;
		Frames(1);
		Same(Quaternion.Euler(5, 0, 0), controller.m_jointTorso.targetRotation);
	}
	
	[Fact]
	public void AutoYawTurnsTheTorsoBackTowardsBellyDown()
	{
		PlayerController controller = Flyer();
		// A 45 degree turn about y shows up as angleToGroundY of ±45. The torso then rolls by
		// -angle/90 * 0.44 * 20, which is -4.4 degrees at +45.
		controller.transform.rotation = controller.transform.rotation * Quaternion.Euler(0, 45, 0);
		Frames(1);
		float angle = controller.m_body.angleToGroundY;
		Assert.Equal(45f, Mathf.Abs(angle), 2);
		Same(Quaternion.Euler(5, 0, -angle / 90 * 0.44f * 20), controller.m_jointTorso.targetRotation);
		controller.m_autoYaw = false;
		Frames(1);
		Same(Quaternion.Euler(5, 0, 0), controller.m_jointTorso.targetRotation);
	}
	
	[Fact]
	public void UncontrolledFlyerLeavesItsJointsAlone()
	{
		PlayerController controller = Flyer();
		controller.m_controlled = false;
		Input.axes["p1_pitch"] = 1;
		Input.buttons.Add("p1_respawn");
		Frames(1);
		// No target is written, so the torso keeps identity, and the respawn press does not
		// destroy the controller.
		Same(Quaternion.identity, controller.m_jointTorso.targetRotation);
		Assert.True(controller);
	}
	
	[Fact]
	public void JointControllerDrivesItsJointToItsTargets()
	{
		Engine.Clear();
		GameObject body = Make(null, Vector3.zero);
		body.AddComponent<Rigidbody>();
		GameObject limb = Make(body.transform, Vector3.right);
		limb.transform.localRotation = Quaternion.Euler(0, 90, 0);
		JointController joint = limb.AddComponent<JointController>();
		// The first frame records the limb's starting pose. Targets set afterwards are applied on
		// top of it: the rotation after the starting (0, 90, 0), the position added to (1, 0, 0).
		Frames(1);
		joint.targetRotation = Quaternion.Euler(30, 0, 0);
		joint.targetPosition = new Vector3(0, 0, 0.5f);
		Frames(1);
		Same(Quaternion.Euler(0, 90, 0) * Quaternion.Euler(30, 0, 0), limb.transform.localRotation);
		Near(new Vector3(1, 0, 0.5f), limb.transform.localPosition);
	}
	
	[Fact]
	public void RespawnButtonPutsANewFlyerAtTheSpawnPoint()
	{
		PlayerController old = Flyer();
		// After 50 frames of flight, one frame with respawn held replaces the flyer.
		Frames(50);
		Input.buttons.Add("p1_respawn");
		Frames(1);
		PlayerController fresh = (PlayerController)GameObject.FindObjectOfType(typeof(PlayerController));
		// The old controller compares as false because it has been destroyed.
		Assert.False(old);
		Assert.Equal(Respawner.Instance.spawnPoint.position, fresh.m_body.transform.position);
		// The camera is switched to the new torso and left enabled.
		Assert.Same(fresh.m_body, CameraController.main.m_playerTorso);
		Assert.True(CameraController.main.enabled);
		// The new controller survives the following frame.
		Frames(1);
		Assert.True(fresh);
	}
	
	[Fact]
	public void CameraFollowsTheTorso()
	{
		Transform torso = Flyer().m_body.transform;
		Frames(30);
		Transform camera = CameraController.main.transform;
		// After 30 frames the camera sits at the torso plus its offset and faces the torso.
		Near(torso.position + CameraController.main.m_offset, camera.position);
		Near((torso.position - camera.position).normalized, camera.TransformDirection(Vector3.forward));
	}
	
	[Fact]
	public void WingSoundFollowsAirspeedAngleAndOpening()
	{
		Wing wing = Flyer().m_wingArmL;
		Frames(100);
		AudioSource source = wing.GetComponent<AudioSource>();
		float speed = wing.trueAirspeed / 75, angle = Mathf.Abs(wing.alpha), open = wing.wingOpenFactor;
		// Alpha is folded into 0..90, so 120 counts as 60, then divided by 90; speed is airspeed
		// over 75.
		angle = (angle > 90 ? 180 - angle : angle) / 90;
		// These bounds make sure every term of the sound formulas has weight before they are
		// checked.
		Assert.True(speed > 0.1f && angle > 0.5f && open > 0.5f);
		Assert.Equal(0.5f + speed + angle * 3 * speed * open, source.pitch, 4);
		Assert.Equal(speed * 0.5f + angle * 0.5f * speed * open, source.volume, 4);
	}
	
	[Fact]
	public void GroundSoundRisesWithSpeedNearnessToTheGroundAndTurning()
	{
		PlayerController controller = Flyer();
		// Starting at 50 m keeps the flyer within 100 m of ground, so the ground term (100 -
		// altitude)/100 is positive.
		controller.transform.position = new Vector3(0, 50, 0);
		controller.m_body.rigidbody.angularVelocity = new Vector3(0, 0, 2);
		Frames(25);
		PlayerStatistics stats = controller.m_body;
		AudioSource source = stats.GetComponent<AudioSource>();
		// The test expects a turning term of 0.25 for the spin of 2 about z.
		float speed = stats.trueAirspeed / 75, ground = (100 - stats.altitude) / 100, turning = 0.25f;
		Assert.InRange(stats.altitude, 40f, 50f);
		Assert.Equal(1 + turning * speed + ground * speed * 2, source.pitch, 4);
		Assert.Equal(speed * 0.4f + (turning + ground) * speed, source.volume, 4);
	}
	
	[Fact]
	public void TreefabLogsTheNumberOfActiveTreesOnce()
	{
		Engine.Clear();
		// numTrees and printed are private statics that outlive a scene, so they are reset by
		// reflection before counting.
		typeof(Treefab).GetField("numTrees", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, 0);
		typeof(Treefab).GetField("printed", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
		for(int i = 0; i < 3; i++) new GameObject("Tree").AddComponent<Treefab>();
		GameObject prefab = new GameObject("TreePrefab");
		prefab.AddComponent<Treefab>();
		// The deactivated prefab is not counted, so the log says 3.
		prefab.SetActive(false);
		Assert.Equal("Number of active trees: 3" + Environment.NewLine, Capture(() => Frames(1)));
		// A fourth tree logs nothing, because the count is printed only once.
		new GameObject("Tree").AddComponent<Treefab>();
		Assert.Equal("", Capture(() => Frames(1)));
	}
	
	[Fact]
	public void SceneManagersAreFoundOrLogTheirError()
	{
		Engine.Clear();
		// In an empty scene, each manager accessor gives null and writes its own error.
		string errors = Capture(() => {
			Assert.Null(WingManager.instance);
			Assert.Null(DragManager.instance);
			Assert.Null(Respawner.Instance);
			Assert.Null(Atmosphere.instance);
		}, true);
		foreach(string error in new[] { "No WingInfo instance found in scene!", "There is no DragManager in the scene!", "No instance of Respawner found in scene", "No Atmosphere instance found in scene!" })
			Assert.Contains(error, errors);
		
		GameObject managers = new GameObject("Managers");
		WingManager wingManager = managers.AddComponent<WingManager>();
		DragManager dragManager = managers.AddComponent<DragManager>();
		dragManager.m_cubeSurfaceDragCurve = new AnimationCurve(new Keyframe(0, 1.05f));
		Respawner respawner = managers.AddComponent<Respawner>();
		Atmosphere atmosphere = managers.AddComponent<Atmosphere>();
		Assert.Same(wingManager, WingManager.instance);
		// DragManager.instance exposes the scene manager's surface drag curve as the same object
		// under the name cube_surfaceDragCurve.
		Assert.Same(dragManager.m_cubeSurfaceDragCurve, DragManager.instance.cube_surfaceDragCurve);
		Assert.Same(respawner, Respawner.Instance);
		Assert.Same(atmosphere, Atmosphere.instance);
		// With no player prefab or spawn point set, Respawner reports both on its first frame.
		errors = Capture(() => Frames(1), true);
		Assert.Contains("playerPrefab not set", errors);
		Assert.Contains("Spawnpoint not set", errors);
	}
	
	[Fact]
	public void AngleHelpersSignAndWrap()
	{
		// The normal picks the sign: the same two vectors give 90 about forward and -90 about
		// back.
		Assert.Equal(90f, Math.AngleSigned(Vector3.right, Vector3.up, Vector3.forward), 3);
		Assert.Equal(-90f, Math.AngleSigned(Vector3.right, Vector3.up, -Vector3.forward), 3);
		// 270 comes back as -90, and -200 as 100, with the bounds and last argument shown.
		Assert.Equal(-90f, Math.ClampAngle(270f, -360f, 360f, 180f), 3);
		Assert.Equal(100f, Math.ClampAngle(-200f, -100f, 100f, 180f), 3);
	}
}
