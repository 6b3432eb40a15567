using System.Collections.Generic;
using SoltaVio;
using UnityEngine;
using Xunit;

namespace Tests
{
	// SceneMgr's asset queue, asked through the context a scene is given.
	public class SceneLoadTests
	{
		const string Popup = "UI/Prefab/UIPopup";

		// Queues one request with a callback, lets the queue drain, returns what the callback got.
		static List<AssetLoadInfo> Load(AssetLoadInfo.TYPE type, string path, bool streaming)
		{
			var got = new List<AssetLoadInfo>();
			((Scene.IContext)SceneMgr.Instance).LoadAsset(new AssetLoadInfo(type, path, streaming, true, ThreadPriority.High, got.Add));
			GameFixture.Run("wait 1");
			return got;
		}

		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void AResourceRequestHandsTheLoadedAssetToItsCallback(bool streaming)
		{
			GameFixture.Boot();
			List<AssetLoadInfo> got = Load(AssetLoadInfo.TYPE.RESOURCE, Popup, streaming);
			Assert.Single(got);
			Assert.Same(Resources.Load(Popup), got[0].asset);
			Assert.NotNull(got[0].asset);
		}

		[Fact]
		public void AStreamingBundleRequestEndsTheLoadAndHidesTheIndicator()
		{
			GameFixture.Boot();
			List<AssetLoadInfo> got = Load(AssetLoadInfo.TYPE.BUNDLE, "monsters", true);
			Assert.Single(got);
			Assert.False(SceneMgr.IsLoading());
			Assert.False(GameFixture.Active("Progress_bar_01(Clone)"));
			Assert.Equal("launcher", GameFixture.ActiveSceneName());
		}
	}
}
