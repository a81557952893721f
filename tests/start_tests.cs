using UnityEngine;
using Xunit;

public class start_tests : game
{
	[Fact]
	public void busy_forgets_the_sign_in_and_goes_back_to_checkversion_through_loading()
	{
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
