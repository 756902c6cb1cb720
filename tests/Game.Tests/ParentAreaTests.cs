/*
 * Drives the parent area from the start screen. Settings and Shop open only after the number gate
 * (Lock) is answered, while the imprint opens directly. The helpers read scene objects by path;
 * Shown depends on the "show" command answering with "no active object" when nothing active
 * matches. Purchase facts queue an approval on StoreStandIn before tapping a buy button, and facts
 * that change global state such as sound, tracking, reachability or language put it back in
 * finally blocks so later facts start from the defaults.
 */
using System.Collections.Generic;
using System.Linq;
using Player;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	/// <summary>Jobs G1-G12: the parent area behind its gate, settings, imprint, shop and purchases, texts, debug buttons.</summary>
	public class ParentAreaTests : GameTest
	{
		/// <summary>
		/// Number words indexed by digit 0 to 9, so German[4] is "vier"; OpenThroughGate is given
		/// them to read the gate's words when the system language is German.
		/// </summary>
		static readonly string[] German = { "null", "eins", "zwei", "drei", "vier", "fünf", "sechs", "sieben", "acht", "neun" };

		/// <summary>
		/// True unless the "show" command reports that no active object matches the name.
		/// </summary>
		static bool Shown(string name) { return !Commands.Execute("show " + name).StartsWith("no active object"); }
		static string TextOf(string name) { return Find(name).GetComponent<Text>().text; }
		static string ImageOf(string name) { return Find(name).GetComponent<Image>().sprite.name; }
		static string StateOf(string name) { return Find(name).GetComponent<Animator>().CurrentStateName(); }

		/// <summary>
		/// While the parent area is open, the in-game canvas switches to ScreenSpaceOverlay. It is
		/// back to ScreenSpaceCamera once the shop's back button closes the area and the start
		/// screen shows again.
		/// </summary>
		[Fact]
		public void G1_SettingsAndShopOpenBehindTheGateAndCloseBackToTheStartScreen()
		{
			Program.Start();
			Assert.False(Shown("ParentArea"));
			Tap("ButtonSettings");
			Engine.Run(0.5f);
			Assert.True(Shown("Lock"));
			Assert.False(Shown("Settings"));
			Assert.Equal(RenderMode.ScreenSpaceOverlay, UIManager.Instance.InGameCanvas.renderMode);
			AnswerGate();
			Engine.Run(1f);
			Assert.True(Shown("Settings"));
			Assert.False(Shown("Lock"));
			Tap("BtnShop");
			Assert.True(Shown("Shop"));
			Assert.False(Shown("Lock"));
			Tap("Shop/BtnBack");
			Engine.Run(0.5f);
			Assert.False(Shown("ParentArea"));
			Assert.True(Shown("StartScreen"));
			Assert.Equal(RenderMode.ScreenSpaceCamera, UIManager.Instance.InGameCanvas.renderMode);
		}

		[Fact]
		public void G2_AWrongAnswerShakesAndReshufflesTheRightOneOpensThePage()
		{
			// A fixed random seed makes the gate's shuffled words the same on every run.
			UnityEngine.Random.InitState(3);
			Program.Start();
			Tap("ButtonShop");
			Engine.Run(0.5f);
			var before = TextOf("Text_Numbers");
			// A wrong answer plays "Shake". After a second the number words are new, the three
			// input fields are empty and the shop is still closed.
			AnswerGate(right: false);
			Assert.Equal("Shake", StateOf("Lock"));
			Engine.Run(1f);
			Assert.NotEqual(before, TextOf("Text_Numbers"));
			Assert.All(new[] { "Number_1", "Number_2", "Number_3" }, n => Assert.Equal("", TextOf(n)));
			Assert.False(Shown("Shop"));
			var solved = TextOf("Text_Numbers");
			AnswerGate();
			// The right answer plays "Success", and the shop is shown a second later.
			Assert.Equal("Success", StateOf("Lock"));
			Engine.Run(1f);
			Assert.True(Shown("Shop"));
			Assert.False(Shown("Lock"));
			// Leaving and reopening the gate always gives a new set of words.
			Tap("Shop/BtnBack");
			Tap("ButtonShop");
			Assert.NotEqual(solved, TextOf("Text_Numbers"));
		}

		[Fact]
		public void G2_DeleteStepsBackInputWaitsForTheShuffleAndBackClosesTheArea()
		{
			UnityEngine.Random.InitState(5);
			Program.Start();
			Tap("ButtonSettings");
			Engine.Run(0.5f);
			// Delete on an empty input counts as a wrong answer and shakes the lock.
			Tap("Key_Delete");
			Assert.Equal("Shake", StateOf("Lock"));
			Engine.Run(1f);
			// Delete removes the last digit typed, so "4" becomes an empty field.
			Tap("Key_4");
			Assert.Equal("4", TextOf("Number_1"));
			Tap("Key_Delete");
			Assert.Equal("", TextOf("Number_1"));
			AnswerGate(right: false);
			// Right after a wrong answer, key taps are ignored until the shuffle has run, so the
			// field keeps what it showed.
			var wrong = TextOf("Number_1");
			Tap("Key_1");
			Assert.Equal(wrong, TextOf("Number_1"));
			Engine.Run(1f);
			var words = TextOf("Text_Numbers");
			// The lock's back button closes the whole area and returns to the start screen, and
			// reopening reshuffles the words.
			Tap("Lock/BtnBack");
			Engine.Run(0.5f);
			Assert.False(Shown("ParentArea"));
			Assert.True(Shown("StartScreen"));
			Tap("ButtonSettings");
			Assert.NotEqual(words, TextOf("Text_Numbers"));
		}

		[Fact]
		public void G3_SettingsTabsSwitchAndOpenTheLinks()
		{
			Program.Start();
			OpenThroughGate("ButtonSettings");
			Assert.True(Shown("TabSound"));
			Tap("ToggleLinks");
			Assert.True(Shown("TabLinks"));
			Assert.False(Shown("TabSound"));
			// Switching to the links tab puts the Settings animator's layer 1 into "Tab_2".
			Assert.Equal("Tab_2", Find("Settings").GetComponent<Animator>().CurrentStateName(1));
			// Tab sign colours are hex bytes divided by 255: the selected tab is (0xB8, 0x88,
			// 0x58), about (0.722, 0.533, 0.345), and the other is (0xA0, 0x62, 0x28). Only the
			// selected tab shows its Glow.
			Assert.Equal(new Color(0xB8 / 255f, 0x88 / 255f, 0x58 / 255f, 1f), Find("ToggleLinks/Sign").GetComponent<Image>().color);
			Assert.Equal(new Color(0xA0 / 255f, 0x62 / 255f, 0x28 / 255f, 1f), Find("ToggleSound/Sign").GetComponent<Image>().color);
			Assert.True(Shown("ToggleLinks/Glow"));
			Assert.False(Shown("ToggleSound/Glow"));
			Tap("BtnWebLink");
			// Each link button opens the URL stored under its localization key.
			Assert.Equal(LS_LocalizationManager.instance.GetText("parent_area_settings_link_url_1"), Application.OpenedUrls.Last());
			Tap("BtnRating");
			Assert.Equal(LS_LocalizationManager.instance.GetText("info_rating_link"), Application.OpenedUrls.Last());
			Tap("ToggleRateApp");
			// Cleared first so that Single proves the rate button opens exactly one URL.
			Application.OpenedUrls.Clear();
			Tap("BtnRateApp");
			Assert.StartsWith("https://play.google.com/", Application.OpenedUrls.Single());
		}

		[Fact]
		public void G4_SoundAndMusicSwitchesMuteAndAreSaved()
		{
			try
			{
				Program.Start();
				OpenThroughGate("ButtonSettings");
				// Turning sound off swaps the On/Off images and the toggle objects, clears
				// GameManager.PlaySoundEffects and saves 0.
				Assert.Equal("OnActive", ImageOf("SoundOn"));
				Tap("SoundOff");
				Assert.Equal("OnInactive", ImageOf("SoundOn"));
				Assert.Equal("OffActive", ImageOf("SoundOff"));
				Assert.True(Shown("SoundToggleOff"));
				Assert.False(Shown("SoundToggleOn"));
				Assert.False(GameManager.Instance.PlaySoundEffects);
				// The default of 1 makes this fail if nothing was saved; the later "on" check uses
				// a default of 0 for the same reason.
				Assert.Equal(0, PlayerPrefs.GetInt("PiFy46D9FQmN", 1));
				// A second tap on SoundOff keeps sound disabled instead of toggling it back.
				Tap("SoundOff");
				Assert.False(SoundHelper.SoundEnabled);
				Tap("MusicToggleOn");
				Assert.False(GameManager.Instance.PlayMusic);
				Assert.Equal(0, PlayerPrefs.GetInt("PSFe3XMs32bJ", 1));
				Tap("SoundOn");
				Assert.True(GameManager.Instance.PlaySoundEffects);
				Assert.Equal(1, PlayerPrefs.GetInt("PiFy46D9FQmN", 0));
			}
			finally
			{
				// The sound flags are put back even if an assertion fails, so later facts start
				// with sound and music on.
				SoundHelper.SoundEnabled = true;
				SoundHelper.MusicEnabled = true;
			}
		}

		[Fact]
		public void G5_TrackingSwitchIsSavedReportedAndShownAfterARestart()
		{
			var reported = new List<bool>();
			// The tracking report hook is replaced by a list so that every value passed can be
			// checked; it is set back to null in finally.
			HelperTracking.SetTracking = reported.Add;
			try
			{
				Program.Start();
				OpenThroughGate("ButtonSettings");
				Assert.True(Shown("TrackingToggleOn"));
				Tap("TrackingToggleOn");
				Assert.True(Shown("TrackingToggleOff"));
				Assert.False(HelperTracking.IsOn());
				Assert.Equal(0, PlayerPrefs.GetInt("woodyHKpTRACK", 1));
				Assert.Equal(new[] { false }, reported);
				// A second Program.Start acts as a restart, and the off state saved in PlayerPrefs
				// has to be shown again.
				Program.Start();
				OpenThroughGate("ButtonSettings");
				Assert.True(Shown("TrackingToggleOff"));
				Assert.False(Shown("TrackingToggleOn"));
			}
			finally { HelperTracking.SetTracking = null; }
		}

		[Fact]
		public void G6_ImprintOpensWithoutTheGateAndScrollsBackToTheTop()
		{
			Program.Start();
			Tap("ButtonImprint");
			Assert.Contains("button_tap", AudioSource.Played);
			Assert.True(Shown("Imprint"));
			Assert.False(Shown("Lock"));
			Assert.Equal("PopUp", StateOf("Imprint"));
			// Scrolls the privacy view to the bottom and moves its scrollbar. Closing and
			// reopening must reset the view to the top, 1, and the scrollbar to zero within 0.2
			// seconds.
			var scroll = Find("ScrollPrivacyPolicy").GetComponent<ScrollRect>();
			scroll.verticalNormalizedPosition = 0f;
			Find("ViewPrivacyPolicy/Scrollbar").GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, -300f);
			Tap("Imprint/BtnBack");
			Assert.True(Shown("StartScreen"));
			Tap("ButtonImprint");
			Engine.Run(0.2f);
			Assert.Equal(1f, scroll.verticalNormalizedPosition, 3);
			Assert.Equal(Vector2.zero, Find("ViewPrivacyPolicy/Scrollbar").GetComponent<RectTransform>().anchoredPosition);
		}

		[Fact]
		public void G7_ShopShowsStorePricesAndAnOwnedBundleOwnsEveryItem()
		{
			Program.Start();
			OpenThroughGate("ButtonShop");
			foreach (var item in new[] { "ItemBundle", "ItemDoody", "ItemCitty" })
			{
				// Before any purchase, all three items show the store's price, a locked icon and
				// the not-purchased sign, and BestPrice is shown.
				Assert.Equal(StoreStandIn.PlaceholderPrice, TextOf(item + "/TxtPrice"));
				Assert.Equal("IconLocked", ImageOf(item + "/Icon"));
				Assert.Equal("IconSignNotPurchased", ImageOf(item + "/BtnSign"));
			}
			Assert.True(Shown("BestPrice"));
			// Lets the next purchase of "Bundle" succeed. Buying the bundle marks all three items
			// purchased and unlocked, hides their prices and BestPrice, unlocks both characters,
			// saves the bundle's purchased flag as 1 and leaves no issue dialog.
			StoreStandIn.ApproveNextPurchaseForTest("Bundle");
			Tap("ItemBundle/BtnSign");
			Engine.Run(0.2f);
			foreach (var item in new[] { "ItemBundle", "ItemDoody", "ItemCitty" })
			{
				Assert.Equal("Purchased", TextOf(item + "/TxtHint"));
				Assert.False(Shown(item + "/TxtPrice"));
				Assert.Equal("IconUnLocked", ImageOf(item + "/Icon"));
			}
			Assert.False(Shown("BestPrice"));
			Assert.True(SyteraProducts.IsKittyUnlocked() && SyteraProducts.IsDoodyUnlocked());
			Assert.Equal(1, PlayerPrefs.GetInt("IAP_Product_KEY_PURCHASED_STATE_Bundle", 0));
			Assert.Equal("PopUp", StateOf("ItemBundle"));
			Assert.False(Shown("IssueDialog"));
		}

		[Fact]
		public void G7_OwningDoodyAndCittyHidesTheBundleAndPutsThemInOneRow()
		{
			Program.Start();
			OpenThroughGate("ButtonShop");
			foreach (var item in new[] { "ItemDoody", "ItemCitty" })
			{
				// Substring(4) drops the "Item" prefix, so "ItemDoody" becomes the product id
				// "Doody".
				StoreStandIn.ApproveNextPurchaseForTest(item.Substring(4));
				Tap(item + "/BtnBG");
				Engine.Run(0.2f);
				// The bundle stays on offer after Doody alone and is hidden once Citty is owned
				// too. The two items then share the "ItemsRow" parent, and BundleSpace is hidden.
				Assert.Equal(item == "ItemDoody", Shown("ItemBundle"));
			}
			Assert.Equal("ItemsRow", Find("ItemDoody").transform.parent.name);
			Assert.Equal("ItemsRow", Find("ItemCitty").transform.parent.name);
			Assert.False(Shown("BundleSpace"));
		}

		[Fact]
		public void G8_ADeclinedPurchaseShowsTheIssueDialogAndOfflineNoPurchaseStarts()
		{
			try
			{
				Program.Start();
				OpenThroughGate("ButtonShop");
				// No approval is queued, so the purchase is declined: the issue dialog shows,
				// Doody stays unpurchased and its price text is unchanged.
				Tap("ItemDoody/BtnBG");
				Engine.Run(0.2f);
				Assert.True(Shown("IssueDialog"));
				Assert.False(SyteraProductTag.Doody.IsPurchased());
				Assert.Equal(StoreStandIn.PlaceholderPrice, TextOf("ItemDoody/TxtPrice"));
				Tap("BtnOk");
				Assert.False(Shown("IssueDialog"));
				// Offline, even an approved purchase does not go through and shows the issue
				// dialog; reachability is set back in finally.
				Application.internetReachability = NetworkReachability.NotReachable;
				StoreStandIn.ApproveNextPurchaseForTest("Citty");
				Tap("ItemCitty/BtnBG");
				Engine.Run(0.2f);
				Assert.True(Shown("IssueDialog"));
				Assert.False(SyteraProductTag.Citty.IsPurchased());
			}
			finally { Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork; }
		}

		[Fact]
		public void G8_APurchaseTheStoreCannotStartShowsTheIssueDialog()
		{
			// scene 0 as Program.Start loads it, but the store does not answer its initialisation (as when offline at the start)
			Engine.Reset();
			Scenes.Register();
			SceneManager.LoadScene(0);
			StoreStandIn.Reset();
			Engine.Run(0.5f);
			OpenThroughGate("ButtonShop");
			Assert.Equal("-", TextOf("ItemDoody/TxtPrice"));
			Tap("ItemDoody/BtnBG");
			Engine.Run(0.2f);
			Assert.True(Shown("IssueDialog"));
		}

		[Fact]
		public void G9_RestoreSpinsTheIndicatorAndOfflineShowsTheIssueDialog()
		{
			try
			{
				Program.Start();
				OpenThroughGate("ButtonShop");
				var indicator = Find("BtnRestore/Indicator").transform;
				Tap("BtnRestore");
				// Two seconds of restore must leave the indicator rotated. A restore started
				// offline shows the issue dialog instead.
				Engine.Run(2f);
				Assert.NotEqual(Quaternion.identity, indicator.rotation);
				Assert.False(Shown("IssueDialog"));
				Application.internetReachability = NetworkReachability.NotReachable;
				Tap("BtnRestore");
				Assert.True(Shown("IssueDialog"));
			}
			finally { Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork; }
		}

		[Fact]
		public void G10_TheStoreStartsWithProductsUnowned()
		{
			Program.Start();
			// After start the purchase manager sits under "Manager" with its initialisation done.
			// The first-start flag is saved as 0, Doody's local price is stored, Kitty is still
			// locked and the start screen's promotional purchase handler exists.
			var manager = IAP_PurchaseManager.Instance();
			Assert.Equal("Manager", manager.transform.parent.name);
			Assert.True(manager.IsInitDone());
			Assert.Equal(0, PlayerPrefs.GetInt("IAP_M_KEY_PREF_FIRST_APP_START", 1));
			Assert.Equal(StoreStandIn.PlaceholderPrice, PlayerPrefs.GetString("IAP_Product_KEY_META_LOCAL_PRICE_Doody"));
			Assert.False(SyteraProducts.IsKittyUnlocked());
			Assert.NotNull(UnityEngine.Object.FindObjectOfType<UIStartScreenPromotionalPurchaseHandler>());
		}

		[Fact]
		public void G11_TextsFollowTheSystemLanguage()
		{
			try
			{
				// With German as system language the gate shows German number words, which is why
				// German is passed to OpenThroughGate. An unknown localization key comes back as
				// the key itself.
				Application.systemLanguage = SystemLanguage.German;
				Program.Start();
				OpenThroughGate("ButtonShop", German);   // the gate's number words are German
				Assert.True(Shown("Shop"));
				Assert.Equal("no_such_key", LS_LocalizationManager.Instance().GetText("no_such_key"));
			}
			finally { Application.systemLanguage = SystemLanguage.English; }
		}

		[Fact]
		public void G12_DebugButtonsSwitchTheIssueDialogAndReloadScene0()
		{
			Program.Start();
			OpenThroughGate("ButtonShop");
			// The debug issue button shows and hides the issue dialog, and its label reads "back"
			// while the dialog is up and "issue" when it is not.
			Tap("BtnDebugIssue");
			Assert.True(Shown("IssueDialog"));
			Assert.Equal("back", TextOf("BtnDebugIssue/Label"));
			Tap("BtnDebugIssue");
			Assert.False(Shown("IssueDialog"));
			Assert.Equal("issue", TextOf("BtnDebugIssue/Label"));
			// The scene button reloads scene 0 back to the start screen; a purchase after the
			// reload still reaches the issue dialog and logs no errors.
			Tap("BtnDebugScene");
			Engine.Run(1f);
			Assert.True(Shown("StartScreen"));
			Assert.False(Shown("ParentArea"));
			OpenThroughGate("ButtonShop");
			Tap("ItemDoody/BtnBG");
			Engine.Run(0.2f);
			Assert.True(Shown("IssueDialog"));
			Assert.Empty(Engine.Errors);
		}

		[Fact]
		public void B12_APurchaseFromTheLockedMeadowUnlocksIt()
		{
			Play();
			// The sign to the locked meadow locks the UI and offers ButtonUnlock, which leads
			// through the gate to the shop. Buying Citty there and going back unlocks the UI,
			// shows the ContentBar and makes Meadow the active level.
			Commands.Execute("tap SignToMeadow");
			Engine.Run(1.5f);
			Assert.True(UIManager.Instance.IsLocked);
			OpenThroughGate("ButtonUnlock");
			StoreStandIn.ApproveNextPurchaseForTest("Citty");
			Tap("ItemCitty/BtnBG");
			Engine.Run(0.2f);
			Tap("Shop/BtnBack");
			Engine.Run(1f);
			Assert.False(UIManager.Instance.IsLocked);
			Assert.True(Shown("ContentBar"));
			Assert.Equal("Meadow", GameManager.Instance.LevelManger.ActiveLevel.name);
		}
	}
}
