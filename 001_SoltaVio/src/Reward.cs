/*
 * Drives the reward screen after a coupon is won. OnBtnGet shows the box and the coupon object
 * matching the won coupon's type, and OnConfirmReward opens the "info" scene and raises a flag.
 * The next Update then shows the stamp and replay button and replays the effects once. OnAgainGame
 * hides these again and restarts the game.
 */
using UnityEngine;
using UnityEngine.UI;
using SoltaVio;

public class Reward : MonoBehaviour
{

	public Button _btnGet;
	public Button _confirmBtn;
	public Button _replayBtn;
	public ParticleSystem _effect;
	public ParticleSystem _rayEffect;
	public ParticleSystem _catchEffect;
	public ParticleSystem _couponEffect;
	public GameObject _box;
	public GameLogic _gameLogic;
	public GameObject _confirmStamp;
	public GameObject _quit;
	public GameObject[] _rewardCoupon;



	/// <summary>
	/// Set by OnConfirmReward and consumed by the next Update, so the confirmation visuals run
	/// exactly once per confirm.
	/// </summary>
	bool _isConfirm;
	

	void Awake()
	{
		_replayBtn.gameObject.SetActive(false);
		_confirmBtn.gameObject.SetActive(false);
		_box.SetActive(false);
		_isConfirm = false;
		_confirmStamp.SetActive(false);
		_catchEffect.gameObject.SetActive(false);
		_couponEffect.gameObject.SetActive(false);
	}

	public void OnBtnGet()
	{
		SetPage (1);
		MonoSingleton<CSoundEffectMgr>.instance.PlayEffectSound (eEffectSound.PRAISE);
	}

	public void OnConfirmReward()
	{
		_effect.gameObject.SetActive (false);
		_rayEffect.gameObject.SetActive (false);
		_isConfirm = true;
		_confirmBtn.gameObject.SetActive (false);
		// Passes the coupon object as scene user data so the info scene can show it.
		SceneMgr.PushScene ("info", LocalData.SingleCouponInfo);
		MonoSingleton<CSoundEffectMgr>.instance.PlayEffectSound (eEffectSound.PRAISE);
	}

	public void Update()
	{
		if (!_isConfirm)
			return;
	
			_quit.SetActive (false);
			_confirmStamp.SetActive (true);
			_replayBtn.gameObject.SetActive (true);
			_effect.gameObject.SetActive (true);
			_rayEffect.gameObject.SetActive (true);
			_effect.Play ();
			_rayEffect.Play ();
			_confirmStamp.GetComponent<Animation> ().Play ();
			// Clearing the flag here keeps the effects from restarting every frame.
			_isConfirm = false;
	}

	public void OnAgainGame()
	{
		_confirmStamp.SetActive (false);
		_replayBtn.gameObject.SetActive (false);
		_gameLogic.Restart ();
		_isConfirm = false;
	}

	/// <summary>
	/// Hides both buttons first, then shows only what the page needs; 0 shows the get button, 1 the
	/// coupon box, and other values leave both hidden.
	/// </summary>
	public void SetPage(int i)
	{
		_btnGet.gameObject.SetActive (false);
		_confirmBtn.gameObject.SetActive (false);

		switch(i)
		{
			case 0:
				_btnGet.gameObject.SetActive(true);
			break;

			case 1:
				_confirmBtn.gameObject.SetActive(true);
				_box.gameObject.SetActive(true);

				// Requires LocalData.SingleCouponInfo to hold a value, since .Value is read. The
				// type selects by array position: type 2 shows only _rewardCoupon[2], and a type
				// outside the array hides all of them.
				int type = LocalData.SingleCouponInfo.Value._couponData._couponType;

				for(int n =0 ; n <_rewardCoupon.Length ; n++)
				{
					if(type != n)
					{
						_rewardCoupon[n].SetActive(false);
					}
					else{
						_rewardCoupon[n].SetActive(true);
					}
				}

				_effect.gameObject.SetActive (true);
				_rayEffect.gameObject.SetActive (true);
				_catchEffect.gameObject.SetActive (true);
				_couponEffect.gameObject.SetActive (true);
				_effect.Play ();
				_rayEffect.Play ();
				_catchEffect.Play ();
				_couponEffect.Play ();
				_btnGet.gameObject.SetActive(false);
			break;

			default:
			break;
		}
	}
}
