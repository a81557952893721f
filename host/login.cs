// Sign-in stand-in: the first commit has no login scene, so this one signs in on the game server stand-in
// as the host's --user, keeps the user in user_data, starts check_relogin (kept across scenes) and loads main.
using System.Collections;
using UnityEngine;

public class login : MonoBehaviour
{
	public static string user = "pilot";
	public static string password = "pilot";
	public string login_url;
	public string download_url;

	public IEnumerator Start()
	{
		WWWForm userForm = new WWWForm();
		userForm.AddField("user_name", user);
		userForm.AddField("user_pw", password);
		userForm.AddField("user_hash", user_data.user_hash);
		WWW login_www = new WWW(user_data.server_url + login_url, userForm);
		yield return login_www;
		if (!string.IsNullOrEmpty(login_www.error))
		{
			print("sign-in failed: " + login_www.error);
			Application.LoadLevel("busy");
			yield break;
		}
		string[] answer = login_www.text.Split('/');
		user_data.user_name = user;
		user_data.user_pw = password;
		user_data.user_id = int.Parse(answer[0]);
		user_data.user_last_login = answer[1];
		if (!GameObject.Find("check_relogin"))
		{
			GameObject relogin = new GameObject("check_relogin");
			relogin.AddComponent<check_relogin>().download_url = download_url;
			DontDestroyOnLoad(relogin);
		}
		Application.LoadLevel("main");
	}
}
