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
		public static ItemConfig Essen;

		static void RegisterItemAssets()
		{
			// the bar slot: ContentBar.ItemPrefab
			slotPrefab = Prefab("ItemUI", typeof(RectTransform), typeof(Image), typeof(ItemUI));
			slotPrefab.GetComponent<RectTransform>().sizeDelta = new Vector2(SlotSize, SlotSize);

			// food: the slot cycles through the kinds of food, each with its taste
			var food = Prefab("Essen", typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(Food));
			food.GetComponent<SpriteRenderer>().sprite = Sprite.Placeholder("Apple");
			var foodIcon = Icon("EssenIcon", typeof(FoodUI));
			var foodUi = foodIcon.GetComponent<FoodUI>();
			foodUi.ItemContext = new FoodUI.FoodContext();
			foodUi.ItemContext.FoodTypes.Add(new FoodType { MyType = FoodType.Type.Apple, Sprite = Sprite.Placeholder("Apple"), Taste = FoodType.FoodTaste.delicious });
			foodUi.ItemContext.FoodTypes.Add(new FoodType { MyType = FoodType.Type.Peperoni, Sprite = Sprite.Placeholder("Peperoni"), Taste = FoodType.FoodTaste.HOT });
			foodUi.ItemContext.FoodTypes.Add(new FoodType { MyType = FoodType.Type.Fisch, Sprite = Sprite.Placeholder("Fisch"), Taste = FoodType.FoodTaste.yukkly });
			Essen = IconItem("Essen", food, foodIcon, SaveData.DataType.Food, 3);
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
					break;
			}
		}
	}
}
