/*
 * Drives a machine gun whose muzzles are this object's direct children. While fire_time is
 * positive, Update fires a volley about every 0.1 s, adds heat for each volley, and toggles the
 * muzzle particles, the flash renderers and the audio. Heat cools at machinegun_coolspeed per
 * second, and reaching machinegun_overheat_max locks fire until the count falls to zero or below.
 * gun_fire casts a ray from each muzzle and sizes the tracer particles to the hit distance. On an
 * enemy hit it starts attack_enemy, which waits for a travel delay and then applies damage through
 * plane_info, locally and by RPC.
 */
using System;
using UnityEngine;

[Serializable]
public class machinegun_sys : MonoBehaviour
{
	public int machinegun_damage;

	public float machinegun_coolspeed;

	public float machinegun_overheat_max;

	public float machinegun_dis;

	public string playername;

	public float machinegun_overheat_count;

	public float fire_time;

	public GameObject[] weapon_fire;

	private GameObject[] weapon_effect;

	private float next_shoot;

	public bool machinegun_overheat;

	private float machinegun_p_energy;

	public bool net_ismine;

	public virtual void Start()
	{
		// Range is set to 130 units here, so any machinegun_dis value from the inspector is
		// replaced at start.
		machinegun_dis = 130;
		machinegun_overheat_count = 0;
		machinegun_overheat = false;
		fire_time = 0;
		next_shoot = 0;
		// Each direct child is one muzzle, and both arrays use the same child order; Update needs
		// every muzzle to have at least one child to serve as its flash.
		weapon_fire = new GameObject[transform.childCount];
		weapon_effect = new GameObject[transform.childCount];
		int i = 0;
		foreach (Transform child in transform)
		{
			weapon_fire[i] = child.gameObject;
			// Each pass overwrites the slot, so the last grandchild becomes the muzzle's flash
			// effect; it starts hidden.
			foreach (Transform effect in weapon_fire[i].transform)
			{
				weapon_effect[i] = effect.gameObject;
				weapon_effect[i].renderer.enabled = false;
			}
			i++;
		}
	}

	public virtual void Update()
	{
		// fire_time is a countdown set from outside; firing, sound and effects run only while it
		// stays above zero.
		if (fire_time > 0)
		{
			fire_time -= Time.deltaTime;
			if (next_shoot <= 0 && !machinegun_overheat)
			{
				gun_fire();
				// Each volley adds 0.2 heat. With overheat_max 3 and coolspeed 1, ten volleys a
				// second add 2 and cooling removes 1, so the gun overheats after about 3 s.
				machinegun_overheat_count += 0.2f;
			}
			if (!machinegun_overheat)
			{
				if (!audio.enabled)
				{
					audio.enabled = true;
				}
			}
			else
			{
				if (audio.enabled)
				{
					audio.enabled = false;
				}
			}
		}
		else
		{
			if (audio.enabled)
			{
				audio.enabled = false;
			}
		}
		// Once the count reaches the max the lock holds; it clears only in a frame that starts
		// with the count at zero or below, so the gun must cool completely first.
		if (machinegun_overheat_count > 0)
		{
			if (machinegun_overheat_count >= machinegun_overheat_max)
			{
				machinegun_overheat = true;
			}
			machinegun_overheat_count -= Time.deltaTime * machinegun_coolspeed;
		}
		else
		{
			if (machinegun_overheat)
			{
				machinegun_overheat = false;
			}
		}
		if (next_shoot > 0)
		{
			next_shoot -= Time.deltaTime;
		}
		int i = 0;
		while (i < weapon_fire.Length)
		{
			if (fire_time > 0 && !machinegun_overheat)
			{
				if (!weapon_fire[i].particleEmitter.emit)
				{
					weapon_fire[i].particleEmitter.emit = true;
				}
				// Flipping the flash renderer every frame makes it flicker, and the random z spin
				// below changes the muzzle's look each frame.
				if (weapon_effect[i].renderer.enabled)
				{
					weapon_effect[i].renderer.enabled = false;
				}
				else
				{
					weapon_effect[i].renderer.enabled = true;
				}
				int angle = UnityEngine.Random.Range(0, 360);
				Vector3 localEulerAngles = weapon_fire[i].transform.localEulerAngles;
				localEulerAngles.z = angle;
				weapon_fire[i].transform.localEulerAngles = localEulerAngles;
			}
			else
			{
				if (weapon_fire[i].particleEmitter.emit)
				{
					weapon_fire[i].particleEmitter.emit = false;
				}
				if (weapon_effect[i].renderer.enabled)
				{
					weapon_effect[i].renderer.enabled = false;
				}
			}
			i++;
		}
	}

	public virtual void gun_fire()
	{
		machinegun_p_energy = 1;
		int i = 0;
		while (i < weapon_fire.Length)
		{
			RaycastHit raycastHit;
			// Every ray uses this object's forward, so all muzzles fire in parallel; on a miss
			// raycastHit.collider stays null.
			Physics.Raycast(weapon_fire[i].transform.position, transform.forward, out raycastHit, machinegun_dis);
			if (raycastHit.collider)
			{
				// Only the gun's owning peer deals damage. It hits only colliders tagged Player
				// that are outside this gun's own hierarchy.
				if (raycastHit.collider.tag == "Player" && raycastHit.transform.root != transform.root && net_ismine)
				{
					StartCoroutine(attack_enemy(raycastHit.distance, raycastHit.collider.gameObject));
				}
				// Tracer lifetime and rate scale with distance. A hit at 70 units gives energy 0.2
				// and emission 2400/70 ≈ 34, so nearer hits give shorter, denser streams.
				weapon_fire[i].particleEmitter.minEnergy = raycastHit.distance / 350;
				weapon_fire[i].particleEmitter.maxEnergy = raycastHit.distance / 350;
				weapon_fire[i].particleEmitter.minEmission = 2400 / raycastHit.distance;
				weapon_fire[i].particleEmitter.maxEmission = 2400 / raycastHit.distance;
			}
			else
			{
				// A miss restores energy 1 and emission 8, and skips the writes when they are
				// already set.
				if (weapon_fire[i].particleEmitter.minEnergy != machinegun_p_energy)
				{
					weapon_fire[i].particleEmitter.minEnergy = machinegun_p_energy;
					weapon_fire[i].particleEmitter.maxEnergy = machinegun_p_energy;
					weapon_fire[i].particleEmitter.minEmission = 8;
					weapon_fire[i].particleEmitter.maxEmission = 8;
				}
			}
			i++;
		}
		next_shoot = 0.1f;
	}

	public virtual System.Collections.IEnumerator attack_enemy(float dis, GameObject enemy)
	{
		// The delay models bullets moving at 300 units per second, so a hit at 150 units lands 0.5
		// s later.
		float destroy_time = dis / 300;
		yield return new WaitForSeconds(destroy_time);
		// The target can be destroyed during the wait, and then nothing is applied.
		if (!enemy)
			yield break;
		plane_info plane_info = (plane_info)enemy.GetComponent("plane_info");
		// Weapon code 0 makes plane_info.gotdamage play its smoke, small-explosion and hit-sound
		// branch.
		plane_info.gotdamage(machinegun_damage, playername, 0);
		// The local call updates this peer, and the RPC repeats the same arguments on other peers
		// only while a session is active.
		if (uLink.Network.peerType != uLink.NetworkPeerType.Disconnected)
		{
			((uLink.NetworkView)enemy.GetComponent(typeof(uLink.NetworkView))).RPC("gotdamage", uLink.RPCMode.Others, new object[3]
			{
				machinegun_damage,
				playername,
				0
			});
		}
	}
}
