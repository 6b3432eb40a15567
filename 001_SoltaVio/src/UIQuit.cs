/*
 * Toggles a quit confirmation with the Escape key: showing it pauses game time and mutes the
 * sound, cancelling restores both, and the quit button exits the application.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIQuit : MonoBehaviour
{
    public GameObject _quitMenu;
    public Button _cancleBtn;
    public Button _okBtn;

    private void Awake()
    {
        // Time.timeScale is global and survives scene loads, so each new UIQuit starts with time
        // running.
        Time.timeScale = 1f;

        _quitMenu.SetActive(false);
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (_quitMenu.activeSelf)
            {
                OnQuitCancleBtn();
            }
            else
            {
                ShowQuitMenu();
            }
        }
    }

    public void OnQuitBtn()
    {
        Application.Quit();
    }

    public void ShowQuitMenu()
    {
        CSoundEffectMgr.instance.SetSoundMute(true);

        Time.timeScale = 0f;
        _quitMenu.SetActive(true);
    }

    public void OnQuitCancleBtn()
    {
        CSoundEffectMgr.instance.SetSoundMute(false);

        Time.timeScale = 1f;
        _quitMenu.SetActive(false);
    }
}
