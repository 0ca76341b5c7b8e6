// The host's part of Unity: builds the game's scene in code, one object for each script, with the values
// the editor would set. Art and sounds are blank placeholders.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Scene
{
	/// <summary>Builds the scene as Unity loads it: all objects made, then their Awakes.</summary>
	public static void Build()
	{
		var store = SA_Singleton<UM_InAppPurchaseManager>.Instance.InAppProducts;
		store.Add(new UM_InAppProduct(GameData.IAP_REMOVEADS_ID, "Remove Ads", "$1.99"));
		store.Add(new UM_InAppProduct(GameData.IAP_COIN1_ID, "Coin Pack S", "$0.99"));
		store.Add(new UM_InAppProduct(GameData.IAP_COIN2_ID, "Coin Pack M", "$2.99"));
		store.Add(new UM_InAppProduct(GameData.IAP_COIN3_ID, "Coin Pack L", "$4.99"));
		Host.Load(() => {
			new GameObject("GameController", typeof(GameController));

			GameObject ball = new GameObject("Ball", typeof(CircleCollider2D), typeof(AudioSource));
			ball.tag = "Player";
			GameObject core = Child(ball, "playerCore", typeof(PlayerCore), typeof(CircleCollider2D));
			core.GetComponent<CircleCollider2D>().isTrigger = true;
			core.GetComponent<CircleCollider2D>().radius = 0.3f;
			Player player = ball.AddComponent<Player>();
			player.playerCore = core;
			player.playerShell = Child(ball, "playerShell", typeof(SpriteRenderer));
			player.playerEffect = Child(ball, "playerEffect");
			player.playerHand = Child(ball, "playerHand", typeof(SpriteRenderer));
			player.playerTxt1 = Child(ball, "playerTxt1", typeof(TextMesh));
			player.playerTxt2 = Child(ball, "playerTxt2", typeof(TextMesh));
			player.soundHit = new AudioClip { name = "hit" };
			player.soundLost = new AudioClip { name = "lost" };
			player.soundShield = new AudioClip { name = "shield" };
			player.soundCoin = new AudioClip { name = "coin" };

			GameObject cam = new GameObject("Main Camera", typeof(Camera));
			cam.tag = "MainCamera";
			cam.transform.position = new Vector3(0, 0, -10);
			cam.GetComponent<Camera>().orthographicSize = 6;
			CameraFollower follower = cam.AddComponent<CameraFollower>();
			follower.target = ball;
			follower.gradient = Child(cam, "gradient", typeof(SpriteRenderer));

			new GameObject("BgMusic", typeof(AudioSource), typeof(BgMusic));

			GameObject generator = new GameObject("LevelGenerator");
			LevelGenerator levels = generator.AddComponent<LevelGenerator>();
			levels.levelItems = new[] {
				Piece("LevelStart", 6),
				Piece("Level1", 8, coins: 2),
				Piece("Level2", 8, coins: 2, obstacle: 1.0f),
				Piece("Level3", 8, coins: 1, obstacle: -1.0f, moving: true),
				Piece("Level4", 8, coins: 2, obstacle: 1.0f, rotating: true, hole: -1.0f),
				Piece("Level5", 8, coins: 3, hole: 1.0f),
			};
			levels.levelItemsExtra = new[] { Piece("LevelExtra", 8, coins: 1) };
			GameObject explosion = new GameObject("PlayerExplosion");
			explosion.SetActive(false);
			explosion.AddComponent<ParticleSystem>();
			explosion.AddComponent<PlayerExplosion>();
			levels.playerExplosion = explosion;

			GameObject unityAds = new GameObject("UnityAds", typeof(UnityAds));
			Panel<HomePanel>(unityAds);
			Panel<GamePanel>(unityAds);
			Panel<ResultPanel>(unityAds);
			Panel<ShopPanel>(unityAds);
			Panel<Shop2Panel>(unityAds);
			Panel<BonusPanel>(unityAds);
			Panel<ExitPanel>(unityAds);

			new GameObject("GoogleAds", typeof(GoogleAds));
			new GameObject("UnityAnalytics", typeof(UnityAnalyticsIntegration));
			GameObject fps = new GameObject("FPSCounter", typeof(RectTransform), typeof(Text));
			fps.AddComponent<FPSCounter>().FPSText = fps.GetComponent<Text>();
			new GameObject("TextCache", typeof(RectTransform), typeof(Text), typeof(TextCache));
		});
	}

	static GameObject Child(GameObject parent, string name, params Type[] types)
	{
		GameObject go = new GameObject(name, types);
		go.transform.parent = parent.transform;
		go.transform.localPosition = Vector3.zero;
		return go;
	}

	/// <summary>
	/// A level piece prefab, kept inactive as an asset: a floor the ball can follow straight up at x = 0,
	/// coins on the line, and obstacles or a hole beside it.
	/// </summary>
	static GameObject Piece(string name, float height, int coins = 0, float obstacle = 0, bool moving = false, bool rotating = false, float hole = 0)
	{
		GameObject piece = new GameObject(name);
		piece.SetActive(false);
		piece.AddComponent<LevelItem>().levelName = name;
		Trigger(piece, "floor", "LevelFloor", 0, 0, 3, height, true);
		for (int i = 0; i < coins; i++)
			Trigger(piece, "coin", "LevelCoin", 0, height * (i + 1) / (coins + 1), 0.5f, 0.5f).AddComponent<LevelCoin>();
		if (obstacle != 0)
		{
			GameObject o = Trigger(piece, "obstacle", "LevelObstacle", obstacle, height / 2, 0.4f, 0.4f);
			LevelObject lo = o.AddComponent<LevelObject>();
			lo.moving = moving;
			lo.movingRange = 0.2f;
			lo.rotating = rotating;
		}
		if (hole != 0) Trigger(piece, "hole", "LevelEmpty", hole, height / 3, 0.6f, 0.6f);
		return piece;
	}

	static GameObject Trigger(GameObject piece, string name, string tag, float x, float y, float w, float h, bool fromBottom = false)
	{
		GameObject go = Child(piece, name, typeof(BoxCollider2D), typeof(SpriteRenderer));
		go.tag = tag;
		go.transform.localPosition = new Vector3(x, y, 0);
		BoxCollider2D box = go.GetComponent<BoxCollider2D>();
		box.isTrigger = true;
		box.size = new Vector2(w, h);
		if (fromBottom) box.offset = new Vector2(0, h / 2);
		return go;
	}

	/// <summary>
	/// A panel with one UI object for each of its public UI fields, named by the field. A GameObject or
	/// RectTransform field named ...Panel holds the fields declared after it.
	/// </summary>
	static void Panel<T>(GameObject unityAds) where T : MonoBehaviour
	{
		GameObject root = new GameObject(typeof(T).Name, typeof(RectTransform), typeof(AudioSource));
		GameObject holder = root;
		T panel = root.AddComponent<T>();
		foreach (FieldInfo f in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			if (f.Name == "unityAdsGO") { f.SetValue(panel, unityAds); continue; }
			if (!typeof(Component).IsAssignableFrom(f.FieldType) && f.FieldType != typeof(GameObject)) continue;
			bool isHolder = f.Name.EndsWith("Panel");
			GameObject go = Child(isHolder ? root : holder, f.Name, typeof(RectTransform));
			if (isHolder) holder = go;
			f.SetValue(panel, f.FieldType == typeof(GameObject) ? go : f.FieldType == typeof(RectTransform) ? go.transform : go.AddComponent(f.FieldType));
		}
	}

	/// <summary>The field-named UI object of that name ("field" or "Panel.field"), one that can be clicked first.</summary>
	public static T Find<T>(string name) where T : Component
	{
		string[] parts = name.Split('.');
		return Host.Objects.Where(g => g.name == parts.Last() && (parts.Length == 1 || Panel(g) == parts[0]))
			.Select(g => g.GetComponent<T>()).Where(c => c != null)
			.OrderByDescending(c => c.gameObject.activeInHierarchy && (!(c is Selectable s) || s.enabled && s.interactable)).FirstOrDefault();
	}

	static string Panel(GameObject g)
	{
		Transform t = g.transform;
		while (t.parent != null) t = t.parent;
		return t.gameObject.name;
	}

	static float fingerX, fingerY;

	/// <summary>Finger 0 pressed at a screen position, for one frame.</summary>
	public static void Press(float x, float y)
	{
		EasyTouch.Press(0, fingerX = x, fingerY = y);
		Host.Step(1f / 60);
	}

	/// <summary>Finger 0 slides to its new place over a fifth of a second, as a hand would.</summary>
	public static void Glide(float x, float y)
	{
		for (int i = 1; i <= 12; i++)
		{
			EasyTouch.Move(0, fingerX + (x - fingerX) * i / 12, fingerY + (y - fingerY) * i / 12);
			Host.Step(1f / 60);
		}
		fingerX = x;
		fingerY = y;
	}

	/// <summary>What show draws, by object name or tag: the ball's core is shown only while the ball is whole.</summary>
	static readonly Dictionary<string, string> Drawn = new Dictionary<string, string> {
		{ "playerCore", "ball" }, { "playerHand", "tutorial hand" }, { "LevelCoin", "coin" }, { "LevelObstacle", "obstacle" }, { "LevelEmpty", "hole" } };

	/// <summary>
	/// Every visible Text with its text; the ball, the tutorial hand and each coin, obstacle and hole in the
	/// camera's view at their screen places (720 x 1280, y up); each visible toggle; then the saved coins,
	/// best score and level.
	/// </summary>
	public static string Screen()
	{
		var lines = Host.Objects.Where(g => g.activeInHierarchy && g.name != "TextCache")
			.Select(g => g.GetComponent<Text>()).Where(t => t != null && t.enabled && t.text != "")
			.Select(t => Panel(t.gameObject) + "." + t.gameObject.name + ": " + t.text).ToList();
		Camera cam = Camera.main;
		float unit = cam.orthographicSize * 2 / UnityEngine.Screen.height;
		Vector3 centre = new Vector3(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f);
		lines.AddRange(Host.Objects.Where(g => g.activeInHierarchy && (Drawn.ContainsKey(g.name) || Drawn.ContainsKey(g.tag)))
			.Select(g => new { g, at = (g.transform.position - cam.transform.position) / unit + centre })
			.Where(p => p.at.x >= 0 && p.at.x <= centre.x * 2 && p.at.y >= 0 && p.at.y <= centre.y * 2)
			.OrderBy(p => p.at.y).Select(p => (Drawn.GetValueOrDefault(p.g.name) ?? Drawn[p.g.tag]) + " at " + Math.Round(p.at.x) + " " + Math.Round(p.at.y)));
		lines.AddRange(Host.Objects.Where(g => g.activeInHierarchy).Select(g => g.GetComponent<Toggle>()).Where(t => t != null && t.enabled)
			.Select(t => Panel(t.gameObject) + "." + t.gameObject.name + ": " + (t.isOn ? "on" : "off")));
		GameData data = GameData.Instance;
		lines.Add("coins " + data.GetTotalCoin() + ", best score " + data.GetBestScore() + ", level " + data.GetLevel());
		return string.Join(Environment.NewLine, lines);
	}
}
