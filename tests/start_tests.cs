/*
 * Checks the start-up scene chain one scene at a time: each test loads a scene directly through
 * the harness, steps fixed game time and asserts which level is loaded and which level loading is
 * told to open next. Timing asserts bracket a delay from both sides, e.g. loading is still shown
 * at 1.9 s and the target level at 2.1 s. The version test reuses one engine for three cases by
 * changing user_data between loads.
 */
using UnityEngine;
using Xunit;

public class start_tests : game
{
	[Fact]
	public void busy_forgets_the_sign_in_and_goes_back_to_checkversion_through_loading()
	{
		// busy clears the name and last login within half a second; it is still shown at 9.5 s and
		// has moved to loading by 10.5 s.
		user_data.user_name = "a"; user_data.user_pw = "b"; user_data.user_last_login = "c";
		load("busy");
		run(0.5f);
		Assert.Null(user_data.user_name);
		Assert.Null(user_data.user_last_login);
		run(9.0f);
		Assert.Equal("busy", level);
		run(1.0f);
		Assert.Equal("loading", level);
		Assert.Equal("checkversion", loading.levelname);
	}

	[Fact]
	public void loading_loads_its_level_after_two_seconds()
	{
		loading.levelname = "update";
		load("loading");
		run(1.9f);
		Assert.Equal("loading", level);
		run(0.2f);
		Assert.Equal("update", level);
	}
}

public class intro_tests : game
{
	[Fact]
	public void intro_asks_the_version_blinks_and_a_click_goes_to_the_tutorial_choice()
	{
		load("cg");
		run(5);
		TextMesh info = find<TextMesh>("info_text");
		// The prompt blinks, so of two samples half a second apart one is expected to be the
		// prompt and the other empty, whichever phase came first.
		string[] seen = { info.text, null };
		run(0.5f);
		seen[1] = info.text;
		Assert.Contains("TOUCH SCREEN TO SKIP", seen);
		Assert.Contains("", seen);
		command("click");
		run(2);
		Assert.Equal("loading", level);
		Assert.Equal("help_choose", loading.levelname);
	}

	[Fact]
	public void intro_plays_its_effects()
	{
		load("cg");
		Renderer logo = find<Renderer>("logo"), mask = find<Renderer>("mask");
		Transform lxj = GameObject.Find("lxj").transform;
		// By 14 s the logo and mask are fully transparent and the model has turned; by 17 s the
		// logo is opaque and an explosion instance is in the scene.
		run(14);
		Assert.Equal(0, logo.material.color.a);
		Assert.Equal(0, mask.material.color.a);
		Assert.NotEqual(0, lxj.localEulerAngles.y);
		run(3);
		Assert.Equal(1, logo.material.color.a);
		Assert.Contains(Engine.scene, g => g.name == "explosion_big(Clone)");
	}
}

public class version_tests : game
{
	[Fact]
	public void checkversion_sends_a_returning_player_to_login_an_old_version_to_update_and_a_dead_server_to_busy()
	{
		// With the help flag stored as 1 the tutorial choice is skipped and login comes next.
		PlayerPrefs.SetInt("help", 1);
		load("checkversion");
		run(1.1f);
		Assert.Equal("login", loading.levelname);

		// An older version string sends the player to update with the update address from the
		// server.
		user_data.user_version = "0.9";
		load("checkversion");
		run(1.1f);
		Assert.Equal("update", level);
		Assert.Equal(server.update_url, user_data.update_url);

		// Nothing answers on port 1 of the loopback, so checkversion still waits at 4 s and gives
		// up to busy by 5.5 s.
		user_data.server_url = "http://127.0.0.1:1/";
		load("checkversion");
		run(4);
		Assert.Equal("checkversion", level);
		run(1.5f);
		Assert.Equal("busy", level);
	}
}

public class choose_tests : game
{
	[Fact]
	public void tutorial_choice_confirm_goes_to_help_and_cancel_remembers_and_goes_to_login()
	{
		load("help_choose");
		run(0.1f);
		command("click confirm_button");
		run(0.1f);
		Assert.Equal("help", loading.levelname);
		load("help_choose");
		run(0.1f);
		command("touch 800 100 began");
		run(0.1f);
		command("touch 800 100 ended");
		run(0.1f);
		command("click cancel_button");
		run(0.1f);
		Assert.Equal("login", loading.levelname);
		// Cancel stores the help flag as 1, the value the version check reads to skip the tutorial
		// choice.
		Assert.Equal(1, PlayerPrefs.GetInt("help"));
	}
}

public class sign_in_tests : game
{
	[Fact]
	public void login_signs_in_and_loads_main_with_check_relogin_kept()
	{
		game_server.user u = sign_in("ann");
		Assert.Equal("main", level);
		Assert.Equal(u.id, user_data.user_id);
		Assert.Equal(u.last_login, user_data.user_last_login);
		Assert.True(GameObject.Find("check_relogin"));
	}

	[Fact]
	public void check_relogin_sends_to_busy_when_signed_in_elsewhere()
	{
		sign_in("ben");
		// After 31 s still in main, a second login with the same name is posted straight to the
		// server, and within 45 s check_relogin must send this game to busy.
		run(31);
		Assert.Equal("main", level);
		using (var http = new System.Net.Http.HttpClient())
			http.PostAsync(user_data.server_url + "login.php", new System.Net.Http.FormUrlEncodedContent(
				new System.Collections.Generic.Dictionary<string, string> { { "user_name", "ben" }, { "user_pw", "ben" } })).Result.EnsureSuccessStatusCode();
		run(45);
		Assert.Equal("busy", level);
	}
}
