/*
 * Runs the fight tutorial, showing one line of help_asset per page and advancing with the next
 * button. Pages whose index is in player_con_id hide the help and show the fight UI until another
 * class sets the static action_done. Update then starts continue_help, which waits, clears
 * wait_action and shows that same page with the UI hidden. After the last line, end_help stores
 * "help" as 1, fades the mask to dark and loads login through the loading scene. help_text_id,
 * action_done and wait_action are static, shared across instances.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class help_fight : MonoBehaviour {
		public int[] player_con_id;

		public in_game_ui in_game_ui;

		public TextAsset help_asset;

		public string[] help_text;

		public TextMesh help_text_mesh;



		[System.NonSerialized]
		public static int help_text_id;



		[System.NonSerialized]
		public static bool action_done;

		[System.NonSerialized]
		public static bool wait_action;

		public GameObject help_mask;

		public GameObject next_button;

		public Camera cam_ui;

		public cam_sys cam_sys;

		public float wait_time;

		public GameObject plane;

		public GameObject[] help_pic;

		public AudioClip button_sound;

		public mask_effect mask_effect;

		public IEnumerator Start ()
  {
			wait_time = 0;
			user_data.game_type = "help";
			// Splits on '\n' only, so each array entry is one page of text.
			help_text = help_asset.text.Split ("\n" [0]);
			close_ui ();
			close_help ();
			action_done = false;
			wait_action = false;
			reset_pic ();

			// The one-second pause comes before the first page; bright then starts the mask fading
			// to transparent.
			yield return new WaitForSeconds (1);
			help_text_id = 0;
			show_help (help_text_id);
			mask_effect.bright ();
	}



		public void Update ()
	 {
			if (Input.GetMouseButtonDown (0)) {
					Ray ray = cam_ui.ScreenPointToRay (Input.mousePosition);  
			RaycastHit hit = new RaycastHit ();  
					if (Physics.Raycast (ray, out hit, 100) && hit.collider == next_button.collider) {
							// The id advances before the check, so an action page is the id shown
							// afterwards: id 3 shown, click, id 4 in player_con_id, and
							// continue_help later shows page 4.
							help_text_id++;
							if (System.Array.IndexOf (player_con_id, help_text_id) >  - 1) {
									close_help ();
									show_ui ();
									wait_action = true;

									// Pages 4 and 7 hold the UI for five extra seconds after the
									// action is reported; others resume after only the half second
									// in continue_help.
									if (help_text_id == 4 || help_text_id == 7)
											wait_time = 5;
									else
											wait_time = 0;

							} else if (help_text_id<help_text.Length)
									show_help (help_text_id);
							else
									StartCoroutine (end_help ());
							AudioSource.PlayClipAtPoint (button_sound, this.transform.position);
					}  
			}

			// Clearing the flag right after starting the coroutine starts it once per report.
			if (action_done) {
					StartCoroutine (continue_help ());
					action_done = false;
			}
	}



		public IEnumerator continue_help ()
  {
			yield return new WaitForSeconds (wait_time);
			wait_action = false;
			yield return new WaitForSeconds (0.5f);
			close_ui ();
			show_help (help_text_id);
	}



		public IEnumerator end_help ()
  {
			PlayerPrefs.SetInt("help", 1);
			close_ui ();
			close_help ();
			mask_effect.dark ();
			yield return new WaitForSeconds (1.5f);
			loading.levelname = "login";
			Application.LoadLevel ("loading");
	}



		public void show_ui ()
	 {
			in_game_ui.plane_state_all.SetActive (true);
			in_game_ui.fight_button_all.SetActive (true);
			in_game_ui.zhunxin.SetActive (true);
	}



		public void close_ui ()
	 {
			in_game_ui.plane_state_all.SetActive (false);
			in_game_ui.fight_button_all.SetActive (false);
			in_game_ui.zhunxin.SetActive (false);
	}




		public void show_help (int id )
	 {
			reset_pic ();
			help_text_mesh.text = string.Empty;
			// A hyphen and line break go before characters 45, 90 and 135, e.g. a 100-character
			// line becomes rows of 45, 45 and 10.
			for (int i = 0; i<help_text[id].Length; i++) {
					if (i == 45 || i == 90 || i == 135)
							help_text_mesh.text += "-" + "\n";
					help_text_mesh.text += help_text [id] [i];
			}

			help_mask.SetActive (true);

			// Picks at most one picture per page by index into help_pic; unlisted pages show text
			// only, since reset_pic has already hidden all pictures.
			if (id == 8) {
					help_pic [11].SetActive (true);

			} else if (id == 9) {
					help_pic [10].SetActive (true);

			} else if (id == 10 || id == 11 || id == 12) {
					help_pic [3].SetActive (true);
			} else if (id == 14) {
					help_pic [9].SetActive (true);

			} else if (id == 16) {
					help_pic [5].SetActive (true);

			} else if (id == 17) {
					help_pic [2].SetActive (true);

			} else if (id == 19 || id == 20) {
					help_pic [19].SetActive (true);

			} else if (id == 28) {
					help_pic [8].SetActive (true);

			} else if (id == 30) {
					help_pic [7].SetActive (true);

			} else if (id == 37) {
					help_pic [15].SetActive (true);

			} else if (id == 38) {
					help_pic [18].SetActive (true);

			} else if (id == 39) {
					help_pic [1].SetActive (true);

			} else if (id == 40 || id == 41) {
					help_pic [17].SetActive (true);

			} else if (id == 43) {
					help_pic [16].SetActive (true);

			} else if (id == 46) {
					help_pic [14].SetActive (true);

			} else if (id == 52 || id == 53 || id == 54 || id ==55) {
					help_pic [4].SetActive (true);

			} else if (id == 56 || id == 57 || id == 58 || id == 59) {
					help_pic [20].SetActive (true);

			} else if (id == 67 || id == 68) {
					help_pic [11].SetActive (true);

			} else if (id == 76) {
					help_pic [12].SetActive (true);

			} else if (id == 77) {
					help_pic [0].SetActive (true);

			} else if (id == 82 || id == 83) {
					help_pic [6].SetActive (true);

			}



	}



		public void close_help ()
	 {
			help_mask.SetActive (false);
			reset_pic ();
	}



		public void reset_pic ()
	 {
			foreach (GameObject go in help_pic)
					go.SetActive (false);
	}



		public void Main ()
	 {
	}
}
