/*
 * Opens this page: logs the screen when analytics exists, plays the slide-in clip, activates the
 * object and plays the page-turn sound.
 */
using UnityEngine;

public class UILocationPage : MonoBehaviour
{
    public Animation _locationAnim;

    public void LocationOn()
    {
        if (CGoogleMgr._instance != null)
        {
            CGoogleMgr._instance._googleAnalystics.LogScreen("StoreInfoScreen");
        }

        _locationAnim.Play("Go_location");
        this.gameObject.SetActive(true);
        MonoSingleton<CSoundEffectMgr>.instance.PlayEffectSound(eEffectSound.PAGETURN);

    }
}
