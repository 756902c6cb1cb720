/*
 * Checks the garden level through the game's command and engine harness: each fact starts the
 * garden, drags items out of the content bar, and reads back sprites, animator states, played clip
 * names and spawned particles. The helpers share the active level in the garden field, which only
 * StartGarden sets, so StartGarden has to run before anything reads it. FromBar finds the item a
 * drag created by comparing the objects of that type before and after the drop, and Water and
 * WaterUntil hold the can so its stream falls on a target. Several facts walk into the house and
 * back to check that garden state is restored.
 */
using System.Collections.Generic;
using System.Linq;
using Player;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>Jobs F1–F12: seeds, watering, restore, lawn plants, mower, sand hill and shovel, sand, molehill, bushes, caterpillar, clouds, random sprites.</summary>
	public class GardenTests : GameTest
	{
		/// <summary>
		/// Set by StartGarden and assigned again after a return from the house, so that level
		/// lookups afterwards use the level active at that time.
		/// </summary>
		Level garden;

		/// <summary>
		/// Play brings up the garden; the name check stops any later assertion from running against
		/// the wrong level.
		/// </summary>
		void StartGarden()
		{
			Play();
			garden = GameManager.Instance.LevelManger.ActiveLevel;
			Assert.Equal("Garden", garden.name);
			// Errors and played sounds are cleared here so that counts such as
			// Count("interaction_confirmation") and Assert.Empty(Engine.Errors) only see what the
			// fact itself causes.
			Engine.Errors.Clear();
			AudioSource.Played.Clear();
		}

		/// <summary>Drags the bar slot into the scene, lets the item land, and returns the new item.</summary>
		static T FromBar<T>(string slot, float x, float y = 0.5f) where T : Component
		{
			// Snapshot of the existing components of type T, so that Single afterwards picks out
			// the one the drag created; it throws if the drop made none or more than one.
			var before = Object.FindObjectsOfType<T>().ToList();
			Commands.Drag(Commands.Find(slot), new Vector2(x, y));
			// One second lets the dropped item fall and land before it is looked up.
			Engine.Run(1);
			return Object.FindObjectsOfType<T>().Single(t => !before.Contains(t));
		}

		/// <summary>
		/// Transform.Find returns null for a missing child, so reading gameObject from it throws
		/// and fails the fact at once.
		/// </summary>
		static GameObject Child(Component c, string name) { return c.transform.Find(name).gameObject; }
		static string SpriteOf(Component c) { return c.GetComponent<SpriteRenderer>().sprite.name; }
		/// <summary>
		/// Counts exact matches among the clip names played since the last clear, so repeated plays
		/// of the same sound each count.
		/// </summary>
		static int Count(string sound) { return AudioSource.Played.Count(p => p == sound); }

		/// <summary>Carries the can so that its stream pours on the point, then lets it go.</summary>
		static void Water(WateringCan can, Vector3 point)
		{
			// The can is held 0.6 to the left of and 1.1 above the target so its stream lands on
			// it; for a point at (-1, -1.2) the can is dropped at (-1.6, -0.1).
			Commands.Drag(can.gameObject, (Vector2)point + new Vector2(-0.6f, 1.1f));
			// Half a second of pouring per call.
			Engine.Run(0.5f);
		}

		static void WaterUntil(WateringCan can, Component target, System.Func<bool> done)
		{
			// done is checked before each pour, so at most ten pours are made and none once the
			// target is done; the assertion after the loop fails a target that never got there.
			for (int i = 0; i < 10 && !done(); i++) Water(can, target.transform.position);
			Assert.True(done());
		}

		/// <summary>
		/// Plants from the given slot at x and waters it until IsMax, giving a fully grown crop or
		/// flower.
		/// </summary>
		static Seed RipeSeed(string slot, WateringCan can, float x)
		{
			var seed = FromBar<Seed>(slot, x);
			WaterUntil(can, seed, () => seed.IsMax);
			return seed;
		}

		/// <summary>
		/// A seed from the bar becomes a child of the level, lands below y = -1 on the first frame
		/// with its blossom hidden, does not grow over five seconds without water, and cannot be
		/// dragged once it has landed: it stays at x = -1.
		/// </summary>
		[Fact]
		public void SeedFromTheBarLandsAndWaitsForWater()
		{
			StartGarden();
			var seed = FromBar<Seed>("FlowerSeed", -1f);
			Assert.Same(garden.transform, seed.transform.parent);
			Assert.True(seed.transform.position.y < -1f);
			Assert.Equal("Flower_0", SpriteOf(seed));
			Assert.False(Child(seed, "Blossom").activeSelf);
			Engine.Run(5);
			Assert.Equal(0f, seed.GrowFactor);
			Commands.Drag(seed.gameObject, new Vector2(3f, 0f));
			Assert.Equal(-1f, seed.transform.position.x, 2);
		}

		/// <summary>
		/// The crop slot's icon always shows the type the next drag will plant; four plantings go
		/// through three types, and the fourth repeats the first.
		/// </summary>
		[Fact]
		public void CropSeedSlotGivesTheCropItShowsAndThenShowsTheNext()
		{
			StartGarden();
			var icon = Commands.Find("CropSeedIcon(Clone)").GetComponent<UnityEngine.UI.Image>();
			var shown = new List<string>();
			var planted = new List<Seed.SeedType>();
			for (int i = 0; i < 4; i++)
			{
				shown.Add(icon.sprite.name);
				planted.Add(FromBar<Seed>("CropSeedIcon(Clone)", -1f + i).MySeedType);
			}
			// Each shown sprite name is "seedbag_" plus the planted type, so a Tomato planting has
			// to follow an icon named "seedbag_Tomato".
			Assert.Equal(shown, planted.Select(t => "seedbag_" + t));
			Assert.Equal(3, planted.Distinct().Count());
			Assert.Equal(planted[0], planted[3]);
		}

		[Fact]
		public void WateredSeedFlowersOnceWithTheCelebration()
		{
			StartGarden();
			var seed = FromBar<Seed>("FlowerSeed", -1f);
			var can = FromBar<WateringCan>("WateringCan", -7.5f);
			// A single drag, with no engine time run, already starts growth, and the animator's
			// "giessen" bool is off again right after the drop.
			Commands.Drag(can.gameObject, (Vector2)seed.transform.position + new Vector2(-0.6f, 1.1f));
			Assert.True(seed.GrowFactor > 0f);
			Assert.False(seed.GetComponent<Animator>().GetBool("giessen"));
			WaterUntil(can, seed, () => seed.IsMax);
			var blossom = Child(seed, "Blossom");
			Assert.True(blossom.activeSelf);
			Assert.Equal(new Vector3(0f, 0.8f, 0f), blossom.transform.localPosition);
			Assert.Contains(blossom.GetComponent<SpriteRenderer>().color, seed.Colors);
			// Reaching full growth plays the confirmation sound once and adds a particle named
			// after the level config's ConfirmationParticle, which is gone 1.5 seconds later.
			Assert.Equal(1, Count("interaction_confirmation"));
			Assert.Contains(garden.GetComponentsInChildren<ParticleSystem>(), p => p.name.StartsWith(garden.Config.ConfirmationParticle.name));
			Engine.Run(1.5f);
			Assert.DoesNotContain(garden.GetComponentsInChildren<ParticleSystem>(), p => p.name.StartsWith(garden.Config.ConfirmationParticle.name));
			// Watering a seed that is already full plays no second confirmation.
			Water(can, seed.transform.position);
			Assert.Equal(1, Count("interaction_confirmation"));
			Assert.Empty(Engine.Errors);
		}

		[Fact]
		public void GrowthComesBackAfterTheHouseAndARestoredCropIsHarvested()
		{
			StartGarden();
			var can = FromBar<WateringCan>("WateringCan", -7.5f);
			var crop = RipeSeed("CropSeedIcon(Clone)", can, -5.25f);
			var type = crop.MySeedType;
			var colour = Child(crop, "Blossom").GetComponent<SpriteRenderer>().color;
			var hill = FromBar<SandHill>("SandHill", -1f);
			var shovel = FromBar<Shovel>("Shovel", -3f);
			// Digs with the shovel until the hill's sprite index moves off 0, with at most six
			// strokes; the index and sprite reached are checked again after the restore.
			for (int i = 0; i < 6 && hill.curretnSpriteIndex == 0; i++)
			{
				Commands.Drag(shovel.gameObject, (Vector2)hill.transform.position + new Vector2(0f, 0.3f));
				Engine.Run(0.3f);
			}
			int hillIndex = hill.curretnSpriteIndex;
			string hillSprite = SpriteOf(hill);
			Assert.True(hillIndex > 0);

			// Four seconds for each transition, into the house and back to the garden.
			Commands.Execute("tap HouseDoor");
			Engine.Run(4);
			Commands.Execute("tap GardenDoor");
			Engine.Run(4);
			// Coming back makes a new active level, so the field is read again.
			garden = GameManager.Instance.LevelManger.ActiveLevel;
			var restored = Object.FindObjectsOfType<Seed>().Single();
			Assert.Equal(type, restored.MySeedType);
			// A restored ripe crop shows frame 5 of its type, for example "Tomato_5", and keeps
			// the blossom colour it had.
			Assert.Equal(type + "_5", SpriteOf(restored));
			Assert.Equal(colour, Child(restored, "Blossom").GetComponent<SpriteRenderer>().color);
			var restoredHill = Object.FindObjectsOfType<SandHill>().Single();
			Assert.Equal(hillSprite, SpriteOf(restoredHill));
			// Collider heights per hill step: index 0 is 0.5 and each step adds 0.3, so a hill
			// left at index 2 must come back 1.1 high.
			Assert.Equal(new[] { 0.5f, 0.8f, 1.1f, 1.4f }[hillIndex], restoredHill.GetComponent<BoxCollider2D>().size.y, 3);
			// Only one confirmation is allowed since StartGarden, the one from the crop ripening;
			// the restore must not play another.
			Assert.Equal(0, Count("interaction_confirmation") - 1);

			var mower = FromBar<MowingMachine>("Mower", -1f);
			Commands.Drag(mower.gameObject, new Vector2(restored.transform.position.x, mower.transform.position.y));
			// The mower's fill slot depends on the crop type: Tomato fills element 0, Mais element
			// 1, and any other type element 2.
			int index = type == Seed.SeedType.Tomato ? 0 : type == Seed.SeedType.Mais ? 1 : 2;
			Assert.True(mower.FillElements[index].activeSelf);
		}

		/// <summary>
		/// A can dropped at x = -4, in front of the bush, comes back after the house trip on the
		/// "Placeable" sorting layer and can still be picked up: dragged to x = 0, it lands there.
		/// </summary>
		[Fact]
		public void RestoredWateringCanInFrontOfTheBushIsDrawnAsPlacedAndPickedUp()
		{
			StartGarden();
			FromBar<WateringCan>("WateringCan", -4f);
			Commands.Execute("tap HouseDoor");
			Engine.Run(4);
			Commands.Execute("tap GardenDoor");
			Engine.Run(4);
			var can = Object.FindObjectsOfType<WateringCan>().Single();
			Assert.Equal("Placeable", can.GetComponent<SpriteRenderer>().sortingLayerName);
			Commands.Drag(can.gameObject, new Vector2(0f, 0.5f));
			Engine.Run(1);
			Assert.Equal(0f, can.transform.position.x, 1);
		}

		/// <summary>
		/// Each tap on a lawn plant plays "plant_tap" and its "anim_gras" state, and a tap during
		/// the animation counts too; a second later the animator is back in "Idle".
		/// </summary>
		[Fact]
		public void TappedLawnPlantPlaysItsAnimationAndSound()
		{
			StartGarden();
			var plant = Commands.Find("Garden/Lawn/Plant2");
			Commands.Tap(plant);
			Assert.Equal(1, Count("plant_tap"));
			Assert.True(plant.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("anim_gras"));
			Commands.Tap(plant);
			Assert.Equal(2, Count("plant_tap"));
			Engine.Run(1);
			Assert.True(plant.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Idle"));
		}

		/// <summary>
		/// The plant is watered before it is mowed; after mowing its renderer stays off, the plant
		/// object is not destroyed and no "Leafs(Clone)" child is left, and watering turns the
		/// renderer on again.
		/// </summary>
		[Fact]
		public void MowedLawnPlantStaysHiddenAndWateringBringsItBack()
		{
			StartGarden();
			var plant = Commands.Find("Garden/Lawn/Plant1");
			var can = FromBar<WateringCan>("WateringCan", -7.5f);
			Water(can, plant.transform.position);
			var mower = FromBar<MowingMachine>("Mower", -1f);
			Commands.Drag(mower.gameObject, new Vector2(-6f, -1.6f));
			Assert.False(plant.GetComponent<SpriteRenderer>().enabled);
			Commands.Drag(mower.gameObject, new Vector2(-3f, -1.6f));
			Engine.Run(1);
			// Unity's overloaded equality makes a destroyed object compare equal to null, so this
			// checks that the plant still exists.
			Assert.True(plant != null);
			Assert.Null(plant.transform.Find("Leafs(Clone)"));
			Water(can, plant.transform.position);
			Assert.True(plant.GetComponent<SpriteRenderer>().enabled);
		}

		/// <summary>
		/// Dragging the mower to the right flips its sprite to "mower_left" and plays
		/// "mower_drive", and the "dragdrop" bool is off after the drop. Driving left to x = -6
		/// cuts Plant1 but not Plant0, marks the flower seed for deletion with at least three
		/// delete sounds, and a second later the seed is destroyed, while a flower fills none of
		/// the harvest slots.
		/// </summary>
		[Fact]
		public void MowerFollowsTheDragAndCutsThePlantsAndSeedsItPasses()
		{
			StartGarden();
			var seed = FromBar<Seed>("FlowerSeed", -3.5f);
			var mower = FromBar<MowingMachine>("Mower", -1f);
			var sprite = mower.GetComponent<SpriteRenderer>();
			Commands.Drag(mower.gameObject, new Vector2(1.5f, mower.transform.position.y));
			Assert.True(sprite.flipX);
			Assert.Equal("mower_left", sprite.sprite.name);
			Assert.Contains("mower_drive", AudioSource.Played);
			Assert.False(mower.GetComponent<Animator>().GetBool("dragdrop"));
			Commands.Drag(mower.gameObject, new Vector2(-6f, -1.6f));
			Assert.False(sprite.flipX);
			Assert.False(Commands.Find("Garden/Lawn/Plant1").GetComponent<SpriteRenderer>().enabled);
			Assert.True(Commands.Find("Garden/Lawn/Plant0").GetComponent<SpriteRenderer>().enabled);
			Assert.True(seed.GetComponent<Animator>().GetBool("delete"));
			Assert.True(Count("outside_lawnmower_delete") >= 3);
			Engine.Run(1);
			Assert.True(seed == null);
			Assert.False(Commands.Find("Garden/Lawn/Plant1").GetComponent<SpriteRenderer>().enabled);
			Assert.All(mower.FillElements, f => Assert.False(f.activeSelf));
		}

		/// <summary>
		/// Three ripe crops at x = -1.5, -0.3 and 0.7 with a mower starting at -8.3: driving to
		/// -2.3 passes only the first and fills one slot, and driving on to 1.2 passes the other
		/// two. Once full, the particles show, the bar is emptied within 3.2 seconds with a
		/// confirmation particle under the mower, and that particle is gone a second later.
		/// </summary>
		[Fact]
		public void HarvestBarFillsWithEachRipeCropAndCelebratesWhenFull()
		{
			StartGarden();
			var mower = FromBar<MowingMachine>("Mower", -8.3f);
			var can = FromBar<WateringCan>("WateringCan", -7.2f);
			// far enough apart that the can, let go beside a crop, is not under the crop before (drawn over it)
			var crops = new[] { -1.5f, -0.3f, 0.7f }.Select(x => RipeSeed("CropSeedIcon(Clone)", can, x)).ToList();
			Assert.All(mower.FillElements, f => Assert.False(f.activeSelf));
			Commands.Drag(mower.gameObject, new Vector2(-2.3f, mower.transform.position.y));
			Assert.Equal(1, mower.FillElements.Count(f => f.activeSelf));
			Commands.Drag(mower.gameObject, new Vector2(1.2f, mower.transform.position.y));
			Assert.All(mower.FillElements, f => Assert.True(f.activeSelf));
			Assert.All(mower.particles, p => Assert.True(p.gameObject.activeInHierarchy));
			Engine.Run(3.2f);
			Assert.All(mower.FillElements, f => Assert.False(f.activeSelf));
			Assert.Contains(mower.GetComponentsInChildren<ParticleSystem>(), p => p.name.StartsWith(garden.Config.ConfirmationParticle.name));
			Engine.Run(1);
			Assert.DoesNotContain(mower.GetComponentsInChildren<ParticleSystem>(), p => p.name.StartsWith(garden.Config.ConfirmationParticle.name));
		}

		[Fact]
		public void ShovelBuildsTheSandHillUpAndWaterWashesItAway()
		{
			StartGarden();
			var can = FromBar<WateringCan>("WateringCan", -7.5f);
			var hill = FromBar<SandHill>("SandHill", -1f);
			// The sprite name takes 'a' or 'b' from the variant id, so variant 1 starts as
			// "sandhill_b_0"; any id other than 0 or 1 would throw here.
			Assert.Equal("sandhill_" + "ab"[hill.currentVariantId] + "_0", SpriteOf(hill));
			var shovel = FromBar<Shovel>("Shovel", -4f);
			// At most ten shovel strokes, stopping once the hill is at its highest step.
			for (int i = 0; i < 10 && !hill.IsMax; i++)
			{
				Commands.Drag(shovel.gameObject, (Vector2)hill.transform.position + new Vector2(0f, 0.3f));
				Engine.Run(0.3f);
			}
			Assert.True(hill.IsMax);
			// A full hill has the last collider height of the step table, 1.4, and the shovel is
			// parked on the hill's savePlaceForShovel.
			Assert.Equal(1.4f, hill.GetComponent<BoxCollider2D>().size.y, 3);
			Assert.Same(hill.savePlaceForShovel, shovel.transform.parent);
			Assert.Equal(1, Count("interaction_confirmation"));
			// The bar's SandHill count before melting; melting the hill must lower it by exactly
			// one.
			int before = Commands.Find("SandHill").GetComponent<ItemUI>().NumberOfItems;

			// Water melts the hill into its "Melt" state and leaves a WaterPit in the level. A
			// second later the hill is destroyed and the shovel is back under the level, and three
			// seconds after that the pit is gone, which Commands.Find reports by throwing
			// ArgumentException.
			Water(can, hill.transform.position);
			Assert.True(hill.animator.GetCurrentAnimatorStateInfo(0).IsName("Melt"));
			Assert.NotNull(garden.transform.Find("WaterPit(Clone)"));
			Engine.Run(1);
			Assert.True(hill == null);
			Assert.Same(garden.transform, shovel.transform.parent);
			Assert.Equal(before - 1, Commands.Find("SandHill").GetComponent<ItemUI>().NumberOfItems);
			Engine.Run(3);
			Assert.Throws<System.ArgumentException>(() => Commands.Find("WaterPit(Clone)"));
		}

		[Fact]
		public void WateredSandSproutsPlantsUpToItsLimit()
		{
			StartGarden();
			// A fixed seed makes the sprouting repeat the same way on every run.
			Random.InitState(3);
			var sand = Commands.Find("Sand").GetComponent<Sand>();
			var can = FromBar<WateringCan>("WateringCan", -7.5f);
			// Aim alternates between the sand's position and one unit to its right, with at most
			// 200 pours, stopping when maxObjects plants have sprouted.
			for (int i = 0; i < 200 && sand.createdObjects.Count < sand.maxObjects; i++) Water(can, sand.transform.position + new Vector3(i % 2 == 0 ? 0f : 1f, 0f, 0f));
			Assert.Equal(sand.maxObjects, sand.createdObjects.Count);
			// Every sprouted object sits inside one of the sand's colliders and carries a Plant
			// component.
			Assert.All(sand.createdObjects, s => Assert.Contains(sand.GetComponentsInChildren<Collider2D>(), c => c.OverlapPoint(s.transform.position)));
			Assert.All(sand.createdObjects, s => Assert.NotNull(s.GetComponent<Plant>()));
		}

		/// <summary>
		/// Dropping the molehill from the bar leaves no MoleHill object after two seconds, but a
		/// Hill(Clone) under the level at the drop x and below y = -1, playing its "Mole" state.
		/// </summary>
		[Fact]
		public void MoleHillLeavesAHillWhereItLands()
		{
			StartGarden();
			Commands.Drag(Commands.Find("MoleHill"), new Vector2(-1f, 0.5f));
			Engine.Run(2);
			Assert.Empty(Object.FindObjectsOfType<MoleHill>());
			var hill = garden.transform.Find("Hill(Clone)");
			Assert.Equal(-1f, hill.position.x, 2);
			Assert.True(hill.position.y < -1f);
			Assert.True(hill.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Mole"));
		}

		/// <summary>
		/// Dragging the bush to (-3.8, -0.2) trims it into exactly one motive and leaves no
		/// Scissors behind. Six more drags hide every leaf but still show only one motive and play
		/// "bush_motive_complete" once. After 5.5 seconds the leaves are back, the motive is hidden
		/// and "bush_rebuild" has played.
		/// </summary>
		[Fact]
		public void ScissorsTrimTheBushIntoAMotiveOnceAndItRegrows()
		{
			StartGarden();
			var bush = Commands.Find("Bush").GetComponent<Bush>();
			var leaves = Child(bush, "Leaves").transform;
			Commands.Drag(bush.gameObject, new Vector2(-3.8f, -0.2f));
			Assert.Equal(1, bush.Motives.Cast<Transform>().Count(m => m.gameObject.activeSelf));
			Assert.Empty(Object.FindObjectsOfType<Scissors>());
			for (int i = 0; i < 6; i++) Commands.Drag(bush.gameObject, new Vector2(-3.8f, -0.2f));
			Assert.All(leaves.Cast<Transform>(), l => Assert.False(l.gameObject.activeSelf));
			Assert.Equal(1, bush.Motives.Cast<Transform>().Count(m => m.gameObject.activeSelf));
			Assert.Equal(1, Count("bush_motive_complete"));
			Assert.Empty(Engine.Errors);
			Engine.Run(5.5f);
			Assert.All(leaves.Cast<Transform>(), l => Assert.True(l.gameObject.activeSelf));
			Assert.All(bush.Motives.Cast<Transform>(), m => Assert.False(m.gameObject.activeSelf));
			Assert.Contains("bush_rebuild", AudioSource.Played);
		}

		[Fact]
		public void ScissorsWithoutABushAreUsedUpOnRelease()
		{
			StartGarden();
			// Scissors made from the bush's Prefab and released away from any bush are destroyed
			// within 0.1 second without logging errors.
			var scissors = Object.Instantiate(Commands.Find("Bush").GetComponent<Bush>().Prefab, garden.transform);
			scissors.transform.position = new Vector3(1f, 0.5f, 0f);
			Commands.Drag(scissors.gameObject, new Vector2(2f, 0.5f));
			Engine.Run(0.1f);
			Assert.True(scissors == null);
			Assert.Empty(Engine.Errors);
		}

		[Fact]
		public void TopiaryPiecesFlyOffUnderTheScissorsAndComeBack()
		{
			StartGarden();
			var topiary = Commands.Find("Topiary").GetComponent<Bush>();
			var pieces = topiary.Elements.Cast<Transform>().ToList();
			// Eight scissor drags knock at least one piece below y = 0.3 and show one motive,
			// while the topiary's collider stays on; after six seconds every piece is active and
			// back at y = 1.1, and no motive is shown.
			for (int i = 0; i < 8; i++) Commands.Drag(topiary.gameObject, new Vector2(4.8f, 0.9f));
			Assert.True(topiary.GetComponent<BoxCollider2D>().enabled);
			Assert.Contains(pieces, p => p.position.y < 0.3f);
			Assert.Equal(1, topiary.Motives.Cast<Transform>().Count(m => m.gameObject.activeSelf));
			Engine.Run(6);
			Assert.All(pieces, p => Assert.True(p.gameObject.activeSelf));
			Assert.All(pieces, p => Assert.Equal(1.1f, p.position.y, 2));
			Assert.All(topiary.Motives.Cast<Transform>(), m => Assert.False(m.gameObject.activeSelf));
		}

		[Fact]
		public void BushWigglesWhileItsLevelIsActive()
		{
			// Starts from the start screen rather than StartGarden, so the wiggle can be counted
			// while the garden is the active level. Within 10 more seconds it plays exactly once
			// more, and none plays after the house becomes active.
			Program.Start();
			Commands.Execute("tap ButtonPlay");
			Engine.Run(2.5f);
			Assert.Contains("bush_wiggle", AudioSource.Played);
			int wiggles = Count("bush_wiggle");
			Engine.Run(10);
			Assert.Equal(wiggles + 1, Count("bush_wiggle"));
			Commands.Execute("tap HouseDoor");
			Engine.Run(4);
			Assert.Equal(wiggles + 1, Count("bush_wiggle"));
		}

		/// <summary>
		/// A tap puts the caterpillar into "Tab", plays its idle sound and shows a hint icon for
		/// the bar's active food type. Two feedings at (-4.5, -3.2) are needed: the first makes it
		/// fat and marks its tutorial used, the second turns it into the butterfly. Two seconds
		/// later the butterfly is flying with the looping "butterfly_fly" clip; one second after
		/// that the sound has stopped and the caterpillar is back and thin.
		/// </summary>
		[Fact]
		public void CaterpillarTappedAndFedTwiceBecomesAButterflyAndReturns()
		{
			StartGarden();
			var caterpillar = Commands.Find("Caterpillar").GetComponent<Caterpillar>();
			Commands.Tap(caterpillar.gameObject);
			Assert.True(caterpillar.Animator.GetCurrentAnimatorStateInfo(0).IsName("Tab"));
			Assert.Contains("caterpillar_idle", AudioSource.Played);
			var food = Commands.Find("Essen").GetComponentInChildren<FoodUI>();
			Assert.Equal("hint_" + food.ItemContext.FoodTypes[food.ActiveFood].MyType, caterpillar.Tutorial.Icon.sprite.name);
			Engine.Run(1);
			Commands.Drag(Commands.Find("Essen"), new Vector2(-4.5f, -3.2f));
			Engine.Run(1.5f);
			Assert.True(caterpillar.IsFat);
			Assert.True(caterpillar.GetComponent<TutorialManager>().IsUsed(TutorialConfig.TutorialType.Freddy_Caterpillar_Lounge));
			Commands.Drag(Commands.Find("Essen"), new Vector2(-4.5f, -3.2f));
			Engine.Run(1.5f);
			Assert.False(caterpillar.CaterpillarObject.activeSelf);
			Assert.True(caterpillar.Buttlerfly.activeSelf);
			Assert.Contains("caterpillar_metamorphose", AudioSource.Played);
			var sound = caterpillar.GetComponent<AudioSource>();
			Engine.Run(2);
			Assert.True(sound.isPlaying && sound.loop && sound.clip.name == "butterfly_fly");
			Engine.Run(1);
			Assert.False(sound.isPlaying);
			Assert.True(caterpillar.CaterpillarObject.activeSelf);
			Assert.False(caterpillar.IsFat);
			Assert.False(caterpillar.Buttlerfly.activeSelf);
		}

		[Fact]
		public void CloudsDriftAndATappedCloudShowsAnAnimal()
		{
			StartGarden();
			var sky = Commands.Find("Garden/Sky").GetComponent<CloudGenerator>();
			Assert.Equal(3, sky.Clouds.Count);
			var x = sky.Clouds.Select(c => c.transform.position.x).ToList();
			Engine.Run(2);
			// After two seconds each cloud has either moved right or jumped left by more than 10
			// units, which the check accepts as wrapping around.
			Assert.All(sky.Clouds.Select((c, i) => c.transform.position.x - x[i]), d => Assert.True(d > 0f || d < -10f));
			// Picks a cloud more than 2 units from both x = 6 and x = -4 before tapping it. The
			// tapped cloud switches to a sprite from Config.CloudAnimals, plays its sound and gets
			// a CloudParticle child.
			var cloud = sky.Clouds.First(c => Mathf.Abs(c.transform.position.x - 6f) > 2f && Mathf.Abs(c.transform.position.x + 4f) > 2f);
			Commands.Tap(cloud.gameObject);
			Assert.Contains(cloud.GetComponent<SpriteRenderer>().sprite, sky.Config.CloudAnimals);
			Assert.Contains("outside_clouds_tab", AudioSource.Played);
			Assert.NotNull(cloud.transform.Find("CloudParticle(Clone)"));
		}

		/// <summary>
		/// SetSprite(1) shows "stone_1"; SetSprite(3) is refused, so both the sprite and
		/// GetCurrentSpriteId stay at 1.
		/// </summary>
		[Fact]
		public void StoneShowsOneOfItsSpritesAndKeepsItForAWrongId()
		{
			StartGarden();
			var stone = Commands.Find("Garden/Stone").GetComponent<RndSprite>();
			Assert.StartsWith("stone_", SpriteOf(stone));
			stone.SetSprite(1);
			Assert.Equal("stone_1", SpriteOf(stone));
			stone.SetSprite(3);
			Assert.Equal("stone_1", SpriteOf(stone));
			Assert.Equal(1, stone.GetCurrentSpriteId());
		}
	}
}
