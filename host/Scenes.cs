/*
 * The two scenes as blank placeholders: every object the scripts find by name, with the children
 * and components they look up, placed only where play needs it, and blank assets in the scripts'
 * public fields. GUI objects are placed in viewport units, world objects in world units.
 */
using UnityEngine;

/// <summary>
/// Register hands Engine.RegisterScene one builder for each scene name; BuildStart adds two
/// components to the start scene, and BuildGame fills the play scene in four passes: script holders
/// with their blank assets, then world objects, the HUD, and the menu bar with its sub-menus. Every
/// object comes from Obj, which names it, sets its parent, and places it by local position and
/// scale. Tex, Text and Box add a blank component on top of Obj, and Setting and Bonus build small
/// groups from those. A child's local offsets are multiplied by its parent's scale, so the numbers
/// below read as fractions of the parent's size.
/// </summary>
public static class Scenes
{
	/// <summary>
	/// Host.Main loads this scene first.
	/// </summary>
	public const string Start = "start";
	public const string Game = "beanboy_01";
	/// <summary>
	/// Analytics and GoogleAnalytics both take this value, so they report the same version.
	/// </summary>
	public const string AppVersion = "1.0.0";

	public static void Register()
	{
		Engine.RegisterScene(Start, BuildStart);
		Engine.RegisterScene(Game, BuildGame);
	}

	static void BuildStart()
	{
		// Only the start scene carries these two components.
		Obj("load").AddComponent<load>();
		Obj("AdmobAdListener").AddComponent<AdmobAdListener>();
	}

	static void BuildGame()
	{
		BuildScripts();
		BuildWorld();
		BuildHud();
		BuildMenu();
	}

	static void BuildScripts()
	{
		// Holds sound, music, game and debug on one object; Host's debug command finds the debug
		// component through the name __game.
		GameObject go = Obj("__game");
		sound s = go.AddComponent<sound>();
		// Each Clips call gives two clips, named with _00 and _01 appended, each 0.3 long.
		s.boings = Clips("boing", 2);
		s.flare_boings = Clips("flare_boing", 2);
		s.springs = Clips("spring", 2);
		s.whips = Clips("whip", 2);
		s.slaps = Clips("slap", 2);
		s.hardSteps = Clips("hardStep", 2);
		s.squishSteps = Clips("squishStep", 2);
		s.pokes = Clips("poke", 2);
		// Single clips get only a name and the length given here.
		s.rocket_blast_01 = Clip("rocket_blast_01", 1);
		s.rocket_blast_02 = Clip("rocket_blast_02", 1);
		s.rocket_exhaust = Clip("rocket_exhaust", 1);
		s.bubblePop = Clip("bubblePop", 0.3f);
		s.ledgeGrab = Clip("ledgeGrab", 0.3f);
		s.bell = Clip("bell", 0.5f);
		s.bellSpecial = Clip("bellSpecial", 1);
		s.whistle_loop = Clip("whistle_loop", 2);
		s.stretch_loop = Clip("stretch_loop", 2);
		s.wind_loop = Clip("wind_loop", 2);
		s.rocket_exhaust_loop_clip = Clip("rocket_exhaust_loop", 2);
		s.rocket_whistle_loop_clip = Clip("rocket_whistle_loop", 2);

		music m = go.AddComponent<music>();
		// Three tracks, track_00 to track_02, each 90 long.
		m.musicTracks = new track[3];
		for (int i = 0; i < m.musicTracks.Length; i++) {
			m.musicTracks[i] = new track { clip = Clip("track_0" + i, 90) };
		}

		game g = go.AddComponent<game>();
		g.fontNormal = new Font();
		g.fontDynamic = new Font();
		// Eight blank textures fill the spinner array.
		g.spinningWheel = new Texture2D[8];
		for (int i = 0; i < g.spinningWheel.Length; i++) {
			g.spinningWheel[i] = new Texture2D();
		}
		g.boxMaterial = new Material();
		g.swipeMaterial = new Material();
		g.boyTrailMaterial = new Material();
		go.AddComponent<debug>();

		GameObject a = Obj("__analytics");
		a.AddComponent<Analytics>().appVersion = AppVersion;
		GoogleAnalytics ga = a.AddComponent<GoogleAnalytics>();
		ga.propertyID = "UA-00000000-1";
		ga.bundleID = "com.example.climber";
		ga.appName = "Climber";
		ga.appVersion = AppVersion;

		// Each of these objects gets one component, with nothing set on it.
		Obj("__monetize").AddComponent<iaps>();
		Obj("SmartIAPListener").AddComponent<SmartIAPListener>();
		Obj("GoogleIABListener").AddComponent<GoogleIABListener>();
		Obj("SmartIAPAgent").AddComponent<SmartIAPAgent>();
	}

	static void BuildWorld()
	{
		// The camera sits at z 5.4587, turned half a turn about y, with a narrow field of view of
		// 15.
		GameObject cam = Obj("Camera", null, 0, 0.2f, 5.4587f);
		cam.transform.localEulerAngles = new Vector3(0, 180, 0);
		cam.AddComponent<Camera>().fieldOfView = 15;
		Obj("Camera_GUI").AddComponent<Camera>();

		// The camera is turned about y, so the left tower stands at +x; the inner walls are 0.8 apart.
		Box("tower_left", 0.45f, 50, 0.1f, 100);
		Box("tower_right", -0.45f, 50, 0.1f, 100);
		Obj("towerHeight", null, 0, 50);
		// satellites is a unit box, centred at y 20.
		Box("satellites", 0, 20, 1, 1);
		Obj("_BeanBoy_title", null, 0, 0.6f);
		Obj("fingerTip", null, 0.15f, 0.45f);

		// stepBox_root and stepBox both start at y -5; the mesh under the root is scaled 0.1 by
		// 0.04, and Obj copies 0.1 into z.
		GameObject root = Obj("stepBox_root", null, 0, -5);
		Obj("stepBox_mesh", root.transform, 0, 0, 0, 0.1f, 0.04f).AddComponent<SkinnedMeshRenderer>();
		Obj("stepBox_bone", root.transform);
		Obj("stepBox", null, 0, -5);

		GameObject boy = Obj("beanboy");
		Animation anim = boy.AddComponent<Animation>();
		// Each animation state gets a length: hop_in 1, tutorial 3 and squeeze 1.
		anim["hop_in"].length = 1;
		anim["tutorial"].length = 3;
		anim["squeeze"].length = 1;
		// Each of the seven idle states is 2 long.
		foreach (string idle in new[] { "idle", "idle_01", "idle_02", "idle_03", "idle_04", "idle_05", "idle_06" }) {
			anim[idle].length = 2;
		}
		// Each of the four poke states is 0.5 long.
		foreach (string poke in new[] { "poke_01", "poke_02", "poke_03", "poke_04" }) {
			anim[poke].length = 0.5f;
		}
		GameObject boyRoot = Obj("beanboyRoot", boy.transform);
		Obj("boybody", boyRoot.transform).AddComponent<SkinnedMeshRenderer>();
		Obj("eyebone", boyRoot.transform);
		// A bone of the body, a little below the collision centre (beanboy.radius up).
		Obj("bodybone", boy.transform, 0, beanboy.radius * 0.9f);
		Obj("leftArm", boy.transform).AddComponent<MeshRenderer>();
		Obj("rightArm", boy.transform).AddComponent<MeshRenderer>();
		Obj("leftSqueeze", boy.transform);
		Obj("rightSqueeze", boy.transform);
		Obj("arrow").AddComponent<MeshRenderer>().sharedMaterial = new Material();

		// Eleven particle emitters, each on a root object of its own at the origin.
		foreach (string pe in new[] { "particles", "starParticles", "starParticles2", "starSparkle", "starSparkle2", "starBurst",
			"starGrab", "boxBurst", "rocketParticles", "shootingStar", "shootingStarSparkle" }) {
			Obj(pe).AddComponent<ParticleEmitter>();
		}

		// The world text starts at y -100.
		GameObject text = Obj("_worldText_01", null, 0, -100);
		text.AddComponent<TextMesh>();
		text.AddComponent<MeshRenderer>();
	}

	static void BuildHud()
	{
		// Three anchors across the bottom edge, at viewport x 0, 1 and 0.5.
		Obj("_GUI_left", null, 0, 0);
		Obj("_GUI_right", null, 1, 0);
		Transform centre = Obj("_GUI_center", null, 0.5f, 0).transform;
		// The centre anchor has scale 1, so these texts sit at viewport x 0.5, 0 + 0.5.
		Text("_GUI_score", centre, 0, 0.88f);
		Text("_GUI_bestScore", centre, 0, 0.83f);

		// _GUI_stars sits at local x -1.5 under a star 0.05 wide, so 0.075 to its left: viewport x
		// 0.9 - 0.075 = 0.825.
		Transform star = Tex("_GUI_star", null, 0.9f, 0.95f, 0.05f, 0.035f).transform;
		Text("_GUI_stars", star, -1.5f, 0);
		Tex("grabbedStar", null, 0.5f, 0.5f, 0.03f, 0.02f);
		Tex("fingerStart", null, 0.5f, 0.5f, 0.1f, 0.1f);

		// The buttons hit-tested in play, each with a rect of its own.
		Bonus("_GUI_bonus_rocket", 0.9f, 0.55f);
		Bonus("_GUI_bonus_box", 0.9f, 0.42f);
		Bonus("_GUI_bonus_umbrella", 0.9f, 0.29f);
		// The rewarded-ads button is 0.16 by 0.1, at the left side of the screen, level with the
		// rocket button.
		Transform reward = Tex("_button_rewardAds", null, 0.1f, 0.55f, 0.16f, 0.1f).transform;
		Text("_button_rewardAds_text", reward, 0, 0);

		// One mockup is a full-width strip 0.08 high at the bottom; the other covers the whole
		// screen.
		Tex("_GUI_ad_mockup", null, 0.5f, 0.04f, 1, 0.08f);
		Tex("_GUI_ad_interstitial_mockup", null, 0.5f, 0.5f, 1, 1);

		// The spinner sits at local y -0.3 under a box 0.3 high, so at viewport y 0.5 - 0.09 =
		// 0.41.
		Transform message = Obj("_GUI_message", null, 0.5f, 0.5f).transform;
		Transform box = Tex("_GUI_message_box", message, 0, 0, 0.8f, 0.3f).transform;
		Text("_GUI_message_text", box, 0, 0);
		Tex("_GUI_message_spinner", box, 0, -0.3f, 0.1f, 0.2f);
	}

	static void BuildMenu()
	{
		// The bar follows _menuLocation near the top of the screen; sub-menus sit one screen to its
		// left and come to the centre as the bar slides right by one.
		Obj("_menuLocation", null, 0, 0.85f);
		// The bar has scale 1, so its buttons lie at viewport x 0.2, 0.4, 0.6 and 0.8.
		Transform bar = Obj("__menu", null, 0.5f, 0.95f).transform;
		Tex("_menu_settings", bar, -0.3f, 0, 0.16f, 0.06f);
		Transform help = Tex("_menu_help", bar, -0.1f, 0, 0.16f, 0.06f).transform;
		// The circle's offset is scaled by the help button, 0.16 by 0.06, so its centre lands at x
		// 0.4 + 0.064 = 0.464 and y 0.95 + 0.024 = 0.974.
		Transform circle = Tex("_menu_circle", help, 0.4f, 0.4f, 0.3f, 0.3f).transform;
		Tex("_menu_circle_tube", circle, 0, 0, 1, 1);
		Tex("_menu_info", bar, 0.1f, 0, 0.16f, 0.06f);
		Tex("_menu_score", bar, 0.3f, 0, 0.16f, 0.06f);
		Text("_menu_logo_text_root", bar, 0, -0.16f);
		Transform upgrade = Obj("_menu_upgrade_root", bar, 0, -0.08f).transform;
		Tex("_menu_circle", upgrade, 0, 0, 0.3f, 0.05f);

		// Each sub-menu sits at local -1, -0.45 under the bar, so at viewport x -0.5 and y 0.5,
		// off the left edge until the bar moves right by one.
		Transform settings = Obj("_subMenu_settings", bar, -1, -0.45f).transform;
		// The rows run from 0.3 down to -0.2 in steps of 0.1.
		Setting("_subMenu_settings_music", settings, 0.3f);
		Setting("_subMenu_settings_sound", settings, 0.2f);
		Setting("_subMenu_settings_analytics", settings, 0.1f);
		Setting("_subMenu_settings_ads", settings, 0);
		Setting("_subMenu_settings_restoreIAP", settings, -0.1f);
		Setting("_subMenu_settings_testIAP", settings, -0.2f);
		// Each sub-menu's back button sits at local y -0.35, so at viewport y 0.15.
		Tex("_subMenu_settings_back", settings, 0, -0.35f, 0.3f, 0.06f);

		Transform help2 = Obj("_subMenu_help", bar, -1, -0.45f).transform;
		Tex("_subMenu_help_back", help2, 0, -0.35f, 0.3f, 0.06f);
		Text("_subMenu_help_text1", help2, 0, 0.3f);
		Text("_subMenu_help_text2", help2, 0, 0.2f);
		Obj("_subMenu_help_", help2);

		Transform info = Obj("_subMenu_info", bar, -1, -0.45f).transform;
		Tex("_subMenu_info_twitter", info, 0, 0.1f, 0.4f, 0.06f);
		Tex("_subMenu_info_www", info, 0, -0.05f, 0.4f, 0.06f);
		Tex("_subMenu_info_back", info, 0, -0.35f, 0.3f, 0.06f);

		Transform score = Obj("_subMenu_score", bar, -1, -0.45f).transform;
		Tex("_subMenu_score_back", score, 0, -0.35f, 0.3f, 0.06f);
		Text("_subMenu_score_text", score, 0, 0.1f);
		Text("_subMenu_score_text1", score, 0, 0.15f);
		Text("_subMenu_score_text2", score, 0, 0);
		// The two loading textures sit at the right, level with text1 and text2.
		Tex("_subMenu_score_loading1", score, 0.35f, 0.15f, 0.05f, 0.03f);
		Tex("_subMenu_score_loading2", score, 0.35f, 0, 0.05f, 0.03f);
	}

	// A settings row: the row's rect, its circle and the check text (with a texture for the
	// spinner) on the circle.
	static void Setting(string name, Transform parent, float y)
	{
		// Each row is 0.5 by 0.07, centred on its sub-menu.
		Transform row = Tex(name, parent, 0, y, 0.5f, 0.07f).transform;
		// The circle and the check take Obj's defaults, offset 0 and scale 1, so both sit at the
		// row's centre.
		Transform circle = Obj("_subMenu_circle", row).transform;
		GameObject check = Obj("_subMenu_circleCheck", circle);
		check.AddComponent<GUIText>();
		check.AddComponent<GUITexture>();
	}

	static void Bonus(string name, float x, float y)
	{
		// Bonus buttons are 0.12 by 0.08, parented to nothing, so their positions are viewport
		// fractions.
		Transform b = Tex(name, null, x, y, 0.12f, 0.08f).transform;
		// The text's name ends in _amount, which bonus's constructor looks for to find its cost
		// text; at local y -0.6 it sits 0.048 below the button's centre.
		Text(name + "_amount", b, 0, -0.6f);
	}

	static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0, float z = 0, float sx = 1, float sy = 1)
	{
		var go = new GameObject(name);
		// The parent is set before the position, so the position is taken relative to the parent.
		go.transform.parent = parent;
		go.transform.localPosition = new Vector3(x, y, z);
		// z takes sx as well, so a Box of width 0.1 is also 0.1 deep.
		go.transform.localScale = new Vector3(sx, sy, sx);
		return go;
	}

	static GameObject Tex(string name, Transform parent, float x, float y, float w, float h)
	{
		GameObject go = Obj(name, parent, x, y, 0, w, h);
		// Resets the scale so z is 1 rather than the width Obj copied in.
		go.transform.localScale = new Vector3(w, h, 1);
		go.AddComponent<GUITexture>().texture = new Texture2D();
		return go;
	}

	static GameObject Text(string name, Transform parent, float x, float y)
	{
		GameObject go = Obj(name, parent, x, y);
		go.AddComponent<GUIText>().font = new Font();
		return go;
	}

	static GameObject Box(string name, float x, float y, float w, float h)
	{
		GameObject go = Obj(name, null, x, y, 0, w, h);
		go.AddComponent<MeshRenderer>().sharedMaterial = new Material();
		return go;
	}

	static AudioClip Clip(string name, float length)
	{
		return new AudioClip { name = name, length = length };
	}

	static AudioClip[] Clips(string name, int n)
	{
		var clips = new AudioClip[n];
		for (int i = 0; i < n; i++) {
			// With n of 2, the names end in _00 and _01.
			clips[i] = Clip(name + "_0" + i, 0.3f);
		}
		return clips;
	}
}
