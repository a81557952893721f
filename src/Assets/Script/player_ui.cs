/*
 * Fetches the signed-in user's account when it starts, posting the name, password, hash and id,
 * and reads the '/'-separated reply into its own fields and into user_data; on success it sets
 * mainbar_ui.player_ready. A failed request is retried once after 3 seconds, and a second failure
 * in a row loads the busy scene.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class player_ui : MonoBehaviour
{
	public string download_url;
	public mainbar_ui mainbar_ui;

	public int user_exp;
	public int user_jinbi;
	public int user_zuanshi;
	public int user_max_exp;
	public int user_cur_plane;
	public string[] user_all_plane_str;
	public string[] user_upgrade_point_str;
	public string[] user_all_plane_data_str;

	public int download_time;

	public IEnumerator Start()
	{
		// The server url is prefixed only once, in Start; download_userdata then posts to the full
		// url.
		download_url = user_data.server_url + download_url;
		download_time = 0;
		yield return StartCoroutine(download_userdata());
	}

	public IEnumerator download_userdata()
	{
		WWWForm userForm = new WWWForm();
		userForm.AddField("user_name", user_data.user_name);
		userForm.AddField("user_pw", user_data.user_pw);
		userForm.AddField("user_hash", user_data.user_hash);
		userForm.AddField("user_id", user_data.user_id);
		WWW user_data_WWW = new WWW(download_url, userForm);
		yield return user_data_WWW;
		if (string.IsNullOrEmpty(user_data_WWW.error))
		{
			download_time = 0;
			// Reply fields 2 to 9 are read: 6 and 7 are split on ',' and 8 on '?'.
			string[] user_info = user_data_WWW.text.Split("/"[0]);
			user_exp = int.Parse(user_info[2]);
			user_jinbi = int.Parse(user_info[3]);
			user_zuanshi = int.Parse(user_info[4]);
			user_cur_plane = int.Parse(user_info[5]);
			user_all_plane_str = user_info[6].Split(","[0]);
			user_upgrade_point_str = user_info[7].Split(","[0]);
			user_all_plane_data_str = user_info[8].Split("?"[0]);
			user_max_exp = int.Parse(user_info[9]);
			user_data.user_exp = user_exp;
			user_data.user_zuanshi = user_zuanshi;
			user_data.user_cur_plane = user_cur_plane;
			user_data.user_max_exp = user_max_exp;
			mainbar_ui.player_ready = true;
		}
		else
		{
			download_time++;
			if (download_time > 1)
				Application.LoadLevel("busy");
			else
			{
				yield return new WaitForSeconds(3);
				yield return StartCoroutine(download_userdata());
			}
		}
	}
}
