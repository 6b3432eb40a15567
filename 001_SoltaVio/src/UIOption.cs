/*
 * Drives the option panel: showing and hiding it with animations, the introduction and location
 * subpages, and a volume slider with sound on and off buttons. _playerVolume is the single volume
 * value. The slider and the mute toggle write it, and each Update copies it back into the slider
 * and picks which sound icon to show.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIOption : MonoBehaviour
{
    public Button _backBtn;
    public Button _introduceBtn;
    public Button _locationBtn;
    public Button _locationExitBtn;

    public Button _soundOn;
    public Button _soundOff;

    public GameObject _option;
    public GameObject _introduce;
    public GameObject _location;

    public GameObject _soundBar;

    public Slider _sound;

    public Animation _optionAnim;
    public Animation _locationAnim;

    private float _playerVolume;

    private bool _isOnLocation;

    private GameLogic _gameLogic;

    private void Awake()
    {
        _location.SetActive(false);

        // The panel starts from the volume the sound manager already holds.
        _playerVolume = CSoundEffectMgr.instance.GetSoundVolume();
        _sound.value = _playerVolume;

    }

    private void Update()
    {
        _sound.value = _playerVolume;

        // A volume of zero or less shows the muted icon; any positive volume shows the sound-on
        // icon.
        if (_sound.value <= 0f)
        {
            _soundOn.gameObject.SetActive(false);
            _soundOff.gameObject.SetActive(true);
        }
        else
        {
            _soundOn.gameObject.SetActive(true);
            _soundOff.gameObject.SetActive(false);
        }
    }

    public void OptionOn(GameLogic gameLogic)
    {
        _optionAnim.Play("Swipe_option");

        if (CGoogleMgr._instance != null)
            CGoogleMgr._instance._googleAnalystics.LogScreen("ConfigScreen");

        this.gameObject.SetActive(true);
        CSoundEffectMgr.instance.PlayEffectSound(eEffectSound.PAGETURN);

        // Kept so that OnBackBtn can hand play back to this GameLogic when the panel closes.
        _gameLogic = gameLogic;
    }

    public void OnBackBtn()
    {
        // Read before _isOnLocation is cleared below, so a press that only closes the location
        // page does not resume the game.
        bool closesOption = _isOnLocation == false;
        if (_isOnLocation == false)
        {
            _optionAnim.Play("Hide_Option");

            if (_optionAnim.IsPlaying("Hide_Option") == false)
            {
                this.gameObject.SetActive(false);
            }
        }

        if (_locationAnim.IsPlaying("Hide_location") == false)
        {

            _isOnLocation = false;
            _location.gameObject.SetActive(false);
        }

        CSoundEffectMgr.instance.PlayEffectSound(eEffectSound.PAGETURN);

        // When opened from a GameLogic, closing the option panel hands control back to the game.
        if (_gameLogic != null && closesOption)
            _gameLogic.SetIsInGame(true);
    }

    public void OnIntroduceBtn()
    {
        _introduce.GetComponent<UIIntroduceVR>().IntrodueOn();

        CSoundEffectMgr.instance.PlayEffectSound(eEffectSound.PAGETURN);
    }

    public void OnLocationBtn()
    {
        _isOnLocation = true;
        _location.GetComponent<UILocationPage>().LocationOn();

        CSoundEffectMgr.instance.PlayEffectSound(eEffectSound.PAGETURN);
    }

    public void OnSoundBar()
    {
        _playerVolume = _sound.value;
        // Slider changes are sent straight to the sound manager.
        CSoundEffectMgr.instance.SetSoundVolume(_playerVolume);
    }

    public void VolumeMaxMute()
    {
        // Switches between mute (0) and full volume (1) according to which icon is showing; the
        // slider follows on the next Update.
        if (_soundOn.gameObject.activeSelf == true
            && _soundOff.gameObject.activeSelf == false)
        {
            _soundOn.gameObject.SetActive(false);
            _soundOff.gameObject.SetActive(true);
            _playerVolume = 0f;
        }
        else if (_soundOn.gameObject.activeSelf == false
            && _soundOff.gameObject.activeSelf == true)
        {
            _soundOn.gameObject.SetActive(true);
            _soundOff.gameObject.SetActive(false);
            _playerVolume = 1f;
        }
    }
}
