/*
 * Each frame it scans the targets set by GameLogic and skips dead or missing ones. If any live
 * target is on screen, it shows _aimOff and hides the arrow; otherwise it turns the arrow toward
 * the last live target's Direction in camera space.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.UI;

public class Raider : MonoBehaviour
{
    public Transform _tmArrow;
    public Image _aimOff;

    private Camera _gameCamera;
    private Transform _camTM;

    

    /// <summary>
    /// This is the component's own copy; the Targets setter replaces its contents.
    /// </summary>
    private List<WeakReference<EnemyAIController>> _list = new List<WeakReference<EnemyAIController>>();
    public List<WeakReference<EnemyAIController>> Targets
    {
        set
        {
            _list.Clear();
            _list.AddRange(value);
        }
    }

    // Use this for initialization
    void Start()
    {
        _gameCamera = GameObject.FindGameObjectWithTag("Player").GetComponent<Camera>();
        _camTM = _gameCamera.transform;
    }

    private bool _isRange;

    private WeakReference<EnemyAIController> _target;

	// Update is called once per frame
	void Update ()
	{
	    _isRange = false;
	    _target = null;
	    for (int iLoop = 0; iLoop < _list.Count; iLoop++)
	    {
            if(_list[iLoop] == null || _list[iLoop].IsAlive == false || _list[iLoop].Target == null)
	        {
                continue;
	        }
	        _target = _list[iLoop];
            // _target ends up as the last live entry, even after an on-screen one is found.
            if (_isRange == false && IsOnScreen(_target.Target.transform.position) == true)
            {
                _isRange = true;
            }
	    }

        if (_isRange == true)
        {
            _tmArrow.gameObject.SetActive(false);
            _aimOff.gameObject.SetActive(true);
        }
        else
	    {
	        // With no live target, the arrow keeps its previous visibility.
	        if (_target != null)
	        {
	            _tmArrow.gameObject.SetActive(true);
                // The direction is converted into the camera's local space because the arrow's
                // rotation is set locally.
                var dir = _camTM.InverseTransformDirection(_target.Target.Direction);
	            _tmArrow.localRotation = Quaternion.LookRotation(dir);
	        }
            _aimOff.gameObject.SetActive(false);
	    }
	}

    private bool IsOnScreen(Vector3 position)
    {
        var view = _gameCamera.WorldToScreenPoint(position);
        // Checks screen pixel bounds; z below 0 means the point is behind the camera.
        if (view.x < 0 || view.x > Screen.width || view.y <= 0 || view.y > Screen.height || view.z < 0)
        {
            return false;
        }
        return true;
    }
}
