/*
 * Drives the game as the console does, through Program.Load and Program.Run, with standard output
 * captured in a StringWriter, and asserts on GlobalEvents' static fields, the scene and the
 * printed lines. The game, the stub's PlayerPrefs, Time and Application.scene are static and
 * shared, so parallel runs are turned off and each test begins with Start, which clears the
 * preferences, resets the language and tutorial phase and loads a level. Waits count game seconds
 * in frames of 0.02 s.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each job from the example's scene, as the engine stand-in runs it.
public class GameTests
{
	/// <summary>
	/// Each test gets its own writer, which Start makes the console's output, so it holds only this
	/// test's lines.
	/// </summary>
	private StringWriter output = new StringWriter();

	/// <summary>
	/// Preferences come as key=value strings and, like the output redirect, are set before Load, so
	/// the level's first frame already reads them and its lines are captured.
	/// </summary>
	private void Start(string _level, params string[] _prefs)
	{
		PlayerPrefs.DeleteAll();
		foreach(string _p in _prefs)
			PlayerPrefs.SetString(_p.Split('=')[0], _p.Split('=')[1]);
		MultiLanguageCtrl.Language = MultiLanguageCtrl.Languages.English;
		TutorialController.PhaseIndex = 0;
		Console.SetOut(output);
		Program.Load(_level);
	}

	private void Run(params string[] _lines)
	{
		foreach(string _line in _lines)
			Program.Run(_line);
	}

	// The swipe that answers the request out (_shift 0), or a wrong one.
	private string Answer(string _how, int _shift)
	{
		// For a request with actionIndex 3 (down), shift 0 gives directions[2], down, and shift 1
		// gives directions[3], right; any shift from 1 to 3 yields a different direction.
		return _how + " " + Program.directions[(GlobalEvents.actionList[0].actionIndex - 1 + _shift) % 4];
	}

	private int Anim(GameObject _go, string _name)
	{
		return _go.GetComponent<Animator>().GetInteger(_name);
	}

	private string Text(GameObject _go)
	{
		return _go.GetComponent<TextMesh>().text;
	}

	[Fact]
	public void ALevelStartsWithTheSavedFiguresAndAResetGame()
	{
		// Set beforehand so the test can see the load reset it.
		GlobalEvents.AllHead = 9;
		Start("Level01-Sprite", "HighHead=7", "DoMusic=1", "DoSound=1");
		Assert.Equal(7, GlobalEvents.highHead);
		Assert.Equal(0, GlobalEvents.AllHead);
		Assert.Single(Application.scene, _g => _g.name.StartsWith("BKGofDay"));
		Assert.Matches("sound: AudioOfDay[012]", output.ToString());
		// The score turns from 0 to 1 within the 0.1 s after a 2.9 s wait, and the ball gets its
		// 3000 upward velocity and the FirstHead sound only on the frame after a further 1.44 s.
		Run("wait 2.9");
		Assert.Equal(0, GlobalEvents.score);
		Run("wait 0.1");
		Assert.Equal(1, GlobalEvents.score);
		Run("wait 1.44");
		Assert.Equal(0f, GlobalEvents.ball.rigidbody2D.velocity.y);
		Assert.DoesNotContain("sound: FirstHead", output.ToString());
		Run("wait 0.02");
		Assert.Equal(3000f, GlobalEvents.ball.rigidbody2D.velocity.y);
		Assert.Contains("sound: FirstHead", output.ToString());
	}

	[Fact]
	public void SwipesByMouseAndTouchSetTheNextStateAndNoComboWithoutARequest()
	{
		Start("Level01-Sprite");
		Run("swipe right");
		Assert.Equal("Leg", GlobalEvents.playerNextState);
		Assert.Equal("", GlobalEvents.Combo);
		Run("swipe up");
		Assert.Equal("Leg", GlobalEvents.playerNextState);
		Run("next Head", "touch down");
		Assert.Equal("Back", GlobalEvents.playerNextState);
	}

	[Fact]
	public void ANeighbourAsksAtItsPointAndLeavesUnansweredAfter3s()
	{
		Start("Level01-Sprite");
		// A bar followed by 2.1 s of frames brings the first request in these tests.
		Run("bar", "wait 2.1");
		ActionAndNG _request = GlobalEvents.actionList[0];
		GameObject _neighbour = Program.neighbours[_request.NGIndex - 1];
		Assert.Equal(new int[] { _request.NGIndex }, Program.game.ngs);
		Assert.Equal(1, Anim(_neighbour, "AnimIndex"));
		Assert.Single(new GameObject[] { Program.game._upAction, Program.game._leftAction, Program.game._downAction, Program.game._rightAction }, _a => _a.activeSelf);
		// The action object stands at the neighbour's request point, which is how Print names the
		// asker.
		Assert.Equal(_neighbour.GetComponent<NGController>().extraPointGO.position, _request.actionGo.transform.position);
		// An unanswered request stays for 2.9 s more but not 3.0 s; then its action object turns
		// off, ngs empties and AnimIndex becomes 3.
		Run("wait 2.9");
		Assert.True(_request.actionGo.activeSelf);
		Run("wait 0.1");
		Assert.False(_request.actionGo.activeSelf);
		Assert.Empty(Program.game.ngs);
		Assert.Equal(3, Anim(_neighbour, "AnimIndex"));
	}

	[Fact]
	public void AWholeComboCheersBringsCoinsAndRaisesTheMultiplier()
	{
		Start("Level01-Sprite", "DoSound=1");
		Run("bar", "wait 2.1");
		GameObject _neighbour = Program.neighbours[GlobalEvents.actionList[0].NGIndex - 1];
		Run(Answer("swipe", 0));
		Assert.Equal(2, GlobalEvents.multiply);
		Assert.Equal("x2", Text(GameObject.Find("multiplyText")));
		Run("wait 2");
		Assert.Equal(7, Anim(_neighbour, "AnimIndex"));
		Vector3 _star = _neighbour.GetComponent<NGController>().starPointGO.position;
		// Exactly one coin is cloned, at the star point's height and up to 1 to its left.
		Vector3 _coin = Application.scene.Single(_g => _g.name == "Coin(Clone)").transform.position;
		Assert.Equal(_star.y, _coin.y);
		Assert.InRange(_coin.x, _star.x - 1f, _star.x);
		Assert.Contains("sound: CoinSFX", output.ToString());
	}

	[Fact]
	public void AComboOfSeveralRequestsIsAnsweredOneRequestAtATime()
	{
		Start("Level01-Sprite");
		Program.game.maxRequestforCombo = 2;
		Run("bar", "wait 2.1");
		Assert.Single(GlobalEvents.requestList);
		string _first = GlobalEvents.actionList[0].actionIndex + " ";
		Run(Answer("touch", 0));
		Assert.Equal(_first, GlobalEvents.Combo);
		Assert.Single(GlobalEvents.actionList);
		Assert.Single(GlobalEvents.requestList);
		// After 1.2 s more the combo's second request has come, with its action object shown.
		Run("wait 1.2");
		Assert.Equal(2, GlobalEvents.requestList.Count);
		Assert.True(GlobalEvents.actionList[0].actionGo.activeSelf);
		Run("next Head", Answer("touch", 0));
		Assert.Equal(2, GlobalEvents.multiply);
		// A second Start in the same test clears the preferences and loads a fresh level.
		Start("Level01-Sprite");
		Program.game.maxRequestforCombo = 4;
		Run("bar", "wait 2.1");
		for(int i = 0; i < 4; i++)
			Run("next Head", Answer("touch", 0), "wait 1.2");
		Run("anim " + GlobalEvents.getAcrobat());
		Assert.InRange(Anim(Program.game._player, "AcrobatIndex"), 1, 4);
	}

	[Fact]
	public void AWrongSwipeResetsTheMultiplierAndNeighboursLeave()
	{
		Start("Level01-Sprite");
		Run("bar", "wait 2.1");
		GameObject _neighbour = Program.neighbours[GlobalEvents.actionList[0].NGIndex - 1];
		// Raised to 3 first so the reset to 1 shows.
		GlobalEvents.multiply = 3;
		Run(Answer("swipe", 1));
		Assert.Equal(1, GlobalEvents.multiply);
		Assert.Empty(Program.game.ngs);
		Assert.Equal(6, Anim(_neighbour, "AnimIndex"));
	}

	[Fact]
	public void UpTo4NeighboursAnd10RequestsAComboOneMoreEvery30s()
	{
		Start("Level01-Sprite");
		// maxNG is 1 until about 30 s have passed and 2 just after; 300 s more and a bar bring all
		// four neighbours and 10 requests.
		Run("wait 29.9");
		Assert.Equal(1f, Program.game.maxNG);
		Run("wait 0.2");
		Assert.Equal(2f, Program.game.maxNG);
		Assert.Equal(2f, Program.game.maxRequestforCombo);
		Run("wait 300", "bar", "wait 0.1");
		Assert.Equal(new int[] { 1, 2, 3, 4 }, Program.game.ngs.OrderBy(_n => _n));
		Assert.Equal(10, GlobalEvents.actionList.Count);
	}

	[Fact]
	public void TutorialPhase1AsksOnlyLeft()
	{
		Start("Tutorial", "DoTutorial=1");
		TutorialController.PhaseIndex = 1;
		Program.game.maxRequestforCombo = 10;
		Run("bar", "wait 0.1");
		// Ten requests for action 2, left, joined as 2 followed by a space each.
		Assert.Equal(string.Concat(Enumerable.Repeat("2 ", 10)), GlobalEvents.request);
	}

	[Fact]
	public void AddHeadCountsAndGivesAchievementsOnce()
	{
		// With the teddy ball, the 21st head unlocks Dances with Bears and the 201st The
		// Headbanger!, which is queued as a popup once.
		Start("Level01-Sprite", "CurrentBall=teddy");
		Run(Enumerable.Repeat("head", 20).ToArray());
		Assert.False(Achievements.getAchive("Dances with Bears"));
		Run("head");
		Assert.True(Achievements.getAchive("Dances with Bears"));
		Assert.Equal("21", Text(Program.game._HeadScore.gameObject));
		Assert.Contains("animation: HeadScorePanel", output.ToString());
		Run(Enumerable.Repeat("head", 179).ToArray());
		Assert.False(Achievements.getAchive("The Headbanger!"));
		Run("head", "head");
		Assert.True(Achievements.getAchive("The Headbanger!"));
		Assert.Single(Achievements.popups, "The Headbanger!");
	}

	[Fact]
	public void EndGameShowsSavesAndLoadStatsLoadsTheFigures()
	{
		// The saved best of 3 is beaten by 4 heads, and the 2 stars become 2 coins.
		Start("Level01-Sprite", "HighHead=3");
		Run("head", "head", "head", "head", "star", "star", "end");
		Assert.Equal("Best heads\n4", Text(Program.game.StatHighHead));
		Assert.Equal("Heads\n4", Text(Program.game.StatHead));
		Assert.Equal("Stars\n2", Text(Program.game.StatStar));
		Assert.Equal(2, PlayerPrefs.GetInt(InAppContent.COIN_CURRENCY.ItemId));
		Assert.Equal(0f, Time.timeScale);
		// Zeroing these statics means the stats lines must come back from the preferences.
		GlobalEvents.highHead = 0;
		GlobalEvents.TotalGame = 0;
		Run("stats");
		Assert.Equal("Games\n1", Text(GameObject.Find("TotalGame")));
		Assert.Equal("Best heads\n4", Text(GameObject.Find("HighHead")));
		Assert.Equal("Stars given\n2", Text(GameObject.Find("TotalStar")));
	}

	[Fact]
	public void The100HeadsAchievementsFollowEachOtherOverGames()
	{
		string[] _chain = { "The Fool,...", "...,The Mad,...", "..,The Insane!", "One Flew Over the Cuckoo's Nest!" };
		Start("Level01-Sprite");
		for(int i = 0; i < 4; i++)
		{
			// Program.Load without Start keeps the preferences, so each 100-head game unlocks the
			// next name in the chain.
			Program.Load("Level01-Sprite");
			Run(Enumerable.Repeat("head", 100).ToArray());
			Run("end");
			Assert.Equal(i + 1, _chain.Count(Achievements.getAchive));
		}
	}

	[Fact]
	public void PopupsShowInTheLanguageAndNotWithDogs()
	{
		string[] _game = Enumerable.Repeat("head", 100).Append("end").ToArray();
		Start("Level01-Sprite");
		Run(_game);
		Assert.Contains(GlobalEvents.PopupGo, _p => Text(_p.transform.FindChild("achive").gameObject) == "The Fool,...");
		Start("Level01-Sprite");
		MultiLanguageCtrl.Language = MultiLanguageCtrl.Languages.Farsi;
		Run(_game);
		// In Farsi, the number of popupFarsi clones must equal the length of the popup queue.
		Assert.Equal(Achievements.popups.Count, Application.scene.Count(_g => _g.name == "popupFarsi(Clone)"));
		Start("Level01-Sprite", "DogCount=1");
		Run(_game);
		// With DogCount 1, no popup object of either language appears.
		Assert.DoesNotContain(Application.scene, _g => _g.name.StartsWith("popup"));
	}

	[Fact]
	public void ContinueGameShootsTheBallUpAndTurnsTheCollidersBackOnAfter3s()
	{
		Start("Level01-Sprite");
		Run("end", "continue");
		// Continuing after the end gives the ball 10000 upward, restores time scale 1 and keeps
		// both player colliders off for 3 s.
		Assert.Equal(10000f, GlobalEvents.ball.rigidbody2D.velocity.y);
		Assert.Equal(1f, Time.timeScale);
		Assert.False(GlobalEvents.player.GetComponent<BoxCollider2D>().enabled);
		Run("wait 2.9");
		Assert.False(GlobalEvents.player.GetComponent<CircleCollider2D>().enabled);
		Run("wait 0.1");
		Assert.True(GlobalEvents.player.GetComponent<BoxCollider2D>().enabled);
		Assert.True(GlobalEvents.player.GetComponent<CircleCollider2D>().enabled);
	}

	[Fact]
	public void ShootPushesTheBallWithItsSound()
	{
		Start("Level01-Sprite", "DoSound=1");
		Run("shoot 10 20");
		// The ball starts at rest, so its velocity equals the shot's vector.
		Assert.Equal(new Vector2(10f, 20f), GlobalEvents.ball.rigidbody2D.velocity);
		Assert.Matches("sound: sfx[01]", output.ToString());
	}

	[Fact]
	public void PlayPlayerAnimationPlaysMovesAndSpecialsSlowTimeFor2s()
	{
		Start("Level01-Sprite");
		Run("anim KNEE");
		Assert.Equal(2, Anim(Program.game._player, "AnimIndex"));
		Assert.False(GlobalEvents.player.GetComponent<CircleCollider2D>().enabled);
		Run("anim HEAD");
		Assert.Equal(5, Anim(Program.game._player, "AnimIndex"));
		Assert.True(GlobalEvents.player.GetComponent<CircleCollider2D>().enabled);
		// special03 sets AcrobatIndex 3 and halves time for 2 s; the waits count game time, so at
		// half scale wait 1.9 runs about 190 frames.
		Run("anim special03");
		Assert.Equal(3, Anim(Program.game._player, "AcrobatIndex"));
		Assert.Equal(0.5f, Time.timeScale);
		Assert.True(Program.game.StarEffect.activeSelf);
		Run("wait 1.9");
		Assert.Equal(0.5f, Time.timeScale);
		Run("wait 0.1");
		Assert.Equal(1f, Time.timeScale);
		Assert.False(Program.game.StarEffect.activeSelf);
	}

	[Fact]
	public void PlaySoundAndPauseAmbientSound()
	{
		Start("Level01-Sprite", "DoSound=1", "DoMusic=1");
		Run("sound Assets/Sounds/Whistle.prefab", "pause on", "pause off");
		// The backreference requires that the clip paused is the one played again; carriage
		// returns are dropped so the pattern also holds with Windows line ends.
		Assert.Matches("sound: Whistle\n.*\npause: AudioOfDay(.)\n.*\nsound: AudioOfDay\\1\n", output.ToString().Replace("\r", ""));
	}

	[Fact]
	public void TheKeypadSetsTheTimeScale()
	{
		Start("Level01-Sprite");
		// Plus raises the scale to 1.5, minus brings it back to 1, and 0 and 1 set it to those
		// values.
		Run("key plus");
		Assert.Equal(1.5f, Time.timeScale);
		Run("key minus");
		Assert.Equal(1f, Time.timeScale);
		Run("key 0");
		Assert.Equal(0f, Time.timeScale);
		Run("key 1");
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void MainMenuPlaysItsLoadingAnimation()
	{
		Start("MainMenu");
		Assert.Contains("animation: AS_loading", output.ToString());
	}
}
