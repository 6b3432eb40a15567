/*
 * Connects an Animator to per-layer animation state objects. Awake finds or adds an Animator and,
 * once a controller is assigned, calls Prepare with its layer count; setting
 * runtimeAnimatorController does the same. Each FixedUpdate then walks every layer and works out
 * which state the layer is in or moving to. When that hash changes, it ends the old AnimState and
 * begins the registered new one. It then updates the active state with its normalized time and
 * loop flag before calling OnUpdate.
 */
using UnityEngine;
using SoltaVio;

namespace SoltaVio
{
    [RequireComponent(typeof(Animator))]
    abstract public class MecanimController : AnimationController
    {
        [SerializeField]
        protected Animator _animator = null;

        public override float AnimSpeed { get { return _animator.speed; } set { if (_animator != null) { _animator.speed = value; } } }

        public RuntimeAnimatorController runtimeAnimatorController { set { if (_animator != null) { _animator.runtimeAnimatorController = value; Prepare(_animator.layerCount); } } }

        protected override void Awake()
        {
            base.Awake();

            if (_animator == null)
            {

                // GetComponentInChildren also searches this object, so an Animator on a child is
                // used if none is serialized; adding one is the last resort.
                _animator = GetComponentInChildren<Animator>();
                if (_animator == null)
                {
                    _animator = gameObject.AddComponent<Animator>();
                }
            }

            if (_animator != null && _animator.runtimeAnimatorController != null)
            {
                Prepare(_animator.layerCount);
            }
        }



        public void SetBool(int id, bool v) { if (_animator != null) { _animator.SetBool(id, v); } }

        public void SetFloat(int id, float v) { if (_animator != null) { _animator.SetFloat(id, v); } }

        public void SetIint(int id, int v) { if (_animator != null) { _animator.SetInteger(id, v); } }

        protected override void FixedUpdate()
        {
            // A missing Animator or a speed of zero pauses all state callbacks.
            if (_animator == null || _animator.speed == 0) { return; }

            AnimatorStateInfo animStateInfo ;
            int hash = 0;
            float timer = 0f;
            for (int i = 0; i < _layerCount; ++i)
            {
                animStateInfo = _animator.GetNextAnimatorStateInfo(i);
                // A zero hash means no transition is under way, so the current state is used.
                // During a crossfade the target state wins, so its AnimState begins when the
                // transition starts rather than when it ends.
                if(animStateInfo.shortNameHash == 0)
                {
                    animStateInfo = _animator.GetCurrentAnimatorStateInfo(i);
                }
                hash = animStateInfo.shortNameHash;
                timer = animStateInfo.normalizedTime;

                if (hash != _animHash[i])
                {
                    if (_activeAnimState[i] != null) { _activeAnimState[i].End(); }
                    // A hash with no registered AnimState leaves the layer without an active state
                    // until a registered one plays.
                    if (_animStates.ContainsKey(hash) == true)
                    {
                        _activeAnimState[i] = _animStates[hash];
                        _activeAnimState[i].Begin();
                    }
                    else
                    {
                        _activeAnimState[i] = null;
                    }
                    _animHash[i] = hash;
                }

                if (_activeAnimState[i] != null)
                {
                    _activeAnimState[i].Update(timer, animStateInfo.loop);
                }
            }

            OnUpdate();
        }

        public int    CurAnimStateToNameHash(int layer) { return _animHash[layer]; }
        public AnimState CurAnimState(int layer) { return _activeAnimState[layer]; }
        public AnimState GetAnimState(int nameHash) { return (_animStates.ContainsKey(nameHash) == true) ? _animStates[nameHash] : null; }
        /// <summary>
        /// Unlike the hash overload, this indexes the dictionary directly, so the name must belong
        /// to a registered state.
        /// </summary>
        public AnimState GetAnimState(string name) { int nameHash = Animator.StringToHash(name); return _animStates[nameHash]; }
        public void Play(int stateHashName, int layer = 0) { if (_animator != null) { _animator.Play(stateHashName, layer); } }
        public void Stop() { if (_animator != null) { _animator.Stop(); } }

        protected override void SetLayerWeight(int layer, float weight) { _animator.SetLayerWeight(layer, weight); }
        protected override float GetLayerWeight(int layer) { return _animator.GetLayerWeight(layer); }

        protected virtual void OnUpdate() { }


        public override void Play(string name)
        {
            if (_animator != null)
            {
                _animator.Play(name);
            }
        }
    }
}
