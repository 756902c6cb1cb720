/*
 * Builds the outside areas' garden content. RegisterGardenAssets creates the shared prefabs, the
 * item configs, the sprout fallback and the cloud config, and keeps them in static fields.
 * PlantGarden later fills an area with its lawn, sky and stone. In the area named Garden it also
 * adds the bushes, the sandbox and the caterpillar, and it then puts the garden items on the
 * area's bar. Bush, Sandbox, Sky, the mower prefab and PlantGarden all read those static fields,
 * so RegisterGardenAssets must run first, and RegisterItemAssets must have set Essen before
 * PlantGarden or Caterpillar use it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
	/// <summary>
	/// The garden and the sky of the outside world: the bar's garden items (seeds, sand hill, molehill, watering can,
	/// shovel, mower) with their prefabs, and in each outside area the lawn with its plants, the bushes with their
	/// motives, the sand, the caterpillar, the clouds and the random stones.
	/// </summary>
	public static partial class Scenes
	{
		/// <summary>
		/// Public item configs filled by RegisterGardenAssets; they are null until it runs, and
		/// PlantGarden puts all seven on every outside area's bar.
		/// </summary>
		public static ItemConfig FlowerSeedItem, CropSeedItem, SandHillItem, MoleHillItem, WateringCanItem, ShovelItem, MowerItem;
		/// <summary>
		/// Shared prefabs read by later builders: leafs by the mower and the topiary, confirmation
		/// by PlantGarden, scissors by Bush, sprout by Sandbox and the save references, cloud
		/// particle by cloudConfig.
		/// </summary>
		static GameObject leafsPrefab, confirmationPrefab, scissorsPrefab, sproutPrefab, cloudParticlePrefab;
		static CloudConfig cloudConfig;

		static void RegisterGardenAssets()
		{
			// Built before the item prefabs because MowerPrefab reads leafsPrefab's ParticleSystem
			// while it is being created.
			leafsPrefab = Prefab("Leafs", typeof(ParticleSystem));
			confirmationPrefab = Prefab("ConfirmationParticle", typeof(ParticleSystem));
			cloudParticlePrefab = Prefab("CloudParticle", typeof(ParticleSystem));

			// The flower seed saves as DataType.Seed, while the crop seeds below save as
			// SeedCrop_Nutzpflanze; MultiPlaceable lets more than one copy be placed.
			FlowerSeedItem = Item("FlowerSeed", SeedPrefab("Flower", Seed.SeedType.Normal, SaveData.DataType.Seed), null, SaveData.DataType.Seed);
			FlowerSeedItem.MultiPlaceable = true;
			// The context holds three lists filled in step, so index i gives the same type, bag
			// sprite and prefab; for example, index 1 is Aubergine with "seedbag_Aubergine" and
			// the Aubergine prefab.
			var crops = new CropSeedUI.CropSeedContext();
			foreach (var type in new[] { Seed.SeedType.Tomato, Seed.SeedType.Aubergine, Seed.SeedType.Mais })
			{
				crops.SeedType.Add(type);
				crops.SeedSprites.Add(Sprite.Placeholder("seedbag_" + type));
				crops.Prefabs.Add(SeedPrefab(type.ToString(), type, SaveData.DataType.SeedCrop_Nutzpflanze));
			}
			// The icon prefab carries the crop context, so the slot can offer every crop type.
			var cropIcon = Prefab("CropSeedIcon", typeof(RectTransform), typeof(Image), typeof(CropSeedUI));
			cropIcon.GetComponent<CropSeedUI>().cropSeedContext = crops;
			// The config's own prefab is the first crop (Tomato); the other crops are reachable
			// only through the icon's context, and with ItemSprite null the slot shows the icon.
			CropSeedItem = Item("CropSeed", crops.Prefabs[0], cropIcon, SaveData.DataType.SeedCrop_Nutzpflanze);
			CropSeedItem.ItemSprite = null;
			CropSeedItem.MultiPlaceable = true;

			SandHillItem = Item("SandHill", SandHillPrefab(), null, SaveData.DataType.SandHill);
			SandHillItem.MultiPlaceable = true;
			// Sand hills are capped at five placed at once; the other garden items set no
			// MaxPlaceable here.
			SandHillItem.MaxPlaceable = 5;
			// No save type is passed here, unlike the other garden items.
			MoleHillItem = Item("MoleHill", MoleHillPrefab(), null);
			MoleHillItem.MultiPlaceable = true;
			WateringCanItem = Item("WateringCan", WateringCanPrefab(), null, SaveData.DataType.Giesskanne);
			ShovelItem = Item("Shovel", ShovelPrefab(), null, SaveData.DataType.Schaufel);
			MowerItem = Item("Mower", MowerPrefab(), null, SaveData.DataType.Rasenmaeher);
			// The scissors are not a bar item; only Bush uses this prefab.
			scissorsPrefab = ScissorsPrefab();

			// The sprout is built under the assets object with preset false, and it serves both as
			// the fallback for Plant save entries and as the object the sandbox spawns.
			sproutPrefab = PlantObject("Sprout", assets.transform, Vector3.zero, Sprite.Placeholder("sprout"), false);
			SaveReferences.Add(new SaveReferenceManager.Reference { type = SaveData.DataType.Plant, fallbackPrefab = sproutPrefab });

			// The config is created in code, and its CloudParticle comes from cloudParticlePrefab,
			// which is why that prefab is built at the top.
			cloudConfig = ScriptableObject.CreateInstance<CloudConfig>();
			cloudConfig.name = "CloudConfig";
			foreach (var s in new[] { "cloud_0", "cloud_1" }) cloudConfig.CloudSprites.Add(Sprite.Placeholder(s));
			foreach (var s in new[] { "cloud_elephant", "cloud_fish", "cloud_rabbit" }) cloudConfig.CloudAnimals.Add(Sprite.Placeholder(s));
			cloudConfig.CloudParticle = cloudParticlePrefab.GetComponent<ParticleSystem>();
			cloudConfig.BaseScale = 1f;
		}

		/// <summary>The lawn, bushes, sand, caterpillar, sky and stones of an outside area, and the garden items of its bar.</summary>
		static void PlantGarden(Level area)
		{
			// Fills only a missing confirmation particle, so an area config that already has one
			// keeps it.
			if (area.Config.ConfirmationParticle == null) area.Config.ConfirmationParticle = confirmationPrefab.GetComponent<ParticleSystem>();
			var t = area.transform;
			// Exact name match; other outside areas get the lawn, sky, stone and items, but no
			// bushes, sandbox or caterpillar.
			bool garden = area.name == "Garden";

			var lawn = New("Lawn", t, typeof(Lawn)).GetComponent<Lawn>();
			for (int i = 0; i < 3; i++) lawn.PlantSprites.Add(Sprite.Placeholder("grass_" + i));
			// Five preset plants at y -1.6 take grass sprite i % 3, so Plant0 and Plant3 get
			// grass_0 and Plant4 gets grass_1; spriteIdFromLawn stores that same index.
			float[] plantX = { -8f, -5.5f, -0.9f, 1.3f, 5.2f };
			for (int i = 0; i < plantX.Length; i++)
				PlantObject("Plant" + i, lawn.transform, new Vector3(plantX[i], -1.6f, 0f), lawn.PlantSprites[i % 3], true).GetComponent<Plant>().spriteIdFromLawn = i % 3;

			// Sky input is disabled everywhere except the Garden.
			Sky(t, !garden);
			RandomStone("Stone", t, new Vector3(-8.3f, -3.5f, 0f));
			if (garden)
			{
				Bush("Bush", t, new Vector3(-4f, -0.3f, 0f), false);
				Bush("Topiary", t, new Vector3(4.7f, 0.8f, 0f), true);
				Sandbox(t, new Vector3(5f, -3.2f, 0f));
				Caterpillar(t, new Vector3(-4.5f, -3.3f, 0f));
			}

			// Essen is added only in the Garden, and only if the bar does not list it yet, so a
			// config that already holds it does not get a second food slot.
			if (garden && !area.Config.NavigationBar.Contains(Essen)) AddToBar(area, Essen);
			// The seven garden items are appended to every outside area's bar in this order, after
			// Essen where it applies.
			foreach (var item in new[] { FlowerSeedItem, CropSeedItem, SandHillItem, MoleHillItem, WateringCanItem, ShovelItem, MowerItem })
				AddToBar(area, item);
		}

		// ---- prefabs of the bar items

		static Animator Anim(GameObject go, params string[] states)
		{
			// Expects go to carry an Animator already; every caller here includes one in its
			// component list.
			var animator = go.GetComponent<Animator>();
			// Adds each named state as a loop; callers add their one-shot states afterwards on the
			// returned animator.
			foreach (var s in states) animator.AddState(s, loop: true);
			return animator;
		}

		static GameObject Placeable(string name, string sprite, params System.Type[] components)
		{
			var go = Prefab(name, components);
			// The SpriteRenderer is added after Prefab, so callers leave it out of their component
			// lists.
			go.AddComponent<SpriteRenderer>().sprite = Sprite.Placeholder(sprite);
			return go;
		}

		static GameObject SeedPrefab(string name, Seed.SeedType type, SaveData.DataType saveType)
		{
			// The bar sprite is name_0, the same sprite as the first growth step below.
			var go = Placeable(name, name + "_0", typeof(BoxCollider2D), typeof(Animator), typeof(SortingComponent), typeof(PivotPoint), typeof(Seed), typeof(SaveableItemSeed));
			go.GetComponent<PivotPoint>().Point.X = 0.5f;
			// The blossom child sits 0.5 above the seed, hidden until Seed shows it through its
			// Flower renderer.
			var blossom = NewSprite("Blossom", go.transform, new Vector3(0f, 0.5f, 0f));
			blossom.SetActive(false);
			var seed = go.GetComponent<Seed>();
			seed.MySeedType = type;
			// Six growth steps, name_0 to name_5; for example, "Tomato_5" is the last step of the
			// Tomato seed.
			for (int i = 0; i < 6; i++) seed.Steps.Add(Sprite.Placeholder(name + "_" + i));
			// Three colours and three flower heights, each rising by 0.2 from 0.4.
			seed.Colors.AddRange(new[] { new Color(1f, 0f, 0f, 1f), new Color(1f, 0.92f, 0.016f, 1f), new Color(0f, 0f, 1f, 1f) });
			seed.FlowerPosition.AddRange(new[] { new Vector3(0f, 0.4f, 0f), new Vector3(0f, 0.6f, 0f), new Vector3(0f, 0.8f, 0f) });
			seed.Flower = blossom.GetComponent<SpriteRenderer>();
			seed.GrowDuration = 2f;
			seed.SpeedMultiplier = 3f;
			var saveable = go.GetComponent<SaveableItemSeed>();
			saveable.SetEnumType(saveType);
			saveable.isSeedType = type;
			// Idle and Watering switch on the bool "giessen"; Delete is reached from any state on
			// "delete", plays 0.5 s once and carries the OnDeleteFinish event.
			var animator = Anim(go, "Idle");
			animator.AddState("Watering", loop: true);
			animator.AddState("Delete", 0, 0.5f, false, null, ClipEvent.Of("OnDeleteFinish"));
			animator.AddTransition("Idle", "Watering", boolName: "giessen", boolValue: true);
			animator.AddTransition("Watering", "Idle", boolName: "giessen", boolValue: false);
			animator.AddTransition("Any", "Delete", boolName: "delete", boolValue: true);
			return go;
		}

		static GameObject SandHillPrefab()
		{
			var go = Placeable("SandHill", "sandhill_a_0", typeof(BoxCollider2D), typeof(Animator), typeof(SortingComponent), typeof(PivotPoint), typeof(SandHill), typeof(SaveableItemSandHill));
			go.GetComponent<PivotPoint>().Point.X = 0.5f;
			var hill = go.GetComponent<SandHill>();
			// Throw plays 0.3 s and returns to Idle; Melt plays 1 s with no next state, and only
			// the "restore" trigger brings the hill back to Idle.
			hill.animator = Anim(go, "Idle");
			hill.animator.AddState("Throw", 0, 0.3f, false, "Idle");
			hill.animator.AddState("Melt", 0, 1f, false);
			hill.animator.AddTransition("Any", "Throw", trigger: "throw");
			hill.animator.AddTransition("Any", "Melt", trigger: "melt");
			hill.animator.AddTransition("Any", "Idle", trigger: "restore");
			var variants = new List<SandHill.HillVariant>();
			// Two variants, a and b, each with four sprites; the bar sprite sandhill_a_0 is
			// variant a's first one.
			foreach (var v in new[] { "a", "b" })
			{
				var sprites = new Sprite[4];
				for (int i = 0; i < 4; i++) sprites[i] = Sprite.Placeholder("sandhill_" + v + "_" + i);
				variants.Add(new SandHill.HillVariant { description = "hill " + v, sprites = sprites });
			}
			hill.variants = variants.ToArray();
			hill.GrowDuration = 2f;
			hill.SpeedMultiplier = 3f;
			// An empty child at (0.9, -0.2) marks where the shovel is placed beside the hill.
			hill.savePlaceForShovel = New("ShovelPlace", go.transform).transform;
			hill.savePlaceForShovel.localPosition = new Vector3(0.9f, -0.2f, 0f);
			// The build effect starts hidden.
			hill.shovelModulateNextLevelEffect = New("BuildEffect", go.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
			hill.shovelModulateNextLevelEffect.gameObject.SetActive(false);
			// These private fields are set by name.
			hill.Set("boxCollider2d", go.GetComponent<BoxCollider2D>());
			// Four collider heights with matching offsets; offset equals size / 2 - 0.5, so the
			// bottom edge stays at y -0.5. For example, size 1.1 with offset 0.05 gives a bottom
			// at 0.05 - 0.55 = -0.5.
			hill.Set("colliderSizesYBuilded", new[] { 0.5f, 0.8f, 1.1f, 1.4f });
			hill.Set("colliderOffsetYBuilded", new[] { -0.25f, -0.1f, 0.05f, 0.2f });
			// The water pit is a separate prefab whose 3 s Pit state ends with HideAtEnd; the hill
			// gets it as deadReplacementPrefab.
			var pit = Placeable("WaterPit", "water_pit", typeof(Animator));
			pit.GetComponent<Animator>().AddState("Pit", 0, 3f, false, null, ClipEvent.HideAtEnd());
			hill.Set("deadReplacementPrefab", pit);
			go.GetComponent<SaveableItemSandHill>().SetEnumType(SaveData.DataType.SandHill);
			return go;
		}

		static GameObject MoleHillPrefab()
		{
			var go = Placeable("MoleHill", "mole", typeof(BoxCollider2D), typeof(Animator), typeof(MoleHill));
			var animator = Anim(go, "Idle");
			animator.AddState("Drag", loop: true);
			// The mole enters Drag on "drag" true.
			animator.AddTransition("Idle", "Drag", boolName: "drag", boolValue: true);
			// The hill is its own prefab, referenced by MoleHill.Hill: Idle goes on "Placed" to a
			// 1 s Placed state and then to the looping Mole state.
			var hill = Placeable("Hill", "molehill", typeof(Animator));
			var hillAnimator = Anim(hill, "Idle");
			hillAnimator.AddState("Placed", 0, 1f, false, "Mole");
			hillAnimator.AddState("Mole", loop: true);
			hillAnimator.AddTransition("Idle", "Placed", trigger: "Placed");
			go.GetComponent<MoleHill>().Hill = hill;
			return go;
		}

		static GameObject WateringCanPrefab()
		{
			var go = Placeable("WateringCan", "watering_can", typeof(BoxCollider2D), typeof(WateringCan), typeof(SaveableItem));
			// Both the can's collider and the stream's collider are triggers, so they detect
			// overlaps without pushing anything.
			go.GetComponent<BoxCollider2D>().isTrigger = true;
			// The stream area sits down-right of the can at (0.6, -0.9), 0.5 wide and 1.2 tall,
			// and is handed to WateringCan as wateringCollider.
			var stream = New("Watering", go.transform, typeof(BoxCollider2D), typeof(Watering));
			stream.transform.localPosition = new Vector3(0.6f, -0.9f, 0f);
			stream.GetComponent<BoxCollider2D>().size = new Vector2(0.5f, 1.2f);
			stream.GetComponent<BoxCollider2D>().isTrigger = true;
			var can = go.GetComponent<WateringCan>();
			can.wateringCollider = stream;
			go.GetComponent<SaveableItem>().SetEnumType(SaveData.DataType.Giesskanne);
			return go;
		}

		static GameObject ShovelPrefab()
		{
			var go = Placeable("Shovel", "shovel", typeof(BoxCollider2D), typeof(Shovel), typeof(SaveableItem));
			go.GetComponent<BoxCollider2D>().isTrigger = true;
			// A small 0.4 by 0.3 trigger, 0.4 below the shovel's origin.
			var area = New("ShovelArea", go.transform, typeof(BoxCollider2D));
			area.transform.localPosition = new Vector3(0f, -0.4f, 0f);
			area.GetComponent<BoxCollider2D>().size = new Vector2(0.4f, 0.3f);
			area.GetComponent<BoxCollider2D>().isTrigger = true;
			go.GetComponent<SaveableItem>().SetEnumType(SaveData.DataType.Schaufel);
			return go;
		}

		static GameObject MowerPrefab()
		{
			var go = Placeable("Mower", "mower_left", typeof(BoxCollider2D), typeof(Rigidbody2D), typeof(AudioSource), typeof(PlayAudio), typeof(Animator), typeof(MowingMachine), typeof(SaveableItem));
			// Unity reports trigger contacts only when one side has a Rigidbody2D; making it
			// kinematic keeps physics from moving the mower.
			go.GetComponent<Rigidbody2D>().isKinematic = true;
			go.GetComponent<PlayAudio>().AudioClip = Clip("mower_drive", 2f);
			var animator = Anim(go, "Idle");
			animator.AddState("Drive", loop: true);
			// Idle and Drive switch on the bool "dragdrop".
			animator.AddTransition("Idle", "Drive", boolName: "dragdrop", boolValue: true);
			animator.AddTransition("Drive", "Idle", boolName: "dragdrop", boolValue: false);
			var mower = go.GetComponent<MowingMachine>();
			// Three direction sprites; "mower_left" is also the sprite the prefab starts with.
			mower.Left = Sprite.Placeholder("mower_left");
			mower.Down = Sprite.Placeholder("mower_down");
			mower.Digonal = Sprite.Placeholder("mower_diagonal");
			mower.Leafs = leafsPrefab.GetComponent<ParticleSystem>();
			mower.AudioDelete = Clip("mower_delete");
			// The mowing trigger is 1.2 by 0.6, shifted 0.2 down from the mower's centre.
			var area = New("MowingArea", go.transform, typeof(BoxCollider2D));
			area.GetComponent<BoxCollider2D>().size = new Vector2(1.2f, 0.6f);
			area.GetComponent<BoxCollider2D>().offset = new Vector2(0f, -0.2f);
			area.GetComponent<BoxCollider2D>().isTrigger = true;
			mower.MowningArea = area.GetComponent<BoxCollider2D>();
			// The basket sits 0.7 above the mower.
			var basket = New("Basket", go.transform);
			basket.transform.localPosition = new Vector3(0f, 0.7f, 0f);
			string[] crops = { "Tomato", "Mais", "Aubergine" };
			for (int i = 0; i < crops.Length; i++)
			{
				// Fills sit at x = -0.3 + 0.3i: Tomato at -0.3, Mais at 0, Aubergine at 0.3.
				// FillElements and particles are added together, so index i names the same crop in
				// both, in an order unlike the seed list's Tomato, Aubergine, Mais.
				var fill = NewSprite("Fill" + crops[i], basket.transform, new Vector3(-0.3f + 0.3f * i, 0f, 0f));
				fill.SetActive(false);
				mower.FillElements.Add(fill);
				var sparkle = New("Sparkle" + crops[i], fill.transform, typeof(ParticleSystem));
				mower.particles.Add(sparkle.GetComponent<ParticleSystem>());
			}
			go.GetComponent<SaveableItem>().SetEnumType(SaveData.DataType.Rasenmaeher);
			return go;
		}

		static GameObject ScissorsPrefab()
		{
			var go = Placeable("Scissors", "scissors", typeof(BoxCollider2D), typeof(Rigidbody2D), typeof(AudioSource), typeof(Animator), typeof(Scissors));
			go.GetComponent<BoxCollider2D>().size = new Vector2(0.6f, 0.6f);
			go.GetComponent<BoxCollider2D>().isTrigger = true;
			// Kinematic for the same reason as the mower: trigger contacts without physics moving
			// it.
			go.GetComponent<Rigidbody2D>().isKinematic = true;
			go.GetComponent<AudioSource>().clip = Clip("scissors_cut");
			var scissors = go.GetComponent<Scissors>();
			// "cut" is also the bool that moves the animator from Idle to Cut.
			scissors.AnimationName = "cut";
			var animator = Anim(go, "Idle");
			animator.AddState("Cut", loop: true);
			animator.AddTransition("Idle", "Cut", boolName: "cut", boolValue: true);
			return go;
		}

		// ---- the objects of an outside area

		static GameObject PlantObject(string name, Transform parent, Vector3 localPosition, Sprite sprite, bool preset)
		{
			var go = New(name, parent, typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(Animator), typeof(SortingComponent), typeof(Plant), typeof(SaveableItemPlant));
			// The sorting layer is set by field name to "Placeable".
			go.GetComponent<SortingComponent>().Set("sortingLayerName", "Placeable");
			go.transform.localPosition = localPosition;
			// The same sprite goes to the renderer and to Plant.MySprite.
			go.GetComponent<SpriteRenderer>().sprite = sprite;
			go.GetComponent<BoxCollider2D>().size = new Vector2(0.8f, 0.8f);
			go.GetComponent<Plant>().MySprite = sprite;
			var saveable = go.GetComponent<SaveableItemPlant>();
			saveable.SetEnumType(SaveData.DataType.Plant);
			// True for the lawn's plants and false for the sprout prefab.
			saveable.isPresetInScene = preset;
			var animator = Anim(go, "Idle");
			// The 0.5 s grass animation starts only from Idle, on "Tab", and returns to Idle.
			animator.AddState("anim_gras", 0, 0.5f, false, "Idle");
			animator.AddTransition("Idle", "anim_gras", trigger: "Tab");
			return go;
		}

		/// <summary>A bush with three motives. Cut by scissor time (its SpecialElement leaves), or, as a topiary, piece by piece (BushElements).</summary>
		static void Bush(string name, Transform parent, Vector3 localPosition, bool pieces)
		{
			// The bush is tapped through a 2 by 2 collider.
			var go = NewSprite(name, parent, localPosition, typeof(BoxCollider2D), typeof(Animator), typeof(AudioSource), typeof(PlayAudio), typeof(Bush));
			go.GetComponent<BoxCollider2D>().size = new Vector2(2f, 2f);
			go.GetComponent<PlayAudio>().AudioClip = Clip("bush_wiggle");
			var bush = go.GetComponent<Bush>();
			// The bush gets the Scissors component of the shared scissors prefab.
			bush.Prefab = scissorsPrefab.GetComponent<Scissors>();
			bush.MaxHits = 1;
			bush.BushWigle = Clip("bush_rebuild");
			bush.bushMotiveCompleteAudio = Clip("bush_motive_complete");
			bush.MidPoint = New("MidPoint", go.transform).transform;
			bush.Motives = New("Motives", go.transform).transform;
			// Three motive sprites under Motives, all hidden at the start.
			foreach (var m in new[] { "Elephant", "Bird", "Heart" }) NewSprite("Motive" + m, bush.Motives, Vector3.zero).SetActive(false);
			var container = New(pieces ? "Elements" : "Leaves", go.transform).transform;
			for (int i = 0; i < 3; i++)
			{
				// Three children at x -0.6, 0 and 0.6; only topiary pieces get a 0.6 by 1.2
				// collider and a BushElement, while plain leaves stop at the sprite.
				var piece = NewSprite((pieces ? "Piece" : "Leaf") + i, container, new Vector3(-0.6f + 0.6f * i, 0.3f, 0f));
				if (!pieces) continue;
				piece.AddComponent<BoxCollider2D>().size = new Vector2(0.6f, 1.2f);
				piece.AddComponent<BushElement>();
			}
			// The topiary uses the shared leafsPrefab particle; the plain bush gets its own hidden
			// child particle, played on pointer down.
			if (pieces)
			{
				bush.Elements = container;
				bush.Leafs = leafsPrefab.GetComponent<ParticleSystem>();
			}
			else
			{
				bush.SpecialElement = container;
				bush.Leafs = New("Leafs", go.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
				bush.Leafs.gameObject.SetActive(false);
				bush.ParticleOnPointerDown = true;
			}
			var animator = Anim(go, "Idle");
			// Wiggle plays 1 s and starts only from Idle on "Random"; Shaping holds while
			// "shaping" is true; NewMotive plays 1 s on "new_motive" with the Rebuild event.
			animator.AddState("Wiggle", 0, 1f, false, "Idle");
			animator.AddState("Shaping", loop: true);
			animator.AddState("NewMotive", 0, 1f, false, "Idle", ClipEvent.Of("Rebuild"));
			animator.AddTransition("Idle", "Wiggle", trigger: "Random");
			animator.AddTransition("Any", "Shaping", boolName: "shaping", boolValue: true);
			animator.AddTransition("Shaping", "Idle", boolName: "shaping", boolValue: false);
			animator.AddTransition("Any", "NewMotive", trigger: "new_motive");
		}

		static void Sandbox(Transform parent, Vector3 localPosition)
		{
			var go = NewSprite("Sand", parent, localPosition, typeof(BoxCollider2D), typeof(Sand));
			// A 3 by 1.4 trigger area that spawns sprout prefabs, at most five.
			go.GetComponent<BoxCollider2D>().size = new Vector2(3f, 1.4f);
			go.GetComponent<BoxCollider2D>().isTrigger = true;
			go.GetComponent<Sand>().Prefab = sproutPrefab;
			go.GetComponent<Sand>().maxObjects = 5;
		}

		static void Caterpillar(Transform parent, Vector3 localPosition)
		{
			var go = New("Caterpillar", parent, typeof(BoxCollider2D), typeof(Animator), typeof(AudioSource), typeof(PlayAudio), typeof(TutorialManager), typeof(Caterpillar));
			go.transform.localPosition = localPosition;
			go.GetComponent<BoxCollider2D>().size = new Vector2(1.5f, 0.8f);
			var caterpillar = go.GetComponent<Caterpillar>();
			caterpillar.CaterpillarObject = New("Body", go.transform);
			// The thin and fat parts share the same positions, and the fat ones start hidden.
			caterpillar.thinTop = NewSprite("ThinTop", caterpillar.CaterpillarObject.transform, new Vector3(0.4f, 0.2f, 0f));
			caterpillar.thinBottom = NewSprite("ThinBottom", caterpillar.CaterpillarObject.transform, new Vector3(-0.3f, 0f, 0f));
			caterpillar.fatTop = NewSprite("FatTop", caterpillar.CaterpillarObject.transform, new Vector3(0.4f, 0.2f, 0f));
			caterpillar.fatBottom = NewSprite("FatBottom", caterpillar.CaterpillarObject.transform, new Vector3(-0.3f, 0f, 0f));
			caterpillar.fatTop.SetActive(false);
			caterpillar.fatBottom.SetActive(false);
			// The butterfly starts hidden; Fly plays 3 s back to Rest, and on leaving Fly it sends
			// "FinishFlying" to the caterpillar object.
			caterpillar.Buttlerfly = NewSprite("Butterfly", go.transform, new Vector3(0f, 0.5f, 0f), typeof(Animator));
			var fly = Anim(caterpillar.Buttlerfly, "Rest");
			fly.AddState("Fly", 0, 3f, false, "Rest", ClipEventTo.Of(go, "FinishFlying"));
			fly.AddTransition("Any", "Fly", trigger: "Fly");
			caterpillar.ButterflyWing = NewSprite("Wing", caterpillar.Buttlerfly.transform, Vector3.zero).GetComponent<SpriteRenderer>();
			caterpillar.Buttlerfly.SetActive(false);
			caterpillar.Stars = New("Stars", go.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
			caterpillar.Stars.gameObject.SetActive(false);
			caterpillar.Animator = Anim(go, "Idle");
			// Tab plays 0.5 s from Idle on "tab"; the eating state plays 1 s from any state on
			// "eat" with the FeedFinish event.
			caterpillar.Animator.AddState("Tab", 0, 0.5f, false, "Idle");
			caterpillar.Animator.AddState("RaupeFressenAnim", 0, 1f, false, "Idle", ClipEvent.Of("FeedFinish"));
			caterpillar.Animator.AddTransition("Idle", "Tab", trigger: "tab");
			caterpillar.Animator.AddTransition("Any", "RaupeFressenAnim", trigger: "eat");
			caterpillar.Audioeat = Clip("caterpillar_eat");
			caterpillar.AudioIdle = Clip("caterpillar_idle");
			caterpillar.AudioMetamorphose = Clip("caterpillar_metamorphose", 2f);
			caterpillar.AudioFly = Clip("butterfly_fly");
			// Reads Essen at call time, so RegisterItemAssets must already have set it.
			caterpillar.itemConfigForFood = Essen;
			caterpillar.DefaultColor = new Color(0f, 1f, 0f, 1f);
			caterpillar.Hot = new Color(1f, 0f, 0f, 1f);
			var manager = go.GetComponent<TutorialManager>();
			// One tutorial step whose three hint sprites name the same foods as Essen's food
			// types: Apple, Peperoni and Fisch.
			var step = new TutorialManager.CharacterTutorialElement { Type = TutorialConfig.TutorialType.Freddy_Caterpillar_Lounge };
			foreach (var food in new[] { "Apple", "Peperoni", "Fisch" }) step.Sprites.Add(Sprite.Placeholder("hint_" + food));
			manager.CharacterTutorialElements.Add(step);
			// The hint sits 1.2 above the caterpillar, with its icon nested in the bubble.
			var hint = New("Tutorial", go.transform, typeof(CharacterTutorial)).GetComponent<CharacterTutorial>();
			hint.transform.localPosition = new Vector3(0f, 1.2f, 0f);
			hint.Bubble = NewSprite("Bubble", hint.transform, Vector3.zero);
			hint.Icon = NewSprite("Icon", hint.Bubble.transform, Vector3.zero).GetComponent<SpriteRenderer>();
		}

		static void Sky(Transform parent, bool disableInput)
		{
			var sky = New("Sky", parent, typeof(CloudGenerator)).GetComponent<CloudGenerator>();
			sky.Config = cloudConfig;
			sky.Prearm = true;
			sky.DisableInput = disableInput;
			// Up to three clouds, each between y 3 and 4.2, moving at 0.02 to 0.05 across the 22
			// units from x -11 to 11.
			sky.MaxClouds = 3;
			sky.MinSpeed = 0.02f;
			sky.MaxSpeed = 0.05f;
			sky.MinY = 3f;
			sky.MaxY = 4.2f;
			sky.StartPosition = new Vector3(-11f, 0f, 0f);
			sky.EndPosition = new Vector3(11f, 0f, 0f);
		}

		static void RandomStone(string name, Transform parent, Vector3 localPosition)
		{
			var stone = NewSprite(name, parent, localPosition, typeof(RndSprite)).GetComponent<RndSprite>();
			// RndSprite's private sprites field gets the three stone sprites by name.
			stone.Set("sprites", new[] { Sprite.Placeholder("stone_0"), Sprite.Placeholder("stone_1"), Sprite.Placeholder("stone_2") });
		}
	}
}
