/*
 * Runs the hangar menu. Each frame it shows or hides the five panels according to their close
 * flags, and once plane_ready and player_ready are both set it brightens the mask and shows the
 * user's current plane, a single time. After that, mouse releases over a collider step through
 * planes, unlock a plane, choose a game type, host a game or start a mission built from a line of
 * mission_asset. go_battle closes the panels, darkens the mask and hands the chosen coroutine to
 * network_manager.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class mainbar_ui : MonoBehaviour
{
	public bool plane_ready;
	public bool player_ready;

	public bool player_close;
	public bool select_close;
	public bool back_close;
	public bool state_close;
	public bool upgrade_close;

	public GameObject player_panel;
	public GameObject select_panel;
	public GameObject back_panel;
	public GameObject state_panel;
	public GameObject upgrade_panel;

	public GameObject button_previous;
	public GameObject button_next;
	public GameObject button_unlock;
	public GameObject button_onevone;
	public GameObject button_deathmatch;
	public GameObject button_teamfight;
	public GameObject button_host;
	public GameObject[] button_mission;

	public TextAsset mission_asset;
	public airfield_ui airfield_ui;
	public player_ui player_ui;
	public airfield_plane_manager airfield_plane_manager;
	public network_manager network_manager;
	public mask_effect mask_effect;
	public bool hangar_shown;

	public void Update()
	{
		player_panel.SetActive(!player_close);
		select_panel.SetActive(!select_close);
		back_panel.SetActive(!back_close);
		state_panel.SetActive(!state_close);
		upgrade_panel.SetActive(!upgrade_close);

		if (plane_ready && player_ready && !hangar_shown)
		{
			hangar_shown = true;
			mask_effect.bright();
			airfield_ui.cur_plane_id = player_ui.user_cur_plane;
			airfield_plane_manager.change_plane(airfield_ui.cur_plane_id);
			airfield_ui.refresh_data();
		}

		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		RaycastHit hit;
		// A click counts only on mouse release over a collider within 100 units, and not before
		// the hangar shows or after go_battle clears player_ready.
		if (!hangar_shown || !player_ready || !Input.GetMouseButtonUp(0) || !Physics.Raycast(ray, out hit, 100))
			return;
		GameObject button = hit.collider.gameObject;
		if (button == button_previous || button == button_next)
		{
			// Adding 27 modulo 28 steps back by one: previous from 0 gives 27, and next from 27
			// gives 0.
			airfield_ui.cur_plane_id = (airfield_ui.cur_plane_id + (button == button_next ? 1 : 27)) % 28;
			airfield_plane_manager.change_plane(airfield_ui.cur_plane_id);
			airfield_ui.refresh_data();
			airfield_ui.StartCoroutine(airfield_ui.update_user_data());
		}
		else if (button == button_unlock)
			airfield_ui.StartCoroutine(airfield_ui.unlock_plane());
		else if (button == button_onevone)
			user_data.game_type = "onevone";
		else if (button == button_deathmatch)
			user_data.game_type = "deathmatch";
		else if (button == button_teamfight)
			user_data.game_type = "teamfight";
		else if (button == button_host && user_data.game_type != "mission" && !string.IsNullOrEmpty(user_data.game_type))
			go_battle(network_manager.host_game());
		else if (System.Array.IndexOf(button_mission, button) >= 0)
		{
			// The line at the button's index is read as "enemies;jinbi;exp;star", with the enemies
			// separated by commas.
			string[] mission = mission_asset.text.Split("\n"[0])[System.Array.IndexOf(button_mission, button)].Split(";"[0]);
			user_data.game_type = "mission";
			user_data.cur_mission_id = System.Array.IndexOf(button_mission, button);
			user_data.cur_mission_enemy = mission[0].Split(","[0]);
			user_data.cur_mission_jinbi = int.Parse(mission[1]);
			user_data.cur_mission_exp = int.Parse(mission[2]);
			user_data.cur_mission_star = int.Parse(mission[3]);
			go_battle(network_manager.go_mission());
		}
	}

	public void go_battle(IEnumerator go)
	{
		player_ready = false;
		close_all();
		mask_effect.dark();
		network_manager.StartCoroutine(go);
	}

	public void close_all()
	{
		player_close = true;
		select_close = true;
		back_close = true;
		state_close = true;
		upgrade_close = true;
	}
}
