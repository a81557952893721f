/*
 * Periodically posts the stored credentials to the server and compares the last-login value it
 * returns with the one held in user_data; a mismatch sends the player to the "busy" scene. Main
 * schedules check_last_login, which starts the download_userdata coroutine only while
 * user_data.user_last_login is non-null. That coroutine sets user_data.user_last_login to null on
 * a mismatch, so later checks start no more requests. failed_time counts consecutive failed or
 * empty replies, and three in a row also load "busy".
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class check_relogin : MonoBehaviour {
		public string download_url;

		public string download_url_final;

		public string last_login;

		public string static_last;

		public int failed_time;

		public int user_id;

		public void Start ()
	 {
			failed_time = 0;
			//用来持久存储用户数据的游戏物体一定要设置DontDestroyOnLoad，以免出现数据丢失
			DontDestroyOnLoad (this.gameObject);
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
	}



		/// <summary>
		/// A null user_last_login skips the request; download_userdata sets it to null after a
		/// double login.
		/// </summary>
		public void check_last_login ()
	 {
			static_last = user_data.user_last_login;

			if (user_data.user_last_login != null)
					StartCoroutine (download_userdata ());

			user_id = user_data.user_id;
	}



		public IEnumerator download_userdata ()
  {

			// download_url holds a path that is appended to user_data.server_url.
			download_url_final = user_data.server_url + download_url;

			WWWForm userForm = new WWWForm (); 
			userForm.AddField ("user_name", user_data.user_name);   
			userForm.AddField ("user_pw", user_data.user_pw);  
			userForm.AddField ("user_hash", user_data.user_hash);  
			userForm.AddField ("user_id", user_data.user_id);   
			WWW user_data_WWW = new WWW (download_url_final, userForm);

			
			yield return user_data_WWW;  


			if (string.IsNullOrEmpty (user_data_WWW.error) && !string.IsNullOrEmpty (user_data_WWW.text)) {
				failed_time = 0;//如果服务器正常传回数据那么将failed_times清零
					// The second '/'-separated field is the server's last-login value, e.g.
					// "a/b/c" gives "b".
					string[] user_info = user_data_WWW.text.Split ('/');
					last_login = user_info [1];
					// An empty local value is not compared, so it never counts as a double login.
					if (last_login != user_data.user_last_login && user_data.user_last_login != string.Empty) {
							Application.LoadLevel ("busy");
							user_data.user_last_login = null;
				
							print ("double login!");

					} else {
							print ("login ok!");

					}
					print ("get last login!");
			} else {
				failed_time++;//如果服务器碰巧维护或没有传回数据，将failed_times加1
				if( failed_time >= 3 )//如果failed_times次数达到就会断开保护，将玩家踢出
					Application.LoadLevel ("busy"); 
			}
	}



		/// <summary>
		/// The first check runs 30 seconds after Main, then every 45 seconds.
		/// </summary>
		public void Main ()
	 {
			InvokeRepeating ("check_last_login", 30, 45);
	}
}
