using System.Collections.Generic;
using SoltaVio;
using UnityEngine;
using Xunit;

namespace Tests
{
	// A controller whose states are nested classes, as in the game.
	public class TestController : Controller
	{
		public bool awoken;
		/// <summary>
		/// Set by the OnAwake hook, so the first test can see that adding the component ran Awake
		/// through to the subclass.
		/// </summary>
		protected override void OnAwake() { awoken = true; }

		/// <summary>
		/// A state is one instance kept across restarts, so begins and ends keep counting when the
		/// same state is begun again.
		/// </summary>
		public class Log : TState<TestController>
		{
			public int begins, ends;
			public float time;
			public List<string> messages = new List<string>();
			public object[] lastArgs;
			protected override void OnBegin() { begins++; }
			protected override void OnEnd() { ends++; }
			/// <summary>
			/// Sums the time given each frame: frames of 0.25 and 0.5 leave 0.75.
			/// </summary>
			protected override void OnUpdate(float t) { time += t; }
			/// <summary>
			/// Every message name is kept in order, but only the last argument array is kept.
			/// </summary>
			protected override void OnMessage(string msg, object[] obj) { messages.Add(msg); lastArgs = obj; }
		}

		/// <summary>
		/// The attribute names the owning controller type and the name SetState looks up. A state
		/// that names another type is not registered on this controller.
		/// </summary>
		[State(typeof(TestController), "a")]
		public class A : Log { }

		[State(typeof(TestController), "b")]
		public class B : Log { }
	}

	/// <summary>
	/// Declares a state named a for a different owner, so the first test can check that a state
	/// name stays with the controller type it names.
	/// </summary>
	public class OtherController : Controller
	{
		[State(typeof(OtherController), "a")]
		public class OtherA : TState<OtherController> { }
	}

	// A legacy animation controller: its AnimState classes go through AddAnimState.
	public class TestAnimController : LegacyController
	{
		protected override void OnUpdate() { }
		public float Weight() { return GetLayerWeight(0); }
		public AnimState Anim(string name)
		{
			AnimState s;
			// Anim states are keyed by the hash of their name, so the lookup hashes the same way.
			// An unknown name leaves s null.
			_animStates.TryGetValue(Animator.StringToHash(name), out s);
			return s;
		}

		// The editor's row; it must be in before Awake reads it.
		public void AddConfig(string clipName, string stateName, bool loop)
		{
			// Ties the clip name on the Animation to the named anim state, with its loop flag.
			_config.Add(new Config { clipName = clipName, stateName = stateName, loop = loop });
		}

		/// <summary>
		/// Registered through AnimState, so it goes into the anim state table and not among the
		/// plain states that SetState can pick.
		/// </summary>
		[AnimState(typeof(TestAnimController), "Idle")]
		public class Idle : TAnimState<TestAnimController> { }

		[State(typeof(TestAnimController), "walk")]
		public class Walk : TState<TestAnimController> { }
	}

	public class ControllerTests
	{
		static TestController Make()
		{
			EngineHost.Reset();
			return new GameObject("ctrl").AddComponent<TestController>();
		}

		[Fact]
		public void AwakeRegistersTheOwnersStatesThenCallsOnAwake()
		{
			TestController c = Make();
			Assert.True(c.awoken);
			Assert.Null(c.GetActiveState());

			c.SetState("a");
			Assert.IsType<TestController.A>(c.GetActiveState());
			Assert.Equal("a", c.GetActiveState().Name);
			c.SetState("b");
			Assert.IsType<TestController.B>(c.GetActiveState());

			// Unknown names change nothing.
			c.SetState("nope");
			Assert.IsType<TestController.B>(c.GetActiveState());

			// Each controller gets only the states that name its type.
			OtherController o = new GameObject("other").AddComponent<OtherController>();
			// b is declared only for TestController, so this call leaves OtherController with no
			// active state.
			o.SetState("b");
			Assert.Null(o.GetActiveState());
			o.SetState("a");
			Assert.IsType<OtherController.OtherA>(o.GetActiveState());
		}

		[Fact]
		public void AnimStateAttributeGoesToTheAnimStates()
		{
			EngineHost.Reset();
			TestAnimController c = new GameObject("anim").AddComponent<TestAnimController>();

			Assert.IsType<TestAnimController.Idle>(c.Anim("Idle"));
			c.SetState("walk");
			Assert.IsType<TestAnimController.Walk>(c.GetActiveState());
			// Anim states are not plain states.
			c.SetState("Idle");
			// Idle is only an anim state, so SetState treats it as an unknown name and Walk stays
			// active.
			Assert.IsType<TestAnimController.Walk>(c.GetActiveState());
		}

		// A legacy controller over one looping 1 s clip for its Idle state.
		static TestAnimController Legacy()
		{
			EngineHost.Reset();
			GameObject go = new GameObject("anim");
			// Kept inactive until the clip and the config row are both in place, so the
			// controller's Awake runs with them when the object is activated.
			go.SetActive(false);
			go.AddComponent<Animation>().AddClip(new AnimationClip { name = "idle_clip", length = 1f, wrapMode = WrapMode.Loop }, "idle_clip");
			TestAnimController c = go.AddComponent<TestAnimController>();
			c.AddConfig("idle_clip", "Idle", true);
			go.SetActive(true);
			return c;
		}

		[Fact]
		public void AnEventWhoseNameIsInsideAnothersIsItsOwnAndFiresUnderItsName()
		{
			TestAnimController c = Legacy();
			var fired = new List<string>();
			// IdleEnd is added first and contains Idle as a prefix, yet each must fire once under
			// its own name: Idle at 0.3 and IdleEnd at 0.8 of the 1 s loop.
			foreach (string name in new[] { "IdleEnd", "Idle" })
			{
				AnimEventNotify e = c.Anim("Idle").AddEvent(name);
				e.AddFloatValue(name == "Idle" ? 0.3f : 0.8f);
				e.OnAnimEvent = (n, v) => fired.Add(n);
			}
			c.Play("Idle");
			// Ten 0.1 s frames cover one pass of the clip, so Idle fires at 0.3 s before IdleEnd
			// at 0.8 s.
			for (int i = 0; i < 10; i++) EngineHost.Frame(0.1f);
			Assert.Equal(new[] { "Idle", "IdleEnd" }, fired);
		}

		[Fact]
		public void AWeightSetAtOnceDuringABlendStays()
		{
			TestAnimController c = Legacy();
			c.Play("Idle");
			// Starts a 2 s blend of layer 0 toward weight 0.
			c.SetAnimLayerWeight(0, 0f, 2f);
			EngineHost.Frame(0.1f);
			EngineHost.Frame(0.1f);
			// Set at once 0.2 s into the blend, the weight must stay 0.25 for the next 0.8 s,
			// while the 2 s blend would still be running.
			c.SetAnimLayerWeight(0, 0.25f);
			for (int i = 0; i < 8; i++) EngineHost.Frame(0.1f);
			Assert.Equal(0.25f, c.Weight());
		}

		[Fact]
		public void SetStateRestartsTheSameStateOnlyWithForce()
		{
			TestController c = Make();
			c.SetState("a");
			TestController.A a = (TestController.A)c.GetActiveState();

			// The same state without force causes no restart: begins stays 1 and OnEnd is not
			// called.
			c.SetState("a");
			Assert.Equal(1, a.begins);
			Assert.Equal(0, a.ends);

			// Force ends the state and begins the same instance again.
			c.SetState("a", true);
			Assert.Equal(2, a.begins);
			Assert.Equal(1, a.ends);

			c.SetState("b");
			TestController.B b = (TestController.B)c.GetActiveState();
			// Leaving a for b calls a's OnEnd once more.
			Assert.Equal(2, a.ends);
			Assert.Equal(1, b.begins);
		}

		[Fact]
		public void MessageReachesOnlyTheActiveState()
		{
			TestController c = Make();
			// Sent while no state is active, so it reaches nobody and leaves no trace in a later
			// state.
			c.Message("early");
			c.SetState("a");
			TestController.A a = (TestController.A)c.GetActiveState();
			c.Message("Hit", 3, "x");
			c.SetState("b");
			c.Message("later");

			Assert.Equal(new[] { "Hit" }, a.messages);
			// The extra arguments arrive as the object array, in order.
			Assert.Equal(new object[] { 3, "x" }, a.lastArgs);
			Assert.Equal(new[] { "later" }, ((TestController.B)c.GetActiveState()).messages);
		}

		[Fact]
		public void TheActiveStateIsUpdatedEachFrame()
		{
			TestController c = Make();
			c.SetState("a");
			TestController.A a = (TestController.A)c.GetActiveState();

			EngineHost.Frame(0.25f);
			EngineHost.Frame(0.5f);
			// Compared to 3 decimal places because the frame times are summed floats.
			Assert.Equal(0.75f, a.time, 3);

			c.SetState("b");
			EngineHost.Frame(0.25f);
			// A stays at 0.75 after it is left, because only the active state is updated.
			Assert.Equal(0.75f, a.time, 3);
			Assert.Equal(0.25f, ((TestController.B)c.GetActiveState()).time, 3);
		}
	}
}
