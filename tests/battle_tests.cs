using System.Linq;
using UnityEngine;
using Xunit;

public class battle_tests : game
{
	/// <summary>
	/// The plane is granted on the server object directly, not through unlock.php, so no price or
	/// experience check applies; all_plane_data is filled from the server's planes table, one
	/// comma-joined row per plane.
	/// </summary>
	static player_manager mission(string user, int plane, params string[] enemies)
	{
		game_server.user u = sign_in(user);
		u.owned.Add(plane);
		u.cur_plane = plane;
		user_data.game_type = "mission";
		user_data.cur_mission_enemy = enemies;
		user_data.cur_mission_star = 1;
		user_data.all_plane_data = server.planes.Select(p => string.Join(",", p)).ToArray();
		load("mission");
		run(5);
		return find<player_manager>("player_manager");
	}

	/// <summary>
	/// Puts the first enemy dis units straight ahead of the own plane and stops it, so shots along
	/// the own forward axis reach it after a known distance.
	/// </summary>
	static plane_info ahead(player_manager pm, float dis)
	{
		GameObject me = pm.plane_clone, foe = pm.enemy_all[0];
		foe.transform.position = me.transform.position + me.transform.forward * dis;
		foe.GetComponent<plane_sys>().plane_speed = 0;
		return foe.GetComponent<plane_info>();
	}

	static in_game_ui ui { get { return find<in_game_ui>("in_game"); } }
	static string info { get { return ui.info_text_mesh[0].text; } }

	[Fact]
	public void tutorial_pages_wait_for_each_action_and_the_last_page_goes_to_login()
	{
		load("help");
		run(1.1f);
		TextMesh page = find<TextMesh>("help_text_mesh");
		Assert.StartsWith("Welcome", page.text);
		// Each entry is a page id, a colon, then that page's input split by semicolons; pages not
		// listed only need the next button.
		string[] act = { "4:touch 200 300 began;touch 260 360 moved;touch 260 360 ended", "7:touch 500 500 began;touch 500 500 ended",
			"29:touch 900 50 began;touch 900 50 ended", "38:touch 900 150 began;touch 900 150 ended", "42:touch 900 50 began;touch 900 50 ended",
			"47:touch 800 50 began;touch 800 50 ended", "64:press space;release space;press space;release space" };
		for (int id = 1; id < 84; id++)
		{
			command("click next_button");
			run(0.1f);
			string a = act.FirstOrDefault(x => x.StartsWith(id + ":"));
			if (a != null)
			{
				// A page with an action keeps help_mask hidden until the action is done; pages 4
				// and 7 are given 5.6 s afterwards, the others 0.6 s.
				run(1);
				Assert.False(GameObject.Find("help_mask"));
				foreach (string c in a.Substring(a.IndexOf(':') + 1).Split(';')) { command(c); run(0.05f); }
				run(id == 4 || id == 7 ? 5.6f : 0.6f);
			}
			Assert.True(GameObject.Find("help_mask"), "page " + id);
			Assert.Equal(id, help_fight.help_text_id);
			if (id == 4) Assert.Equal(45, page.text.IndexOf("-\n"));
		}
		command("click next_button");
		run(2);
		Assert.Equal(1, PlayerPrefs.GetInt("help"));
		Assert.Equal("loading", level);
		Assert.Equal("login", loading.levelname);
	}

	[Fact]
	public void a_mission_brings_the_own_plane_then_forty_percent_of_the_enemies_then_the_rest_and_charges_fuel()
	{
		load("mission");
		run(2.5f);
		Assert.Equal("FAILED TO DOWNLOAD DATA!", info);
		sign_in("start");
		run(3);
		command("click button_mission0");
		run(3.6f);
		Assert.Equal("mission", level);
		run(5);
		player_manager pm = find<player_manager>("player_manager");
		Assert.Equal("grounp00", pm.plane_clone.transform.parent.name);
		Assert.True(GameObject.FindWithTag("score_manager"));
		// Only one enemy is alive at first; after it is destroyed, two live ones are expected
		// within 9.5 s, the one at index 2 in grounp01.
		Assert.Single(pm.enemy_all.Where(e => e));
		Object.Destroy(pm.enemy_all[0]);
		run(9.5f);
		Assert.Equal(2, pm.enemy_all.Count(e => e));
		Assert.Equal("grounp01", pm.enemy_all[2].transform.parent.name);
		// A new server user starts with 100 fuel and cost_oil.php takes 2, so 98 means exactly one
		// charge.
		Assert.Equal(98, server.users["start"].fuel);
	}

	[Fact]
	public void plane_setup_takes_the_stats_from_the_data_cuts_the_computer_pilots_hp_and_enters_the_scores()
	{
		player_manager pm = mission("setup", 2, "5");
		plane_sys me = pm.plane_clone.GetComponent<plane_sys>();
		Assert.Equal(22, me.plane_speed);
		Assert.Equal(122, me.plane_info.max_hp);
		Assert.Equal(34, me.sniper_sys.sniper_damage);
		Assert.Equal(2.1f, me.shootgun_sys.shootgun_reload_max);
		plane_info com = pm.enemy_all[0].GetComponent<plane_info>();
		Assert.Equal("COM", com.player_name);
		// The computer pilot gets 35 percent of the hp, cut to an int: 156 * 0.35 = 54.6 gives 54.
		Assert.Equal((int)(156 * 0.35f), com.max_hp);
		Assert.True(com.ai_sys.enabled);
		score_manager sm = GameObject.FindWithTag("score_manager").GetComponent<score_manager>();
		Assert.Equal(new[] { "setup", "" }, sm.id_all.Take(2));
		Assert.Equal("grounp00", sm.grounp_name_all[0]);
	}

	[Fact]
	public void flight_steers_climbs_to_the_limit_dodges_and_boosts_until_the_energy_locks()
	{
		plane_sys me = mission("fly", 2, "0").plane_clone.GetComponent<plane_sys>();
		float y = me.transform.eulerAngles.y;
		command("press right");
		run(1);
		command("release right");
		// Adding 540, taking % 360 and subtracting 180 brings the yaw change into -180 to 180
		// across the wrap: from 350 to 30 gives (30 - 350 + 540) % 360 - 180 = 40.
		Assert.InRange((me.transform.eulerAngles.y - y + 540) % 360 - 180, 20, 80);
		command("press up");
		run(3);
		command("release up");
		// An x angle of 300 is a 60 degree nose-up pitch, the max_upangle the stats test reads for
		// plane 2.
		Assert.Equal(300, me.transform.eulerAngles.x, 1);
		command("press space"); run(0.05f); command("release space"); run(0.05f); command("press space"); run(0.05f); command("release space");
		Assert.True(me.yanjingshe_time > 0);
		Assert.Equal(1.5f, me.plane_enegy, 1);
		run(1.5f);
		command("press space");
		run(1);
		Assert.True(me.plane_addspeed > 5);
		run(6);
		Assert.True(me.plane_out_enegy);
		command("release space");
		run(6);
		Assert.False(me.plane_out_enegy);
	}

	[Fact]
	public void machine_gun_hits_after_the_bullets_travel_overheats_and_cools()
	{
		player_manager pm = mission("gun", 2, "0");
		plane_info foe = ahead(pm, 60);
		machinegun_sys mg = pm.plane_clone.GetComponent<plane_sys>().machinegun_sys;
		command("press j");
		run(0.1f);
		// No damage after 0.1 s though the target is 60 ahead, since bullets travel before they
		// hit; by 0.3 s they have.
		Assert.Equal(foe.max_hp, foe.plane_hp);
		run(0.2f);
		Assert.True(foe.plane_hp < foe.max_hp);
		run(5);
		Assert.True(mg.machinegun_overheat);
		Assert.False(mg.weapon_fire[0].particleEmitter.emit);
		command("release j");
		run(4);
		Assert.False(mg.machinegun_overheat);
	}

	[Fact]
	public void shotgun_fires_25_pellets_then_reloads()
	{
		player_manager pm = mission("shot", 2, "0");
		plane_info foe = ahead(pm, 20);
		shootgun_sys sg = pm.plane_clone.GetComponent<plane_sys>().shootgun_sys;
		command("press l");
		run(0.3f);
		int lost = foe.max_hp - foe.plane_hp;
		Assert.True(lost > 0 && lost % 4 == 0);
		Assert.Equal(1, sg.particleEmitter.emitted);
		command("release l");
		// A second press during the reload emits nothing more; the 0.3 + 1 + 1.2 = 2.5 s run in
		// all exceeds the 2.1 s reload the setup test reads.
		command("press l");
		run(1);
		Assert.Equal(1, sg.particleEmitter.emitted);
		command("release l");
		run(1.2f);
		Assert.True(sg.shootgun_reload <= 0);
	}

	[Fact]
	public void sniper_mode_zooms_and_the_shot_flies_hits_and_reloads()
	{
		player_manager pm = mission("snipe", 2, "0");
		plane_info foe = ahead(pm, 100);
		cam_sys cam = Camera.main.GetComponent<cam_sys>();
		command("press k");
		run(1);
		Assert.True(cam.sniper_mode);
		Assert.InRange(Camera.main.fieldOfView, 29, 35);
		command("press l");
		run(0.05f);
		Assert.False(cam.sniper_mode);
		Assert.True(GameObject.Find("sniper_zidan(Clone)"));
		// The shot flies, so the target keeps full hp until it arrives and then loses 34, plane
		// 2's sniper_damage.
		Assert.Equal(foe.max_hp, foe.plane_hp);
		run(0.3f);
		Assert.Equal(foe.max_hp - 34, foe.plane_hp);
		Assert.InRange(pm.plane_clone.GetComponent<plane_sys>().sniper_sys.sniper_reload, 2.5f, 3);
		run(2);
		Assert.False(GameObject.Find("sniper_zidan(Clone)"));
		// a plane without a sniper: a touch on the sniper button's place is no error
		mission("snipe1", 1, "0");
		// Console.Error is redirected to catch anything the touch logs, and restored before the
		// check so a failing assert leaves it intact.
		System.IO.TextWriter stderr = System.Console.Error;
		System.IO.StringWriter errors = new System.IO.StringWriter();
		System.Console.SetError(errors);
		command("touch 900 150 began");
		run(0.1f);
		command("touch 900 150 ended");
		run(0.1f);
		System.Console.SetError(stderr);
		Assert.Equal("", errors.ToString());
	}

	[Fact]
	public void damage_smokes_out_of_bounds_and_ground_hurt_a_kill_is_fed_marked_exploded_removed_and_wins_the_mission()
	{
		player_manager pm = mission("death", 2, "0");
		plane_info me = pm.plane_clone.GetComponent<plane_info>(), foe = pm.enemy_all[0].GetComponent<plane_info>();
		me.transform.position = new Vector3(600, 100, 0);
		// At x = 600 the plane is out of bounds: a warning and 7 hp lost in 0.25 s; at a height of
		// 1 a further 24 hp are lost near the ground.
		run(0.25f);
		Assert.Equal("GO BACK TO BATTLEFIELD!", info);
		Assert.Equal(me.max_hp - 7, me.plane_hp);
		me.transform.position = new Vector3(0, 1, 0);
		run(0.05f);
		Assert.Equal(me.max_hp - 7 - 24, me.plane_hp);
		me.transform.position = new Vector3(0, 100, 0);
		// Losing two thirds of max hp sets the damage smoke to 10; the kill after it passes kill
		// type 2, so info_killtype_01[2] shows.
		foe.gotdamage(foe.max_hp * 2 / 3, "death", 1);
		run(0.25f);
		Assert.Equal(10, foe.smork_hurt.particleEmitter.minEmission);
		foe.gotdamage(foe.max_hp, "death", 2);
		run(0.25f);
		Assert.Equal("death KILLED COM with ", info);
		Assert.True(ui.info_killtype_01[2].activeSelf);
		Assert.Equal(1, ui.kill_mark_all.transform.childCount);
		Assert.True(foe.plane_sys.crash);
		Assert.True(GameObject.Find("explosion_big(Clone)"));
		run(5);
		Assert.False(foe);
		Assert.Equal("YOU WIN !", ui.final_text.text);
		// 300 coins above the 5000 a new server user starts with.
		Assert.Equal(5300, server.users["death"].coins);
		me.gotdamage(me.max_hp * 2, "COM", 1);
		run(0.25f);
		Assert.Equal(0, ui.kill_mark_all.transform.childCount);
	}

	[Fact]
	public void computer_pilots_chase_fire_when_aimed_run_away_when_hit_climb_near_ground_and_dive_when_high()
	{
		player_manager pm = mission("ai", 0, "2");
		plane_info me = pm.plane_clone.GetComponent<plane_info>();
		ai_sys ai = pm.enemy_all[0].GetComponent<ai_sys>();
		Assert.Equal(me.gameObject, ai.enemy);
		// Placed 40 behind the own plane on the same heading, attack is expected to deal at least
		// 34 within 0.5 s.
		ai.transform.position = me.transform.position - me.transform.forward * 40;
		ai.transform.rotation = me.transform.rotation;
		ai.attack();
		run(0.5f);
		Assert.True(me.plane_hp <= me.max_hp - 34);
		ai.GetComponent<plane_info>().gotdamage(1, "ai", 0);
		Assert.Equal(2, ai.next_runaway);
		ai.transform.position = new Vector3(0, 20, 0);
		// An euler x of 60 points the nose down; low at 20, no_crash is expected to pick action 2
		// and steer up, while level at 400, ai picks action 3 and steers down.
		ai.transform.rotation = Quaternion.Euler(60, 0, 0);
		ai.no_crash();
		Assert.Equal(2, ai.action);
		Assert.True(ai.move_dir.y >= 0.2f);
		ai.transform.position = new Vector3(0, 400, 0);
		ai.transform.rotation = Quaternion.identity;
		ai.ai();
		Assert.Equal(3, ai.action);
		Assert.True(ai.move_dir.y <= -0.2f);
	}

	[Fact]
	public void the_hud_shows_bars_the_mission_count_a_kill_feed_cleared_after_5_s_the_scoreboard_and_quit_after_60_s()
	{
		player_manager pm = mission("hud", 2, "0");
		Object.Destroy(pm.enemy_all[0]);
		pm.plane_clone.GetComponent<plane_sys>().plane_speed = 0;
		Assert.True(ui.mission_all.activeSelf);
		Assert.False(ui.onevone_all.activeSelf);
		Assert.Equal("MISSION: 0 / 1", ui.mission_text.text);
		Assert.True(ui.plane_state_all.activeSelf);
		command("press j");
		run(1);
		command("release j");
		Assert.True(ui.machingun_enegy.transform.localScale.x < 0.9f);
		ui.update_info_bar("A KILLED B with ", 1);
		Assert.True(ui.info_killtype_01[1].activeSelf);
		run(5.5f);
		Assert.Equal("", info);
		command("press i");
		run(0.05f);
		Assert.True(ui.score_bar.activeSelf);
		Assert.Contains("hud", ui.id_text.text);
		command("release i");
		run(0.05f);
		Assert.False(ui.score_bar.activeSelf);
		// 5 + 1 + 5.5 + 0.05 + 0.05 = 11.6 s have run since the load, so a 60 s countdown shows
		// 48; the quit button is absent until it ends.
		Assert.Equal("48", ui.quit_time.text);
		Assert.False(GameObject.Find("button_quit"));
		run(48);
		command("click button_quit");
		run(2.1f);
		Assert.Equal("loading", level);
	}

	[Fact]
	public void marks_name_the_planes_and_sit_over_those_in_view()
	{
		player_manager pm = mission("mark", 0, "0");
		plane_info foe = ahead(pm, 60);
		// A plane from prefab 1 put in grounp[0], the own group, is expected among the marked
		// players, not the enemies.
		GameObject mate = (GameObject)Object.Instantiate(pm.plane_prefab[1], foe.transform.position + Vector3.up * 10, foe.transform.rotation);
		mate.transform.parent = pm.grounp[0];
		run(0.6f);
		mark_sys mk = Camera.main.GetComponent<mark_sys>();
		int e = System.Array.IndexOf(mk.enemy, foe.gameObject), m = System.Array.IndexOf(mk.player, mate);
		Assert.Equal("COM", mk.enemy_name_textmesh[e].text);
		Assert.NotEqual(Vector3.zero, mk.target_point_all[e].transform.localPosition);
		Assert.NotEqual(Vector3.zero, mk.player_target_point_all[m].transform.localPosition);
		Assert.DoesNotContain(pm.plane_clone, mk.enemy);
	}

	[Fact]
	public void the_boundary_warning_fades_in_past_400()
	{
		player_manager pm = mission("edge", 0, "0");
		bianjie b = find<bianjie>("bianjie");
		Assert.Equal(pm.plane_clone, b.player);
		Assert.False(b.warning);
		// z = -450 is past the 400 limit; within 1 s the warning is on and its alpha at least 0.5.
		pm.plane_clone.transform.position = new Vector3(0, 100, -450);
		run(1);
		Assert.True(b.warning);
		Assert.InRange(b.renderer.material.color.a, 0.5f, 1);
	}

	[Fact]
	public void a_dead_plane_explodes_with_smoke_trails_that_go_away()
	{
		load("help");
		run(0.1f);
		GameObject.FindWithTag("explo").GetComponent<explosion_manager>().dead_effect(Vector3.one, 25);
		// The help scene provides the explosion manager tagged explo; dead_effect with 25 is
		// expected to make 25 smoke trail clones.
		smork_trail[] trails = Engine.scene.Where(g => g.name == "smoke_trail(Clone)").Select(g => g.GetComponent<smork_trail>()).ToArray();
		Assert.Equal(25, trails.Length);
		run(0.05f);
		Assert.All(trails, t => Assert.True(t.gameObject.activeSelf && t.rigidbody.useGravity && t.trailRenderer.endWidth >= 1));
		Assert.True(GameObject.Find("explosion_big(Clone)") && GameObject.Find("smoke_big(Clone)") && GameObject.Find("spark(Clone)"));
		run(9.1f);
		// A destroyed Unity object compares as false, so this checks that every trail is gone.
		Assert.DoesNotContain(trails, t => t);
	}

	[Fact]
	public void the_battlefield_of_the_battle_comes_with_its_ground_and_the_mask_brightens()
	{
		sign_in("field");
		user_data.back_id = 2;
		load("mission");
		// The ground for back_id 2 arrives between 0.45 and 0.55 s inside a battlefield2 clone,
		// while the mask fades from alpha 1 to 0.
		run(0.45f);
		Assert.False(GameObject.FindWithTag("ground"));
		run(0.1f);
		Assert.Equal("battlefield2(Clone)", GameObject.FindWithTag("ground").transform.parent.name);
		Assert.Equal(1, find<mask_effect>("mask").mask_alpha);
		run(1.1f);
		Assert.Equal(0, find<mask_effect>("mask").mask_alpha);
	}

	[Fact]
	public void a_plane_uploads_its_stats_2_s_after_it_starts()
	{
		mission("stats", 2, "0");
		// The mission helper already ran 5 s, past the 2 s upload; update_plane.php stores every
		// form field under the plane's object name.
		var st = server.plane_stats["plane02(Clone)"];
		Assert.Equal(new[] { "122", "1", "1", "22", "34", "300", "60" }, new[] { "max_hp", "shootgun", "sniper", "plane_speed", "sniper_damage", "sniper_dis", "max_upangle" }.Select(k => st[k]));
	}

}
