/*
 * Runs the tutorial page carousel: a row of indicator images follows the scroll snap's current
 * screen, and buttons start the game or close the scene. The first visit is detected and recorded
 * through the "@tutorial" PlayerPrefs key. On that visit the Skip button shows, and Start appears
 * on screen index 4; later visits show only Close.
 */
using SoltaVio;
using UnityEngine;
using UnityEngine.UI;
using UI = UnityEngine.UI;
using Extensions = UnityEngine.UI.Extensions;

using UniRx;

[Scene("tutorial")]
public class UITutorial : SceneWithMonoBehaviour<UITutorial>
{
    public Extensions::HorizontalScrollSnap _horizontal;
    public Image[] _onImages;
    public Button _buttonStart;
    public Button _buttonSkip;
    public Button _buttonClose;

    private bool _first;

    private void Start()
    {
        for (int i = 0; i < _onImages.Length; i++)
        {
            _onImages[i].enabled = false;
        }

        _onImages[0].enabled = true;

        _buttonStart.gameObject.SetActive(false);

        // Moved last among its siblings so that it is drawn above the rest of the UI.
        _buttonClose.transform.SetAsLastSibling();

        if (PlayerPrefs.GetInt("@tutorial", 0) == 0)
        {
            //tutorial
            _first = true;
            _buttonClose.gameObject.SetActive(false);
            _buttonSkip.gameObject.SetActive(true);

            // Saved as soon as the tutorial opens, so leaving early still counts as having seen
            // it.
            PlayerPrefs.SetInt("@tutorial", 1);
        }
        else
        {
            //not tutorial 
            _first = false;
            _buttonStart.gameObject.SetActive(false);
            _buttonSkip.gameObject.SetActive(false);

            _buttonClose.gameObject.SetActive(true);
        }

        if (CGoogleMgr._instance != null)
            CGoogleMgr._instance._googleAnalystics.LogScreen("TutorialScreen");
    }

    void OnChangedValue()
    {
        for (int i = 0; i < _onImages.Length; i++)
        {
            _onImages[i].enabled = false;
        }

        // CurrentScreen must stay within the range of _onImages; index 0 is the first page.
        _onImages[_horizontal.CurrentScreen()].enabled = true;


        if (_first == true)
        {
            if (_horizontal.CurrentScreen() == 4)
            {
                _buttonStart.gameObject.SetActive(true);
            }
            else
            {
                _buttonStart.gameObject.SetActive(false);
            }
        }
    }

    public void OnBtnStart()
    {
        SceneMgr.ChangeScene("game");
        CSoundEffectMgr.instance.PlayEffectSound(eEffectSound.IDLEUI);
    }

    public void OnBtnClose()
    {
        // Closes by popping the scene rather than by changing to a named one.
        SceneMgr.PopScene();
        CSoundEffectMgr.instance.PlayEffectSound(eEffectSound.IDLEUI);
    }
}
