// The host's part that Unity plays: it builds the scene of the level "Game" in code (no scene file is written),
// stands in for the art's "rotateOnce" / "rotateTwice" clips, runs the frames and reads typed commands.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Drives the game from the console. Main builds the level, then reads lines until input ends or
/// Engine.quit is set, and prints the game state after each line.
/// </summary>
public static class Program {

	public static void Main () {
		Start ();
		Show ();
		string line;
		// Each line is handled in one of three ways. A number is a length of time to run, so "2"
		// runs 120 frames. "Object.Message" sends Message to the object named Object, so
		// "Player.moveLeft" calls moveLeft on the Player. Anything else is a key, pressed for one
		// frame, such as "space".
		while (!Engine.quit && (line = Console.ReadLine ()) != null) {
			line = line.Trim ();
			string[] button = line.Split ('.');
			// The number test comes before the dot test. So "1.5", which also splits into two
			// parts on its dot, runs 1.5 seconds and is not sent as a message.
			if (float.TryParse (line, out float seconds)) Run (seconds);
			else if (button.Length == 2) {
				GameObject target = GameObject.Find (button [0]);
				if (target) target.SendMessage (button [1]);
				else Console.WriteLine ("no object " + button [0]);
			}
			else { Engine.Press (line); Run (1 / 60f); }
			// Once a key has set Engine.quit, the loop ends without printing the state again.
			if (!Engine.quit) Show ();
		}
	}

	// Registers and loads the level, and runs its first frame
	public static void Start () {
		// The level's builder is registered under "Game" before the load asks for that name.
		Engine.Levels ["Game"] = Scene.Build;
		Application.LoadLevelAsync ("Game");
		Run (1 / 60f);
	}

	/// <summary>
	/// Turns seconds into frames of 1/60 s, rounded. For example, 1.05 s gives 63 frames, 0.3 s
	/// gives 18 and 1/60 s gives one frame, while anything under 1/120 s rounds to zero frames.
	/// </summary>
	public static void Run (float seconds) {
		for (int i = 0; i < Math.Round (seconds * 60); i++) {
			Engine.Frame (1 / 60f);
			// After every frame, the Player animator's state is turned into the halves' positions.
			// "rotateOnce" puts Red at x 1 and Blue at -1, and "rotateTwice" puts them back at the
			// built -1 and 1. Any other state leaves them where they are.
			string played = GameObject.Find ("Player").GetComponent<Animator> ().state;
			if (played == "rotateOnce" || played == "rotateTwice") {
				float x = played == "rotateOnce" ? 1 : -1;
				GameObject.Find ("Red").transform.localPosition = new Vector3 (x, 0, 0);
				GameObject.Find ("Blue").transform.localPosition = new Vector3 (-x, 0, 0);
			}
		}
	}

	/// <summary>
	/// Prints one status line. Obstacles of both colours are sorted by z, nearest first. The final
	/// and best scores appear only while the game over screen is active.
	/// </summary>
	static void Show () {
		GameController gc = GameObject.Find ("Game").GetComponent<GameController> ();
		PlayerController pc = GameObject.Find ("Player").GetComponent<PlayerController> ();
		IEnumerable<string> ahead = GameObject.FindGameObjectsWithTag ("ObstacleRed").Concat (GameObject.FindGameObjectsWithTag ("ObstacleBlue"))
			.OrderBy (g => g.transform.position.z).Select (g => $"{g.tag} {g.transform.position.x:0.#} {g.transform.position.z:0.#}");
		Console.WriteLine ($"t={Time.time:0.00} coins={pc.CoinsCollected} distance={pc.Distance:0.#} speed={pc.PlayerSpeed}"
			+ $" red={(GameObject.Find ("Red").transform.localPosition.x < 0 ? "left" : "right")} ahead=[{string.Join ("; ", ahead)}]"
			+ $" GameOverB={gc.GameOverB} MainMenu={gc.MainMenu} error=\"{gc.errorText.text}\""
			+ (gc.GameOverScreen.activeSelf ? $" final={gc.FinalScore.text} best={gc.PlayerBestScore.text}" : ""));
	}
}

// The scene of the level "Game"; sizes are the stand-in's collider boxes.
public static class Scene {

	/// <summary>
	/// The position is local to the parent, because SetParent is called with false. y is always 0
	/// here.
	/// </summary>
	static GameObject Make (string name, GameObject parent = null, float x = 0, float z = 0) {
		GameObject g = new GameObject (name);
		if (parent) g.transform.SetParent (parent.transform, false);
		g.transform.localPosition = new Vector3 (x, 0, z);
		return g;
	}

	/// <summary>
	/// Halves, obstacles and the miss check are made triggers. The player and its bones get solid
	/// boxes.
	/// </summary>
	static void Box (GameObject g, bool trigger, float width = 1) {
		Collider c = g.AddComponent<Collider> ();
		c.isTrigger = trigger;
		c.size = new Vector3 (width, 1, 1);
	}

	/// <summary>
	/// Effects built inactive, such as CollectFX and WrongFX, are switched on by the code that
	/// plays them. The tests check this through activeSelf.
	/// </summary>
	static GameObject Effect (string name, GameObject parent, bool active) {
		GameObject g = Make (name, parent);
		g.AddComponent<ParticleSystem> ();
		g.SetActive (active);
		return g;
	}

	static Text Label (string name, GameObject parent) => Make (name, parent).AddComponent<Text> ();

	// a sound's clip is art: a blank placeholder of 0.1 s of silence
	static AudioSource Sound (GameObject g) {
		AudioSource s = g.AddComponent<AudioSource> ();
		s.clip = new float[4410];
		return s;
	}

	/// <summary>
	/// Wires every reference by assigning fields directly. The order is: the controllers on "Game",
	/// the player with its bones and halves, the miss check, the templates, the road, the camera,
	/// then the UI.
	/// </summary>
	public static void Build () {
		GameObject game = Make ("Game");
		GameController gc = game.AddComponent<GameController> ();
		WorldGenerator world = game.AddComponent<WorldGenerator> ();
		KeyboardController keys = game.AddComponent<KeyboardController> ();
		game.AddComponent<LoadLevel> ().leveltoload = "Game";

		GameObject player = Make ("Player");
		keys.playerController = player;
		PlayerController pc = player.AddComponent<PlayerController> ();
		pc.PlayerAnimator = player.AddComponent<Animator> ();
		pc.speedlines = Effect ("SpeedLines", player, true);
		Sound (player);
		Box (player, false);
		player.AddComponent<CrashTestDummyController> ().Collider = player;
		// y takes the values 2 and 3, so exactly two Ragdoll bones are made, which is the count
		// the ragdoll test expects.
		for (int y = 2; y <= 3; y++) {
			GameObject bone = Make ("Bone", player);
			bone.transform.localPosition = new Vector3 (0, y, 0);
			bone.tag = "Ragdoll";
			Box (bone, false);
			bone.AddComponent<Rigidbody> ();
		}
		GameObject rig = Make ("PlayerRig", player);
		// Each Sound call adds another AudioSource. PlayerRig therefore has two, and the tests
		// tell them apart by index: 0 for a collect and 1 for a wrong colour.
		Sound (rig);
		Sound (rig);
		foreach (string half in new[] { "Red", "Blue" }) {
			// Red sits at local x -1 and Blue at 1. Run moves them with localPosition when a swap
			// plays.
			GameObject h = Make (half, rig, half == "Red" ? -1 : 1);
			Box (h, true);
			CollisionCheck cc = h.AddComponent<CollisionCheck> ();
			cc.Red = half == "Red";
			cc.CollectFX = Effect ("CollectFX", h, false);
			cc.WrongFX = Effect ("WrongFX", h, false);
		}

		// Placed 3 units behind the player and 10 units wide, so a piece the player let pass runs
		// into it.
		GameObject miss = Make ("MissCheck", null, 0, -3);
		Box (miss, true, 10);
		Sound (miss);
		miss.AddComponent<CollisionMissCheck> ();

		GameObject prefabs = Make ("Prefabs");
		// Holds templates only: the hit effect and four obstacles. Keeping the parent inactive
		// keeps them out of the running scene.
		prefabs.SetActive (false);
		GameObject hit = Effect ("HitFX", prefabs, true);
		hit.AddComponent<CFX_AutoDestructShuriken> ();
		player.AddComponent<PlayerCollisionCheck> ().hitFX = hit;
		List<GameObject> obstacles = new List<GameObject> ();
		// Each colour gets an obstacle at x -1 and one at x 1, which are the two halves' x
		// positions.
		foreach (string tag in new[] { "ObstacleRed", "ObstacleBlue" })
			for (int x = -1; x <= 1; x += 2) {
				GameObject o = Make (tag, prefabs, x);
				o.tag = tag;
				Box (o, true);
				obstacles.Add (o);
			}
		world.RoadPieces = new GameObject[5];
		for (int i = 0; i < 5; i++) {
			// With the default PieceLength of 20, the five pieces start at z 0, 20, 40, 60 and 80.
			// All five share one array of obstacles.
			world.RoadPieces [i] = Make ("Road", null, 0, i * world.PieceLength);
			world.RoadPieces [i].AddComponent<RoadObjects> ().ObjectList = obstacles.ToArray ();
		}

		BendControl bend = Make ("Camera").AddComponent<BendControl> ();
		bend.player = player.transform;
		bend.BendAnimation = new[] {
			new BendControl.BendController { HorzBend = 0.0003f, VertBend = 0.0002f, zDistBend = 21 },
			new BendControl.BendController { HorzBend = -0.0002f, VertBend = 0.0001f, zDistBend = 19 },
			new BendControl.BendController { HorzBend = 0.0001f, VertBend = -0.0002f, zDistBend = 22 }
		};
		bend.GameGradientColor.colorKeys = new[] { new GradientColorKey (new Color (1, 0.1f, 0.1f, 1), 0), new GradientColorKey (new Color (0, 1, 1, 1), 1) };
		bend.FogColor = new Color (1, 1, 1, 1);
		// The tests read these fog distances back from the shader's globals, for example _FOGEND
		// as 100.
		bend.FogStart = 40;
		bend.FogEnd = 100;

		GameObject ui = Make ("UI");
		gc.IngameUI = Make ("IngameUI", ui);
		gc.IngameUI.AddComponent<FPSDisplay> ().fpscounter = Label ("FPS", gc.IngameUI);
		GameObject help = Make ("HelpText", gc.IngameUI);
		help.AddComponent<Animator> ();
		help.AddComponent<HelpText> ();
		gc.GameOverScreen = Make ("GameOverScreen", ui);
		gc.FinalScore = Label ("FinalScore", gc.GameOverScreen);
		gc.PlayerBestScore = Label ("PlayerBestScore", gc.GameOverScreen);
		// Starts hidden. Show prints the scores only once something turns this screen on.
		gc.GameOverScreen.SetActive (false);
		gc.ErrorPanel = Make ("ErrorPanel", ui);
		gc.ErrorPanel.AddComponent<Animator> ();
		gc.errorText = Label ("errorText", gc.ErrorPanel);
		GameObject music = Make ("Music", ui);
		GetVolume volume = music.AddComponent<GetVolume> ();
		AudioSource song = Sound (music);
		song.loop = true;
		// The music loops. Its two bars start 100 wide, and GetVolume resizes them from the
		// samples.
		song.Play ();
		volume.leftAudio = Make ("LeftBar", music);
		volume.rightAudio = Make ("RightBar", music);
		volume.leftAudio.AddComponent<RectTransform> ().sizeDelta = new Vector2 (100, 10);
		volume.rightAudio.AddComponent<RectTransform> ().sizeDelta = new Vector2 (100, 10);
	}
}
