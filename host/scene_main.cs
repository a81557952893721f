// The host's builder for the main menu scene (hangar, server list, shop).
using UnityEngine;

public static partial class scenes
{
	static void main()
	{
		build.camera("camera", Vector3.zero, true).gameObject.AddComponent<camera>();
		build.add<camera_top_sys>("ui");
		build.mask();
		build.art("globe").AddComponent<earth_rot>();
		airfield_plane_manager pm = build.add<airfield_plane_manager>("airfield_plane_manager");
		// 28 placeholders, one per name in cur_plane; mainbar_ui wraps its plane index over the
		// same 28.
		pm.planes = new GameObject[28];
		for (int i = 0; i < 28; i++) pm.planes[i] = build.art("plane" + i, pm.transform);
		airfield_ui a = build.add<airfield_ui>("airfield_ui");
		a.download_data_url = "plane_data.php";
		a.update_user_data_url = "update_user.php";
		a.unlock_url = "unlock.php";
		a.make_url = "make.php";
		a.cur_plane = ("BIPLANE,HURRICANE,SPITFIRE,BF109,ZERO,P40,P51,YAK3,LA7,FW190,P47,F4U,HELLCAT,TEMPEST,"
			+ "KI84,ME262,MIG15,F86,MIG21,F4,F5,MIRAGE,F14,F15,SU27,F16,F22,J20").Split(',');
		a.max_data = new float[] { 400, 4, 1, 1, 45, 90, 8, 1.5f, 9, 3, 10, 3.9f, 88, 5.9f };
		a.cut_data = new float[] { 50, 0, 0, 0, 15, 40, 2, 0.3f, 1, 0.6f, 2, 1.8f, 25, 2.7f };
		player_ui p = build.add<player_ui>("player_ui");
		p.download_url = "user_data.php";
		mainbar_ui m = build.add<mainbar_ui>("mainbar_ui");
		m.button_mission = new GameObject[6];
		// Buttons sit 5 units in front of the camera on a viewport grid of 9 per row, 0.105 apart
		// from (0.08, 0.92). The mission buttons take slots 0 to 5, button_server0 takes slot 6 at
		// x 0.71, and button_server3 takes slot 9, which starts the second row at y 0.815.
		for (int i = 0; i < 6; i++) m.button_mission[i] = build.button("button_mission" + i);
		m.mission_asset = build.data("mission_table.txt");
		network_manager n = build.add<network_manager>("network_manager");
		n.cost_coin_url = "cost_coin.php";
		m.network_manager = n;
		server_ui s = build.add<server_ui>("server_ui");
		s.master_url = "master_list.php";
		s.network_manager = n;
		s.button_server = new GameObject[4];
		s.button_server_text = new TextMesh[4];
		for (int i = 0; i < 4; i++)
		{
			s.button_server_text[i] = build.text("button_server_text" + i, (s.button_server[i] = build.button("button_server" + i)).transform);
			s.button_server[i].SetActive(false);
		}
		s.button_refresh = build.button("server_refresh");
		s.button_next = build.button("server_next");
		s.button_preves = build.button("server_preves");
		special_ui sp = build.add<special_ui>("special_ui");
		sp.check_paid_url = "check_paid.php";
		build.add<iap_pay>("iap_pay").pay_url = "pay.php";
		// fill runs after the explicit fields so it only adds what is still unset. Components it
		// looks up by type, such as player_ui's mainbar_ui, exist by now, and the buttons it makes
		// take the grid slots after server_preves.
		foreach (Component c in new Component[] { a, p, m, s, sp, build.add<iap_ui>("iap_ui") }) build.fill(c);
		// The confirm and cancel buttons made by fill move under special_panel, keeping their
		// world position, so hiding the panel hides them too.
		sp.confirm_button.transform.parent = sp.cancel_button.transform.parent = sp.special_panel.transform;
		sp.special_panel.SetActive(false);
		a.connecting.SetActive(false);
	}
}
