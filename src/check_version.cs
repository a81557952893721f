/*
 * Sends the client version and platform to the server one second after the scene starts, and
 * routes on the reply. "ok" goes through the loading scene to the help choice or to login. Any
 * other text is stored as the update address and opens the "update" scene. Start also clears the
 * stored name, password and last login. A failed request is retried once after three seconds
 * through recheck_version, and a second consecutive failure loads "busy".
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class check_version : MonoBehaviour {
		public string check_version_url;

		public int check_time;

		public void Start ()
	 {
			// The prefix is added once in Start, so every retry reuses the full address.
			check_version_url = user_data.server_url + check_version_url;
			check_time = 0;
			user_data.user_name = null;
			user_data.user_pw = null;
			user_data.user_last_login = null;

			StartCoroutine (checkversion ());
	}



		public IEnumerator checkversion ()
  {

			yield return new WaitForSeconds (1);

			WWWForm userForm = new WWWForm (); 
			userForm.AddField ("user_hash", user_data.user_hash);
			userForm.AddField ("user_version", user_data.user_version);
			if (Application.platform == RuntimePlatform.IPhonePlayer)
					userForm.AddField ("user_platform", "ios");
			else if (Application.platform == RuntimePlatform.Android)
					userForm.AddField ("user_platform", "android");
			else
					userForm.AddField ("user_platform", "other");

			WWW user_data_WWW = new WWW (check_version_url, userForm);

	
			yield return user_data_WWW;  

			if (string.IsNullOrEmpty (user_data_WWW.error)) {

					check_time = 0;


					if (user_data_WWW.text == "ok") {
							// GetInt returns 0 for a key never set; help_choose and help_fight
							// store 1 once the help is done or declined.
							if (PlayerPrefs.GetInt("help") == 0) {
									loading.levelname = "help_choose";
									Application.LoadLevel ("loading");
							}else {
									loading.levelname = "login";
									Application.LoadLevel ("loading");
							}
				} else {
					user_data.update_url = user_data_WWW.text;
					Application.LoadLevel ("update");
				}

				print (user_data_WWW.text);
			} else {
				// check_time persists across retries, so the first failure retries and the second
				// gives up.
				check_time++;
				if (check_time >= 2)
					Application.LoadLevel ("busy");
				else {
						yield return new WaitForSeconds (3);
						recheck_version ();
				}
				print ("server is busy");
			}
	}



		public void recheck_version ()
	 {
			
			StartCoroutine (checkversion ());
	}



		public void Main ()
	 {
	}
}
