/*
 * Runs the in-match HUD and the end-of-match flow for the local player. Update redraws the weapon
 * and energy bars from plane_sys every frame, handles clicks on the quit and score buttons, and
 * scrolls the three-line info feed. update_player_score, scheduled by Main every 0.5 s, rebuilds
 * the scoreboard from score_manager and decides when the match ends for each game_type. Every
 * ending goes through final_score or retreat, which set battle_end, hide the HUD, reveal the
 * result panels step by step and then call quit, which disconnects uLink and loads the loading
 * scene.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class in_game_ui : MonoBehaviour
{
	public Camera cam_ui;
	public GameObject button_quit;
	public GameObject button_score;
	public GameObject enegy_enegy;
	public GameObject machingun_enegy;
	public GameObject shootgun_enegy;
	public GameObject sniper_enegy;
	public GameObject enegy_over;
	public GameObject machinegun_over;
	public GameObject sniper_over;
	public GameObject shootgun_over;
	/// <summary>
	/// Three feed lines; slot 0 holds the newest message, and update_info_bar shifts older text
	/// toward slot 2.
	/// </summary>
	public TextMesh[] info_text_mesh;
	/// <summary>
	/// Per-slot weapon icons indexed by weapon type 0 to 2, so each of these three arrays needs at
	/// least three entries.
	/// </summary>
	public GameObject[] info_killtype_01;
	public GameObject[] info_killtype_02;
	public GameObject[] info_killtype_03;
	/// <summary>
	/// Weapon type shown in each of the three feed slots, newest at index 0; it must hold at least
	/// three entries, and any value of 3 or more shows no icon.
	/// </summary>
	public int[] killtype_cache;
	public GameObject kill_mark;
	public GameObject kill_mark_all;
	/// <summary>
	/// Number of kill marks placed so far; it also chooses the grid cell of the next mark.
	/// </summary>
	public int kill_count;
	public GameObject onevone_all;
	public GameObject death_all;
	public GameObject team_all;
	public GameObject mission_all;
	public TextMesh name_text01;
	public TextMesh name_text02;
	public TextMesh score_text01;
	public TextMesh score_text02;
	public TextMesh time_text;
	public GameObject team_green_enegy;
	public GameObject team_red_enegy;
	public TextMesh mission_text;
	public GameObject score_bar;
	public TextMesh id_text;
	public TextMesh kill_text;
	public TextMesh dead_text;
	/// <summary>
	/// Per-row team markers on the scoreboard, indexed by row rather than by score_manager slot, so
	/// they need as many entries as there are listed players.
	/// </summary>
	public GameObject[] team_green_mark_all;
	public GameObject[] team_red_mark_all;
	public float update_time;
	public TextMesh final_text;
	public TextMesh exp_text;
	public TextMesh jinbi_text;
	public GameObject final_text_bar;
	public GameObject exp_bar;
	public GameObject rewards_bar;
	public GameObject jinbi_bar;
	public GameObject button_all;
	public GameObject info_all;
	public GameObject plane_state_all;
	public GameObject type_all;
	public GameObject zhunxin;
	public GameObject fight_button_all;
	public GameObject final_bar_all;
	public int kill_score;
	public int dead_score;
	public int max_player;
	/// <summary>
	/// Team scores as seen by the local player: green is always the player's own team, whichever
	/// group it belongs to.
	/// </summary>
	public int team_green_cache;
	public int team_red_cache;
	/// <summary>
	/// Kill count of the other player in a onevone match, compared with kill_score to decide win,
	/// loss or draw.
	/// </summary>
	public int ovo_kill_score;
	public int time_cache;
	public float final_jinbi;
	public float final_exp;
	/// <summary>
	/// Set on the first quit so that later calls do nothing.
	/// </summary>
	public bool in_quit;
	/// <summary>
	/// Set by final_score and retreat; it stops the other end-of-match triggers from starting a
	/// second result sequence.
	/// </summary>
	public bool battle_end;
	public plane_sys plane_sys;
	public plane_info plane_info;
	public score_manager score_manager;
	public mask_effect mask_effect;
	public AudioClip button_sound;
	public AudioClip win_sound;
	public AudioClip lost_sound;
	public GameObject background_music;
	/// <summary>
	/// Seconds left before the quit button appears; check_time counts it down.
	/// </summary>
	public int time_start;
	[System.NonSerialized]
	public static bool mission_start;
	[System.NonSerialized]
	public static int enemy_kill_count;
	public string mission_end_url;
	public string fight_end_url;
	/// <summary>
	/// Failed post count shared by mission_end and fight_end; only the first failure triggers a
	/// retry, so one failed post uses up the retry for the other as well.
	/// </summary>
	public int end_time;
	public TextMesh quit_time;
	public void Start ()
	{
		// Quit-button countdown: with check_time called once a second, the button stays hidden for
		// 60 calls.
		time_start = 60;
		// The serialized URL fields hold only the part after user_data.server_url, which is
		// prepended here.
		mission_end_url = user_data.server_url + mission_end_url;
		fight_end_url = user_data.server_url + fight_end_url;
		enemy_kill_count = 0;
		mission_start = false;
		// Hide every mode panel and result panel first, then show only the panel for the current
		// game_type; the help type matches none of the branches and shows none.
		score_bar.SetActive (false);
		kill_mark.SetActive (false);
		onevone_all.SetActive (false);
		death_all.SetActive (false);
		team_all.SetActive (false);
		mission_all.SetActive (false);
		plane_state_all.SetActive (false);
		zhunxin.SetActive (false);
		fight_button_all.SetActive (false);
		final_text_bar.SetActive (false);
		exp_bar.SetActive (false);
		rewards_bar.SetActive (false);
		jinbi_bar.SetActive (false);
		final_bar_all.SetActive (false);
		if (user_data.game_type == "onevone") {
			onevone_all.SetActive (true);
		} else {
			if (user_data.game_type == "deathmatch") {
				death_all.SetActive (true);
			} else {
				if (user_data.game_type == "teamfight") {
					team_all.SetActive (true);
				} else {
					if (user_data.game_type == "mission") {
						mission_all.SetActive (true);
						// Mission mode has no scoreboard button.
						button_score.SetActive (false);
					}
				}
			}
		}
		// Three empty pushes fill every feed slot with blank text and type 9, which clears any
		// text and icons left in the scene.
		update_info_bar (string.Empty, 9);
		update_info_bar (string.Empty, 9);
		update_info_bar (string.Empty, 9);
		// Starts the 5-second idle timer that Update uses to scroll the feed.
		update_time = Time.time;
	}
	
	public void Update ()
	{
		// Bars are drawn only while both plane components exist; Unity's overloaded bool is false
		// once they are destroyed.
		if (plane_sys && plane_info) {
			// Remaining heat capacity as a fraction; with a max of 100 and a count of 25 the bar's
			// x scale becomes 0.75.
			float machinegun_rate = (plane_sys.machinegun_sys.machinegun_overheat_max - plane_sys.machinegun_sys.machinegun_overheat_count) / plane_sys.machinegun_sys.machinegun_overheat_max;
			Vector3 machinegun_scale = machingun_enegy.transform.localScale;
			machinegun_scale.x = machinegun_rate;
			machingun_enegy.transform.localScale = machinegun_scale;
			if (plane_sys.machinegun_sys.machinegun_overheat) {
				if (!machinegun_over.activeSelf) {
					machinegun_over.SetActive (true);
				}
			} else {
				if (machinegun_over.activeSelf) {
					machinegun_over.SetActive (false);
				}
			}
			// A plane without a sniper component gets an empty bar with the over marker shown, so
			// the slot reads as unavailable.
			if (plane_sys.sniper_sys) {
				// Reload progress as a fraction: with a max of 4 and 1 left, the bar is at 0.75,
				// and the over marker stays on until reload reaches 0.
				float sniper_rate = (plane_sys.sniper_sys.sniper_reload_max - plane_sys.sniper_sys.sniper_reload) / plane_sys.sniper_sys.sniper_reload_max;
				Vector3 sniper_scale = sniper_enegy.transform.localScale;
				sniper_scale.x = sniper_rate;
				sniper_enegy.transform.localScale = sniper_scale;
				if (plane_sys.sniper_sys.sniper_reload > 0) {
					if (!sniper_over.activeSelf) {
						sniper_over.SetActive (true);
					}
				} else {
					if (sniper_over.activeSelf) {
						sniper_over.SetActive (false);
					}
				}
			} else {
				if (sniper_enegy.transform.localScale.x != 0) {
					Vector3 sniper_scale = sniper_enegy.transform.localScale;
					sniper_scale.x = 0;
					sniper_enegy.transform.localScale = sniper_scale;
				}
				if (!sniper_over.activeSelf) {
					sniper_over.SetActive (true);
				}
			}
			if (plane_sys.shootgun_sys) {
				float shootgun_rate = (plane_sys.shootgun_sys.shootgun_reload_max - plane_sys.shootgun_sys.shootgun_reload) / plane_sys.shootgun_sys.shootgun_reload_max;
				Vector3 shootgun_scale = shootgun_enegy.transform.localScale;
				shootgun_scale.x = shootgun_rate;
				shootgun_enegy.transform.localScale = shootgun_scale;
				if (plane_sys.shootgun_sys.shootgun_reload > 0) {
					if (!shootgun_over.activeSelf) {
						shootgun_over.SetActive (true);
					}
				} else {
					if (shootgun_over.activeSelf) {
						shootgun_over.SetActive (false);
					}
				}
			} else {
				if (shootgun_enegy.transform.localScale.x != 0) {
					Vector3 shootgun_scale = shootgun_enegy.transform.localScale;
					shootgun_scale.x = 0;
					shootgun_enegy.transform.localScale = shootgun_scale;
				}
				if (!shootgun_over.activeSelf) {
					shootgun_over.SetActive (true);
				}
			}
			// This fraction rises as plane_enegy falls: with a max of 100 and 30 left the bar
			// reaches 0.7.
			float enegy_rate = (plane_sys.plane_enegy_max - plane_sys.plane_enegy) / plane_sys.plane_enegy_max;
			Vector3 enegy_scale = enegy_enegy.transform.localScale;
			enegy_scale.x = enegy_rate;
			enegy_enegy.transform.localScale = enegy_scale;
			if (plane_sys.plane_out_enegy) {
				if (!enegy_over.activeSelf) {
					enegy_over.SetActive (true);
				}
			} else {
				if (enegy_over.activeSelf) {
					enegy_over.SetActive (false);
				}
			}
		}
		// Buttons are 3D objects hit by a ray from the UI camera, so each needs a collider within
		// 100 units of that camera.
		Ray ray = cam_ui.ScreenPointToRay (Input.mousePosition);
		RaycastHit hit;
		if (Physics.Raycast (ray, out hit, 100)) {
			if (Input.GetMouseButtonDown (0)) {
				if (hit.collider.gameObject == button_quit) {
					// The button shrinks while pressed; a mouse release anywhere on screen
					// restores both buttons further down.
					hit.transform.localScale = new Vector3 (0.9f, 0.9f, 0.9f);
					AudioSource.PlayClipAtPoint (button_sound, transform.position);
				}
				if (hit.collider.gameObject == button_score) {
					hit.transform.localScale = new Vector3 (0.9f, 0.9f, 0.9f);
					if (score_bar.activeSelf) {
						score_bar.SetActive (false);
					} else {
						score_bar.SetActive (true);
						// Refresh at once when the board opens instead of waiting for the next
						// scheduled update.
						update_player_score ();
					}
					AudioSource.PlayClipAtPoint (button_sound, transform.position);
				}
			}
			if (Input.GetMouseButtonUp (0)) {
				if (hit.collider.gameObject == button_quit) {
					// Quit acts on release. Outside mission mode, leaving while another plane,
					// alive or dead, is still in the scene counts as desertion; alone with at
					// least one kill, the normal results and rewards are given; otherwise it
					// simply quits.
					if (user_data.game_type != "mission") {
						if (GameObject.FindGameObjectsWithTag ("Player").Length > 1 || GameObject.FindGameObjectsWithTag ("dead_plane").Length > 0) {
							StartCoroutine (retreat ());
						} else {
							if (kill_score > 0) {
								StartCoroutine (final_score ());
							} else {
								StartCoroutine (quit ());
							}
						}
					} else {
						StartCoroutine (quit ());
					}
				}
			}
		}
		if (Input.GetMouseButtonUp (0)) {
			button_quit.transform.localScale = new Vector3 (1, 1, 1);
			button_score.transform.localScale = new Vector3 (1, 1, 1);
		}
		// Holding i shows the scoreboard only while the key is down.
		if (Input.GetKeyDown ("i")) {
			score_bar.SetActive (true);
		}
		if (Input.GetKeyUp ("i")) {
			score_bar.SetActive (false);
		}
		// After 5 seconds with no new message, an empty entry is pushed, so old lines scroll off
		// one every 5 seconds while the feed stays quiet.
		if (Time.time - update_time > 5) {
			update_info_bar (string.Empty, 9);
		}
	}
	
	/// <summary>
	/// A count_in of 1 adds one kill mark; any other value clears them all and resets the count.
	/// </summary>
	public void update_kill_count (int count_in)
	{
		if (count_in == 1) {
			Vector3 mark_position = new Vector3 ();
			// Marks fill a grid four per row, with integer division choosing the row: for
			// kill_count 5, x is 1*0.25-1.35 = -1.1 and y is 0.8-1*0.15 = 0.65.
			mark_position.x = kill_count % 4 * 0.25f - 1.35f;
			mark_position.y = 0.8f - kill_count / 4 * 0.15f;
			mark_position.z = 2;
			GameObject new_mark = (GameObject)Instantiate (kill_mark, mark_position, kill_mark.transform.rotation);
			new_mark.transform.parent = kill_mark_all.transform;
			// The local position is set again after parenting so the grid offsets are relative to
			// kill_mark_all.
			new_mark.transform.localPosition = mark_position;
			new_mark.SetActive (true);
			kill_count++;
		} else {
			kill_count = 0;
			foreach (Transform mark in kill_mark_all.transform) {
				Destroy (mark.gameObject);
			}
		}
	}
	
	public IEnumerator quit ()
	{
		// The guard matters because final_score, retreat and the network callbacks can each start
		// quit.
		if (!in_quit) {
			print ("quit!");
			in_quit = true;
			mask_effect.dark ();
			if (uLink.Network.isServer) {
				// A hosting player also removes the game from the master server list before it
				// disconnects.
				uLink.MasterServer.UnregisterHost ();
			}
			uLink.Network.Disconnect ();
			close_all ();
			// The 2-second wait lets the dark mask effect play before the scene changes.
			yield return new WaitForSeconds (2);
			// The loading scene reads this static to know which level to load next.
			loading.levelname = "main";
			Application.LoadLevel ("loading");
		}
	}
	
	/// <summary>
	/// Hides all HUD groups; the result panels under final_bar_all are shown again afterwards by
	/// final_score or retreat.
	/// </summary>
	public void close_all ()
	{
		button_all.SetActive (false);
		info_all.SetActive (false);
		type_all.SetActive (false);
		plane_state_all.SetActive (false);
		score_bar.SetActive (false);
		kill_mark_all.SetActive (false);
		zhunxin.SetActive (false);
		fight_button_all.SetActive (false);
		final_bar_all.SetActive (false);
	}
	
	public void update_info_bar (string info_in, int weapon_type)
	{
		// Shifts the icon history down one slot and then the text history; the oldest entry in
		// slot 2 is dropped.
		killtype_cache [2] = killtype_cache [1];
		killtype_cache [1] = killtype_cache [0];
		killtype_cache [0] = weapon_type;
		// All icons are cleared first so that only the three current types stay visible.
		reset_killtype_mark ();
		if (killtype_cache [0] < 3) {
			info_killtype_01 [killtype_cache [0]].SetActive (true);
		}
		if (killtype_cache [1] < 3) {
			info_killtype_02 [killtype_cache [1]].SetActive (true);
		}
		if (killtype_cache [2] < 3) {
			info_killtype_03 [killtype_cache [2]].SetActive (true);
		}
		info_text_mesh [2].text = info_text_mesh [1].text;
		info_text_mesh [1].text = info_text_mesh [0].text;
		info_text_mesh [0].text = info_in;
		update_time = Time.time;
	}
	
	public void reset_killtype_mark ()
	{
		for (int i = 0; i < info_killtype_01.Length; i++) {
			info_killtype_01 [i].SetActive (false);
		}
		for (int i = 0; i < info_killtype_02.Length; i++) {
			info_killtype_02 [i].SetActive (false);
		}
		for (int i = 0; i < info_killtype_03.Length; i++) {
			info_killtype_03 [i].SetActive (false);
		}
	}
	
	/// <summary>
	/// Rebuilds the scoreboard and checks every mode's end condition; it is called every 0.5 s
	/// through InvokeRepeating and also when the board is opened.
	/// </summary>
	public void update_player_score ()
	{
		if (score_manager && plane_sys) {
			if (user_data.game_type != "help") {
				// Combat HUD is shown only while the plane is alive and enabled and the match is
				// still running; help mode leaves these panels alone.
				if (plane_info.plane_hp > 0 && plane_sys.enabled && !in_quit && !battle_end) {
					plane_state_all.SetActive (true);
					zhunxin.SetActive (true);
					fight_button_all.SetActive (true);
				} else {
					plane_state_all.SetActive (false);
					zhunxin.SetActive (false);
					fight_button_all.SetActive (false);
				}
			}
			id_text.text = "ID:";
			kill_text.text = "KILL:";
			dead_text.text = "DEAD:";
			for (int i = 0; i < team_green_mark_all.Length; i++) {
				team_green_mark_all [i].SetActive (false);
			}
			for (int i = 0; i < team_red_mark_all.Length; i++) {
				team_red_mark_all [i].SetActive (false);
			}
			int row = 0;
			// Slots whose id is empty are skipped, so row counts only filled slots and can be
			// smaller than index.
			for (int index = 0; index < score_manager.id_all.Length; index++) {
				if (score_manager.id_all [index] != string.Empty) {
					id_text.text = id_text.text + "\n" + score_manager.id_all [index];
					kill_text.text = kill_text.text + "\n" + score_manager.kill_all [index].ToString ("f0");
					dead_text.text = dead_text.text + "\n" + score_manager.dead_all [index].ToString ("f0");
					// The local player's own kill and death counts come from the row whose id
					// matches player_name.
					if (score_manager.id_all [index] == plane_info.player_name) {
						kill_score = score_manager.kill_all [index];
						dead_score = score_manager.dead_all [index];
					}
					// Rows are colored by comparing each player's group with the name of the local
					// plane's parent object.
					if (score_manager.grounp_name_all [index] != plane_sys.transform.parent.name) {
						team_green_mark_all [row].SetActive (false);
						team_red_mark_all [row].SetActive (true);
					} else {
						team_green_mark_all [row].SetActive (true);
						team_red_mark_all [row].SetActive (false);
					}
					// In onevone mode the first two filled rows feed the two name and score
					// panels, and the row that is not the local player sets ovo_kill_score; a side
					// reaching 3 kills ends the match.
					if (row == 0 && user_data.game_type == "onevone") {
						name_text01.text = score_manager.id_all [index];
						score_text01.text = score_manager.kill_all [index].ToString ("f0") + " / " + 3;
						if (plane_info.player_name != score_manager.id_all [index]) {
							ovo_kill_score = score_manager.kill_all [index];
						}
						if (score_manager.kill_all [index] >= 3 && !battle_end) {
							StartCoroutine (final_score ());
						}
					}
					if (row == 1 && user_data.game_type == "onevone") {
						name_text02.text = score_manager.id_all [index];
						score_text02.text = score_manager.kill_all [index].ToString ("f0") + " / " + 3;
						if (plane_info.player_name != score_manager.id_all [index]) {
							ovo_kill_score = score_manager.kill_all [index];
						}
						if (score_manager.kill_all [index] >= 3 && !battle_end) {
							StartCoroutine (final_score ());
						}
					}
					// max_player keeps the largest row count seen so far, so it never decreases
					// when players leave.
					if (max_player < row + 1) {
						max_player = row + 1;
					}
					row = row + 1;
				}
			}
			// The bars are drawn from the local team's side: in grounp00 green shows team_green,
			// and in any other group the two scores are swapped so green is still the player's own
			// team.
			if (plane_sys.transform.parent) {
				Vector3 green_scale;
				Vector3 red_scale;
				if (plane_sys.transform.parent.name == "grounp00") {
					green_scale = team_green_enegy.transform.localScale;
					green_scale.x = score_manager.team_green / 12.1f;
					team_green_enegy.transform.localScale = green_scale;
					red_scale = team_red_enegy.transform.localScale;
					red_scale.x = score_manager.team_red / 12.1f;
					team_red_enegy.transform.localScale = red_scale;
					team_green_cache = score_manager.team_green;
					team_red_cache = score_manager.team_red;
				} else {
					red_scale = team_red_enegy.transform.localScale;
					red_scale.x = score_manager.team_green / 12.1f;
					team_red_enegy.transform.localScale = red_scale;
					green_scale = team_green_enegy.transform.localScale;
					green_scale.x = score_manager.team_red / 12.1f;
					team_green_enegy.transform.localScale = green_scale;
					team_green_cache = score_manager.team_red;
					team_red_cache = score_manager.team_green;
				}
				// In teamfight mode the match ends as soon as either team score reaches 0 or less.
				if (team_red_cache <= 0 || team_green_cache <= 0) {
					if (!battle_end && user_data.game_type == "teamfight") {
						StartCoroutine (final_score ());
					}
				}
			}
			time_text.text = score_manager.time_left.ToString ("f0");
			time_cache = score_manager.time_left;
			// Deathmatch ends when score_manager's clock reaches 0.
			if (time_cache <= 0 && !battle_end && user_data.game_type == "deathmatch") {
				StartCoroutine (final_score ());
			}
			if (user_data.game_type == "mission") {
				mission_text.text = "MISSION: " + enemy_kill_count + " / " + user_data.cur_mission_enemy.Length;
			}
		}
		// Mission checks run even when plane_sys is gone, since a destroyed plane is itself a
		// losing end condition; mission_start must be true before either ending can fire.
		if (user_data.game_type == "mission") {
			if (enemy_kill_count == user_data.cur_mission_enemy.Length || !plane_sys) {
				if (mission_start && !battle_end) {
					StartCoroutine (final_score ());
				}
			}
		}
	}
	
	public IEnumerator final_score ()
	{
		background_music.audio.Stop ();
		close_all ();
		battle_end = true;
		// Rewards depend on mode and result. Coins are a result multiplier times an experience
		// factor times kill_score, plus a base bonus; at user_exp 0 both factors are 1, so a
		// onevone win with 2 kills gives 512*1*2 + 120 = 1144.
		if (user_data.game_type == "onevone") {
			if (kill_score > ovo_kill_score) {
				final_text.text = "YOU WIN !";
				final_jinbi = 512 * ((user_data.user_exp + 1000.1f) / 1000.1f) * kill_score + 120 * (user_data.user_exp + 400.1f) / 400.1f;
				AudioSource.PlayClipAtPoint (win_sound, transform.position);
			} else {
				if (kill_score < ovo_kill_score) {
					final_text.text = "YOU LOST !";
					// Each loss or draw adds 1 to the special counter in PlayerPrefs.
					PlayerPrefs.SetInt ("special", PlayerPrefs.GetInt ("special") + 1);
					final_jinbi = 256 * ((user_data.user_exp + 1000.1f) / 1000.1f) * kill_score + 120 * (user_data.user_exp + 400.1f) / 400.1f;
					AudioSource.PlayClipAtPoint (lost_sound, transform.position);
				} else {
					if (kill_score == ovo_kill_score) {
						final_text.text = "NO WINNER !";
						PlayerPrefs.SetInt ("special", PlayerPrefs.GetInt ("special") + 1);
						final_jinbi = 345 * ((user_data.user_exp + 1000.1f) / 1000.1f) * kill_score + 120 * (user_data.user_exp + 400.1f) / 400.1f;
						AudioSource.PlayClipAtPoint (lost_sound, transform.position);
					}
				}
			}
			// The float cast keeps the kill-to-death ratio from using integer division: 2 kills
			// and 0 deaths at user_exp 0 give 2/2*1 + 2 + 3 = 6.
			final_exp = (float)kill_score / (dead_score + 2) * ((user_data.user_exp + 1000.1f) / 1000.1f) + kill_score + 3;
			StartCoroutine (fight_end ());
		} else {
			if (user_data.game_type == "deathmatch") {
				final_text.text = "BATTLE ENDED !";
				PlayerPrefs.SetInt ("special", PlayerPrefs.GetInt ("special") + 1);
				final_jinbi = 411 * ((user_data.user_exp + 1000.1f) / 1000.1f) * kill_score + 120 * (user_data.user_exp + 400.1f) / 400.1f;
				final_exp = (float)kill_score / (dead_score + 2) * ((user_data.user_exp + 1000.1f) / 1000.1f) + kill_score + 3;
				StartCoroutine (fight_end ());
				AudioSource.PlayClipAtPoint (win_sound, transform.position);
			} else {
				if (user_data.game_type == "teamfight") {
					// Team results compare the cached scores, which are already oriented so that
					// green is the player's own team.
					if (team_green_cache > team_red_cache) {
						final_text.text = "YOUR TEAM WIN !";
						final_jinbi = 513 * ((user_data.user_exp + 1000.1f) / 1000.1f) * kill_score + 120 * (user_data.user_exp + 400.1f) / 400.1f;
						AudioSource.PlayClipAtPoint (win_sound, transform.position);
					} else {
						if (team_green_cache < team_red_cache) {
							final_text.text = "YOUR TEAM LOST !";
							PlayerPrefs.SetInt ("special", PlayerPrefs.GetInt ("special") + 1);
							final_jinbi = 362 * ((user_data.user_exp + 1000.1f) / 1000.1f) * kill_score + 120 * (user_data.user_exp + 400.1f) / 400.1f;
							AudioSource.PlayClipAtPoint (lost_sound, transform.position);
						} else {
							if (team_green_cache == team_red_cache) {
								final_text.text = "NO WINNER !";
								PlayerPrefs.SetInt ("special", PlayerPrefs.GetInt ("special") + 1);
								final_jinbi = 453 * ((user_data.user_exp + 1000.1f) / 1000.1f) * kill_score + 120 * (user_data.user_exp + 400.1f) / 400.1f;
								AudioSource.PlayClipAtPoint (lost_sound, transform.position);
							}
						}
					}
					final_exp = (float)kill_score / (dead_score + 2) * ((user_data.user_exp + 1000.1f) / 1000.1f) + kill_score + 3;
					StartCoroutine (fight_end ());
				} else {
					if (user_data.game_type == "mission") {
						// A mission win uses the mission's fixed rewards and reports through
						// mission_end; a loss gives one experience per enemy killed and reports
						// through fight_end.
						if (enemy_kill_count == user_data.cur_mission_enemy.Length) {
							final_text.text = "YOU WIN !";
							final_jinbi = user_data.cur_mission_jinbi;
							final_exp = user_data.cur_mission_exp;
							AudioSource.PlayClipAtPoint (win_sound, transform.position);
							StartCoroutine (mission_end ());
						}
						if (!plane_sys) {
							PlayerPrefs.SetInt ("special", PlayerPrefs.GetInt ("special") + 1);
							final_text.text = "YOU LOST !";
							final_jinbi = 0;
							final_exp = enemy_kill_count;
							AudioSource.PlayClipAtPoint (lost_sound, transform.position);
							StartCoroutine (fight_end ());
						}
						print ("mission finshi");
					}
				}
			}
		}
		jinbi_text.text = final_jinbi.ToString ("f0");
		exp_text.text = final_exp.ToString ("f0");
		// Result panels appear one at a time: 2 s, then four steps of 0.5 s, then 4 s before
		// quitting, so about 8 s in all.
		yield return new WaitForSeconds (2);
		final_bar_all.SetActive (true);
		yield return new WaitForSeconds (0.5f);
		AudioSource.PlayClipAtPoint (button_sound, transform.position);
		final_text_bar.SetActive (true);
		yield return new WaitForSeconds (0.5f);
		AudioSource.PlayClipAtPoint (button_sound, transform.position);
		exp_bar.SetActive (true);
		yield return new WaitForSeconds (0.5f);
		AudioSource.PlayClipAtPoint (button_sound, transform.position);
		rewards_bar.SetActive (true);
		yield return new WaitForSeconds (0.5f);
		AudioSource.PlayClipAtPoint (button_sound, transform.position);
		jinbi_bar.SetActive (true);
		yield return new WaitForSeconds (4);
		StartCoroutine (quit ());
	}
	
	public IEnumerator mission_end ()
	{
		WWWForm userForm = new WWWForm ();
		userForm.AddField ("user_name", user_data.user_name);
		userForm.AddField ("user_pw", user_data.user_pw);
		userForm.AddField ("user_mission_id", user_data.cur_mission_id);
		userForm.AddField ("user_hash", user_data.user_hash);
		userForm.AddField ("user_id", user_data.user_id);
		// Posts the account fields and the mission id; on a network error it waits 3 s and tries
		// once more through re_mission_end.
		WWW user_data_WWW = new WWW (mission_end_url, userForm);
		yield return user_data_WWW;
		if (string.IsNullOrEmpty (user_data_WWW.error)) {
			print (user_data_WWW.text);
		} else {
			end_time = end_time + 1;
			if (end_time <= 1) {
				yield return new WaitForSeconds (3);
				re_mission_end ();
			}
		}
	}
	
	public void re_mission_end ()
	{
		StartCoroutine (mission_end ());
	}
	
	public IEnumerator fight_end ()
	{
		WWWForm userForm = new WWWForm ();
		userForm.AddField ("user_name", user_data.user_name);
		userForm.AddField ("user_pw", user_data.user_pw);
		// Rewards are truncated to whole numbers before they are sent.
		userForm.AddField ("user_jinbi", (int)final_jinbi);
		userForm.AddField ("user_exp", (int)final_exp);
		userForm.AddField ("user_hash", user_data.user_hash);
		userForm.AddField ("user_id", user_data.user_id);
		WWW user_data_WWW = new WWW (fight_end_url, userForm);
		yield return user_data_WWW;
		// Only a transport error counts as a failure here; the response text is not checked.
		if (!string.IsNullOrEmpty (user_data_WWW.error)) {
			end_time = end_time + 1;
			if (end_time <= 1) {
				yield return new WaitForSeconds (3);
				re_fight_end ();
			}
		}
	}
	
	public void re_fight_end ()
	{
		StartCoroutine (fight_end ());
	}
	
	/// <summary>
	/// Server-side cleanup for a departed client: in onevone the match is ended, then the leaver's
	/// plane is found by its network owner among live or dead planes, removed from the scores, and
	/// announced to everyone.
	/// </summary>
	public void uLink_OnPlayerDisconnected (uLink.NetworkPlayer player)
	{
		if (uLink.Network.isServer) {
			if (user_data.game_type == "onevone") {
				name_text01.text = "waiting...";
				score_text01.text = 0 + " / " + 3;
				name_text02.text = "waiting...";
				score_text02.text = 0 + " / " + 3;
				if (!battle_end) {
					StartCoroutine (final_score ());
				}
			}
			GameObject[] players = GameObject.FindGameObjectsWithTag ("Player");
			for (int i = 0; i < players.Length; i++) {
				// Both loops stop at their first match, so one score entry per tagged group is
				// removed.
				if (((uLink.NetworkView)players [i].GetComponent (typeof(uLink.NetworkView))).owner == player) {
					plane_info leaving_info = (plane_info)players [i].GetComponent ("plane_info");
					string leaving_name = leaving_info.player_name;
					score_manager.remove_player (leaving_name);
					((uLink.NetworkView)score_manager.GetComponent (typeof(uLink.NetworkView))).RPC<string> ("update_info", uLink.RPCMode.All, leaving_name + " LEAVED GAME!.");
					break;
				}
			}
			GameObject[] dead_planes = GameObject.FindGameObjectsWithTag ("dead_plane");
			for (int i = 0; i < dead_planes.Length; i++) {
				if (((uLink.NetworkView)dead_planes [i].GetComponent (typeof(uLink.NetworkView))).owner == player) {
					plane_info leaving_info = (plane_info)dead_planes [i].GetComponent ("plane_info");
					string leaving_name = leaving_info.player_name;
					score_manager.remove_player (leaving_name);
					((uLink.NetworkView)score_manager.GetComponent (typeof(uLink.NetworkView))).RPC<string> ("update_info", uLink.RPCMode.All, leaving_name + " LEAVED GAME!.");
					break;
				}
			}
			// Buffered RPCs and objects owned by the player are removed so that later joiners do
			// not recreate them.
			uLink.Network.RemoveRPCs (player);
			uLink.Network.DestroyPlayerObjects (player);
		}
	}
	
	public IEnumerator uLink_OnFailedToConnect (uLink.NetworkConnectionError error)
	{
		if (!battle_end) {
			update_info_bar ("FAILED TO CONNECT!", 9);
			print (error);
			yield return new WaitForSeconds (2.5f);
			// A failed connection leaves without results, while a lost connection below still
			// shows the result sequence.
			StartCoroutine (quit ());
		}
	}
	
	public IEnumerator uLink_OnDisconnectedFromServer (uLink.NetworkDisconnection info)
	{
		if (!battle_end) {
			update_info_bar ("DISCONNECTED FROM SERVER!", 9);
			yield return new WaitForSeconds (2.5f);
			StartCoroutine (final_score ());
		}
	}
	
	public IEnumerator uLink_OnServerUninitialized (uLink.NetworkDisconnection info)
	{
		if (!battle_end) {
			update_info_bar ("DISCONNECTED FROM SERVER!", 9);
			yield return new WaitForSeconds (2.5f);
			StartCoroutine (final_score ());
		}
	}
	
	public void uLink_OnFailedToConnectToMasterServer (uLink.NetworkConnectionError info)
	{
	}
	
	/// <summary>
	/// One second after a pause, an unfinished online match is treated as desertion; help and
	/// mission modes are exempt.
	/// </summary>
	public IEnumerator OnApplicationPause ()
	{
		yield return new WaitForSeconds (1);
		if (user_data.game_type != "help" && user_data.game_type != "mission" && !battle_end) {
			StartCoroutine (retreat ());
		}
	}
	
	public IEnumerator retreat ()
	{
		// Ends the match with zero rewards and shows DESERTER!, using the same staged reveal and
		// timings as final_score; no reward post is made.
		PlayerPrefs.SetInt ("special", PlayerPrefs.GetInt ("special") + 1);
		background_music.audio.Stop ();
		close_all ();
		battle_end = true;
		AudioSource.PlayClipAtPoint (lost_sound, transform.position);
		final_text.text = "DESERTER!";
		final_jinbi = 0;
		final_exp = 0;
		jinbi_text.text = final_jinbi.ToString ("f0");
		exp_text.text = final_exp.ToString ("f0");
		yield return new WaitForSeconds (2);
		final_bar_all.SetActive (true);
		yield return new WaitForSeconds (0.5f);
		AudioSource.PlayClipAtPoint (button_sound, transform.position);
		final_text_bar.SetActive (true);
		yield return new WaitForSeconds (0.5f);
		AudioSource.PlayClipAtPoint (button_sound, transform.position);
		exp_bar.SetActive (true);
		yield return new WaitForSeconds (0.5f);
		AudioSource.PlayClipAtPoint (button_sound, transform.position);
		rewards_bar.SetActive (true);
		yield return new WaitForSeconds (0.5f);
		AudioSource.PlayClipAtPoint (button_sound, transform.position);
		jinbi_bar.SetActive (true);
		yield return new WaitForSeconds (4);
		StartCoroutine (quit ());
	}
	
	/// <summary>
	/// Called once a second; the quit button stays hidden and the remaining seconds are shown until
	/// time_start reaches 0, then the text is cleared.
	/// </summary>
	public void check_time ()
	{
		time_start = time_start - 1;
		if (time_start <= 0) {
			quit_time.text = string.Empty;
			if (!button_quit.activeSelf) {
				button_quit.SetActive (true);
			}
		} else {
			quit_time.text = time_start.ToString ();
			if (button_quit.activeSelf) {
				button_quit.SetActive (false);
			}
		}
	}
	
	public void Main ()
	{
		// The scoreboard refresh starts after 3 s and repeats every 0.5 s, and the countdown runs
		// at once and then every second, so the first value shown is 59.
		InvokeRepeating ("update_player_score", 3, 0.5f);
		InvokeRepeating ("check_time", 0, 1);
	}
}
