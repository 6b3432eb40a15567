/*
 * The terms agreement page. Two checkboxes are tracked in _firstCheck and _secondCheck. Update
 * derives the all-agree mark and the agree button from them every frame. Agreeing stores
 * "@Permission" = 1 in PlayerPrefs, and Start then hides the page on later runs. Start fills empty
 * title and content labels from LocalData terms. The location detail view downloads its text from
 * the first term's link.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class UIAgreementPage : MonoBehaviour {

	public Button _agreementBtn;
	public GameObject _allAgreeCheck;
	/// <summary>
	/// Set to true only by OnAgreementBtn and reset to false in Start.
	/// </summary>
	public bool _permissionAgree;

	public GameObject _firstCheckOn;
	public GameObject _secondCheckOn;

	public Button _btnFacebook;
	public Button _btnGuest;
	public Button _moreInfoLocation;
	public Button _moreInfoService;
	public Button _permissionBackBtn;
	public Button _serviceBackBtn;

	public GameObject _locationService;
	public GameObject _servicePermission;

	public Text _locationText;

	public Text[] _permissionTitles;
	public Text[] _permissionContents;
	
	/// <summary>
	/// Read every frame by Update, so the handlers only need to flip these flags and the per-box
	/// marks.
	/// </summary>
	bool _firstCheck;
	bool _secondCheck;
	string _url;

	void Start () 
	{
		_agreementBtn.gameObject.SetActive(false);
		_allAgreeCheck.SetActive(false);
		_permissionAgree = false;

		if(PlayerPrefs.GetInt("@Permission") == 1) {
			// Deactivating does not stop this method, so the labels below are still filled.
			gameObject.SetActive(false);
		}

		if (LocalData._termsInfo._termsDataList == null)
			return;
		if (_permissionTitles == null || _permissionContents == null)
			return;

		int termDataCount = LocalData._termsInfo._termsDataList.Count;
		int permissionTitleCount = _permissionTitles.Length;
		int permissionContentCount = _permissionContents.Length;

		if (termDataCount > 0 && permissionTitleCount > 0 && permissionContentCount > 0) {

			// Only labels left empty in the scene are filled, and only up to each array's length.
			// With three terms and two title labels, titles 0 and 1 are set. An empty term string
			// leaves its label unchanged.
			for(int i = 0; i<termDataCount; i++) {

				if(_permissionTitles.Length > i && _permissionTitles[i] != null && string.IsNullOrEmpty(_permissionTitles[i].text)) {
					if(!string.IsNullOrEmpty(LocalData._termsInfo._termsDataList[i]._title)) {
						_permissionTitles[i].text = LocalData._termsInfo._termsDataList[i]._title;
					}
				}

				if(_permissionContents.Length > i && _permissionContents[i] != null && string.IsNullOrEmpty(_permissionContents[i].text)) {
					if(!string.IsNullOrEmpty(LocalData._termsInfo._termsDataList[i]._contents)) {
						_permissionContents[i].text = LocalData._termsInfo._termsDataList[i]._contents;
					}
				}
			}
		}
	}
	
	void Update ()
	{
		// Overrides any state the handlers gave _allAgreeCheck, so its visibility always equals
		// "both checked".
		if(_firstCheck == true && _secondCheck == true) {
			_allAgreeCheck.SetActive(true);
			_agreementBtn.gameObject.SetActive(true);
		}
		else {
			_allAgreeCheck.SetActive(false);
			_agreementBtn.gameObject.SetActive(false);
		}

	}

	public void OnAllAgreement()
	{
		// The decision is based on the all-agree mark, which shows only when both boxes are
		// checked. With one box checked, the mark is off, so this checks both.
		if (_allAgreeCheck.activeSelf == false) {
			_allAgreeCheck.SetActive (true);
 			_firstCheckOn.SetActive(true);
			_firstCheck = true;
			_secondCheckOn.SetActive(true);
			_secondCheck = true;
		} else {
			_allAgreeCheck.SetActive (false);
			_firstCheckOn.SetActive(false);
			_firstCheck = false;
			_secondCheckOn.SetActive(false);
			_secondCheck = false;
		}
		MonoSingleton<CSoundEffectMgr>.instance.PlayEffectSound(eEffectSound.IDLEUI);
	}
	
	public void OnFirstPermission()
	{
		if (_firstCheck == false)
		{
			_firstCheck = true;
			_firstCheckOn.SetActive(true);
		} else {
			_firstCheck = false;
			_firstCheckOn.SetActive(false);
		}
		MonoSingleton<CSoundEffectMgr>.instance.PlayEffectSound(eEffectSound.IDLEUI);
	}
	
	public void OnSecondPermission()
	{
        if (_secondCheck == false)
		{
			_secondCheck = true;
			_secondCheckOn.SetActive(true);
		} else {
			_secondCheck = false;
			_secondCheckOn.SetActive(false);
		}
		MonoSingleton<CSoundEffectMgr>.instance.PlayEffectSound(eEffectSound.IDLEUI);
	}
	
	public void OnAgreementBtn()
	{
		Debug.Log ("Agreement");
		_permissionAgree = true;
		// Start reads this key to skip the page next time.
		PlayerPrefs.SetInt("@Permission", 1);

		if (CGoogleMgr._instance != null) {
			CGoogleMgr._instance._googleAnalystics.LogEvent("Start", "Term", "Agree", 1);
		}
		gameObject.SetActive(false);
		MonoSingleton<CSoundEffectMgr>.instance.PlayEffectSound(eEffectSound.IDLEUI);
	}

	public void OnPermissionBackBtn()
	{
		_locationService.SetActive(false);
		MonoSingleton<CSoundEffectMgr>.instance.PlayEffectSound(eEffectSound.IDLEUI);
	}
	
	public void OnServiceBackBtn()
	{
		_servicePermission.SetActive(false);
		MonoSingleton<CSoundEffectMgr>.instance.PlayEffectSound(eEffectSound.IDLEUI);
	}
	
	public void OnMoreLocationBtn()
	{
		if (LocalData._termsInfo._termsDataList == null)
			return;

		// GetPermission reads _url when it runs, so it must be set before the coroutine starts.
		_url = LocalData._termsInfo._termsDataList [0]._textLink;
	
		StartCoroutine ("GetPermission");
		_locationService.SetActive(true);
		MonoSingleton<CSoundEffectMgr>.instance.PlayEffectSound(eEffectSound.IDLEUI);
	}
	
	public void OnMoreServiceBtn()
	{
		_servicePermission.SetActive(true);
		MonoSingleton<CSoundEffectMgr>.instance.PlayEffectSound(eEffectSound.IDLEUI);
	}

	IEnumerator GetPermission()
	{	
		// The indicator covers the download. On success, "<br />" tags become line breaks. On
		// error, _locationText keeps its current text.
		WWW www = new WWW (_url);
		UIIndigator.ShowIndigator();
		yield return www;
		UIIndigator.HideIndigator();
		if (www.error == null) {
			_locationText.text = www.text.Replace("<br />", "\n");
		}else {
			Debug.Log(www.error);
		}
		www.Dispose();
	}
}
