/*
 * Counts down from 30 in the _text label once per second and skips a tick whenever the given
 * GameLogic reports it is not in game. When the count runs out it calls the optional timeOver
 * callback and ends. StopCount stops the coroutine by name and drops the GameLogic reference.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;

public class Counter : MonoBehaviour
{
    public Text _text;
    Action _callback;
    GameLogic _gameLogic;
    int _time = 10;

    public bool Active { set { _text.gameObject.SetActive(value); } }

    public void StartCount(GameLogic gameLogic, Action timeOver=null)
    {
        _gameLogic = gameLogic;
        _time = 30;
        _text.text = _time.ToString();
        _callback = timeOver;
        StartCoroutine("Timer");
    }

    public void StopCount()
    {
        StopCoroutine("Timer");
        _gameLogic = null;
    }

    IEnumerator Timer()
    {
        while(true)
        {
            yield return new WaitForSeconds(1.0f);

            if (_gameLogic != null)
            {
                if (!_gameLogic.IsInGame())
                    continue;
            }

            _time--;

            // Starting from 30, the callback fires on the 31st counted tick, when _time reaches
            // -1, so the last number shown is 0.
            if(_time <0)
            {
                if (_callback != null)
                    _callback();
                break;
            }

            _text.text = _time.ToString();
        }
    }
}
