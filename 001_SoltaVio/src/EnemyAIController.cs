/*
 * Drives one enemy placed on a horizontal ring around the camera, which Start moves to the origin.
 * State classes registered by attribute handle behaviour: Patrol eases the enemy toward a target
 * picked every two seconds, Evade swings a level-1 enemy 45 degrees around the ring while it is
 * targeted, and Dead bobs it before it is destroyed. A tap or click casts a ray from the camera.
 * If this enemy is the first monster hit, the Hit animation state lowers Health, reports to
 * GameLogic and switches to dead at zero.
 */
using UnityEngine;
using System.Collections;
using SoltaVio;

public class EnemyAIController : LegacyController
{
    protected Transform _tm;
    protected Transform _camTM;
    protected Camera _gameCamera;
    protected SkinnedMeshRenderer _renderer;

    protected float _targetPitch;
    protected float _targetYaw;

    public ParticleSystem _hitEffect;
    public AudioSource _hitSound;

    [HideInInspector]
    public GameLogic _gameLogic;

    public bool _isBoss;
    public GameObject _idle;
    public GameObject _hit;

    protected float _limitPitch = 89;
    protected float _targetDist = 6.0f;

    protected Vector3 _lookAt = Vector3.zero;
    protected Vector3 _desiredPos = Vector3.zero;
    protected Vector3 _velocity = Vector3.zero;

    protected bool _enableCheckHit = true;

    public int Health { get; set; }
    public int Level { get; set; }
    public bool Targeting { get; set; }
    /// <summary>
    /// Because the camera sits at the origin, this is the unit vector from the camera to the enemy;
    /// the states negate it to face the camera.
    /// </summary>
    public Vector3  Direction { get { return _tm.position.normalized; } }

    protected override void OnAwake()
    {
        base.OnAwake();
        _tm = gameObject.transform;
    }

    // Use this for initialization
    void Start ()
    {
        _renderer = gameObject.GetComponentInChildren<SkinnedMeshRenderer>();

        // A random angle on the full circle becomes a point on the horizontal ring of radius
        // _targetDist; for r = π/2, dir is (1, 0, 0) and the enemy starts at (6, 0, 0).
        float r = Random.Range(0, MathExtentions.TWO_PI);
        Vector3 dir = new Vector3(Mathf.Sin(r), 0, Mathf.Cos(r));
        Vector3 pos = dir * _targetDist;
        _tm.position = pos;

        var gameCameraObject = GameObject.FindGameObjectWithTag("Player");
        if (gameCameraObject != null)
        {
            _gameCamera = gameCameraObject.GetComponent<Camera>();
            _camTM = _gameCamera.transform;
            _camTM.position = Vector3.zero;
        }
        Play("Idle");

        SetState(@"patrol");

    }
	
	protected override void OnUpdate ()
    {
        
    }

    private void Update()
    {
        // Every enemy checks input itself, so one tap runs OnTouch on each of them and the ray
        // decides which one reacts.
        if (Input.GetMouseButtonUp(0) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended))
        {
            Debug.Log("OBVILOR_AR: Enemy OnTouch");
            OnTouch();
        }

        // Aim sets Targeting after a monster stays under the reticle; clearing the flag here
        // starts one evade per flag, and only for enemies whose Level is 1.
        if(Level == 1 && Targeting)
        {
            SetState(@"evade");
            Targeting = false;
        }
    }

    private void OnTouch()
    {
        if (_enableCheckHit == true)
        {
            var hits = Physics.RaycastAll(_camTM.position, _camTM.forward, Mathf.Infinity, 1 << LayerMask.NameToLayer("Monster"));

            if (hits != null && hits.Length > 0 )
            {
                if (hits[0].collider.gameObject == gameObject)
                {
                    Play("Hit");
                    // Hit checks stay off for 0.5 s through WaitHit, so taps inside that window do
                    // not register again; WaitHit also clears Targeting.
                    _enableCheckHit = false;
                    StartCoroutine(WaitHit(0.5f));
                }
            }
        }
       
    }

    IEnumerator WaitHit(float time)
    {
        Targeting = false;
        yield return new WaitForSeconds(time);
        _enableCheckHit = true;
    }

    #region Reaction

    [AnimState(typeof(EnemyAIController), "Idle")]
	class Idle : TAnimState<EnemyAIController>
	{
		protected Transform _tm;	//Owner's Transform.

		protected override void OnInit()
		{
			_tm = _owner.transform;
		}
		protected override void OnUpdate(float time)
		{
			base.OnUpdate(time);

			// Turns the enemy toward the camera while Idle plays; this is skipped if no camera
			// tagged Player was found.
			if (_owner._camTM != null)
			{
				Vector3 dirToCam = -_owner.Direction;
				_tm.localRotation = Quaternion.LookRotation(dirToCam);
			}
        }
	}

	#endregion

	#region movement states

	protected class Move : TState<EnemyAIController>
	{
		protected Transform _tm;	//Owner's Transform.

        protected float _smoothDamp = 7.0002f;
      
        protected override void OnInit()
		{
			_tm = _owner.transform;
		}

        protected override void OnUpdate(float time)
        {
            base.OnUpdate(time);

            // Clamps pitch to ±89 degrees; for example, -120 becomes -89.
            float clampedPitch = Mathf.Max(-_owner._limitPitch, Mathf.Min(_owner._limitPitch, _owner._targetPitch));

            // Sphere2Cart turns distance, pitch and yaw into the goal point. SmoothDamp then eases
            // toward it, and a larger _smoothDamp (7 in patrol, 1 in evade) gives a slower
            // approach. _velocity is kept on the owner so the easing carries across frames and
            // state changes.
            Vector3 lookAt = MathExtentions.Sphere2Cart(_owner._targetDist, clampedPitch, _owner._targetYaw);

            _owner._desiredPos = lookAt;
            _owner._desiredPos = Vector3.SmoothDamp(_tm.position, _owner._desiredPos, ref _owner._velocity, _smoothDamp);

            _tm.position = _owner._desiredPos;

            if (_owner._camTM != null)
            {
                Vector3 dirToCam = -_owner.Direction;
                _tm.localRotation = Quaternion.LookRotation(dirToCam);
            }

        }
	}

    #endregion

    #region patrol state

    [State(typeof(EnemyAIController), @"patrol")]
    protected class Patrol : Move
    {
        double _curTime;
        double _stayTime = 2.0f;    //단위 sec
        double _targetTime = 1.0;


        private enum PATROL_STATE { STAY, MOVE }
        private PATROL_STATE _state;
        
        void Stay()
        {
            _curTime += Time.deltaTime;
            if (_curTime >= _stayTime)
            {
                _curTime = 0;
                // Each two-second stay picks new targets. Random.Range with int arguments excludes
                // the upper bound, so yaw is 0 to 359 and pitch is -3 to -1 degrees, while the
                // float range for the move time includes 1 to 7.
                _targetTime = UnityEngine.Random.Range(1.0f, 7.0f);
                _owner._targetYaw = UnityEngine.Random.Range(0, 360);
                _owner._targetPitch = UnityEngine.Random.Range(-3, 0);
                return;
            }
        }

        void Move()
        {
            _curTime += Time.deltaTime;
            if (_curTime >= _targetTime)
            {
                _curTime = 0;
                SetSubState(PATROL_STATE.STAY);
                return;
            }
        }

        void SetSubState(PATROL_STATE state)
        {
            _state = state;
            switch (state)
            {
                case PATROL_STATE.STAY: break;
                case PATROL_STATE.MOVE: break;
            }
        }

        protected override void OnBegin()
        {
            base.OnBegin();
            _smoothDamp = 7f;

            // Boss models switch back to the idle object that HitReaction replaced with the hit
            // object.
            if (_owner._isBoss)
            {
                _owner._idle.SetActive(true);
                _owner._hit.SetActive(false);
            }
        }

        protected override void OnUpdate(float time)
        {
            base.OnUpdate(time);

            switch (_state)
            {
                case PATROL_STATE.STAY: Stay(); break;
                case PATROL_STATE.MOVE: Move(); break;
            }

        }
    }

    #endregion

    #region evade state

    [State(typeof(EnemyAIController), @"evade")]
    class Evade : Move
    {
        float _time = 0.0f;
        protected Vector3 _target = Vector3.zero;
        float _evadeTime = 3.0f;

        protected override void OnBegin()
        {
            base.OnBegin();
            _smoothDamp = 1f;
            _time = 0.0f;

            // This is the current direction from the origin; rotating it 45 degrees either way
            // about Y picks a neighbouring spot on the ring at random.
            Vector3 dir = _tm.position.normalized;

            Vector3 target = Vector3.zero;
            // With dir (0, 0, 1), the +45 branch gives about (0.71, 0, 0.71), whose yaw from Atan2
            // is 45 degrees.
            if (UnityEngine.Random.value > 0.5f)
            {
                target = Quaternion.Euler(new Vector3(0, 45, 0)) * dir;
                _owner._desiredPos = target * _owner._targetDist;
            }
            else
            {
                target = Quaternion.Euler(new Vector3(0, -45, 0)) * dir;
                _owner._desiredPos = target * _owner._targetDist;
            }
            // Move.OnUpdate sets the desired position from the target yaw every frame, so the dodge
            // goes there.
            _owner._targetYaw = Mathf.Atan2(target.x, target.z) * Mathf.Rad2Deg;


        }

        protected override void OnUpdate(float time)
        {
            base.OnUpdate(time);

            _time += UnityEngine.Time.deltaTime;
            // After three seconds of dodging, the enemy goes back to patrol.
            if (_time > _evadeTime)
            {
                SetState(@"patrol");
            }
        }
    }

    #endregion

    #region dead state

    [State(typeof(EnemyAIController), @"dead")]
    class Dead : TState<EnemyAIController>
    {
        private float _time;

        protected override void OnBegin()
        {
            base.OnBegin();
            _time = 0.0f;

            // The object is destroyed 0.5 s after entering this state, matching the bob below.
            Destroy(_owner.gameObject,0.5f);
        }

        protected override void OnUpdate(float time)
        {
            base.OnUpdate(time);

            //drop animation
            _time += Time.deltaTime *2.0f;
            // _time advances twice as fast as real time, so it covers 0 to 1 in that half second.
            // Each frame adds sin(2π·_time)·0.1 to y, lifting the enemy in the first quarter
            // second and lowering it in the second.
            if (_time <= 1.0f)
            {
                Vector3 drop = new Vector3(0, Mathf.Sin(MathExtentions.TWO_PI * _time) * 0.1f, 0);
                _owner.transform.position += drop;
            }
        }
    }

    #endregion

    #region HitReaction state

    [AnimState(typeof(EnemyAIController), "Hit")]
    class HitReaction : TAnimState<EnemyAIController>
    {
        protected override void OnBegin()
        {
            base.OnBegin();
           
            // Health drops by one per hit before GameLogic is told; at zero or below, the dead
            // state is forced.
            _owner.Health--;
            _owner._gameLogic.Message("Hit", _owner);
            if (_owner.Health <= 0)
            {
                _owner.SetState(@"dead", true);
            }

            if(_owner._isBoss)
            {
                _owner._idle.SetActive(false);
                _owner._hit.SetActive(true);
            }

            // Volume is read from the shared sound manager before each play.
            _owner._hitSound.volume = MonoSingleton<CSoundEffectMgr>.instance.GetSoundVolume();
                   
            _owner._hitEffect.Play(true);
            _owner._hitSound.Play();

            
        }
      
        protected override void OnUpdate(float normalizedTime)
        {
            base.OnUpdate(normalizedTime);
            // Once the time passed in exceeds 0.9, Idle is played to end the reaction.
            if (normalizedTime > 0.9f)
            {
                _owner.Play("Idle");
            }
        }

        protected override void OnEnd()
        {
            base.OnEnd();
            _owner._hitEffect.Stop(true);
        }
    }

    #endregion
}
