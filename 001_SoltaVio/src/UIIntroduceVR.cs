/*
 * Shows and hides a paged VR introduction panel whose indicator images follow the scroll snap,
 * with one image lit for the current screen.
 */
using UnityEngine;
using UnityEngine.UI.Extensions;
using UnityEngine.UI;

public class UIIntroduceVR : MonoBehaviour {

	public HorizontalScrollSnap _horizontal;
	public Image[] _onImages;
	public Animation _introduceAnim;

	bool _first;

	public void IntrodueOn()
	{
		if (CGoogleMgr._instance != null)
		{
			CGoogleMgr._instance._googleAnalystics.LogScreen("GameInfoScreen");
		}

		_introduceAnim.Play("Go_introVR");
		this.gameObject.SetActive(true);

	}

	public void OnChangeValue()
	{
        for (int i =0; i < _onImages.Length; i++)
        {
            _onImages[i].enabled = false;
        }

        // CurrentScreen indexes _onImages directly, so there must be an image for each screen.
        _onImages[_horizontal.CurrentScreen()].enabled = true;
	}

	public void OnBackBtn()
	{
        _introduceAnim.Play("Hide_introVR");
        // The panel is deactivated at once only when the hide clip is not playing.
        if(!_introduceAnim.IsPlaying("Hide_introVR"))
        {
            this.gameObject.SetActive(false);
        }

        MonoSingleton<CSoundEffectMgr>.instance.PlayStopEffectSound(eEffectSound.PAGETURN);
    }
}
