// The engine's part, played without Unity: it builds the level's scene as plain GameObjects (art and sounds are
// blank placeholders named after their field), runs frames of 0.02 s, and turns the lines of standard input into
// a player's input and the calls that the game's other scripts make. After each line it prints the game's state.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// Keeps the scene that Load builds in static fields, so every later Run and Print, and the tests,
/// work on the same objects; Load must come before the first Run, and a new Load replaces them all.
/// </summary>
public class Program
{
	public static GlobalEvents game;
	/// <summary>
	/// The order matches a request's action index minus one (up 1, left 2, down 3, right 4) and the
	/// action objects made at the same indexes in Load.
	/// </summary>
	public static string[] directions = { "up", "left", "down", "right" };
	/// <summary>
	/// Index i holds the neighbour whose NGIndex is i + 1, so Print and the tests look one up as
	/// neighbours[n - 1].
	/// </summary>
	public static GameObject[] neighbours;
	private static GameObject endScreen;
	private static GameObject[] stats;
	/// <summary>
	/// How many scene objects Print has already reported; this works because new objects are only
	/// ever appended to Application.scene.
	/// </summary>
	private static int seen;
	private const string commands = "commands: swipe up|down|left|right, touch up|down|left|right, key plus|minus|0|1, wait SECONDS, next STATE, bar, head, star, shoot X Y, anim NAME, end, continue, stats, sound PATH, pause on|off";

	public static void Main(string[] _args)
	{
		Load(_args.Length > 0 ? _args[0] : "Level01-Sprite");
		string _line;
		while((_line = Console.ReadLine()) != null)
			Run(_line);
		// The stub's PlayerPrefs reach the file only on Save, so what the session wrote is stored
		// once standard input ends.
		PlayerPrefs.Save();
	}

	/// <summary>
	/// The position is set in world terms before parenting, and the stub's Transform does not move
	/// children with their parent, so each object stays where it is made.
	/// </summary>
	private static GameObject Make(string _name, float _x, float _y, GameObject _parent)
	{
		GameObject _go = new GameObject(_name);
		_go.transform.position = new Vector3(_x, _y, 0f);
		if(_parent != null)
			_go.transform.parent = _parent.transform;
		return _go;
	}

	private static AudioClip Clip(string _name)
	{
		return new AudioClip { name = _name };
	}

	private static GameObject Text(string _name, string _english, string _farsi, GameObject _parent)
	{
		GameObject _go = Make(_name, 0f, 0f, _parent);
		_go.AddComponent<TextMesh>();
		_go.AddComponent<MultiLanguageCtrl>().texts = new string[] { _english, _farsi };
		return _go;
	}

	/// <summary>
	/// A panel with an Animation and a child holding the score text; Animation.Play with no clip
	/// name prints the panel's own name, such as HeadScorePanel.
	/// </summary>
	private static ScoreController Score(string _name)
	{
		GameObject _panel = Make(_name + "Panel", 0f, 0f, null);
		_panel.AddComponent<Animation>();
		GameObject _score = Make(_name, 0f, 0f, _panel);
		_score.AddComponent<TextMesh>();
		return _score.AddComponent<ScoreController>();
	}

	// The level's scene, as the engine would load it, and its first frame.
	public static void Load(string _level)
	{
		// LoadLevel below replaces Application.scene, so everything made before it stays out of
		// the level's scene: Find and RunFrame never see these objects, and they serve only as
		// originals to clone or as arrays handed to the game.
		GameObject[] _backgrounds = new GameObject[4];
		AudioClip[] _ambient = new AudioClip[4];
		for(int i = 0; i < 4; i++)
		{
			_backgrounds[i] = new GameObject("BKGofDay" + i);
			_ambient[i] = Clip("AudioOfDay" + i);
		}
		GameObject _popup = new GameObject("popup");
		// The end command reads this child's text on each popup clone, and Clone copies children
		// along.
		Make("achive", 0f, 0f, _popup).AddComponent<TextMesh>();
		GameObject _whistle = new GameObject("Whistle");
		_whistle.AddComponent<AudioSource>().clip = Clip("Whistle");
		Resources.assets["Coin"] = new GameObject("Coin");
		Resources.assets["popup"] = _popup;
		Resources.assets["popupFarsi"] = new GameObject("popupFarsi");
		Resources.assets["Assets/Sounds/Whistle.prefab"] = _whistle;

		Application.LoadLevel(_level);
		if(_level == "MainMenu")
			Make("AS_loading", 0f, 0f, null).AddComponent<Animation>();
		Make("multiplyText", 0f, 4f, null).AddComponent<TextMesh>();
		GameObject _comboText = Make("comboText", 0f, 3f, null);
		_comboText.AddComponent<TextMesh>();
		_comboText.AddComponent<SpriteRenderer>();
		_comboText.AddComponent<Animation>();
		// AddComponent calls OnEnable at once on an active object, before the fields below are
		// set, while Start waits for the first RunFrame, when they are all in place.
		GameObject _events = Make("GlobalEvents", 0f, 0f, null);
		_events.AddComponent<Animation>();
		_events.AddComponent<AudioSource>();
		game = _events.AddComponent<GlobalEvents>();
		game.BKGofDay = _backgrounds;
		game.AudioOfDay = _ambient;
		game.FirstHead = Clip("FirstHead");
		game.StarActSFX = Clip("StarActSFX");
		game.CoinSFX = Clip("CoinSFX");
		// Each entry is a 1-based neighbour index; Print shows it as that neighbour's name and
		// AnimIndex, e.g. oldman:1.
		game.ngs = new List<int>();

		neighbours = new GameObject[4];
		GameObject[] _actions = new GameObject[4];
		string[] _names = { "girl", "oldman", "oldwoman", "drunky" };
		for(int i = 0; i < 4; i++)
		{
			// Neighbours stand 4 apart at x = -6, -2, 2, 6; their request point is 3 above them
			// and their coin point 1 above, at the same x.
			neighbours[i] = Make(_names[i], 4f * i - 6f, 0f, null);
			neighbours[i].AddComponent<Animator>();
			NGController _ng = neighbours[i].AddComponent<NGController>();
			_ng.extraPointGO = Make("extraPoint", 4f * i - 6f, 3f, neighbours[i]).transform;
			_ng.starPointGO = Make("starPoint", 4f * i - 6f, 1f, neighbours[i]).transform;
			// One action object per direction, named like upAction, each with a TalkBox child and
			// inactive, so GameObject.Find cannot reach it until it is turned on.
			_actions[i] = Make(directions[i] + "Action", 0f, 0f, null);
			Make("TalkBox", 0f, 0f, _actions[i]);
			_actions[i].SetActive(false);
		}
		game._girl = neighbours[0];
		game._oldman = neighbours[1];
		game._oldwoman = neighbours[2];
		game._drunky = neighbours[3];
		game._upAction = _actions[0];
		game._leftAction = _actions[1];
		game._downAction = _actions[2];
		game._rightAction = _actions[3];

		game._player = Make("player", 0f, -2f, null);
		game._player.AddComponent<BoxCollider2D>().size = new Vector2(1f, 5f);
		game._player.AddComponent<CircleCollider2D>();
		game.PlayerAnim = game._player.AddComponent<Animator>();
		game._ball = Make("ball", 2f, 5f, null);
		game._ball.AddComponent<Rigidbody2D>();
		Make("ballSprite", 2f, 5f, game._ball).AddComponent<SpriteRenderer>().enabled = false;
		// A single ball kind with two clips, so a shot's sound is named sfx0 or sfx1.
		BallController.Ball _ball = new BallController.Ball { sfx = new AudioClip[] { Clip("sfx0"), Clip("sfx1") } };
		game._ball.AddComponent<BallController>().balls = new BallController.Ball[] { _ball };

		game._HeadScore = Score("HeadScore");
		game._StarScore = Score("StarScore");
		game._interface = Make("interface", 0f, 0f, null);
		game.MusicAmbient = Make("MusicAmbient", 0f, 0f, null).AddComponent<AudioSource>();
		game.VerticalEffect = Make("VerticalEffect", 0f, 0f, null);
		game.VerticalEffect.AddComponent<Animator>();
		game.VerticalEffect.SetActive(false);
		game.StarEffect = Make("StarEffect", 0f, 0f, null);
		game.StarEffect.SetActive(false);
		// Inactive until the game shows it; it holds the three texts that endGame fills.
		endScreen = Make("EndScreen", 0f, 0f, null);
		endScreen.SetActive(false);
		game.StatStar = Text("StatStar", "Stars", "ستاره", endScreen);
		game.StatHead = Text("StatHead", "Heads", "ضربه", endScreen);
		game.StatHighHead = Text("StatHighHead", "Best heads", "بهترین ضربه", endScreen);
		// Active root objects, so GameObject.Find reaches them; their order matches the arguments
		// of loadStats in Run.
		stats = new GameObject[] { Text("TotalGame", "Games", "بازی", null), Text("HighHead", "Best heads", "بهترین ضربه", null), Text("HighStar", "Best stars", "بهترین ستاره", null), Text("TotalHead", "Heads of all games", "همه ضربه ها", null), Text("TotalStar", "Stars given", "ستاره ها", null) };

		// Counting before the first frame makes the first Print list whatever the scripts' Start
		// methods create.
		seen = Application.scene.Count;
		Application.RunFrame(0.02f);
		Print();
	}

	public static void Run(string _line)
	{
		// An empty line yields no words and falls to the default case, which prints the command
		// list.
		string[] _w = _line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		int _popups = GlobalEvents.PopupGo.Count;
		// A missing argument, an unparsable number or an exception from the game becomes one error
		// line; the state is printed either way.
		try
		{
			switch(_w.Length > 0 ? _w[0] : "")
			{
			case "swipe":
			case "touch":
				int _d = Array.IndexOf(directions, _w[1]);
				if(_d < 0)
					goto default;
				// Two frames: press at (400, 300), release 200 pixels off in the swipe's
				// direction, e.g. left gives (200, 300) and up gives (400, 500).
				for(int i = 0; i < 2; i++)
				{
					Vector3 _at = new Vector3(400f + i * new float[] { 0f, -200f, 0f, 200f }[_d], 300f + i * new float[] { 200f, 0f, -200f, 0f }[_d], 0f);
					Input.mousePosition = _at;
					// A swipe sets the mouse button flags, a touch the touch list with Began then
					// Ended; the mouse position is set for both.
					Input.mouseButtonDown = i == 0 && _w[0] == "swipe";
					Input.mouseButtonUp = i == 1 && _w[0] == "swipe";
					if(_w[0] == "touch")
						Input.touches = new Touch[] { new Touch { position = _at, phase = i == 0 ? TouchPhase.Began : TouchPhase.Ended } };
					Application.RunFrame(0.02f);
				}
				break;
			case "key":
				// The index is cast to KeyCode, so this list must keep the enum's order: Keypad0,
				// Keypad1, KeypadMinus, KeypadPlus.
				int _k = Array.IndexOf(new string[] { "0", "1", "minus", "plus" }, _w[1]);
				if(_k < 0)
					goto default;
				Input.keysDown.Add((KeyCode)_k);
				Application.RunFrame(0.02f);
				break;
			case "wait":
				// Frames run until Time.time is within 0.001 of the end, in game time: at scale
				// 0.5 each frame adds 0.01, so wait 1.9 takes about 190 frames; at scale 0 time
				// would never advance, so the loop stops.
				for(float _end = Time.time + float.Parse(_w[1], CultureInfo.InvariantCulture); Time.time < _end - 0.001f && Time.timeScale > 0f;)
					Application.RunFrame(0.02f);
				break;
			case "next":
				GlobalEvents.setPlayerNextState(_w[1]);
				break;
			case "bar":
				GlobalEvents.addBar();
				break;
			case "head":
				GlobalEvents.addHead();
				break;
			case "star":
				GlobalEvents.AllStar++;
				break;
			case "shoot":
				GlobalEvents.Shoot(new Vector2(float.Parse(_w[1], CultureInfo.InvariantCulture), float.Parse(_w[2], CultureInfo.InvariantCulture)));
				break;
			case "anim":
				GlobalEvents.PlayPlayerAnimation(_w[1]);
				break;
			case "end":
				GlobalEvents.endGame(endScreen);
				Show(game.StatHighHead, game.StatHead, game.StatStar);
				// The coin balance is read from PlayerPrefs under the currency's item id, where
				// the Soomla stub keeps it.
				Console.WriteLine("coins: " + PlayerPrefs.GetInt(InAppContent.COIN_CURRENCY.ItemId));
				foreach(GameObject _p in GlobalEvents.PopupGo.Skip(_popups))
					Console.WriteLine("popup: " + _p.transform.FindChild("achive")?.GetComponent<TextMesh>().text);
				break;
			case "continue":
				GlobalEvents.ContinueGame();
				break;
			case "stats":
				GlobalEvents.loadStats(stats[0], stats[1], stats[2], stats[3], stats[4]);
				Show(stats);
				break;
			case "sound":
				GlobalEvents.playSound(_w[1]);
				break;
			case "pause":
				game.pauseAmbientSound(_w[1] == "on");
				break;
			default:
				Console.WriteLine(commands);
				break;
			}
		}
		catch(Exception _e)
		{
			// GetBaseException gives the innermost exception, so an error raised through the
			// stub's reflection call shows its own message rather than
			// TargetInvocationException's.
			Console.WriteLine("error: " + _e.GetBaseException().Message + "\n" + commands);
		}
		Print();
	}

	private static void Show(params GameObject[] _texts)
	{
		foreach(GameObject _t in _texts)
			Console.WriteLine(_t.GetComponent<TextMesh>().text.Replace("\n", ": "));
	}

	// What appeared since the last line, then one line of state.
	private static void Print()
	{
		// Only root objects are listed, so a clone's children do not show.
		foreach(GameObject _g in Application.scene.Skip(seen).Where(_g => _g.transform.parent == null))
			Console.WriteLine("+ " + _g.name + " at " + _g.transform.position);
		seen = Application.scene.Count;
		GameObject _ask = new GameObject[] { game._upAction, game._leftAction, game._downAction, game._rightAction }.FirstOrDefault(_a => _a.activeSelf);
		// The asker is the neighbour whose request point lies exactly where the action object
		// stands; First throws if none does.
		string _asker = _ask == null ? "" : "@" + neighbours.First(_n => _n.GetComponent<NGController>().extraPointGO.position.Equals(_ask.transform.position)).name;
		string _out = string.Join(" ", game.ngs.Select(_n => neighbours[_n - 1].name + ":" + neighbours[_n - 1].GetComponent<Animator>().GetInteger("AnimIndex")));
		Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "t={0:0.00} score={1} heads={2} stars={3} x{4} next={5} combo=\"{6}\" request=\"{7}\" ngs=[{8}] ask={9}{10} anim={11} ball={12} scale={13}",
			Time.time, GlobalEvents.score, GlobalEvents.AllHead, GlobalEvents.AllStar, GlobalEvents.multiply, GlobalEvents.playerNextState, GlobalEvents.Combo, GlobalEvents.request,
			_out, _ask == null ? "none" : _ask.name, _asker, game.PlayerAnim.GetInteger("AnimIndex"), game._ball.rigidbody2D.velocity, Time.timeScale));
	}
}
