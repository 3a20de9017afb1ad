// Stand-in for the game engine's API (UnityEngine): Time, Input, Screen, Application, Debug,
// PlayerPrefs, SystemInfo, WWW and the enums the game's scripts use. The host feeds input and
// names the prefs file through Engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace UnityEngine
{
	public static class Time
	{
		static readonly Stopwatch clock = Stopwatch.StartNew();

		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		/// <summary>
		/// Fixed at 0.02, Unity's default, and read-only here, whereas Unity lets scripts set it.
		/// </summary>
		public static float fixedDeltaTime { get { return 0.02f; } }
		public static int frameCount { get; internal set; }
		public static float realtimeSinceStartup { get { return (float)clock.Elapsed.TotalSeconds; } }
	}

	public enum KeyCode { None = 0, Escape = 27 }

	public static class Input
	{
		/// <summary>
		/// Only button 0 can read as held and only Escape as pressed; Unity reports every mouse
		/// button and key.
		/// </summary>
		public static bool GetMouseButton(int button) { return button == 0 && Engine.mouseHeld; }
		public static Vector3 mousePosition { get { return Engine.mousePos; } }
		public static bool GetKeyDown(KeyCode key) { return key == KeyCode.Escape && Engine.escapeNow; }
	}

	public static class Screen
	{
		/// <summary>
		/// A fixed 640 by 960 here, unlike Unity, which reports the actual screen or window size.
		/// </summary>
		public static int width { get { return 640; } }
		public static int height { get { return 960; } }
	}

	public enum SystemLanguage { English, Unknown }

	public static class Application
	{
		public static int targetFrameRate { get; set; }
		public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
		public static string loadedLevelName { get { return Engine.loadedLevel; } }

		// Recorded here; the scene loads at the end of the frame.
		public static void LoadLevel(string name) { Engine.pendingLoad = name; }
		/// <summary>
		/// Only prints the address through Engine instead of opening it in a browser as Unity does.
		/// </summary>
		public static void OpenURL(string url) { Engine.Print("open " + url); }
		/// <summary>
		/// Does nothing here; Unity writes the screenshot to the named file.
		/// </summary>
		public static void CaptureScreenshot(string file, int superSize) { }
	}

	public static class Debug
	{
		public static bool isDebugBuild { get { return Engine.DebugBuild; } }
		public static void Log(object message) { Engine.Print(message == null ? "Null" : message.ToString()); }
	}

	// Kept in Engine.PrefsFile (one escaped "key<TAB>value" line each), rewritten on every change.
	public static class PlayerPrefs
	{
		internal static string file;
		static readonly Dictionary<string, string> values = new Dictionary<string, string>();

		internal static void Open(string path)
		{
			file = path;
			values.Clear();
			if (path == null || !File.Exists(path)) return;
			foreach (string line in File.ReadAllLines(path, Encoding.UTF8)) {
				int tab = line.IndexOf('\t');
				if (tab > 0) values[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
			}
		}

		public static bool HasKey(string key) { return values.ContainsKey(key); }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { string v; return values.TryGetValue(key, out v) ? v : defaultValue; }
		public static void SetString(string key, string value) { values[key] = value ?? ""; Save(); }
		public static void DeleteKey(string key) { if (values.Remove(key)) Save(); }
		public static void DeleteAll() { values.Clear(); Save(); }

		public static void Save()
		{
			if (file == null) return;
			var sb = new StringBuilder();
			foreach (var kv in values)
				sb.Append(Escape(kv.Key)).Append('\t').Append(Escape(kv.Value)).Append('\n');
			File.WriteAllText(file, sb.ToString(), new UTF8Encoding(false));
		}

		static string Escape(string s)
		{
			return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		}

		static string Unescape(string s)
		{
			var sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++) {
				char c = s[i];
				if (c == '\\' && i + 1 < s.Length) {
					char n = s[++i];
					sb.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n);
				} else {
					sb.Append(c);
				}
			}
			return sb.ToString();
		}
	}

	public enum DeviceType { Unknown, Handheld, Console, Desktop }

	public static class SystemInfo
	{
		static string id;

		// Stable per machine: a hash of the machine name.
		public static string deviceUniqueIdentifier
		{
			get
			{
				if (id == null) {
					byte[] h = System.Security.Cryptography.SHA1.Create().ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName));
					id = BitConverter.ToString(h).Replace("-", "").ToLowerInvariant();
				}
				return id;
			}
		}

		/// <summary>
		/// These values are fixed here, including a handheld device type, 1024 MB of memory and no
		/// graphics memory; Unity reads them from the device.
		/// </summary>
		public static string deviceModel { get { return "Mono Host"; } }
		public static DeviceType deviceType { get { return DeviceType.Handheld; } }

		public static string operatingSystem
		{
			get
			{
				OperatingSystem os = Environment.OSVersion;
				string platform = os.Platform == PlatformID.Unix ? "Linux" : os.Platform.ToString();
				return "Mono " + platform + " " + os.Version.Major + "." + os.Version.Minor;
			}
		}

		public static int systemMemorySize { get { return 1024; } }
		public static string processorType { get { return "Mono CPU"; } }
		public static int processorCount { get { return Environment.ProcessorCount; } }
		public static string graphicsDeviceName { get { return "None"; } }
		public static int graphicsMemorySize { get { return 0; } }
	}

	// An HTTP GET, or a POST when given a body, run on a background thread.
	public class WWW : IDisposable
	{
		volatile bool done;
		string err;
		byte[] data;
		HttpWebRequest request;
		internal static int inFlight;

		public WWW(string url) : this(url, null, null) { }

		public WWW(string url, byte[] postData, Hashtable headers)
		{
			this.url = url;
			Interlocked.Increment(ref inFlight);
			var thread = new Thread(() => Run(postData, headers));
			thread.IsBackground = true;
			thread.Start();
		}

		public string url { get; private set; }
		public bool isDone { get { return done; } }
		public string error { get { return done ? err : null; } }
		public byte[] bytes { get { return done ? data : null; } }
		public string text { get { return done && data != null ? Encoding.UTF8.GetString(data) : ""; } }

		void Run(byte[] postData, Hashtable headers)
		{
			try {
				request = (HttpWebRequest)WebRequest.Create(url);
				request.Timeout = 30000;
				request.ReadWriteTimeout = 30000;
				request.KeepAlive = false;
				if (headers != null)
					foreach (DictionaryEntry h in headers) {
						string k = h.Key.ToString(), v = h.Value == null ? "" : h.Value.ToString();
						if (string.Equals(k, "User-Agent", StringComparison.OrdinalIgnoreCase)) request.UserAgent = v;
						else if (string.Equals(k, "Content-Type", StringComparison.OrdinalIgnoreCase)) request.ContentType = v;
						else request.Headers[k] = v;
					}
				if (postData != null) {
					request.Method = "POST";
					if (request.ContentType == null) request.ContentType = "application/x-www-form-urlencoded";
					request.ContentLength = postData.Length;
					using (Stream s = request.GetRequestStream()) s.Write(postData, 0, postData.Length);
				}
				using (var response = (HttpWebResponse)request.GetResponse())
					data = Read(response);
			} catch (WebException e) {
				var response = e.Response as HttpWebResponse;
				if (response != null) {
					err = (int)response.StatusCode + " " + response.StatusDescription;
					try { data = Read(response); } catch (Exception) { }
					response.Close();
				} else {
					err = e.Message;
				}
			} catch (Exception e) {
				err = e.Message;
			}
			done = true;
			Interlocked.Decrement(ref inFlight);
		}

		static byte[] Read(WebResponse response)
		{
			using (Stream s = response.GetResponseStream())
			using (var m = new MemoryStream()) {
				s.CopyTo(m);
				return m.ToArray();
			}
		}

		public void Dispose()
		{
			var r = request;
			if (r != null && !done) try { r.Abort(); } catch (Exception) { }
		}

		// Like Uri.EscapeDataString, with spaces as '+'.
		public static string EscapeURL(string s)
		{
			return s == null ? null : Uri.EscapeDataString(s).Replace("%20", "+");
		}
	}
}
