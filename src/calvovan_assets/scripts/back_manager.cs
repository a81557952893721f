/*
 * After a half-second wait, spawns the background prefab chosen by user_data.back_id at the
 * origin, then a second later calls mask_effect.bright().
 */
using UnityEngine;
using System.Collections;

using System.Collections.Generic;

using System;
using Object = UnityEngine.Object;

[Serializable]
public class back_manager : MonoBehaviour
{

	public GameObject[] back_all;
	public mask_effect mask_effect;

	public IEnumerator Start()
	{

		yield return new WaitForSeconds(0.5F);
		// user_data.back_id must be a valid index into back_all; the spawned copy keeps the
		// prefab's own rotation.
		yield return Instantiate(back_all[user_data.back_id], Vector3.zero, back_all[user_data.back_id].transform.rotation);
		yield return new WaitForSeconds(1);
		mask_effect.bright();
	}

	public void Main()
	{
	}
}
