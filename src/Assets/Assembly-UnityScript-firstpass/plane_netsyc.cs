/*
 * Mirrors a plane's flight and health state between peers through uLink view serialization. The
 * owner copies position, rotation, weapon timers, hp, speeds and the dead flag into fields and
 * writes them. Other peers read the fields back in the same order. In Update they ease the
 * transform toward the received pose and push the values into plane_sys and plane_info. Start
 * fills the fields so a copy has valid values before the first packet.
 */
using System;
using UnityEngine;

[Serializable]
public class plane_netsyc : MonoBehaviour
{
	public plane_sys plane_sys;

	public plane_info plane_info;

	public Vector3 plane_pos;

	public Quaternion plane_rot;

	public float machinegun_firetime;

	public float yanjingshe_time;

	public int plane_hp;

	public float plane_addspeed;

	public float down_speed;

	public bool dead;

	public virtual void Start()
	{
		plane_pos = transform.position;
		plane_rot = transform.rotation;
		machinegun_firetime = plane_sys.machinegun_firetime;
		yanjingshe_time = plane_sys.yanjingshe_time;
		plane_hp = plane_info.plane_hp;
		plane_addspeed = plane_sys.plane_addspeed;
		down_speed = plane_sys.down_speed;
		dead = plane_info.dead;
	}

	/// <summary>
	/// Writing and reading must serialize the same fields in the same order and types; a new field
	/// has to go into both lists.
	/// </summary>
	public virtual void uLink_OnSerializeNetworkView(uLink.BitStream stream, uLink.NetworkMessageInfo info)
	{
		if (stream.isWriting)
		{
			plane_pos = transform.position;
			plane_rot = transform.rotation;
			machinegun_firetime = plane_sys.machinegun_firetime;
			yanjingshe_time = plane_sys.yanjingshe_time;
			plane_hp = plane_info.plane_hp;
			plane_addspeed = plane_sys.plane_addspeed;
			down_speed = plane_sys.down_speed;
			dead = plane_info.dead;
			stream.Serialize(ref plane_pos);
			stream.Serialize(ref plane_rot);
			stream.Serialize(ref machinegun_firetime);
			stream.Serialize(ref yanjingshe_time);
			stream.Serialize(ref plane_hp);
			stream.Serialize(ref plane_addspeed);
			stream.Serialize(ref down_speed);
			stream.Serialize(ref dead);
		}
		else
		{
			stream.Serialize(ref plane_pos);
			stream.Serialize(ref plane_rot);
			stream.Serialize(ref machinegun_firetime);
			stream.Serialize(ref yanjingshe_time);
			stream.Serialize(ref plane_hp);
			stream.Serialize(ref plane_addspeed);
			stream.Serialize(ref down_speed);
			stream.Serialize(ref dead);
		}
	}

	public virtual void Update()
	{
		// Only copies this peer does not own, in a live session, apply received data.
		if (!((uLink.NetworkView)gameObject.GetComponent(typeof(uLink.NetworkView))).viewID.isMine && uLink.Network.peerType != uLink.NetworkPeerType.Disconnected)
		{
			if (plane_hp > 0)
			{
				// Position eases toward the received point plus 2 units along the current forward,
				// about 3% a frame at 60 fps, while rotation moves about 20%; planes at hp 0 or
				// below stop moving here.
				transform.position = Vector3.Lerp(transform.position, plane_pos + transform.forward * 2, Time.deltaTime * 2);
				transform.rotation = Quaternion.Lerp(transform.rotation, plane_rot, Time.deltaTime * 12);
			}
			// Timers and speeds are copied only when above 0 or 0.1, so a low value from the owner
			// never overwrites the local one; hp and dead are always copied.
			if (machinegun_firetime > 0)
			{
				plane_sys.machinegun_firetime = machinegun_firetime;
			}
			if (yanjingshe_time > 0)
			{
				plane_sys.yanjingshe_time = yanjingshe_time;
			}
			if (plane_addspeed > 0.1f)
			{
				plane_sys.plane_addspeed = plane_addspeed;
			}
			if (down_speed > 0.1f)
			{
				plane_sys.down_speed = down_speed;
			}
			plane_info.plane_hp = plane_hp;
			plane_info.dead = dead;
		}
	}
}
