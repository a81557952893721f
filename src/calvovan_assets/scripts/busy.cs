/*
 * Clears the stored login name, password and last-login value, waits ten seconds, then sets
 * loading.levelname to checkversion and loads the loading scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using System;
using Object = UnityEngine.Object;

[Serializable]
public class busy : MonoBehaviour
{
	public IEnumerator Start()
	{
		user_data.user_name = null;//重置用户登头信息
		user_data.user_pw = null;
		user_data.user_last_login = null;

		yield return new WaitForSeconds(10);
		loading.levelname = "checkversion";
		Application.LoadLevel("loading");

	}

	public void Main()
	{
	}
}
