/*
 * Wraps the Facebook Unity SDK so the game can initialize it, log a user in with read and then
 * publish permissions, and log out, reporting each outcome through one IResult callback. Login
 * throttles repeated calls and initializes the SDK first if needed. It asks for publish
 * permissions only if the read step passed null. A null result, an error or a cancel from an SDK
 * dialog logs the user out and hands that result back; every other path passes null. The static
 * instance is whichever component woke last.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

// Facebook
using Facebook.Unity;


public class CFacebookMgr : MonoBehaviour
{
	/// <summary>
	/// Empty string when there is no current access token.
	/// </summary>
	public static string UserID
    {
		get { return AccessToken.CurrentAccessToken == null ? string.Empty : AccessToken.CurrentAccessToken.UserId; }
    }
	
	public static CFacebookMgr instance
    {
        get { return _instance; }
    }
	protected static CFacebookMgr _instance = null;
	
	public bool _showDebug = true;
	
	private static readonly float UPDATE_PERIOD = 10f;
	/// <summary>
	/// On the third Login call the count reaches this, and a window of UPDATE_PERIOD seconds opens.
	/// </summary>
	private static readonly int MAX_TRY_COUNT = 3;
	private int _tryCount = 0;
	/// <summary>
	/// End of the throttle window in Time.time seconds; -1 means no window is open.
	/// </summary>
	private float _retryEnableTime = -1f;
	
	public List<string> _readPermissionList = new List<string>();
	public List<string> _publishPermissionList = new List<string>();
	
	
	#region UNITY
			
	void Awake()
	{
		_instance = this;
	}
	
	#endregion
	
	
	#region INIT & LOGIN & LOGOUT
	
	public void Init(Action callback = null)
	{
		if (_showDebug) Debug.Log("[CFacebookMgr::InitApp]");
		
        if (FB.IsInitialized)
        {
            FB.ActivateApp();
			if (callback != null)
			    callback();
        }
        else
        {
            FB.Init(delegate {
				if (FB.IsInitialized)
	                FB.ActivateApp();
				if (callback != null)
			        callback();
            }, OnHideUnity);
        }
	}
	
	
	public void Login(Action<IResult> callback)
	{
		if (_showDebug) Debug.Log("[CFacebookMgr::Login]");
		
        // Counted on every call, including the call re-entered after Init, and never reset on
        // success.
        _tryCount ++;
		
		// Example: calls at t=0, 1 and 2 s; the third opens a window ending at 12 s and gets null,
		// as does every call until then; a call after 12 s resets the count and proceeds.
		if (_tryCount >= MAX_TRY_COUNT)
		{
			if (_retryEnableTime < 0)
				_retryEnableTime = Time.time + UPDATE_PERIOD;
			
			// Once the window has passed, the count and the window end start over, so a later
			// round of three tries is held back again.
			if (Time.time > _retryEnableTime)
			{
				_tryCount = 0;
				_retryEnableTime = -1f;
			}
			else
			{
				if (callback != null)
			        callback(null);
				
				return;
			}
		}
		
        if (!FB.IsInitialized)
        {
			// Re-enters Login once the SDK is ready, so the throttle check runs again.
			Init( ()=> Login(callback) );
			return;
        }
			
		
		GetReadPermission(_readPermissionList, (result) => {
			// Non-null means the read login failed or was cancelled and the user was already
			// logged out.
			if (result != null)
			{
				callback(result);
				return;
			}
			
			GetPublishPermission(_publishPermissionList, callback);
		});
	}
	
	/// <summary>
	/// Passes the given result through unchanged, so callers see the failure that caused the
	/// logout.
	/// </summary>
	public void Logout(Action<IResult> callback, IResult result)
	{
		if (_showDebug) Debug.Log("[CFacebookMgr::Logout]");
		
        FB.LogOut();
        
		if (callback != null)
		    callback(result);
	}
	
	#endregion
	
	
	#region PERMISSION
	
	public bool HasPublishPermission(string permission)
	{
		bool hasPermission = false;
		
		if (FB.IsLoggedIn && AccessToken.CurrentAccessToken != null)
		{
			if (AccessToken.CurrentAccessToken.Permissions.Contains(permission))
		    {
			    hasPermission = true;
		    }
		}
		
		return hasPermission;
	}
	
	
	public void GetReadPermission(List<string> permissionList, Action<IResult> callback)
	{
		if (_showDebug) Debug.Log("[CFacebookMgr::GetReadPermission]");
		
		// Being logged in already skips the dialog and counts as success.
		if (FB.IsLoggedIn)
        {
			if (_showDebug) Debug.Log("[CFacebookMgr::GetReadPermission] IsLoggedIn");
			
			if (callback != null)
		        callback(null);
			
			return;
        }
		
		FB.LogInWithReadPermissions(permissionList, (result) => {
				if (CheckError(result))
				{
					Logout(callback, result);
					return;
				}
				
				if (callback != null)
			        callback(null);
		});
	}
	
	public void GetPublishPermission(List<string> permissionList, Action<IResult> callback)
	{
		if (_showDebug) Debug.Log("[CFacebookMgr::GetPublishPermission]");
		
		List<string> newPermissionList = new List<string>();
		
		if (FB.IsLoggedIn)
        {
			// Only permissions the token lacks are requested; if none are missing, no dialog
			// opens.
			for (int i = 0, iMax = permissionList.Count; i < iMax; i ++)
			{
				if (!HasPublishPermission(permissionList[i]))
				{
					newPermissionList.Add(permissionList[i]);
				}
			}
        }
		else
		{
			if (callback != null)
		        callback(null);
			
			return;
		}
		
		if (newPermissionList.Count == 0)
		{
			if (callback != null)
		        callback(null);
			
			return;
		}
		
		FB.LogInWithPublishPermissions (newPermissionList, (result) => {
    		if (CheckError(result))
			{
				Logout(callback, result);
				return;
			}
			
			if (callback != null)
		        callback(null);
		});
	}
	
	#endregion
	
	/// <summary>
	/// Handler given to FB.Init: sets time scale to 0 while the SDK hides the game and back to 1
	/// when it shows again.
	/// </summary>
	void OnHideUnity(bool isGameShown)
	{
	    Time.timeScale = isGameShown ? 1 : 0;
	}
	
	/// <summary>
	/// Checks null, then error text, then cancel; any of them counts as failure.
	/// </summary>
	bool CheckError(IResult result)
	{
		bool isError = false;
		
		if (result == null)
		{
			if (_showDebug) Debug.Log("[CFacebookMgr::CheckError] Result is null");
			
			isError = true;
		}
        else if (!string.IsNullOrEmpty(result.Error))
		{
			if (_showDebug) Debug.Log("[CFacebookMgr::CheckError] " + result.Error);
			
			isError = true;
        }
        else if (result.Cancelled)
		{
			if (_showDebug) Debug.Log("[CFacebookMgr::CheckError] User Cancel");
			
			isError = true;
        }
		
		return isError;
	}
}
