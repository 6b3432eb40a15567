/*
 * Checks SceneMgr through the launcher host: changing scenes, pushing one from a button, and
 * popping it. Stack reads SceneMgr's private _stack by reflection, top first as Stack<T>
 * enumerates. ActiveRoots lists the sorted root names of active transforms, showing what survived
 * a change. Roots reads a loaded scene's roots, inactive ones included.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SoltaVio;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
	// The host starts the launcher; SceneMgr changes, pushes and pops scenes.
	public class StartTests
	{
		// SceneMgr's stack, top first.
		static string[] Stack()
		{
			var stack = (Stack<SoltaVio.Scene>)typeof(SceneMgr).GetField("_stack", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(SceneMgr.Instance);
			return stack.Select(s => s.Name).ToArray();
		}

		static string[] ActiveRoots()
		{
			return Object.FindObjectsOfType<Transform>().Where(t => t.parent == null).Select(t => t.name).OrderBy(n => n).ToArray();
		}

		static GameObject[] Roots(string scene)
		{
			return SceneManager.GetSceneByName(scene).GetRootGameObjects();
		}

		[Fact]
		public void ChangeSceneShowsTheIndicatorWaitsForItsAnimationThenLeavesOnlyTheNewScene()
		{
			GameFixture.Boot();
			Assert.Equal("launcher", GameFixture.ActiveSceneName());
			Assert.Equal(new[] { "launcher" }, Stack());

			SceneMgr.ChangeScene("tutorial");
			GameFixture.Run("frames 6");	// 0.2 s of the indicator's 0.4 s animation
			Assert.True(GameFixture.Find<Animation>("Progress_bar_01(Clone)").isPlaying);
			// The old scene's screen is hidden under the indicator while its scene is still loaded.
			Assert.Equal("launcher", GameFixture.ActiveSceneName());
			Assert.False(GameFixture.Active("UILauncher"));

			// After the indicator's animation, the launcher scene is unloaded and only tutorial is
			// on the stack.
			GameFixture.Run("wait 1");
			Assert.False(GameFixture.Active("Progress_bar_01(Clone)"));
			Assert.Equal("tutorial", GameFixture.ActiveSceneName());
			Assert.False(SceneManager.GetSceneByName("launcher").IsValid());
			// The sound manager and SceneMgr roots outlive the scene change.
			Assert.Equal(new[] { "CSoundEffectMgr", "SoltaVio.SceneMgr", "UITutorial" }, ActiveRoots());
			Assert.Equal(new[] { "tutorial" }, Stack());
		}

		[Fact]
		public void ChangeSceneToAnUnknownNameLeavesTheStackAlone()
		{
			GameFixture.Boot();
			// An unknown name loads nothing, so the stack, scene and UILauncher are left as they
			// were.
			SceneMgr.ChangeScene("nowhere");
			GameFixture.Run("wait 1");
			Assert.Equal(new[] { "launcher" }, Stack());
			Assert.Equal("launcher", GameFixture.ActiveSceneName());
			Assert.True(GameFixture.Active("UILauncher"));
		}

		[Fact]
		public void PushSceneKeepsTheOldSceneDisabledAndPopSceneUnloadsTheTopAndEnablesIt()
		{
			GameFixture.Boot();
			PlayerPrefs.SetInt("@tutorial", 1);	// a second run: the tutorial has its close button
			SceneMgr.ChangeScene("info");
			// The info screen's tutorial button pushes tutorial over info, and info's roots stay
			// loaded but inactive.
			GameFixture.Run("wait 1", "click _btnTutorial", "wait 1");
			Assert.Equal(new[] { "tutorial", "info" }, Stack());
			Assert.NotEmpty(Roots("info"));
			Assert.All(Roots("info"), go => Assert.False(go.activeSelf));
			Assert.True(GameFixture.Active("UITutorial"));

			// Close pops tutorial, unloads it and re-enables info's roots.
			GameFixture.Run("click _buttonClose");
			Assert.Equal(new[] { "info" }, Stack());
			Assert.False(SceneManager.GetSceneByName("tutorial").IsValid());
			Assert.All(Roots("info"), go => Assert.True(go.activeSelf));
			Assert.True(GameFixture.Active("UIInfo"));
		}
	}
}
