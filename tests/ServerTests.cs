using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
	// Issue 4: LocalData's calls over HTTP to the coupon server stand-in, replies arriving on the host's frame loop.
	public class ServerTests
	{
		// Calls a LocalData method with a callback and runs frames; true when the callback came.
		static bool Call(Action<Action> call)
		{
			bool done = false;
			call(() => done = true);
			GameFixture.Run("frames 8");
			return done;
		}

		static string PopupText()
		{
			UIPopup popup = UnityEngine.Object.FindObjectOfType<UIPopup>();
			return popup == null ? null : popup._text.text;
		}

		[Fact]
		public void SetUserInfoCreatesAGuestOnFirstSightAndFindsItAgain()
		{
			GameFixture.Boot();
			Assert.True(Call(cb => LocalData.SetUserInfo(cb)));
			Assert.Equal(1, LocalData.UserID);
			Assert.True(Call(cb => LocalData.SetUserInfo(cb)));
			Assert.Equal(1, LocalData.UserID);

			PlayerPrefs.SetString("@uuid", "another-device");
			Assert.True(Call(cb => LocalData.SetUserInfo(cb)));
			Assert.Equal(2, LocalData.UserID);
		}

		[Fact]
		public void KillMonsterCountsClears()
		{
			GameFixture.Boot();
			Call(cb => LocalData.SetUserInfo(cb));
			Assert.True(Call(cb => LocalData.KillMonster(cb)));
			Assert.True(Call(cb => LocalData.KillMonster(cb)));
			Assert.Equal(2, LocalData.StateClearCount);
		}

		[Fact]
		public void AnErrorCodeReachesThePopup()
		{
			GameFixture.Boot();	// a fresh server knows no user
			Assert.False(Call(cb => LocalData.KillMonster(cb)));
			Assert.Equal("존재하지 않는 계정 정보", PopupText());
		}

		[Fact]
		public void ABossClearPaysOneCouponThatIsListedAndUsedOnce()
		{
			GameFixture.Boot();
			Call(cb => LocalData.SetUserInfo(cb));
			Assert.True(Call(cb => LocalData.GetCouponList(cb)));
			Assert.Equal(0, LocalData.CouponInfo.Value._couponCount);
			Assert.Equal("0", LocalData.CouponInfo.Value._couponDataList.Single()._simpleName);

			Assert.False(Call(cb => LocalData.GetCoupon(cb)));
			Assert.Equal("쿠폰을 받기에 몬스터 킬 수가 부족", PopupText());
			Assert.Null(LocalData.SingleCouponInfo);

			Call(cb => LocalData.KillMonster(cb));
			Call(cb => LocalData.KillMonster(cb));
			Assert.True(Call(cb => LocalData.GetCoupon(cb)));
			CCouponData coupon = LocalData.SingleCouponInfo.Value._couponData;
			Assert.InRange(coupon._couponType, 0, 3);
			Assert.True(DateTimeOffset.FromUnixTimeSeconds(coupon._expireTime) > DateTimeOffset.UtcNow);
			Assert.False(Call(cb => LocalData.GetCoupon(cb)));
			Assert.Equal("이미 쿠폰을 수령", PopupText());

			Assert.True(Call(cb => LocalData.GetCouponList(cb)));
			Assert.Equal(1, LocalData.CouponInfo.Value._couponCount);
			Assert.Equal(coupon._uniqueIndex, LocalData.CouponInfo.Value._couponDataList.Single()._uniqueIndex);

			Assert.True(Call(cb => LocalData.UseCoupon(cb, coupon._uniqueIndex)));
			Assert.False(Call(cb => LocalData.UseCoupon(cb, coupon._uniqueIndex)));
			Assert.Equal("이미 사용한 쿠폰", PopupText());
		}

		[Fact]
		public void CouponImagesGiveTheBarcodeTexture()
		{
			GameFixture.Boot();
			Assert.True(Call(cb => LocalData.GetCouponImageList(cb)));
			LocalData.SingleCouponInfo = new CCouponInfoSingle();
			Texture2D barcode = LocalData.GetBarcodeImage(1);
			Assert.Equal(4, barcode.width);
			Assert.Equal(2, barcode.height);
		}

		[Fact]
		public void NoticesArriveAndTheirImageIsShown()
		{
			GameFixture.Boot();
			LocalData._popupInfo = new CPopupInfo();
			Assert.True(Call(cb => LocalData.GetPopupList(cb)));
			Assert.Equal(2, LocalData._popupInfo._popupDataList.Count);

			PlayerPrefs.SetInt("@Permission", 1);	// terms agreed: the start goes to the notices
			GameFixture.Run("click _btnTouchStart", "frames 3");
			Assert.Equal(4, GameFixture.Find<RawImage>("_rawImage").texture.width);
		}

		[Fact]
		public void TermsArriveAndTheirTextLinkIsShown()
		{
			GameFixture.Boot();
			LocalData._termsInfo = new CTermsInfo();
			Assert.True(Call(cb => LocalData.GetTermsList(cb)));
			Assert.Equal(new[] { "Location service terms", "Service terms" }, LocalData._termsInfo._termsDataList.Select(t => t._title));

			GameFixture.Run("click _btnTouchStart", "click _moreInfoLocation", "frames 3");
			Assert.StartsWith("Location service terms\n1. ", GameFixture.Find<Text>("_locationText").text);
		}

		[Fact]
		public void AServerThatIsDownGivesTheRetryPopupWhoseOkTriesAgain()
		{
			GameFixture.Boot();
			string live = Environment.GetEnvironmentVariable("COUPON_SERVER_URL");
			GameFixture.PointAt(GameFixture.FreePort());	// nothing listens there
			bool done = false;
			LocalData.SetUserInfo(() => done = true);
			GameFixture.Run("frames 8");
			Assert.False(done);
			Assert.Equal("접속이 불안정합니다. 다시 시도해 주세요", PopupText());

			Environment.SetEnvironmentVariable("COUPON_SERVER_URL", live);
			GameFixture.Run("click _btnOK", "frames 8");
			Assert.True(done);
			Assert.Equal(1, LocalData.UserID);
			Assert.Null(PopupText());
		}
	}
}
