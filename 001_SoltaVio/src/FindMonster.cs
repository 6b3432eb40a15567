/*
 * Shows how close a monster is in five steps. Set first hides the top text and stops every
 * particle system in _steps. For steps 0 to 3 it then plays that step's system at a rising speed
 * (1, 1.2, 1.5, 2) and shows a matching message; only step 3 turns the text red and shows the top
 * text. Step 4 changes only the message, leaving effects stopped and the colour as it was, and any
 * other value leaves everything stopped. _steps needs at least four entries.
 */
using UnityEngine;
using UnityEngine.UI;

public class FindMonster : MonoBehaviour {

    public Text _text;
    public GameObject _topText;
    public ParticleSystem[] _steps;

    void Awake()
    {
        _topText.SetActive(false);
    }

    public bool Active
    {
        set
        {
            _topText.SetActive(value);
            _text.gameObject.SetActive(value);
        }
    }

    public void Set(int findStep)
    {
        _topText.SetActive(false);

        for (int i = 0; i < _steps.Length; ++i)
        {
            _steps[i].Stop(true);
        }

        switch (findStep)
        {
            case 0:
                _steps[findStep].playbackSpeed = 1f;
                _steps[findStep].Play(true);
                _text.text = "말썽꾸러기 동물이 근처에 없습니다.";
                _text.color = Color.white;
                break;
            case 1:
                _steps[findStep].playbackSpeed = 1.2f;
                _steps[findStep].Play(true);
                _text.text = "무언가 움직이는 소리가 들립니다.";
                _text.color = Color.white;
                break;
            case 2:
                _steps[findStep].playbackSpeed = 1.5f;
                _steps[findStep].Play(true);
                _text.text = "말썽꾸러기 동물의 기척이 느껴집니다.";
                _text.color = Color.white;
                break;
            case 3:
                _steps[findStep].playbackSpeed = 2f;
                _steps[findStep].Play(true);
                _text.text = "근처에 말썽꾸러기 동물이 있습니다.";
                _text.color = Color.red;
                _topText.SetActive(true);
                break;
            case 4:
                _text.text = "말썽꾸러기 동물이 당신을 눈치챘습니다!";
                break;
            default:
                break;
        }

    }
}
