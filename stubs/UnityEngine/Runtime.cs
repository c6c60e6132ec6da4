// Stand-in for the Unity engine: time, screen, application, input, quality, system info, logging
// and PlayerPrefs. What a device would report is set by the host (see Host).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
		public static float timeScale { get; set; } = 1;
		public static float fixedDeltaTime { get; set; } = 0.02f;
	}

	public static class Screen
	{
		/// <summary>
		/// These are fixed starting sizes that code in this assembly can change; Unity reports the
		/// real screen or window size.
		/// </summary>
		public static int width { get; internal set; } = 960;
		public static int height { get; internal set; } = 640;
		public static bool autorotateToPortrait { get; set; } = true;
		public static bool autorotateToPortraitUpsideDown { get; set; } = true;
		/// <summary>
		/// Setting this only stores the value; on a device Unity turns the screen to that
		/// orientation.
		/// </summary>
		public static ScreenOrientation orientation { get; set; }
	}

	public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation }

	public enum RuntimePlatform { OSXEditor = 0, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

	public static class Application
	{
		public static RuntimePlatform platform => Host.Platform;
		public static int loadedLevel { get; internal set; }

		// The level is loaded at the end of the current frame.
		public static void LoadLevel(int index) => Host.LoadAtFrameEnd(index);

		/// <summary>
		/// Prints the address instead of opening it, as Unity does.
		/// </summary>
		public static void OpenURL(string url) => Console.Out.WriteLine("OpenURL " + url);

		public static void Quit()
		{
			// This only logs and raises a flag for the host; Unity closes the running player.
			Console.Out.WriteLine("Application.Quit");
			Host.QuitRequested = true;
		}
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown }

	public struct Touch
	{
		public Touch(int fingerId, Vector2 position, Vector2 deltaPosition, TouchPhase phase)
		{
			this.fingerId = fingerId;
			this.position = position;
			this.deltaPosition = deltaPosition;
			this.phase = phase;
		}

		public int fingerId { get; }
		public Vector2 position { get; }
		public Vector2 deltaPosition { get; }
		public TouchPhase phase { get; }
	}

	// Buttons and keys share one table of names, filled by Host.Hold/Press/Release.
	public static class Input
	{
		public static float GetAxis(string axisName) => Host.axes.TryGetValue(axisName, out var value) ? value : 0;
		public static bool GetButton(string buttonName) => Host.held.Contains(buttonName) || Host.pressed.Contains(buttonName);
		public static bool GetButtonDown(string buttonName) => Host.pressed.Contains(buttonName);
		public static bool GetKeyDown(string name) => GetButtonDown(name);
		public static Touch[] touches => Host.Touches.ToArray();
		public static int touchCount => Host.Touches.Count;
		public static Touch GetTouch(int index) => Host.Touches[index];
		public static Vector3 acceleration => Host.Acceleration;
		public static DeviceOrientation deviceOrientation => Host.Orientation;
	}

	public enum QualityLevel { Fastest, Fast, Simple, Good, Beautiful, Fantastic }

	public static class QualitySettings
	{
		public static QualityLevel currentLevel { get; set; } = QualityLevel.Good;
	}

	public static class SystemInfo
	{
		// Stable for this machine.
		public static string deviceUniqueIdentifier { get; } =
			Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName))).ToLowerInvariant();
	}

	public static class Debug
	{
		public static void Log(object message) => Console.Out.WriteLine(Text(message));
		public static void LogWarning(object message) => Console.Out.WriteLine("Warning: " + Text(message));
		public static void LogError(object message) => Console.Out.WriteLine("Error: " + Text(message));

		static string Text(object message) => message?.ToString() ?? "Null";
	}

	// Kept in a plain text file (one "i|s <tab> key <tab> value" line each), written on every change.
	public static class PlayerPrefs
	{
		static readonly Dictionary<string, object> values = new Dictionary<string, object>();

		internal static string path = Environment.GetEnvironmentVariable("PLAYER_PREFS_FILE") is { Length: > 0 } file ? file
			: Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "game", "PlayerPrefs.txt");

		static PlayerPrefs() => Load();

		internal static void Load()
		{
			values.Clear();
			if (!File.Exists(path))
				return;
			foreach (var line in File.ReadAllLines(path))
			{
				var part = line.Split('\t');
				if (part.Length != 3)
					continue;
				string key = Unescape(part[1]), value = Unescape(part[2]);
				if (part[0] == "s")
					values[key] = value;
				else if (part[0] == "i" && int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var number))
					values[key] = number;
			}
		}

		static void Write()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
			File.WriteAllLines(path, values.Select(kv => (kv.Value is int ? "i\t" : "s\t") + Escape(kv.Key) + "\t"
				+ Escape(Convert.ToString(kv.Value, CultureInfo.InvariantCulture))));
		}

		static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");

		static string Unescape(string s)
		{
			var text = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
				text.Append(s[i] == '\\' && i + 1 < s.Length ? s[++i] switch { 't' => '\t', 'n' => '\n', 'r' => '\r', var c => c } : s[i]);
			return text.ToString();
		}

		public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
		public static string GetString(string key, string defaultValue = "") => values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;

		public static void SetInt(string key, int value)
		{
			values[key] = value;
			Write();
		}

		public static void SetString(string key, string value)
		{
			values[key] = value ?? "";
			Write();
		}

		public static void Save() => Write();
	}
}
