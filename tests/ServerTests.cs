using System;
using Xunit;

namespace Tests
{
	// LocalData's calls over HTTP to the coupon server stand-in, replies arriving on the host's frame loop.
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
		public void AnErrorCodeReachesThePopup()
		{
			GameFixture.Boot();	// a fresh server knows no user
			Assert.False(Call(cb => LocalData.KillMonster(cb)));
			Assert.Equal("존재하지 않는 계정 정보", PopupText());
		}

		[Fact]
		public void AnErrorCodeForTheCouponListLeavesNoDiscountType()
		{
			GameFixture.Boot();
			Assert.False(Call(cb => LocalData.GetCouponList(cb)));
			Assert.Equal("존재하지 않는 계정 정보", PopupText());
			Assert.Null(LocalData.GetDiscountType(1));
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
