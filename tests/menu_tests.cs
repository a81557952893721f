using System.Threading;
using UnityEngine;
using Xunit;

public class menu_tests : game
{
	static airfield_ui hangar { get { return find<airfield_ui>("airfield_ui"); } }
	static string text(string name) { return find<TextMesh>(name).text; }
	static void click(string name) { command("click " + name); run(0.2f); }
	/// <summary>
	/// Writes the user into the server's table before signing in, so the login finds it and the
	/// returned record is the one the hangar edits; the id is 900 plus the table size before this
	/// entry is added, e.g. 903 with three users, so seeded users get different ids. The two-second
	/// run lets the hangar load its data.
	/// </summary>
	static game_server.user hangar_of(string name, int gems = 60, int exp = 0, params int[] owned)
	{
		server.users[name] = new game_server.user { name = name, pw = name, id = 900 + server.users.Count, gems = gems, exp = exp };
		server.users[name].owned.AddRange(owned);
		sign_in(name);
		run(2);
		return server.users[name];
	}

	[Fact]
	public void hangar_shows_the_current_plane_from_the_plane_list_and_the_user()
	{
		hangar_of("m9");
		Assert.Equal(28, user_data.all_plane_data.Length);
		Assert.Equal("BIPLANE", text("plane_text"));
		Assert.Equal("0", text("plane_price_text"));
		Assert.Equal("2", text("mg_count"));
		Assert.True(hangar.price_icon_jinbi.activeSelf && hangar.upgrade_bar.activeSelf && !hangar.lock_icon.activeSelf);
		Assert.Equal(50f / 350, hangar.armor_base.transform.localScale.x, 3);
		Assert.Equal(0, hangar.sniperdmg_add.transform.localScale.x);
	}

	[Fact]
	public void next_shows_the_next_plane_and_saves_it_as_current()
	{
		game_server.user u = hangar_of("m10", 60, 0, 1);
		click("button_next");
		Assert.True(GameObject.Find("plane1").activeSelf);
		// GameObject.Find returns null for inactive objects, so the first plane's model must be
		// hidden or gone once the second is shown.
		Assert.Null(GameObject.Find("plane0"));
		Assert.Equal("HURRICANE", text("plane_text"));
		Assert.Equal("1000", text("plane_price_text"));
		Assert.Equal(1, u.cur_plane);
		// The second press goes back past the first plane, and the hangar is expected to show J20
		// rather than stay on the first plane.
		click("button_previous");
		click("button_previous");
		Assert.Equal("J20", text("plane_text"));
	}

	[Fact]
	public void unlock_pays_for_the_plane_and_shows_the_upgrade_bar()
	{
		game_server.user u = hangar_of("m11");
		click("button_next");
		Assert.True(hangar.lock_icon.activeSelf);
		click("button_unlock");
		Assert.Contains(1, u.owned);
		Assert.Equal(4000, u.coins);
		// The connecting indicator must already be hidden, so the purchase round trip finished
		// within the click's step.
		Assert.True(hangar.upgrade_bar.activeSelf && !hangar.lock_icon.activeSelf && !hangar.connecting.activeSelf);
	}

	[Fact]
	public void make_available_costs_gems_and_is_refused_without_them()
	{
		// With 20 gems, the third plane's price of 11 leaves 9 gems and raises max_exp to 10 while
		// the plane stays locked; the fourth plane's price of 16 is more than 9, so the gems stay
		// at 9 and the make button stays shown.
		game_server.user u = hangar_of("m12", 20);
		click("button_next");
		Assert.Null(GameObject.Find("make_button"));
		click("button_next");
		Assert.Equal("11", text("make_text"));
		click("make_button");
		Assert.Equal(9, u.gems);
		Assert.Equal(10, u.max_exp);
		Assert.True(hangar.lock_icon.activeSelf);
		click("button_next");
		Assert.Equal("16", text("make_text"));
		click("make_button");
		Assert.Equal(9, u.gems);
		Assert.True(hangar.make_button.activeSelf);
	}

	[Fact]
	public void server_list_shows_the_hosted_games_of_the_mode_four_a_page()
	{
		// The host list belongs to the static server and outlives the test, so it is emptied
		// before and after use.
		server.hosts.Clear();
		for (int i = 0; i < 5; i++)
			server.hosts.Add(new game_server.host_entry { type = "teamfight", name = "h" + i, comment = "0", ip = "127.0.0.1", port = 9000 + i, connected = 3, limit = 8 });
		hangar_of("m13");
		run(1);
		click("button_teamfight");
		click("server_refresh");
		run(0.6f);
		uLink.MasterServer.port = master_port;
		// Polls up to 100 times, each time sleeping 20 ms of real time and stepping 0.1 s of game
		// time, because the master server's reply comes over a real socket and not on the engine's
		// clock; it stops once the fourth slot exists.
		for (int i = 0; i < 100 && GameObject.Find("button_server3") == null; i++) { Thread.Sleep(20); run(0.1f); }
		Assert.Equal(new[] { "127.0.0.1" }, user_data.master_server);
		// Slots show name, three spaces, connected/limit; the first page holds h0 to h3, so the
		// next page has h4 in slot 0 and no slot 1.
		Assert.Equal("h3   3/8", text("button_server_text3"));
		click("server_next");
		Assert.Equal("h4   3/8", text("button_server_text0"));
		Assert.Null(GameObject.Find("button_server1"));
		click("server_preves");
		Assert.Equal("h0   3/8", text("button_server_text0"));
		server.hosts.Clear();
	}

	[Fact]
	public void a_mission_button_sets_the_mission_and_loads_it_through_loading()
	{
		hangar_of("m17");
		click("button_mission2");
		Assert.Equal("mission", user_data.game_type);
		Assert.Equal(new[] { "3", "4", "5", "5", "6" }, user_data.cur_mission_enemy);
		Assert.Equal(new[] { 2, 1000, 18, 2 }, new[] { user_data.cur_mission_id, user_data.cur_mission_jinbi, user_data.cur_mission_exp, user_data.cur_mission_star });
		// The menu has switched to the loading scene after 1.5 s; loading waits two seconds, so
		// 2.5 s more lands in the mission.
		run(1.5f);
		Assert.Equal("mission", loading.levelname);
		Assert.Equal("loading", level);
		run(2.5f);
		Assert.Equal("mission", level);
	}

	[Fact]
	public void special_offer_shows_after_five_losses_and_confirm_closes_it()
	{
		// The stored count is set before sign-in so the hangar sees it on arrival; confirming
		// hides the panel and resets the count to 0.
		PlayerPrefs.SetInt("special", 5);
		hangar_of("m18", 60, 5);
		Assert.NotNull(GameObject.Find("special_panel"));
		click("confirm_button");
		Assert.Null(GameObject.Find("special_panel"));
		Assert.Equal(0, PlayerPrefs.GetInt("special"));
	}

	[Fact]
	public void shop_buys_through_the_store_and_credits_nothing_unpaid()
	{
		game_server.user u = hangar_of("m19");
		click("button_jinbi_1");
		Assert.Equal(5000, u.coins);
		// The store object is static, so paying is turned on only for the gem purchase and off
		// right after; 60 starting gems plus the pack give 109.
		app_store.store.pays = true;
		click("button_zuanshi_2");
		app_store.store.pays = false;
		Assert.Equal(new[] { "gem499" }, u.products);
		Assert.Equal(109, u.gems);
	}

	[Fact]
	public void globe_turns_with_a_drag()
	{
		hangar_of("m20");
		Transform globe = GameObject.Find("globe").transform;
		// A 300-pixel drag to the right over about half a second is expected to leave the globe's
		// yaw between 180 and 359 degrees.
		command("touch 400 300 began");
		run(0.5f);
		command("touch 700 300 moved");
		run(1);
		command("touch 700 300 ended");
		run(1);
		Assert.InRange(globe.eulerAngles.y, 180, 359);
	}
}
