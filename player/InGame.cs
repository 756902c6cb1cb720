using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
	/// <summary>The in-game UI with the content bar, and the bar's items (configs, scene prefabs, icons).</summary>
	public static partial class Scenes
	{
		/// <summary>The height of the content bar in canvas pixels; the camera moves down by as much when it opens.</summary>
		public const float BarHeight = 300f;
		public const float SlotSize = 200f;

		static GameObject slotPrefab;
		/// <summary>The bar items, for the parts that refer to them (the characters' food and drink hints).</summary>
		public static ItemConfig Essen, Trinken, Kuchen, Pinsel, Murmel, Badezusatz, Spielzeug;
		static GameObject marblePath;

		static void RegisterItemAssets()
		{
			// the bar slot: ContentBar.ItemPrefab
			slotPrefab = Prefab("ItemUI", typeof(RectTransform), typeof(Image), typeof(ItemUI));
			slotPrefab.GetComponent<RectTransform>().sizeDelta = new Vector2(SlotSize, SlotSize);

			// food: the slot cycles through the kinds of food, each with its taste
			var food = Prefab("Essen", typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(SortingComponent), typeof(Food), typeof(SaveableItemFood));
			food.GetComponent<SpriteRenderer>().sprite = Sprite.Placeholder("Apple");
			var foodIcon = Icon("EssenIcon", typeof(FoodUI));
			var foodUi = foodIcon.GetComponent<FoodUI>();
			foodUi.ItemContext = new FoodUI.FoodContext();
			foodUi.ItemContext.FoodTypes.Add(new FoodType { MyType = FoodType.Type.Apple, Sprite = Sprite.Placeholder("Apple"), Taste = FoodType.FoodTaste.delicious });
			foodUi.ItemContext.FoodTypes.Add(new FoodType { MyType = FoodType.Type.Peperoni, Sprite = Sprite.Placeholder("Peperoni"), Taste = FoodType.FoodTaste.HOT });
			foodUi.ItemContext.FoodTypes.Add(new FoodType { MyType = FoodType.Type.Fisch, Sprite = Sprite.Placeholder("Fisch"), Taste = FoodType.FoodTaste.yukkly });
			Essen = IconItem("Essen", food, foodIcon, SaveData.DataType.Food, 3);

			// drinks: the slot shows a cup, each cup its own prefab; the cup is drunk at the end of its "drink" clip
			var milch = DrinkPrefab("Milch");
			var saft = DrinkPrefab("Saft");
			var drinkIcon = Icon("TrinkenIcon", typeof(DrinkUI));
			var drinkUi = drinkIcon.GetComponent<DrinkUI>();
			drinkUi.MyContext = new DrinkUI.DrinkContext();
			drinkUi.MyContext.CupSprites.AddRange(new[] { Sprite.Placeholder("Milch"), Sprite.Placeholder("Saft") });
			drinkUi.MyContext.Prefabs.AddRange(new[] { milch, saft });
			Trinken = IconItem("Trinken", milch, drinkIcon, SaveData.DataType.NONE_FAILURE, 0);

			// cake: put on the conveyor, moved station by station ("nextPos"), decorated, eaten at the end
			var cake = Prefab("Kuchen", typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(Animator), typeof(SortingComponent), typeof(Cake));
			cake.GetComponent<SpriteRenderer>().sprite = Sprite.Placeholder("Kuchen");
			var cakeScript = cake.GetComponent<Cake>();
			cakeScript.KuchenGuss = Hidden("Guss", cake.transform);
			cakeScript.Sahne = Hidden("Sahne", cake.transform);
			cakeScript.Sahne.gameObject.AddComponent<SetSprite>().Values.AddRange(new[] { Sprite.Placeholder("Sahne0"), Sprite.Placeholder("Sahne1") });
			cakeScript.Dekoelement = Hidden("Dekoelement", cake.transform);
			cakeScript.Streusel = Hidden("Streusel", cake.transform);
			var cakeAnimator = cake.GetComponent<Animator>();
			for (int i = 1; i <= 5; i++)
			{
				cakeAnimator.AddState("Station" + i, loop: true, behaviours: ToStation.At(i));
				if (i > 1) cakeAnimator.AddTransition("Station" + (i - 1), "Station" + i, trigger: "nextPos");
			}
			var cakeIcon = Icon("KuchenIcon", typeof(CakeUI));
			var cakeUi = cakeIcon.GetComponent<CakeUI>();
			cakeUi.MyContext = new CakeUI.CakeContext();
			for (int i = 0; i < 8; i++) cakeUi.CakeSprites.Add(Sprite.Placeholder("Kuchen" + i));
			Kuchen = IconItem("Kuchen", cake, cakeIcon, SaveData.DataType.NONE_FAILURE, 0);

			// wall brush: let go, it paints the wall in its colour and is gone
			var brush = Prefab("Pinsel", typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(PlayAudio), typeof(Brush));
			brush.GetComponent<SpriteRenderer>().sprite = Sprite.Placeholder("Pinsel");
			brush.GetComponent<PlayAudio>().AudioClip = Clip("paint");
			var brushScript = brush.GetComponent<Brush>();
			brushScript.BrushPin = NewSprite("Pinselspitze", brush.transform, new Vector3(0f, 0.5f, 0f)).GetComponent<SpriteRenderer>();
			brushScript.ColorParticle = New("Farbpartikel", brush.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
			var brushIcon = Icon("PinselIcon", typeof(BrushUI));
			var brushUi = brushIcon.GetComponent<BrushUI>();
			brushUi.BrushTop = New("PinselTop", brushIcon.transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
			brushUi.BrushTop.raycastTarget = false;
			brushUi.Color = new BrushUI.ItemBrushColor();
			brushUi.Color.Colors.AddRange(new[] { Color.white, new Color(1f, 0.5f, 0.5f, 1f), new Color(0.5f, 0.8f, 1f, 1f), new Color(1f, 1f, 0.5f, 1f) });
			Pinsel = IconItem("Pinsel", brush, brushIcon, SaveData.DataType.NONE_FAILURE, 1);

			// marbles: let go in the room they run through the marble machine
			var marble = Prefab("Murmel", typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(Animator), typeof(SortingComponent), typeof(Marble));
			marble.GetComponent<SpriteRenderer>().sprite = Sprite.Placeholder("Murmel");
			var marbleScript = marble.GetComponent<Marble>();
			marbleScript.LeftSprite = NewSprite("Links", marble.transform, Vector3.zero).GetComponent<SpriteRenderer>();
			marbleScript.RightSprite = NewSprite("Rechts", marble.transform, Vector3.zero).GetComponent<SpriteRenderer>();
			var marbleSprites = new[] { Sprite.Placeholder("MurmelGestreift"), Sprite.Placeholder("MurmelGepunktet"), Sprite.Placeholder("MurmelGlatt") };
			marbleScript.MarmblesSprites.AddRange(marbleSprites);
			marble.GetComponent<Animator>().AddState("Roll", loop: true);
			var marbleIcon = Icon("MurmelIcon", typeof(Animator), typeof(MarbleUI));
			var marbleUi = marbleIcon.GetComponent<MarbleUI>();
			marbleUi.Target = New("Murmel", marbleIcon.transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
			marbleUi.Target.raycastTarget = false;
			marbleUi.MarbleSprites.AddRange(marbleSprites);
			marbleUi.MarbleColors.AddRange(new[] { new Color(1f, 0.3f, 0.3f, 1f), new Color(0.3f, 0.6f, 1f, 1f) });
			marbleUi.MyContext = new MarbleUI.MarbleContext();
			var idle = marbleIcon.GetComponent<Animator>();
			idle.AddState("Idle", loop: true);
			idle.AddState("Hop", length: 1f, nextState: "Idle", behaviours: ClipEvent.Of("AnimationFinish"));
			idle.AddState("Spin", length: 1f, nextState: "Idle", behaviours: ClipEvent.Of("AnimationFinish"));
			idle.AddTransition("Any", "Hop", trigger: "PlayRandom", intName: "Random", intValue: 0);
			idle.AddTransition("Any", "Spin", trigger: "PlayRandom", intName: "Random", intValue: 1);
			idle.AddTransition("Any", "Idle", trigger: "Reset");
			Murmel = IconItem("Murmel", marble, marbleIcon, SaveData.DataType.NONE_FAILURE, 3);
			// the run of one marble through the machine, its clip in stretches: at each switch Lock reads the switches into
			// Point1/Point2 and holds the switch until Unlock; switch 1 turned leads to Path_3, else switch 2 to Path_1 or
			// Path_2; each path ends on the track (SetRollngOnTracks) and the clip ends with AnimationFinish
			marblePath = Prefab("Murmelweg", typeof(Animator), typeof(AudioSource), typeof(SetSorting));
			var path = marblePath.GetComponent<SetSorting>();
			path.murbleRollAudioSource = marblePath.GetComponent<AudioSource>();
			path.murbleRollAudioSource.clip = Clip("murmel_rollt", 3f);
			path.murbleRollAudioSource.playOnAwake = false;
			path.murbleRollOnTracks = New("Schiene", marblePath.transform, typeof(AudioSource)).GetComponent<AudioSource>();
			path.murbleRollOnTracks.clip = Clip("murmel_schiene", 3f);
			path.murbleRollOnTracks.playOnAwake = false;
			var run = marblePath.GetComponent<Animator>();
			run.AddState("Wait", loop: true);
			run.AddState("Run", length: 0.6f, nextState: "Weiche1", behaviours: new StateMachineBehaviour[] { ClipEventTo.AtFirstFrame("StartMurbleRollSound"), ClipEvent.Of("Lock", 1) });
			run.AddState("Weiche1", length: 0.3f, behaviours: ClipEvent.Of("Unlock", 1));
			run.AddState("ZurWeiche2", length: 0.4f, nextState: "Weiche2", behaviours: ClipEvent.Of("Lock", 2));
			run.AddState("Weiche2", length: 0.3f, behaviours: ClipEvent.Of("Unlock", 2));
			for (int i = 1; i <= 3; i++) run.AddState("Path_" + i, length: 0.6f, nextState: "Schiene", behaviours: ClipEvent.Of("SetRollngOnTracks", 1));
			run.AddState("Schiene", length: 0.8f, nextState: "Done", behaviours: new StateMachineBehaviour[] { ClipEvent.Of("SetRollngOnTracks", 0), ClipEvent.Of("AnimationFinish") });
			run.AddState("Done", loop: true);
			run.AddTransition("Wait", "Run", trigger: "Start");
			run.AddTransition("Weiche1", "Path_3", boolName: "Point1", onExitTime: true);
			run.AddTransition("Weiche1", "ZurWeiche2", boolName: "Point1", boolValue: false, onExitTime: true);
			run.AddTransition("Weiche2", "Path_1", boolName: "Point2", onExitTime: true);
			run.AddTransition("Weiche2", "Path_2", boolName: "Point2", boolValue: false, onExitTime: true);

			// bath additive: a consumable that drops into the tub and tints the water
			var badezusatz = Consumable("Badezusatz", true);
			var bathIcon = Icon("BadezusatzIcon", typeof(BadezusatzUI));
			var bathUi = bathIcon.GetComponent<BadezusatzUI>();
			bathUi.image = bathIcon.GetComponent<Image>();
			bathUi.variantsConfig = new BadezusatzUI.VariantState();
			bathUi.variantsConfig.variants.Add(Variant("Rosenbad", new Color(1f, 0.6f, 0.8f, 1f)));
			bathUi.variantsConfig.variants.Add(Variant("Meeresbad", new Color(0.3f, 0.6f, 1f, 1f)));
			Badezusatz = IconItem("Badezusatz", badezusatz, bathIcon, SaveData.DataType.NONE_FAILURE, 1);

			// bath toys: consumables that splash about and are gone; the slot goes on to the next toy after each
			var ente = Consumable("Ente", false);
			var krabbe = Consumable("Krabbe", false);
			var toyIcon = Icon("SpielzeugIcon", typeof(MultiElementUi));
			var toyUi = toyIcon.GetComponent<MultiElementUi>();
			toyUi.mutliElementContext = new MultiElementUi.MultiElementContext();
			toyUi.mutliElementContext.Sprites.AddRange(new[] { Sprite.Placeholder("Ente"), Sprite.Placeholder("Krabbe") });
			toyUi.mutliElementContext.Prefabs.AddRange(new[] { ente, krabbe });
			Spielzeug = IconItem("Spielzeug", ente, toyIcon, SaveData.DataType.NONE_FAILURE, 0);
		}

		static GameObject DrinkPrefab(string name)
		{
			var cup = Prefab(name, typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(Animator), typeof(Drink));
			cup.GetComponent<SpriteRenderer>().sprite = Sprite.Placeholder(name);
			var animator = cup.GetComponent<Animator>();
			animator.AddState("Idle", loop: true);
			animator.AddState("drink", length: 1.5f, nextState: "Idle", behaviours: ClipEvent.Of("OnAnimationFinish"));
			animator.AddTransition("Any", "drink", trigger: "drink");
			return cup;
		}

		static SpriteRenderer Hidden(string name, Transform parent)
		{
			var sr = NewSprite(name, parent, Vector3.zero).GetComponent<SpriteRenderer>();
			sr.enabled = false;
			return sr;
		}

		/// <summary>A consumable item: dragged it shows "drag", landed it plays "Placed" and a sound and is gone after 5 s.</summary>
		static GameObject Consumable(string name, bool intoTub)
		{
			var item = Prefab(name, typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(Animator), typeof(ItemConsumable));
			item.GetComponent<SpriteRenderer>().sprite = Sprite.Placeholder(name);
			var animator = item.GetComponent<Animator>();
			animator.AddState("Idle", loop: true);
			animator.AddState("Drag", loop: true);
			animator.AddState("Placed", loop: true);
			animator.AddTransition("Idle", "Drag", boolName: "drag", boolValue: true);
			animator.AddTransition("Any", "Placed", trigger: "Placed");
			var consumable = item.GetComponent<ItemConsumable>();
			consumable.Set("animator", animator);
			consumable.playClipAfterFallDown = new[] { Clip(name + "_platsch") };
			consumable.Set("useFixedPlace", intoTub);
			consumable.Set("anchorGroup", "Badezimmer");
			consumable.Set("anchorId", 1);
			consumable.Set("switchUiVariantWhenUsed", !intoTub);
			return item;
		}

		static BadezusatzUI.VariantSetup Variant(string name, Color color)
		{
			var bubbles = Prefab(name + "Blasen", typeof(ParticleSystem));
			var epic = Prefab(name + "Schaum", typeof(ParticleSystem));
			return new BadezusatzUI.VariantSetup { color = color, sprite = Sprite.Placeholder(name), particlePrefab = bubbles, epicParticlePrefab = epic, epicParticleAudio = Clip(name + "_blubb", 2f) };
		}

		/// <summary>A bar icon prefab (an ItemUIChild with its Image), the size of a slot.</summary>
		static GameObject Icon(string name, params System.Type[] types)
		{
			var all = new List<System.Type> { typeof(RectTransform), typeof(Image) };
			all.AddRange(types);
			var icon = Prefab(name, all.ToArray());
			icon.GetComponent<RectTransform>().sizeDelta = new Vector2(SlotSize, SlotSize);
			icon.GetComponent<Image>().sprite = Sprite.Placeholder(name);
			return icon;
		}

		/// <summary>An item whose slot shows its icon prefab (no ItemSprite), placeable up to max times at once (0 = unlimited).</summary>
		static ItemConfig IconItem(string name, GameObject prefab, GameObject icon, SaveData.DataType saveType, int max)
		{
			var config = Item(name, prefab, icon, saveType);
			config.ItemSprite = null;
			config.MultiPlaceable = true;
			config.MaxPlaceable = max;
			return config;
		}

		/// <summary>InGameUI with its ContentBar under the in-game canvas: the bar at the bottom edge, its button sticking out above it.</summary>
		static InGameUI BuildInGameUI(Transform canvas)
		{
			var go = New("InGameUI", canvas, typeof(RectTransform), typeof(InGameUI));
			Stretch(go.GetComponent<RectTransform>());
			var inGame = go.GetComponent<InGameUI>();

			var barGo = New("ContentBar", go.transform, typeof(RectTransform), typeof(Image), typeof(ContentBar));
			var barRect = barGo.GetComponent<RectTransform>();
			barRect.anchorMin = new Vector2(0f, 0f);
			barRect.anchorMax = new Vector2(1f, 0f);
			barRect.sizeDelta = new Vector2(0f, BarHeight);
			barRect.anchoredPosition = new Vector2(0f, BarHeight / 2f);
			barGo.GetComponent<Image>().sprite = Sprite.Placeholder("ContentBar");
			var bar = barGo.GetComponent<ContentBar>();
			bar.AnimationDuration = 0.5f;
			bar.AudioShow = Clip("bar_show");
			bar.AudioHide = Clip("bar_hide");
			bar.ItemPrefab = slotPrefab.GetComponent<ItemUI>();
			bar.CameraMovementBorder = Stretched("CameraMovementBorder", barGo.transform);
			bar.ItemSnapBackBorder = Stretched("ItemSnapBackBorder", barGo.transform);
			bar.ContentItemBar = Stretched("ContentItemBar", barGo.transform, typeof(ScrollRect));
			var content = Stretched("Content", bar.ContentItemBar.transform, typeof(HorizontalLayoutGroup));
			content.GetComponent<HorizontalLayoutGroup>().spacing = 40f;
			content.GetComponent<HorizontalLayoutGroup>().padding = 200f;
			bar.ContentItemBar.GetComponent<ScrollRect>().content = content;

			// the button: a tap toggles the bar (wired as in the inspector); its icon and hammer show open or closed
			var button = Button("ContentBarButton", barGo.transform, new Vector2(0f, 0f), bar, "Toggle");
			var buttonRect = button.GetComponent<RectTransform>();
			buttonRect.anchorMin = buttonRect.anchorMax = new Vector2(1f, 1f);
			buttonRect.anchoredPosition = new Vector2(-150f, 90f);
			var icon = button.gameObject.AddComponent<Animator>();
			OpenClosed(icon);
			bar.ContentBarIcon = icon;
			var barButton = button.gameObject.AddComponent<ContentBarButton>();
			barButton.ContentBar = bar;
			barButton.Hammer = New("Hammer", button.transform, typeof(RectTransform), typeof(Animator));
			OpenClosed(barButton.Hammer.GetComponent<Animator>());
			barButton.X = New("X", button.transform, typeof(RectTransform));

			inGame.ContentBar = bar;
			return inGame;
		}

		static RectTransform Stretched(string name, Transform parent, params System.Type[] types)
		{
			var all = new List<System.Type> { typeof(RectTransform) };
			all.AddRange(types);
			var rt = New(name, parent, all.ToArray()).GetComponent<RectTransform>();
			Stretch(rt);
			return rt;
		}

		/// <summary>States "Closed" and "Open" on the bool "open".</summary>
		static void OpenClosed(Animator animator)
		{
			animator.AddState("Closed", loop: true);
			animator.AddState("Open", loop: true);
			animator.AddTransition("Closed", "Open", boolName: "open", boolValue: true);
			animator.AddTransition("Open", "Closed", boolName: "open", boolValue: false);
		}

		/// <summary>The bar items and item objects of a level.</summary>
		static void AddItems(Level level)
		{
			switch (level.name)
			{
				case "Kitchen":
					AddToBar(level, Essen);
					var table = NewSprite("Tisch", level.transform, new Vector3(2f, -2f, 0f), typeof(BoxCollider2D), typeof(Table));
					table.GetComponent<BoxCollider2D>().size = new Vector2(3f, 1.5f);
					var spots = table.GetComponent<Table>().Spots;
					for (int i = 0; i < 3; i++)
					{
						var spot = New("Spot" + i, table.transform);
						spot.transform.localPosition = new Vector3(-1f + i, 0.6f, 0f);
						spots.Add(spot.transform);
					}
					Treadmill(level);
					AddToBar(level, Trinken);
					AddToBar(level, Kuchen);
					break;
				case "LivingRoom":
					AddToBar(level, Pinsel);
					AddToBar(level, Murmel);
					var wall = NewSprite("Wand", level.transform, new Vector3(0f, 2f, 0f), typeof(Wallpaper), typeof(SaveableWall));
					wall.GetComponent<SpriteRenderer>().color = Color.white;
					MarbleMachine(level);
					break;
				case "Bathroom":
					AddToBar(level, Badezusatz);
					AddToBar(level, Spielzeug);
					Bathtub(level);
					break;
			}
		}

		/// <summary>The cake conveyor: five stations, the gripper arm over the last, and the stations' pots (tap one to decorate).</summary>
		static void Treadmill(Level level)
		{
			var band = NewSprite("Kuchenband", level.transform, new Vector3(1f, 0.5f, 0f), typeof(BoxCollider2D), typeof(Animator), typeof(Treadmill));
			band.GetComponent<BoxCollider2D>().size = new Vector2(5f, 0.6f);
			var treadmill = band.GetComponent<Treadmill>();
			var animator = band.GetComponent<Animator>();
			animator.AddState("IDLE", loop: true);
			animator.AddState("Move", length: 1f, nextState: "IDLE", behaviours: new StateMachineBehaviour[] { ClipEvent.Of("FinishTreatmillAnimation"), SetBoolAtEnd.Of("on", false) });
			animator.AddTransition("IDLE", "Move", boolName: "on", boolValue: true);
			for (int i = 1; i <= 5; i++) New("Station" + i, band.transform).transform.localPosition = new Vector3(-2.4f + 1.2f * (i - 1), 0.5f, 0f);
			var arm = NewSprite("Greifarm", band.transform, new Vector3(2.4f, 2f, 0f), typeof(Animator));
			var armAnimator = arm.GetComponent<Animator>();
			armAnimator.AddState("Wait", loop: true);
			armAnimator.AddState("Grab", length: 0.5f, nextState: "Lift", behaviours: ClipEventTo.Of(band, "SetCakeParent"));
			armAnimator.AddState("Lift", length: 1f, nextState: "Wait", behaviours: ClipEventTo.Of(band, "UseGreifarmFinish"));
			armAnimator.AddTransition("Any", "Grab", trigger: "grab");
			treadmill.Greifarm = armAnimator;
			treadmill.GreifarmParent = New("Greifer", arm.transform).transform;
			treadmill.Guss = Pot("Kanne", band.transform, 1, treadmill, "OnUseCan");
			treadmill.Guss.color = new Color(0.5f, 0.3f, 0.1f, 1f);
			treadmill.Sahne = Pot("Sahnespender", band.transform, 2, treadmill, "OnUseSahne");
			treadmill.Sahne.gameObject.AddComponent<SetSprite>().Values.AddRange(new[] { Sprite.Placeholder("Sahne0"), Sprite.Placeholder("Sahne1") });
			treadmill.DekoElem = Pot("Dekospender", band.transform, 3, treadmill, "OnUseDekoelem");
			treadmill.Streusel = Pot("Streuselspender", band.transform, 4, treadmill, "OnUseStreusel");
		}

		/// <summary>A decorating pot above a station: a tap calls the conveyor's method.</summary>
		static SpriteRenderer Pot(string name, Transform band, int station, Treadmill treadmill, string method)
		{
			var pot = NewSprite(name, band, new Vector3(-2.4f + 1.2f * (station - 1), 1.5f, 0f), typeof(BoxCollider2D), typeof(Interaction));
			pot.GetComponent<BoxCollider2D>().size = new Vector2(0.8f, 0.8f);
			pot.GetComponent<Interaction>().Click.AddPersistentListener(treadmill, method);
			return pot.GetComponent<SpriteRenderer>();
		}

		/// <summary>The marble machine with its two switches (tap to turn) and the run a marble takes.</summary>
		static void MarbleMachine(Level level)
		{
			var go = NewSprite("Murmelbahn", level.transform, new Vector3(-3.5f, 0.5f, 0f), typeof(MarbleMachine));
			var machine = go.GetComponent<MarbleMachine>();
			machine.level = level;
			machine.Startpoint = marblePath.GetComponent<SetSorting>();
			machine.Winkel1 = Switch("Weiche1", go.transform, new Vector3(-1f, 1f, 0f), machine, "ClickW1");
			machine.Winkel2 = Switch("Weiche2", go.transform, new Vector3(1f, 0f, 0f), machine, "ClickW2");
		}

		static Animator Switch(string name, Transform parent, Vector3 localPosition, MarbleMachine machine, string method)
		{
			var go = NewSprite(name, parent, localPosition, typeof(BoxCollider2D), typeof(Interaction), typeof(Animator));
			go.GetComponent<BoxCollider2D>().size = new Vector2(0.8f, 0.8f);
			go.GetComponent<Interaction>().Click.AddPersistentListener(machine, method);
			var animator = go.GetComponent<Animator>();
			animator.AddState("Links", loop: true);
			animator.AddState("Rechts", loop: true);
			animator.AddTransition("Links", "Rechts", boolName: "set", boolValue: true);
			animator.AddTransition("Rechts", "Links", boolName: "set", boolValue: false);
			return animator;
		}

		/// <summary>
		/// The bathtub, as far as the bath additive needs it (its water, the barrel and the warm/cold switch it listens to); the
		/// additive drops onto the bathroom's anchor (Rooms.cs). The furniture part furnishes the bathroom; this is the tub of the item jobs.
		/// </summary>
		static void Bathtub(Level level)
		{
			var tub = NewSprite("Badewanne", level.transform, new Vector3(1f, -1.5f, 0f), typeof(BoxCollider2D), typeof(Badewanne));
			tub.GetComponent<BoxCollider2D>().size = new Vector2(4f, 1.5f);
			var water = NewSprite("Wasser", tub.transform, new Vector3(0f, 0.5f, 0f)).GetComponent<SpriteRenderer>();
			water.color = new Color(0.8f, 0.9f, 1f, 0.8f);
			var fass = New("Fass", tub.transform, typeof(OnOff)).GetComponent<OnOff>();
			var warm = New("WarmKalt", tub.transform, typeof(OnOff)).GetComponent<OnOff>();
			foreach (var onOff in new[] { fass, warm })
			{
				onOff.On = new OnEvent();
				onOff.Off = new OffEvent();
				onOff.OnToggle = new ToggleEvent();
			}
			var badewanne = tub.GetComponent<Badewanne>();
			badewanne.Set("waterPartsToColor", new[] { water });
			badewanne.Set("FassOnOffScript", fass);
			badewanne.Set("warmColdOnOff", warm);
			badewanne.Set("levelToTriggerClothChange", level);
			badewanne.Set("changeClothToBathStuff", false);
			badewanne.Set("placeHolderColorParticle", water.transform);
			badewanne.Set("epicBathtbeParticleSpawnPlaceholder", tub.transform);
		}
	}

	/// <summary>Stands in for the cake's belt clip: entering station n puts the cake at the conveyor's station n.</summary>
	public class ToStation : StateMachineBehaviour
	{
		public int Station;

		public static ToStation At(int station)
		{
			var b = CreateInstance<ToStation>();
			b.Station = station;
			return b;
		}

		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			var treadmill = Object.FindObjectOfType<Treadmill>();
			var point = treadmill != null ? treadmill.transform.Find("Station" + Station) : null;
			if (point != null) animator.transform.position = point.position;
		}
	}

	/// <summary>
	/// Stands in for a clip's event at its last frame that goes to a script on another object (the conveyor's, for its
	/// gripper arm's clip), or at its first frame to the animator's own object.
	/// </summary>
	public class ClipEventTo : StateMachineBehaviour
	{
		public GameObject Target;
		public string Message;
		public bool AtStart;

		public static ClipEventTo Of(GameObject target, string message)
		{
			var e = CreateInstance<ClipEventTo>();
			e.Target = target;
			e.Message = message;
			return e;
		}

		public static ClipEventTo AtFirstFrame(string message)
		{
			var e = Of(null, message);
			e.AtStart = true;
			return e;
		}

		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { if (AtStart) (Target ?? animator.gameObject).SendMessage(Message); }
		public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { if (!AtStart) (Target ?? animator.gameObject).SendMessage(Message); }
	}

	/// <summary>Stands in for a clip that sets an animator bool on its last frame (the belt stops: "on" false).</summary>
	public class SetBoolAtEnd : StateMachineBehaviour
	{
		public string Name;
		public bool Value;

		public static SetBoolAtEnd Of(string name, bool value)
		{
			var e = CreateInstance<SetBoolAtEnd>();
			e.Name = name;
			e.Value = value;
			return e;
		}

		public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { animator.SetBool(Name, Value); }
	}
}
