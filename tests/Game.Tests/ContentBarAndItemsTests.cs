/*
 * Drives the content bar end to end through the test engine. Each test opens the bar on a chosen
 * floor with OpenBarIn, then taps slots or drags items out with Commands and UIInput, and advances
 * time with Engine.Run or Engine.Step before asserting on slots, placed clones, animators, icon
 * materials and the sounds played. The helpers at the top are shared by every test. DragOutAndBack
 * feeds the UI drag events and the raw Input stream frame by frame, so the bar sees a finger leave
 * it and return. The assertions rely on the fixed contents of each floor, such as the four kitchen
 * slots and their stock limits.
 */
using System.Linq;
using Player;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	/// <summary>Jobs D1-D13: the content bar, its slots and the items dragged from it into the rooms.</summary>
	public class ContentBarAndItemsTests : GameTest
	{
		/// <summary>Starts the player and goes into the house (the Kitchen), floors up, and opens the bar.</summary>
		static ContentBar OpenBarIn(int floorsUp = 0)
		{
			// Floor plays from the start screen through the garden into the house, so every test
			// here begins from a full game start; the bar then needs one second of engine time
			// after the tap before it reports itself expanded.
			Floor(floorsUp);
			Commands.Execute("tap ContentBarButton");
			Engine.Run(1);
			// The bar is read back through the UI manager singleton rather than found by name,
			// giving callers the component whose IsExpand and ContentItemBar they assert on.
			return Singleton<UIManager>.Instance.InGameUI.ContentBar;
		}

		/// <summary>
		/// GetComponentInChildren also checks the named object itself, so this finds slot
		/// components such as FoodUI whether they sit on the slot or below it.
		/// </summary>
		static T Slot<T>(string name) where T : Component { return Commands.Find(name).GetComponentInChildren<T>(); }
		static GameObject Placed(string name) { return Commands.Find(name); }

		/// <summary>Drags the object onto Freddy, wherever he walks.</summary>
		static void DragOntoFreddy(string name)
		{
			// The target is Freddy's position at the moment of the call, half a world unit higher,
			// so the drop lands on him after he has walked; he is not tracked while the drag runs.
			Commands.Drag(Commands.Find(name), (Vector2)Freddy.transform.position + new Vector2(0f, 0.5f));
		}

		/// <summary>One finger drags the slot up out of the bar and back down onto it, and lets go there.</summary>
		static void DragOutAndBack(string name)
		{
			var slot = Commands.Find(name);
			// The slot's own screen point is both the start and the end of the drag, so the finger
			// comes back exactly where it began.
			var from = UIInput.ScreenPoint(slot);
			UIInput.BeginDrag(slot, from);
			// Three frames: on the slot, 500 screen pixels above it, and back on it; each point
			// goes both to the UI as a drag and to Input as a pressed finger, with one engine step
			// each, so the bar sees the finger leave and then return.
			foreach (var p in new[] { from, from + new Vector2(0f, 500f), from })
			{
				UIInput.Drag(slot, p);
				Input.Feed(p, true);
				Engine.Step();
			}
			// Ending the drag over the slot and releasing the finger there is what the bar treats
			// as a drop back onto itself.
			UIInput.EndDrag(slot, from);
			Input.Feed(from, false);
			while (Input.HasPendingInput) Engine.Step();
			// One more step after the queued input is drained lets the release take effect before
			// the caller asserts.
			Engine.Step();
		}

		[Fact]
		public void D1_BarButtonSlidesTheBarAndTheCameraOpenAndClosed()
		{
			var bar = OpenBarIn();
			Assert.True(bar.IsExpand);
			// With the bar open the camera drops by the bar height times ten over the screen
			// height; for example a 200 pixel bar on a 1000 pixel screen gives y -2, compared to
			// two decimals.
			Assert.Equal(-Scenes.BarHeight * 10f / Screen.height, Camera.main.transform.position.y, 2);
			Assert.True(Commands.Find("ContentBarButton/Hammer").GetComponent<Animator>().GetBool("open"));
			Assert.Contains("bar_show", AudioSource.Played);

			// A second tap on the same button closes the bar again, so the one button toggles it.
			Commands.Execute("tap ContentBarButton");
			Engine.Run(1);
			Assert.False(bar.IsExpand);
			Assert.Equal(0f, Camera.main.transform.position.y, 2);
			Assert.False(Commands.Find("ContentBarButton").GetComponent<Animator>().GetBool("open"));
			Assert.Contains("bar_hide", AudioSource.Played);
		}

		[Fact]
		public void D2_BarHoldsASlotPerItemOfTheLevelAndSwapsThemWithTheRoom()
		{
			var bar = OpenBarIn();
			var content = bar.ContentItemBar.GetComponent<ScrollRect>().content;
			// Active joins with commas the names of the scroll content's children that are
			// themselves active, in hierarchy order, so each check covers both which slots show
			// and their order.
			string Active() => string.Join(",", Enumerable.Range(0, content.childCount).Select(content.GetChild).Where(t => t.gameObject.activeSelf).Select(t => t.name));
			Assert.Equal("Essen,Trinken,Kuchen,Stempel", Active());
			// The food slot may start on any of three foods, so its sprite is checked against that
			// set.
			Assert.Contains(Slot<FoodUI>("Essen").GetComponent<Image>().sprite.name, new[] { "Apple", "Peperoni", "Fisch" });
			Assert.True(Commands.Find("Trinken").transform.position.x > Commands.Find("Essen").transform.position.x);

			// Going up a floor swaps the set: Stempel stays while the kitchen-only slots give way
			// to Pinsel and Murmel; three seconds cover the floor change.
			Commands.Execute("tap ButtonUp");
			Engine.Run(3);
			Assert.Equal("Stempel,Pinsel,Murmel", Active());
		}

		[Fact]
		public void D3_D7_FoodDraggedFromTheBarGoesOnTheTableAndTheSlotShowsTheNextFood()
		{
			OpenBarIn();
			var slot = Slot<FoodUI>("Essen");
			// The food type is captured before the drag because the slot moves on to another food
			// once its item is placed.
			var shown = slot.ItemContext.ActiveType;
			// The drop is at world 2, -1.5, but the food is asserted at y -1.4: it ends a tenth
			// higher, on the table named Tisch.
			Commands.Execute("drag Essen 2 -1.5");
			Engine.Run(1);

			var food = Placed("Essen(Clone)").GetComponent<Food>();
			Assert.Equal(shown, food.MyFoodType);
			Assert.True(food.IsOnTable);
			Assert.Equal(new Vector2(2f, -1.4f), (Vector2)food.transform.position);
			Assert.Equal("Tisch", food.GetTableObjectName());
			Assert.NotEqual(shown, slot.ItemContext.ActiveType);
			Assert.Contains("drag", AudioSource.Played);
			Assert.Contains("drop", AudioSource.Played);
			DragOntoFreddy("Essen(Clone)");   // eaten with the taste of its own type, not of the food the slot shows now
			Engine.Run(0.2f);
			// The expected ReactAnim comes from the table 2, 1, 3 indexed by the numeric taste of
			// the captured type; for example a taste of value 0 expects 2 and a value of 2 expects
			// 3.
			Assert.Equal(new[] { 2, 1, 3 }[(int)slot.ItemContext.FoodTypes.First(t => t.MyType == shown).Taste], Freddy.Animator.GetInteger("ReactAnim"));
		}

		[Fact]
		public void D3_TheItemIsMadeWhenTheFingerLeavesTheBarAndLetGoOnTheBarNothingIsMade()
		{
			OpenBarIn();
			var slot = Commands.Find("Essen");
			var from = UIInput.ScreenPoint(slot);
			UIInput.BeginDrag(slot, from);
			// A move of 300 pixels right and 100 up stays over the bar, so only the icon copy
			// follows the finger and no Food exists yet.
			UIInput.Drag(slot, from + new Vector2(300f, 100f));
			Engine.Step();
			Assert.Empty(Object.FindObjectsOfType<Food>());   // still over the bar: only the icon moves, under the finger
			// The icon clone sits under a parent of the same name, and its world position must
			// equal the finger point converted by the main camera.
			Assert.Equal((Vector2)Camera.main.ScreenToWorldPoint(from + new Vector2(300f, 100f)), (Vector2)Commands.Find("EssenIcon(Clone)/EssenIcon(Clone)").transform.position);
			// Raising the finger to 400 pixels above the start leaves the bar, and exactly one
			// Food is made on that step.
			UIInput.Drag(slot, from + new Vector2(300f, 400f));
			Engine.Step();
			Assert.Single(Object.FindObjectsOfType<Food>());
			UIInput.EndDrag(slot, from + new Vector2(300f, 400f));
			Engine.Run(1);

			// This drag moves three world units sideways and 0.3 up, still on the bar, so letting
			// go makes nothing: one Food remains and the slot still counts one unit out.
			Commands.Drag(slot, (Vector2)slot.transform.position + new Vector2(3f, 0.3f));
			Assert.Single(Object.FindObjectsOfType<Food>());
			Assert.Equal(1, slot.GetComponent<ItemUI>().NumberOfItems);
		}

		[Fact]
		public void D3_ATutorialItemMarksOnlyTheItemOfItsOwnDragAndLetGoOverTheBarGivesItsUnitBack()
		{
			OpenBarIn();
			var slot = Commands.Find("Essen");
			var item = slot.GetComponent<ItemUI>();
			// The slot's config is changed in place so that ending a drag completes the kitchen
			// food tutorial, which is the step watched here.
			item.ItemConfig.completesTutorial = new ItemConfig.CompletTutorial { tutorialType = TutorialConfig.TutorialType.Freddy_Kitchen_Food, triggerEvent = ItemConfig.CompletTutorial.CompleteOnEvent.DRAG_END };
			var from = UIInput.ScreenPoint(slot);
			UIInput.BeginDrag(slot, from);
			UIInput.EndDrag(slot, from);   // let go over the bar: nothing was made, nothing to mark
			// NumberOfItems counts the units out of the bar; zero shows the empty drag took none.
			Assert.Equal(0, item.NumberOfItems);

			Commands.Execute("drag Essen 2 -1.5");
			Engine.Run(1);
			// A later empty drag must not add a second TutorialElement to the food already on the
			// table.
			UIInput.BeginDrag(slot, from);
			UIInput.EndDrag(slot, from);
			Assert.Single(Placed("Essen(Clone)").GetComponents<TutorialElement>());   // marked by its own drag only
		}

		[Fact]
		public void D4_StockRunsOutAtTheLimitComesBackWhenEatenAndIsRestoredWithTheRoom()
		{
			OpenBarIn();
			var slot = Commands.Find("Essen").GetComponent<ItemUI>();
			// Three foods are placed at x 1, 2 and 3 along the table line.
			for (int i = 0; i < 3; i++) { Commands.Execute("drag Essen " + (1 + i) + " -1.5"); Engine.Run(1); }
			Assert.Equal(3, slot.NumberOfItems);
			// At the limit the icon material's _LerpValue is 0; once a unit comes back it reads 1.
			Assert.Equal(0f, slot.GetComponentInChildren<Image>().material.GetFloat("_LerpValue"));
			// A fourth drag at the limit makes nothing, so three Food objects remain.
			Commands.Execute("drag Essen 0 -1.5");
			Engine.Run(1);
			Assert.Equal(3, Object.FindObjectsOfType<Food>().Length);

			// Eating one food gives its unit back, taking the count from 3 to 2.
			DragOntoFreddy("Essen(Clone)");
			Engine.Run(1);
			Assert.Equal(2, slot.NumberOfItems);
			Assert.Equal(1f, slot.GetComponentInChildren<Image>().material.GetFloat("_LerpValue"));

			// Leaving for the garden and coming back rebuilds the kitchen; both the two foods on
			// the table and the count of two must carry over.
			Commands.Execute("tap GardenDoor");
			Engine.Run(3);
			Commands.Execute("tap HouseDoor");
			Engine.Run(3);
			Assert.Equal(2, Object.FindObjectsOfType<Food>().Count(f => f.IsOnTable));
			Assert.Equal(2, Commands.Find("Essen").GetComponent<ItemUI>().NumberOfItems);
		}

		[Fact]
		public void D4_D13_AMarbleDroppedBackOnTheBarGivesItsUnitBack()
		{
			OpenBarIn(1);
			var slot = Commands.Find("Murmel").GetComponent<ItemUI>();
			// Each round trip makes a marble and takes it back, so after three neither units are
			// out nor any Marble exists.
			for (int i = 0; i < 3; i++) DragOutAndBack("Murmel");
			Assert.Equal(0, slot.NumberOfItems);
			Assert.Empty(Object.FindObjectsOfType<Marble>());
			// A marble dropped into the machine at world 0, 12 runs through within 3.5 seconds;
			// afterwards nothing is out and every image in the slot reads _LerpValue 1.
			Commands.Execute("drag Murmel 0 12");
			Engine.Run(3.5f);
			Assert.Equal(0, slot.NumberOfItems);
			Assert.All(slot.GetComponentsInChildren<Image>(), i => Assert.Equal(1f, i.material.GetFloat("_LerpValue")));
		}

		[Fact]
		public void D5_ATapOnASlotShowsTheNextVariantAndTellsTheListeners()
		{
			OpenBarIn();
			var food = Slot<FoodUI>("Essen");
			int changed = 0;
			// The handler only counts calls; the test needs at least one, not an exact number.
			food.OnPostClickOrItemSpriteChanged += () => changed++;
			var before = food.ItemContext.ActiveFood;
			Commands.Execute("tap Essen/EssenIcon(Clone)");
			// ActiveFood steps through three foods and wraps, so from 2 a tap goes back to 0.
			Assert.Equal((before + 1) % 3, food.ItemContext.ActiveFood);
			Assert.Equal(food.ItemContext.FoodTypes[food.ItemContext.ActiveFood].Sprite, food.GetComponent<Image>().sprite);
			Assert.True(changed > 0);

			var drink = Slot<DrinkUI>("Trinken");
			Assert.Equal("Saft", drink.GetComponent<Image>().sprite.name);   // Init moves on once: the second cup first
			Commands.Execute("tap Trinken/TrinkenIcon(Clone)");
			Assert.Equal("Milch", drink.GetComponent<Image>().sprite.name);
			// GetPrefab follows the shown cup, so the next drink dragged out matches the sprite.
			Assert.Equal("Milch", drink.GetPrefab().name);
			Assert.Equal("Kuchen2", Slot<CakeUI>("Kuchen").MyContext.ActiveSprite.name);   // the cake of its slot index

			Commands.Execute("tap ButtonUp");
			Engine.Run(3);
			var brush = Slot<BrushUI>("Pinsel");
			var colour = brush.Color.ActiveColor;
			// The slot must not start on the colour the wall already has.
			Assert.NotEqual(Commands.Find("Wand").GetComponent<SpriteRenderer>().color, colour);
			Commands.Execute("tap Pinsel/PinselIcon(Clone)");
			Assert.NotEqual(colour, brush.Color.ActiveColor);
			// The brush tip takes the new active colour.
			Assert.Equal(brush.Color.ActiveColor, brush.BrushTop.color);
			var marble = Slot<MarbleUI>("Murmel");
			var sprite = marble.Target.sprite;
			Commands.Execute("tap Murmel/MurmelIcon(Clone)");
			Assert.NotEqual(sprite, marble.Target.sprite);
			// ActiveIndex is the position of the shown sprite in MarbleSprites.
			Assert.Equal(marble.MarbleSprites.IndexOf(marble.Target.sprite), marble.MyContext.ActiveIndex);

			Commands.Execute("tap ButtonUp");
			Engine.Run(3);
			var bath = Slot<BadezusatzUI>("Badezusatz");
			int variant = bath.variantsConfig.selectedVariant;
			Commands.Execute("tap Badezusatz/BadezusatzIcon(Clone)");
			// The additive has two variants, so 1 - variant flips 0 to 1 and 1 to 0.
			Assert.Equal(1 - variant, bath.variantsConfig.selectedVariant);
			var toy = Slot<MultiElementUi>("Spielzeug");
			var toyPrefab = toy.GetPrefab();
			Commands.Execute("tap Spielzeug/SpielzeugIcon(Clone)");
			Assert.NotEqual(toyPrefab, toy.GetPrefab());
		}

		[Fact]
		public void D6_MarbleSlotPlaysARandomIdleWhileInStockAndStopsWhenOut()
		{
			OpenBarIn(1);
			var animator = Slot<Animator>("Murmel");
			// Plays steps the engine frame by frame for up to the given seconds and returns true
			// as soon as the animator's state no longer starts with Idle.
			bool Plays(float seconds)
			{
				for (float t = 0; t < seconds; t += Time.deltaTime)
				{
					Engine.Step();
					if (!animator.Describe().StartsWith("state=Idle")) return true;
				}
				return false;
			}
			// With stock left, an animation other than Idle must start within 4.5 seconds.
			Assert.True(Plays(4.5f));

			for (int i = 0; i < 3; i++) Commands.Execute("drag Murmel 0 12");   // three marbles running: out of stock
			Engine.Step();
			Assert.StartsWith("state=Idle", animator.Describe());   // "Reset"
			Engine.Run(3.5f);   // the marbles are through: back in stock, the idle loop starts again
			Assert.True(Plays(4.5f));
		}

		[Fact]
		public void D8_DrinkDroppedOnFreddyIsDrunkAndTheSlotShowsTheNextCup()
		{
			OpenBarIn();
			var drink = Slot<DrinkUI>("Trinken");
			int changed = 0;
			drink.OnPostClickOrItemSpriteChanged += () => changed++;
			// The slot itself is dragged onto Freddy; the cup it makes is named after the current
			// drink, here Saft.
			DragOntoFreddy("Trinken");
			Engine.Run(0.3f);
			var cup = Placed("Saft(Clone)");
			Assert.StartsWith("state=drink", cup.GetComponent<Animator>().Describe());
			Assert.Equal((Vector2)Freddy.GetOffset("DrinkCenter"), (Vector2)cup.transform.position);   // Freddy faces the front

			Engine.Run(2);
			// Commands.Find throws ArgumentException for a name it cannot find, which is how the
			// test shows the cup is gone after drinking.
			Assert.Throws<System.ArgumentException>(() => Commands.Find("Saft(Clone)"));
			Assert.Equal("Milch", drink.GetComponent<Image>().sprite.name);
			Assert.Equal(1, changed);   // the change event of the cup the slot moved on to (the drink hint follows it)
			// Once drunk the unit is back, so nothing is counted out.
			Assert.Equal(0, Commands.Find("Trinken").GetComponent<ItemUI>().NumberOfItems);
		}

		[Fact]
		public void D9_D10_BathAdditiveDropsIntoTheTubTintsTheWaterAndFadesBack()
		{
			OpenBarIn(2);
			var water = Commands.Find("Badewanne/Wasser").GetComponent<SpriteRenderer>();
			// The clear colour is kept to compare against after the tint fades.
			var clear = water.color;
			var variant = Slot<BadezusatzUI>("Badezusatz").variantsConfig;
			// The water takes the RGB of the selected variant's colour but keeps its own alpha.
			var colour = variant.variants[variant.selectedVariant].color;
			Commands.Execute("drag Badezusatz -3 24");
			Engine.Run(2);

			var item = Commands.Find("Badezusatz(Clone)");
			Assert.Equal("TubWater", item.transform.parent.name);   // over the bathroom's anchor into the water
			Assert.Equal(variant.variants[variant.selectedVariant].sprite, item.GetComponent<SpriteRenderer>().sprite);
			Assert.StartsWith("state=Placed", item.GetComponent<Animator>().Describe());
			Assert.Equal(new Color(colour.r, colour.g, colour.b, clear.a), water.color);
			Assert.Contains("Badezusatz_platsch", AudioSource.Played);
			Assert.Contains(variant.variants[variant.selectedVariant].sprite.name + "_blubb", AudioSource.Played);
			// With this one additive out the slot already reads 0, that is, at its limit.
			Assert.Equal(0f, Commands.Find("Badezusatz").GetComponentInChildren<Image>().material.GetFloat("_LerpValue"));

			Engine.Run(4);   // gone 5 s after landing: the slot is free again
			Assert.Throws<System.ArgumentException>(() => Commands.Find("Badezusatz(Clone)"));
			Assert.Equal(0, Commands.Find("Badezusatz").GetComponent<ItemUI>().NumberOfItems);
			// Within a further eight seconds the water is back to its clear colour.
			Engine.Run(8);
			Assert.Equal(clear, water.color);
		}

		[Fact]
		public void D5_D9_TheDraggedBathAdditiveShowsTheVariantOfItsSlot()
		{
			OpenBarIn(2);
			var slot = Commands.Find("Badezusatz");
			var variant = slot.GetComponentInChildren<BadezusatzUI>().variantsConfig;
			// Only BeginDrag is sent, so the icon copy exists without an item being made.
			UIInput.BeginDrag(slot, UIInput.ScreenPoint(slot));
			var copy = Commands.Find("BadezusatzIcon(Clone)/BadezusatzIcon(Clone)").GetComponent<Image>();
			Assert.Equal(variant.variants[variant.selectedVariant].sprite, copy.sprite);
		}

		[Fact]
		public void D10_AConsumableWithoutAnAnimatorIsSetUpAndLandsInTheTub()
		{
			OpenBarIn(2);
			var slot = Commands.Find("Badezusatz").GetComponent<ItemUI>();
			// Clearing the member named animator on the prefab makes every clone lack it;
			// placement must still link the item to its slot and parent it under TubWater.
			slot.ItemConfig.Prefab.GetComponent<ItemConsumable>().Set("animator", null);
			Commands.Execute("drag Badezusatz -3 24");
			Engine.Run(2);
			var item = Placed("Badezusatz(Clone)").GetComponent<ItemConsumable>();
			Assert.Same(slot, item.MyUIItem);
			Assert.Equal("TubWater", item.transform.parent.name);
		}

		[Fact]
		public void D10_BathToyLandsSplashesIsGoneAfterFiveSecondsAndTheSlotMovesOn()
		{
			OpenBarIn(2);
			var toy = Slot<MultiElementUi>("Spielzeug");
			var prefab = toy.GetPrefab();
			Commands.Execute("drag Spielzeug -4 24");
			Engine.Run(1);
			var item = Placed(prefab.name + "(Clone)");
			// Dropped at y 24, the toy settles at about 23, compared to zero decimals.
			Assert.Equal(23f, item.transform.position.y, 0);
			Assert.True(item.GetComponent<ItemConsumable>().DisableInput);
			Assert.StartsWith("state=Placed", item.GetComponent<Animator>().Describe());
			Assert.Contains(prefab.name + "_platsch", AudioSource.Played);
			// The slot moves on to another toy prefab as soon as one is placed.
			Assert.NotEqual(prefab, toy.GetPrefab());
			Engine.Run(5);
			// Six seconds after the drop the clone is gone.
			Assert.Throws<System.ArgumentException>(() => Placed(prefab.name + "(Clone)"));
		}

		[Fact]
		public void D11_CakeRidesTheConveyorIsDecoratedAndTheGripperTakesItAtTheEnd()
		{
			OpenBarIn();
			// Dropping at the world origin puts the cake on the band at its first station, held in
			// state1.
			Commands.Execute("drag Kuchen 0 0");
			Engine.Run(1);
			var cake = Placed("Kuchen(Clone)").GetComponent<Cake>();
			var band = Commands.Find("Kuchenband").GetComponent<Treadmill>();
			Assert.Same(cake, band.state1);
			Assert.Equal(Commands.Find("Station1").transform.position, cake.transform.position);
			Assert.True(cake.DisableInput);

			// Each round taps a pot, then the band, and two seconds let the cake move one station
			// on; four rounds take it from Station1 to Station5 with all four toppings.
			string[] pots = { "Kanne", "Sahnespender", "Dekospender", "Streuselspender" };
			foreach (var pot in pots)
			{
				Commands.Execute("tap " + pot);
				Commands.Execute("tap Kuchenband");
				Engine.Run(2);
			}
			Assert.Same(cake, band.state5);
			Assert.Equal(Commands.Find("Station5").transform.position, cake.transform.position);
			Assert.True(cake.KuchenGuss.enabled && cake.Sahne.enabled && cake.Dekoelement.enabled && cake.Streusel.enabled);
			// The glaze takes the colour of the band's Guss.
			Assert.Equal(band.Guss.color, cake.KuchenGuss.color);
			Assert.False(cake.DisableInput);

			// A second cake and four more band taps carry the first off the end.
			Commands.Execute("drag Kuchen 0 0");
			Engine.Run(1);
			for (int i = 0; i < 4; i++) { Commands.Execute("tap Kuchenband"); Engine.Run(2); }
			Assert.True(cake == null);   // taken away by the gripper arm
			// The last station is not left empty once the first cake is taken.
			Assert.NotNull(band.state5);
		}

		[Fact]
		public void D12_BrushPaintsTheWallInItsColourAndIsGone()
		{
			OpenBarIn(1);
			var slot = Slot<BrushUI>("Pinsel");
			var colour = slot.Color.ActiveColor;
			// The wall is painted at once, before any engine time has run.
			Commands.Execute("drag Pinsel 0 13");
			Assert.Equal(colour, Commands.Find("Wand").GetComponent<SpriteRenderer>().color);
			Assert.Contains("paint", AudioSource.Played);
			Assert.NotEqual(colour, slot.Color.ActiveColor);
			Engine.Run(2);
			// Two seconds later no Brush remains.
			Assert.Empty(Object.FindObjectsOfType<Brush>());

			colour = slot.Color.ActiveColor;   // the slot is free again: a second brush paints in the next colour
			Commands.Execute("drag Pinsel 0 13");
			Assert.Equal(colour, Commands.Find("Wand").GetComponent<SpriteRenderer>().color);
		}

		[Fact]
		public void D5_D12_ABrushWhoseOnlyColourIsTheWallsStillShowsIt()
		{
			OpenBarIn();
			var wall = Commands.Find("Wand").GetComponent<SpriteRenderer>().color;
			// The colour list on the icon prefab is cut down to the wall's colour alone before
			// going up, so the Pinsel slot is built from it.
			var colours = Scenes.Pinsel.PrefabIcon.GetComponent<BrushUI>().Color.Colors;
			colours.Clear();
			colours.Add(wall);
			Commands.Execute("tap ButtonUp");
			Engine.Run(3);
			var brush = Slot<BrushUI>("Pinsel");
			// With only the wall's colour to choose from, the slot still shows it on both its
			// colour and the brush tip.
			Assert.Equal(wall, brush.Color.ActiveColor);
			Assert.Equal(wall, brush.BrushTop.color);
		}

		[Fact]
		public void D13_MarbleRunsThroughTheMachineWithItsSoundAndTheSwitchesTurn()
		{
			OpenBarIn(1);
			var machine = Commands.Find("Murmelbahn").GetComponent<MarbleMachine>();
			// Tapping Weiche1 sets w1 and turns its animator to Rechts.
			Commands.Execute("tap Weiche1");
			Assert.True(machine.w1);
			Assert.StartsWith("state=Rechts", Commands.Find("Weiche1").GetComponent<Animator>().Describe());
			var slot = Slot<MarbleUI>("Murmel");
			var sprite = slot.MyContext.ActiveSprite;
			Commands.Execute("drag Murmel 0 12");
			Engine.Run(0.5f);

			// The marble runs inside a Murmelweg clone, whose animator state names the route
			// taken.
			var marble = Commands.Find("Murmelweg(Clone)/Murmel(Clone)").GetComponent<Marble>();
			Assert.True(marble.IsInMachine);
			Assert.Equal(sprite, marble.LeftSprite.sprite);
			Assert.NotEqual(sprite, slot.MyContext.ActiveSprite);
			Assert.Contains("murmel_rollt", AudioSource.Played);
			Engine.Run(0.3f);
			Commands.Execute("tap Weiche1");   // the marble is at the switch: it holds
			Assert.True(machine.w1);
			Engine.Run(0.4f);
			// With w1 set the run is Path_3; murmel_schiene has not played yet but has by the end
			// of the run.
			Assert.Equal("Path_3", Commands.Find("Murmelweg(Clone)").GetComponent<Animator>().CurrentStateName());
			Assert.DoesNotContain("murmel_schiene", AudioSource.Played);
			Engine.Run(3);
			Assert.True(marble == null);
			Assert.Contains("murmel_schiene", AudioSource.Played);
			Assert.Equal(0, Commands.Find("Murmel").GetComponent<ItemUI>().NumberOfItems);

			// With w1 cleared, a new marble is on Path_2 after 1.9 seconds.
			Commands.Execute("tap Weiche1");
			Assert.False(machine.w1);
			Commands.Execute("drag Murmel 0 12");
			Engine.Run(1.9f);
			Assert.Equal("Path_2", Commands.Find("Murmelweg(Clone)").GetComponent<Animator>().CurrentStateName());
		}
	}
}
