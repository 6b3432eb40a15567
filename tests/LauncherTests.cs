/*
 * Drives the launcher scene end to end through GameFixture. Each test boots a host, replays
 * scripted commands through Run, then asserts on the results. The commands include "click <name>",
 * "frames n", "wait s", "key" and "fb cancel". The assertions check which named objects are
 * active, their texts, PlayerPrefs values and the active scene name. SecondRun reboots on the same
 * prefs file and keeps the server, so a test can check how a first run's stored values change the
 * next run. Later tests call CFacebookMgr and UIPopup directly to pin down login throttling, age
 * text and popup callbacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
	// The launcher jobs through the host, then the rules they rest on.
	public class LauncherTests
	{
		/// <summary>
		/// These wrappers keep each test a short command script. Run returns text that later
		/// asserts search for opened links and the quit call.
		/// </summary>
		static string Run(params string[] commands) { return GameFixture.Run(commands); }
		static bool Active(string name) { return GameFixture.Active(name); }
		static string Text(string name) { return GameFixture.Find<Text>(name).text; }
		/// <summary>
		/// Open means FindObjectOfType finds a UIPopup, so a closed popup must be gone or inactive
		/// for this to be false.
		/// </summary>
		static bool PopupOpen() { return UnityEngine.Object.FindObjectOfType<UIPopup>() != null; }

		// A second run: same prefs file, same coupon server.
		static void SecondRun() { GameFixture.Boot(GameFixture.PrefsFile, keepServer: true); }

		// The coupon server stand-in's user under "guest:<uuid>" or "facebook:<id>", null when none.
		static object ServerUser(string key)
		{
			// The field is found by name through reflection, so renaming _usersByKey in
			// CouponServer breaks this helper only at run time.
			var users = (IDictionary)typeof(CouponServer).GetField("_usersByKey", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(GameFixture.Server);
			return users[key];
		}

		[Fact]
		public void TapToStartShowsTheSignInButtonsAndOnAFirstRunTheTermsFromTheServer()
		{
			GameFixture.Boot();
			// Two frames give the terms request time to answer before the title and content texts
			// are read.
			Run("click _btnTouchStart", "frames 2");
			Assert.False(Active("_btnTouchStart"));
			Assert.True(Active("_btnFacebook") && Active("_btnGuest") && Active("_agreementPage"));
			Assert.Equal("Location service terms", Text("_permissionTitles0"));
			Assert.StartsWith("Service terms\n1.", Text("_permissionContents1"));
		}

		[Fact]
		public void TermsPageOffersAgreeOnlyWithBothBoxesLoadsTheLocationTermsAndAgreeGoesToTheNotices()
		{
			GameFixture.Boot();
			// With only the first box ticked, neither the agree button nor the all-agree tick
			// shows; the second box completes the pair.
			Run("click _btnTouchStart", "click _btnFirstCheck");
			Assert.False(Active("_agreementBtn") || Active("_allAgreeCheck"));
			Run("click _btnSecondCheck");
			Assert.True(Active("_agreementBtn") && Active("_allAgreeCheck"));
			Run("click _btnAllAgree");	// both on: all-agree turns both off
			Assert.False(Active("_firstCheckOn") || Active("_secondCheckOn") || Active("_agreementBtn"));
			// The location text is filled from the server's answer, hence the frames before it is
			// read.
			Run("click _moreInfoLocation", "frames 2");
			Assert.Equal("Location service terms\n1. The game reads your location to find stages.\n2. Nothing is stored.", Text("_locationText"));
			Run("click _permissionBackBtn", "click _moreInfoService");
			Assert.True(!Active("_locationService") && Active("_servicePermission"));
			// All-agree from both off turns both on again, so the agree button is back. Agreeing
			// stores @Permission = 1, which is what lets the second run skip the terms page.
			Run("click _serviceBackBtn", "click _btnAllAgree", "click _agreementBtn", "frames 2");
			Assert.Equal(1, PlayerPrefs.GetInt("@Permission"));
			Assert.True(!Active("_agreementPage") && Active("_notice"));

			SecondRun();
			Run("click _btnTouchStart", "frames 2");
			Assert.True(!Active("_agreementPage") && Active("_notice"));
		}

		[Fact]
		public void NoticesShowTheirImageOpenTheirLinkAndTodayCheckStoresTheDayThenTheButtonsStay()
		{
			GameFixture.Boot();
			// Clicking the first notice's image opens its link, which shows up in the text Run
			// returns.
			string opened = Run("click _btnTouchStart", "click _btnAllAgree", "click _agreementBtn", "frames 2", "click _rawImage");
			Assert.Contains("/files/page0.png", opened);
			Assert.NotNull(GameFixture.Find<RawImage>("_rawImage").texture);
			// Today-check stores DateTime.Today.ToString() under Notice0 and moves on to the
			// second notice, whose image opens page1.
			opened = Run("click _todayCheckOffBtn", "frames 2", "click _rawImage");
			Assert.Equal(DateTime.Today.ToString(), PlayerPrefs.GetString("Notice0"));
			Assert.Contains("/files/page1.png", opened);
			// After the last notice closes, the launcher stays on its sign-in buttons because
			// nobody has signed in yet.
			Run("click _exitBtn", "wait 2");
			Assert.False(Active("_notice"));
			Assert.True(Active("_btnFacebook") && Active("_btnGuest"));
			Assert.Equal("launcher", GameFixture.ActiveSceneName());
		}

		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void ASecondRunSkipsANoticeCheckedTodayButNotOneCheckedAnotherDay(bool today)
		{
			GameFixture.Boot();
			// Setting @Permission skips the terms page, so the first tap leads straight to the
			// notices.
			PlayerPrefs.SetInt("@Permission", 1);
			// The stored day string is compared with today's. Today hides notice 0, so the first
			// image clicked is page1's. Yesterday shows notice 0 again.
			PlayerPrefs.SetString("Notice0", (today ? DateTime.Today : DateTime.Today.AddDays(-1)).ToString());
			SecondRun();
			string opened = Run("click _btnTouchStart", "frames 2", "click _rawImage");
			Assert.Contains(today ? "/files/page1.png" : "/files/page0.png", opened);
		}

		// Signed in to Facebook on an earlier run: the last notice leads on to the next scene.
		[Fact]
		public void NoticesEndInTheNextSceneWhenFacebookIsAlreadySignedIn()
		{
			GameFixture.Boot();
			// @tutorial = 1 sends a signed-in player to the game scene instead of the tutorial.
			PlayerPrefs.SetInt("@tutorial", 1);
			Run("click _btnTouchStart", "click _btnAllAgree", "click _agreementBtn", "frames 2", "click _btnFacebook", "frames 2", "wait 3");
			Assert.Equal("game", GameFixture.ActiveSceneName());
			SecondRun();
			// Two exit clicks close the two notices. With the earlier Facebook sign-in still in
			// force, the last one leads on to game.
			Run("frames 2", "click _btnTouchStart", "frames 2", "click _exitBtn", "frames 2", "click _exitBtn", "wait 3");
			Assert.Equal("game", GameFixture.ActiveSceneName());
		}

		[Fact]
		public void GuestCancelClosesThePopupAndOkSignsInToTheTutorialThenOnASecondRunTheGame()
		{
			GameFixture.Boot();
			// The guest button only opens a confirm popup; nothing is sent to the server until OK.
			Run("click _btnTouchStart", "click _btnGuest");
			Assert.True(PopupOpen());
			Run("click _btnCancel", "wait 2");
			Assert.False(PopupOpen());
			Assert.Equal("launcher", GameFixture.ActiveSceneName());
			// OK creates a server user keyed by the @uuid stored in prefs, then goes to the
			// tutorial.
			Run("click _btnGuest", "click _btnOK", "wait 3");
			Assert.Equal("tutorial", GameFixture.ActiveSceneName());
			Assert.NotNull(ServerUser("guest:" + PlayerPrefs.GetString("@uuid")));

			SecondRun();
			// The same uuid signs in again, and the state stored by the first run sends this
			// sign-in to game rather than the tutorial.
			Run("click _btnTouchStart", "click _btnGuest", "click _btnOK", "wait 3");
			Assert.Equal("game", GameFixture.ActiveSceneName());
		}

		[Fact]
		public void FacebookCancelBringsTheButtonsBackAndSuccessSignsInWithTheGraphAnswersStored()
		{
			GameFixture.Boot();
			// "fb cancel" makes the next Facebook dialog answer cancelled; the Facebook button
			// must still be usable afterwards.
			Run("click _btnTouchStart", "fb cancel", "click _btnFacebook", "frames 2");
			Assert.False(FB.IsLoggedIn);
			Assert.True(GameFixture.Find<Button>("_btnFacebook").isActiveAndEnabled);
			// The retry succeeds. The gender and the derived age text are written to prefs and
			// also reach the server's user record.
			Run("click _btnFacebook", "frames 2", "wait 3");
			Assert.Equal("tutorial", GameFixture.ActiveSceneName());
			Assert.Contains("publish_actions", AccessToken.CurrentAccessToken.Permissions);
			Assert.Equal("male", PlayerPrefs.GetString("@Gender"));
			Assert.Equal("Over 21", PlayerPrefs.GetString("@Age"));
			object user = ServerUser("facebook:" + FB.TestUserId);	// the reply's user: gender and age sent after it
			Assert.Equal("male", user.GetType().GetField("Gender").GetValue(user));
			Assert.Equal("Over 21", user.GetType().GetField("Age").GetValue(user));
		}

		[Fact]
		public void EscapeOpensTheQuitMenuMutedAndStoppedEscapeOrCancelUndoBothAndOkQuits()
		{
			GameFixture.Boot();
			AudioSource sound = CSoundEffectMgr.instance.GetComponent<AudioSource>();
			// The quit menu is opened twice and closed once by Escape and once by its cancel
			// button. Each time, the pause and mute must be undone.
			foreach (string close in new[] { "key Escape", "click _cancleBtn" })
			{
				Run("key Escape");
				Assert.True(Active("_quitMenu"));
				Assert.Equal(0f, Time.timeScale);
				Assert.Equal(0f, sound.volume);
				Run(close);
				Assert.False(Active("_quitMenu"));
				Assert.Equal(1f, Time.timeScale);
				Assert.Equal(1f, sound.volume);
			}
			// OK quits; Run's text records the Application.Quit call and the host raises its flag.
			Assert.Contains("Application.Quit", Run("key Escape", "click _okBtn"));
			Assert.True(EngineHost.QuitRequested);
		}

		[Theory]
		[InlineData(21, null, "Over 21")]
		[InlineData(13, 17, "13 - 17")]
		[InlineData(null, 17, "Under 17")]
		[InlineData(null, null, "Unknown")]
		public void AgeTextForEachCombinationOfMinAndMax(int? min, int? max, string age)
		{
			GameFixture.Boot();
			// Each case leaves min, max or both out of the age range. Only min gives "Over 21",
			// only max gives "Under 17", both give "13 - 17", and neither gives "Unknown".
			FB.AgeRange = new Dictionary<string, object>();
			if (min != null) FB.AgeRange["min"] = min.Value;
			if (max != null) FB.AgeRange["max"] = max.Value;
			Run("click _btnTouchStart", "click _btnFacebook", "frames 3");
			Assert.Equal(age, PlayerPrefs.GetString("@Age"));
		}

		[Fact]
		public void TheThirdLoginTryWithinTenSecondsIsRefusedAtOnceAndLaterTriesGoThrough()
		{
			GameFixture.Boot();
			var results = new List<IResult>();
			// Two cancelled logins in quick succession use up what the ten-second window allows.
			for (int i = 0; i < 2; i++)
			{
				Run("fb cancel");
				CFacebookMgr.instance.Login(results.Add);
				Run("frames 2");
			}
			Assert.True(results.Count == 2 && results[0].Cancelled && results[1].Cancelled);
			// The third try inside the window is answered synchronously with a null result instead
			// of opening a dialog.
			CFacebookMgr.instance.Login(results.Add);
			Assert.Equal(3, results.Count);		// before any frame
			Assert.Null(results[2]);
			// After 10.2 s the window has passed, so this login opens a real dialog. Its answer
			// only arrives on later frames, which is why the count stays 3.
			Run("wait 10.2");
			CFacebookMgr.instance.Login(results.Add);
			Assert.Equal(3, results.Count);		// a dialog again
			Run("frames 2");
			Assert.True(FB.IsLoggedIn);
		}

		[Theory]
		[InlineData("_btnOK", true)]
		[InlineData("_btnCancel", false)]
		public void PopupButtonRunsItsOwnCallbackAndClosesOnlyWhenItReturnsTrue(string button, bool close)
		{
			GameFixture.Boot();
			var called = new List<string>();
			// Both callbacks return the same flag, so the test shows that only the clicked
			// button's callback runs and that its return value alone decides closing.
			UIPopup.Push("Title", "Text", UIPopup.TYPE.OK | UIPopup.TYPE.CANCEL,
				"ok", () => { called.Add("_btnOK"); return close; }, "cancel", () => { called.Add("_btnCancel"); return close; });
			Run("click " + button);
			Assert.Equal(new[] { button }, called);
			Assert.Equal(!close, PopupOpen());
		}

		// The server down at the start: the terms and the notices each push a retry popup; each OK retries its own list.
		[Fact]
		public void TwoRetryPopupsShowInTurnAndEachOkRetriesItsOwnList()
		{
			// The host is not started yet, so the server address can be pointed at an unused port
			// first. Fresh info objects make the start fetch the terms and notices again.
			GameFixture.Boot(startHost: false);
			// PointAt changes COUPON_SERVER_URL, so the live value is kept here to restore once
			// both requests have failed.
			string live = Environment.GetEnvironmentVariable("COUPON_SERVER_URL");
			GameFixture.PointAt(GameFixture.FreePort());
			LocalData._termsInfo = new CTermsInfo();
			LocalData._popupInfo = new CPopupInfo();
			Host.Start();
			// Twenty frames let both requests fail and each push its retry popup.
			Run("frames 20");
			Environment.SetEnvironmentVariable("COUPON_SERVER_URL", live);
			// The first OK retries one list and the other popup remains. The second OK retries the
			// other list, after which both lists are filled.
			Run("click _btnOK", "frames 8");
			Assert.True(PopupOpen());
			Run("click _btnOK", "frames 8");
			Assert.False(PopupOpen());
			Assert.NotNull(LocalData._termsInfo._termsDataList);
			Assert.NotNull(LocalData._popupInfo._popupDataList);
		}
	}
}
