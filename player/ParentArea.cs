using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
	/// <summary>
	/// The parent area with its pages (gate, settings, imprint, shop, issue dialog) under the start canvas. The pages are
	/// found by the game's own code by component and child name (UIParentArea.Init and each page's Init), so the names
	/// here are the ones the scripts look for. The IAP manager is not built here: UIParentAreaShop.Init creates it through
	/// IAP_Singleton on first use, as in the game.
	/// </summary>
	public static partial class Scenes
	{
		static UIParentArea BuildParentArea(Transform canvas)
		{
			var area = New("ParentArea", canvas, typeof(RectTransform), typeof(UIParentArea));
			Stretch(area.GetComponent<RectTransform>());
			BuildLockPage(area.transform);
			BuildSettingsPage(area.transform);
			BuildImprintPage(area.transform);
			BuildShopPage(area.transform);
			// flags for the App Store's promotional purchases; the game reads them nowhere
			New("PromotionalPurchaseHandler", canvas, typeof(RectTransform), typeof(UIStartScreenPromotionalPurchaseHandler));
			return area.GetComponent<UIParentArea>();
		}

		/// <summary>A page: a full-screen panel with an animator whose triggers start its states.</summary>
		static GameObject Page(string name, Transform parent, Type page, params string[] triggers)
		{
			var go = New(name, parent, typeof(RectTransform), typeof(Image), typeof(Animator), page);
			Stretch(go.GetComponent<RectTransform>());
			go.GetComponent<Image>().sprite = Sprite.Placeholder(name);
			PopUpAnimator(go.GetComponent<Animator>(), triggers);
			return go;
		}

		/// <summary>Idle, and for each trigger a short state of that name that goes back to Idle.</summary>
		static void PopUpAnimator(Animator animator, params string[] triggers)
		{
			animator.AddState("Idle", loop: true);
			foreach (var t in triggers)
			{
				animator.AddState(t, length: 0.5f, nextState: "Idle");
				animator.AddTransition("Any", t, trigger: t);
			}
		}

		static Text Label(string name, Transform parent, Vector2 anchoredPosition, string text)
		{
			var go = New(name, parent, typeof(RectTransform), typeof(Text));
			var rt = go.GetComponent<RectTransform>();
			rt.sizeDelta = new Vector2(600f, 80f);
			rt.anchoredPosition = anchoredPosition;
			var label = go.GetComponent<Text>();
			label.text = text;
			label.raycastTarget = false;
			return label;
		}

		static Image Picture(string name, Transform parent, Vector2 anchoredPosition)
		{
			var go = New(name, parent, typeof(RectTransform), typeof(Image));
			go.GetComponent<RectTransform>().anchoredPosition = anchoredPosition;
			go.GetComponent<RectTransform>().sizeDelta = new Vector2(80f, 80f);
			var image = go.GetComponent<Image>();
			image.sprite = Sprite.Placeholder(name);
			image.raycastTarget = false;
			return image;
		}

		/// <summary>The parental gate: the number words in Display/Text_Numbers, one slot per digit under Numbers, and the
		/// keypad under Keyboard (keys 1-9, then 0, then delete: the order UIParentAreaLock reads as key index).</summary>
		static void BuildLockPage(Transform area)
		{
			var page = Page("Lock", area, typeof(UIParentAreaLock), "PopUp", "Shake", "Success");
			Button("BtnBack", page.transform, new Vector2(-800f, 600f), null, null);
			var display = New("Display", page.transform, typeof(RectTransform));
			display.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 450f);
			Label("Text_Numbers", display.transform, Vector2.zero, "");
			var numbers = New("Numbers", page.transform, typeof(RectTransform));
			numbers.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 300f);
			for (int i = 0; i < 3; i++) Label("Number_" + (i + 1), numbers.transform, new Vector2(-150f + 150f * i, 0f), "");
			var keyboard = New("Keyboard", page.transform, typeof(RectTransform));
			keyboard.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, -150f);
			string[] keys = { "1", "2", "3", "4", "5", "6", "7", "8", "9", "0", "Delete" };
			for (int i = 0; i < keys.Length; i++)
				Button("Key_" + keys[i], keyboard.transform, new Vector2(-180f + 180f * (i % 3), 180f - 180f * (i / 3)), null, null);
		}

		/// <summary>Settings: back and shop buttons, three tab toggles (sound, links, rate the app) and their tabs.</summary>
		static void BuildSettingsPage(Transform area)
		{
			var page = Page("Settings", area, typeof(UIParentAreaSettings), "PopUp");
			var settings = page.GetComponent<UIParentAreaSettings>();
			// the tab animations on their own layer, beside the pop-up
			var animator = page.GetComponent<Animator>();
			animator.AddLayer("Tabs");
			for (int i = 1; i <= 3; i++)
			{
				animator.AddState("Tab_" + i, 1, 0.5f, true);
				animator.AddTransition("Any", "Tab_" + i, trigger: "Tab_" + i, layer: 1);
			}
			Button("BtnBack", page.transform, new Vector2(-800f, 600f), null, null);
			Button("BtnShop", page.transform, new Vector2(800f, 600f), null, null);

			string[] tabs = { "Sound", "Links", "RateApp" };
			var toggles = new Button[tabs.Length];
			var signs = new Image[tabs.Length];
			var glows = new Image[tabs.Length];
			var pages = new GameObject[tabs.Length];
			for (int i = 0; i < tabs.Length; i++)
			{
				toggles[i] = Button("Toggle" + tabs[i], page.transform, new Vector2(-300f + 300f * i, 450f), null, null);
				signs[i] = Picture("Sign", toggles[i].transform, Vector2.zero);
				glows[i] = Picture("Glow", toggles[i].transform, Vector2.zero);
				pages[i] = New("Tab" + tabs[i], page.transform, typeof(RectTransform));
			}
			settings.Set("m_Toggles", toggles).Set("m_ToggleSigns", signs).Set("m_ToggleGlows", glows).Set("m_Tabs", pages);

			BuildSoundTab(pages[0].transform);
			Button("BtnWebLink", pages[1].transform, new Vector2(0f, 100f), settings, "OnWebLinkClick", 0);
			var rating = Button("BtnRating", pages[1].transform, new Vector2(0f, -100f), null, null);
			var link = rating.gameObject.AddComponent<OpenLinkByPlattform>();
			link.LinkSetups = new[]
			{
				new OpenLinkByPlattform.LinkSetup().Set("platform", RuntimePlatform.Android),
				new OpenLinkByPlattform.LinkSetup().Set("platform", RuntimePlatform.IPhonePlayer),
			};
			rating.onClick.AddPersistentListener(link, "OpenLink");
			Button("BtnRateApp", pages[2].transform, Vector2.zero, settings, "OnRateAppClick");
		}

		/// <summary>The sound tab: the panels for sound effects and music (on, off and the two toggle buttons each), and the
		/// tracking consent switch.</summary>
		static void BuildSoundTab(Transform tab)
		{
			var sound = tab.gameObject.AddComponent<UIParentAreaSound>();
			string[] names = { "Sound", "Music" };
			var panels = new UIParentAreaSoundPanel[names.Length];
			for (int i = 0; i < names.Length; i++)
			{
				var row = New("Panel" + names[i], tab, typeof(RectTransform));
				row.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 200f - 200f * i);
				Label("Label", row.transform, new Vector2(-500f, 0f), names[i]);
				panels[i] = new UIParentAreaSoundPanel()
					.Set("m_ButtonOn", Button(names[i] + "On", row.transform, new Vector2(-200f, 0f), null, null))
					.Set("m_ButtonOff", Button(names[i] + "Off", row.transform, new Vector2(200f, 0f), null, null))
					.Set("m_ButtonToggleOn", Button(names[i] + "ToggleOn", row.transform, Vector2.zero, null, null))
					.Set("m_ButtonToggleOff", Button(names[i] + "ToggleOff", row.transform, Vector2.zero, null, null))
					.Set("m_SpriteOnActive", Sprite.Placeholder("OnActive"))
					.Set("m_SpriteOnInActive", Sprite.Placeholder("OnInactive"))
					.Set("m_SpriteOffActive", Sprite.Placeholder("OffActive"))
					.Set("m_SpriteOffInActive", Sprite.Placeholder("OffInactive"));
			}
			sound.Set("m_Panels", panels);

			var tracking = New("Tracking", tab, typeof(RectTransform), typeof(UIParentAreaSwitchTracking));
			tracking.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, -250f);
			var label = Label("Label", tracking.transform, new Vector2(-500f, 0f), "Tracking");
			var info = Label("Info", tracking.transform, new Vector2(0f, -120f), "anonymous usage statistics");
			var switchGo = New("TrackingSwitch", tracking.transform, typeof(RectTransform), typeof(UISimpleSwitchBtn));
			var switchBtn = switchGo.GetComponent<UISimpleSwitchBtn>();
			switchBtn.Set("toggleOn", Button("TrackingToggleOn", switchGo.transform, Vector2.zero, null, null))
				.Set("toggleOff", Button("TrackingToggleOff", switchGo.transform, Vector2.zero, null, null))
				.Set("indicatorOnIcon", Picture("IndicatorOn", switchGo.transform, new Vector2(120f, 0f)))
				.Set("indicatorOffIcon", Picture("IndicatorOff", switchGo.transform, new Vector2(-120f, 0f)));
			switchBtn.btnsToSwitchOn = new Button[0];
			switchBtn.btnsToSwitchOff = new Button[0];
			tracking.GetComponent<UIParentAreaSwitchTracking>().Set("switchBtn", switchBtn).Set("label", label.gameObject).Set("infoTextbelowSwitch", info.gameObject);
		}

		/// <summary>Imprint and privacy policy, each a scroll view with its scrollbar beside it.</summary>
		static void BuildImprintPage(Transform area)
		{
			var page = Page("Imprint", area, typeof(UIParentAreaImprint), "PopUp");
			Button("BtnBack", page.transform, new Vector2(-800f, 600f), null, null);
			string[] views = { "Imprint", "PrivacyPolicy" };
			var rects = new ScrollRect[views.Length];
			for (int i = 0; i < views.Length; i++)
			{
				var view = New("View" + views[i], page.transform, typeof(RectTransform));
				view.GetComponent<RectTransform>().anchoredPosition = new Vector2(-450f + 900f * i, -100f);
				var scroll = New("Scroll" + views[i], view.transform, typeof(RectTransform), typeof(ScrollRect));
				var scrollRt = scroll.GetComponent<RectTransform>();
				scrollRt.sizeDelta = new Vector2(700f, 900f);
				var content = New("Content", scroll.transform, typeof(RectTransform));
				var contentRt = content.GetComponent<RectTransform>();
				contentRt.sizeDelta = new Vector2(700f, 2000f);
				contentRt.anchoredPosition = Vector2.zero;
				Label("Text", content.transform, new Vector2(0f, 950f), views[i]);
				rects[i] = scroll.GetComponent<ScrollRect>();
				rects[i].content = contentRt;
				var bar = New("Scrollbar", view.transform, typeof(RectTransform), typeof(Image), typeof(Scrollbar));
				bar.GetComponent<RectTransform>().anchoredPosition = new Vector2(380f, -40f);
				bar.GetComponent<Image>().sprite = Sprite.Placeholder("Scrollbar");
			}
			page.GetComponent<UIParentAreaImprint>().Set("m_ScrollBars", rects);
		}

		/// <summary>The shop: one item per product of IAP_Setup (the bundle above, Doody and Citty below; without the bundle
		/// the two move into one row), the back and restore buttons and the issue dialog.</summary>
		static void BuildShopPage(Transform area)
		{
			var page = Page("Shop", area, typeof(UIParentAreaShop), "PopUp");
			var shop = page.GetComponent<UIParentAreaShop>();
			var back = Button("BtnBack", page.transform, new Vector2(-800f, 600f), null, null);

			var items = New("Items", page.transform, typeof(RectTransform));
			var row = New("ItemsRow", page.transform, typeof(RectTransform));
			var bundle = ShopItem("ItemBundle", items.transform, new Vector2(0f, 250f), SyteraProductTag.Bundle);
			var bestPrice = Picture("BestPrice", bundle.transform, new Vector2(250f, 100f));
			bundle.Set("disableWhenPurchased", new[] { bestPrice.gameObject });
			var spacer = New("BundleSpace", items.transform, typeof(RectTransform));
			foreach (var (name, tag, x) in new[] { ("ItemDoody", SyteraProductTag.Doody, -350f), ("ItemCitty", SyteraProductTag.Citty, 350f) })
			{
				var item = ShopItem(name, items.transform, new Vector2(x, -200f), tag);
				item.Set("reactToDisabledProducts", new UIParentAreaShopItem.ReactToDisabledProduct
				{
					enableFeature = true,
					productsToReactTo = new[] { SyteraProductTag.Bundle },
					newParentToUse = row.transform,
					disableGameObject = spacer,
				});
			}
			shop.Set("productDependencies", new List<UIParentAreaShop.ProductDependency>
			{
				new UIParentAreaShop.ProductDependency
				{
					triggerProducts = new List<SyteraProductTag> { SyteraProductTag.Doody, SyteraProductTag.Citty },
					disablesProducts = new List<SyteraProductTag> { SyteraProductTag.Bundle },
				},
			});

			var restore = Button("BtnRestore", page.transform, new Vector2(800f, -600f), null, null);
			var restoreBtn = restore.gameObject.AddComponent<IAP_RestoreBtnIos>();
			restoreBtn.btn = restore;
			restoreBtn.indicatorImage = Picture("Indicator", restore.transform, Vector2.zero);
			// shown on this platform too, as in an iOS build
			restoreBtn.Set("onlyShowOniOS", false);

			var debug = New("Debug", page.transform, typeof(RectTransform));
			debug.GetComponent<RectTransform>().anchoredPosition = new Vector2(-800f, -600f);

			var dialog = New("IssueDialog", page.transform, typeof(RectTransform), typeof(Image), typeof(UIParentIssueDialog));
			dialog.GetComponent<RectTransform>().sizeDelta = new Vector2(1000f, 600f);
			dialog.GetComponent<Image>().sprite = Sprite.Placeholder("IssueDialog");
			Label("TxtIssue", dialog.transform, new Vector2(0f, 100f), "The purchase could not be completed. Please check your connection and try again.");
			dialog.GetComponent<UIParentIssueDialog>()
				.Set("btnCrossClose", Button("BtnCross", dialog.transform, new Vector2(420f, 220f), null, null))
				.Set("btnOk", Button("BtnOk", dialog.transform, new Vector2(0f, -200f), null, null));
			shop.Set("issueDialog", dialog.GetComponent<UIParentIssueDialog>()).Set("btnBack", back);

			// the IAP package's debug buttons, as a development build of the shop has them: one shows and hides the issue
			// dialog, one switches to build scene 0 and back
			var debugSwitch = DebugButton("BtnDebugIssue", debug.transform, new Vector2(0f, 0f), "issue");
			debugSwitch.gameObject.AddComponent<IAP_DebugSwitchActive>().Set("btn", debugSwitch).Set("objectToSetActive", dialog);
			var debugScene = DebugButton("BtnDebugScene", debug.transform, new Vector2(0f, 180f), "scene 0");
			debugScene.gameObject.AddComponent<IAP_DebugLoadScene>().Set("btn", debugScene).Set("sceneNrToLoad", 0);
		}

		static Button DebugButton(string name, Transform parent, Vector2 anchoredPosition, string label)
		{
			var button = Button(name, parent, anchoredPosition, null, null);
			Label("Label", button.transform, Vector2.zero, label);
			return button;
		}

		/// <summary>A shop item with the children UIParentAreaShopItem looks for: BtnBG, BtnSign, Icon, TxtPrice, TxtHint.</summary>
		static UIParentAreaShopItem ShopItem(string name, Transform parent, Vector2 anchoredPosition, SyteraProductTag tag)
		{
			var go = New(name, parent, typeof(RectTransform), typeof(Animator), typeof(UIParentAreaShopItem));
			var rt = go.GetComponent<RectTransform>();
			rt.sizeDelta = new Vector2(600f, 400f);
			rt.anchoredPosition = anchoredPosition;
			PopUpAnimator(go.GetComponent<Animator>(), "PopUp");
			var bg = Button("BtnBG", go.transform, Vector2.zero, null, null);
			bg.GetComponent<RectTransform>().sizeDelta = new Vector2(600f, 400f);
			bg.GetComponent<Image>().sprite = Sprite.Placeholder(name);
			Picture("Icon", go.transform, new Vector2(-200f, 0f));
			Button("BtnSign", go.transform, new Vector2(200f, -120f), null, null);
			Label("TxtPrice", go.transform, new Vector2(0f, -120f), "");
			Label("TxtHint", go.transform, new Vector2(0f, -120f), "").gameObject.AddComponent<LS_LocalizeText>();
			return go.GetComponent<UIParentAreaShopItem>().Set("m_ProcutTag", tag);
		}
	}
}
