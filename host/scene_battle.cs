// The host's builders for the battle scenes (back01 online, mission offline) and the tutorial (help). The planes' inspector
// values come from the plane table the game server serves (its columns are plane_net_data's fields).
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static partial class scenes
{
	/// <summary>
	/// Column order of a plane row: the value at index i goes to the field named by entry i on each
	/// component that has such a field, so every component picks out only its own columns.
	/// </summary>
	static readonly string[] stat_names = ("max_hp,machinegun,shootgun,sniper,plane_speed,plane_rot,plane_enegy_max,plane_enegy_speed,machinegun_damage,"
		+ "machinegun_coolspeed,shootgun_damage,shootgun_reload_max,sniper_damage,sniper_reload_max,plane_price,plane_type,plane_unlock,"
		+ "max_upangle,machinegun_overheat_max,machinegun_dis,shootgun_dis,sniper_dis").Split(',');
	/// <summary>
	/// Reads planes.txt, drops blank lines, trims each row (which also removes a trailing '\r') and
	/// appends five fixed values; a row of 17 columns thus gets max_upangle 60,
	/// machinegun_overheat_max 4, machinegun_dis 130, shootgun_dis 70 and sniper_dis 300.
	/// </summary>
	static string[][] table() { return build.data("planes.txt").text.Split('\n').Where(l => l.Trim() != "").Select(l => (l.Trim() + ",60,4,130,70,300").Split(',')).ToArray(); }

	/// <summary>
	/// Null components are skipped by the implicit bool check, which is how a plane without a
	/// shootgun_sys or sniper_sys passes those empty fields. Each value is parsed as an invariant
	/// float and converted to the field's type, so an int field such as machinegun takes "2" as 2.
	/// </summary>
	static void stats(string[] d, params Component[] cs)
	{
		foreach (Component c in cs.Where(c => c))
			for (int i = 0; i < stat_names.Length; i++)
			{
				var f = c.GetType().GetField(stat_names[i]);
				if (f != null) f.SetValue(c, Convert.ChangeType(float.Parse(d[i], CultureInfo.InvariantCulture), f.FieldType));
			}
	}

	static T weapon<T>(string name, GameObject p) where T : Component { return build.obj(name, p.transform, typeof(ParticleEmitter), typeof(AudioSource)).AddComponent<T>(); }
	static GameObject[] arts(string name, int n, Transform parent) { return Enumerable.Range(0, n).Select(i => build.art(name + i, parent)).ToArray(); }

	/// <summary>
	/// Builds one plane from a row; the id only names it, two digits wide (2 gives "plane02").
	/// plane_sys, plane_info and plane_netsyc are linked to one another here, ai_sys starts
	/// disabled, column 1 sets how many barrels the machine gun gets, and a "0" in column 2 or 3
	/// leaves shootgun_sys or sniper_sys null.
	/// </summary>
	static GameObject plane(int id, string[] d)
	{
		GameObject p = build.obj("plane" + id.ToString("00"), null, typeof(SphereCollider), typeof(Rigidbody), typeof(uLink.NetworkView));
		p.tag = "Player";
		p.GetComponent<SphereCollider>().radius = 2;
		plane_sys s = p.AddComponent<plane_sys>();
		plane_info pi = p.AddComponent<plane_info>();
		p.AddComponent<plane_manager>();
		ai_sys ai = p.AddComponent<ai_sys>();
		ai.enabled = false;
		plane_netsyc ns = p.AddComponent<plane_netsyc>();
		plane_net_data nd = p.AddComponent<plane_net_data>();
		nd.update_url = user_data.server_url + "update_plane.php";
		ns.plane_sys = pi.plane_sys = s;
		ns.plane_info = s.plane_info = pi;
		pi.ai_sys = ai;
		s.plane_body = build.obj("plane_body", p.transform, typeof(Renderer), typeof(AudioSource));
		s.plane_body.transform.localEulerAngles = new Vector3(80, 0, 0);
		s.machinegun_sys = build.guns("machinegun", p.transform, int.Parse(d[1])).AddComponent<machinegun_sys>();
		s.machinegun_sys.gameObject.AddComponent<AudioSource>();
		if (d[2] != "0")
		{
			s.shootgun_sys = weapon<shootgun_sys>("shootgun", p);
			s.shootgun_sys.shootgun_spark = build.art("shootgun_spark", s.shootgun_sys.transform);
		}
		if (d[3] != "0")
		{
			sniper_sys sn = s.sniper_sys = weapon<sniper_sys>("sniper", p);
			sn.sniper_fire_spark = build.art("sniper_fire_spark", sn.transform);
			sn.sniper_zidan = build.art("sniper_zidan", sn.transform);
			sn.sniper_zidan.AddComponent<sniper_sys>();
			sn.sniper_zidan.SetActive(false);
		}
		pi.explosion_small = build.obj("explosion_small", p.transform, typeof(ParticleEmitter));
		pi.smork_hurt = build.obj("smork_hurt", p.transform, typeof(ParticleEmitter));
		pi.smork_dead = build.obj("smork_dead", p.transform, typeof(ParticleEmitter), typeof(ParticleAnimator), typeof(AudioSource));
		pi.gun_hit_audio = new[] { new AudioClip { name = "gun_hit" } };
		// Runs last so that every weapon component already exists to take its columns.
		stats(d, s, pi, nd, s.machinegun_sys, s.shootgun_sys, s.sniper_sys);
		return p;
	}

	/// <summary>
	/// Order matters here: build.camera resets the button grid and becomes build.cam, so cam_ui,
	/// made second, is the camera in front of which fill(ui) lays out the HUD's buttons, at y
	/// -1000, away from the battle. Only the first camera is tagged MainCamera.
	/// </summary>
	static in_game_ui hud(GameObject player)
	{
		build.mask();
		cam_sys cs = build.camera("camera", new Vector3(0, 120, -420), true).gameObject.AddComponent<cam_sys>();
		cs.wind = build.obj("wind", cs.transform, typeof(ParticleEmitter));
		foreach (var f in typeof(cam_sys).GetFields().Where(f => f.FieldType == typeof(GameObject) && f.Name.EndsWith("button")))
			f.SetValue(cs, build.obj(f.Name, null, typeof(GUITexture)));
		// battle passes null, which leaves cam_sys without a player; help passes its plane.
		if (player)
		{
			cs.player = player;
			cs.plane_sys = player.GetComponent<plane_sys>();
			cs.ai_sys = player.GetComponent<ai_sys>();
		}
		build.explosions();
		build.camera("cam_ui", new Vector3(0, -1000, 0), false);
		in_game_ui ui = build.add<in_game_ui>("in_game");
		ui.mission_end_url = "mission_end.php";
		ui.fight_end_url = "fight_end.php";
		ui.button_all = build.art("button_all", ui.transform);
		ui.fight_button_all = build.art("fight_button_all", ui.transform);
		ui.background_music = build.obj("background_music", ui.transform, typeof(AudioSource));
		Transform info = (ui.info_all = build.art("info_all", ui.transform)).transform;
		ui.info_text_mesh = Enumerable.Range(0, 3).Select(i => build.text("info_text" + i, info)).ToArray();
		ui.info_killtype_01 = arts("killtype_01_", 3, info);
		ui.info_killtype_02 = arts("killtype_02_", 3, info);
		ui.info_killtype_03 = arts("killtype_03_", 3, info);
		ui.killtype_cache = new int[3];
		ui.team_green_mark_all = arts("team_green_mark", 8, ui.transform);
		ui.team_red_mark_all = arts("team_red_mark", 8, ui.transform);
		// Runs after the fields set above, since fill only supplies fields that are still null or
		// destroyed.
		build.fill(ui);
		// Each group "parent:child,child" moves the named fields' objects under the parent's
		// transform, keeping their world position; "score_bar:id_text,kill_text,dead_text" puts
		// three texts under score_bar. final_text_bar is both a child and a parent, so the nesting
		// goes two levels deep. Every field named must already be set, hence this runs after fill.
		foreach (string[] g in ("plane_state_all:enegy_enegy,machingun_enegy,shootgun_enegy,sniper_enegy,enegy_over,machinegun_over,sniper_over,shootgun_over;"
			+ "onevone_all:name_text01,name_text02,score_text01,score_text02;death_all:time_text;team_all:team_green_enegy,team_red_enegy;mission_all:mission_text;"
			+ "score_bar:id_text,kill_text,dead_text;final_bar_all:final_text_bar,exp_bar,rewards_bar,jinbi_bar;final_text_bar:final_text;exp_bar:exp_text;"
			+ "jinbi_bar:jinbi_text;button_all:button_quit,button_score,quit_time").Split(';').Select(g => g.Split(':')))
			foreach (string c in g[1].Split(',')) part(ui, c).parent = part(ui, g[0]);
		return ui;
	}

	static Transform part(in_game_ui ui, string field)
	{
		object o = typeof(in_game_ui).GetField(field).GetValue(ui);
		return o is GameObject g ? g.transform : ((Component)o).transform;
	}

	static GameObject mark(string name)
	{
		GameObject m = build.art(name);
		build.text("name", m.transform);
		return Engine.Prefab(m);
	}

	static void battle()
	{
		GameObject[] planes = table().Select((d, i) => Engine.Prefab(plane(i, d))).ToArray();
		score_manager sm = build.obj("score_manager", null, typeof(uLink.NetworkView)).AddComponent<score_manager>();
		sm.tag = "score_manager";
		sm.id_all = Enumerable.Repeat("", 8).ToArray();
		sm.grounp_name_all = Enumerable.Repeat("", 8).ToArray();
		sm.kill_all = new int[8];
		sm.dead_all = new int[8];
		Engine.Prefab(sm.gameObject);
		in_game_ui ui = hud(null);
		cam_sys cs = Camera.main.GetComponent<cam_sys>();
		mark_sys mk = cs.gameObject.AddComponent<mark_sys>();
		mk.cam_sys = cs;
		mk.target_point = mark("target_point");
		mk.player_target_point = mark("player_target_point");
		back_manager bm = build.add<back_manager>("back_manager");
		bm.mask_effect = ui.mask_effect;
		bm.back_all = Enumerable.Range(0, 3).Select(i =>
		{
			// Each battlefield gets a ground box 1000 wide and 10 high, centred 5 below it, so
			// that its top face lies level with the battlefield's origin.
			GameObject b = build.art("battlefield" + i), g = build.obj("ground", b.transform, typeof(BoxCollider));
			g.tag = "ground";
			g.transform.localPosition = new Vector3(0, -5, 0);
			g.GetComponent<BoxCollider>().size = new Vector3(1000, 10, 1000);
			return Engine.Prefab(b);
		}).ToArray();
		player_manager pm = build.add<player_manager>("player_manager");
		pm.download_url = "user_data.php";
		pm.cost_oil_url = "cost_oil.php";
		pm.born_pos = Enumerable.Range(0, 8).Select(i =>
		{
			Transform b = build.obj("born_pos" + i, null).transform;
			// Eight spawn points 45 degrees apart on a circle of radius 300 round the origin,
			// rising 5 each from a height of 100; i = 2 gives (-300, 110, 0). Each looks at the
			// centre at its own height, so it faces level.
			b.position = Quaternion.Euler(0, i * 45, 0) * new Vector3(0, 0, -300) + Vector3.up * (100 + i * 5);
			b.LookAt(new Vector3(0, b.position.y, 0));
			return b;
		}).ToArray();
		pm.grounp = new[] { build.obj("grounp00", null).transform, build.obj("grounp01", null).transform };
		pm.plane_prefab = planes;
		pm.score_manager = sm.gameObject;
		pm.cam_sys = cs;
		pm.in_game_ui = ui;
		pm.bianjie = build.art("bianjie", cs.transform).AddComponent<bianjie>();
	}

	static void help()
	{
		// The tutorial uses row 2 as plane02, placed 20 ahead of the camera's start at (0, 120,
		// -420). Its speed is set to 5 after stats so that it overrides the table, and hud(p) ties
		// the camera and the HUD to this plane.
		GameObject p = plane(2, table()[2]);
		p.transform.position = new Vector3(0, 120, -400);
		p.GetComponent<plane_sys>().plane_speed = 5;
		p.GetComponent<plane_info>().in_game_ui = hud(p);
		help_fight h = build.add<help_fight>("help_fight");
		h.player_con_id = new[] { 4, 7, 29, 38, 42, 47, 64 };
		h.help_asset = build.data("help_text.txt");
		h.help_pic = arts("help_pic", 21, h.transform);
		h.plane = p;
		Transform mask = (h.help_mask = build.art("help_mask", h.transform)).transform;
		h.help_text_mesh = build.text("help_text_mesh", mask);
		(h.next_button = build.button("next_button")).transform.parent = mask;
		// next_button was laid out in front of cam_ui and then reparented under help_mask, keeping
		// its world position; fill comes last so that it only adds what is still unset.
		build.fill(h);
	}
}
