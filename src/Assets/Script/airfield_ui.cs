/*
 * Drives the airfield plane-selection screen: it fetches a per-plane table from the server (or
 * reuses the copy cached in user_data), shows the selected plane's price, required experience and
 * stat bars, and sends unlock, "make" and current-plane requests. www_data holds one
 * comma-separated record per plane; refresh_data reads it for the plane at cur_plane_id and
 * compares it with player_ui's lists of owned planes and the player's own per-plane records. The
 * bars come from bar_count, which also overwrites plane_data, so refresh_data's later reads of
 * plane_data depend on which bar_count call ran last. Network failures retry a limited number of
 * times, then load the "busy" scene.
 */
using System;
using UnityEngine;
using System.Collections;

[System.Serializable]
public class airfield_ui : MonoBehaviour
{
	public string download_data_url;

	public string update_user_data_url;

	public string unlock_url;

	public string make_url;

	public GameObject connecting;

	/// <summary>
	/// Display names indexed by plane id; refresh_data shows cur_plane[cur_plane_id].
	/// </summary>
	public string[] cur_plane;

	public int cur_plane_id;

	/// <summary>
	/// One comma-separated record per plane, indexed by plane id; fields 0 and 4–13 feed the base
	/// bars, 14 is the price, 15 the currency flag and 16 the required experience.
	/// </summary>
	public string[] www_data;

	/// <summary>
	/// Split record most recently read by bar_count; it is not set anywhere else.
	/// </summary>
	public string[] plane_data;

	/// <summary>
	/// Plane id captured when a make request starts; make_available restores cur_plane_id from it
	/// after reloading user data.
	/// </summary>
	public int cache_id;

	public GameObject armor_add;

	public GameObject armor_base;

	public GameObject speed_add;

	public GameObject speed_base;

	public GameObject control_add;

	public GameObject control_base;

	public GameObject energy_add;

	public GameObject energy_base;

	public GameObject enespd_add;

	public GameObject enespd_base;

	public GameObject mgdmg_add;

	public GameObject mgdmg_base;

	public GameObject mgcool_add;

	public GameObject mgcool_base;

	public GameObject shootdmg_add;

	public GameObject shootdmg_base;

	public GameObject shootreload_add;

	public GameObject shootreload_base;

	public GameObject sniperdmg_add;

	public GameObject sniperdmg_base;

	public GameObject sniperreload_add;

	public GameObject sniperreload_base;

	public TextMesh mg_count;

	public TextMesh shoot_count;

	public TextMesh sniper_count;

	public TextMesh upgrade_point_text;

	public TextMesh plane_text;

	public TextMesh plane_price_text;

	public TextMesh exp_text;

	public GameObject price_icon_jinbi;

	public GameObject price_icon_zuanshi;

	public GameObject available_icon;

	public GameObject lock_icon;

	public GameObject unlock_bar;

	public GameObject upgrade_bar;

	public GameObject state_bar;

	public GameObject make_button;

	public TextMesh make_text;

	/// <summary>
	/// Per-field upper and lower bounds used by bar_count, indexed by the same field numbers as the
	/// plane records.
	/// </summary>
	public float[] max_data;

	public float[] cut_data;

	public player_ui player_ui;

	public mainbar_ui mainbar_ui;

	/// <summary>
	/// Failed download attempts; never reset, so after the first failure one more failure sends the
	/// game to "busy".
	/// </summary>
	public int download_time;

	public int update_time;

	public AudioClip button_sound;

	public AudioClip error_sound;

	public IEnumerator Start()
	{
		// The inspector values hold only paths; the server base is prepended once here, so Start
		// must run only once per instance.
		download_data_url = user_data.server_url + download_data_url;
		update_user_data_url = user_data.server_url + update_user_data_url;
		unlock_url = user_data.server_url + unlock_url;
		make_url = user_data.server_url + make_url;
		download_time = 0;
		update_time = 0;
		mainbar_ui.plane_ready = false;
		// plane_ready stays false during this delay and until the plane table is available.
		yield return new WaitForSeconds(1.5f);
		if (user_data.all_plane_data != null)
		{
			www_data = user_data.all_plane_data;
			mainbar_ui.plane_ready = true;
		}
		else
			this.StartCoroutine_Auto(download_data());
	}

	public void Update()
	{
		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		RaycastHit hitInfo;
		if (Input.GetMouseButtonUp(0))
			make_button.transform.localScale = new Vector3(0.75f, 0.75f, 0.75f);
		if (!Physics.Raycast(ray, out hitInfo, 100))
			return;
		if (Input.GetMouseButtonDown(0) && hitInfo.collider.gameObject == make_button)
		{
			hitInfo.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
			AudioSource.PlayClipAtPoint(button_sound, transform.position);
		}
		if (!Input.GetMouseButtonUp(0))
			return;
		if (hitInfo.collider.gameObject != make_button)
			return;
		// Making costs id*id+7 of user_zuanshi; for plane 3 that is 3*3+7 = 16, the same number
		// refresh_data shows on the button.
		if (this.player_ui.user_zuanshi >= cur_plane_id * cur_plane_id + 7)
		{
			// Hiding the button first stops a second click from starting another request while
			// this one runs.
			make_button.SetActive(false);
			available_icon.SetActive(false);
			cache_id = cur_plane_id;
			this.StartCoroutine_Auto(make_available());
		}
		else
			AudioSource.PlayClipAtPoint(error_sound, transform.position);
	}

	public IEnumerator download_data()
	{
		WWWForm userForm = new WWWForm();
		userForm.AddField("user_hash", user_data.user_hash);
		WWW download_www = new WWW(download_data_url, userForm);
		yield return download_www;
		print(download_www.text);
		if (string.IsNullOrEmpty(download_www.error))
		{
			// Splits the response on '?' into per-plane records and caches them so a later Start
			// can skip the download.
			www_data = download_www.text.Split("?"[0]);
			user_data.all_plane_data = www_data;
			mainbar_ui.plane_ready = true;
		}
		else
		{
			download_time++;
			// The first failure waits 3 seconds and retries through redownload; the second loads
			// "busy".
			if (download_time > 1)
				Application.LoadLevel("busy");
			else
			{
				yield return new WaitForSeconds(3);
				redownload();
			}
		}
	}

	public void redownload()
	{
		this.StartCoroutine_Auto(download_data());
	}

	public void refresh_data()
	{
		upgrade_point_text.text = this.player_ui.user_upgrade_point_str[cur_plane_id];
		plane_text.text = cur_plane[cur_plane_id];
		// Field 14 is shown as the price; field 15 equal to "0" selects the jinbi icon, any other
		// value the zuanshi icon.
		plane_price_text.text = www_data[cur_plane_id].Split(","[0])[14];
		if (www_data[cur_plane_id].Split(","[0])[15] == "0")
		{
			price_icon_jinbi.SetActive(true);
			price_icon_zuanshi.SetActive(false);
		}
		else
		{
			price_icon_zuanshi.SetActive(true);
			price_icon_jinbi.SetActive(false);
		}
		exp_text.text = www_data[cur_plane_id].Split(","[0])[16];
		// Three states: the plane is owned (upgrade bar), the player's max experience reaches the
		// plane's field 16 (lock icon and unlock bar), or neither (available icon, possibly the
		// make button).
		if (System.Array.IndexOf(this.player_ui.user_all_plane_str, cur_plane_id.ToString()) >= 0)
		{
			available_icon.SetActive(false);
			state_bar.SetActive(true);
			make_button.SetActive(false);
			lock_icon.SetActive(false);
			unlock_bar.SetActive(false);
			upgrade_bar.SetActive(true);
		}
		else if (this.player_ui.user_max_exp >= Int32.Parse(www_data[cur_plane_id].Split(","[0])[16]))
		{
			lock_icon.SetActive(true);
			unlock_bar.SetActive(true);
			upgrade_bar.SetActive(false);
			available_icon.SetActive(false);
			state_bar.SetActive(true);
			make_button.SetActive(false);
		}
		else
		{
			available_icon.SetActive(true);
			state_bar.SetActive(false);
			lock_icon.SetActive(false);
			unlock_bar.SetActive(false);
			upgrade_bar.SetActive(false);
			// Finds the lowest-numbered plane among ids 0–27 that needs more experience than
			// user_max_exp and is not owned; only that plane gets the make button. www_data must
			// hold at least 28 records.
			for (int i = 0; i < 28; ++i)
			{
				if (Int32.Parse(www_data[i].Split(","[0])[16]) > this.player_ui.user_max_exp && System.Array.IndexOf(this.player_ui.user_all_plane_str, i.ToString()) < 0)
				{
					if (cur_plane_id == i)
					{
						make_button.SetActive(true);
						make_text.text = (cur_plane_id * cur_plane_id + 7).ToString();
					}
					else
						make_button.SetActive(false);
					break;
				}
			}
		}
		// This call leaves plane_data holding the table record, so the counts shown next come from
		// www_data's fields 1–3.
		float bar = bar_count(0, www_data);
		Vector3 scale = armor_base.transform.localScale;
		scale.x = bar;
		armor_base.transform.localScale = scale;
		mg_count.text = plane_data[1];
		shoot_count.text = plane_data[2];
		sniper_count.text = plane_data[3];
		bar = bar_count(4, www_data);
		scale = speed_base.transform.localScale;
		scale.x = bar;
		speed_base.transform.localScale = scale;
		bar = bar_count(5, www_data);
		scale = control_base.transform.localScale;
		scale.x = bar;
		control_base.transform.localScale = scale;
		bar = bar_count(6, www_data);
		scale = energy_base.transform.localScale;
		scale.x = bar;
		energy_base.transform.localScale = scale;
		bar = bar_count(7, www_data);
		scale = enespd_base.transform.localScale;
		scale.x = bar;
		enespd_base.transform.localScale = scale;
		bar = bar_count(8, www_data);
		scale = mgdmg_base.transform.localScale;
		scale.x = bar;
		mgdmg_base.transform.localScale = scale;
		bar = bar_count(9, www_data);
		scale = mgcool_base.transform.localScale;
		scale.x = bar;
		mgcool_base.transform.localScale = scale;
		bar = bar_count(10, www_data);
		scale = shootdmg_base.transform.localScale;
		scale.x = bar;
		shootdmg_base.transform.localScale = scale;
		bar = bar_count(11, www_data);
		scale = shootreload_base.transform.localScale;
		scale.x = bar;
		shootreload_base.transform.localScale = scale;
		bar = bar_count(12, www_data);
		scale = sniperdmg_base.transform.localScale;
		scale.x = bar;
		sniperdmg_base.transform.localScale = scale;
		bar = bar_count(13, www_data);
		scale = sniperreload_base.transform.localScale;
		scale.x = bar;
		sniperreload_base.transform.localScale = scale;
		// From here plane_data holds the player's record for this plane, so the "0" checks below
		// test the player's own shoot and sniper counts.
		bar = bar_count(0, this.player_ui.user_all_plane_data_str);
		scale = armor_add.transform.localScale;
		scale.x = bar;
		armor_add.transform.localScale = scale;
		bar = bar_count(4, this.player_ui.user_all_plane_data_str);
		scale = speed_add.transform.localScale;
		scale.x = bar;
		speed_add.transform.localScale = scale;
		bar = bar_count(5, this.player_ui.user_all_plane_data_str);
		scale = control_add.transform.localScale;
		scale.x = bar;
		control_add.transform.localScale = scale;
		bar = bar_count(6, this.player_ui.user_all_plane_data_str);
		scale = energy_add.transform.localScale;
		scale.x = bar;
		energy_add.transform.localScale = scale;
		bar = bar_count(7, this.player_ui.user_all_plane_data_str);
		scale = enespd_add.transform.localScale;
		scale.x = bar;
		enespd_add.transform.localScale = scale;
		bar = bar_count(8, this.player_ui.user_all_plane_data_str);
		scale = mgdmg_add.transform.localScale;
		scale.x = bar;
		mgdmg_add.transform.localScale = scale;
		bar = bar_count(9, this.player_ui.user_all_plane_data_str);
		scale = mgcool_add.transform.localScale;
		scale.x = bar;
		mgcool_add.transform.localScale = scale;
		// A count of "0" empties both bars of that weapon instead of computing them.
		if (plane_data[2] == "0")
		{
			scale = shootdmg_add.transform.localScale;
			scale.x = 0;
			shootdmg_add.transform.localScale = scale;
			scale = shootreload_add.transform.localScale;
			scale.x = 0;
			shootreload_add.transform.localScale = scale;
		}
		else
		{
			bar = bar_count(10, this.player_ui.user_all_plane_data_str);
			scale = shootdmg_add.transform.localScale;
			scale.x = bar;
			shootdmg_add.transform.localScale = scale;
			bar = bar_count(11, this.player_ui.user_all_plane_data_str);
			scale = shootreload_add.transform.localScale;
			scale.x = bar;
			shootreload_add.transform.localScale = scale;
		}
		if (plane_data[3] == "0")
		{
			scale = sniperdmg_add.transform.localScale;
			scale.x = 0;
			sniperdmg_add.transform.localScale = scale;
			scale = sniperreload_add.transform.localScale;
			scale.x = 0;
			sniperreload_add.transform.localScale = scale;
		}
		else
		{
			bar = bar_count(12, this.player_ui.user_all_plane_data_str);
			scale = sniperdmg_add.transform.localScale;
			scale.x = bar;
			sniperdmg_add.transform.localScale = scale;
			bar = bar_count(13, this.player_ui.user_all_plane_data_str);
			scale = sniperreload_add.transform.localScale;
			scale.x = bar;
			sniperreload_add.transform.localScale = scale;
		}
	}

	public float bar_count(int id_in, string[] data_in)
	{
		// Stores the record in plane_data as a side effect that refresh_data relies on.
		plane_data = data_in[cur_plane_id].Split(","[0]);
		// Maps a field linearly from cut_data to max_data; a value of exactly 0 gives 0. With cut
		// 100, max 300 and value 150: (150-100)/(300-100) = 0.25. Values below cut give a negative
		// width, as only the upper end is clamped to 1.
		float bar = (float.Parse(plane_data[id_in]) != 0) ? (((float.Parse(plane_data[id_in]) - cut_data[id_in]) / (max_data[id_in] - cut_data[id_in]))) : 0;
		if (bar > 1)
			bar = 1;
		return bar;
	}

	public IEnumerator update_user_data()
	{
		WWWForm wwwForm = new WWWForm();
		wwwForm.AddField("user_hash", user_data.user_hash);
		wwwForm.AddField("user_name", user_data.user_name);
		wwwForm.AddField("user_pw", user_data.user_pw);
		wwwForm.AddField("user_cur_plane", cur_plane_id);
		wwwForm.AddField("user_id", user_data.user_id);
		WWW update_www = new WWW(update_user_data_url, wwwForm);
		yield return update_www;
		if (string.IsNullOrEmpty(update_www.error))
		{
			// A success resets the counter, so each later call gets its own retries.
			update_time = 0;
			print(update_www.text);
			print("done update js");
		}
		else
		{
			update_time++;
			// The first two failures retry after 3 seconds; the third failure in a row loads
			// "busy".
			if (update_time > 2)
				Application.LoadLevel("busy");
			else
			{
				yield return new WaitForSeconds(3);
				reupdate_user_data();
			}
		}
	}

	public void reupdate_user_data()
	{
		this.StartCoroutine_Auto(update_user_data());
	}

	public IEnumerator unlock_plane()
	{
		connecting.SetActive(true);
		// The id is captured now and written back after download_userdata finishes, so
		// cur_plane_id ends up as the unlocked plane whatever it was changed to during the wait.
		int unlock_id = cur_plane_id;
		// player_ready is cleared for the duration of the request and user-data reload.
		mainbar_ui.player_ready = false;
		WWWForm buy_data_form = new WWWForm();
		buy_data_form.AddField("user_name", user_data.user_name);
		buy_data_form.AddField("user_pw", user_data.user_pw);
		buy_data_form.AddField("unlock_id", cur_plane_id);
		buy_data_form.AddField("user_hash", user_data.user_hash);
		buy_data_form.AddField("user_id", user_data.user_id);
		WWW buy_data_www = new WWW(unlock_url, buy_data_form);
		yield return buy_data_www;
		if (string.IsNullOrEmpty(buy_data_www.error))
			print(buy_data_www.text);
		else
			Application.LoadLevel("busy");
		// Waits for player_ui to reload user data before testing ownership against its refreshed
		// list.
		yield return this.player_ui.StartCoroutine_Auto(this.player_ui.download_userdata());
		cur_plane_id = unlock_id;
		this.mainbar_ui.select_close = false;
		this.mainbar_ui.back_close = false;
		this.mainbar_ui.state_close = false;
		this.mainbar_ui.upgrade_close = false;
		// Shows the upgrade bar only if the reloaded data lists the plane as owned; otherwise the
		// lock and unlock bar stay up.
		if (System.Array.IndexOf(this.player_ui.user_all_plane_str, cur_plane_id.ToString()) >= 0)
		{
			lock_icon.SetActive(false);
			unlock_bar.SetActive(false);
			upgrade_bar.SetActive(true);
		}
		else
		{
			lock_icon.SetActive(true);
			unlock_bar.SetActive(true);
			upgrade_bar.SetActive(false);
		}
		this.mainbar_ui.airfield_plane_manager.change_plane(cur_plane_id);
		connecting.SetActive(false);
	}

	public IEnumerator make_available()
	{
		WWWForm wwwForm = new WWWForm();
		wwwForm.AddField("user_hash", user_data.user_hash);
		wwwForm.AddField("user_name", user_data.user_name);
		wwwForm.AddField("user_pw", user_data.user_pw);
		wwwForm.AddField("user_cur_plane", cur_plane_id);
		wwwForm.AddField("user_id", user_data.user_id);
		// Sends the plane's required experience from field 16 of its table record.
		wwwForm.AddField("plane_exp", Int32.Parse(www_data[cur_plane_id].Split(","[0])[16]));
		WWW make_www = new WWW(make_url, wwwForm);
		yield return make_www;
		if (string.IsNullOrEmpty(make_www.error))
		{
			print(make_www.text);
			yield return this.player_ui.StartCoroutine_Auto(this.player_ui.download_userdata());
			// cache_id was set in Update before this coroutine started; it puts back the plane
			// being made after the user-data reload.
			cur_plane_id = cache_id;
			this.mainbar_ui.airfield_plane_manager.change_plane(cur_plane_id);
			print("done make!");
			// Redraws with the reloaded ownership, so the plane now shows as owned if the server
			// recorded it.
			refresh_data();
		}
		else
			Application.LoadLevel("busy");
	}

	public void Main()
	{
	}
}
