using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Facebook.Unity;
using SoltaVio;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
	// The tutorial and info scene jobs, played through the host against the coupon server stand-in.
	public class InfoTests
	{
		/// <summary>
		/// Matches the expiry line that each coupon description starts with: a four-digit year
		/// starting with 2, the month, the day, one word with no spaces, and a two-digit hour.
		/// </summary>
		const string Expiry = "2[0-9]{3}년 [0-9]{1,2}월 [0-9]{1,2}일 \\S+ [0-9]{2}시 까지 사용 가능\n";

		static string Run(params string[] commands) { return GameFixture.Run(commands); }
		static bool Active(string name) { return GameFixture.Active(name); }
		static string Text(string name) { return GameFixture.Find<Text>(name).text; }
		static Coupon[] Rows() { return UnityEngine.Object.FindObjectsOfType<Coupon>(); }

		// A first run as a guest: terms, both notices, the guest popup; ends in the tutorial.
		static void Launch()
		{
			GameFixture.Boot();
			// The two _exitBtn clicks close both notices, with a few frames between them.
			Run("click _btnTouchStart", "click _btnAllAgree", "click _agreementBtn", "frames 3", "click _exitBtn", "frames 3",
				"click _exitBtn", "frames 3", "click _btnGuest", "click _btnOK", "wait 2");
		}

		// Skips the tutorial, then gives the user coupons as boss clears do (an even clear count, then GetCoupon).
		static void ToGame(int coupons)
		{
			Launch();
			Run("click _buttonSkip", "wait 2");
			for (int i = 0; i < coupons; i++)
			{
				LocalData.KillMonster(); Run("frames 1");
				LocalData.KillMonster(); Run("frames 1");
				LocalData.GetCoupon(() => { }); Run("frames 1");
			}
		}

		static void ToInfo(int coupons)
		{
			ToGame(coupons);
			Run("click _info", "wait 2");
		}

		static void ClickRow(int index)
		{
			// Invokes the row's button directly, since rows are picked by index rather than by
			// name. The frame lets the page open.
			Rows()[index].GetComponent<Button>().onClick.Invoke();
			Run("frames 1");
		}

		// From the game scene: the reward page's confirm pushes the info scene with the coupon as UserData.
		static void ConfirmReward()
		{
			// Jumps the game straight to Reward instead of playing through a boss fight.
			UnityEngine.Object.FindObjectOfType<GameLogic>().SetState("Reward");
			Run("frames 1", "click _btnGet", "click _confirmBtn", "wait 2");
		}

		[Fact]
		public void TutorialFollowsThePagesStartsTheGameAndClosesBackToInfo()
		{
			Launch();
			Assert.True(Active("UITutorial"));
			// On first launch, the tutorial is marked as seen as soon as it opens.
			Assert.Equal(1, PlayerPrefs.GetInt("@tutorial"));
			Assert.True(Active("_buttonSkip"));
			// First launch offers Skip, not Close.
			Assert.False(Active("_buttonClose"));
			Run("page _horizontal 2");
			Assert.True(GameFixture.Find<Image>("_onImages2").enabled);
			Assert.False(GameFixture.Find<Image>("_onImages0").enabled);
			// Start appears only on the last page, index 4.
			Assert.False(Active("_buttonStart"));
			Run("page _horizontal 4");
			Assert.True(Active("_buttonStart"));
			Run("click _buttonStart", "wait 2");
			Assert.Equal("game", GameFixture.ActiveSceneName());
			Assert.True(Active("UIGame"));

			Run("click _info", "wait 2", "click _btnTutorial", "wait 2");
			// Opened again from info, the tutorial has Close instead of Skip, and no Start even on
			// the last page.
			Assert.True(Active("_buttonClose"));
			Assert.False(Active("_buttonSkip"));
			Assert.False(Active("UIInfo"));
			Run("page _horizontal 4");
			Assert.False(Active("_buttonStart"));
			// Close returns to the info scene, which shows the no-coupon sign when there are no
			// coupons.
			Run("click _buttonClose", "wait 2");
			Assert.False(Active("UITutorial"));
			Assert.True(Active("UIInfo"));
			Assert.True(Active("_textCouponInfo"));
		}

		[Fact]
		public void CouponListMakesARowPerCouponWithItsTypeImage()
		{
			ToInfo(2);
			Assert.True(Active("_couponList"));
			Assert.False(Active("_textCouponInfo"));
			Coupon[] rows = Rows();
			Assert.Equal(2, rows.Length);
			string[] names = { "10%", "FREE" };
			string[] descs = { "10% off any coffee.", "One free drink." };
			for (int i = 0; i < 2; i++)
			{
				Assert.Equal(names[i], rows[i]._discount.text);
				// Each description is the expiry line followed by the coupon text, with the dots
				// escaped for the regex.
				Assert.Matches("^" + Expiry + descs[i].Replace(".", "\\.") + "$", rows[i]._desc.text);
				// Only the image for the row's type is active: type 0 for the first coupon and 1
				// for the second.
				Assert.Equal(new[] { i }, Enumerable.Range(0, 4).Where(n => rows[i]._couponTypeImage[n].activeSelf));
			}
		}

		[Fact]
		public void NoCouponsShowsTheSignAndNoList()
		{
			ToInfo(0);
			Assert.True(Active("_textCouponInfo"));
			Assert.False(Active("_couponList"));
			Assert.Empty(Rows());
		}

		[Fact]
		public void AnEmptyCouponListFromTheServerShowsTheSign()
		{
			ToInfo(1);
			Assert.True(Active("_couponList"));
			// Replaces the list with a server-style reply that holds zero coupons.
			LocalData.CouponInfo = XMLUtil.Deserialize<CCouponInfo>("<coupon_info><coupon_count>0</coupon_count><coupon_data_list /></coupon_info>");
			// RefreshCoupon must then swap the list for the sign.
			UnityEngine.Object.FindObjectOfType<UIInfo>().RefreshCoupon();
			Assert.True(Active("_textCouponInfo"));
			Assert.False(Active("_couponList"));
		}

		[Fact]
		public void CouponDetailOpensFromARowAndFromTheReward()
		{
			ToInfo(2);
			// Row 1 is the second coupon, the free drink.
			ClickRow(1);
			Assert.True(Active("_couponPage"));
			Assert.Matches("^" + Expiry + "One free drink\\.$", Text("_desc"));
			Assert.Equal("FREE", Text("_discountType"));
			Texture barcode = GameFixture.Find<RawImage>("_barcode").texture;
			Assert.Equal(new[] { 4, 2 }, new[] { barcode.width, barcode.height });

			// Two backs leave the detail page and then the list, returning to the game scene.
			Run("click _btnBack", "click _btnBack", "wait 2");
			ConfirmReward();
			Assert.True(Active("_couponPage"));
			Assert.False(Active("_couponList"));
			Assert.Matches("^" + Expiry + "One free drink\\.$", Text("_desc"));
			Assert.NotNull(GameFixture.Find<RawImage>("_barcode").texture);
			Run("click _useButton", "click _btnOK", "wait 0.15");	// the game scene's sound manager is inactive under the push
			AudioSource sound = GameFixture.Find<AudioSource>("CSoundEffectMgr");
			// FindObjectsOfType skips inactive objects, so Find gets the sound manager that is
			// active.
			Assert.True(sound.isPlaying && sound.clip.name == "STAMP");
		}

		[Fact]
		public void UseCouponAsksFirstThenStampsAndMarksItUsed()
		{
			ToInfo(1);
			ClickRow(0);
			// Cancel closes the question without using the coupon: no panel, no stamp, and the
			// button still works.
			Run("click _useButton", "click _btnCancel", "frames 1");
			Assert.False(Active("_usePanel"));
			Assert.False(Active("_couponStamp"));
			Assert.True(GameFixture.Find<Button>("_useButton").enabled);

			// OK uses the coupon: the used panel, the stamp effect and its sound, and the use
			// button switched off.
			Run("click _useButton", "click _btnOK", "frames 1");
			Assert.True(Active("_usePanel"));
			Assert.True(GameFixture.Find<ParticleSystem>("_couponStamp").isPlaying);
			Assert.Equal("STAMP", GameFixture.Find<AudioSource>("CSoundEffectMgr").clip.name);
			Assert.False(GameFixture.Find<Button>("_useButton").enabled);
			Assert.Null(UnityEngine.Object.FindObjectOfType<UIPopup>());	// not E007: Cancel did not use it
		}

		[Fact]
		public void UsingTheSameCouponAgainGetsTheServersE007()
		{
			ToInfo(1);
			ClickRow(0);
			// Going back and reopening the row builds the page again with the button enabled, so a
			// second use reaches the server.
			Run("click _useButton", "click _btnOK", "frames 1", "click _btnBack");
			ClickRow(0);
			Assert.True(GameFixture.Find<Button>("_useButton").enabled);
			Run("click _useButton", "click _btnOK", "frames 1");
			UIPopup popup = UnityEngine.Object.FindObjectOfType<UIPopup>();
			Assert.Equal("Error", popup._title.text);
			Assert.Equal("이미 사용한 쿠폰", popup._text.text);
			// The server's error shows in a popup, and the used panel stays hidden.
			Assert.False(Active("_usePanel"));
		}

		[Fact]
		public void FacebookLoginStoresTheProfileAndLogoutOrCancelBringsTheLoginBack()
		{
			ToInfo(0);
			// The guest's id, kept to compare with the id after login.
			int guest = LocalData.UserID;
			// The two frames let the profile and the picture arrive.
			Run("click _btnFacebookLogin", "frames 2");
			Assert.True(Active("_btnFacebookLogout"));
			Assert.False(Active("_btnFacebookLogin"));
			RawImage picture = GameFixture.Find<RawImage>("_rawImage");
			Assert.True(picture.enabled);
			Assert.NotNull(picture.texture);
			// Gender and age from the profile are stored in PlayerPrefs.
			Assert.Equal("male", PlayerPrefs.GetString("@Gender"));
			Assert.Equal("Over 21", PlayerPrefs.GetString("@Age"));
			Assert.NotEqual(guest, LocalData.UserID);	// SetUserInfo now as the Facebook user

			Run("click _btnFacebookLogout");
			Assert.True(Active("_btnFacebookLogin"));
			Assert.False(Active("_btnFacebookLogout"));
			Assert.False(picture.enabled);

			// fb cancel makes the next login dialog be cancelled, so the login button stays.
			Run("fb cancel", "click _btnFacebookLogin", "frames 2");
			Assert.True(Active("_btnFacebookLogin"));
			Assert.False(Active("_btnFacebookLogout"));
		}

		// The age kept from Facebook's age_range, by which bounds it holds (min only is the login test's "Over 21").
		[Theory]
		[InlineData(null, 17, "Under 17")]
		[InlineData(18, 20, "18 - 20")]
		[InlineData(null, null, "Unknown")]
		public void AgeIsKeptFromTheAgeRangeBounds(object min, object max, string age)
		{
			ToInfo(0);
			// Only the given bounds go into age_range. A null leaves that key out.
			FB.AgeRange = new Dictionary<string, object>();
			if (min != null) FB.AgeRange["min"] = min;
			if (max != null) FB.AgeRange["max"] = max;
			Run("click _btnFacebookLogin", "frames 2");
			Assert.Equal(age, PlayerPrefs.GetString("@Age"));
		}

		[Fact]
		public void BackGoesDetailToListToGameAndStraightToGameWithUserData()
		{
			ToInfo(1);
			ClickRow(0);
			Run("click _btnBack");
			Assert.False(Active("_couponPage"));
			Assert.True(Active("_couponList"));
			// From the list, back leaves the info scene for the game.
			Run("click _btnBack", "wait 2");
			Assert.True(Active("UIGame"));
			Assert.False(Active("UIInfo"));

			ConfirmReward();
			// With the coupon pushed as UserData, back on the detail page goes straight to the
			// game.
			Run("click _btnBack", "wait 2");
			Assert.True(Active("UIGame"));
			Assert.False(Active("UIInfo"));

			// The coupon page's own back: the indicator while the list reloads, then the pushed scene pops.
			ConfirmReward();
			// Invoked directly so the check below sees the progress indicator before any frame
			// runs.
			GameFixture.Find<Button>("_backBtn").onClick.Invoke();
			Assert.True(Active("Progress_bar_01(Clone)"));
			Run("frames 1");
			Assert.False(Active("Progress_bar_01(Clone)"));
			Assert.False(Active("UIInfo"));
			Assert.True(Active("UIGame"));
			// The game resumes in Reward, the state it was in when the info scene was pushed.
			Assert.Equal("Reward", UnityEngine.Object.FindObjectOfType<GameLogic>().GetActiveState().Name);
		}

		[Fact]
		public void ExpiryTextIsTwelveHourLocalTimeAndAnUnknownTypeHidesEveryImage()
		{
			EngineHost.Reset();
			Coupon row = new GameObject("Coupon").AddComponent<Coupon>();
			row._couponTypeImage = Enumerable.Range(0, 4).Select(i => new GameObject("type" + i)).ToArray();
			row._desc = new GameObject("_desc").AddComponent<Text>();
			row._discount = new GameObject("_discount").AddComponent<Text>();
			// 14:00 local time on 5 March 2024, in Unix seconds.
			int expire = (int)new DateTimeOffset(new DateTime(2024, 3, 5, 14, 0, 0, DateTimeKind.Local)).ToUnixTimeSeconds();
			CultureInfo culture = CultureInfo.CurrentCulture;
			CultureInfo.CurrentCulture = new CultureInfo("ko-KR");	// the players' culture: "tt" is 오전/오후
			// Type 4 has no image among the four, so none is shown.
			try { row.SetCouponData(new CCouponData { _expireTime = expire, _couponDesc = "Ten off.", _simpleName = "10%", _couponType = 4 }); }
			finally { CultureInfo.CurrentCulture = culture; }
			// The hour 14 is shown as 오후 02 under ko-KR's twelve-hour format.
			Assert.Equal("2024년 3월 5일 오후 02시 까지 사용 가능\nTen off.", row._desc.text);
			Assert.DoesNotContain(row._couponTypeImage, go => go.activeSelf);
		}

		[Fact]
		public void BarcodeIsTheImageOfThatCouponIndex()
		{
			// Images of distinct sizes (a PNG header is enough for LoadImage) for coupon indexes 1 and 3.
			Func<int, int, string> png = (w, h) => Convert.ToBase64String(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0, 0, 0, 13,
				0x49, 0x48, 0x44, 0x52, 0, 0, 0, (byte)w, 0, 0, 0, (byte)h });
			// LocalData keeps the image table in a private static field. The test swaps it in and
			// puts it back in finally.
			FieldInfo images = typeof(LocalData).GetField("_couponImageInfo", BindingFlags.NonPublic | BindingFlags.Static);
			object saved = images.GetValue(null);
			CCouponInfoSingle? single = LocalData.SingleCouponInfo;
			try
			{
				images.SetValue(null, new CCouponImageInfo { _imageDataList = new List<CCouponImageData> {
					new CCouponImageData { _couponIndex = 1, _binaryImage = png(10, 1), _width = 2, _height = 2 },
					new CCouponImageData { _couponIndex = 3, _binaryImage = png(30, 3), _width = 2, _height = 2 } } });
				LocalData.SingleCouponInfo = new CCouponInfoSingle();
				// The lookup goes by coupon index, not list position: index 3 gives the 30 by 3
				// image, index 1 the one of width 10, and index 2, which is absent, gives null.
				Texture2D third = LocalData.GetBarcodeImage(3);
				Assert.Equal(new[] { 30, 3 }, new[] { third.width, third.height });
				Assert.Equal(10, LocalData.GetBarcodeImage(1).width);
				Assert.Null(LocalData.GetBarcodeImage(2));
			}
			finally
			{
				images.SetValue(null, saved);
				LocalData.SingleCouponInfo = single;
			}
		}
	}
}
