/*
 * Runs one game scene as a singleton MonoBehaviour whose static fields are the state other scripts
 * read and write. Start loads options and saved stats, picks a background and music by the local
 * hour, then StartGame schedules the first kick, a once-a-second score tick and difficulty that
 * grows every 30 s. Swipes read in Update become combo digits (up 1, left 2, down 3, right 4).
 * Once addBar has been called, FixedUpdate periodically brings neighbours who request a random
 * sequence of those digits; checkActionAndRequest compares the player's combo with it to reward,
 * advance or dismiss them. endGame freezes time, updates highs and totals, grants coins and saves
 * to PlayerPrefs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Text;
using System;
using Soomla.Store;

/// <summary>
/// Static methods reach the inspector fields through Instance, which Start assigns, so they need
/// Start to have run first.
/// </summary>
public class GlobalEvents : MonoBehaviour {
	public static bool ballmiss;
	public static GameObject player;
	public static GameObject ball;
	public static GameObject ballEffect;
	/// <summary>
	/// Space-separated digits of accepted swipes; swiping left then up gives "2 1 ".
	/// checkActionAndRequest compares it as a string with request.
	/// </summary>
	public static string Combo;
	/// <summary>
	/// Digits of every action in the current neighbour request, built in full by makeActionList
	/// before any of them is shown.
	/// </summary>
	public static string request;
	/// <summary>
	/// Incremented by addCombo; within this class only resetGame sets it back to 0.
	/// </summary>
	public static int ComboCounter;
	public static int ngRate;
	/// <summary>
	/// Score added per addScore tick. resetGame sets it to 1, each completed request adds 1 and a
	/// wrong swipe sets it back to 1.
	/// </summary>
	public static int multiply;
	public static int score;
	public static int highStar;
	public static int highScore;
	public static int highHead;
	public static int highDay;
	public static string currentBall;

	public AudioClip FirstHead;
	public AudioClip StarActSFX;
	public AudioClip CoinSFX;

	public SpriteRenderer BKG;
	public GameObject[] BKGofDay = new GameObject[4];
	public AudioClip[] AudioOfDay = new AudioClip[4];
	public AudioSource MusicAmbient;


	/// <summary>
	/// Set in Start and exposed through Instance.
	/// </summary>
	private static GlobalEvents instance;
	private Animation selfAnim;

	public ScoreController _HeadScore;
	public ScoreController _StarScore;

	public GameObject _interface;
	public GameObject _player;

	public GameObject _drunky;
	public GameObject _girl;
	public GameObject _oldman;
	public GameObject _oldwoman;
	public GameObject _leftAction;
	public GameObject _rightAction;
	public GameObject _upAction;
	public GameObject _downAction;
	public GameObject _ballEffect;
	public GameObject _headBar;
	public GameObject VerticalEffect;
	public GameObject StarEffect;
	public GameObject StatStar;
	public GameObject StatHead;
	public GameObject StatHighHead;

	/// <summary>
	/// setPlayerNextState shifts the old next state into playerPrevState before storing the new
	/// one.
	/// </summary>
	public static string playerPrevState = "start";
	public static string playerNextState = "Head";
	/// <summary>
	/// The underscore instance fields are copies that updateAttribute refreshes from the statics;
	/// writing a value field does not change its static, but the list fields share the same list
	/// objects.
	/// </summary>
	public string _playerPrevState = "start";
	public string _playerNextState = "Head";
	public static string acrobat = "none";
	public string _acrobat = "none";
	public GameObject _ball;
	public static string ballState = "play";
	public string _ballState;
	public static int AllDay = 0;
	public int _AllDay;
	public static int AllHead = 0;
	public static int TotalHead = 0;
	public int _AllHead;
	public static int AllStar = 0;
	public static int TotalStar = 0;
	public static int TotalGame = 0;
	public int _AllStar;
	public static int WeekDay = 0;
	public int _WeekDay;
	public string _Combo = "";
	public string _request = "";
	public int _ComboCounter = 0;
	/// <summary>
	/// Neighbour indices 1 to 4 now on screen, with no repeats because addNeighbours draws them
	/// without replacement.
	/// </summary>
	public List<int> ngs;
	/// <summary>
	/// comboList holds the actions swiped since the request began and requestList those shown so
	/// far; requestList being longer than comboList means a shown action went unanswered.
	/// </summary>
	public static List<int> comboList = new List<int>();
	public static List<int> requestList = new List<int>();
	public List<int> _comboList;
	public List<int> _requestList;
	/// <summary>
	/// Pending requested actions; entry 0 is the one on screen and is removed when answered or when
	/// its 3 s display ends.
	/// </summary>
	public static List<ActionAndNG> actionList = new List<ActionAndNG>();
	public List<ActionAndNG> _actionList = new List<ActionAndNG>();
	/// <summary>
	/// Set by addBar; until then FixedUpdate never brings neighbours in.
	/// </summary>
	public bool _doMultiply = false;
	public int _multiply;
	public int _score = 0;

	public static float BarProgress = 255f;
	public AudioClip[] BallSound;

	public static bool DoTutorial = false;
	public static bool DoMusic = true;
	public static bool DoSound = true;
	public static bool PlayerCanMove = true;
	public bool _playerCanMove;

	public static List<GameObject> PopupGo = new List<GameObject>();

	/// <summary>
	/// Raises maxNG by one and reschedules itself while below 4: starting at 1 it reaches 4 at 90 s
	/// of scaled time. Cancelling and rescheduling restarts the 30 s wait but keeps the reached
	/// value.
	/// </summary>
	private void addMaxNG()
	{
		if(this.maxNG < 4)
		{
			this.maxNG += 1f;
			Invoke("addMaxNG", 30f);
		}
	}

	/// <summary>
	/// Same scheme up to 10 requested actions, reached after nine steps, 270 s of scaled time.
	/// </summary>
	private void addMaxRequest()
	{
		if(this.maxRequestforCombo < 10)
		{
			this.maxRequestforCombo+=1f;
			Invoke("addMaxRequest", 30f);
		}
	}
	/// <summary>
	/// A stored nonzero int turns an option on; a missing key reads as 0 and so turns it off.
	/// </summary>
	private void checkOptions()
	{
		if(PlayerPrefs.GetInt("DoTutorial") == 0)
			DoTutorial = false;
		else
			DoTutorial = true;

		if(PlayerPrefs.GetInt("DoMusic") == 0)
			DoMusic = false;
		else
			DoMusic = true;

		if(PlayerPrefs.GetInt("DoSound") == 0)
			DoSound = false;
		else
			DoSound = true;
		
		// Acrobat 1 is always in the pool; 2 to 4 join only when their PlayerPrefs flag equals 1.
		// checkActionAndRequest picks from this list.
		acrobats.Clear();
		acrobats.Add(1);
		if(PlayerPrefs.GetInt("special2") == 1)
			acrobats.Add(2);

		if(PlayerPrefs.GetInt("special3") == 1)
			acrobats.Add(3);

		if(PlayerPrefs.GetInt("special4") == 1)
			acrobats.Add(4);
	}

	/// <summary>
	/// instance must be set before StartGame, because resetGame and other static helpers go through
	/// Instance; bc must be set before Shoot reads it.
	/// </summary>
	void Start()
	{
		storeController.DogCount = PlayerPrefs.GetInt("DogCount");
		this.selfAnim = animation;

		this.checkOptions();

		// Assigned after checkOptions and before StartGame, which reaches Instance through
		// resetGame.
		instance = this;

		bc = _ball.GetComponent<BallController>();

		StartGame();

		// Local clock hour, 0 to 23. 5–8 uses background 0 and clip 0; 9–16 background 1 and clip
		// 1; 17–19 background 2, also with clip 1.
		int hour = System.DateTime.Now.Hour;

		if(hour >= 5 && hour < 9 )
		{
			Instantiate(this.BKGofDay[0]);
			if(DoMusic)
			{
				this.MusicAmbient.audio.clip = this.AudioOfDay[0];
				this.MusicAmbient.audio.Play();
			}
			Achievements.setAchiveDone("The Early Bird !",true);
		}
		else if(hour >= 9 && hour < 17)
		{
			Instantiate(this.BKGofDay[1]);
	
			if(DoMusic)
			{
				this.MusicAmbient.audio.clip = this.AudioOfDay[1];
				this.MusicAmbient.audio.Play();
			}

		}
		else if(hour >= 17 && hour < 20)
		{
			Instantiate(this.BKGofDay[2]);
			if(DoMusic)
			{
				this.MusicAmbient.audio.clip = this.AudioOfDay[1];
				this.MusicAmbient.audio.Play();
			}
		}
		else if(hour >= 20 && hour <= 24 || hour >=0 && hour < 5)
		{
			// Covers 20–23 and 0–4 with background 3 and clip 2; the nested check grants the
			// midnight achievement only at hours 23, 0 and 1.
			Instantiate(this.BKGofDay[3]);
			if(DoMusic)
			{
				this.MusicAmbient.audio.clip = this.AudioOfDay[2];
				this.MusicAmbient.audio.Play();
			}
			if(hour >= 23 && hour <=24 || hour >=0 && hour <=1)
				Achievements.setAchiveDone("Midnight Cowboy" ,true);

		}

		// Checked apart from the branches above, so it applies at 12 or 13 alongside the day
		// setup.
		if(hour >=12 && hour <=13)
			Achievements.setAchiveDone("Some Like It Hot!",true);



		
	}

	public void pauseAmbientSound(bool _state)
	{
		if(_state)
			this.MusicAmbient.Pause();
		else
			this.MusicAmbient.Play();
	}

	/// <summary>
	/// Works only in the two gameplay scenes. The ball launches after 4.48 s, score ticks every
	/// second from 3 s, and the difficulty steps begin at 30 s; resetGame runs before
	/// updateAttribute so the mirrored copies take the reset values.
	/// </summary>
	public void StartGame()
	{
		Achievements.popups.Clear();
		if(Application.loadedLevelName.Equals("Level01-Sprite") || Application.loadedLevelName.Equals("Tutorial"))
		{
			Invoke("ShootUp", 4.48f);
			resetGame();
			updateAttribute();
			InvokeRepeating("addScore", 3f, 1f);
			LoadData();
			Invoke("addMaxNG",30f);
			Invoke("addMaxRequest",30f);
		}
	}

	/// <summary>
	/// Unlike StartGame, this does not reset state and schedules a single addScore call rather than
	/// a repeating one.
	/// </summary>
	public void StartGameAgain()
	{
		if(Application.loadedLevelName.Equals("Level01-Sprite") || Application.loadedLevelName.Equals("Tutorial"))
		{
			Invoke("ShootUp", 4.5f);
			updateAttribute();
			Invoke("addScore", 3f);
		}
	}

	/// <summary>
	/// Plays at the world origin; a null clip or sound turned off plays nothing.
	/// </summary>
	public static void PlaySFX(AudioClip clip)
	{
		if(clip != null && DoSound)
			AudioSource.PlayClipAtPoint(clip, Vector3.zero);
	}
	
	/// <summary>
	/// Lines the ball up under the player's x, shows its first child's renderer, and hands it to
	/// physics with an upward force of 3000.
	/// </summary>
	private void ShootUp()
	{
		PlaySFX(this.FirstHead);
		this._ball.transform.position = new Vector3(this._player.transform.position.x, this._ball.transform.position.y , this._ball.transform.position.z);
		this._ball.transform.GetChild(0).renderer.enabled = true;
		this._ball.rigidbody2D.isKinematic = false;
		this._ball.rigidbody2D.AddForce(Vector2.up * 3000f);
	}

	void OnEnable()
	{
		OnLevelLoad();
	}
	
	/// <summary>
	/// Called from OnEnable; only in the MainMenu scene does it play the animation on the object
	/// named AS_loading.
	/// </summary>
	void OnLevelLoad()
	{
		if(Application.loadedLevelName.Equals("MainMenu"))
			getInstanceByName("AS_loading").animation.Play();
	}

	private void EnableInterface()
	{
		Instance._interface.SetActive(true);
	}

	/// <summary>
	/// Resumes after a loss: clears the request state, restarts both 30 s difficulty timers and
	/// relaunches the ball from rest with force 10000, but keeps score, multiply, heads, stars,
	/// maxNG and maxRequestforCombo.
	/// </summary>
	public static void ContinueGame()
	{
		Instance.CancelInvoke("addMaxRequest");
		Instance.CancelInvoke("addMaxNG");

		Instance.Invoke("addMaxRequest",30f);
		Instance.Invoke("addMaxNG",30f);


		Instance._interface.SetActive(true);
		ball.rigidbody2D.isKinematic = false;
		ball.rigidbody2D.velocity = Vector2.zero;
		ball.rigidbody2D.AddForce(Vector2.up * 10000f);
		player.GetComponent<BoxCollider2D>().enabled = false;
		player.GetComponent<CircleCollider2D>().enabled = false;
		// The player's colliders stay off for 3 s; the wait is in scaled time, and
		// setTimeScale(1f) below undoes the 0 that endGame set, so the wait can elapse.
		Instance.StartCoroutine(Instance.SetPlayerCollisionOn(3f));
		requestList.Clear();
		comboList.Clear();
		Instance.ngs.Clear();
		actionList.Clear();
		setTimeScale(1f);
		playerPrevState = "start";
		playerNextState = "Head";
		acrobat = "none";
		Combo = "";
		request = "";
	}

	/// <summary>
	/// After the scaled delay, clears ballmiss and turns both player colliders back on.
	/// </summary>
	IEnumerator SetPlayerCollisionOn(float t)
	{
		yield return new WaitForSeconds(t);
		print("col");
		ballmiss = false;
		player.GetComponent<BoxCollider2D>().enabled = true;
		player.GetComponent<CircleCollider2D>().enabled = true;
	}

	/// <summary>
	/// Clears the request lists and per-game counters, restores time to 1 and sets multiply to 1,
	/// so the score ticks at 1 per second again.
	/// </summary>
	public static void resetGame()
	{
		Instance._interface.SetActive(true);
		requestList.Clear();
		comboList.Clear();
		Instance.ngs.Clear();
		actionList.Clear();
		setTimeScale(1f);
		playerPrevState = "start";
		playerNextState = "Head";
		acrobat = "none";
		Combo = "";
		request = "";
		AllDay = 0;
		AllStar = 0;
		WeekDay = 0;
		ComboCounter = 0;
		multiply = 1;
		score = 0;
		AllHead = 0;
		ballmiss = false;
	}

	/// <summary>
	/// Skips ticks while time is paused; with multiply 3, score grows by 3 per tick.
	/// </summary>
	private void addScore()
	{
		if(Time.timeScale > 0f)
		{
			score += (1 * multiply);
		}
	}

	/// <summary>
	/// Also publishes player, ball and ballEffect from the inspector fields; those statics stay
	/// null until the first call from StartGame or FixedUpdate.
	/// </summary>
	private void updateAttribute()
	{
		player = this._player;
		_playerNextState = playerNextState;
		ball = this._ball;
		ballEffect = this._ballEffect;
		_ballState = ballState;
		_AllDay = AllDay;
		_WeekDay = WeekDay;
		_Combo = Combo;
		_request = request;

		_ComboCounter = ComboCounter;
		_acrobat = acrobat;
		_comboList = comboList;
		_requestList = requestList;
		_multiply = multiply;
		_score = score;
		_AllHead = AllHead;
		_AllStar = AllStar;
		_playerCanMove = PlayerCanMove;
		_actionList = actionList;
	}

	/// <summary>
	/// Keypad plus and minus step the time scale by 0.5; 0 pauses and 1 restores normal speed.
	/// </summary>
	void Update()
	{
		checkInputs();

		if(Input.GetKeyDown(KeyCode.KeypadPlus))
		{
			Time.timeScale += .5f;
		}
		if(Input.GetKeyDown(KeyCode.KeypadMinus))
		{
			Time.timeScale -= .5f;
		}
		if(Input.GetKeyDown(KeyCode.Keypad0))
		{
			Time.timeScale = 0f;
		}
		if(Input.GetKeyDown(KeyCode.Keypad1))
		{
			Time.timeScale = 1f;
		}
	}

	/// <summary>
	/// ngSkipCounter starts equal to NGOutRate, so the first neighbour wave comes on the first
	/// fixed step after _doMultiply is set; later waves need 1000 fixed steps with no neighbours
	/// out, 20 s at Unity's default 0.02 s step.
	/// </summary>
	public float NGOutRate = 1000f;
	public int ngSkipCounter = 1000;
	public float maxNG = 1f;
	public float maxRequestforCombo = 1f;
	public Animator PlayerAnim;
	/// <summary>
	/// Pool for drawing neighbours without repeats; addNeighbours rebuilds it after each draw.
	/// </summary>
	private List<int> randomNGList = new List<int>{1,2,3,4};
	public bool isNGsOut = false;
	private List<int> acrobats = new List<int>();

	public GameObject DogGo;

	public BallController bc;

	/// <summary>
	/// updateAttribute runs every fixed step, so the mirrored fields are at most one step behind
	/// the statics.
	/// </summary>
	void FixedUpdate()
	{

		updateAttribute();

		if(_doMultiply)
		{
			if(!isNGsOut)
				ngSkipCounter++;
			// The counter is not advanced while isNGsOut is true, so a new wave waits until the
			// current neighbours have left.
			if(ngSkipCounter >= NGOutRate)
			{
				// The NGOutRateCurve animation plays only while maxNG is still 1, that is, before
				// the first addMaxNG step.
				if (maxNG == 1f)
					animation.Play("NGOutRateCurve");
				ngSkipCounter = 0;
				cycleNeighbours();
			}
		}
	}

	private bool checkDoTutorial()
	{
		return DoTutorial;
	}

	public static GlobalEvents Instance
	{
		get
		{
			return instance;
		}
	}

	/// <summary>
	/// Removes only when the list is non-empty; _i must still be a valid index.
	/// </summary>
	public static void removeActionList(int _i)
	{
		if(actionList.Count > 0)
		actionList.RemoveAt(_i);
	}

	/// <summary>
	/// For example, when the next state is "Head", calling with "Leg" leaves prev "Head" and next
	/// "Leg".
	/// </summary>
	public static void setPlayerNextState(string _state)
	{
		playerPrevState = playerNextState;
		playerNextState = _state;
		
	}

	public static string getPlayerNextState()
	{
		return playerNextState;
	}

	public static string getPlayerPrevState()
	{
		return playerPrevState;
	}

	public static void setBallState(string _state)
	{
		ballState = _state;
	}

	public static string getBallState()
	{
		return ballState;
	}

	public static void setAcrobat(string _state)
	{
		acrobat = _state;
	}

	public static string getAcrobat()
	{
		return acrobat;
	}

	public static void setTimeScale(float _t)
	{
		Time.timeScale = _t;
	}

	private void getSceneManager()
	{
		
	}

	public static GameObject getInstanceByName(string _name)
	{
		return GameObject.Find(_name);
	}

	/// <summary>
	/// The tag must match an object, since the result is dereferenced directly.
	/// </summary>
	public static GameObject getInstanceByTag(string _tag)
	{
		return GameObject.FindGameObjectWithTag(_tag).gameObject;
	}


	/// <summary>
	/// Mouse path: measures press-to-release; only the larger axis counts and only beyond 50
	/// pixels, so a drag of dx 80, dy -30 is one right swipe.
	/// </summary>
	private void checkInputs()
	{
		if(Input.GetMouseButtonDown(0))
		{
			TouchPos = Input.mousePosition;
		}
		if(Input.GetMouseButtonUp(0))
		{
			float x = Input.mousePosition.x - TouchPos.x;
			float y = Input.mousePosition.y - TouchPos.y;
			float absx = Mathf.Abs(x);
			float absy = Mathf.Abs(y);
			if( absx > absy )
			{
				if( absx > 50)
				{
					if( x > 0 )
					{
						swipeRight();
					}
					else
					{
						swipeLeft();
					}
				}
				
			}
			else
			{
				if( absy > 50)
				{
					if( y > 0 )
					{
						swipeUp();
					}
					else
					{
						swipeDown();
					}
				}
			}
		}
		else if(Input.touchCount > 0)
		{
			// Touch path runs only when the mouse button was not released this frame. Each axis is
			// tested on its own with a 100 pixel threshold, so a diagonal of +150, +150 fires
			// swipeUp and then swipeRight.
			if(Input.touches[0].phase == TouchPhase.Began)
			{
				TouchPos = Input.touches[0].position;
				return;
			}
			if(Input.touches[0].phase == TouchPhase.Ended)
			{
				if(Input.touches[0].position.y > TouchPos.y + 100)
				{
					swipeUp();
				}
				if(Input.touches[0].position.y < TouchPos.y - 100)
				{
					swipeDown();
				}
				if(Input.touches[0].position.x > TouchPos.x + 100)
				{
					swipeRight();
				}
				if(Input.touches[0].position.x < TouchPos.x - 100)
				{
					swipeLeft();
				}
			}
		}
	}



	/// <summary>
	/// Start point shared by the mouse and touch paths.
	/// </summary>
	Vector2 TouchPos = Vector2.zero;

	/// <summary>
	/// The object named multiplyText must exist; it shows the new value, e.g. "x2".
	/// </summary>
	public static void addMultipy()
	{
		multiply++;
		getInstanceByName("multiplyText").GetComponent<TextMesh>().text = "x" + multiply.ToString();
	}

	private void resetMultiply()
	{
		multiply = 1;
	}

	/// <summary>
	/// Records a swipe only after at least one action has been shown; earlier swipes add nothing to
	/// comboList.
	/// </summary>
	private void addCombo(int _c)
	{


		if(requestList.Count > 0)
		{
			Combo += _c.ToString() + " ";
			comboList.Add(_c);
			ComboCounter++;
		}
	}

	/// <summary>
	/// Acts only while the next state is "Head": records 4, moves the state to "Leg" and sets the
	/// box height to 7.5. The other swipe methods differ only in digit and state.
	/// </summary>
	private void swipeRight()
	{
		if(_player != null | _ball != null)
		{
			if(playerNextState.Equals("Head"))
			{
				addCombo(4);
				setPlayerNextState("Leg");
				setPlayerBox(new Vector2(1,7.5f));

			}
		}
		// Runs even when the swipe was not recorded; with comboList empty, checkActionAndRequest
		// takes its last branch and sends the neighbours away as failed.
		checkActionAndRequest();
	}

	private void swipeLeft()
	{
		if(player != null | ball != null)
		{
			if(playerNextState.Equals("Head"))
			{
				addCombo(2);
				setPlayerNextState("Knee");
				setPlayerBox(new Vector2(1,7.5f));
			}
		}
		checkActionAndRequest();
	}

	private void swipeUp()
	{
		if(player != null | ball != null)
		{
			if(playerNextState.Equals("Head"))
			{
				addCombo(1);
				setPlayerNextState("Shoulder");
				setPlayerBox(new Vector2(1,7.5f));
			}
		}
		checkActionAndRequest();
	}

	private void swipeDown()
	{
		if(player != null | ball != null)
		{
			if(playerNextState.Equals("Head"))
			{
				addCombo(3);
				setPlayerNextState("Back");
				setPlayerBox(new Vector2(1,7.5f));
			}
		}
		checkActionAndRequest();
	}

	/// <summary>
	/// Writes totals and best stars and heads; LoadData reads the same keys.
	/// </summary>
	public static void SaveData()
	{
		PlayerPrefs.SetInt("TotalGame", TotalGame);
		PlayerPrefs.SetInt ("TotalHead", TotalHead);
		PlayerPrefs.SetInt ("TotalStar", TotalStar);
		PlayerPrefs.SetInt ("HighStar", GlobalEvents.highStar);
		PlayerPrefs.SetInt ("HighHead", GlobalEvents.highHead);
		
	}

	/// <summary>
	/// Missing keys load as 0, and CurrentBall as an empty string.
	/// </summary>
	public static void LoadData()
	{
		GlobalEvents.highStar = PlayerPrefs.GetInt ("HighStar");
		GlobalEvents.highHead = PlayerPrefs.GetInt ("HighHead");
		GlobalEvents.TotalGame = PlayerPrefs.GetInt ("TotalGame");
		GlobalEvents.TotalHead = PlayerPrefs.GetInt ("TotalHead");
		GlobalEvents.TotalStar = PlayerPrefs.GetInt ("TotalStar");
		GlobalEvents.currentBall = PlayerPrefs.GetString ("CurrentBall");
	}

	/// <summary>
	/// One popup per queued achievement, each 0.1 further along z (0.1, 0.2 ...); only the English
	/// prefab gets the achievement text.
	/// </summary>
	public static void PopupAchive()
	{
		print("POPUP " + PopupGo.Count);
		for(int i =0;i<Achievements.popups.Count;i++)
		{
			if(MultiLanguageCtrl.Language == MultiLanguageCtrl.Languages.English)
			{
				GameObject _popup = (GameObject)Instantiate(Resources.Load("popup"), new Vector3(0f,0f,.1f*(i+1)), Quaternion.identity);
				_popup.transform.FindChild("achive").GetComponent<TextMesh>().text = Achievements.popups[i];
				PopupGo.Add(_popup);
			}
			else
			{
				GameObject _popup = (GameObject)Instantiate(Resources.Load("popupFarsi"), new Vector3(0f,0f,.1f*(i+1)), Quaternion.identity);
				PopupGo.Add(_popup);
			}
		}
	}

	/// <summary>
	/// Order matters: time is frozen and the result UI shown first, then highs are updated, AllStar
	/// is granted as coins through the store inventory, totals are added and the stat texts
	/// rebuilt, and SaveData runs last.
	/// </summary>
	public static void endGame(GameObject _ui)
	{
		TotalGame++;
		Instance._interface.SetActive(false);
		setTimeScale(0f);
		_ui.SetActive(true);
		ballState = "loose";
		if(AllStar > highStar)
			highStar = AllStar;
		if(score > highScore)
			highScore = score;
		if(AllHead > highHead)
			highHead = AllHead;

		StoreInventory.GiveItem(InAppContent.COIN_CURRENCY.ItemId , AllStar);
		TotalStar += AllStar;
		TotalHead += AllHead;
		Instance.StatHighHead.GetComponent<TextMesh>().text = Instance.StatHighHead.GetComponent<MultiLanguageCtrl>().texts[MultiLanguageCtrl.getLanguage()] + "\n" + highHead.ToString();
		Instance.StatHead.GetComponent<TextMesh>().text = Instance.StatHead.GetComponent<MultiLanguageCtrl>().texts[MultiLanguageCtrl.getLanguage()] + "\n" + AllHead.ToString();
		Instance.StatStar.GetComponent<TextMesh>().text = Instance.StatStar.GetComponent<MultiLanguageCtrl>().texts[MultiLanguageCtrl.getLanguage()] + "\n" + AllStar.ToString();

		// Tiers are checked from highest to lowest, so a game with exactly 100 heads unlocks one
		// new tier: a player holding "The Fool,..." gets "...,The Mad,..." but not the next tier
		// in the same game.
		if(Achievements.getAchive("..,The Insane!") && AllHead ==100)
		{
			Achievements.setAchiveDoneAndSave("One Flew Over the Cuckoo's Nest!", true);
		}
		
		if(Achievements.getAchive("...,The Mad,...") && AllHead ==100)
		{
			Achievements.setAchiveDoneAndSave("..,The Insane!", true);
		}
		
		if(Achievements.getAchive("The Fool,...") && AllHead ==100)
		{
			Achievements.setAchiveDoneAndSave("...,The Mad,...", true);
		}
		
		if(AllHead ==100)
		{
			Achievements.setAchiveDoneAndSave("The Fool,...", true);
		}
		
		
		Achievements.saveAchives();

		// Achievement popups appear only when DogCount is 0 or less.
		if(storeController.DogCount <= 0)
			 PopupAchive();

			
		SaveData();
	}

	/// <summary>
	/// Reloads PlayerPrefs first, then writes each localized label, a newline and its value into
	/// the five text objects.
	/// </summary>
	public static void loadStats(GameObject _totalGame, GameObject _head, GameObject _star, GameObject _totalHead, GameObject _totalStar)
	{
		GlobalEvents.LoadData();
		print("head : " + highHead + _head);
		_star.GetComponent<TextMesh>().text = _star.GetComponent<MultiLanguageCtrl>().texts[MultiLanguageCtrl.getLanguage()] + "\n" + highStar.ToString();
		_head.GetComponent<TextMesh>().text = _head.GetComponent<MultiLanguageCtrl>().texts[MultiLanguageCtrl.getLanguage()] + "\n" + highHead.ToString();
		_totalGame.GetComponent<TextMesh>().text = _totalGame.GetComponent<MultiLanguageCtrl>().texts[MultiLanguageCtrl.getLanguage()] + "\n" + TotalGame.ToString();
		_totalHead.GetComponent<TextMesh>().text = _totalHead.GetComponent<MultiLanguageCtrl>().texts[MultiLanguageCtrl.getLanguage()] + "\n" + TotalHead.ToString();
		_totalStar.GetComponent<TextMesh>().text = _totalStar.GetComponent<MultiLanguageCtrl>().texts[MultiLanguageCtrl.getLanguage()] + "\n" + TotalStar.ToString();
	}

	/// <summary>
	/// Keeps the collider's width and takes only the height from _s.
	/// </summary>
	public static void setPlayerBox(Vector2 _s)
	{
		BoxCollider2D _box = player.GetComponent<BoxCollider2D>();
		if(_box == null)
			return;
		_box.size = new Vector2(_box.size.x,  _s.y);
	}

	public static void ObjectDoAnimate(GameObject _object, string _animate)
	{
		if(_object.transform.parent != null)
		{

		}
	}

	/// <summary>
	/// Names must be uppercase; unknown names do nothing. Body parts set AnimIndex (HEAD 5,
	/// SHOULDER 1, KNEE 2, LEG 4, BACK 3), and only HEAD turns the circle collider on. Specials set
	/// AcrobatIndex, clear acrobat and start the slowed vertical effect for 2 s.
	/// </summary>
	public static void PlayPlayerAnimation(string _anim)
	{
		switch (_anim)
		{
		case "HEAD":
			player.GetComponent<CircleCollider2D>().enabled = true;
			instance.PlayerAnim.SetInteger("AnimIndex", 5);
			break;
		case "SHOULDER":
			player.GetComponent<CircleCollider2D>().enabled = false;
			instance.PlayerAnim.SetInteger("AnimIndex", 1);
			break;
		case "KNEE":
			player.GetComponent<CircleCollider2D>().enabled = false;
			instance.PlayerAnim.SetInteger("AnimIndex", 2);
			break;
		case "LEG":
			player.GetComponent<CircleCollider2D>().enabled = false;
			instance.PlayerAnim.SetInteger("AnimIndex", 4);
			break;
		case "BACK":
			player.GetComponent<CircleCollider2D>().enabled = false;
			instance.PlayerAnim.SetInteger("AnimIndex", 3);
			break;
		case "special01":
			PlaySFX(Instance.StarActSFX);
			instance.PlayerAnim.SetInteger("AcrobatIndex", 1);
			setAcrobat("none");
			instance.PlayVerticalEffect(2f);
			break;
		case "special02":
			PlaySFX(Instance.StarActSFX);
			instance.PlayerAnim.SetInteger("AcrobatIndex", 2);
			setAcrobat("none");
			instance.PlayVerticalEffect(2f);
			break;
		case "special03":
			PlaySFX(Instance.StarActSFX);
			instance.PlayerAnim.SetInteger("AcrobatIndex", 3);
			setAcrobat("none");
			instance.PlayVerticalEffect(2f);
			break;
		case "special04":
			PlaySFX(Instance.StarActSFX);
			instance.PlayerAnim.SetInteger("AcrobatIndex", 4);
			setAcrobat("none");
			instance.PlayVerticalEffect(2f);
			break;
		}
	}


	private void ShowText(string _txt)
	{
		GameObject _combo = getInstanceByName("comboText");
		_combo.GetComponent<TextMesh>().text = _txt;
		_combo.renderer.enabled = true;
		_combo.animation.Play();
	}

	/// <summary>
	/// Picks a random clip from the current ball's sfx; Random.Range with ints excludes the upper
	/// bound, so the array must be non-empty.
	/// </summary>
	public static void Shoot(Vector2 _vel)
	{
		GlobalEvents.ball.rigidbody2D.AddForce(_vel);
		playOnShotOuter(Instance.bc.balls[Instance.bc.BallIndex].sfx[UnityEngine.Random.Range(0,Instance.bc.balls[Instance.bc.BallIndex].sfx.Length)]);
	}

	/// <summary>
	/// Enables neighbour waves in FixedUpdate; nothing in this class sets it back to false.
	/// </summary>
	public static void addBar()
	{
		if(!Instance._doMultiply)
			Instance._doMultiply = true;
	}

	/// <summary>
	/// Thresholds are strict, so the teddy achievement comes on the 21st head and is granted again
	/// on every later one.
	/// </summary>
	public static void addHead()
	{
		AllHead++;
		Instance._HeadScore.updateHeadText();
		Instance._HeadScore.transform.parent.animation.Play();
		if(AllHead > 20)
			if(currentBall.Equals("teddy"))
				Achievements.setAchiveDoneAndSave("Dances with Bears",true);
		if(AllHead > 200)
			Achievements.setAchiveDoneAndSave("The Headbanger!",true);
		if(AllHead > 300)
			Achievements.setAchiveDoneAndSave("Hit the Zack!",true);
		if(AllHead >500)
			Achievements.setAchiveDoneAndSave("The Golden-Headed!",true);
		if(AllHead >1000)
			Achievements.setAchiveDoneAndSave("Mr.Head!",true);
	}

	/// <summary>
	/// Adds the neighbours.
	/// </summary>
	private void addNeighbours()
	{


		// Clearing all four lists first drops any answer state left from the previous wave.
		ngs.Clear();
		comboList.Clear();
		requestList.Clear();
		actionList.Clear();

		// Draws maxNG distinct neighbours: maxNG 3 gives j = 0, 1, 2 and three picks. Since maxNG
		// never passes 4, the four-entry pool cannot run out.
		for(float j = 0; j <= maxNG-1; j++)
		{
			int _rndNg = UnityEngine.Random.Range(0, randomNGList.Count);
			int _ngIndex = randomNGList[_rndNg];
			ngs.Add(_ngIndex);
			randomNGList.RemoveAt(_rndNg);
		}

		randomNGList.Clear();
		this.randomNGList = new List<int>{1,2,3,4};

		makeActionList();

		// play animation for coming
		for(int i=0;i<ngs.Count;i++)
		{
			playNGAnimation(ngs[i],1);
		}

		// The first action shows 2 s after the arrival animations start.
		Invoke("addActionToNG",2f);
	}

	public static void DeleteFailedNeighboursOuter()
	{
		Instance.deleteFailedNeighbours();
	}

	/// <summary>
	/// Plays animation 6 and hides all action bubbles; clearing isNGsOut lets FixedUpdate count
	/// toward the next wave.
	/// </summary>
	private void deleteFailedNeighbours()
	{
		isNGsOut = false;
		for(int i=0;i<ngs.Count;i++)
		{
			playNGAnimation(ngs[i],6);
		}
		ngs.Clear();
		actionList.Clear();
		requestList.Clear();
		disableAllActions();
	}

	/// <summary>
	/// Same as deleteFailedNeighbours but with animation 3; checkForNGDeletion hides the bubbles
	/// itself.
	/// </summary>
	private void deleteNeighbours()
	{
		isNGsOut = false;
		for(int i=0;i<ngs.Count;i++)
		{
			playNGAnimation(ngs[i],3);
		}
		ngs.Clear();
		actionList.Clear();
		requestList.Clear();
	}

	/// <summary>
	/// Builds maxRequestforCombo actions, each a random digit 1–4 assigned to a random neighbour in
	/// ngs, so ngs must be non-empty. For actions 3 then 1, request becomes "3 1 ".
	/// </summary>
	private void makeActionList()
	{
		request = "";
		for(float i=0;i<=maxRequestforCombo-1;i++)
		{
			ActionAndNG _ng = new ActionAndNG();
			int _a = UnityEngine.Random.Range(1,5);
			int _n = UnityEngine.Random.Range(1,5);
			// In tutorial phase 1 every requested action is 2, a left swipe.
			if(DoTutorial)
			{
				if(TutorialController.PhaseIndex == 1)
				{
					_a = 2;
				}
			}
			request += _a.ToString() + " ";
			_ng.setVar(_a,ngs[UnityEngine.Random.Range(0,ngs.Count)],_n,"wait");
			_ng.actionGo = getActionByIndexGo(_a);
			actionList.Add(_ng);
		}
	}

	/// <summary>
	/// Shows the front action at its neighbour; nothing happens when either list is empty.
	/// </summary>
	private void addActionToNG()
	{
		if(ngs.Count> 0 && actionList.Count >0)
		{
			sayAction(getNGbyIndexGO(actionList[0].NGIndex), 0, actionList[0].actionIndex);
		}
	}


	/// <summary>
	/// Counts the action as shown, puts its bubble at the neighbour's extra point, mirrors the talk
	/// box for neighbours 3 and 4, and replaces any pending UnSayAction with a new 3 s timer.
	/// </summary>
	public void sayAction(GameObject _ng, int _actionIndex, int _innderActionIndex)
	{
		requestList.Add(_innderActionIndex);
		GameObject _action = actionList[_actionIndex].actionGo; 
		_action.SetActive(true);
		_action.transform.position = _ng.GetComponent<NGController>().extraPointGO.position;
		if(actionList[_actionIndex].NGIndex > 2)
			_action.transform.FindChild("TalkBox").localScale = new Vector3(-0.25f,0.25f,0.25f);
		else
			_action.transform.FindChild("TalkBox").localScale = new Vector3(0.25f,0.25f,0.25f);
		CancelInvoke("UnSayAction");
		Invoke("UnSayAction", 3f);
	}

	/// <summary>
	/// When shown actions outnumber answers, the request was missed: its own Animation is disabled
	/// and both difficulty timers restarted. The front action is then dropped and
	/// checkForNGDeletion may send the neighbours off. After a full match the lists were just
	/// cleared, so only the front action is removed.
	/// </summary>
	public void UnSayAction()
	{

		
		CancelInvoke("UnSayAction");
		if(requestList.Count > comboList.Count)
		{
			selfAnim.enabled = false;
			CancelInvoke("addMaxRequest");
			CancelInvoke("addMaxNG");
			Invoke("addMaxRequest",30f);
			Invoke("addMaxNG",30f);
		}
		if (actionList.Count > 0) 
		{
			actionList [0].actionGo.SetActive (false);
			actionList.RemoveAt (0);
			checkForNGDeletion ();
		} 
	}

	public void checkForNGDeletion ()
	{
		if (requestList.Count > comboList.Count) {
			deleteNeighbours ();
			disableAllActions ();
		}
	}

	private void disableAllActions()
	{
		_leftAction.SetActive(false);
		_rightAction.SetActive(false);
		_upAction.SetActive(false);
		_downAction.SetActive(false);
	}

	/// <summary>
	/// Codes used here: 1 arrival, 3 leaving, 4 correct step, 5 big cheer, 6 failed, 7 small cheer;
	/// 4 and 5 also set Cheers.
	/// </summary>
	private void playNGAnimation(int i, int _animIndex)
	{
		Animator _ani = getNGbyIndexGO(i).GetComponent<Animator>();
		_ani.SetInteger("AnimIndex",_animIndex);
		if(_animIndex==4 || _animIndex == 5)
			_ani.SetInteger("Cheers", 1);
	}


	private string getActionByIndex(int i)
	{
		if(i == 1)
		{
			return "Up";
		}
		else if(i == 2)
		{
			return "Left";
		}
		else if(i == 3)
		{
			return "Down";
		}
		else if(i == 4)
		{
			return "Right";
		}

		return "none";
	}

	/// <summary>
	/// Same digit mapping as swipes; values outside 1–4 return null.
	/// </summary>
	private GameObject getActionByIndexGo(int i)
	{
		if(i == 1)
		{
			return _upAction;
		}
		else if(i == 2)
		{
			return _leftAction;
		}
		else if(i == 3)
		{
			return _downAction;
		}
		else if(i == 4)
		{
			return _rightAction;
		}
		
		return null;
	}

	private string getNGbyIndex(int i)
	{
		if(i == 1)
		{
			return "girl";
		}
		else if(i == 2)
		{
			return "oldman";
		}
		else if(i == 3)
		{
			return "oldwoman";
		}
		else if(i == 4)
		{
			return "drunky";
		}

		return "none";
	}

	/// <summary>
	/// Values outside 1–4 return null.
	/// </summary>
	private GameObject getNGbyIndexGO(int i)
	{
		if(i == 1)
		{
			return _girl;
		}
		else if(i == 2)
		{
			return _oldman;
		}
		else if(i == 3)
		{
			return _oldwoman;
		}
		else if(i == 4)
		{
			return _drunky;
		}
		
		return null;
	}

	/// <summary>
	/// Sets isNGsOut so FixedUpdate stops counting until these neighbours leave.
	/// </summary>
	private void cycleNeighbours()
	{
		if(ngs.Count <= 4)
		{
			isNGsOut = true;
			addNeighbours();
		}
	}

	public static void outerCheck()
	{
		instance.checkActionAndRequest();
	}

	/// <summary>
	/// Random.Range(-1, 1) with ints yields -1 or 0, so a coin appears at the star point or one
	/// unit left of it.
	/// </summary>
	public void addCoin(int _ngIndex)
	{
		GameObject _coin = (GameObject)Instantiate(Resources.Load("Coin"));
		_coin.transform.position = getNGbyIndexGO(_ngIndex).GetComponent<NGController>().starPointGO.position + Vector3.right * UnityEngine.Random.Range(-1, 1);
		PlaySFX(CoinSFX);
	}

	/// <summary>
	/// Neighbours stay in ngs; the next addNeighbours clears them.
	/// </summary>
	public void Cheer01NGs()
	{
		for(int i=0;i<ngs.Count;i++)
		{
			playNGAnimation(ngs[i], 7);
		}
		
		this.isNGsOut = false;
	}

	/// <summary>
	/// Clears all request state at once; the next wave is held off for 4.5 s more by
	/// Cheers02Finished.
	/// </summary>
	public void Cheer02NGs()
	{
		for(int i=0;i<ngs.Count;i++)
		{
			playNGAnimation(ngs[i], 5);
		}
		ngs.Clear();
		actionList.Clear();
		requestList.Clear();
		comboList.Clear();
		Invoke("Cheers02Finished",4.5f);
	}

	private void Cheers02Finished()
	{
		isNGsOut = false;
	}

	/// <summary>
	/// One coin per neighbour still in ngs at call time.
	/// </summary>
	public void AddCoinFromNGs()
	{
		for(int i = 0; i < ngs.Count; i++)
		{
			addCoin(ngs[i]);
		}
	}

	/// <summary>
	/// Undoes PlayVerticalEffect: normal time and animation speed, physics back on the ball; the
	/// vertical effect hides 1.5 s later.
	/// </summary>
	public void UnFreezBoyAndBall()
	{
		Invoke("disableVerticalEffect", 1.5f);
		PlayerAnim.speed = 1f;
		ball.rigidbody2D.isKinematic = false;
		setTimeScale(1f);
		this.StarEffect.SetActive(false);
	}
	
	private void disableVerticalEffect()
	{
		VerticalEffect.SetActive(false);
	}

	private void PlayVerticalEffect(float _unfreezTime)
	{
		Vector3 _refPos = player.transform.position;
		Vector3 _pos = this.VerticalEffect.transform.position;
		_pos.x = _refPos.x;
		VerticalEffect.transform.position = _pos;
		// Invoke runs in scaled time, so at 0.5 a 2 s unfreeze delay takes about 4 s of real time.
		setTimeScale(0.5f);
		VerticalEffect.GetComponent<Animator>().SetInteger("AnimIndex", 1);
		VerticalEffect.SetActive(true);
		Invoke("UnFreezBoyAndBall", _unfreezTime);
		this.StarEffect.SetActive(true);
	}

	/// <summary>
	/// Example with request "2 4 ": swiping left makes Combo "2 ", which matches actionList[0], so
	/// the next action shows in 1.2 s; swiping right makes Combo "2 4 ", equal to request, which
	/// pays out.
	/// </summary>
	public void checkActionAndRequest()
	{
		if(request.Equals(Combo) && request.Trim().Length > 0 && Combo.Trim().Length > 0)
		{
			// From four requested actions a random acrobat is chosen, e.g. pool {1, 3} at index 1
			// gives "special03".
			if(maxRequestforCombo>=4)
			{
				int _acrobat = UnityEngine.Random.Range (0,acrobats.Count);
				setAcrobat("special0" + acrobats[_acrobat]);
				Invoke("Cheer02NGs",4f);
				setPlayerNextState("Head");
				// Coins at 3 s and 3.3 s come before Cheer02NGs clears ngs at 4 s; with later coin
				// calls ngs would already be empty and no coins would spawn.
				Invoke("AddCoinFromNGs", 3f);
				Invoke ("AddCoinFromNGs", 3.3f);
			}
			else
			{
				Invoke("Cheer01NGs",1f);
				Invoke ("AddCoinFromNGs", 2f);
			}
			requestList.Clear();
			comboList.Clear();
			Combo = "";
			request = "";
			addMultipy();
			UnSayAction();
		}
		else
		{
			if(comboList.Count > 0 && actionList.Count >0)
			{
				// Only the latest swipe is compared with the front action, which is removed when
				// it matches.
				if(comboList[comboList.Count-1] == actionList[0].actionIndex)
				{
					actionList[0].actionGo.SetActive(false);
					actionList.RemoveAt(0);
					for(int i=0; i<ngs.Count; i++)
					{
						playNGAnimation(ngs[i], 4);
					}
					if(actionList.Count > 0)
					{
						// Replaces the 3 s timeout with the next action's display after 1.2 s.
						CancelInvoke("UnSayAction");
						Invoke ("addActionToNG", 1.2f);
					}

				}
				else
				{
					// A wrong swipe sets the multiplier back to 1, restarts both difficulty timers
					// and sends the neighbours off as failed.
					resetMultiply();
					CancelInvoke("addMaxRequest");
					CancelInvoke("addMaxNG");
					Invoke("addMaxNG",30f);
					Invoke("addMaxRequest",30f);
					actionList.Clear();
					comboList.Clear();
					Combo = "";
					request = "";
					deleteFailedNeighbours();
					if(selfAnim != null)
						selfAnim.enabled = false;
				}
			}
			else
			{
				// Reached when nothing was swiped or no action is pending; either way the current
				// request is dropped.
				print ("Here is the Exeption\n");
				actionList.Clear();
				comboList.Clear();
				Combo = "";
				request = "";
				deleteFailedNeighbours();
			}
		}
	}

	/// <summary>
	/// Returns false on differing lengths and otherwise true only if every position matches.
	/// </summary>
	private bool compareList(int[] l1, int[] l2)
	{
		bool _compare = true;
		
		if( l1.Length != l2.Length )
		{
			return false;
		}
		
		for( int j=0; j<l1.Length; j++)
		{
			if( l1[j] != l2[j] )
			{
				_compare = false;
			}
		}
		
		return _compare;
	}


	/// <summary>
	/// Uses the singleton's AudioSource so that clips can overlap.
	/// </summary>
	public static void playOnShotOuter(AudioClip _clip)
	{
		if(GlobalEvents.DoSound)
			Instance.audio.PlayOneShot(_clip);
	}

	public void playOnShot(AudioClip _clip)
	{
		if(GlobalEvents.DoSound)
			this.audio.PlayOneShot(_clip);
	}


	/// <summary>
	/// The asset at _path must be a GameObject with an AudioSource holding a clip, which plays at
	/// the world origin.
	/// </summary>
	public static void playSound(string _path)
	{
		if(GlobalEvents.DoSound)
			{
			  	GameObject _myGO = Resources.LoadAssetAtPath(_path, typeof(GameObject)) as GameObject;
				AudioClip _myAudio = _myGO.GetComponent<AudioSource>().clip;
				AudioSource.PlayClipAtPoint(_myAudio, Vector3.zero);
			}
	}
}
