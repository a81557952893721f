/*
 * Posts this plane's stats to a web form endpoint. Start caches plane_sys and plane_info, waits 2
 * s, then runs update_plane_data. That coroutine sends each stat as a form field to update_url and
 * prints the response text. Shotgun and sniper fields go out as 0 when plane_sys lacks that weapon
 * system.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class plane_net_data : MonoBehaviour
{
	public plane_sys plane_sys;

	public plane_info plane_info;

	public string update_url;

	public string download_url;

	public int max_hp;

	public int machinegun;

	public int shootgun;

	public int sniper;

	public float plane_speed;

	public float plane_rot;

	public float max_upangle;

	public float plane_enegy_max;

	public float plane_enegy_speed;

	public int machinegun_damage;

	public float machinegun_coolspeed;

	public float machinegun_overheat_max;

	public float machinegun_dis;

	public int shootgun_damage;

	public float shootgun_dis;

	public float shootgun_reload_max;

	public int sniper_damage;

	public float sniper_dis;

	public float sniper_reload_max;

	public int plane_price;

	public int plane_type;

	public int plane_unlock;

	public virtual System.Collections.IEnumerator Start()
	{
		plane_sys = (plane_sys)gameObject.GetComponent("plane_sys");
		plane_info = (plane_info)gameObject.GetComponent("plane_info");
		// update_plane_data reads plane_sys, so it must start after the lookup above.
		yield return new WaitForSeconds(2);
		StartCoroutine(update_plane_data());
	}

	public virtual void Update()
	{
	}

	public virtual System.Collections.IEnumerator update_plane_data()
	{
		WWWForm plane_www = new WWWForm();
		// Floats go as ToString() text in the current culture's number format; ints and int-cast
		// distances go as whole numbers, so a machinegun_dis of 130.7 is sent as 130.
		plane_www.AddField("name", gameObject.name);
		plane_www.AddField("max_hp", max_hp);
		plane_www.AddField("machinegun", machinegun);
		plane_www.AddField("shootgun", shootgun);
		plane_www.AddField("sniper", sniper);
		plane_www.AddField("plane_speed", plane_speed.ToString());
		plane_www.AddField("plane_rot", plane_rot.ToString());
		plane_www.AddField("max_upangle", max_upangle.ToString());
		plane_www.AddField("plane_enegy_max", plane_enegy_max.ToString());
		plane_www.AddField("plane_enegy_speed", plane_enegy_speed.ToString());
		plane_www.AddField("machinegun_damage", machinegun_damage);
		plane_www.AddField("machinegun_coolspeed", machinegun_coolspeed.ToString());
		plane_www.AddField("machinegun_overheat_max", machinegun_overheat_max.ToString());
		plane_www.AddField("machinegun_dis", (int)machinegun_dis);
		// A missing weapon system zeroes all three of its fields, whatever values the inspector
		// holds.
		if (plane_sys.shootgun_sys)
		{
			plane_www.AddField("shootgun_damage", shootgun_damage);
		}
		else
		{
			plane_www.AddField("shootgun_damage", 0);
		}
		if (plane_sys.shootgun_sys)
		{
			plane_www.AddField("shootgun_dis", (int)shootgun_dis);
		}
		else
		{
			plane_www.AddField("shootgun_dis", 0);
		}
		if (plane_sys.shootgun_sys)
		{
			plane_www.AddField("shootgun_reload_max", shootgun_reload_max.ToString());
		}
		else
		{
			plane_www.AddField("shootgun_reload_max", 0);
		}
		if (plane_sys.sniper_sys)
		{
			plane_www.AddField("sniper_damage", sniper_damage);
		}
		else
		{
			plane_www.AddField("sniper_damage", 0);
		}
		if (plane_sys.sniper_sys)
		{
			plane_www.AddField("sniper_dis", (int)sniper_dis);
		}
		else
		{
			plane_www.AddField("sniper_dis", 0);
		}
		if (plane_sys.sniper_sys)
		{
			plane_www.AddField("sniper_reload_max", sniper_reload_max.ToString());
		}
		else
		{
			plane_www.AddField("sniper_reload_max", 0);
		}
		plane_www.AddField("plane_price", plane_price);
		plane_www.AddField("plane_type", plane_type);
		plane_www.AddField("plane_unlock", plane_unlock);
		// Sends a POST; the coroutine resumes when the request completes and logs whatever text
		// came back.
		WWW update_www = new WWW(update_url, plane_www);
		yield return update_www;
		print(update_www.text);
	}
}
