/*
 * Builds every track asset at run time and publishes the results through static fields. Build runs
 * in a fixed order because later steps read earlier results. BoxMesh comes before any Model, Part
 * or Decor. The effect prefabs come before BuildCells, which copies PickupVfx, ImpactVfx and
 * HeartsVfx into pickups and obstacles. BuildCells runs before the first Segment, since Lane looks
 * each letter up in the cells map. Segments are then grouped into presets, and presets into
 * weighted brackets that end up in Brackets.
 */
using System.Collections.Generic;
using UnityEngine;
using IXTADOR.Core;
using IXTADOR.Core.Data;
using IXTADOR.Lanrirex;
using IXTADOR.Lanrirex.LevelData;
using IXTADOR.Lanrirex.VFX;
using IXTADOR.Lanrirex.Visuals;
using Bracket = IXTADOR.Lanrirex.GameTrackRandomization.Bracket;

/// <summary>
/// The track's assets: the tile prefabs that segment cells place, the decor, marker, bike-part and
/// effect prefabs, and the segments, presets and brackets that the randomizer deals from. Built
/// once for the content (they live in no scene).
/// </summary>
public static class Tiles {
	/// <summary>
	/// Only ImpactVfx and PickupVfx get a VFXScroller, and they are the two handed to every
	/// obstacle and pickup.
	/// </summary>
	public static GameObject ImpactVfx, PickupVfx, HeartsVfx, HelmetVfx, BoostVfx, HelmetHitVfx, CrashVfx;
	public static GameObject SkidMark, Marker, Coin, Barrel, Padlock, Shadow;
	public static GameObject[] CityDecor, ParkDecor, BikeParts;
	public static Bracket[] Brackets;
	public static TrackPreset Easy;
	public static Material RoadMaterial;
	public static Mesh BoxMesh;

	/// <summary>
	/// Maps a letter to the prefabs one cell stacks, index 0 lowest. Only BuildCells fills it, and
	/// a letter missing here makes Lane throw KeyNotFoundException.
	/// </summary>
	static readonly Dictionary<char, GameObject[]> cells = new Dictionary<char, GameObject[]>();

	public static void Build() {
		// The eight corners of a unit cube centred on the origin, from -0.5 to 0.5 on each axis.
		// Model and Part share this mesh, and decor styles copy its vertices.
		BoxMesh = new Mesh { name = "Box", vertices = new[] {
			new Vector3(-.5f, -.5f, -.5f), new Vector3(.5f, -.5f, -.5f), new Vector3(.5f, .5f, -.5f), new Vector3(-.5f, .5f, -.5f),
			new Vector3(-.5f, -.5f, .5f), new Vector3(.5f, -.5f, .5f), new Vector3(.5f, .5f, .5f), new Vector3(-.5f, .5f, .5f) } };
		RoadMaterial = Mat("Road");

		ImpactVfx = Effect("VFX_Impact", true);
		PickupVfx = Effect("VFX_Pickup", true);
		HeartsVfx = Effect("VFX_Hearts", false);
		HelmetVfx = Effect("VFX_HelmetGlow", false);
		HelmetVfx.AddComponent<TrackTransform>().yOffset = 1f;
		BoostVfx = Effect("VFX_BoostTrail", false);
		BoostVfx.AddComponent<TrackTransform>();
		HelmetHitVfx = Effect("VFX_HelmetHit", false);
		CrashVfx = Effect("VFX_Crash", false);

		SkidMark = Engine.CreatePrefab("SkidMark");
		SkidMark.AddComponent<MeshRenderer>();
		SkidMark.AddComponent<SceneElementScroller>();
		Marker = Engine.CreatePrefab("BestDistanceMarker");
		// Static makes the marker a fixed, centre-lane SceneObstacle. Padlock and Shadow below get
		// only a model and no SceneObstacle.
		Static(Marker);
		Model(Marker.transform, "Flag", new Vector3(0f, 1.5f, 3f));
		Padlock = Engine.CreatePrefab("Padlock");
		Model(Padlock.transform, "Lock", new Vector3(0f, 1f, 0f));
		Shadow = Engine.CreatePrefab("Shadow");
		Model(Shadow.transform, "Blob", Vector3.zero);

		// the bike breaks into these on a crash; the helmet is the last, thrown on its own
		BikeParts = new[] { Part("Part_FrontWheel", new Vector3(1f, 0f, 0f)), Part("Part_Frame", Vector3.zero),
			Part("Part_RearWheel", new Vector3(-1f, 0f, 0f)), Part("Part_Helmet", new Vector3(0f, 1f, 0f)) };

		// Style 0, 1 or 2 picks that entry of the decor's three bodyStyles; -1 leaves the choice
		// to the swapper.
		CityDecor = new[] { Decor("Decor_City_Shops", 0), Decor("Decor_City_Towers", 1), Decor("Decor_City_Mixed", -1) };
		ParkDecor = new[] { Decor("Decor_Park_Trees", 2), Decor("Decor_Park_Pond", -1) };

		BuildCells();
		// Each string is one lane, one letter per row. In Tutorial_1 the up lane puts coins on
		// rows 2 to 5 and filler on the other six.
		var tutorial = Preset("Preset_Tutorial",
			Segment("Tutorial_1", "..cccc....", "b.........", "..cccc...."),
			Segment("Tutorial_2", "....b.....", "cc....cccc", "....b....."),
			Segment("Tutorial_3", "..........", "..g...h...", "....cc...."));
		// Easy alone is kept in a field; the other presets are reached only through the brackets
		// below.
		Easy = Preset("Preset_Easy",
			Segment("Easy_1", "cccc......", "....b.....", "......cccc"),
			Segment("Easy_2", "....k.....", "cccccc....", "..u....g.."),
			Segment("Easy_3", "..........", "..b....b..", "cccccccccc"),
			Segment("Easy_4", "ccc...x...", "...ccc....", "R.....ccc."),
			Segment("Easy_5", "w...w...w.", "..........", "..k...k..."));
		var pickups = Preset("Preset_Pickups",
			Segment("Pickups_1", "h.........", "..ccc+ccc.", "....a....."),
			Segment("Pickups_2", "..r.......", "R.....g...", "....w....."),
			Segment("Pickups_3", "a...-.....", "..h.......", "..+...a..."));
		var hard = Preset("Preset_Hard",
			Segment("Hard_1", "b....b....", "...b....b.", ".b....b..."),
			Segment("Hard_2", "xx....cc..", "..kk..bb..", "cc..xx...."),
			Segment("Hard_3", "-..b..-..b", "b..cc.b...", "..b...cc.b"),
			Segment("Hard_4", "w.w.b.w.w.", ".b...b...u", "u..b....b."));
		// the tutorial bracket plays once, for a first-time rider; the last bracket is never left
		Brackets = new[] {
			Deal("Tutorial", Bracket.eDecodeType.Serial, 0f, (100f, tutorial)),
			Deal("Warm-up", Bracket.eDecodeType.Random, 40f, (70f, Easy), (30f, pickups)),
			Deal("Rush", Bracket.eDecodeType.Random, 0f, (50f, hard), (25f, Easy), (25f, pickups)),
		};
	}

	/// <summary>What a cell letter places, bottom first: obstacles, pickups, pads, ramps, the filler.</summary>
	static void BuildCells() {
		// Coin is published and also reused in the weighted sets below, so it is built first.
		Coin = MakePickup("Coin", 0.6f, ePickupType.Collectable, Content.CoinData);
		var coinHigh = MakePickup("CoinHigh", 0.6f, ePickupType.Collectable, Content.CoinData);
		// Built like Coin but marked stacked; only cell R uses it, on level 1 above a ramp.
		coinHigh.GetComponent<SceneObstacle>().stacked = true;
		var gas = MakePickup("GasCan", 0.5f, ePickupType.Collectable, Content.GasCanData);
		var helmet = MakePickup("Helmet", 0.6f, ePickupType.Collectable, Content.HelmetData);
		var critter = MakePickup("Critter", 0.4f, ePickupType.Collectable, Content.CritterData);
		critter.GetComponent<Pickup>().bPassenger = true;
		critter.AddComponent<AttachedParticleFX>().particleRef = HeartsVfx;

		// The pads sit at y 0.05. One chained assignment then gives both a flat 1.6 by 0.1 by 1.6
		// box in place of the pickup default of 0.6 by 0.8 by 0.6.
		var speedUp = MakePickup("SpeedUpPad", 0.05f, ePickupType.SpeedModifier, Content.SpeedUpData);
		var slowDown = MakePickup("SlowDownPad", 0.05f, ePickupType.SpeedModifier, Content.SlowDownData);
		speedUp.GetComponent<BoxCollider>().size = slowDown.GetComponent<BoxCollider>().size = new Vector3(1.6f, 0.1f, 1.6f);

		// a ramp: a low ride surface, and the booster trigger at its foot
		var ramp = Tile("Ramp", 0.1f, new Vector3(2f, 0.2f, 1.6f), false);
		ramp.layer = Content.RideSurfaceLayer;
		// The booster Pickup is added by hand, not through MakePickup, so it gets no vfxPrefab and
		// the ramp's root collider stays solid.
		var booster = ramp.AddComponent<Pickup>();
		booster.id = ePickupType.RampBooster;
		booster.data = Content.RampData;
		var foot = Ui.Node("RampTrigger", ramp.transform).AddComponent<BoxCollider>();
		// The ramp runs from -1 to 1 on x. A trigger 1 long, centred at -0.5, covers -1 to 0, the
		// half on negative x, and spans 0 to 1 in height.
		foot.transform.localPosition = new Vector3(-0.5f, 0.5f, 0f);
		foot.size = new Vector3(1f, 1f, 1.6f);
		foot.isTrigger = true;

		// Barrel and Barrier have solid colliders, and Bush and Cone are triggers; only Barrel
		// carries GeneralDamage.
		Barrel = MakeObstacle("Barrel", 0.6f, new Vector3(0.9f, 1.2f, 0.9f), false, eCollisionFlags.GeneralDamage);
		var barrier = MakeObstacle("Barrier", 0.5f, new Vector3(0.4f, 1f, 1.6f), false, eCollisionFlags.None);
		var bush = MakeObstacle("Bush", 0.5f, Vector3.one, true, eCollisionFlags.None);
		var cone = MakeObstacle("Cone", 0.4f, new Vector3(0.5f, 0.8f, 0.5f), true, eCollisionFlags.None);
		// Kinematic, so physics leaves the cone in place until isKinematic is cleared; the mass
		// matters only then.
		var body = cone.AddComponent<Rigidbody>();
		body.isKinematic = true;
		body.mass = 0.5f;

		// a placeholder that turns into a pickup: critters while a critter quest runs, no helmet while one is worn
		var weighted = Tile("WeightedPickup", 0.6f, Vector3.one, true);
		// With its collider off, the placeholder tile itself collides with nothing.
		weighted.GetComponent<BoxCollider>().enabled = false;
		var critters = weighted.AddComponent<WeightedSelection>();
		// Weights 3 and 1 give the critter three times the weight of Coin while critter_collection
		// is true.
		critters.weightSets = new[] { Set("critter_collection", true, (3f, critter), (1f, Coin)) };
		var common = weighted.AddComponent<WeightedSelection>();
		// Two sets on helmet_on. When it is false, helmet, gas and Coin weigh 1:2:4; when it is
		// true, the helmet drops out and gas and Coin weigh 1:3.
		common.weightSets = new[] {
			Set("helmet_on", false, (1f, helmet), (2f, gas), (4f, Coin)),
			Set("helmet_on", true, (1f, gas), (3f, Coin)) };
		// The selector reads critter_collection from the globals table and picks which of the two
		// WeightedSelection components is active.
		var selector = weighted.AddComponent<WeightedComponentSelector>();
		selector.dt = Content.GlobalsTable;
		selector.booleanRef = "critter_collection";
		selector.activeWhenTrue = critters;
		selector.activeWhenFalse = common;

		// The filler is a bare prefab with no components of its own.
		cells['.'] = new[] { Engine.CreatePrefab("_FILLER_") };
		cells['c'] = new[] { Coin };
		cells['g'] = new[] { gas };
		cells['h'] = new[] { helmet };
		cells['a'] = new[] { critter };
		cells['+'] = new[] { speedUp };
		cells['-'] = new[] { slowDown };
		cells['r'] = new[] { ramp };
		// Two levels: the ramp at 0 and coinHigh at 1, because Lane numbers positions by list
		// index.
		cells['R'] = new[] { ramp, coinHigh };
		cells['b'] = new[] { Barrel };
		cells['x'] = new[] { barrier };
		cells['u'] = new[] { bush };
		cells['k'] = new[] { cone };
		cells['w'] = new[] { weighted };
	}

	static Material Mat(string name) {
		return new Material(Shader.Find("Standard")) { name = name };
	}

	static MeshRenderer Model(Transform parent, string name, Vector3 at) {
		// Adds a child node at local position "at", holding the shared BoxMesh and a new material
		// named after the node.
		var go = Ui.Node(name, parent);
		go.transform.localPosition = at;
		go.AddComponent<MeshFilter>().sharedMesh = BoxMesh;
		var mr = go.AddComponent<MeshRenderer>();
		mr.sharedMaterial = Mat(name);
		return mr;
	}

	static GameObject Effect(string name, bool scrolls) {
		var fx = Engine.CreatePrefab(name);
		if (scrolls) fx.AddComponent<VFXScroller>();
		return fx;
	}

	static GameObject Part(string name, Vector3 at) {
		// Parts get a non-kinematic Rigidbody and a 0.5 box, so unlike the cone they are moved by
		// physics.
		var part = Engine.CreatePrefab(name);
		part.transform.localPosition = at;
		part.AddComponent<Rigidbody>();
		part.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.5f, 0.5f);
		part.AddComponent<MeshFilter>().sharedMesh = BoxMesh;
		part.AddComponent<MeshRenderer>().sharedMaterial = Mat(name);
		return part;
	}

	static void Static(GameObject piece) {
		var so = piece.AddComponent<SceneObstacle>();
		// Gives a new SceneObstacle bIsStaticInScene and CENTER_ONLY lane control. The marker and
		// every decor piece come through here.
		so.bIsStaticInScene = true;
		so.m_LaneControl = eObstacleFlags.CENTER_ONLY;
		piece.AddComponent<ObjectShouldPause>();
	}

	/// <summary>A stretch of street: a blockout and its art, whose look the swapper picks (-1: at random).</summary>
	static GameObject Decor(string name, int style) {
		var piece = Engine.CreatePrefab(name);
		Static(piece);
		var art = piece.AddComponent<ArtDisplay>();
		// Blockout and art are two separate children at the same spot, (0, 2, 8), listed as the
		// display's geometry meshes and art meshes.
		art.geomMeshes = new[] { Model(piece.transform, "Blockout", new Vector3(0f, 2f, 8f)) };
		MeshRenderer look = Model(piece.transform, "Art", new Vector3(0f, 2f, 8f));
		art.artMeshes = new[] { look };
		var swap = look.gameObject.AddComponent<ObstacleMeshSwapper>();
		swap.styleIndex = style;
		swap.mf = look.GetComponent<MeshFilter>();
		swap.mr = look;
		swap.bodyStyles = new ObstacleMeshSwapper.Styles[3];
		// Each of the three styles gets its own mesh, named after the piece plus an index such as
		// Decor_Park_Trees_2. The mesh holds a copy of BoxMesh's vertices, and the style gets its
		// own material.
		for (int i = 0; i < 3; i++)
			swap.bodyStyles[i] = new ObstacleMeshSwapper.Styles { mesh = new Mesh { name = name + "_" + i, vertices = BoxMesh.vertices }, material = Mat(name + "_" + i) };
		return piece;
	}

	/// <summary>A track piece: its SceneObstacle, a pause hook and a box collider, resting at height y.</summary>
	static GameObject Tile(string name, float y, Vector3 size, bool trigger) {
		var tile = Engine.CreatePrefab(name);
		tile.transform.position = new Vector3(0f, y, 0f);
		tile.AddComponent<SceneObstacle>();
		tile.AddComponent<ObjectShouldPause>();
		var box = tile.AddComponent<BoxCollider>();
		box.size = size;
		box.isTrigger = trigger;
		return tile;
	}

	static GameObject MakePickup(string name, float y, ePickupType type, DataTable data) {
		// Every pickup shares this 0.6 by 0.8 by 0.6 trigger and the PickupVfx effect.
		var tile = Tile(name, y, new Vector3(0.6f, 0.8f, 0.6f), true);
		var pickup = tile.AddComponent<Pickup>();
		pickup.id = type;
		pickup.data = data;
		pickup.vfxPrefab = PickupVfx;
		return tile;
	}

	static GameObject MakeObstacle(string name, float y, Vector3 size, bool trigger, eCollisionFlags flags) {
		var tile = Tile(name, y, size, trigger);
		var obstacle = tile.AddComponent<Obstacle>();
		obstacle.collisionFlags = flags;
		obstacle.vfxPrefab = ImpactVfx;
		return tile;
	}

	static WeightedSelection.WeightedSet Set(string flag, bool appliesIf, params (float weight, GameObject prefab)[] items) {
		var set = new WeightedSelection.WeightedSet { booleanRef = flag, appliesIf = appliesIf, dt = Content.GlobalsTable };
		set.collection = new WeightedSelection.WeightedObject[items.Length];
		for (int i = 0; i < items.Length; i++)
			set.collection[i] = new WeightedSelection.WeightedObject { weight = items[i].weight, prefabRef = items[i].prefab };
		return set;
	}

	/// <summary>A segment from three lanes of cell letters (one letter a row, rows 2 units apart):
	/// the lane the rider reaches by going up, the middle lane, the lane down.</summary>
	static TrackSegment Segment(string name, string up, string mid, string down) {
		// lane00 is the up lane, lane01 the middle and lane02 the down lane. Each lane is sized by
		// its own string, so lanes could differ in length; all given here are 10.
		var segment = ScriptableObject.CreateInstance<TrackSegment>();
		segment.name = name;
		segment.lane00 = Lane(up);
		segment.lane01 = Lane(mid);
		segment.lane02 = Lane(down);
		return segment;
	}

	static TrackSegment.Cell[] Lane(string rows) {
		var lane = new TrackSegment.Cell[rows.Length];
		for (int i = 0; i < rows.Length; i++) {
			// The tile list is a fresh copy of the cell's array, so segments never share or alter
			// the arrays held in cells.
			var cell = new TrackSegment.Cell { tiles = new List<GameObject>(cells[rows[i]]), positions = new List<int>() };
			// Positions run 0, 1, and on, one per tile, so the order of tiles in cells becomes the
			// stacking level.
			for (int level = 0; level < cell.tiles.Count; level++) cell.positions.Add(level);
			lane[i] = cell;
		}
		return lane;
	}

	static TrackPreset Preset(string name, params TrackSegment[] segments) {
		var preset = ScriptableObject.CreateInstance<TrackPreset>();
		preset.name = name;
		preset.trackSegments = segments;
		return preset;
	}

	static Bracket Deal(string description, Bracket.eDecodeType type, float seconds, params (float weight, TrackPreset preset)[] presets) {
		// Copies each weight and preset into a WeightedSegment in the order given; for Warm-up
		// that is Easy at 70, then pickups at 30.
		var bracket = new Bracket { description = description, decodeType = type, durationInSeconds = seconds };
		bracket.weightedSegments = new GameTrackRandomization.WeightedSegment[presets.Length];
		for (int i = 0; i < presets.Length; i++)
			bracket.weightedSegments[i] = new GameTrackRandomization.WeightedSegment { weight = presets[i].weight, segments = presets[i].preset };
		return bracket;
	}
}
