// The game on the example's scene: a test for each thing that it does, then the rules that these rest on.
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

/// <summary>
/// Each test works on a freshly built scene with the console captured, so that printed service
/// calls can be asserted. Tests run one at a time, because the console, PlayerPrefs and the found
/// objects are shared by the whole process.
/// </summary>
public class GameTests {
	StringWriter output = new StringWriter ();
	GameObject game, player;
	GameController gc;
	PlayerController pc;

	public GameTests () {
		// The output is redirected and the best score is set to 7 before Start, so the activation
		// printed during start is captured and GameController reads that best score.
		System.Console.SetOut (output);
		PlayerPrefs.SetInt ("Player Score", 7);
		Program.Start ();
		game = GameObject.Find ("Game");
		player = GameObject.Find ("Player");
		gc = game.GetComponent<GameController> ();
		pc = player.GetComponent<PlayerController> ();
	}

	static void Run (float seconds) { Program.Run (seconds); }
	static void Press (string key) { Engine.Press (key); Run (1 / 60f); }
	/// <summary>
	/// Makes a loose trigger with a tag at a world position, not under any parent, for the next
	/// frame's overlap checks to find.
	/// </summary>
	static GameObject Piece (string tag, float x, float y = 0, float z = 0) {
		GameObject g = new GameObject (tag) { tag = tag };
		g.AddComponent<Collider> ().isTrigger = true;
		g.transform.position = new Vector3 (x, y, z);
		return g;
	}

	[Fact]
	public void StartWaitsInTheMenu () {
		Assert.Contains ("PlayGamesPlatform.Activate", output.ToString ());
		Assert.Equal (7, gc.BestScore);
		Assert.Equal (gc.playerSpeed, pc.PlayerSpeed);
		Assert.False (gc.GooglePlaySign);
		Assert.True (gc.GameOverB);
	}

	[Fact]
	public void PlayRunsThePlayer () {
		pc.CoinsCollected = 3;
		game.SendMessage ("StartGame");
		// StartGame resets coins and distance, and clears the game over flag.
		Assert.Equal ((false, 0, 0f), (gc.GameOverB, pc.CoinsCollected, pc.Distance));
		Run (1);
		// At a speed of 25, 60 frames of 1/60 s cover 25 units.
		Assert.Equal (25, pc.Distance, 1);
	}

	[Fact]
	public void RoadComesAndItsPiecesComeBackWithAnObject () {
		WorldGenerator world = game.GetComponent<WorldGenerator> ();
		Transform piece = world.RoadPieces [0].transform;
		game.SendMessage ("StartGame");
		float z = piece.position.z;
		Run (0.5f);
		// 30 frames at 25 units per second move the piece 12.5 units.
		Assert.Equal (z - 12.5f, piece.position.z, 2);
		Run (0.5f);
		// The piece starting at z 0 reaches -20.42 on frame 49, which is below -20. It jumps 100
		// ahead to 79.58, and the last 11 frames bring it to about 75.
		Assert.InRange (piece.position.z, 60, 80);
		Transform placed = piece.Cast<Transform> ().Single ();
		// The wrapped piece carries one placed object, and its tag and x match what LastPiece
		// records.
		Assert.Equal ((world.LastPiece.tag, world.LastPiece.transform.localPosition.x), (placed.tag, placed.localPosition.x));
		gc.GameOverB = true;
		Run (1 / 60f);
		Assert.Empty (piece);
	}

	[Fact]
	public void RoadAndBendsHoldWhileThePlayerStands () {
		Transform piece = game.GetComponent<WorldGenerator> ().RoadPieces [0].transform;
		pc.PlayerSpeed = 0;
		(float z, float spread) = (piece.position.z, Shader.floats ["_SPREAD"]);
		Run (0.5f);
		Assert.Equal ((z, spread), (piece.position.z, Shader.floats ["_SPREAD"]));
	}

	[Fact]
	public void ShuffleKeepsEveryEntryAndTheRoadRecordsWhatItPlaced () {
		int[] a = { 1, 2, 3, 4, 5 };
		Utils.Shuffle (ref a);
		Assert.Equal (new[] { 1, 2, 3, 4, 5 }, a.OrderBy (i => i));
		// At least one of 50 shuffles must leave the 1 first, which shows that entry 0 can stay
		// where it is. The chance of all 50 failing is (2/3)^50.
		Assert.Contains (Enumerable.Range (0, 50), _ => { int[] b = { 1, 2, 3 }; Utils.Shuffle (ref b); return b [0] == 1; });
		RoadObjects road = GameObject.Find ("Road").GetComponent<RoadObjects> ();
		WorldGenerator world = game.GetComponent<WorldGenerator> ();
		// Repeated 40 times: after reset and Generate, LastPiece must still be the list's entry 0,
		// and the newest child must copy its tag and x.
		for (int i = 0; i < 40; i++) {
			world.LastPiece = road.ObjectList [0];
			road.gameObject.BroadcastMessage ("reset");
			road.gameObject.BroadcastMessage ("Generate");
			Transform placed = road.transform.Cast<Transform> ().Last ();
			Assert.Same (road.ObjectList [0], world.LastPiece);
			Assert.Equal ((world.LastPiece.tag, world.LastPiece.transform.localPosition.x), (placed.tag, placed.localPosition.x));
		}
	}

	[Fact]
	public void SpaceSwapsTheHalves () {
		game.SendMessage ("StartGame");
		Press ("space");
		Assert.Equal ("rotateOnce", pc.PlayerAnimator.state);
		Assert.True (player.GetComponent<AudioSource> ().isPlaying);
		// Run applies the half positions after the press's frame, so Red is already at x 1.
		Assert.Equal (1, GameObject.Find ("Red").transform.localPosition.x);
		Run (1);
		Press ("space");
		Assert.Equal ("rotateTwice", pc.PlayerAnimator.state);
		Assert.Equal (-1, GameObject.Find ("Red").transform.localPosition.x);
	}

	[Fact]
	public void SwapIsIgnoredInTheMenuAndWithinJumpAirTime () {
		gc.MainMenu = true;
		Press ("space");
		// A press in the menu leaves the animator with no state at all.
		Assert.Null (pc.PlayerAnimator.state);
		gc.MainMenu = false;
		Press ("space");
		Run (0.5f);
		// This press comes 0.5 s after the first. The state stays "rotateOnce" and does not become
		// "rotateTwice", so the swap is dropped.
		Press ("space");
		Assert.Equal ("rotateOnce", pc.PlayerAnimator.state);
	}

	[Fact]
	public void ButtonsSteerBetweenLanesAndAJumpBlocksSwaps () {
		player.SendMessage ("moveLeft");
		Run (1 / 60f);
		// After one frame the player is on its way left, still between the lanes.
		Assert.InRange (player.transform.position.x, -2.4f, -0.1f);
		player.SendMessage ("moveLeft");
		Run (1);
		Assert.Equal (-2.5f, player.transform.position.x, 2);
		// From -2.5, three moves right would reach 5 if nothing stopped them. The player ends at
		// 2.5, so the lanes stop there.
		for (int i = 0; i < 3; i++) player.SendMessage ("moveRight");
		Run (1);
		Assert.Equal (2.5f, player.transform.position.x, 2);
		player.SendMessage ("PlayerJump");
		player.SendMessage ("SwapPlace");
		// A swap right after a jump leaves the state of the last lane move and plays no rotation.
		Assert.Equal ("player_right", pc.PlayerAnimator.state);
	}

	[Fact]
	public void PieceMeetingItsColourIsCollected () {
		// A red piece at x -1 lands on the Red half.
		GameObject piece = Piece ("ObstacleRed", -1);
		Run (1 / 60f);
		GameObject fx = GameObject.Find ("Red").GetComponent<CollisionCheck> ().CollectFX;
		Assert.Equal (1, pc.CoinsCollected);
		Assert.True (fx.activeSelf);
		Assert.True (GameObject.Find ("PlayerRig").GetComponent<AudioSource> ().isPlaying);
		// 18 frames later, both the piece and the collect effect are gone.
		Run (0.3f);
		Assert.False (piece);
		Assert.False (fx.activeSelf);
	}

	[Theory]
	[InlineData ("ObstacleBlue", -1, "Red", 0f)]
	[InlineData ("ObstacleRed", 1, "Blue", 1f)]
	public void PieceMeetingTheOtherHalfEndsTheRun (string tag, float x, string half, float red) {
		game.SendMessage ("StartGame");
		Piece (tag, x);
		Run (1 / 60f);
		GameObject fx = GameObject.Find (half).GetComponent<CollisionCheck> ().WrongFX;
		Assert.True (fx.activeSelf);
		Assert.Equal ((x, red), (fx.transform.position.x, fx.GetComponent<ParticleSystem> ().startColor.r));
		Assert.True (GameObject.Find ("PlayerRig").GetComponents<AudioSource> () [1].isPlaying);
		Assert.Equal ("WRONG COLOR!", gc.errorText.text);
		// 66 frames after the hit, the effect is off and the run has ended.
		Run (1.1f);
		Assert.False (fx.activeSelf);
		Assert.True (gc.GameOverB);
	}

	[Fact]
	public void MissedPieceEndsTheRun () {
		game.SendMessage ("StartGame");
		// A piece placed at z -3 sits inside MissCheck.
		GameObject piece = Piece ("ObstacleRed", 0, 0, -3);
		Run (3 / 60f);
		Assert.True (GameObject.Find ("MissCheck").GetComponent<AudioSource> ().isPlaying);
		Assert.Equal ("MISSED ONE!", gc.errorText.text);
		Assert.False (piece);
		Assert.Equal (0, pc.PlayerSpeed);
	}

	[Fact]
	public void GameOverSavesReportsAndShowsTheScores () {
		game.SendMessage ("StartGame");
		pc.CoinsCollected = 12;
		game.SendMessage ("GameOver");
		// 12 beats the starting best of 7, so it is saved, and only the 10 tier is reported.
		Assert.Equal (12, PlayerPrefs.GetInt ("Player Score"));
		Assert.Contains ("ReportProgress ACHIEVEMENT_10_ID 100", output.ToString ());
		Assert.Contains ("ReportScore 12 to LEADERBOARD_ID", output.ToString ());
		Assert.Contains ("CustomEvent gameOver Score=12", output.ToString ());
		Assert.Equal (0, pc.PlayerSpeed);
		Run (1);
		Assert.Equal ((true, false, "12", "12"), (gc.GameOverScreen.activeSelf, gc.IngameUI.activeSelf, gc.FinalScore.text, gc.PlayerBestScore.text));
	}

	[Theory]
	[InlineData (5, 7, "")]
	[InlineData (60, 60, "ACHIEVEMENT_10_ID 100; ACHIEVEMENT_50_ID 100")]
	[InlineData (1000, 1000, "ACHIEVEMENT_10_ID 100; ACHIEVEMENT_50_ID 100; ACHIEVEMENT_100_ID 100; ACHIEVEMENT_500_ID 100; ACHIEVEMENT_1000_ID 100")]
	public void OnlyANewBestIsSavedAndUnlocksItsTiers (int coins, int best, string achievements) {
		pc.CoinsCollected = coins;
		game.SendMessage ("GameOver");
		Assert.Equal (best, PlayerPrefs.GetInt ("Player Score"));
		// Substring(22) cuts "Social.ReportProgress " from each line, leaving the id and the
		// progress.
		Assert.Equal (achievements, string.Join ("; ", output.ToString ().Split ('\n').Where (l => l.StartsWith ("Social.ReportProgress ")).Select (l => l.Substring (22).Trim ())));
	}

	[Fact]
	public void RestartPlaysAgainAndEndGameLoadsAFreshMenu () {
		game.SendMessage ("StartGame");
		pc.CoinsCollected = 9;
		game.SendMessage ("GameOver");
		Run (1.1f);
		game.SendMessage ("RestartGame");
		Assert.Equal ((false, gc.playerSpeed, 0), (gc.GameOverB, pc.PlayerSpeed, pc.CoinsCollected));
		Assert.Equal ((false, true), (gc.GameOverScreen.activeSelf, gc.IngameUI.activeSelf));
		pc.CoinsCollected = 2;
		game.SendMessage ("EndGame");
		Assert.Equal ((0, 0f), (pc.CoinsCollected, pc.Distance));
		// Loads "Game" again. After one frame a new GameController is found, and it reads 9 as its
		// best score.
		game.SendMessage ("levelLoader");
		Run (1 / 60f);
		GameController fresh = GameObject.Find ("Game").GetComponent<GameController> ();
		Assert.NotSame (gc, fresh);
		Assert.Equal ((true, 9), (fresh.GameOverB, fresh.BestScore));
	}

	[Fact]
	public void PickupsWallAndRagdoll () {
		// The rock sits at z 0.5, so the hit effect's z shows which object it was placed on.
		GameObject coin = Piece ("Coin", 0), rock = Piece ("Destroyable", 0, 0, 0.5f), gas = Piece ("GasCanister", 0);
		Run (1 / 60f);
		// In one frame the coin adds 1 and the gas canister doubles the speed from 25 to 50.
		Assert.Equal ((1, 50f), (pc.CoinsCollected, pc.PlayerSpeed));
		Assert.False (coin || rock || gas);
		Assert.Equal (0.5f, GameObject.Find ("HitFX").transform.position.z);
		Assert.True (pc.speedlines.GetComponent<ParticleSystem> ().isPlaying);
		// Touching the wall turns both bones into physics bodies, and at least one of them is
		// thrown up or forward.
		new GameObject ("Wall") { tag = "wall" }.AddComponent<Collider> ();
		Run (1 / 60f);
		var bones = player.GetComponent<CrashTestDummyController> ().Children;
		Assert.Equal (2, bones.Count);
		Assert.All (bones, b => Assert.True (b.GetComponent<Collider> ().enabled && b.GetComponent<Rigidbody> ().useGravity));
		Assert.Contains (bones, b => b.GetComponent<Rigidbody> ().velocity.y + b.GetComponent<Rigidbody> ().velocity.z > 0);
		// Every message sent during this test found a receiver, so no output line says "no
		// receiver".
		Assert.DoesNotContain ("no receiver", output.ToString ());
	}

	[Fact]
	public void MoveFastDoublesTheSpeedOnceForOneSecond () {
		player.SendMessage ("MoveFast");
		player.SendMessage ("MoveFast");
		// Two calls give 50 rather than 100, so the doubling happens only once.
		Assert.Equal (50, pc.PlayerSpeed);
		Run (1.05f);
		Assert.Equal (25, pc.PlayerSpeed);
		Assert.False (pc.speedlines.GetComponent<ParticleSystem> ().isPlaying);
	}

	[Fact]
	public void MissileFliesAndDestroysWhatItMeets () {
		// The target is at the missile's x but 2 units ahead and 1 unit up. The second missile has
		// nothing to meet.
		GameObject missile = Piece ("Missile", 5), target = Piece ("Destroyable", 5, 1, 2), lone = Piece ("Missile", -5);
		missile.AddComponent<Missile> ().hitFX = player.GetComponent<PlayerCollisionCheck> ().hitFX;
		lone.AddComponent<Missile> ();
		Run (0.5f);
		Assert.False (target || missile);
		Assert.Equal (5, GameObject.Find ("HitFX").transform.position.x);
		// 30 frames carry the lone missile 6 units, which is 12 units per second.
		Assert.Equal (6, lone.transform.position.z, 1);
		Run (0.6f);
		Assert.False (lone);
	}

	[Fact]
	public void FinishedEffectsAreDestroyedOrDeactivated () {
		GameObject prefab = player.GetComponent<PlayerCollisionCheck> ().hitFX;
		// Three copies: an idle one that must be destroyed, one that must only be deactivated, and
		// a playing one that must be kept.
		GameObject done = GameObject.Instantiate (prefab), kept = GameObject.Instantiate (prefab), playing = GameObject.Instantiate (prefab);
		kept.GetComponent<CFX_AutoDestructShuriken> ().OnlyDeactivate = true;
		playing.GetComponent<ParticleSystem> ().Play ();
		Run (0.6f);
		Assert.False (done);
		Assert.True (kept && !kept.activeSelf);
		Assert.True (playing.activeSelf);
	}

	[Fact]
	public void BendControlCurvesTheWorldAndWalksTheColours () {
		Assert.Contains ("BEND_ON", Shader.keywords);
		Assert.Equal (100, Shader.floats ["_FOGEND"]);
		float spread = Shader.floats ["_SPREAD"];
		Run (0.5f);
		Assert.NotEqual (spread, Shader.floats ["_SPREAD"]);
		// The colour starts near the gradient's first key, where red is 1, and moves toward cyan,
		// where red is 0.
		Assert.InRange (Shader.colors ["_GAMECOLOR"].r, 0.9f, 0.999f);
		GameObject.Find ("Camera").SetActive (false);
		Assert.DoesNotContain ("BEND_ON", Shader.keywords);
		// Deactivating the camera clears the keyword and sets _SPREAD to 0.
		Assert.Equal (0, Shader.floats ["_SPREAD"]);
	}

	[Fact]
	public void FpsCounterShowsTheFrameTimeAndNeedsNoText () {
		// An FPSDisplay with no label must run without harm.
		new GameObject ("Bare").AddComponent<FPSDisplay> ();
		Run (2);
		// 1000 ms divided by 60 frames gives 16.7 ms.
		Assert.Equal ("16.7 ms (60 fps)", GameObject.Find ("FPS").GetComponent<Text> ().text);
	}

	[Fact]
	public void MusicBarsFollowTheLoudness () {
		RectTransform left = GameObject.Find ("LeftBar").GetComponent<RectTransform> (), right = GameObject.Find ("RightBar").GetComponent<RectTransform> ();
		Run (0.5f);
		// The blank clip is silent, so the bar's width drops to 0.
		Assert.Equal (0, right.sizeDelta.x);
		GameObject.Find ("Music").GetComponent<AudioSource> ().clip = Enumerable.Repeat (0.1f, 4410).ToArray ();
		Run (0.5f);
		// Replacing the clip with constant samples of 0.1 makes both bars about 70 wide.
		Assert.Equal (70, left.sizeDelta.x, 0);
		Assert.Equal (left.sizeDelta.x, right.sizeDelta.x);
	}

	[Fact]
	public void HelpTextPlaysEachTimeItIsShown () {
		Animator help = GameObject.Find ("HelpText").GetComponent<Animator> ();
		Assert.Equal ("helpText", help.state);
		help.Play ("idle");
		gc.IngameUI.SetActive (false);
		gc.IngameUI.SetActive (true);
		// Re-enabling the in-game UI restarts "helpText", even after the animator was set to
		// "idle".
		Assert.Equal ("helpText", help.state);
	}

	[Fact]
	public void LinksOpenTheStoreFacebookAndTheLeaderboard () {
		game.SendMessage ("openStore");
		game.SendMessage ("openFacebook");
		game.SendMessage ("openHighscores");
		// Each link message prints what it opens, and the highscores message prints the
		// leaderboard call.
		Assert.Contains ("OpenURL market://details?id=com.example.game", output.ToString ());
		Assert.Contains ("OpenURL https://m.facebook.com/examplegamepage", output.ToString ());
		Assert.Contains ("ShowLeaderboardUI LEADERBOARD_ID", output.ToString ());
	}

	[Fact]
	public void KeysSetGameOverOutsideTheMenuAndQuit () {
		Press ("w");
		// Start leaves the game over flag set. Outside the menu, "w" clears it and "q" sets it
		// again.
		Assert.False (gc.GameOverB);
		Press ("q");
		Assert.True (gc.GameOverB);
		gc.MainMenu = true;
		Press ("w");
		// In the menu, "w" changes nothing.
		Assert.True (gc.GameOverB);
		Press ("escape");
		Assert.True (Engine.quit);
	}
}
