using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

public class online_tests : game
{
	// steps this game in real time until the condition holds
	public static bool until(Func<bool> done, float seconds)
	{
		// Each pass checks, steps 0.05 s and sleeps 50 ms, so a 6 s limit allows up to 120 steps;
		// the check after the loop lets a change made by the last step still count.
		for (float t = 0; t < seconds; t += 0.05f)
		{
			if (done()) return true;
			Engine.Step(0.05f);
			Thread.Sleep(50);
		}
		return done();
	}

	// hosts the only game in the master server's list
	public static void host(string user, string mode)
	{
		// An empty list makes this game the first entry, which join relies on when it clicks
		// button_server0.
		server.hosts.Clear();
		sign_in(user);
		run(3);
		command("click button_" + mode);
		command("click button_host");
		Assert.True(until(() => level == "back01", 6));
	}

	public static second_game join(string user, string mode, string then)
	{
		// The constructor has already waited for the other game's hangar and master server, so the
		// menu clicks can start at once.
		second_game b = new second_game(user);
		b.click("button_" + mode);
		b.click("server_refresh");
		b.click("button_server0");
		// then is a script for the other game, e.g. "wait 70\nquit\n" keeps it in the battle for
		// 70 s and then quits it.
		b.send(then);
		return b;
	}

	public static GameObject[] planes(bool mine)
	{
		// Counts shot-down planes (tag dead_plane) as well as live ones, split by whether this
		// game owns the plane's network view.
		return GameObject.FindGameObjectsWithTag("Player").Concat(GameObject.FindGameObjectsWithTag("dead_plane"))
			.Where(p => p.GetComponent<uLink.NetworkView>().isMine == mine).ToArray();
	}

	// this game's machine gun hits the other game's plane until it is shot down there and counted here
	public static void shoot_down(score_manager scores, string killer, int kills)
	{
		// Waits up to 20 s until the other game's plane exists and is alive before aiming at it.
		Assert.True(until(() => planes(false).Length == 1 && planes(false)[0].tag == "Player", 20));
		machinegun_sys gun = planes(true)[0].GetComponentInChildren<machinegun_sys>();
		// id_all and kill_all are parallel arrays, so the killer's position in id_all picks its
		// kill count.
		Func<bool> counted = () => scores.kill_all[Array.IndexOf(scores.id_all, killer)] == kills;
		// Up to five rounds, each starting 60 attack coroutines on the remote plane and then
		// waiting up to 3 s for the kill to be counted; it stops early once counted.
		for (int shots = 0; shots < 5 && !counted(); shots++)
		{
			for (int i = 0; i < 60; i++) gun.StartCoroutine(gun.attack_enemy(0, planes(false)[0]));
			until(counted, 3);
		}
		Assert.True(counted());
	}

	[Fact]
	public void deathmatch_host_join_fight_sync_fee_and_leave()
	{
		host("olga", "deathmatch");
		using second_game b = join("pete", "deathmatch", "");
		Assert.True(until(() => planes(true).Length == 1 && planes(false).Length == 1, 30), b.text);
		score_manager scores = GameObject.FindWithTag("score_manager").GetComponent<score_manager>();
		Assert.True(until(() => scores.id_all.Contains("pete") && scores.id_all.Contains("olga"), 5));
		// until with a condition that never holds steps the full second, after which the remote
		// plane must have moved, showing its movement is synced.
		Vector3 seen = planes(false)[0].transform.position;
		until(() => false, 1);
		Assert.NotEqual(seen, planes(false)[0].transform.position);
		shoot_down(scores, "olga", 1);
		Assert.Equal(1, scores.dead_all[Array.IndexOf(scores.id_all, "pete")]);
		// Passing no question means the line is only waited for, not asked for.
		b.wait_for("the entry fee", l => l.StartsWith("cost!"), null);
		b.send("wait 2\npress i\nwait 1\nshow (Clone)\nshow kill_text\nquit\n");
		Assert.True(until(() => b.exited, 40));
		// Exactly two printed plane clones are expected in the other game.
		Assert.True(b.text.Split('\n').Count(l => l.StartsWith("plane") && l.Contains("(Clone) ")) == 2, b.text);
		// The kill text may list the two players in either order; swapping "\n0\n1\"" to
		// "\n1\n0\"" makes both orders match the expected text.
		Assert.Contains("\"KILL:\n1\n0\"", b.text.Replace("\n0\n1\"", "\n1\n0\""));
		Assert.True(until(() => find<in_game_ui>("in_game").info_text_mesh.Any(t => t.text == "pete LEAVED GAME!."), 10));
		// The joiner already printed its fee, so its coins are checked at once, while the host's
		// may take up to 10 s to drop.
		Assert.True(server.users["pete"].coins < 5000);
		Assert.True(until(() => server.users["olga"].coins < 5000, 10));
	}

	[Fact]
	public void onevone_ends_at_three_kills_with_the_winner_rewarded_in_both_games()
	{
		host("rita", "onevone");
		using second_game b = join("sam", "onevone", "wait 70\nquit\n");
		Assert.True(until(() => planes(true).Length == 1 && planes(false).Length == 1, 30));
		score_manager scores = GameObject.FindWithTag("score_manager").GetComponent<score_manager>();
		Assert.True(until(() => scores.id_all.Contains("sam"), 5));
		int coins = server.users["rita"].coins, exp = server.users["rita"].exp;
		// Each call waits for the host's kill count to reach k, so the three kills are counted one
		// at a time.
		for (int k = 1; k <= 3; k++) shoot_down(scores, "rita", k);
		Assert.True(until(() => find<in_game_ui>("in_game").final_text.text == "YOU WIN !", 5));
		Assert.True(until(() => server.users["rita"].exp > exp, 5));
		Assert.True(server.users["rita"].coins > coins - 100);
		Assert.True(until(() => server.users["sam"].exp > 0, 20));
		// sam leaving after the end does not end and reward the battle again
		exp = server.users["rita"].exp;
		// Killing the joiner's process after the end must not give the host a second reward, so
		// its experience is compared after 3 s.
		b.Dispose();
		until(() => false, 3);
		Assert.Equal(exp, server.users["rita"].exp);
	}
}

// the second game: the host program as a user runs it, waiting for its hangar and master server; each click waits
// until the button shows there
public class second_game : IDisposable
{
	readonly Process p;
	readonly StringBuilder output = new StringBuilder();

	public second_game(string user)
	{
		ProcessStartInfo start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "host.dll") + " login --user " + user)
		{ RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
		start.Environment["GAME_SERVER_URL"] = user_data.server_url;
		start.Environment["PLAYERPREFS_FILE"] = Path.GetTempFileName();
		p = Process.Start(start);
		// Output lines arrive on another thread, so appends and the text property share one lock.
		p.OutputDataReceived += (o, e) => { lock (output) output.Append(e.Data).Append('\n'); };
		p.BeginOutputReadLine();
		// plane_text is asked for repeatedly until it prints with a non-empty value, meaning the
		// hangar has loaded.
		wait_for("the hangar", l => l.StartsWith("plane_text ") && !l.EndsWith("\"\""), "show plane_text\n");
		wait_for("the master server", l => l.StartsWith("set master"), null);
	}

	public string text { get { lock (output) return output.ToString(); } }
	public bool exited { get { return p.HasExited; } }
	public void send(string commands) { p.StandardInput.Write(commands); p.StandardInput.Flush(); }

	// steps this game until a line of the second game's output is the one looked for, typing the question again meanwhile
	public void wait_for(string what, Func<string, bool> line, string ask)
	{
		int asked = 0;
		Assert.True(online_tests.until(() =>
		{
			// The question goes out on the first check and every tenth after, about every half
			// second given until's 50 ms steps; the wait fails after 40 s with the child's output.
			if (ask != null && asked++ % 10 == 0) send(ask);
			return text.Split('\n').Any(line);
		}, 40), what + " did not show:\n" + text);
	}

	public void click(string name)
	{
		// The show reply starts with the button's name and a space, so the click is sent only once
		// the button exists in the other game.
		wait_for(name, l => l.StartsWith(name + " "), "show " + name + "\n");
		send("click " + name + "\n");
	}

	public void Dispose() { if (!p.HasExited) p.Kill(); }
}

public class team_online_tests : game
{
	[Fact]
	public void teamfight_puts_the_joiner_in_the_other_group_and_counts_its_team_down()
	{
		online_tests.host("tina", "teamfight");
		using second_game b = online_tests.join("ugo", "teamfight", "wait 30\nquit\n");
		Assert.True(online_tests.until(() => online_tests.planes(false).Length == 1, 30));
		score_manager scores = GameObject.FindWithTag("score_manager").GetComponent<score_manager>();
		Assert.True(online_tests.until(() => scores.id_all.Contains("ugo"), 5));
		// The joiner is expected in the group named grounp01.
		Assert.Equal("grounp01", scores.grounp_name_all[System.Array.IndexOf(scores.id_all, "ugo")]);
		online_tests.shoot_down(scores, "tina", 1);
		Assert.Equal(12, scores.team_green);
		Assert.Equal(11, scores.team_red);
	}
}

public class ending_tests : game
{
	// joins the first game of the mode in the server list, as a user clicks it
	static void join_from_list(string user, string mode)
	{
		sign_in(user);
		run(3);
		command("click button_" + mode);
		command("click server_refresh");
		run(0.6f);
		uLink.MasterServer.port = master_port;
		// A found GameObject converts to true, so this waits up to 10 s for the first slot.
		Assert.True(online_tests.until(() => GameObject.Find("button_server0"), 10));
		command("click button_server0");
	}

	[Fact]
	public void pausing_with_others_present_ends_as_deserter_and_goes_back_to_main()
	{
		online_tests.host("vera", "deathmatch");
		run(5);
		// After five seconds hosted, pausing ends the battle as deserter within 1.1 s, and 11 s
		// later loading is told to open main.
		command("pause");
		run(1.1f);
		Assert.Equal("DESERTER!", find<in_game_ui>("in_game").final_text.text);
		run(11);
		Assert.Equal("main", loading.levelname);
	}

	[Fact]
	public void a_host_that_is_gone_fails_to_connect_and_quits_and_the_main_menu_then_hosts()
	{
		server.hosts.Clear();
		// A fresh free port has nothing listening, so joining this entry must fail.
		server.hosts.Add(new game_server.host_entry { type = "deathmatch", name = "gone", comment = "0", ip = "127.0.0.1", port = game_server.server.free_port(), connected = 1, limit = 8 });
		join_from_list("walt", "deathmatch");
		run(4);
		Assert.Equal("back01", level);
		Assert.Contains(find<in_game_ui>("in_game").info_text_mesh, t => t.text == "FAILED TO CONNECT!");
		run(5);
		Assert.Equal("main", loading.levelname);
		// After 25 s more in the main menu, hosting from there must still reach the battle level.
		run(25);
		command("click button_deathmatch");
		command("click button_host");
		Assert.True(online_tests.until(() => level == "back01", 6));
		server.hosts.Clear();
	}

	[Fact]
	public void a_lost_server_ends_the_battle_with_the_final_score_and_its_reward()
	{
		server.hosts.Clear();
		using second_game a = new second_game("xena");
		a.click("button_deathmatch");
		a.click("button_host");
		// The other game quits after 25 s, which the local joiner sees as a lost server ending the
		// battle.
		a.send("wait 25\nquit\n");
		Assert.True(online_tests.until(() => server.hosts.Count == 1, 20));
		join_from_list("yuri", "deathmatch");
		Assert.True(online_tests.until(() => online_tests.planes(true).Length == 1, 20));
		Assert.True(online_tests.until(() => find<in_game_ui>("in_game").final_text.text == "BATTLE ENDED !", 30));
		Assert.True(online_tests.until(() => server.users["yuri"].exp > 0, 5));
	}
}
