// Stand-in for Unity's Application: Quit ends the loop (EngineLoop.quitRequested), data folder, version, network state, log callbacks.
using System;
using System.IO;
using System.Net.NetworkInformation;
using System.Reflection;

namespace UnityEngine
{
	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		public static event LogCallback logMessageReceivedThreaded;

		public static bool isEditor { get { return false; } }
		public static int targetFrameRate { get; set; }

		/// <summary>
		/// The version is built from the entry assembly's major and minor numbers, or is "1.0" when
		/// there are none; Unity returns the version set in the player settings.
		/// </summary>
		public static string version
		{
			get
			{
				Assembly a = Assembly.GetEntryAssembly();
				Version v = a == null ? null : a.GetName().Version;
				return v == null ? "1.0" : v.Major + "." + v.Minor;
			}
		}

		// The folder for saved data: environment variable PUPPETFEVER_DATA, else ~/.puppetfever.
		public static string persistentDataPath
		{
			get
			{
				string dir = Environment.GetEnvironmentVariable("PUPPETFEVER_DATA");
				if (string.IsNullOrEmpty(dir))
					dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".puppetfever");
				Directory.CreateDirectory(dir);
				return dir;
			}
		}

		// A network interface other than loopback is up.
		public static NetworkReachability internetReachability
		{
			get
			{
				try
				{
					foreach (NetworkInterface n in NetworkInterface.GetAllNetworkInterfaces())
						if (n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
							return NetworkReachability.ReachableViaLocalAreaNetwork;
				}
				catch (Exception) { }
				return NetworkReachability.NotReachable;
			}
		}

		public static void Quit()
		{
			Debug.Log("Application.Quit");
			EngineLoop.quitRequested = true;
			PlayerPrefs.SaveIfChanged();
		}

		/// <summary>
		/// The link is only logged, whereas Unity opens it in the default handler.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }

		[ThreadStatic] static bool s_InLogCallback;

		internal static void RaiseLog(string condition, string stackTrace, LogType type)
		{
			if (s_InLogCallback) return;
			LogCallback b = logMessageReceivedThreaded;
			s_InLogCallback = true;
			try
			{
				if (b != null) b(condition, stackTrace, type);
			}
			catch (Exception) { }
			finally { s_InLogCallback = false; }
		}
	}
}
