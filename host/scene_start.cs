// The host's builders for the start-up scenes: the objects each scene's scripts need, with their inspector values.
using UnityEngine;

public static partial class scenes
{
	/// <summary>
	/// Each scene name maps to a builder; back01 and mission share battle. Every builder makes a
	/// camera first, which also resets the button grid for that scene.
	/// </summary>
	public static void register()
	{
		Engine.Register("cg", cg);
		Engine.Register("checkversion", () => { build.camera("camera", Vector3.zero, true); build.add<check_version>("check_version").check_version_url = "check_version.php"; });
		Engine.Register("busy", () => { build.camera("camera", Vector3.zero, true); build.add<busy>("busy"); });
		Engine.Register("loading", () => { build.camera("camera", Vector3.zero, true); build.add<loading>("loading"); });
		// The text takes user_data.update_url as it is at the moment the scene is built.
		Engine.Register("update", () => { build.camera("camera", Vector3.zero, true); build.text("update_url").text = user_data.update_url; });
		Engine.Register("help_choose", help_choose);
		Engine.Register("login", () =>
		{
			build.camera("camera", Vector3.zero, true);
			login l = build.add<login>("login");
			l.login_url = "login.php";
			l.download_url = "user_data.php";
		});
		Engine.Register("main", main);
		Engine.Register("help", help);
		Engine.Register("back01", battle);
		Engine.Register("mission", battle);
	}

	/// <summary>
	/// One mask_effect is shared by cg_net and explosion_cg.
	/// </summary>
	static void cg()
	{
		build.camera("camera", Vector3.zero, true);
		mask_effect mask = build.mask();
		cg_net net = build.add<cg_net>("cg_net");
		net.check_version_url = "check_version.php";
		net.info = build.art("info");
		net.info_text = build.text("info_text", net.info.transform);
		net.mask_effect = mask;
		explosion_cg exp = build.add<explosion_cg>("explosion_cg");
		exp.explosion_manager = build.explosions();
		exp.mask_effect = mask;
		build.art("logo").AddComponent<logo>();
		// The four barrels sit at x -1.5, -0.5, 0.5 and 1.5 under cg_machinegun.
		build.guns("cg_machinegun", null, 4).AddComponent<cg_machinegun>();
		build.guns("all_machingun", null, 6).AddComponent<all_machingun>();
		build.art("lxj").AddComponent<lxj>();
		build.art("earth_cloud").AddComponent<earth_cloud>();
	}

	static void help_choose()
	{
		help_choose choose = build.camera("camera", Vector3.zero, true).gameObject.AddComponent<help_choose>();
		build.fill(choose);
		// help_choose's normal button size is 10: the same place and size with the collider a tenth
		foreach (GameObject b in new[] { choose.confirm_button, choose.cancel_button })
		{
			// A 0.3 box becomes 0.03 locally, which the scale of 10 brings back to 0.3 in world
			// units.
			b.transform.localScale = new Vector3(10, 10, 10);
			b.GetComponent<BoxCollider>().size /= 10;
		}
	}
}
