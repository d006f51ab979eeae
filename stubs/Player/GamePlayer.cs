// Stands in for the Unity player: loads the first scene with the game's boot behaviour, runs the frame loop and feeds it the user's input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using UnityEngine;

/// <summary>
/// One running game. Boot starts it (with its own server stand-in unless a URL is given), Command
/// runs one input line and returns what it prints, Dump lists the active UI.
/// </summary>
public class GamePlayer : IDisposable
{
	public const float BootSeconds = 3f, CommandSeconds = 1f;

	/// <summary>The in-process server stand-in; null when the game talks to an outside one.</summary>
	public GameServer.GameServer Server { get; private set; }
	public string ServerUrl { get; private set; }
	/// <summary>Receives the game's GELF log (API errors).</summary>
	public GameServer.GelfReceiver LogReceiver { get; private set; }
	public GameObject SceneRoot { get; private set; }

	/// <summary>
	/// Loads the first scene: a placeholder root carrying GameFlowBehaviour, or the component the
	/// scene name names (a class of the game), then runs bootSeconds of frames.
	/// </summary>
	public static GamePlayer Boot(string serverUrl = null, string scene = null, float bootSeconds = BootSeconds)
	{
		GamePlayer player = new GamePlayer();
		if (string.IsNullOrEmpty(serverUrl))
		{
			player.Server = GameServer.GameServer.Start(0);
			serverUrl = player.Server.Url;
		}
		player.ServerUrl = serverUrl.TrimEnd('/');
		Engine.Reset();
		player.Server?.State.RunWith(() => Time.time);
		ResetGameStatics();
		DevelopmentSettings.rootUrl = player.ServerUrl;
		DevelopmentSettings.analyticRootUrl = player.ServerUrl;
		player.LogReceiver = GameServer.GelfReceiver.Start(0);
		DevelopmentSettings.logServerAddress = "127.0.0.1";
		DevelopmentSettings.logServerPort = player.LogReceiver.Port;
		Type boot = typeof(GameFlowBehaviour);
		if (!string.IsNullOrEmpty(scene))
		{
			boot = boot.Assembly.GetType(scene);
			if (boot == null || !typeof(Component).IsAssignableFrom(boot))
			{
				throw new ArgumentException("no scene component named " + scene);
			}
		}
		// As a scene loads: everything is built first, then woken from the root down.
		player.SceneRoot = Engine.NewPlaceholder(boot.Name);
		player.SceneRoot.SetActive(false);
		player.SceneRoot.AddComponent(boot);
		player.SceneRoot.SetActive(true);
		Engine.RunSeconds(bootSeconds);
		return player;
	}

	/// <summary>
	/// A fresh game as a new process would start it: the game's statics that outlive the scene
	/// (the API client bound to the last server URL and signed-in user, the analytics tracker and its
	/// session id, the user, the current state, cached replies, the request headers, the bonus
	/// popup's flag, the event's area entered)
	/// go back to their first values.
	/// </summary>
	static void ResetGameStatics()
	{
		typeof(ServerApi).GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		ServerApi.mobageUid = ServerApi.mobageNick = null;
		typeof(TrackEvent).GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		UserData.Instance.Cleanup();
		State.currentState = State.lastState = NullState.instance;
		SimpleApiCache.Instance.ClearMemCache();
		HttpRequest.SetHeader(new Dictionary<string, string>());
		LoginBonusController.IsShowing = false;
		typeof(EventManager).GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, Activator.CreateInstance(typeof(EventManager), true));
	}

	/// <summary>
	/// Runs one command line and then a second of frames (wait: its own time). Returns what the
	/// command prints: the dump, or a line saying what went wrong.
	/// </summary>
	public string Command(string line)
	{
		line = (line ?? string.Empty).Trim();
		if (line.Length == 0) return string.Empty;
		string[] parts = line.Split(new[] { ' ' }, 2);
		string verb = parts[0], rest = parts.Length > 1 ? parts[1].Trim() : string.Empty;
		float seconds = CommandSeconds;
		switch (verb)
		{
		case "dump":
			return Dump();
		case "quit":
			return string.Empty;
		case "wait":
			seconds = float.Parse(rest, CultureInfo.InvariantCulture);
			break;
		case "click":
		case "hold":
			{
				string path = rest;
				int frames = 1;
				if (verb == "hold")
				{
					int split = rest.LastIndexOf(' ');
					if (split < 0) return "hold needs PATH SECONDS: " + line + "\n";
					path = rest.Substring(0, split);
					frames = Math.Max(1, (int)Math.Round(float.Parse(rest.Substring(split + 1), CultureInfo.InvariantCulture) * 30f));
				}
				GameObject go = Find(path);
				if (go != null)
				{
					if (!UICamera.SimulateHold(go, frames)) return Untouchable(path, go);
				}
				else if (verb == "click")
				{
					// No such object: an immediate-mode GUI button of that caption, next frame.
					Debug.Log("click: no object " + rest + ", clicking the GUI button of that caption");
					Engine.ClickGUI(rest);
				}
				else return "no object: " + path + "\n";
			}
			break;
		case "type":
		case "select":
			{
				int split = SplitPath(rest);
				GameObject go = split < 0 ? null : Find(rest.Substring(0, split));
				if (go == null) return "no object: " + rest + "\n";
				string text = split < rest.Length ? rest.Substring(split + 1) : string.Empty;
				if (verb == "type")
				{
					UIInput input = go.GetComponent<UIInput>();
					input.text = text;
					input.Submit();
				}
				else
				{
					go.GetComponent<UIPopupList>().selection = text;
				}
			}
			break;
		case "drag":
			{
				// PATH DX1 DY1 [DX2 DY2 ...]: the path takes all but the last even count of numbers.
				string[] a = rest.Split(' ');
				int n = 0;
				float unused;
				while (n < a.Length - 1 && float.TryParse(a[a.Length - 1 - n], NumberStyles.Float, CultureInfo.InvariantCulture, out unused)) n++;
				n -= n % 2;
				string path = n == 0 ? null : string.Join(" ", a, 0, a.Length - n);
				GameObject go = path == null ? null : Find(path);
				if (go == null) return "no object: " + rest + "\n";
				Vector2[] moves = new Vector2[n / 2];
				for (int i = 0; i < moves.Length; i++)
					moves[i] = new Vector2(float.Parse(a[a.Length - n + 2 * i], CultureInfo.InvariantCulture), float.Parse(a[a.Length - n + 2 * i + 1], CultureInfo.InvariantCulture));
				if (!UICamera.SimulateDrag(go, moves))
					return Untouchable(path, go);
			}
			break;
		default:
			return "unknown command: " + line + "\n";
		}
		Engine.RunSeconds(seconds);
		return string.Empty;
	}

	/// <summary>What a touch command says when the touch cannot reach the object: a screen never lets it be touched.</summary>
	static string Untouchable(string path, GameObject go)
	{
		return "cannot touch " + path + ": " + (go.activeInHierarchy ? "its collider is disabled" : "it is not active") + "\n";
	}

	/// <summary>
	/// The end of the object path in "PATH ARG": the first space before which the path names an object; the whole line when
	/// only all of it names one (no ARG: a blank text).
	/// </summary>
	int SplitPath(string rest)
	{
		for (int i = rest.IndexOf(' '); i >= 0; i = rest.IndexOf(' ', i + 1))
		{
			if (Find(rest.Substring(0, i)) != null) return i;
		}
		return Find(rest) != null ? rest.Length : -1;
	}

	/// <summary>
	/// The object a path names: a '/'-separated path from a root, or its end part (a unique name). A part NAME#N names the N-th
	/// (from 1) of the active same-named siblings, as dump lists them. An active object wins over an inactive one.
	/// </summary>
	public GameObject Find(string path)
	{
		string[] parts = path.Split('/');
		GameObject found = null;
		foreach (KeyValuePair<string, GameObject> e in AllObjects())
		{
			if (!EndsWith(e.Value.transform, parts)) continue;
			if (e.Value.activeInHierarchy) return e.Value;
			if (found == null) found = e.Value;
		}
		return found;
	}

	/// <summary>Whether the names from a root down to t end with parts.</summary>
	static bool EndsWith(Transform t, string[] parts)
	{
		for (int i = parts.Length - 1; i >= 0; i--, t = t.parent)
		{
			if (t == null || !Names(t, parts[i])) return false;
		}
		return true;
	}

	/// <summary>Whether part names t: its name, or NAME#N when t is the N-th of its active siblings of that name.</summary>
	static bool Names(Transform t, string part)
	{
		if (t.name == part) return true;
		int hash = part.LastIndexOf('#'), n;
		if (hash < 0 || part.Substring(0, hash) != t.name || !int.TryParse(part.Substring(hash + 1), out n) || !t.gameObject.activeInHierarchy) return false;
		List<GameObject> same = new List<GameObject>();
		if (t.parent == null) same.AddRange(Engine.Roots);
		else foreach (Transform c in t.parent) same.Add(c.gameObject);
		same.RemoveAll(s => s.name != t.name || !s.activeInHierarchy);
		return n >= 1 && n <= same.Count && same[n - 1] == t.gameObject;
	}

	static IEnumerable<KeyValuePair<string, GameObject>> AllObjects()
	{
		foreach (GameObject root in new List<GameObject>(Engine.Roots))
		{
			foreach (KeyValuePair<string, GameObject> e in Walk(root.transform, root.name)) yield return e;
		}
	}

	static IEnumerable<KeyValuePair<string, GameObject>> Walk(Transform t, string path)
	{
		yield return new KeyValuePair<string, GameObject>(path, t.gameObject);
		for (int i = 0; i < t.childCount; i++)
		{
			Transform c = t.GetChild(i);
			foreach (KeyValuePair<string, GameObject> e in Walk(c, path + "/" + c.name)) yield return e;
		}
	}

	/// <summary>Each active object's path, with its label text, sprite name or texture name, one a line; then what the
	/// immediate-mode GUI drew in the last frame ("GUI.TextArea text=...").</summary>
	public string Dump()
	{
		StringBuilder sb = new StringBuilder();
		foreach (KeyValuePair<string, GameObject> e in AllObjects())
		{
			GameObject go = e.Value;
			if (!go.activeInHierarchy) continue;
			sb.Append(e.Key);
			foreach (Component c in go.GetComponents<Component>())
			{
				if (c is UILabel) sb.Append(" label=\"").Append((((UILabel)c).text ?? string.Empty).Replace("\n", "\\n")).Append('"');
				else if (c is UISprite) sb.Append(" sprite=").Append(((UISprite)c).spriteName);
				else if (c is UITexture && ((UITexture)c).mainTexture != null) sb.Append(" texture=").Append(((UITexture)c).mainTexture.name);
			}
			sb.Append('\n');
		}
		foreach (string drawn in Engine.GUIDrawn) sb.Append("GUI.").Append(drawn).Append('\n');
		return sb.ToString();
	}

	public void Dispose()
	{
		Engine.Reset();
		if (Server != null) Server.Dispose();
		if (LogReceiver != null) LogReceiver.Dispose();
		LogReceiver = null;
		Server = null;
	}
}
