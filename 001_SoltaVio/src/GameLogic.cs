/*
 * Runs one AR monster-hunt round as a named state machine: marker search, monster search, the
 * fight, then clear, failure or reward. Detected(level) and UnDetected() set _detected and drive
 * the marker prompt. Touch releases reach the active state as an OnTouch message. Each state's
 * OnBegin first hides every shared UI panel through GameState, then shows its own. _curLevel,
 * taken as LocalData.StageClearCount % 2, picks between the three-monster stage (0) and the boss
 * stage (1), and that stage's Level entry supplies the prefabs and search timing. Enemies spawned
 * by the Game state are shared with Raider and StageFailed through the _enemy weak-reference list.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;
using System.Collections.Generic;
using Facebook.Unity;
using SoltaVio;

public class GameLogic : Controller
{
    public GameObject _resultGame;
    public GameObject _fail;
    public GameObject _game;
    public FindStartMark _findStartMark;
    public FindMonster _findMonster;
    public Raider _raider;
    public Counter _counter;
    public Reward _reward;
    public KillCount _killCount;
    public Aim _aim;
    public StartView _startView;
    public GameObject _clearGame;
    /// <summary>
    /// True between Detected and UnDetected; the StartView callbacks check it again so that a
    /// marker lost during the intro does not start the round.
    /// </summary>
    public bool _detected = false;
    public GameObject _optionRegame;
    public GameObject _option7th;
    public Button _regameBtn;
    /// <summary>
    /// Also checked by those callbacks before the round starts; StageClear resets it to false.
    /// </summary>
    public bool _stopDetected = false;
    public GameObject _boss, _lead7f;
    public GameObject _bossInfo;

    /// <summary>
    /// Index 0 is the three-monster stage and index 1 the boss stage, matching _curLevel; both
    /// entries must exist because Game and GameFindMonster index this array directly.
    /// </summary>
    public Level[] _level = new Level[2];

    /// <summary>
    /// Set by OnLead7fSign and cleared the first time Detected shows _optionRegame, so that option
    /// appears at most once per sign press.
    /// </summary>
    private bool _isOption7th = false;

    /// <summary>
    /// The boss stage only proceeds in Detected after OnLead7fSign sets this; Start clears it.
    /// </summary>
    private bool _isLead7th = false;

    /// <summary>
    /// Always 0 or 1; e.g. StageClearCount 3 gives 3 % 2 = 1, the boss stage.
    /// </summary>
    private int _curLevel;

    private Camera _gameCamera;
    private Transform _camTM;

    [System.Serializable]
    public class Level
    {
        /// <summary>
        /// Filled at runtime by Detected, so it is kept out of serialization and starts empty.
        /// </summary>
        [NonSerialized]
        public List<GameObject> _prefab = new List<GameObject>();

        /// <summary>
        /// Percent chance per roll of advancing the search step; it is compared with a 1..99 roll
        /// in GameFindMonster.OnUpdate.
        /// </summary>
        public float probability;
        /// <summary>
        /// Seconds between those rolls while the search step is 0 to 2.
        /// </summary>
        public float probabilityTime = 5;
    }
    /// <summary>
    /// Pool for stage 0; Detected draws three entries from it, so it needs at least three.
    /// </summary>
    public List<GameObject> _monster = new List<GameObject>();
    /// <summary>
    /// Readers check IsAlive and Target before using an entry; the list is rebuilt each time the
    /// Game state begins and is then handed to Raider.
    /// </summary>
    private List<WeakReference<EnemyAIController>> _enemy = new List<WeakReference<EnemyAIController>>();
    // Use this for initialization
    void Start()
    {
        GameObject obj = GameObject.FindGameObjectWithTag("Player");
        if (obj != null)
        {
            Debug.Log(obj.name);
        }
        _gameCamera = GameObject.FindGameObjectWithTag("Player").GetComponent<Camera>();
        _camTM = _gameCamera.transform;
        // Odd clear counts resume at the boss stage, even ones at the three-monster stage.
        _curLevel = LocalData.StageClearCount % 2;
        _isLead7th = false;

        if (CGoogleMgr._instance != null)
        {
            CGoogleMgr._instance._googleAnalystics.LogScreen("GameScreen");
        }
        // Every name given to SetState matches a StateAttribute string on one of the nested state
        // classes.
        this.SetState("FindMarker");
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        _detected = false;

        _clearGame.SetActive(false);

        // While the reward screen is up, the start-marker prompt stays hidden.
        if (_reward.gameObject.activeInHierarchy)
        {
            _findStartMark.gameObject.SetActive(false);
        }
        else
        {
            _findStartMark.gameObject.SetActive(true);
        }


        Debug.Log("GameLogic OnEable");
    }
    /// <summary>
    /// Re-reads the stage from the clear count and returns to marker search with the marker frame
    /// and text visible.
    /// </summary>
    public void Restart()
    {
        _curLevel = LocalData.StageClearCount % 2;
        _findStartMark._rectangle.gameObject.SetActive(true);
        _findStartMark._textMark.gameObject.SetActive(true);
        this.SetState("FindMarker");
    }
    void Update()
    {
        // SetIsInGame(false) pauses the game here: touches and focus handling are skipped.
        if (!_isInGame)
        {
            return;
        }

        // A left-click or first-touch release is forwarded to the active state; of the states
        // here, only GameFindMonster reacts to OnTouch.
        if (Input.GetMouseButtonUp(0) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended))
        {
            Debug.Log("OBVILOR_AR: Logic OnTouch");
            Message("OnTouch");
        }

        if (_activeState == null || string.IsNullOrEmpty(_activeState.Name))
        {
            return;
        }

        if (_activeState.Name == "FindMarker")
        {
            // While the marker is being searched for, continuous autofocus is requested every
            // frame; if the device refuses it, trigger autofocus is used instead.
            if (false == Vuforia.CameraDevice.Instance.SetFocusMode(
                Vuforia.CameraDevice.FocusMode.FOCUS_MODE_CONTINUOUSAUTO))
            {
                Vuforia.CameraDevice.Instance.SetFocusMode(
                    Vuforia.CameraDevice.FocusMode.FOCUS_MODE_TRIGGERAUTO);
            }

        }
    }

    /// <summary>
    /// Coroutine helper the states use for delayed transitions; a null callback just ends after the
    /// delay.
    /// </summary>
    IEnumerator Wait(float time, Action callback)
    {
        yield return new WaitForSeconds(time);
        if (callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// level is the stage of the marker seen. Only a marker matching _curLevel starts anything: on
    /// stage 0 a fresh set of three monsters is drawn, and on stage 1 the boss is used only after
    /// OnLead7fSign.
    /// </summary>
    public void Detected(int level)
    {
        _detected = true;

        // On the boss stage after the sign, seeing the stage-0 marker while StageClearCount is
        // exactly 1 shows the regame option once; if that inner test fails, the option is left as
        // it was.
        if (_curLevel == 1 && _isOption7th)
        {
            if (LocalData.StageClearCount == 1 && level == 0)
            {
                _optionRegame.SetActive(true);
                _isOption7th = false;
            }
        }
        else
        {
            _optionRegame.SetActive(false);
        }

        if (level == _curLevel)
        {
            List<GameObject> picked = new List<GameObject>();
            if (_curLevel == 0)
            {
                // Each pick is removed from a copy, so the three monsters differ as long as
                // _monster holds no repeated entries; _monster itself is left unchanged.
                List<GameObject> candidates = new List<GameObject>(_monster);
                picked.Add(candidates[UnityEngine.Random.Range(0, candidates.Count)]);
                candidates.Remove(picked[0]);
                picked.Add(candidates[UnityEngine.Random.Range(0, candidates.Count)]);
                candidates.Remove(picked[1]);
                picked.Add(candidates[UnityEngine.Random.Range(0, candidates.Count)]);
                candidates.Remove(picked[2]);
                _level[0]._prefab = picked;

                // On the first sighting the intro plays through StartView; if the start button is
                // already shown, the intro has been done and the round resumes directly.
                if (_findStartMark._btnStart.gameObject.activeSelf == false)
                {
                    MonoSingleton<CSoundEffectMgr>.instance.PlayEffectSound(eEffectSound.APPEAR);
                    _startView.Set(picked, () =>
                    {
                        // Checked again because the marker may be lost while the intro plays.
                        if (_detected && _stopDetected == false)
                        {
                            _findStartMark.Set(FindStartMark.eState.START_TOUCH);
                            if (_isInGame == true)
                            {
                                MonoSingleton<CSoundEffectMgr>.instance.PlayEffectSoundLoop(eEffectSound.GAMESTART);
                            }
                            this.SetState("OnMarker");
                        }
                    });
                }
                else
                {
                    _findStartMark.Set(FindStartMark.eState.START_TOUCH);
                    this.SetState("OnMarker");
                }


            }
            else if (_isLead7th)
            {
                // The boss stage always has exactly one enemy.
                _level[1]._prefab = new List<GameObject> { _boss };

                if (_findStartMark._boss.activeSelf == false)
                {
                    MonoSingleton<CSoundEffectMgr>.instance.PlayEffectSound(eEffectSound.APPEAR);
                    _startView.Set(_level[1]._prefab, () =>
                        {
                            if (_detected && _stopDetected == false)
                            {
                                _option7th.SetActive(false);
                                _optionRegame.SetActive(false);
                                _findStartMark.Set(FindStartMark.eState.BOSS_TOUCH);
                                MonoSingleton<CSoundEffectMgr>.instance.PlayEffectSoundLoop(eEffectSound.WARNING);
                                this.SetState("OnMarker");
                            }
                        });
                }
                else
                {
                    _findStartMark.Set(FindStartMark.eState.BOSS_TOUCH);
                    this.SetState("OnMarker");
                }

            }
        }
    }
    /// <summary>
    /// When the marker is lost, the prompt goes back to marker search for the current stage and the
    /// regame option is hidden.
    /// </summary>
    public void UnDetected()
    {
           _detected = false;
           _optionRegame.SetActive(false);

           if (_curLevel == 0)
           {
               _findStartMark.Set(FindStartMark.eState.START_MARK);
           }
           else
           {
               _findStartMark.Set(FindStartMark.eState.BOSS_MARK);
           }
    }
    /// <summary>
    /// Starts a new monster search with the same stage and the same drawn prefabs.
    /// </summary>
    public void OnRegameBtn()
    {
        this.SetState("FindMonster");
        _regameBtn.gameObject.SetActive(false);
    }
    public void OnAgainGameBtn()
    {
        this.SetState("FindMarker");
    }
    /// <summary>
    /// Arms the boss stage. Both flags are set before FindMarker begins, so its OnBegin takes the
    /// branch with the marker frame and text visible, and Detected may then start the boss.
    /// </summary>
    public void OnLead7fSign()
    {
        _isLead7th = true;
        _isOption7th = true;
        this.SetState("FindMarker");
        _findStartMark._rectangle.gameObject.SetActive(true);
        _findStartMark._textMark.gameObject.SetActive(true);
        _lead7f.SetActive(false);
    }
    /// <summary>
    /// Base for every state: OnBegin hides all shared panels, so each subclass calls base.OnBegin
    /// first and then turns on only what it needs.
    /// </summary>
    class GameState : TState<GameLogic>
    {
        protected override void OnBegin()
        {
            _owner._reward.gameObject.SetActive(false);
            _owner._aim.gameObject.SetActive(false);
            _owner._fail.gameObject.SetActive(false);
            _owner._findMonster.gameObject.SetActive(false);
            _owner._counter.gameObject.SetActive(false);
            _owner._game.gameObject.SetActive(false);
            _owner._killCount.gameObject.SetActive(false);
            _owner._option7th.SetActive(false);
            _owner._optionRegame.SetActive(false);
            _owner._regameBtn.gameObject.SetActive(false);
            _owner._lead7f.gameObject.SetActive(false);
        }
    }

    [StateAttribute(typeof(GameLogic), "FindMarker")]
    class GameFindMarker : GameState
    {
        protected override void OnBegin()
        {
            base.OnBegin();
            _owner._raider.gameObject.SetActive(false);
            _owner._findMonster.Active = false;
            _owner._counter.Active = false;
            _owner._counter.StopCount();

            _owner._findStartMark.gameObject.SetActive(true);
            // There are three cases. Stage 0 asks for the start marker. The boss stage before the
            // sign hides the marker frame and shows the _lead7f sign. The boss stage after the
            // sign shows the frame and asks for the boss marker.
            if (_owner._curLevel == 0)
            {
                _owner._findStartMark.Set(FindStartMark.eState.START_MARK);
            }
            else if (!_owner._isLead7th)
            {
                _owner._findStartMark._rectangle.gameObject.SetActive(false);
                _owner._findStartMark._textMark.gameObject.SetActive(false);
                _owner._findStartMark.Set(FindStartMark.eState.BOSS_MARK);
                _owner._lead7f.SetActive(true);
            }
            else
            {
                _owner._findStartMark._rectangle.gameObject.SetActive(true);
                _owner._findStartMark._textMark.gameObject.SetActive(true);
                _owner._findStartMark.Set(FindStartMark.eState.BOSS_MARK);
            }
        }
    }

    [StateAttribute(typeof(GameLogic), "FindMonster")]
    class GameFindMonster : GameState
    {
        /// <summary>
        /// Seconds since the last roll.
        /// </summary>
        private float _curTime;

        /// <summary>
        /// Search progress shown by FindMonster; step 3 is the only one where a touch starts the
        /// fight, and step 4 fails the round.
        /// </summary>
        private int _findStep;

        protected override void OnBegin()
        {
            base.OnBegin();
            _owner._findStartMark.Set(FindStartMark.eState.GAME);
            _owner._findMonster.gameObject.SetActive(true);
            _owner._findMonster.Active = true;
            _owner._counter.Active = false;
            _owner._raider.gameObject.SetActive(false);
            _findStep = 0;
            _curTime = 0;

            _owner._findMonster.Set(_findStep);
            _owner._counter.StopCount();

            MonoSingleton<CSoundEffectMgr>.instance.PlayEffectSoundLoop(eEffectSound.SEARTCHING);
        }

        protected override void OnUpdate(float time)
        {
            // The timer freezes while the game is paused.
            if (!_owner._isInGame)
            {
                return;
            }

            base.OnUpdate(time);

            if (_owner._curLevel >= 3)
            {
                return;
            }
            _curTime += Time.deltaTime;
            Level level = _owner._level[_owner._curLevel];
            // Steps 0 to 2 wait probabilityTime seconds and roll against probability. At step 3
            // the wait is 7 s and probability 100 always passes, since the roll is 1..99. E.g.
            // with probabilityTime 5 and probability 40, every 5 s a roll of 1..40 advances the
            // step; once at step 3, the player has 7 s to touch before step 4 fails the round.
            float waitTime = _findStep < 3? level.probabilityTime: 7;

            if (waitTime <= _curTime)
            {
                _curTime = 0;
                float probability = _findStep < 3 ? level.probability : 100;
                if (UnityEngine.Random.Range(1, 100) <= probability)
                {
                    NextFindStep();
                }
            }
        }
        /// <summary>
        /// Advances the step and updates the display; going past 3 logs a failure event labelled by
        /// stage and switches to failed.
        /// </summary>
        public void NextFindStep()
        {
            _findStep++;
            _owner._findMonster.Set(_findStep);
            if (_findStep > 3)
            {
                if (CGoogleMgr._instance != null)
                {
                    if (_owner._curLevel == 0)
                    {
                        CGoogleMgr._instance._googleAnalystics.LogEvent("Game", "4F", "Fail", 0);
                    }
                    else
                    {
                        CGoogleMgr._instance._googleAnalystics.LogEvent("Game", "Boss", "Fail", 0);
                    }
                }
                SetState("failed");
                MonoSingleton<CSoundEffectMgr>.instance.StopEffectSound();
            }
        }
        protected override void OnMessage(string message, object[] obj)
        {
            base.OnMessage(message, obj);
            if (message == "OnTouch")
            {
                // Touches at any other step are ignored.
                if (_findStep == 3)
                {
                    Handheld.Vibrate();
                    SetState("Game");
                    MonoSingleton<CSoundEffectMgr>.instance.StopEffectSound();
                }
            }
        }

    }
    [StateAttribute(typeof(GameLogic), "Game")]
    class Game : GameState
    {
        /// <summary>
        /// Enemies whose Health has reached 0, compared against the number spawned.
        /// </summary>
        private int _killCount;
        protected override void OnBegin()
        {
            base.OnBegin();
            // The previous round's references are dropped before spawning.
            _owner._enemy.Clear();
            _killCount = 0;
            _owner._game.SetActive(true);
            _owner._findMonster.Active = false;
            _owner._counter.gameObject.SetActive(true);
            _owner._raider.gameObject.SetActive(true);
            _owner._aim.gameObject.SetActive(true);
            _owner._counter.Active = true;
            // TimeOver is the callback the counter runs when time runs out.
            _owner._counter.StartCount(_owner, TimeOver);
            _owner._killCount.gameObject.SetActive(true);
            Level level = _owner._level[_owner._curLevel];
            for (int i = 0; i < level._prefab.Count; i++)
            {
                var enemy = GameObject.Instantiate(level._prefab[i]);
                if (enemy != null)
                {
                    var aiController = enemy.GetComponent<EnemyAIController>();
                    aiController._gameLogic = _owner;
                    // Stage 0 enemies die in one hit; the boss takes three.
                    if (_owner._curLevel == 0)
                    {
                        aiController.Health = 1;
                        aiController.Level = 0;
                    }
                    else
                    {
                        aiController.Health = 3;
                        aiController.Level = 1;
                    }
                    LayerUtil.SetLayer(aiController.transform, LayerMask.NameToLayer("Monster"));
                    _owner._enemy.Add(new WeakReference<EnemyAIController>(aiController));
                }
            }
            // Raider copies the list, so later changes to _enemy only reach it when this setter
            // runs again.
            _owner._raider.Targets = _owner._enemy;
        }

        public void TimeOver()
        {
            Debug.Log("OBVILOR_AR:TimeOver");
            if (_owner._curLevel == 0)
            {
                if (CGoogleMgr._instance != null)
                {
                    CGoogleMgr._instance._googleAnalystics.LogEvent("Game", "4F", "Fail", 0);
                }
            }
            else
            {
                if (CGoogleMgr._instance != null)
                {
                    CGoogleMgr._instance._googleAnalystics.LogEvent("Game", "Boss", "Fail", 0);
                }
            }
            SetState("failed");
        }

        /// <summary>
        /// o[0] must be the EnemyAIController that was hit.
        /// </summary>
        protected override void OnMessage(string message, params object[] o)
        {
            if (message == "Hit")
            {
                var enemy = o[0] as EnemyAIController;
                if (enemy.Health == 0)
                {
                    _killCount++;
                    // Once every spawned enemy is down, the timer stops so TimeOver cannot fire,
                    // and the clear state follows 0.5 s later.
                    if (_killCount == _owner._enemy.Count)
                    {
                        _owner._counter.StopCount();
                        _owner.StartCoroutine(_owner.Wait(0.5f, () =>
                        {
                            MonoSingleton<CSoundEffectMgr>.instance.PlayEffectSound(eEffectSound.STAGECLEAR);
                            SetState("clear");
                        }));
                    }
                }
                // The boss display counts hits landed: Health 1 shows 3 - 1 = 2 icons. Stage 0
                // shows kills instead.
                if (_owner._curLevel == 1)
                {
                    _owner._killCount.Count = 3 - enemy.Health;
                }
                else
                {
                    _owner._killCount.Count = _killCount;
                }
            }
        }
    }

    [StateAttribute(typeof(GameLogic), "clear")]
    class StageClear : GameState
    {
        /// <summary>
        /// After 3 s of the clear banner, LocalData.KillMonster runs and its callback re-reads the
        /// stage from the clear count. An even count lands on stage 0 and is logged as a boss
        /// clear, then GetCoupon's callback opens Reward. An odd count is logged as a stage-0 clear
        /// and shows the _lead7f sign, which leads on through OnLead7fSign.
        /// </summary>
        protected override void OnBegin()
        {
            base.OnBegin();
            _owner._clearGame.SetActive(true);
            _owner._stopDetected = false;
            _owner.StartCoroutine(_owner.Wait(3, () =>
                {
                    _owner._clearGame.SetActive(false);
                    LocalData.KillMonster(() =>
                        {
                            _owner._curLevel = LocalData.StageClearCount % 2;

                            if (_owner._curLevel == 0)
                            {
                                if (CGoogleMgr._instance != null)
                                {
                                    CGoogleMgr._instance._googleAnalystics.LogEvent("Game", "Boss", "Clear", 1);
                                    CGoogleMgr._instance._stage = LocalData.StageClearCount % 2;
                                }
                                LocalData.GetCoupon(() =>
                                    {
                                        Debug.Log("Tracking Stop");
                                        SetState("Reward");
                                    });
                            }
                            else 
                            {
                                if (CGoogleMgr._instance != null)
                                {
                                    CGoogleMgr._instance._googleAnalystics.LogEvent("Game", "4F", "Clear", 1);
                                    CGoogleMgr._instance._stage = LocalData.StageClearCount % 2;
                                }
                                NextLevel();
                            }                            
                        });
                }));
        }
        public void NextLevel()
        {            
            Debug.Log("Tracker Start");
            _owner._lead7f.SetActive(true);
            MonoSingleton<CSoundEffectMgr>.instance.PlayEffectSound(eEffectSound.WAIT7F);
        }
    }
    [StateAttribute(typeof(GameLogic), "failed")]
    class StageFailed : GameState
    {
        /// <summary>
        /// Shows the fail panel and the regame button; 3 s later the game panel is hidden and every
        /// enemy still referenced is sent to its dead state.
        /// </summary>
        protected override void OnBegin()
        {
            base.OnBegin();
            _owner._game.SetActive(true);
            _owner._regameBtn.gameObject.SetActive(true);

            _owner._fail.gameObject.SetActive(true);
            _owner.StartCoroutine(_owner.Wait(3, () =>
                {
                    _owner._game.gameObject.SetActive(false);
                    for (int iLoop = 0; iLoop < _owner._enemy.Count; iLoop++)
                    {
                        if (_owner._enemy[iLoop].IsAlive && _owner._enemy[iLoop].Target != null)
                        {
                            _owner._enemy[iLoop].Target.SetState("dead");
                        }
                    }
                }));
        }
    }

    [StateAttribute(typeof(GameLogic), "Reward")]
    class GameReward : GameState
    {
        /// <summary>
        /// Shuts down the search, the radar and the timer, then opens the reward view on its first
        /// page with the box hidden.
        /// </summary>
        protected override void OnBegin()
        {
            base.OnBegin();
            _owner._counter.StopCount();
            _owner._findMonster.Active = false;
            _owner._raider.gameObject.SetActive(false);
            _owner._counter.Active = false;
            _owner._reward.gameObject.SetActive(true);
            _owner._reward._box.SetActive(false);
            _owner._reward.SetPage(0);
            MonoSingleton<CSoundEffectMgr>.instance.PlayEffectSoundLoop(eEffectSound.GETREWARD);
        }
    }

    [StateAttribute(typeof(GameLogic), "OnMarker")]
    class OnMarker : GameState
    {
        protected override void OnBegin()
        {
            base.OnBegin();
            Debug.Log("OnMarker");
            _owner._optionRegame.SetActive(false);
        }
    }

    /// <summary>
    /// Cleared by SetIsInGame to pause input, search timing and sound.
    /// </summary>
    private bool _isInGame = true;
    /// <summary>
    /// Pausing, or having no named state, stops effect sound. Resuming restarts the looping sound
    /// only for FindMonster or OnMarker.
    /// </summary>
    public void SetIsInGame(bool isInGame)
    {
        this._isInGame = isInGame;

        if (!_isInGame || _activeState == null || string.IsNullOrEmpty(_activeState.Name))
        {
            MonoSingleton<CSoundEffectMgr>.instance.StopEffectSound();
            return;
        }

        if (_activeState.Name == "FindMonster")
        {
            MonoSingleton<CSoundEffectMgr>.instance.PlayEffectSoundLoop(eEffectSound.SEARTCHING);
        }
        else if(_activeState.Name == "OnMarker")
        {
            MonoSingleton<CSoundEffectMgr>.instance.PlayEffectSoundLoop(eEffectSound.GAMESTART);
        }
    }
    public bool IsInGame()
    {
        return this._isInGame;
    }
}
