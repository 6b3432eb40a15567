// Stand-in for the Facebook SDK (a sign-in service, not rebuilt): no network; a login grants the asked
// permissions to a fixed test user, kept to the next start, and Graph queries are answered from their `fields`. Only the members the game calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);
	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public enum HttpMethod { GET }

	public interface IResult
	{
		string Error { get; }
		bool Cancelled { get; }
		IDictionary<string, object> ResultDictionary { get; }
		string RawResult { get; }
	}

	public interface ILoginResult : IResult { }

	public interface IGraphResult : IResult
	{
		Texture2D Texture { get; }
	}

	class Result : ILoginResult, IGraphResult
	{
		public string Error { get; }
		public bool Cancelled { get; set; }
		public IDictionary<string, object> ResultDictionary { get; set; }
		public string RawResult { get { return JsonSerializer.Serialize(ResultDictionary); } }
		public Texture2D Texture { get; set; }
	}

	public class AccessToken
	{
		public static AccessToken CurrentAccessToken { get; private set; }

		public string UserId { get; private set; }
		public IEnumerable<string> Permissions { get; private set; }

		// Kept with the PlayerPrefs, as the SDK keeps its session between starts; FB.Init reads it back.
		internal static void Set(string userId, IEnumerable<string> permissions)
		{
			CurrentAccessToken = userId == null ? null : new AccessToken { UserId = userId, Permissions = permissions.ToList() };
			PlayerPrefs.SetString("FB.UserId", userId ?? "");
			PlayerPrefs.SetString("FB.Permissions", userId == null ? "" : string.Join(",", permissions));
		}
	}

	public static class Utilities
	{
		public static string ToStringNullOk(object obj)
		{
			return obj == null ? "null" : obj.ToString();
		}
	}

	public static class FB
	{
		public const string TestUserId = "10000001";

		/// <summary>Host hook (`fb cancel`): the next login dialog is cancelled (no token); cleared once used.</summary>
		public static bool CancelNextDialog;

		/// <summary>Host/test hook: the age_range answer of "/me?fields=age_range" (default min 21, no max).</summary>
		public static Dictionary<string, object> AgeRange = new Dictionary<string, object> { { "min", 21 } };

		public static bool IsInitialized { get; private set; }

		public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

		public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null)
		{
			IsInitialized = true;
			string userId = PlayerPrefs.GetString("FB.UserId");
			AccessToken.Set(userId == "" ? null : userId, PlayerPrefs.GetString("FB.Permissions").Split(','));
			if (onInitComplete != null)
				onInitComplete();
		}

		public static void ActivateApp() { }

		public static void LogOut()
		{
			AccessToken.Set(null, null);
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			LogIn(permissions, callback);
		}

		public static void LogInWithPublishPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			LogIn(permissions, callback);
		}

		// The dialog answers on a later frame, as the SDK's does.
		static void LogIn(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			EngineHost.Post(() =>
			{
				var result = new Result { ResultDictionary = new Dictionary<string, object>() };
				if (CancelNextDialog)
				{
					CancelNextDialog = false;
					result.Cancelled = true;
					result.ResultDictionary["cancelled"] = true;
				}
				else
				{
					var granted = IsLoggedIn ? AccessToken.CurrentAccessToken.Permissions.ToList() : new List<string>();
					granted.AddRange((permissions ?? new string[0]).Except(granted));
					AccessToken.Set(TestUserId, granted);
					result.ResultDictionary["user_id"] = TestUserId;
					result.ResultDictionary["permissions"] = string.Join(",", granted);
				}
				Debug.Log("FB login " + (result.Cancelled ? "cancelled" : "granted " + result.ResultDictionary["permissions"]));
				if (callback != null)
					callback(result);
			});
		}

		/// <summary>Answers "/ID/picture" with a placeholder texture and "/me?fields=a,b" field by field.</summary>
		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null)
		{
			var result = new Result { ResultDictionary = new Dictionary<string, object>() };
			int q = query.IndexOf('?');
			string path = q < 0 ? query : query.Substring(0, q);
			if (path.EndsWith("/picture"))
				result.Texture = new Texture2D(50, 50);
			string fields = q < 0 ? null : query.Substring(q + 1).Split('&').FirstOrDefault(p => p.StartsWith("fields="));
			if (fields != null)
			{
				foreach (string field in fields.Substring("fields=".Length).Split(','))
				{
					if (field == "gender")
						result.ResultDictionary["gender"] = "male";
					else if (field == "age_range")
						result.ResultDictionary["age_range"] = new Dictionary<string, object>(AgeRange);
					else if (field == "email")
					{
						result.ResultDictionary["email"] = "tester@example.com";
						result.ResultDictionary["user_id"] = TestUserId;
					}
				}
			}
			if (callback != null)
				callback(result);
		}
	}
}
