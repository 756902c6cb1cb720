using System.Collections.Generic;
using UnityEngine;

namespace Player
{
	/// <summary>
	/// The rooms: scene 1 "Outside", the world of outdoor areas side by side, and scene 2 "House", the floors stacked one
	/// above the other. Each area or floor is a Level with its zones, spawn points, door and path.
	/// </summary>
	public static partial class Scenes
	{
		public const float AreaWidth = 20f;
		public const float FloorHeight = 12f;

		/// <summary>The present a visitor brings (Character.GiftPrefab).</summary>
		static GameObject giftPrefab;

		/// <summary>The wallpaper stamp of the living room's bar: a tap on its slot puts the next pattern on the wall.</summary>
		public static ItemConfig Stempel;

		static void RegisterRoomAssets()
		{
			giftPrefab = NewSprite("Gift", assets.transform, Vector3.zero, typeof(BoxCollider2D), typeof(SortingComponent), typeof(Gift));
			var stamp = NewSprite("Stempel", assets.transform, Vector3.zero, typeof(BoxCollider2D), typeof(SortingComponent), typeof(PLaceableItem), typeof(SaveableItem));
			stamp.GetComponent<SaveableItem>().SetEnumType(SaveData.DataType.Stamp);
			var icon = New("StempelIcon", assets.transform, typeof(RectTransform), typeof(UnityEngine.UI.Image), typeof(StampUI));
			icon.GetComponent<RectTransform>().sizeDelta = new Vector2(200f, 200f);
			icon.GetComponent<UnityEngine.UI.Image>().sprite = Sprite.Placeholder("StempelIcon");
			foreach (var pattern in new[] { "TapeteStreifen", "TapetePunkte", "TapeteBlumen" })
				icon.GetComponent<StampUI>().MyContext.WallPaper.Add(Sprite.Placeholder(pattern));
			Stempel = Item("Stempel", stamp, icon, SaveData.DataType.Stamp);
			Stempel.ItemSprite = null;
			// carried in behind the door like the visitor, until both come to the front at the door (Level.VisitorOnDoor)
			giftPrefab.GetComponent<SpriteRenderer>().sortingLayerName = "Background";
			giftPrefab.GetComponent<SortingComponent>().Set("sortingLayerName", "Background");
		}

		static void BuildOutside()
		{
			var world = New("World", null, typeof(World)).GetComponent<World>();
			var garden = BuildLevel("Garden", world.transform, Vector3.zero, LevelPosition.OUTSIDE, Character.CharacterNames.Freddy);
			var toHouse = Door("HouseDoor", garden, new Vector3(7f, -1f, 0f), LevelPosition.INSIDE);
			world.Worlds.Add(garden);
			// the signpost at the garden's right edge scrolls to the meadow
			var toMeadow = NewSprite("SignToMeadow", garden.transform, new Vector3(9f, 1f, 0f), typeof(BoxCollider2D), typeof(Interaction));
			toMeadow.GetComponent<Interaction>().Click.AddPersistentListener(world, "ShowArea", 1);
			var meadow = BuildLevel("Meadow", world.transform, new Vector3(AreaWidth, 0f, 0f), LevelPosition.OUTSIDE, Character.CharacterNames.Citty);
			world.Worlds.Add(meadow);
			// the sign at the meadow's left edge that the lock overlay's "back to Freddy" button is put on
			var sign = NewSprite("SignToFreddy", meadow.transform, new Vector3(-8f, 1f, 0f), typeof(PlaceMarker));
			sign.GetComponent<PlaceMarker>().Set("group", PlaceMarker.GroupID.FREDDY_SIGN);
			foreach (var area in world.Worlds)
			{
				AddItems(area);
				AddCharacterProps(area);
				PlantGarden(area);
				Decorate(area);
			}
		}

		static void BuildHouse()
		{
			var house = New("House", null, typeof(House)).GetComponent<House>();
			string[] floors = { "Kitchen", "LivingRoom", "Bathroom", "Bedroom" };
			for (int i = 0; i < floors.Length; i++)
			{
				var floor = BuildLevel(floors[i], house.transform, new Vector3(0f, i * FloorHeight, 0f), LevelPosition.INSIDE, Character.CharacterNames.Freddy);
				floor.CanUp = i < floors.Length - 1;
				floor.CanDown = i > 0;
				if (floor.CanUp) FloorButton("ButtonUp", floor, new Vector3(8f, 3f, 0f), true);
				if (floor.CanDown) FloorButton("ButtonDown", floor, new Vector3(8f, -3f, 0f), false);
				house.Floors.Add(floor);
			}
			Door("GardenDoor", house.Floors[0], new Vector3(-8f, -1f, 0f), LevelPosition.OUTSIDE);
			BuildBathroomAnchor(house.Floors[2]);
			foreach (var floor in house.Floors)
			{
				AddItems(floor);
				AddCharacterProps(floor);
				Furnish(floor);
				Decorate(floor);
			}
			// the stamp is on the living room's bar beside its wall, and on the kitchen's, the floor the house starts on: the wall
			// gets its pattern back through the stamp's slot when the room is restored, so the slot must be there by then
			AddToBar(house.Floors[0], Stempel);
			AddToBar(house.Floors[1], Stempel);
		}

		/// <summary>A level: config, ground to place things on, spawn points, the visitor's door and gift place, and the walking path.</summary>
		static Level BuildLevel(string name, Transform parent, Vector3 position, LevelPosition where, Character.CharacterNames mainCharacter)
		{
			var go = New(name, parent, typeof(Level));
			go.transform.localPosition = position;
			var level = go.GetComponent<Level>();
			level.Config = ScriptableObject.CreateInstance<LevelConfig>();
			level.Config.name = name + "Config";
			level.Config.HouseID = 1;
			level.Config.LevelPosition = where;
			level.Config.MainVolumne = 0.5f;
			level.Config.ConfirmationParticle = PrefabReference.GetDefaultConformationParticles().GetComponent<ParticleSystem>();
			level.MainCharacter = mainCharacter;
			level.CharacterBaseScale = 1f;
			level.CharacterSpawn = New("CharacterSpawn", go.transform).transform;
			level.CharacterSpawn.localPosition = new Vector3(-2f, -2f, 0f);
			level.NoGoZones = New("NoGoZones", go.transform);
			level.PlaceableZones = New("PlaceableZones", go.transform);
			var ground = New("Ground", level.PlaceableZones.transform, typeof(BoxCollider2D));
			ground.transform.localPosition = new Vector3(0f, -2.5f, 0f);
			ground.GetComponent<BoxCollider2D>().size = new Vector2(18f, 3f);
			level.PlaceableZones.AddComponent<PlaceableArea>();
			level.ObjectContainer = New("Objects", go.transform);
			level.Door = NewSprite("Door", go.transform, new Vector3(-6f, 0f, 0f), typeof(BoxCollider2D), typeof(TreeDoor)).GetComponent<TreeDoor>();
			var doorAnimator = level.Door.GetComponent<Animator>();
			doorAnimator.AddState("Closed", loop: true);
			doorAnimator.AddState("Open", loop: true);
			doorAnimator.AddTransition("Closed", "Open", boolName: "open", boolValue: true);
			doorAnimator.AddTransition("Open", "Closed", boolName: "open", boolValue: false);
			level.VisitorSpawn = New("VisitorSpawn", go.transform, typeof(Animator), typeof(SortingComponent), typeof(AnimationEvent)).transform;
			// behind the door: what walks in below the spawn is drawn on the background until it is at the door
			level.VisitorSpawn.GetComponent<SortingComponent>().SortingLayerName = "Background";
			level.VisitorSpawn.localPosition = new Vector3(-6f, -1f, 0f);
			VisitorAnimator(level);
			level.VisitorGiftPlace = New("VisitorGiftPlace", go.transform).transform;
			level.VisitorGiftPlace.localPosition = new Vector3(-4f, -2.5f, 0f);
			var path = New("MoveablePath", go.transform, typeof(PathCreator), typeof(FindNearestPointOnPath));
			path.GetComponent<PathCreator>().points = new List<Vector3> { new Vector3(-7f, -2f, 0f), new Vector3(-3f, -2.5f, 0f), new Vector3(1f, -2f, 0f), new Vector3(5f, -2.5f, 0f), new Vector3(8f, -2f, 0f) };
			level.MoveablePath = path.GetComponent<PathCreator>();
			return level;
		}

		/// <summary>A door to the other room: a tap, or the level's character dropped on it, loads that room.</summary>
		static GameObject Door(string name, Level level, Vector3 localPosition, LevelPosition target)
		{
			var door = NewSprite(name, level.transform, localPosition, typeof(BoxCollider2D), typeof(Interaction), typeof(LoadLevel));
			door.GetComponent<BoxCollider2D>().size = new Vector2(2f, 3f);
			var load = door.GetComponent<LoadLevel>();
			load.HouseID = 1;
			load.Position = target;
			door.GetComponent<Interaction>().Click.AddPersistentListener(load, "Load");
			return door;
		}

		/// <summary>A floor button: a tap, or the character dropped on it, goes one floor up or down.</summary>
		static void FloorButton(string name, Level floor, Vector3 localPosition, bool up)
		{
			var button = NewSprite(name, floor.transform, localPosition, typeof(BoxCollider2D), typeof(Interaction), typeof(LoadLevel));
			var load = button.GetComponent<LoadLevel>();
			load.Up = up;
			button.GetComponent<Interaction>().Click.AddPersistentListener(load, "Click");
			button.GetComponent<Interaction>().Drop.AddPersistentListener(load, "CharacterDrop");
		}

		/// <summary>
		/// The visitor's way in, as the clip on VisitorSpawn plays it: "In" walks out of the door (the visitor follows the spawn),
		/// at the door the visitor and gift come to the front and the door closes, then the visitor walks into the room, joins the
		/// level and puts the gift down; back in "Empty" the spawn is behind the door again.
		/// </summary>
		static void VisitorAnimator(Level level)
		{
			var events = level.VisitorSpawn.GetComponent<AnimationEvent>();
			events.Events.Add(new AnimatorTrigger());
			events.Events[0].AddPersistentListener(level, "SetUpdateVisitorsPosition", true);
			events.Events.Add(new AnimatorTrigger());
			events.Events[1].AddPersistentListener(level, "VisitorOnDoor");
			events.Events.Add(new AnimatorTrigger());
			events.Events[2].AddPersistentListener(level, "SetUpdateVisitorsPosition", false);
			events.Events[2].AddPersistentListener(level, "ReparentVisitor");
			var animator = level.VisitorSpawn.GetComponent<Animator>();
			Vector3 door = level.VisitorSpawn.localPosition, step = door + Vector3.down, room = step + new Vector3(1.5f, 0f, 0f);
			animator.AddState("Empty", 0, 1f, true, null, ClipMove.Of(door, door));
			animator.AddState("WalkIn", 0, 1.5f, false, "Enter", Events(new[] { 0 }, new[] { 1 }), ClipMove.Of(door, step));
			animator.AddState("Enter", 0, 1f, false, "Empty", Events(new int[0], new[] { 2 }), ClipMove.Of(step, room));
			animator.AddTransition("Any", "WalkIn", trigger: "In");
		}

		static AnimatorEvent Events(int[] enter, int[] exit)
		{
			var e = ScriptableObject.CreateInstance<AnimatorEvent>();
			e.CallEnterEventID = new List<int>(enter);
			e.CallExitEventID = new List<int>(exit);
			return e;
		}

		/// <summary>
		/// The bath's anchor (group "Badezimmer", id 1, where a bath additive dropped in the bathroom goes); once something is
		/// anchored there it is handed on to the tub's edge and then into the water (a new parent keeps the world position: the
		/// steps change where it is drawn in the bathroom's hierarchy, not where it stands).
		/// </summary>
		static void BuildBathroomAnchor(Level bathroom)
		{
			var anchor = New("BathAnchor", bathroom.transform, typeof(SortingComponent), typeof(PlaceAnchor)).GetComponent<PlaceAnchor>();
			anchor.transform.localPosition = new Vector3(2f, 0f, 0f);
			anchor.achorGroupName = "Badezimmer";
			anchor.anchorID = 1;
			anchor.sortingComponent = anchor.GetComponent<SortingComponent>();
			var edge = New("TubEdge", bathroom.transform);
			edge.transform.localPosition = anchor.transform.localPosition;
			var water = New("TubWater", bathroom.transform);
			water.transform.localPosition = anchor.transform.localPosition;
			var steps = anchor.gameObject.AddComponent<HelperSwitchAnchors>();
			steps.anchorToListenTo = anchor;
			steps.sortingComponentToUpdate = anchor.sortingComponent;
			steps.places = new[]
			{
				new HelperSwitchAnchors.PlaceSetup { place = edge.transform, delay = 0.5f },
				new HelperSwitchAnchors.PlaceSetup { place = water.transform, delay = 1f },
			};
		}
	}
}
