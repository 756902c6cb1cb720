/*
 * Builds the character side of the game in code. For each of the four names it registers a sound
 * table, then creates a pooled 2D character next to a renderer that holds a 3D model, whose
 * animator is laid out state by state. It also registers the shared confirmation and crumb
 * prefabs, and the three bar items used on characters. RegisterCharacterAssets has to run before
 * BuildCharacterPool and AddCharacterProps, because it fills eatCrumbs and the item fields those
 * two read. AddCharacterProps then adds each level's character objects: the kitchen tutorial, and
 * in the garden the bar items, the high striker and the animated props.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Player
{
	/// <summary>The characters: the pool with Freddy, Citty, Bonni and Doody and their models, and the objects the character jobs need.</summary>
	public static partial class Scenes
	{
		/// <summary>
		/// The order here sets each character's place in the pool: index i sits at x = i * 4, so
		/// the fourth name lands at x 12.
		/// </summary>
		static readonly Character.CharacterNames[] CharacterNames = { Character.CharacterNames.Freddy, Character.CharacterNames.Citty, Character.CharacterNames.Bonni, Character.CharacterNames.Doody };

		/// <summary>
		/// Shared by every character's "Crumbs" eat effect. It is null until
		/// RegisterCharacterAssets has run, so characters built before that would get no crumbs.
		/// </summary>
		static GameObject eatCrumbs;

		static void RegisterCharacterAssets()
		{
			// each character's sounds for its animator states (CharacterStateSound), kept by key for AudioReference (Resources)
			foreach (var name in CharacterNames)
			{
				// One AudioReference per character, named from FILE_NAME_CHARACTER_BASE plus the
				// character name.
				var sounds = ScriptableObject.CreateInstance<AudioReference>();
				sounds.name = AudioReference.FILE_NAME_CHARACTER_BASE + name;
				// Every StateAudioType except none gets an entry keyed by its name, with the clip
				// named character_key. For eat on Freddy that is Freddy_eat, the key the Eat
				// state's CharacterStateSound asks for.
				foreach (CharacterStateSound.StateAudioType key in System.Enum.GetValues(typeof(CharacterStateSound.StateAudioType)))
					if (key != CharacterStateSound.StateAudioType.none)
						sounds.references.Add(new AudioReference.ReferenceEntry { key = key.ToString(), clip = Clip(name + "_" + key) });
				Resources.Register(sounds.name, sounds);
			}
			// the confirmation stars, shared by key through PrefabReferenceMisc
			var stars = Prefab(PrefabReference.KEY_DEFAULT_CONFIRMATION_PARTICLES, typeof(ParticleSystem), typeof(AutoDestroy));
			// The stars live in the misc reference under the same key they were built with, so
			// lookups by that key find this prefab.
			var misc = ScriptableObject.CreateInstance<PrefabReference>();
			misc.name = PrefabReference.FILE_NAME_MISC;
			misc.references.Add(new PrefabReference.ReferenceEntry { key = PrefabReference.KEY_DEFAULT_CONFIRMATION_PARTICLES, prefab = stars });
			Resources.Register(misc.name, misc);
			// Set before the characters are built, because BuildCharacter copies it into each
			// EatEffect.
			eatCrumbs = Prefab("EatCrumbs", typeof(ParticleSystem));
			// Fills dollItem, combItem and pyjamaItem, which AddCharacterProps later puts into the
			// garden and bedroom bars.
			RegisterCharacterItems();
		}

		/// <summary>The CharacterPool object of scene 0 (GameManager.CharacterPool), kept out of sight below the rooms.</summary>
		static GameObject BuildCharacterPool(Transform parent)
		{
			var go = New("CharacterPool", parent, typeof(CharacterPool));
			go.transform.position = new Vector3(0f, -100f, 0f);
			var pool = go.GetComponent<CharacterPool>();
			// With four names the characters sit at local x 0, 4, 8 and 12, and each model's
			// renderer is 10 units below its character.
			for (int i = 0; i < CharacterNames.Length; i++)
			{
				var character = BuildCharacter(CharacterNames[i], go.transform, new Vector3(i * 4f, 0f, 0f));
				var model = character.CharacterModel;
				// The switch fills each pair of pool fields, the model and the character. Bonni
				// goes into the fields spelled Bonnie, and the default branch takes Doody and any
				// name not listed before it.
				switch (CharacterNames[i])
				{
					case Character.CharacterNames.Freddy: pool.Freddy = model; pool.CharacterFreddy = character; break;
					case Character.CharacterNames.Citty: pool.Citty = model; pool.CharacterCitty = character; break;
					case Character.CharacterNames.Bonni: pool.Bonnie = model; pool.CharacterBonnie = character; break;
					default: pool.Doody = model; pool.CharacterDoody = character; break;
				}
			}
			return go;
		}

		/// <summary>The 2D character (sprite, collider, sorting, tutorial bubble) and beside it the renderer with its 3D model.</summary>
		static Character BuildCharacter(Character.CharacterNames name, Transform pool, Vector3 localPosition)
		{
			var go = NewSprite(name.ToString(), pool, localPosition, typeof(BoxCollider2D), typeof(SortingComponent), typeof(Character), typeof(Seifenschaum));
			var sprite = go.GetComponent<SpriteRenderer>();
			// A new Material per character, so a change to one character's material does not touch
			// the others.
			sprite.sharedMaterial = new Material(Shader.Find("Character")) { name = name + "Material" };
			go.GetComponent<SortingComponent>().Set("sortingLayerName", "Placeable");
			var character = go.GetComponent<Character>();
			character.CharacterName = name;
			// The pivot offset, scale factor and min/max scaling per distance shape how the sprite
			// is placed and sized. The scaling runs from 0 up to 0.5.
			character.OffsetPivotPoint = new Vector3(0f, -1f, 0f);
			character.Set("offsetScaleFactor", 2f);
			character.MinScalingPerDistance = 0f;
			character.MaxScalingPerDistance = 0.5f;
			// A straight line from 0 to 1 over one unit of time.
			character.FallDownAnimation = AnimationCurve.Linear(0f, 0f, 1f, 1f);
			character.AudioFile_Hey = Clip(name + "_hey");
			character.AudioFile_HUI = Clip(name + "_hui");
			character.OnDragStartAction = new UnityEngine.Events.UnityEvent();
			// The three eat points lie 0.5 above the pivot, at -0.3, 0 and 0.3 on x. The drink
			// points below sit a little lower and wider, at 0.45 up and ±0.35 across.
			character.OffsetPoints.Add(new Character.OffsetPositionPoints { Name = "EatL", OffsetPosition = new Vector3(-0.3f, 0.5f, 0f) });
			character.OffsetPoints.Add(new Character.OffsetPositionPoints { Name = "EatC", OffsetPosition = new Vector3(0f, 0.5f, 0f) });
			character.OffsetPoints.Add(new Character.OffsetPositionPoints { Name = "EatR", OffsetPosition = new Vector3(0.3f, 0.5f, 0f) });
			// the cup at the mouth, on the side the model faces (Drink.Effect)
			character.OffsetPoints.Add(new Character.OffsetPositionPoints { Name = "DrinkL", OffsetPosition = new Vector3(-0.35f, 0.45f, 0f) });
			character.OffsetPoints.Add(new Character.OffsetPositionPoints { Name = "DrinkCenter", OffsetPosition = new Vector3(0f, 0.45f, 0f) });
			character.OffsetPoints.Add(new Character.OffsetPositionPoints { Name = "DrinkR", OffsetPosition = new Vector3(0.35f, 0.45f, 0f) });
			// Every character, not only Freddy, uses the Freddy kitchen tutorial types. These are
			// the same two types FoodTutorial adds as steps to the kitchen's TutorialManager.
			character.foodTutorialType = TutorialConfig.TutorialType.Freddy_Kitchen_Food;
			character.drinkTutorialType = TutorialConfig.TutorialType.Freddy_Kitchen_Drink;
			character.itemConfigForFood = Essen;
			character.itemConfigForDrink = Trinken;
			// The name "Crumbs" matches the EatEffect the Eat state's EatEffectController asks
			// for. The effect uses the shared eatCrumbs prefab.
			character.EatEffects.Add(new Character.EatEffect { Name = "Crumbs", Effect = eatCrumbs, time = 1f });

			// The tutorial bubble is a child of the character, offset 0.6 up and right. Its Icon
			// sprite is nested under the Bubble object.
			var tutorial = New("TutorialBubble", go.transform, typeof(CharacterTutorial)).GetComponent<CharacterTutorial>();
			tutorial.transform.localPosition = new Vector3(0.6f, 0.6f, 0f);
			tutorial.Bubble = NewSprite("Bubble", tutorial.transform, Vector3.zero);
			tutorial.Icon = NewSprite("Icon", tutorial.Bubble.transform, Vector3.zero).GetComponent<SpriteRenderer>();
			// Hidden at start, so the bubble only shows once the tutorial turns it on.
			tutorial.Bubble.SetActive(false);

			// The renderer is a sibling of the character under the pool, not a child, so it does
			// not move with the sprite.
			var renderer = New(name + "Renderer", pool, typeof(CharacterRenderer)).GetComponent<CharacterRenderer>();
			renderer.transform.localPosition = localPosition + new Vector3(0f, -10f, 0f);
			var model = BuildModel(name, renderer.transform);
			// The links run both ways: the renderer gets the model's camera and the character, and
			// the character gets the model.
			renderer.RenderCamera = model.RenderCamera;
			renderer.SpritePrefab = character;
			character.CharacterModel = model;
			// in the pool a model waits inactive until the pool hands its character out (GetCharacterSprite); Freddy's runs from the
			// start, as the garden greets him (Smile) in the frame it hands him out
			renderer.gameObject.SetActive(name == Character.CharacterNames.Freddy);
			return character;
		}

		/// <summary>The 3D model: animator with its states, render camera, body mesh, eyes, accessories, cloth sets and hair styles.</summary>
		static CharacterModel BuildModel(Character.CharacterNames name, Transform parent)
		{
			// The model carries the character's animator, which DescribeCharacterAnimator fills at
			// the end, once all child objects exist.
			var go = New(name + "Model", parent, typeof(Animator), typeof(CharacterModel), typeof(OnStateListener));
			var model = go.GetComponent<CharacterModel>();
			model.Name = name;
			model.RenderCamera = New("RenderCamera", go.transform, typeof(Camera)).GetComponent<Camera>();
			// The render camera sits 1 up and 5 back from the model.
			model.RenderCamera.transform.localPosition = new Vector3(0f, 1f, -5f);
			var body = New("Body", go.transform, typeof(SkinnedMeshRenderer));
			body.transform.localScale = new Vector3(0.6f, 1f, 1f);
			// Set assigns a field by its name. It is used here and below for values the code does
			// not assign directly.
			model.Set("meshRenderer", body.GetComponent<SkinnedMeshRenderer>());
			model.BodyMaterial = new Material(Shader.Find("Body")) { name = name + "Body" };
			model.PantsMaterial = new Material(Shader.Find("Pants")) { name = name + "Pants" };

			// The eyes have their own animator: two looping states, switched by the bool "closed".
			var eyes = New("augen", go.transform, typeof(Animator)).GetComponent<Animator>();
			eyes.AddState("open", loop: true);
			eyes.AddState("closed", loop: true);
			eyes.AddTransition("open", "closed", boolName: "closed", boolValue: true);
			eyes.AddTransition("closed", "open", boolName: "closed", boolValue: false);

			// Each accessory is a hidden MeshRenderer child named accessory + "Mesh", listed under
			// its plain name. The cloth sets, the Eat state (Loeffel) and the doll item (Puppe)
			// refer to accessories by these plain names.
			foreach (var accessory in new[] { "Kamm", "Puppe", "Loeffel", "HammerTeil1", "HammerTeil2", "Schlafmuetze", "Badehose" })
			{
				var a = New(accessory + "Mesh", go.transform, typeof(MeshRenderer));
				a.SetActive(false);
				model.Accessoires.Add(new CharacterModel.CharacterAccessoire { Name = accessory, MeshRenderer = a.GetComponent<MeshRenderer>() });
			}
			// Four cloth sets. The names Pyjama and PyjamaStreifen match the CharacterClothName
			// entries in the pyjama icon's PyjamaUI.
			model.Sets.Add(ClothSet("Default", name, Color.white));
			model.Sets.Add(ClothSet("Pyjama", name, new Color(0.4f, 0.5f, 1f, 1f), "Schlafmuetze"));
			model.Sets.Add(ClothSet("PyjamaStreifen", name, new Color(1f, 0.8f, 0.2f, 1f), "Schlafmuetze"));
			model.Sets.Add(ClothSet("Badehose", name, new Color(0.3f, 0.8f, 1f, 1f), "Badehose"));

			// foam parts the bath shows (special accessory "Schaum", found by name, hidden at start)
			for (int i = 1; i <= 2; i++) New("Schaum" + i, go.transform, typeof(SpriteRenderer), typeof(ControlAlpha));
			model.Set("specialAccesoirs", new List<CharacterModel.SpecialAssecoir> { new CharacterModel.SpecialAssecoir { key = "Schaum", description = "bath foam", partsNameBase = "Schaum" } });
			// The hair blend values run from 0 to 4. Hoch, Glatt, Links and Rechts are the same
			// style names the comb maps to swipe directions; "default" has no swipe.
			model.Set("hairStyles", new[]
			{
				new CharacterModel.HairStyle { styleName = "default", blendValue = 0f },
				new CharacterModel.HairStyle { styleName = "Hoch", blendValue = 1f },
				new CharacterModel.HairStyle { styleName = "Glatt", blendValue = 2f },
				new CharacterModel.HairStyle { styleName = "Links", blendValue = 3f },
				new CharacterModel.HairStyle { styleName = "Rechts", blendValue = 4f },
			});

			DescribeCharacterAnimator(go.GetComponent<Animator>());
			return model;
		}

		/// <summary>
		/// Gives a set two 64x64 textures, named for example Freddy_Pyjama_Body and
		/// Freddy_Pyjama_Pants, plus the accessory names passed in. Default passes none, so its
		/// list stays empty.
		/// </summary>
		static CharacterModel.CharacterClothSet ClothSet(string setName, Character.CharacterNames name, Color color, params string[] accessories)
		{
			var set = new CharacterModel.CharacterClothSet { Name = setName, MaterialColor = color };
			set.BodyTexture = new Texture2D(64, 64) { name = name + "_" + setName + "_Body" };
			set.PantsTexture = new Texture2D(64, 64) { name = name + "_" + setName + "_Pants" };
			set.CharacterAccessoire.AddRange(accessories);
			return set;
		}

		/// <summary>
		/// Creates a state behaviour and runs the optional setup on it. Without a setup, the
		/// behaviour keeps its default field values.
		/// </summary>
		static T Behaviour<T>(System.Action<T> setup = null) where T : StateMachineBehaviour
		{
			var b = ScriptableObject.CreateInstance<T>();
			setup?.Invoke(b);
			return b;
		}

		/// <summary>The character animator: base states (idle variants, walk, grab, react, eat, drink, clap, wink, seats and sleep, high striker, item effects) and the layers Legs, Mouth and Hairstyle.</summary>
		static void DescribeCharacterAnimator(Animator a)
		{
			// The four idle entries come in the same order as the RandomIdleAnimation values 0 to
			// 3 that the Idle transitions test further down. Their weights add up to 100.
			a.AddState("Idle", loop: true, behaviours: Behaviour<RandomIdle>(r =>
			{
				r.IdleTime = 4f;
				r.Animations.Add(new RandomIdle.AnimProbability { Animation = RandomIdle.AnimationNames.Grimaces, Propability = 20 });
				r.Animations.Add(new RandomIdle.AnimProbability { Animation = RandomIdle.AnimationNames.Beetle, Propability = 20 });
				r.Animations.Add(new RandomIdle.AnimProbability { Animation = RandomIdle.AnimationNames.Wink, Propability = 20 });
				r.Animations.Add(new RandomIdle.AnimProbability { Animation = RandomIdle.AnimationNames.Move, Propability = 40 });
			}));
			// Each idle variant plays for its length and then goes back to Idle by itself.
			a.AddState("Grimaces", length: 1.5f, nextState: "Idle");
			a.AddState("Beetle", length: 1.5f, nextState: "Idle");
			a.AddState("Wink", length: 1f, nextState: "Idle");
			// the "Move" idle's clip calls CharacterModel.Move at its end, then the character walks while Walk is set
			a.AddState("Move", length: 0.2f, nextState: "Walk", behaviours: ClipEvent.Of("Move"));
			a.AddState("Walk", loop: true);
			// Grab is entered by the grabbing trigger from any state. It leaves for Fall once the
			// Grab bool turns false, and Fall returns to Idle after 0.3 s.
			a.AddState("Grab", loop: true, behaviours: new StateMachineBehaviour[] { Behaviour<StateChangesValue>(s => s.weightOnEnter = 0f) });
			a.AddState("Fall", length: 0.3f, nextState: "Idle");
			// After 1 s of reaction the character goes on into Eat. ReactState gets three reaction
			// names, each paired with an anim number from 1 to 3.
			a.AddState("React", length: 1f, nextState: "Eat", behaviours: Behaviour<ReactState>(r =>
			{
				r.Yukkly = "yukkly"; r.hot = "hot"; r.deelicious = "delicious";
				r.YukklyAnim = 1; r.hotAnim = 2; r.deeliciousAnim = 3;
			}));
			// Eat plays the crumbs, the eat sound and the spoon accessory together, then returns
			// to Idle after 1 s.
			a.AddState("Eat", length: 1f, nextState: "Idle", behaviours: new StateMachineBehaviour[]
			{
				Behaviour<EatEffectController>(e => e.EatEffect = "Crumbs"),
				Behaviour<CharacterStateSound>(s => s.stateType = CharacterStateSound.StateAudioType.eat),
				Behaviour<EnableCharacterAccessoire>(e => e.Accessoire = "Loeffel"),
			});
			// Besides the clap sound, StateCounter is given the int parameter ClapCount.
			a.AddState("clap", length: 1f, nextState: "Idle", behaviours: new StateMachineBehaviour[]
			{
				Behaviour<CharacterStateSound>(s => s.stateType = CharacterStateSound.StateAudioType.clap),
				Behaviour<StateCounter>(s => s.intToChange = "ClapCount"),
			});
			// The lowercase "wink" is a separate state from the idle variant "Wink". Only the wink
			// trigger reaches it, for example from the flower's PlayCharacterAnimation.
			a.AddState("wink", length: 1f, nextState: "Idle");
			a.AddState("WakeUp", length: 1f, nextState: "Idle", behaviours: Behaviour<CharacterStateSound>(s => s.stateType = CharacterStateSound.StateAudioType.wakeup));
			a.AddState("cuddle", length: 1.5f, nextState: "Idle", behaviours: Behaviour<CharacterStateSound>(s => { s.stateType = CharacterStateSound.StateAudioType.happy; s.loop = true; }));
			// Jump is entered from Idle while the Jump bool is true, which the trampoline sets.
			// ResetCondition is given that same bool name.
			a.AddState("Jump", length: 2f, nextState: "Idle", behaviours: Behaviour<ResetCondition>(r => r.BoolName = "Jump"));
			a.AddState("Drink", length: 1.5f, nextState: "Idle", behaviours: Behaviour<CharacterStateSound>(s => s.stateType = CharacterStateSound.StateAudioType.sip));
			// seated, bathing, sleeping and cycling the character keeps still (no idle variants that walk it off its seat)
			a.AddState("Sit", loop: true);
			a.AddState("SitBath", loop: true);
			a.AddState("Sleep", loop: true);
			a.AddState("Cicling", loop: true);
			// LukasIdle holds while the Lukas bool is true. Each LukasBeat trigger plays a 0.6 s
			// beat and comes back to LukasIdle.
			a.AddState("LukasIdle", loop: true);
			a.AddState("LukasBeat", length: 0.6f, nextState: "LukasIdle");
			// shaking the water off after the bath: the bathtub listens for trigger id 61 to show the splash
			a.AddState("Shake", length: 1f, nextState: "Idle", behaviours: Behaviour<OnStateTrigger>(t => t.Set("triggerId", 61)));
			// These transitions can start from any state, each on its own trigger. The trigger
			// names, including "Cancle", are the exact strings that callers have to use.
			a.AddTransition("Any", "Grab", trigger: "grabbing");
			a.AddTransition("Any", "Idle", trigger: "Cancle");
			a.AddTransition("Any", "React", trigger: "React");
			a.AddTransition("Any", "clap", trigger: "clap");
			a.AddTransition("Any", "wink", trigger: "wink");
			a.AddTransition("Any", "WakeUp", trigger: "WakeUp");
			a.AddTransition("Any", "cuddle", trigger: "cuddle");
			a.AddTransition("Any", "LukasBeat", trigger: "LukasBeat");
			a.AddTransition("Any", "Shake", trigger: "Shake");
			a.AddTransition("Any", "Drink", trigger: "Drink");
			// A RandomIdle trigger picks its target by the int RandomIdleAnimation: 0 goes to
			// Grimaces, 1 to Beetle, 2 to Wink and 3 to Move.
			a.AddTransition("Idle", "Grimaces", trigger: "RandomIdle", intName: "RandomIdleAnimation", intValue: 0);
			a.AddTransition("Idle", "Beetle", trigger: "RandomIdle", intName: "RandomIdleAnimation", intValue: 1);
			a.AddTransition("Idle", "Wink", trigger: "RandomIdle", intName: "RandomIdleAnimation", intValue: 2);
			a.AddTransition("Idle", "Move", trigger: "RandomIdle", intName: "RandomIdleAnimation", intValue: 3);
			a.AddTransition("Idle", "Walk", boolName: "Walk", boolValue: true);
			a.AddTransition("Walk", "Idle", boolName: "Walk", boolValue: false);
			a.AddTransition("Grab", "Fall", boolName: "Grab", boolValue: false);
			a.AddTransition("Idle", "Jump", boolName: "Jump", boolValue: true);
			a.AddTransition("Idle", "LukasIdle", boolName: "Lukas", boolValue: true);
			a.AddTransition("LukasIdle", "Idle", boolName: "Lukas", boolValue: false);
			// Sit and SitBath are floats with a threshold of 0.5. A value of 1 enters the state
			// from Idle; a value of 0 (not greater than 0.5) leads back.
			a.AddTransition("Idle", "Sit", floatName: "Sit", floatValue: 0.5f);
			a.AddTransition("Sit", "Idle", floatName: "Sit", floatValue: 0.5f, floatGreater: false);
			a.AddTransition("Idle", "SitBath", floatName: "SitBath", floatValue: 0.5f);
			a.AddTransition("SitBath", "Idle", floatName: "SitBath", floatValue: 0.5f, floatGreater: false);
			a.AddTransition("Idle", "Sleep", boolName: "Sleep", boolValue: true);
			// waking up (Sleep cleared) goes through WakeUp and its sound
			a.AddTransition("Sleep", "WakeUp", boolName: "Sleep", boolValue: false);
			a.AddTransition("Idle", "Cicling", boolName: "Cicling", boolValue: true);
			a.AddTransition("Cicling", "Idle", boolName: "Cicling", boolValue: false);
			// The layers get indexes 1, 2 and 3 in the order they are added, which the AddState
			// calls below use. Legs starts at weight 0, while Mouth and Hairstyle start at full
			// weight.
			a.AddLayer("Legs", 0f);
			a.AddState("Sit", 1, loop: true);
			a.AddLayer("Mouth", 1f);
			a.AddState("Mouth", 2, loop: true, behaviours: Behaviour<Smile>(s => s.FadeTime = 0.3f));
			a.AddLayer("Hairstyle", 1f);
			a.AddState("Hair", 3, loop: true);
		}

		/// <summary>
		/// Set by RegisterCharacterItems and null before it runs. Garden and bedroom levels read
		/// them when AddCharacterProps runs.
		/// </summary>
		static ItemConfig dollItem, combItem, pyjamaItem;

		/// <summary>The bar items used on the character: the doll (ItemEffectCharacter), the comb (Kamm) and the pyjama (Pyjama with its PyjamaUI icon).</summary>
		static void RegisterCharacterItems()
		{
			var hearts = Prefab("Herzen", typeof(ParticleSystem));
			// the cloud of hearts over the character, gone after a while
			var heartCloud = Prefab("Herzwolke", typeof(SpriteRenderer), typeof(ItemEffectCharacterSpawnObj), typeof(AutoDestroy));
			heartCloud.GetComponent<SpriteRenderer>().sprite = Sprite.Placeholder("Herzwolke");
			heartCloud.GetComponent<AutoDestroy>().LifeTime = 2.5f;
			// The doll turns on the Puppe accessory and fires cuddle, the state with the looping
			// happy sound. It plays the hearts 0.5 above the character and spawns the heart cloud
			// 1.5 above.
			var doll = ItemPrefab("Puppe", typeof(ItemEffectCharacter));
			var effect = doll.GetComponent<ItemEffectCharacter>();
			effect.Set("accessoireName", "Puppe");
			effect.TriggerName = "cuddle";
			effect.ParticleEffectPrefab = hearts.GetComponent<ParticleSystem>();
			effect.ParticleOffset = new Vector2(0f, 0.5f);
			effect.Set("reactWhenDraggedOtherCharacter", true);
			effect.Set("useSpawnExtras", true);
			effect.Set("spawnExtras", new[] { new ItemEffectCharacter.SpawnExtra { prefab = heartCloud, placeAtCharacterPositionOffset = new Vector3(0f, 1.5f, 0f) } });
			// The doll's one animator condition checks the Jump bool, with allowIfValueTrue off.
			effect.Set("characterAnimatorConditions", new[] { new ItemEffectCharacter.CharacterCondition { allowIfValueTrue = false, animatorBoolName = "Jump" } });
			// The doll and comb items get no UI icon; only the pyjama item passes one.
			dollItem = Item("Puppe", doll, null);

			var comb = ItemPrefab("Kamm", typeof(Kamm));
			// Each swipe direction picks one of the model's hair styles by name: up gives Hoch,
			// down Glatt, left Links and right Rechts.
			comb.GetComponent<Kamm>().Set("hairStyles", new[]
			{
				new Kamm.HairStyle { styleName = "Hoch", swipeDir = Kamm.SwipeDir.UP },
				new Kamm.HairStyle { styleName = "Glatt", swipeDir = Kamm.SwipeDir.DOWN },
				new Kamm.HairStyle { styleName = "Links", swipeDir = Kamm.SwipeDir.LEFT },
				new Kamm.HairStyle { styleName = "Rechts", swipeDir = Kamm.SwipeDir.RIGHT },
			});
			comb.GetComponent<Kamm>().Set("combSounds", new[] { Clip("kamm1", 0.5f), Clip("kamm2", 0.5f) });
			combItem = Item("Kamm", comb, null);

			var pyjama = ItemPrefab("Pyjama", typeof(Pyjama));
			var icon = Prefab("PyjamaIcon", typeof(RectTransform), typeof(UnityEngine.UI.Image), typeof(PyjamaUI));
			// The three lists are matched by index: the blue sprite goes with pyjama_blau and the
			// cloth set "Pyjama", the striped sprite with pyjama_streifen and "PyjamaStreifen".
			icon.GetComponent<PyjamaUI>().Pyjamas = new PyjamaUI.PyjamaContext
			{
				Pyjamas = new List<Sprite> { Sprite.Placeholder("PyjamaBlau"), Sprite.Placeholder("PyjamaStreifen") },
				Clips = new List<AudioClip> { Clip("pyjama_blau"), Clip("pyjama_streifen") },
				CharacterClothName = new List<string> { "Pyjama", "PyjamaStreifen" },
			};
			pyjamaItem = Item("Pyjama", pyjama, icon);
			// The pyjama item is left without an item sprite; it has the PyjamaIcon prefab
			// instead.
			pyjamaItem.ItemSprite = null;
		}

		/// <summary>
		/// Every item prefab gets a placeholder sprite, a 0.8 by 0.8 collider and the Placeable
		/// sorting layer, followed by the extra component types passed in.
		/// </summary>
		static GameObject ItemPrefab(string name, params System.Type[] types)
		{
			var all = new List<System.Type> { typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(SortingComponent) };
			all.AddRange(types);
			var go = Prefab(name, all.ToArray());
			go.GetComponent<SpriteRenderer>().sprite = Sprite.Placeholder(name);
			go.GetComponent<BoxCollider2D>().size = new Vector2(0.8f, 0.8f);
			go.GetComponent<SortingComponent>().Set("sortingLayerName", "Placeable");
			return go;
		}

		/// <summary>Objects of the character jobs in a level: the bar items used on the character, in the garden the high striker and
		/// the objects that drive an animator (flag, trampoline, flower, bird).</summary>
		static void AddCharacterProps(Level level)
		{
			// Every level gets a CharacterSpawn. Only Kitchen, Garden and Bedroom get anything
			// more.
			level.CharacterSpawn.gameObject.AddComponent<CharacterSpawn>();
			if (level.name == "Kitchen")
				FoodTutorial(level);
			if (level.name == "Garden")
			{
				AddToBar(level, dollItem);
				AddToBar(level, combItem);
				AddToBar(level, pyjamaItem);
				HighStriker(level);
				AnimatedProps(level);
			}
			else if (level.name == "Bedroom")
				AddToBar(level, pyjamaItem);
		}

		/// <summary>The kitchen's tutorial: the bubble over the character asks for food, then for a drink, and shows the food or the drink
		/// the bar slot shows (steps of their own: Assets is used up when the bar opens).</summary>
		static void FoodTutorial(Level level)
		{
			// Two steps in order, food first and then drink. Their types are the ones
			// BuildCharacter gives every character.
			var manager = level.gameObject.AddComponent<TutorialManager>();
			var step = new TutorialManager.CharacterTutorialElement { Type = TutorialConfig.TutorialType.Freddy_Kitchen_Food };
			foreach (var food in new[] { "Apple", "Peperoni", "Fisch" }) step.Sprites.Add(Sprite.Placeholder("hint_" + food));
			manager.CharacterTutorialElements.Add(step);
			var drinkStep = new TutorialManager.CharacterTutorialElement { Type = TutorialConfig.TutorialType.Freddy_Kitchen_Drink };
			foreach (var drink in new[] { "Milch", "Saft" }) drinkStep.Sprites.Add(Sprite.Placeholder("hint_" + drink));
			manager.CharacterTutorialElements.Add(drinkStep);
		}

		/// <summary>"Lukas", the high striker: drop the character on it, tap to hit; the strong hit rings the bell, after a hit the character claps.</summary>
		static void HighStriker(Level level)
		{
			// The high striker's Lukas component is wired below, by field name, to its anchor, its
			// two zones, the gong clip and a character scale of 1.5.
			var go = NewSprite("Lukas", level.ObjectContainer.transform, new Vector3(4.5f, -1f, 0f), typeof(SortingComponent), typeof(Animator), typeof(AnimationEvent), typeof(OnStateListener), typeof(Lukas));
			go.GetComponent<SpriteRenderer>().sortingLayerName = "Placeable";
			go.GetComponent<SortingComponent>().Set("sortingLayerName", "Placeable");
			var lukas = go.GetComponent<Lukas>();
			// The anchor sits at (-0.8, -0.5). The tap zone is placed 1 unit above it, at (-0.8,
			// 0.5).
			var anchor = New("Anchor", go.transform);
			anchor.transform.localPosition = new Vector3(-0.8f, -0.5f, 0f);
			var drop = New("DropZone", go.transform, typeof(BoxCollider2D), typeof(Interaction));
			drop.GetComponent<BoxCollider2D>().size = new Vector2(2.5f, 3f);
			// the tap zone lies over the character on the anchor: its clear sprite is sorted after the anchor's children
			var beat = NewSprite("BeatZone", go.transform, new Vector3(-0.8f, 0.5f, 0f), typeof(BoxCollider2D), typeof(Interaction));
			// Fully transparent, so the tap zone has a sprite without showing anything.
			beat.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 0f);
			beat.GetComponent<BoxCollider2D>().size = new Vector2(1.2f, 1.2f);
			lukas.Set("Anchor", anchor.transform);
			lukas.Set("dragOnZoneInteraction", drop.GetComponent<Interaction>());
			lukas.Set("clickOnZoneForBeatInteraction", beat.GetComponent<Interaction>());
			lukas.Set("gongSoundForMaxHit", Clip("gong", 1.5f));
			lukas.Set("overrideCharacterScale", 1.5f);

			// The bell is a child 2 above the striker. Its ring trigger plays Ring for 1 s and
			// then returns to Still.
			var bell = NewSprite("Glocke", go.transform, new Vector3(0f, 2f, 0f), typeof(Animator));
			bell.GetComponent<SpriteRenderer>().sortingLayerName = "Placeable";
			var bellAnimator = bell.GetComponent<Animator>();
			bellAnimator.AddState("Still", loop: true);
			bellAnimator.AddState("Ring", length: 1f, nextState: "Still");
			bellAnimator.AddTransition("Any", "Ring", trigger: "ring");

			// A normal hit lasts 0.8 s and a strong hit 1.2 s. Both return to Idle and call the
			// end event. Only the strong hit also sends OnStateTrigger id 1 and enter event id 0.
			var a = go.GetComponent<Animator>();
			a.AddState("Idle", loop: true);
			a.AddState("normal", length: 0.8f, nextState: "Idle", behaviours: new StateMachineBehaviour[]
			{
				Behaviour<PlayOnState>(p => p.clipPlayOnStateStart = Clip("lukas_normal")),
				Behaviour<AnimatorEvent>(e => { e.CallEndEvent = true; e.CallEnterEventID = new List<int>(); e.CallExitEventID = new List<int>(); }),
			});
			a.AddState("strong", length: 1.2f, nextState: "Idle", behaviours: new StateMachineBehaviour[]
			{
				Behaviour<PlayOnState>(p => p.clipPlayOnStateStart = Clip("lukas_strong")),
				Behaviour<OnStateTrigger>(t => t.Set("triggerId", 1)),
				Behaviour<AnimatorEvent>(e => { e.CallEndEvent = true; e.CallEnterEventID = new List<int> { 0 }; e.CallExitEventID = new List<int>(); }),
			});
			a.AddTransition("Any", "normal", trigger: "normal");
			a.AddTransition("Any", "strong", trigger: "strong");
			// the strong hit's enter event rings the bell; at the end of a hit the level's character claps for it (confirmation)
			var events = go.GetComponent<AnimationEvent>();
			// The ring trigger is the first and only entry in Events, the one the strong state's
			// enter id 0 refers to.
			var ring = new AnimatorTrigger();
			ring.AddPersistentListener(bellAnimator, "SetTrigger", "ring");
			events.Events.Add(ring);
			events.AnimationFinish.AddPersistentListener(level, "ConfirmationEffect");
			// The listener reacts to trigger id 1, the id only the strong state sends, and plays
			// the glocke sound through PlayAudio.
			var listener = go.GetComponent<OnStateListener>();
			listener.Set("triggerIdToUse", 1);
			listener.stateEnterUnityEvent = new OnStateListener.StateEnterUnityEvent();
			var bellSound = go.AddComponent<PlayAudio>();
			bellSound.AudioClip = Clip("glocke");
			listener.stateEnterUnityEvent.AddPersistentListener(bellSound, "AudioPlay");
		}

		/// <summary>Garden objects that drive an animator: the flag (PlayAnimation, AnimatorDekoration), the trampoline
		/// (TriggerOnActiveCharacter), the flower (ChangeAnimatorBool, PlayCharacterAnimation) and the bird (PlayAnimationAtStart).</summary>
		static void AnimatedProps(Level level)
		{
			var objects = level.ObjectContainer.transform;
			// Clicking the flag fires the trigger "next", which moves it Deko0 to Deko1 to Deko2
			// and back to Deko0.
			var flag = NewSprite("Fahne", objects, new Vector3(-4f, 2f, 0f), typeof(BoxCollider2D), typeof(Interaction), typeof(Animator), typeof(SetSprite), typeof(PlayAnimation));
			var set = flag.GetComponent<SetSprite>();
			foreach (var s in new[] { "FahneSonne", "FahneMond", "FahneStern" }) set.Values.Add(Sprite.Placeholder(s));
			var pa = flag.GetComponent<Animator>();
			for (int i = 0; i < 3; i++)
			{
				// A copy of i for the lambda, so each state keeps its own sprite index (0, 1, 2)
				// into the three SetSprite values.
				int index = i;
				pa.AddState("Deko" + i, loop: true, behaviours: Behaviour<AnimatorDekoration>(d => d.SpriteIndex = index));
			}
			// (i + 1) % 3 closes the loop: for i = 2 it gives 0.
			for (int i = 0; i < 3; i++) pa.AddTransition("Deko" + i, "Deko" + ((i + 1) % 3), trigger: "next");
			var play = flag.GetComponent<PlayAnimation>();
			play.Type = PlayAnimation.AnimationType.TRIGGER;
			play.AnimationName = "next";

			var trampoline = NewSprite("Trampolin", objects, new Vector3(-0.5f, -3.5f, 0f), typeof(BoxCollider2D), typeof(Interaction), typeof(TriggerOnActiveCharacter));
			// A click calls Apply, which sets the Jump bool to true on the active character, the
			// bool the Idle to Jump transition waits for.
			trampoline.GetComponent<TriggerOnActiveCharacter>().Set("boolSetups", new[] { new TriggerOnActiveCharacter.BoolSetup { name = "Jump", value = true } });
			trampoline.GetComponent<Interaction>().Click.AddPersistentListener(trampoline.GetComponent<TriggerOnActiveCharacter>(), "Apply");

			var flower = NewSprite("Blume", objects, new Vector3(0.5f, -1.5f, 0f), typeof(BoxCollider2D), typeof(Interaction), typeof(Animator), typeof(ChangeAnimatorBool));
			var fa = flower.GetComponent<Animator>();
			fa.AddState("Zu", loop: true);
			fa.AddState("Offen", loop: true);
			// Only Zu to Offen is defined, so once open the flower stays open.
			fa.AddTransition("Zu", "Offen", boolName: "open", boolValue: true);
			var change = flower.GetComponent<ChangeAnimatorBool>();
			change.Set("boolToChange", "open");
			change.Set("newBoolValue", true);
			change.Set("useDelay", true);
			change.Set("delay", 1f);
			// A click calls Check on ChangeAnimatorBool, which sets "open" to true with a 1 s
			// delay.
			flower.GetComponent<Interaction>().Click.AddPersistentListener(change, "Check");
			// and the character winks at it
			var wink = flower.AddComponent<PlayCharacterAnimation>();
			// The trigger name matches the character's lowercase "wink" state.
			wink.TriggerName = "wink";
			flower.GetComponent<Interaction>().Click.AddPersistentListener(wink, "PlayAnimation");

			var bird = NewSprite("Vogel", objects, new Vector3(6f, 3f, 0f), typeof(Animator), typeof(PlayAnimationAtStart));
			var ba = bird.GetComponent<Animator>();
			ba.AddState("Sitzen", loop: true);
			ba.AddState("Fliegen", length: 2f, nextState: "Sitzen");
			ba.AddTransition("Any", "Fliegen", trigger: "fly");
			// At start the bird fires "fly", plays Fliegen for 2 s and then sits.
			bird.GetComponent<PlayAnimationAtStart>().TriggerName = "fly";
		}
	}
}
