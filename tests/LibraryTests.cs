/*
 * Checks the library parts one job at a time. Most tests run an Example method, which returns its
 * printed lines, and look for lines holding given fragments through At and Has. Order is checked
 * by comparing the indexes that At returns. When a fragment is missing, At fails with the whole
 * output, so the message shows what was printed instead. A few tests drive the parts directly on a
 * reset EngineHost, stepping frames by hand. They cover pool take-back, decimal parsing under
 * another culture, and a layer blend restarted mid-way.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Tests
{
	// One test per job of the library parts, through the library example's own runs, asserting on parts of its lines.
	public class LibraryTests
	{
		// The index of the first line holding every part (fails when there is none).
		static int At(List<string> lines, params string[] parts)
		{
			// Every part must sit on the same line, so a count can be tied to one moment rather
			// than matched anywhere in the output.
			int i = lines.FindIndex(l => parts.All(l.Contains));
			Assert.True(i >= 0, "no line with: " + string.Join(" & ", parts) + "\n" + string.Join("\n", lines));
			return i;
		}

		/// <summary>
		/// Has checks presence only; it says nothing about the order of the fragments.
		/// </summary>
		static void Has(List<string> lines, params string[] each) { foreach (string s in each) At(lines, s); }

		[Fact]
		public void PoolMakesANewInstanceWhenNoneIsIdleAndTakesBackEvery03s()
		{
			List<string> l = Example.Pool();
			// With none idle, GetObject #3 makes a third bullet. The periodic check then reclaims
			// inactive ones: at 0.2 s it is still in use 2, idle 1, and by 0.4 s it is in use 1,
			// idle 2.
			Has(l, "Bullet_Parent under Pool holds Bullet(off), Bullet(off)", "GetObject #3: Bullet active True at (2.0, 2.0, 3.0) under Target; in use 3, idle 0",
				"ReturnObject #1: active False under Bullet_Parent; in use 2, idle 1", "after 0.2 s: in use 2, idle 1", "after 0.4 s",
				"Retrieve: #3 active False under Bullet_Parent; in use 0, idle 3", "Particle pool t=1: playing False, in use 0, idle 1",
				"Sound pool t=1: playing False, in use 0, idle 1", "destroyed True, True, True", "after Create: in use 0, idle 3");
			At(l, "after 0.4 s", "in use 1, idle 2, #2 under Bullet_Parent");
			// At t=0.8 the particle is still counted in use; by t=1 it has stopped playing and is
			// idle.
			At(l, "Particle pool t=0.8", "in use 1, idle 0");
		}

		static CPoolElement Bullets()
		{
			// Reset clears objects from earlier tests. The template is made inside AssetScope, and
			// the pool starts with one instance, looked up by the template's name.
			EngineHost.Reset();
			GameObject bullet;
			using (EngineHost.AssetScope()) bullet = new GameObject("Bullet");
			CPoolList pool = new GameObject("Pool").AddComponent<CPoolList>();
			pool.AddPoolElement(bullet, 1);
			return pool.GetPoolElement("Bullet");
		}

		// A handed-out object destroyed with its new parent is taken back by the check; the next GetObject gives a live one.
		[Fact]
		public void PoolTakesBackAnObjectDestroyedWithItsParent()
		{
			CPoolElement bullets = Bullets();
			GameObject stage = new GameObject("Stage");
			bullets.GetObject(Vector3.zero, stage.transform);
			Object.Destroy(stage);
			// The first frame lets the stage's destruction take effect, and the 0.35 s frame
			// passes the 0.3 s check that reclaims the destroyed bullet.
			EngineHost.Frame(0.02f);
			EngineHost.Frame(0.35f);
			Assert.Empty(bullets.GetEnableList());
			GameObject next = (GameObject)bullets.GetObject(Vector3.zero, null);
			Assert.True(next != null && next.activeSelf);
		}

		// An object put away, taken back by the check and then returned by its user is idle once, so two users never share it.
		[Fact]
		public void PoolHandsAnObjectReturnedTwiceToOneUserAtATime()
		{
			CPoolElement bullets = Bullets();
			GameObject first = (GameObject)bullets.GetObject(Vector3.zero, null);
			// Turning the bullet off by hand lets the 0.35 s check reclaim it before its user also
			// returns it.
			first.SetActive(false);
			EngineHost.Frame(0.35f);
			bullets.ReturnObject(first);
			Assert.NotSame(bullets.GetObject(Vector3.zero, null), bullets.GetObject(Vector3.zero, null));
		}

		[Fact]
		public void EventsReachListenersInOrderAndNotARemovedOne()
		{
			List<string> l = Example.Events();
			// For the same event, A's line must come before B's.
			Assert.True(At(l, "A got type 1: coupon, 42") < At(l, "B got type 1: coupon, 42"));
			At(l, "B got type 2: 3.5");
			Assert.DoesNotContain(l, s => s.Contains("A got type 2"));
		}

		[Fact]
		public void TablesFillFieldsLogErrorsAndGiveTheCrc32()
		{
			List<string> l = Example.Tables();
			// The FieldName and Index lines are logged errors. GetTableData(9) is null for an
			// index the table lacks.
			Has(l, "record 1: name [Sword][of light], grade Rare, count 3, rate 0.5, reward 100+200",
				"record 2: name [Shield]", "rate 1.25, reward 50", "record 3: name [Potion], grade Common, count 10",
				"FieldName: grade", "FieldName: count", "Index : 1", "GetTableData(9) = null");
			Assert.DoesNotContain(l, s => s.Contains("Copy"));
			// ItemsXml is a private const read with GetRawConstantValue. The expected CRC-32 is
			// computed over the TextAsset's bytes and printed as eight lowercase hex digits.
			string xml = (string)typeof(Example).GetField("ItemsXml", BindingFlags.NonPublic | BindingFlags.Static).GetRawConstantValue();
			uint crc = System.IO.Hashing.Crc32.HashToUInt32(new TextAsset(xml).bytes);
			At(l, "GetCRC = 0x" + crc.ToString("x8"));
		}

		// A table's dotted decimals read the same where the culture writes a decimal comma.
		[Fact]
		public void TablesReadDottedDecimalsUnderACommaCulture()
		{
			CultureInfo culture = CultureInfo.CurrentCulture;
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			// Under de-DE the dot is a group separator, so a culture-bound float.Parse would read
			// 1.25 as 125. The finally block restores the culture for other tests.
			try
			{
				CGameTable<ExItem> table = new CGameTable<ExItem>();
				table.LoadTable(new TextAsset("<items><item><index>1</index><rate>1.25</rate></item></items>") { name = "items" });
				Assert.Equal(1.25f, table.GetTableData(1).rate);
			}
			finally { CultureInfo.CurrentCulture = culture; }
		}

		[Fact]
		public void LanguagesFallBackToEnglishAndPickTheTableSuffix()
		{
			List<string> l = Example.Languages();
			// French stays French but reads Text_en; Japanese and unknown fall back to English and
			// Text_en.
			Has(l, "English -> English, table Text_en: Hello", "French -> French, table Text_en", "Chinese -> Chinese, table Text_cn: 你好",
				"Korean -> Korean, table Text_kr: 안녕하세요", "Spanish -> Spanish", "Japanese -> English, table Text_en", "Unknown -> English, table Text_en");
		}

		[Fact]
		public void InputGivesClickDoubleClickPressAndUpUnderThePrefixUnlessLocked()
		{
			List<string> l = Example.InputEvents();
			// The expected timeline is click at 0.1, up at 0.3, double click at 0.6, press at 3.45
			// while held, and release at 4.15.
			int click = At(l, "t=0.1 Fire1 click"), up = At(l, "t=0.3 Fire1 up");
			int dbl = At(l, "t=0.6 Fire1 doubleClick"), press = At(l, "t=3.45 Fire1 press");
			Assert.True(click < up && up < dbl && dbl < press && press < At(l, "t=4.15 Fire1 up"));
			// The double-click's release reports no up of its own.
			Assert.DoesNotContain(l.Skip(dbl).TakeWhile(s => !s.StartsWith("down, held 3 s")), s => s.Contains("Fire1 up"));
			Has(l, "left (0.5, -1.0), right (0.5, 0.0), d-pad (0.0, 1.0), LT 0.8, RT 0.3", "axes still read: left (-0.5, -1.0)",
				"w + d + left shift: move (1.0, 1.0), LT 1", "a + s: move (-1.0, -1.0), LT 0", "Jump click", "Android:Joy 1:LT = 0.1, LT 0.1");
			// No timed event line may mention Fire2.
			Assert.DoesNotContain(l, s => s.StartsWith("  t=") && s.Contains("Fire2"));
		}

		[Fact]
		public void AssetsLoadUnderThePathPrefixOrFromTheBundleWithExtensions()
		{
			List<string> l = Example.Assets();
			// Orc is found under the Monster/ prefix; Troll is missing, so an error is logged.
			At(l, "\"Orc\", \"Monster/\"): Orc (GameObject)");
			Has(l, "log: Error: cannot find asset: Troll", "Orc.prefab): Orc (GameObject)", "Red.mat): Red (Material)",
				"cannot find asset: Troll.prefab", "no bundle for type Material: null",
				"name Orc, parent Stage, local position (1.0, 2.0, 3.0), local scale (2.0, 2.0, 2.0), local rotation y 90, world (13.0, 6.0, 9.0)",
				"no parent: name Orc, parent none, position (1.0, 2.0, 3.0)");
		}

		[Fact]
		public void AnimatorsBeginEndUpdateFireMarksEveryLoopAndBlend()
		{
			List<string> l = Example.Animators();
			// Idle must end before Walk begins.
			Assert.True(At(l, "Idle End") < At(l, "Walk Begin"));
			// Layer 1 reaches weight 0.5 at frame 2 and 1 at frame 4.
			Has(l, "t=1 Walk Update 0.25", "t=0.5 Aim Update 0.125", "t=4.5 Attack Update 0.249",
				"frame 2: layer 1 weight 0.5", "frame 4: layer 1 weight 1", "at once: 0.25",
				"Hit End", "playing idle_clip True, hit_clip False, active state Idle");
			// Walk runs two loops: its mark fires once in each, the second too.
			Assert.Equal(2, l.Count(s => s.Contains("mark WalkMark 0.5")));
			At(l, "mark WalkMark 0.5 fired at 0.749");
			// After Hit ends, Idle begins again.
			Assert.True(At(l, "Hit End") < l.FindLastIndex(s => s.Contains("Idle Begin")));
		}

		[Fact]
		public void CollectMatchesEachPatternAndStopsWhenTold()
		{
			List<string> l = Example.Collect();
			Has(l, "a.png ", "sub/c.png ", "b.jpg 0/1", "a.png 0/2 -> false");
			Assert.Equal(2, l.Count(s => s.EndsWith("/2")));
			Assert.DoesNotContain(l, s => s.Contains("notes.txt"));
			// The callback returning false stops the walk, so only one line ends with "-> false".
			Assert.Equal(1, l.Count(s => s.Contains("-> false")));
			// The false call lists children such as A1 and the true call lists roots only; Hidden
			// must be absent from the full list.
			string all = l[At(l, "GetAllObjectsInScene(false)")], roots = l[At(l, "GetAllObjectsInScene(true)")];
			Assert.Contains("A1", all);
			Assert.DoesNotContain("A1", roots);
			Assert.DoesNotContain("Hidden", all);
		}

		[Fact]
		public void CursorClicksTheButtonOnlyAfterTriggerEnter()
		{
			List<string> l = Example.Cursor();
			At(l, "cursor at (3.0, 2.0, 5.0)");
			int clicked = At(l, "PlayButton clicked");
			Assert.Equal(1, l.Count(s => s.Contains("PlayButton clicked")));
			// The click must fall between trigger enter and exit, and it happens exactly once.
			Assert.True(At(l, "OnTriggerEnter") < clicked && clicked < At(l, "OnTriggerExit"));
		}

		[Fact]
		public void CloudRecoShowsScanningThenTheResultAndRestarts()
		{
			List<string> l = Example.CloudReco();
			// Scanning stops on a result, shows its metadata, and the Restart Scanning button
			// turns scanning back on.
			Has(l, "Cloud Reco initialized", "first frame: CloudRecoEnabled True; OnGUI: Box: Scanning",
				"CloudRecoEnabled False; OnGUI: Box: Not scanning | Box: Metadata: poster-42 | Button: Restart Scanning",
				"Restart Scanning clicked: CloudRecoEnabled True", "next frame OnGUI: Box: Scanning | Box: Metadata: poster-42");
		}

		// CoroutineTask under SetAnimLayerWeight: a second blend started mid-blend reaches its own target.
		[Fact]
		public void ASecondLayerBlendStartedMidBlendReachesItsTarget()
		{
			EngineHost.Reset();
			// Two layers each hold one looping 1 s state, and the first frame lets ExAI start.
			var rac = new RuntimeAnimatorController { name = "AI" };
			rac.layers.Add(new RuntimeAnimatorController.Layer { states = { new RuntimeAnimatorController.State { name = "Idle", length = 1f, loop = true } } });
			rac.layers.Add(new RuntimeAnimatorController.Layer { states = { new RuntimeAnimatorController.State { name = "Aim", length = 1f, loop = true } } });
			GameObject go = new GameObject("AI");
			go.AddComponent<Animator>().runtimeAnimatorController = rac;
			ExAI ai = go.AddComponent<ExAI>();
			EngineHost.Frame(0.125f);
			ai.SetAnimLayerWeight(1, 1f, 2f);
			for (int i = 0; i < 3; i++) EngineHost.Frame(0.125f);
			// Three 0.125 s frames into a 2 s blend, the weight is only part way to 1.
			Assert.InRange(ai.Weight(1), 0.1f, 0.9f);
			// The second call must take over from the running blend; twelve frames, 1.5 s in all,
			// bring the weight to exactly 0.
			ai.SetAnimLayerWeight(1, 0f, 1f);
			for (int i = 0; i < 12; i++) EngineHost.Frame(0.125f);
			Assert.Equal(0f, ai.Weight(1));
		}
	}
}
