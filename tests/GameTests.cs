/*
 * Plays the game scene through host commands (clicks, marker tracking, look angles, taps and
 * simulated waits) and checks its states, sounds and UI at each step. The static helpers look up
 * live objects by type on each call, since scenes and enemies are created and destroyed as play
 * goes on. ToGame, ToFight and ToBossFight build on one another, so each test starts from a later
 * point on the same path: guest sign-in, marker found, search, fight, boss. GameFixture.Boot seeds
 * Random, so the monster pick and the search rolls repeat from run to run. Several tests wait just
 * short of a threshold and then just past it to pin down when a change happens.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Vuforia;
using Xunit;

namespace Tests
{
	// The game scene's jobs through the host (a guest in the game scene, seeded Random), then their rules.
	public class GameTests
	{
		/// <summary>
		/// These are the prompts for the first stage's marker, the boss marker, and the touch the
		/// game asks for once a marker has been found.
		/// </summary>
		const string StartMark = "CGV로고를 네모안에 위치시켜 주세요.", BossMark = "7층보스를 네모안에 위치시켜 주세요", Touch = "아이콘을 터치해 주세요.";

		static string R(params string[] c) { return GameFixture.Run(c); }
		static GameLogic Logic { get { return UnityEngine.Object.FindObjectOfType<GameLogic>(); } }
		static string State { get { return Logic.GetActiveState().Name; } }
		static AudioSource Sound { get { return UnityEngine.Object.FindObjectOfType<CSoundEffectMgr>().GetComponent<AudioSource>(); } }
		/// <summary>
		/// Gives a clip name only while a looping clip plays. A one-shot effect or silence gives
		/// null, which lets tests tell the background loops from effects.
		/// </summary>
		static string Loop { get { return Sound.isPlaying && Sound.loop ? Sound.clip.name : null; } }
		static string Text(string name) { return GameFixture.Find<Text>(name).text; }
		/// <summary>
		/// Enemy components that are disabled are left out.
		/// </summary>
		static List<EnemyAIController> Enemies { get { return UnityEngine.Object.FindObjectsOfType<EnemyAIController>().Where(e => e.enabled).ToList(); } }
		static string Count { get { return Logic._counter._text.text; } }
		/// <summary>
		/// The index of the first search effect that is playing, or -1 when none is. Steps 0 to 3
		/// are the search's rising levels.
		/// </summary>
		static int Step { get { return Array.FindIndex(Logic._findMonster._steps, s => s.isPlaying); } }

		// Boot, then sign in as a guest with the tutorial already seen: the game scene in FindMarker.
		static void ToGame()
		{
			GameFixture.Boot(startHost: false);
			// Marks the tutorial as seen before the host starts, so sign-in goes straight to the
			// game scene.
			PlayerPrefs.SetInt("@tutorial", 1);
			Host.Start();
			R("frames 5", "click _btnTouchStart", "click _btnAllAgree", "click _agreementBtn");
			// Closes notices while any is open, at most five.
			for (int i = 0; i < 5 && GameFixture.Active("_exitBtn"); i++) R("click _exitBtn");
			R("click _btnGuest", "click _btnOK", "wait 1.5");
		}

		static string Look(EnemyAIController e)
		{
			Vector3 p = e.transform.position;
			// Turns the enemy's position into a look command: the yaw is atan2(x, z) and the pitch
			// is minus the arcsine of y over the distance, both in degrees. An enemy at (6, 0, 0)
			// gives yaw 90 and pitch 0. InvariantCulture writes the decimals with a dot whatever
			// the current culture.
			return string.Format(CultureInfo.InvariantCulture, "look {0} {1}", Mathf.Atan2(p.x, p.z) * Mathf.Rad2Deg, -Math.Asin(p.y / p.magnitude) * Mathf.Rad2Deg);
		}

		// The search from the marker (or the boss sign) up to step 3, then the tap that starts the fight.
		static void SearchAndTap(string start = "_btnStart")
		{
			R("click " + start);
			// Waits in 1 s steps, at most 30 of them, until the fourth effect plays, because a tap
			// only starts the fight at step 3.
			for (int i = 0; i < 30 && Step != 3; i++) R("wait 1");
			R("tap", "frames 2");
		}

		/// <summary>
		/// The 2.1 s wait lets the 2 s intro finish, so the state is OnMarker before the start
		/// button is clicked.
		/// </summary>
		static void ToFight() { ToGame(); R("track _start0 TRACKED", "wait 2.1"); SearchAndTap(); }

		static void Hit(EnemyAIController e) { R(Look(e), "tap", "wait 0.6"); }

		/// <summary>
		/// Hits the first living enemy, up to 12 times in all, which covers three one-hit monsters
		/// or the three-hit boss with room for misses.
		/// </summary>
		static void KillAll() { for (int i = 0; i < 12 && Enemies.Any(e => e.Health > 0); i++) Hit(Enemies.First(e => e.Health > 0)); }

		static void ToBossFight()
		{
			ToFight();
			KillAll();
			// The 3.6 s wait gets past the clear screen to the _lead7f button, which opens the
			// search for the boss marker.
			R("wait 3.6", "click _lead7f", "track _boss TRACKED", "wait 2.1");
			SearchAndTap("_boss");
		}

		[Fact]
		public void MarkerPicksThreeMonstersPlaysTheIntroThenAsksForATouch()
		{
			ToGame();
			// Set to normal first so that the switch to continuous autofocus, caused by the
			// tracker report, can be seen.
			CameraDevice.Instance.CurrentFocusMode = CameraDevice.FocusMode.FOCUS_MODE_NORMAL;
			R("track _start1 NOT_FOUND");
			Assert.Equal(CameraDevice.FocusMode.FOCUS_MODE_CONTINUOUSAUTO, CameraDevice.Instance.CurrentFocusMode);
			Assert.Equal(StartMark, Text("_textMark"));
			Assert.True(Logic._findStartMark._rectangle.enabled);

			R("track _start0 TRACKED", "wait 0.2");
			List<string> intro = UnityEngine.Object.FindObjectsOfType<EnemyAIController>().Select(e => e.name).ToList();
			// The intro shows three distinct monsters, picked with the seeded Random.
			Assert.Equal(3, intro.Distinct().Count());
			Assert.Equal("APPEAR", Sound.clip.name);
			Assert.Equal("FindMarker", State);

			// After 2 s the intro ends: its monsters are removed and the game waits for the start
			// touch.
			R("wait 2");
			Assert.Equal("OnMarker", State);
			Assert.Empty(UnityEngine.Object.FindObjectsOfType<EnemyAIController>());
			Assert.Equal(Touch, Text("_textMark"));
			Assert.True(GameFixture.Active("_btnStart"));
			Assert.False(GameFixture.Active("_info"));
			Assert.Equal("GAMESTART", Loop);
			// Once the game is on the marker, the focus mode is no longer forced each frame.
			CameraDevice.Instance.CurrentFocusMode = CameraDevice.FocusMode.FOCUS_MODE_NORMAL;
			R("frames 1");
			Assert.Equal(CameraDevice.FocusMode.FOCUS_MODE_NORMAL, CameraDevice.Instance.CurrentFocusMode);
		}

		[Fact]
		public void SearchStepsUpWithFasterEffectsUntilATapStartsTheFight()
		{
			ToGame();
			R("track _start0 TRACKED", "wait 2.1", "click _btnStart");
			Assert.Equal("FindMonster", State);
			R("frames 3");
			Assert.Equal("SEARTCHING", Loop);
			var seen = new List<int> { Step };
			// Step 0 plays at normal speed, and each later step speeds its effect up: 1, 1.2, 1.5,
			// then 2.
			Assert.Equal(1f, Logic._findMonster._steps[0].playbackSpeed);
			// Records each new step when it appears, so a skipped or repeated step would show up
			// in seen.
			for (int i = 0; i < 30 && Step != 3; i++) { R("wait 1"); if (Step != seen.Last()) seen.Add(Step); }
			Assert.Equal(new[] { 0, 1, 2, 3 }, seen);
			Assert.Equal(new[] { 1f, 1.2f, 1.5f, 2f }, Logic._findMonster._steps.Select(s => s.playbackSpeed));
			Assert.Equal("근처에 말썽꾸러기 동물이 있습니다.", Logic._findMonster._text.text);
			Assert.True(GameFixture.Active("_topText"));

			// The tap at step 3 vibrates the device, which the host prints, and starts the fight.
			Assert.Contains("Handheld.Vibrate", R("tap"));
			Assert.Equal("Game", State);
		}

		[Fact]
		public void FightSpawnsPatrollingMonstersAndATapOnTheRayHitsOne()
		{
			ToFight();
			Assert.Equal(3, Enemies.Count);
			// The monsters spawn about 6 units away, patrol, and die in one hit.
			Assert.All(Enemies, e => { Assert.InRange(e.transform.position.magnitude, 5.95f, 6.01f); Assert.Equal("patrol", e.GetActiveState().Name); Assert.Equal(1, e.Health); });
			// The counter starts at 30 and drops by one each second.
			Assert.Equal("30", Count);
			R("wait 1.1");
			Assert.Equal("29", Count);

			// Away from every monster (the middle of the widest gap): the arrow; on one: the aim prompt.
			float[] yaws = Enemies.Select(e => Mathf.Atan2(e.transform.position.x, e.transform.position.z) * Mathf.Rad2Deg).ToArray();
			// Tries yaws every 10 degrees and keeps the one whose nearest monster is farthest
			// away, with the difference wrapped to -180..180. For a candidate at 10 and a monster
			// at 350: ((10 - 350) % 360 + 540) % 360 - 180 = 20.
			int away = Enumerable.Range(0, 36).Select(i => i * 10).OrderBy(y => -yaws.Min(a => Math.Abs(((y - a) % 360 + 540) % 360 - 180))).First();
			R("look " + away + " 0", "frames 2");
			Assert.True(GameFixture.Active("_tmArrow"));
			// With no monster in view, the arrow shows the way and the aim prompt stays hidden.
			Assert.False(GameFixture.Active("_aimOff"));
			EnemyAIController target = Enemies[0];
			R(Look(target), "wait 0.2");
			Assert.False(GameFixture.Active("_tmArrow"));
			Assert.True(GameFixture.Active("_aimOff"));
			Assert.True(GameFixture.Active("_touch"));

			// The tap casts along the view ray. The monster it hits goes to dead, with its effect
			// and sound, and the first kill image lights.
			R(Look(target), "tap");
			Assert.Equal(0, target.Health);
			Assert.Equal("dead", target.GetActiveState().Name);
			Assert.True(target._hitEffect.isPlaying);
			Assert.True(target._hitSound.isPlaying);
			Assert.Equal(new[] { true, false, false }, Logic._killCount._images.Select(i => i.enabled));
			R("wait 0.6");
			// 0.6 s later the dead monster's object is destroyed, which Unity's == null reports.
			Assert.True(target == null);
			Assert.Equal(2, Enemies.Count);
			Assert.Equal("Game", State);
		}

		[Fact]
		public void ClearLeadsToTheBossWhoseClearGetsACoupon()
		{
			ToFight();
			KillAll();
			// KillAll's last 0.6 s wait plus this 0.1 s passes the half second after the last kill
			// that clear needs.
			R("wait 0.1");
			Assert.Equal("clear", State);
			Assert.True(GameFixture.Active("_clearGame"));
			R("wait 3.1");
			// The first clear is counted in LocalData.
			Assert.Equal(1, LocalData.StageClearCount);
			Assert.True(GameFixture.Active("_lead7f"));
			Assert.Equal("WAIT7F", Sound.clip.name);

			R("click _lead7f");
			Assert.Equal("FindMarker", State);
			Assert.Equal(BossMark, Text("_textMark"));
			Assert.True(GameFixture.Active("_7f"));
			R("track _boss TRACKED", "wait 0.2");
			// The boss marker's intro shows the boss alone.
			Assert.Equal("Boss(Clone)", Assert.Single(UnityEngine.Object.FindObjectsOfType<EnemyAIController>()).name);
			R("wait 2");
			Assert.Equal("OnMarker", State);
			Assert.True(GameFixture.Find<Button>("_boss").isActiveAndEnabled);
			Assert.Equal("WARNING", Loop);

			SearchAndTap("_boss");
			EnemyAIController boss = Assert.Single(Enemies);
			Assert.True(boss._isBoss);
			// The boss takes three hits.
			Assert.Equal(3, boss.Health);
			KillAll();
			R("wait 3.5");
			Assert.Equal(2, LocalData.StageClearCount);
			Assert.True(LocalData.SingleCouponInfo.HasValue);
			Assert.Equal("Reward", State);
			Assert.True(GameFixture.Active("_btnGet"));
		}

		[Fact]
		public void RewardShowsTheCouponThenItsPageThenTheStampAndReplay()
		{
			ToBossFight();
			KillAll();
			R("wait 3.5", "click _btnGet");
			int type = LocalData.SingleCouponInfo.Value._couponData._couponType;
			Assert.True(GameFixture.Active("_box"));
			// Of the four coupon images, only the one for the won type is shown.
			Assert.Equal(Enumerable.Range(0, 4).Select(n => n == type), Logic._reward._rewardCoupon.Select(c => c.activeSelf));
			Assert.True(Logic._reward._couponEffect.isPlaying && Logic._reward._catchEffect.isPlaying);

			R("click _confirmBtn", "wait 1");
			Assert.True(GameFixture.Active("_couponPage"));
			// The coupon page shows the coupon's short name.
			Assert.Equal(LocalData.SingleCouponInfo.Value._couponData._simpleName, Text("_discountType"));
			R("click _backBtn", "wait 1");
			Assert.True(GameFixture.Active("_confirmStamp"));
			Assert.True(GameFixture.Active("_replayBtn"));
			Assert.Equal("Reward", State);

			// Replay goes back to the first stage's marker and closes the reward UI.
			R("click _replayBtn");
			Assert.Equal("FindMarker", State);
			Assert.Equal(StartMark, Text("_textMark"));
			Assert.False(GameFixture.Active("_reward"));
		}

		[Fact]
		public void TimeOverFailsThenTheLeftoversDieAndRegameSearchesAgain()
		{
			ToFight();
			// 30.5 s lets the counter run out, but the state changes only a few frames later, so
			// the loop polls up to 45 frames.
			R("wait 30.5");
			Assert.Equal("Game", State);
			for (int i = 0; i < 45 && State == "Game"; i++) R("frames 1");
			Assert.Equal("failed", State);
			Assert.True(GameFixture.Active("_fail"));
			Assert.True(GameFixture.Active("_regameBtn"));
			// The monsters keep patrolling for about 3 s after the failure: still patrolling at
			// 2.9 s, all dead by 3.1 s, and gone 0.6 s after that.
			Assert.All(Enemies, e => Assert.Equal("patrol", e.GetActiveState().Name));
			R("wait 2.9");
			Assert.All(Enemies, e => Assert.Equal("patrol", e.GetActiveState().Name));
			R("wait 0.2");
			Assert.Equal(3, Enemies.Count(e => e.GetActiveState().Name == "dead"));
			R("wait 0.6");
			Assert.Empty(Enemies);

			// Regame goes straight back to FindMonster at step 0 and hides its own button.
			R("click _regameBtn");
			Assert.Equal("FindMonster", State);
			Assert.Equal(0, Step);
			Assert.False(GameFixture.Active("_regameBtn"));
		}

		[Fact]
		public void OptionsSetTheVolumeOpenThePagesAndBackResumes()
		{
			ToGame();
			R("track _start0 TRACKED", "wait 2.1", "click _optionBtn");
			Assert.True(GameFixture.Active("_option"));
			// The options page pauses the game and stops the background loop.
			Assert.False(Logic.IsInGame());
			Assert.Null(Loop);

			// The slider stores the volume both in PlayerPrefs and on the sound source. The on and
			// off buttons switch between 0 and full volume.
			R("slide _sound 0.4");
			Assert.Equal(0.4f, PlayerPrefs.GetFloat("volume"));
			Assert.Equal(0.4f, Sound.volume);
			R("click _soundOn", "frames 1");
			Assert.Equal(0f, PlayerPrefs.GetFloat("volume"));
			Assert.True(GameFixture.Active("_soundOff"));
			R("click _soundOff", "frames 1");
			Assert.Equal(1f, Sound.volume);
			Assert.True(GameFixture.Active("_soundOn"));

			R("click _introduceBtn", "page _horizontal 2");
			// Paging to the third page lights only that page's indicator.
			Assert.Equal(new[] { false, false, true }, GameFixture.Find<UIIntroduceVR>("_introduce")._onImages.Select(i => i.enabled));
			R("click _btnIntroduceBack");
			Assert.True(GameFixture.Find<Animation>("_introduce").IsPlaying("Hide_introVR"));

			// Back plays the hide animation and resumes play, with the loop back on.
			R("click _backBtn", "frames 4");
			Assert.True(GameFixture.Find<Animation>("_option").IsPlaying("Hide_Option"));
			Assert.True(Logic.IsInGame());
			Assert.Equal("GAMESTART", Loop);

			// Closing the location page returns to options with the game still paused. Only the
			// options page's back resumes play.
			R("click _optionBtn", "click _locationBtn");
			Assert.True(GameFixture.Active("_location"));
			R("click _locationExitBtn");
			Assert.False(GameFixture.Active("_location"));
			Assert.True(GameFixture.Active("_option"));
			Assert.False(Logic.IsInGame());
			R("click _backBtn");
			Assert.True(Logic.IsInGame());
		}

		[Fact]
		public void InfoButtonShowsOnlyInFindMarkerAndOpensTheInfoScene()
		{
			ToGame();
			// The info button is shown in FindMarker. It loads the info scene, which has no
			// GameLogic.
			Assert.True(GameFixture.Active("_info"));
			R("click _info", "wait 1");
			Assert.Equal("info", GameFixture.ActiveSceneName());
			Assert.Null(Logic);
		}

		[Fact]
		public void SearchRollsEveryIntervalAMissWaitsAWholeOneAndStep4Fails()
		{
			ToGame();
			R("track _start0 TRACKED", "wait 2.1");
			Logic._level[0].probability = 0;
			R("click _btnStart", "wait 1.5");	// the roll at 1 s missed
			// A miss delays the next roll by a whole interval, so with the roll now certain the
			// step is still 0 at 1.8 s and 1 at 2.1 s. It then reaches 3 by 4.3 s, stays in
			// FindMonster at 10.8 s, and has failed by 11.4 s.
			Logic._level[0].probability = 100;
			R("tap", "wait 0.3");
			Assert.Equal(0, Step);			// nor does a tap before step 3 do anything
			Assert.Equal("FindMonster", State);
			R("wait 0.3");
			Assert.Equal(1, Step);
			R("wait 2.2");
			Assert.Equal(3, Step);
			R("wait 6.5");
			Assert.Equal("FindMonster", State);
			R("wait 0.6");
			Assert.Equal("failed", State);
			Assert.Equal("말썽꾸러기 동물이 당신을 눈치챘습니다!", Logic._findMonster._text.text);
			Assert.True(GameFixture.Active("_regameBtn"));
		}

		[Fact]
		public void ClearComesHalfASecondAfterKillsReachTheSpawnedCount()
		{
			ToFight();
			// Two kills leave the fight going. After the third kill the state is still Game 0.4 s
			// later and clear by 0.6 s.
			Hit(Enemies[0]);
			Hit(Enemies[0]);
			R("wait 1");
			Assert.Equal("Game", State);
			Assert.Equal(new[] { true, true, false }, Logic._killCount._images.Select(i => i.enabled));
			R(Look(Enemies[0]), "tap", "wait 0.4");
			Assert.Equal("Game", State);
			R("wait 0.2");
			Assert.Equal("clear", State);
		}

		static float Yaw(EnemyAIController e) { return Mathf.Atan2(e.transform.position.x, e.transform.position.z) * Mathf.Rad2Deg; }

		[Fact]
		public void BossShowsHitsLandedAndEvadesWhenAimedAtForASecond()
		{
			ToBossFight();
			EnemyAIController boss = Enemies.Single();
			// Each aim makes it dodge 45 degrees sideways for 3 s (looking away so as not to aim again).
			for (int dodge = 0; dodge < 2; dodge++)
			{
				R(Look(boss), "wait 1");
				// Polls up to 9 frames, because the dodge starts once the aim has lasted about a
				// second.
				for (int i = 0; i < 9 && boss.GetActiveState().Name != "evade"; i++) R("frames 1");
				Assert.Equal("evade", boss.GetActiveState().Name);
				float from = Yaw(boss);
				R("look 0 -90", "wait 2.5");
				// The change in yaw is wrapped into -180..180 and must be about 45 degrees in
				// either direction.
				Assert.InRange(Math.Abs(((Yaw(boss) - from) % 360 + 540) % 360 - 180), 42f, 48f);
				Assert.Equal("evade", boss.GetActiveState().Name);
				// Gets the time past the 3 s dodge before the next aim.
				R("wait 0.6");
			}
			for (int hits = 1; hits <= 3; hits++)
			{
				// Each hit lowers the boss's health by one, lights one more kill image and shows
				// the hit marker. Before the last hit, the boss is back in Idle 0.6 s later.
				R(Look(boss), "tap");
				Assert.Equal(3 - hits, boss.Health);
				Assert.Equal(Enumerable.Range(0, 3).Select(i => i < hits), Logic._killCount._images.Select(i => i.enabled));
				Assert.True(boss._hit.activeSelf);
				R("wait 0.6");
				if (hits < 3) Assert.Equal("Idle", boss.GetActiveAnimName(0));
			}
		}

		[Fact]
		public void PauseStopsTheSearchAndTheCounter()
		{
			ToGame();
			R("track _start0 TRACKED", "wait 2.1");
			Logic._level[0].probability = 100;
			// The options page opens right after the search starts, so even a certain roll must
			// leave the step at 0 through 3 s of pause.
			R("click _btnStart", "click _optionBtn", "wait 3");
			Assert.Equal(0, Step);
			R("click _backBtn", "wait 1.1");
			// The first roll comes after 1 s of unpaused time.
			Assert.Equal(1, Step);
			Assert.Equal("SEARTCHING", Loop);
			// The tap at step 3 starts the fight, and after 1.1 s one second has been counted.
			R("wait 2.3", "tap", "wait 1.1");
			Assert.Equal("29", Count);
			// Pausing freezes the counter as well.
			R("click _optionBtn", "wait 3");
			Assert.Equal("29", Count);
			R("click _backBtn", "wait 1.1");
			Assert.Equal("28", Count);
		}

		[Theory]
		[InlineData(0, "_boss", "_start0", StartMark)]
		[InlineData(1, "_start1", "_boss", BossMark)]
		public void DetectedIgnoresAMarkerOfTheOtherStage(int stage, string other, string own, string prompt)
		{
			// For the boss stage, the first fight is cleared and the boss search is opened.
			if (stage == 0) ToGame();
			else { ToFight(); KillAll(); R("wait 3.6", "click _lead7f", "track _start0 NOT_FOUND"); }
			// The other stage's marker, held for 2.5 s, starts no intro and leaves the prompt
			// unchanged.
			R("track " + other + " TRACKED", "wait 2.5");
			Assert.Equal("FindMarker", State);
			Assert.Empty(UnityEngine.Object.FindObjectsOfType<EnemyAIController>());
			Assert.Equal(prompt, Text("_textMark"));
			Assert.Equal(stage == 1, GameFixture.Active("_optionRegame"));	// the boss stage offers the first one again
			// Losing that marker and finding the stage's own one still reaches OnMarker.
			R("track " + other + " NOT_FOUND", "track " + own + " TRACKED", "wait 2.2");
			Assert.Equal("OnMarker", State);
		}
	}
}
