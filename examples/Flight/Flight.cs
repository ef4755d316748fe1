// The engine's part: builds the scene in code, as Unity would load it, then reads lines of
// "FRAMES [AXIS=VALUE]... [BUTTON]..." from standard input, runs that many frames with that input
// held, and draws one frame after each line.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class Flight
{
	/// <summary>
	/// Parent is set before localPosition because setting a parent keeps the world position and
	/// would recompute localPosition; set the other way round, the offset would be lost. With a
	/// null parent the object is a root and localPosition is its world position.
	/// </summary>
	static GameObject Make(string name, Transform parent, Vector3 localPosition, int layer = 0)
	{
		GameObject go = new GameObject(name);
		go.layer = layer;
		go.transform.parent = parent;
		go.transform.localPosition = localPosition;
		return go;
	}
	
	/// <summary>
	/// Reads the arguments as time, value pairs, so Curve(0, 0, 1, 1) gives keys (0, 0) and (1, 1).
	/// An odd last value is dropped by the integer division. Times must rise, since Evaluate scans
	/// the keys in order.
	/// </summary>
	static AnimationCurve Curve(params float[] timesAndValues)
	{
		Keyframe[] keys = new Keyframe[timesAndValues.Length / 2];
		for(int i = 0; i < keys.Length; i++) keys[i] = new Keyframe(timesAndValues[2 * i], timesAndValues[2 * i + 1]);
		return new AnimationCurve(keys);
	}
	
	/// <summary>
	/// Setting the mass needs a Rigidbody on the object once JointController is added. The position
	/// and rest rotation are local to the parent, so a child's offset follows its parent's turn.
	/// </summary>
	static JointController Limb(string name, Transform parent, Vector3 localPosition, Quaternion rest, float mass, JointType type, Side side)
	{
		GameObject go = Make(name, parent, localPosition);
		go.transform.localRotation = rest;
		JointController joint = go.AddComponent<JointController>();
		joint.m_jointType = type;
		joint.m_side = side;
		joint.rigidbody.mass = mass;
		return joint;
	}
	
	/// <summary>
	/// Component.rigidbody is the Rigidbody on the same game object, so passing the torso's
	/// Transform or a JointController picks that object's body. The shares become the force
	/// distribution, one per body for the arm wings, while the leg wings pass none.
	/// </summary>
	static T Wing<T>(string name, Transform parent, Transform[] points, Component[] bodies, float[] shares, Vector2 dimensions, float open, float closed, Side side) where T : Wing
	{
		// Places the wing at the centroid of its first three points' world positions at build
		// time, so points must hold at least three entries.
		GameObject go = Make(name, parent, (points[0].position + points[1].position + points[2].position) / 3);
		T wing = go.AddComponent<T>();
		wing.m_points = points;
		wing.m_bodies = bodies.Select(b => b.rigidbody).ToList();
		wing.m_forceDistribution = shares.ToList();
		wing.m_wingDimensions = dimensions;
		wing.m_wingOpenDistance = open;
		wing.m_wingClosedDistance = closed;
		wing.m_side = side;
		go.AddComponent<WingSound>();
		return wing;
	}
	
	/// <summary>
	/// Builds the scene and its flyer prefab, and returns the flyer instantiated at the spawn point.
	/// </summary>
	public static GameObject Build(bool gamepad)
	{
		// Names are added only when missing, so a second Build makes no duplicate layer. On the
		// stub's eight built-in entries they land at 8, 9 and 10.
		foreach(string layerName in new[] { "Player", "Camera", "Ground" })
			if(LayerMask.NameToLayer(layerName) < 0) LayerMask.layerNames.Add(layerName);
		int ground = LayerMask.NameToLayer("Ground");
		// The plain's box spans y -100..0, so its top is the ground at 0. The hill's box spans y
		// 0..100 and z 400..800.
		Make("Plain", null, new Vector3(0, -50, 0), ground).AddComponent<BoxCollider>().size = new Vector3(20000, 100, 20000);
		Make("Hill", null, new Vector3(0, 50, 600), ground).AddComponent<BoxCollider>().size = new Vector3(400, 100, 400);
		
		GameObject managers = Make("Managers", null, Vector3.zero);
		WingManager wingManager = managers.AddComponent<WingManager>();
		// Lift is 0 at 0 degrees, peaks at ±1 at ±15 and falls to ±0.2 at ±90. Past the end keys
		// the curve stays flat.
		wingManager.m_cLiftCurveWing = Curve(-90, -0.2f, -45, -0.6f, -15, -1, 0, 0, 15, 1, 45, 0.6f, 90, 0.2f);
		// The torso gets the same curve object, so a change to one changes both.
		wingManager.m_cLiftCurveTorso = wingManager.m_cLiftCurveWing;
		wingManager.m_cDragCurveWing = Curve(-90, 1.5f, 0, 0.3f, 90, 1.5f);
		wingManager.m_wingOpenFactorCurve = Curve(0, 0, 1, 1);
		wingManager.m_sideFactorCurve = Curve(-180, 1, -90, 0, 0, 1, 90, 0, 180, 1);
		// A single key gives the constant 1.05 at every time.
		managers.AddComponent<DragManager>().m_cubeSurfaceDragCurve = Curve(0, 1.05f);
		managers.AddComponent<Atmosphere>().m_windVelocity = new Vector3(2, 0, 1);
		Respawner respawner = managers.AddComponent<Respawner>();
		respawner.spawnPoint = Make("SpawnPoint", null, new Vector3(0, 1000, 0)).transform;
		// Belly down, head along +z.
		respawner.spawnPoint.rotation = Quaternion.Euler(90, 0, 0);
		CameraController cameraController = Make("Camera", null, Vector3.zero, LayerMask.NameToLayer("Camera")).AddComponent<CameraController>();
		
		// Trees: x, starting height and z, over the plain and the hill.
		float[] trees = { -50, 30, 20, 10, 80, -40, 0, 150, 600, 40, 120, 620 };
		// Steps by three, so the array's length must be a multiple of 3. It makes four trees, at
		// (-50, 30, 20), (10, 80, -40), (0, 150, 600) and (40, 120, 620). The masks are 1 << 10 =
		// 1024 when Ground is layer 10.
		for(int i = 0; i < trees.Length; i += 3)
		{
			GameObject tree = Make("Tree", null, new Vector3(trees[i], trees[i + 1], trees[i + 2]));
			tree.AddComponent<Treefab>();
			tree.AddComponent<PlaceOnSurface>().GroundLayer = 1 << ground;
		}
		Make("Rock", null, new Vector3(60, 5, 600)).AddComponent<KeepOnSurface>().GroundLayer = 1 << ground;
		GameObject cloud = Make("Cloud", null, new Vector3(0, 600, 200));
		cloud.AddComponent<CS_Cloud>();
		cloud.AddComponent<FadeCloud>();
		cloud.AddComponent<ChangeShadingInfluence>();
		
		// The flyer prefab stands head along y, belly along z, left at -x; the left arm's and the
		// legs' frames are turned about y and the right arm's about x, so their targets mirror.
		GameObject prefab = Make("Flyer", null, Vector3.zero);
		// An inactive prefab is left out of the frame loop's live objects, so only the
		// instantiated clone gets Awake, Update and physics.
		prefab.SetActive(false);
		PlayerController controller = gamepad ? (PlayerController)prefab.AddComponent<PlayerControllerGamepad>() : prefab.AddComponent<PlayerControllerKeyboard>();
		controller.m_playerNumber = 1;
		// Maps -1 to 1, 0 to 0 and 1 to 1 linearly, so it returns the input's absolute value: -0.5
		// gives 0.5.
		controller.m_inputCurve = Curve(-1, 1, 0, 0, 1, 1);
		// 0.5 at 0, rising linearly to 1 at 30 and flat beyond.
		controller.speedInputScale = Curve(0, 0.5f, 30, 1);
		prefab.AddComponent<BoneVisualizer>();
		GameObject torso = Make("Torso", prefab.transform, Vector3.zero, LayerMask.NameToLayer("Player"));
		controller.m_body = torso.AddComponent<PlayerStatistics>();
		controller.m_body.m_playerNumber = 1;
		// The limbs below add 10+3+2+3+2+8+5+8+5 = 46, so the body weighs 86 in all.
		controller.m_body.rigidbody.mass = 40;
		torso.AddComponent<GroundSound>().m_body = controller.m_body;
		Make("CenterOfMass", torso.transform, Vector3.zero).AddComponent<CenterOfMassFinder>();
		PlayerGUI gui = prefab.AddComponent<PlayerGUI>();
		gui.m_playerStats = controller.m_body;
		gui.m_controller = controller;
		
		// Turning 180 degrees about y sends local +x to -x, so the left arm's +x offsets reach
		// left. Turning about x keeps +x, so the right arm reaches right. Both flip z.
		Quaternion aboutY = Quaternion.Euler(0, 180, 0), aboutX = Quaternion.Euler(180, 0, 0);
		// Each vector is the offset of both the lower limb and its hand or foot, so each segment
		// has the same length.
		Vector3 upperArm = new Vector3(0.3f, 0, 0), lowerLeg = new Vector3(0, -0.45f, 0);
		controller.m_jointTorso = Limb("Hips", torso.transform, new Vector3(0, -0.3f, 0), Quaternion.identity, 10, JointType.Torso, Side.Left);
		controller.m_jointArmLUpper = Limb("ArmLUpper", torso.transform, new Vector3(-0.2f, 0.25f, 0), aboutY, 3, JointType.ArmUpper, Side.Left);
		controller.m_jointArmLLower = Limb("ArmLLower", controller.m_jointArmLUpper.transform, upperArm, Quaternion.identity, 2, JointType.ArmLower, Side.Left);
		controller.m_jointArmRUpper = Limb("ArmRUpper", torso.transform, new Vector3(0.2f, 0.25f, 0), aboutX, 3, JointType.ArmUpper, Side.Right);
		controller.m_jointArmRLower = Limb("ArmRLower", controller.m_jointArmRUpper.transform, upperArm, Quaternion.identity, 2, JointType.ArmLower, Side.Right);
		controller.m_jointLegLUpper = Limb("LegLUpper", controller.m_jointTorso.transform, new Vector3(-0.12f, -0.1f, 0), aboutY, 8, JointType.LegUpper, Side.Left);
		controller.m_jointLegLLower = Limb("LegLLower", controller.m_jointLegLUpper.transform, lowerLeg, Quaternion.identity, 5, JointType.LegLower, Side.Left);
		controller.m_jointLegRUpper = Limb("LegRUpper", controller.m_jointTorso.transform, new Vector3(0.12f, -0.1f, 0), aboutY, 8, JointType.LegUpper, Side.Right);
		controller.m_jointLegRLower = Limb("LegRLower", controller.m_jointLegRUpper.transform, lowerLeg, Quaternion.identity, 5, JointType.LegLower, Side.Right);
		// Empty markers at the ends of the lower limbs, used only as wing corners.
		Transform handL = Make("HandL", controller.m_jointArmLLower.transform, upperArm).transform;
		Transform handR = Make("HandR", controller.m_jointArmRLower.transform, upperArm).transform;
		Transform footL = Make("FootL", controller.m_jointLegLLower.transform, lowerLeg).transform;
		Transform footR = Make("FootR", controller.m_jointLegRLower.transform, lowerLeg).transform;
		// The lower legs' origins sit at the knees, so this anchor follows between the two knees.
		WingAnchor knees = Make("Knees", prefab.transform, Vector3.zero).AddComponent<WingAnchor>();
		knees.m_interpolatePosition = true;
		knees.m_targets = new[] { controller.m_jointLegLLower.transform, controller.m_jointLegRLower.transform };
		
		// Arm wings: hip, shoulder, hand; leg wings: the point ahead, then the left and right limb.
		float[] armShares = { 0.5f, 0.3f, 0.2f };
		controller.m_wingArmL = Wing<WingArm>("WingArmL", prefab.transform, new[] { controller.m_jointLegLUpper.transform, controller.m_jointArmLUpper.transform, handL },
			new Component[] { torso.transform, controller.m_jointArmLUpper, controller.m_jointArmLLower }, armShares, new Vector2(0.6f, 0.6f), 0.65f, 0.45f, Side.Left);
		controller.m_wingArmR = Wing<WingArm>("WingArmR", prefab.transform, new[] { controller.m_jointLegRUpper.transform, controller.m_jointArmRUpper.transform, handR },
			new Component[] { torso.transform, controller.m_jointArmRUpper, controller.m_jointArmRLower }, armShares, new Vector2(0.6f, 0.6f), 0.65f, 0.45f, Side.Right);
		controller.m_wingLegUpper = Wing<WingLeg>("WingLegUpper", prefab.transform, new[] { controller.m_jointTorso.transform, controller.m_jointLegLLower.transform, controller.m_jointLegRLower.transform },
			new Component[] { controller.m_jointLegLUpper, controller.m_jointLegRUpper }, new float[0], new Vector2(0.5f, 0.5f), 0.5f, 0.3f, Side.Left);
		controller.m_wingLegLower = Wing<WingLeg>("WingLegLower", prefab.transform, new[] { knees.transform, footL, footR },
			new Component[] { controller.m_jointLegLLower, controller.m_jointLegRLower }, new float[0], new Vector2(0.6f, 0.5f), 0.75f, 0.45f, Side.Left);
		
		respawner.playerPrefab = prefab;
		// Fields inside the prefab are pointed at their clones, so the controller, wings and GUI
		// of the flyer drive its own parts. The camera is outside the prefab, so the next line
		// sets its torso by hand.
		GameObject flyer = (GameObject)GameObject.Instantiate(prefab, respawner.spawnPoint.position, respawner.spawnPoint.rotation);
		cameraController.m_playerTorso = flyer.GetComponentInChildren<PlayerStatistics>();
		return flyer;
	}
	
	public static void Main(string[] args)
	{
		// Makes float parsing and the two-place output use a dot for decimals.
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		Build(args.Length > 0 && args[0] == "gamepad");
		string line;
		while((line = Console.ReadLine()) != null)
		{
			// "50 A=0.5 B" gives frames 50, the pair [A, 0.5] and the pair [B]. That runs one
			// second at 0.02 s a frame with axis A at 0.5 and button B held.
			string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			string[][] pairs = words.Skip(1).Select(w => w.Split('=')).ToArray();
			int frames = 0;
			float value;
			// Rejects an empty or blank line, a count that is not an integer, a word with more
			// than one '=' and a value that is not a number. A negative count runs no frames but
			// still draws.
			if(words.Length == 0 || !int.TryParse(words[0], out frames) || pairs.Any(p => p.Length > 2 || p.Length == 2 && !float.TryParse(p[1], out value)))
			{
				Console.Error.WriteLine("Can't read the line: " + line);
				continue;
			}
			// Nothing carries over between lines. A button named on two lines in a row is still
			// "down" only on the first frame of the first line, because each frame records the
			// held buttons.
			Input.axes.Clear();
			Input.buttons.Clear();
			foreach(string[] p in pairs)
			{
				if(p.Length == 2) Input.axes[p[0]] = float.Parse(p[1]);
				else Input.buttons.Add(p[0]);
			}
			for(int i = 0; i < frames; i++) Engine.Frame();
			// Runs OnGUI and gizmos once, after all the line's frames.
			Engine.Draw();
			// Looked up on each line, so the report is on whichever flyer is live at that point.
			PlayerController flyer = (PlayerController)GameObject.FindObjectOfType(typeof(PlayerController));
			// Each source prints as its name, then pitch/volume to two places: pitch 1.2 and
			// volume 0.5 give 1.20/0.50.
			Console.WriteLine("Sound: " + string.Join(", ", flyer.GetComponentsInChildren<AudioSource>().Select(s => string.Format("{0} {1:0.00}/{2:0.00}", s.name, s.pitch, s.volume))));
			CS_Cloud cloud = (CS_Cloud)GameObject.FindObjectOfType(typeof(CS_Cloud));
			Console.WriteLine("Cloud: fading {0:0.00}, shading {1:0.00}", cloud.Fading, cloud.ShadingGroupInfluence);
		}
	}
}
