/*
 * Switches the on-screen guide between scanning phases. START_MARK and BOSS_MARK show the framing
 * rectangle with an instruction and turn on _4f or _7f. START_TOUCH shows the start button, GAME
 * hides the guide, and BOSS_TOUCH reveals the boss object. Each Set first hides the rectangle, the
 * text and the boss, then turns on only what its state needs. _4f is changed only by the start
 * states and GAME, and _7f only by the boss states and GAME, so each keeps its last setting
 * otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class FindStartMark : MonoBehaviour {


    public Image _rectangle;
    public Text _textMark;
    public Button _btnStart;
    public enum eState { START_MARK, START_TOUCH, GAME, BOSS_MARK, BOSS_TOUCH}
    public GameObject _4f;
    public GameObject _7f;
    public GameObject _boss;

    public void Set(eState state)
    {
        _rectangle.enabled = false;
        _textMark.enabled = false;
        _boss.gameObject.SetActive(false);

        if (state == eState.START_MARK)
        {
            _rectangle.enabled = true;
            _textMark.enabled = true;
            _4f.SetActive(true);
            _textMark.text = "CGV로고를 네모안에 위치시켜 주세요.";
            _btnStart.gameObject.SetActive(false);
        }
        else if (state == eState.START_TOUCH)
        {
            _rectangle.enabled = false;
            _textMark.enabled = true;
            _4f.SetActive(false);
            _textMark.text = "아이콘을 터치해 주세요.";
            _btnStart.gameObject.SetActive(true);
        }
        else if (state == eState.GAME)
        {
            _rectangle.enabled = false;
            _textMark.enabled = false;
            _4f.SetActive(false);
            _7f.SetActive(false);
            _btnStart.gameObject.SetActive(false);
        }
        else if (state == eState.BOSS_MARK)
        {
            _rectangle.enabled = true;
            _textMark.enabled = true;
            _7f.SetActive(true);
            _textMark.text = "7층보스를 네모안에 위치시켜 주세요";
            _btnStart.gameObject.SetActive(false);
        }
        else if (state == eState.BOSS_TOUCH)
        {
            _rectangle.enabled = false;
            _textMark.enabled = true;
            _7f.SetActive(false);
            _textMark.text = "아이콘을 터치해 주세요.";
            // Unlike START_TOUCH, the start button stays hidden here and the boss object is shown
            // instead.
            _btnStart.gameObject.SetActive(false);

            _boss.gameObject.SetActive(true);
        }
    }
}
