using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Facebook.Unity;
using SoltaVio;
using UnityEngine;

/// <summary>
/// Starts the game through the host on a fresh engine, a fresh coupon server stand-in and a fresh
/// PlayerPrefs file (or a given one, for a second run), as a player would start it.
/// </summary>
public static class GameFixture
{
	public const string SecurityCode = "SECURITY_CODE_PLACEHOLDER";
	static CouponServer _server;

	public static CouponServer Server { get { return _server; } }
	public static string PrefsFile { get; private set; }

	/// <summary>A port nothing listens on.</summary>
	public static int FreePort()
	{
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		return port;
	}

	public static void PointAt(int port)
	{
		Environment.SetEnvironmentVariable("COUPON_SERVER_URL", "http://127.0.0.1:" + port + "/project/index.php/");
	}

	/// <summary>Resets the engine, the game's user, the Facebook stand-in and the server; startHost false leaves the host unstarted.</summary>
	public static string Boot(string prefsFile = null, bool startHost = true, bool keepServer = false)
	{
		if (!keepServer || _server == null)
		{
			if (_server != null) _server.Stop();
			int port = FreePort();
			_server = new CouponServer();
			_server.Start(port, SecurityCode);
			PointAt(port);
		}
		PrefsFile = prefsFile ?? Path.Combine(Path.GetTempPath(), "soltavio-test-" + Guid.NewGuid().ToString("N") + ".prefs");
		EngineHost.PrefsFile = PrefsFile;
		EngineHost.Reset();
		// A quit in an earlier test leaves the managers refusing their instance.
		typeof(TManager<SceneMgr>).GetField("_applicationQuit", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
		// A new start: no user from the last reply yet, and FB.Init reads the kept Facebook session back.
		FieldInfo user = typeof(LocalData).GetField("_userInfo", BindingFlags.NonPublic | BindingFlags.Static);
		user.SetValue(null, Activator.CreateInstance(user.FieldType));
		typeof(FB).GetProperty("IsInitialized").SetValue(null, false);
		typeof(AccessToken).GetProperty("CurrentAccessToken").SetValue(null, null);
		FB.CancelNextDialog = false;
		FB.AgeRange = new Dictionary<string, object> { { "min", 21 } };
		UnityEngine.Random.InitState(7);
		return startHost ? Host.Start() : "";
	}

	/// <summary>Runs host commands in turn; returns all they printed.</summary>
	public static string Run(params string[] commands)
	{
		return string.Concat(commands.Select(Host.Run));
	}

	public static T Find<T>(string name) where T : Component
	{
		return UnityEngine.Object.FindObjectsOfType<T>().LastOrDefault(c => c.name == name);
	}

	public static bool Active(string name)
	{
		GameObject go = GameObject.Find(name);
		return go != null;
	}

	public static string ActiveSceneName()
	{
		return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
	}
}
