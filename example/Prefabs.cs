/*
 * Builds every prefab array the run scene reads: map chips, field objects, items, police and rival
 * cars, robots and player vehicles. Small helpers build on each other. Obj makes a tagged object
 * at a local position, and Box adds a collider whose centre is raised on y. Chip makes a tile with
 * a trigger volume and an optional floor, and Block and Drop place buildings and item spawn points
 * on it. The arrays stay null until Build has run, so it must come before any of them is read.
 */
using UnityEngine;
using StageGadget;

/// <summary>
/// The prefabs the scenes hand to the game, made as assets: they get no messages until cloned.
/// A map chip is 60 wide (town and special fields) or 15 (circuit), its floor top at y 0; a car's
/// pivot sits 0.05 above its box's bottom.
/// </summary>
public static class Prefabs
{
	public static GameObject[] town, special, circuit, fieldObjects, items, police, rivals, robots, vehicles;

	public static void Build()
	{
		// Ten kinds: the pool holds three of each, enough for the tiles round the car and the row behind.
		town = new GameObject[10];
		// Chip ids run from 1 to 10, and block size cycles 16, 18, 20 with i % 3. Park is 1 when i
		// % 3 is 0; otherwise it is 2 for odd i and 0 for even i. For i from 0 to 9 this gives
		// park 1, 2, 0, 1, 0, 2, 1, 2, 0, 1.
		for (int i = 0; i < town.Length; i++) town[i] = Town(i + 1, 16 + 2 * (i % 3), i % 3 == 0 ? 1 : i % 2 * 2);
		special = new GameObject[] { Field(), Pit(), Magma(), Railway(), Pitch() };
		circuit = new GameObject[] { Road(1, false), Road(2, true) };
		// Each helper call builds a new object, so the Rock here and the Rock in items are two
		// separate prefabs.
		fieldObjects = new GameObject[] { Wall(), Marker("Goal", "Finish"), Marker("SoccerGoal", "Goal"), Rock(), Warp() };
		items = new GameObject[] {
			Item("Cheese"), Toy("Ball"), Toy("Toy"), Item("Gas"), Rock(), ItemBoxItem(), Item("Heart"), Item("Decoy"),
		};
		police = new GameObject[5];
		for (int i = 0; i < police.Length; i++) {
			GameObject car = Car("Police" + i, "Enemy", 1000f);
			// Police and the rival both get layer 10 and the tag Enemy, and Program's show command
			// counts objects with that tag.
			car.layer = 10;
			// Sprites makes three new children for each car, so no two cars share sprite objects.
			car.AddComponent<PoliceCar>().sprites = Sprites(car);
			police[i] = car;
		}
		GameObject rival = Car("Rival", "Enemy", 1000f);
		rival.layer = 10;
		rival.AddComponent<RivalCar>().sprites = Sprites(rival);
		rivals = new GameObject[] { rival };
		robots = new GameObject[] { Robot(Roomba.RoombaType.Normal), Robot(Roomba.RoombaType.Old) };
		vehicles = new GameObject[15];
		for (int i = 0; i < vehicles.Length; i++) {
			// The names Vehicle_0 to Vehicle_14 are the names Scenes registers them under as
			// resources; they are tagged Player, with mass 1 against the police cars' 1000.
			GameObject car = Car("Vehicle_" + i, "Player", 1f);
			PlayerController pc = car.AddComponent<PlayerController>();
			pc.sprites = Sprites(car);
			// The two skid emitters sit 0.6 to either side of the pivot and 0.8 behind it on z.
			pc.skidEmiterR = Obj("SkidR", car, 0.6f, 0, -0.8f).AddComponent<ParticleSystem>();
			pc.skidEmiterL = Obj("SkidL", car, -0.6f, 0, -0.8f).AddComponent<ParticleSystem>();
			vehicles[i] = car;
		}
	}

	static GameObject Obj(string name, GameObject parent, float x, float y, float z, string tag = "Untagged")
	{
		GameObject g = new GameObject(name) { tag = tag };
		// With worldPositionStays false, the position set next is relative to the parent; with a
		// null parent the object stays at the root, where local position is world position.
		if (parent != null) g.transform.SetParent(parent.transform, false);
		g.transform.localPosition = new Vector3(x, y, z);
		return g;
	}
	/// <summary>
	/// With size sy and centre cy, the box spans y from cy - sy/2 to cy + sy/2; a Car box (0.8
	/// high, cy 0.35) runs from -0.05 to 0.75.
	/// </summary>
	static BoxCollider Box(GameObject g, float sx, float sy, float sz, float cy, bool trigger)
	{
		BoxCollider box = g.AddComponent<BoxCollider>();
		box.size = new Vector3(sx, sy, sz);
		box.center = new Vector3(0, cy, 0);
		box.isTrigger = trigger;
		return box;
	}

	// The chip's trigger tells it the player came in; the floor is on the chip unless floor is false.
	static GameObject Chip(string name, int id, float size, bool floor = true)
	{
		GameObject chip = Obj(name, null, 0, 0, 0, "Map");
		chip.AddComponent<MapChip>().chip_Id = id;
		// The trigger spans y 0 to 6 over the whole tile, and the floor spans y -1 to 0.
		Box(chip, size, 6, size, 3, true);
		if (floor) Box(chip, size, 1, size, -0.5f, false);
		return chip;
	}
	/// <summary>
	/// Each building stands 4 high from y 0, centred on x, z.
	/// </summary>
	static void Block(GameObject chip, float x, float z, float size) { Box(Obj("Block", chip, x, 0, z), size, 4, size, 2, false); }
	static void Drop(GameObject chip, DropPoint.ItemType type, float x, float z, int percentage, string goal = "")
	{
		DropPoint dp = Obj("DropPoint", chip, x, 0, z, "ItemDropPoint").AddComponent<DropPoint>();
		dp.itemType = type;
		dp.percentage = percentage;
		dp.targetTag = goal;
	}
	static void Cheese(GameObject chip, float d, int percentage)
	{
		// Four drops at distance d on the chip's axes; with d 12 they sit at (12,0), (-12,0),
		// (0,12) and (0,-12).
		Drop(chip, DropPoint.ItemType.Cheese, d, 0, percentage);
		Drop(chip, DropPoint.ItemType.Cheese, -d, 0, percentage);
		Drop(chip, DropPoint.ItemType.Cheese, 0, d, percentage);
		Drop(chip, DropPoint.ItemType.Cheese, 0, -d, percentage);
	}

	// Town: buildings in the corners (the same whichever way the chip turns), roads in a cross.
	static GameObject Town(int id, float block, int park)
	{
		GameObject chip = Chip("Town" + id, id, 60);
		// at places each block so it ends 2 inside the edge at 30. A 16 block gives at 20 and
		// spans 12 to 28; a 20 block gives at 18 and spans 8 to 28.
		float at = 30 - block / 2 - 2;
		Block(chip, at, at, block);
		Block(chip, -at, -at, block);
		// Park 1 keeps only the diagonal blocks at (at, at) and (-at, -at), and the toy drop below
		// goes into the open corner at (18, -18).
		if (park != 1) {
			Block(chip, at, -at, block);
			Block(chip, -at, at, block);
		}
		// Park 2 chips drop cheese at 100 percent and the others at 60; the checkpoint at the
		// centre is given 0.
		Cheese(chip, 12, park == 2 ? 100 : 60);
		Drop(chip, DropPoint.ItemType.CheckPoint, 0, 0, 0);
		if (park == 1) Drop(chip, DropPoint.ItemType.Toy, 18, -18, 50);
		return chip;
	}
	static GameObject Field()
	{
		GameObject chip = Chip("Field", 1, 60);
		Cheese(chip, 15, 60);
		Drop(chip, DropPoint.ItemType.CheckPoint, 0, 0, 0);
		return chip;
	}
	// A 20-wide hole in the middle, the pit bottom below it.
	static GameObject Pit()
	{
		GameObject chip = Chip("Pit", 2, 60, false);
		// The z slabs (60 by 20) cover z 10 to 30 and -30 to -10, and the x slabs (20 by 20) cover
		// x 10 to 30 and -30 to -10 between them; this leaves x and z from -10 to 10 open.
		Box(Obj("Plane", chip, 0, 0, 20), 60, 1, 20, -0.5f, false);
		Box(Obj("Plane", chip, 0, 0, -20), 60, 1, 20, -0.5f, false);
		Box(Obj("Plane", chip, 20, 0, 0), 20, 1, 20, -0.5f, false);
		Box(Obj("Plane", chip, -20, 0, 0), 20, 1, 20, -0.5f, false);
		// The Naraku trigger spans y -5 to -3 under the hole, and the chip has no floor of its
		// own.
		Box(Obj("Naraku", chip, 0, -4, 0, "Naraku"), 20, 2, 20, 0, true);
		return chip;
	}
	static GameObject Magma()
	{
		GameObject chip = Chip("Magma", 3, 60);
		// This Water-tagged trigger covers x and z from -15 to 15 at y 0 to 1, so the cheese drops
		// at distance 24 lie outside it.
		Box(Obj("Magma", chip, 0, 0, 0, "Water"), 30, 1, 30, 0.5f, true);
		Cheese(chip, 24, 100);
		return chip;
	}
	static GameObject Railway()
	{
		GameObject chip = Chip("Railway", 4, 60);
		GameObject rail = Obj("Railway", chip, 0, 0, 0);
		// The markers sit 27 either side of centre, 3 short of the chip edges; the train is a
		// child of the rail, starting at its centre.
		Obj("StartPosition", rail, -27, 0, 0);
		Obj("EndPosition", rail, 27, 0, 0);
		GameObject train = Obj("Train", rail, 0, 0, 0);
		Box(train, 8, 3, 4, 1.5f, false);
		LinearRailCar car = rail.AddComponent<LinearRailCar>();
		car.train = train;
		car.percent = 0.3f;
		return chip;
	}
	static GameObject Pitch()
	{
		GameObject chip = Chip("Pitch", 5, 60);
		// The target tag Goal is the tag of the SoccerGoal marker in fieldObjects.
		Drop(chip, DropPoint.ItemType.Toy, 0, 12, 100, "Goal");
		return chip;
	}
	static GameObject Road(int id, bool cheese)
	{
		// Circuit chips are 15 wide, and their ids 1 and 2 repeat the Field and Pit ids in a
		// different array.
		GameObject chip = Chip("Road" + id, id, 15);
		if (cheese) Drop(chip, DropPoint.ItemType.Cheese, 0, 0, 100);
		return chip;
	}

	static GameObject Wall()
	{
		GameObject wall = Obj("Wall", null, 0, 0, 0);
		Box(wall, 1, 1, 1, 0, false);
		wall.AddComponent<Renderer>();
		wall.AddComponent<InvisibleWall>();
		return wall;
	}
	static GameObject Marker(string name, string tag)
	{
		GameObject marker = Obj(name, null, 0, 0, 0, tag);
		Box(marker, 1, 1, 1, 0, true);
		return marker;
	}
	static GameObject Rock()
	{
		GameObject rock = Obj("Rock", null, 0, 0, 0);
		Box(rock, 1.5f, 1.5f, 1.5f, 0.75f, false);
		return rock;
	}
	static GameObject Warp()
	{
		GameObject warp = Marker("Warp", "Untagged");
		warp.AddComponent<WarpZone>();
		return warp;
	}
	static GameObject Item(string name)
	{
		GameObject item = Obj(name, null, 0, 0, 0);
		// Same box as Rock, but as a trigger, so the car passes through items instead of colliding
		// with them.
		Box(item, 1.5f, 1.5f, 1.5f, 0.75f, true);
		return item;
	}
	static GameObject ItemBoxItem()
	{
		GameObject box = Item("ItemBox");
		box.tag = "ItemBox";
		box.AddComponent<ItemBox>();
		return box;
	}
	static GameObject Toy(string name)
	{
		GameObject toy = Obj(name, null, 0, 0, 0);
		// Toys are the only items given a Rigidbody; their box spans y -0.05 to 1.15.
		Rigidbody rb = toy.AddComponent<Rigidbody>();
		rb.mass = 0.5f;
		rb.drag = 0.3f;
		Box(toy, 1.2f, 1.2f, 1.2f, 0.55f, false);
		toy.AddComponent<StageProps>();
		return toy;
	}
	static GameObject Car(string name, string tag, float mass)
	{
		GameObject car = Obj(name, null, 0, 0, 0, tag);
		car.AddComponent<Rigidbody>().mass = mass;
		Box(car, 1.6f, 0.8f, 1.6f, 0.35f, false);
		return car;
	}
	static GameObject[] Sprites(GameObject car)
	{
		return new GameObject[] { Obj("Sprite0", car, 0, 0, 0), Obj("Sprite1", car, 0, 0, 0), Obj("Sprite2", car, 0, 0, 0) };
	}
	static GameObject Robot(Roomba.RoombaType type)
	{
		// The name comes from the enum value, so RoombaNormal or RoombaOld; the box spans y 0.05
		// to 0.35.
		GameObject robot = Obj("Roomba" + type, null, 0, 0, 0, "Roomba");
		Rigidbody rb = robot.AddComponent<Rigidbody>();
		rb.mass = 5f;
		rb.drag = 1f;
		Box(robot, 1.2f, 0.3f, 1.2f, 0.2f, false);
		robot.AddComponent<Roomba>().type = type;
		return robot;
	}
}
