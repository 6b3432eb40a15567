using System;
using Xunit;

namespace Tests
{
	public class XmlTimeTests
	{
		[Fact]
		public void XMLUtilReadsAUserInfoReply()
		{
			CUserInfo info = XMLUtil.Deserialize<CUserInfo>(
				"<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
				"<user_info><user_id>42</user_id><stage_clear_count>3</stage_clear_count><err_code>0</err_code></user_info>");

			Assert.Equal(42, info._userID);
			Assert.Equal(3, info._stageClearCount);
			Assert.Equal("0", info._errCode);
		}

		[Fact]
		public void XMLUtilReadsACouponInfoReplyWithItsList()
		{
			CCouponInfo info = XMLUtil.Deserialize<CCouponInfo>(
				"<coupon_info><err_code>0</err_code><coupon_count>2</coupon_count><coupon_data_list>" +
				"<coupon_data><unique_index>1</unique_index><coupon_index>10</coupon_index><coupon_type>1</coupon_type>" +
				"<coupon_name>Ten off</coupon_name><expire_time>1500000000</expire_time><simple_name>Shop A</simple_name></coupon_data>" +
				"<coupon_data><unique_index>2</unique_index><coupon_index>11</coupon_index><coupon_type>2</coupon_type>" +
				"<coupon_name>Free</coupon_name><simple_name>Shop B</simple_name></coupon_data>" +
				"</coupon_data_list></coupon_info>");

			Assert.Equal("0", info._errCode);
			Assert.Equal(2, info._couponCount);
			Assert.Equal(2, info._couponDataList.Count);
			Assert.Equal(10, info._couponDataList[0]._couponIndex);
			Assert.Equal("Ten off", info._couponDataList[0]._couponName);
			Assert.Equal(1500000000, info._couponDataList[0]._expireTime);
			Assert.Equal((short)2, info._couponDataList[1]._couponType);
			Assert.Equal("Shop B", info._couponDataList[1]._simpleName);
			// A missing element leaves its field at the default.
			Assert.Equal(0, info._couponDataList[1]._expireTime);
		}

		[Fact]
		public void TimeUtilTurnsUnixSecondsIntoLocalTime()
		{
			DateTime t = TimeUtil.UnixTimeStampToDateTime(1500000000);

			Assert.Equal(DateTimeKind.Local, t.Kind);
			Assert.Equal(new DateTime(2017, 7, 14, 2, 40, 0, DateTimeKind.Utc), t.ToUniversalTime());
		}
	}
}
