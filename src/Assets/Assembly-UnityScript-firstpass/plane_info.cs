/*
 * Keeps a plane's hit points and runs its damage, crash, death and respawn flow. gotdamage plays
 * hit effects chosen by weapon code, but lowers hp only on the owning peer or in mission and help
 * games. check_state runs every 0.2 s once Main schedules it: it maps hp to smoke levels and, at
 * zero hp, announces and scores the kill and starts a crash. The crash ends in go_dead on ground
 * contact, on leaving the play box, or after 5 s. go_dead hides the wreck; on the owning networked
 * peer it broadcasts itself and schedules a respawn through plane_manager.
 */
using System;
using UnityEngine;

[Serializable]
public class plane_info : MonoBehaviour
{
	public int max_hp;

	public GameObject explosion_small;

	public GameObject smork_hurt;

	public GameObject smork_dead;

	public AudioClip[] gun_hit_audio;

	public ai_sys ai_sys;

	public plane_sys plane_sys;

	public cam_sys cam_sys;

	public int plane_hp;

	public string player_name;

	public string enemy_name;

	public int enemy_weapon;

	public float reborn_time;

	public bool dead;

	public float dead_time;

	public bool client_dead;

	public explosion_manager explosion_manager;

	public in_game_ui in_game_ui;

	public player_manager player_manager;

	public score_manager score_manager;

	public plane_manager plane_manager;

	public virtual void Start()
	{
		// The score manager is looked up only when none is assigned and a game type is set.
		if (!score_manager && !string.IsNullOrEmpty(user_data.game_type))
		{
			score_manager = (score_manager)GameObject.FindWithTag("score_manager").GetComponent("score_manager");
		}
		plane_manager = (plane_manager)gameObject.GetComponent("plane_manager");
		plane_hp = max_hp;
		dead = false;
		// client_dead follows dead at start; go_dead uses it to play the death explosion once per
		// life.
		client_dead = dead;
		explosion_manager = (explosion_manager)GameObject.FindWithTag("explo").GetComponent("explosion_manager");
		cam_sys = (cam_sys)Camera.main.GetComponent("cam_sys");
		if (!string.IsNullOrEmpty(user_data.game_type))
		{
			in_game_ui = (in_game_ui)GameObject.Find("in_game").GetComponent("in_game_ui");
		}
		ParticleAnimator particleAnimator = (ParticleAnimator)smork_dead.GetComponent("ParticleAnimator");
		// Death smoke survives the end of emission so it can be reused after respawn; go_dead
		// turns autodestruct back on only before destroying the plane.
		particleAnimator.autodestruct = false;
	}

	/// <summary>
	/// Called locally and through RPC. Non-owners in network games keep hp unchanged and take the
	/// owner's value from plane_netsyc. Codes 0 and 1 give smoke, a small explosion and a random
	/// hit sound, 2 gives a sniper effect, 3 gives smoke and a sound, and other codes only record
	/// the attacker. Calls at hp 0 or below do nothing.
	/// </summary>
	[RPC]
	public virtual void gotdamage(int damage_in, string enemy_name_in, int enemy_weapon_in)
	{
		if (plane_hp > 0)
		{
			if (((uLink.NetworkView)GetComponent(typeof(uLink.NetworkView))).isMine || user_data.game_type == "mission" || user_data.game_type == "help")
			{
				plane_hp -= damage_in;
			}
			enemy_name = enemy_name_in;
			enemy_weapon = enemy_weapon_in;
			if (enemy_weapon_in != 0 && enemy_weapon_in != 1)
			{
				if (enemy_weapon_in == 2)
				{
					smork_hurt.particleEmitter.emit = true;
					explosion_manager.sniper_effect(transform.position, 3);
				}
				else
				{
					if (enemy_weapon_in == 3)
					{
						smork_hurt.particleEmitter.emit = true;
						AudioSource.PlayClipAtPoint(gun_hit_audio[UnityEngine.Random.Range(0, gun_hit_audio.Length)], transform.position);
					}
				}
			}
			else
			{
				smork_hurt.particleEmitter.emit = true;
				explosion_small.particleEmitter.Emit();
				AudioSource.PlayClipAtPoint(gun_hit_audio[UnityEngine.Random.Range(0, gun_hit_audio.Length)], transform.position);
			}
			plane_sys.been_hit = 0.1f;
			// Any hit while AI is active makes the AI run away.
			if (ai_sys.enabled)
			{
				ai_sys.run_away();
			}
		}
	}

	public virtual void check_state()
	{
		// While alive, clears state left by a previous life: death smoke, the crash flag and the
		// dead_plane tag, so a respawned plane counts as a Player target again.
		if (plane_hp > 0)
		{
			client_dead = false;
			if (smork_dead.particleEmitter.emit)
			{
				smork_dead.audio.enabled = false;
				smork_dead.particleEmitter.emit = false;
			}
			if (plane_sys.crash)
			{
				plane_sys.crash = false;
			}
			if (gameObject.tag != "Player")
			{
				gameObject.tag = "Player";
			}
		}
		// Being dead hides the body and turns off flight and collision; when dead clears, through
		// respawn or synced state, all three come back.
		if (dead)
		{
			if (plane_sys.enabled)
			{
				plane_sys.enabled = false;
				gameObject.collider.enabled = false;
				plane_sys.plane_body.SetActive(false);
			}
			if (smork_dead.particleEmitter.emit)
			{
				smork_dead.audio.enabled = false;
				smork_dead.particleEmitter.emit = false;
			}
		}
		else
		{
			if (!plane_sys.enabled)
			{
				plane_sys.enabled = true;
				gameObject.collider.enabled = true;
				plane_sys.plane_body.SetActive(true);
			}
		}
		// Smoke bands by hp fraction: above 70% off, 50–70% emission 5–6, 20–50% 10–16, and 0–20%
		// 15–25. With max_hp 100, hp 45 falls in the 10–16 band.
		if (plane_hp <= max_hp * 0.7f)
		{
			if (plane_hp > max_hp * 0.5f)
			{
				if (!smork_hurt.particleEmitter.emit)
				{
					smork_hurt.particleEmitter.emit = true;
				}
				if (smork_hurt.particleEmitter.minEmission != 5)
				{
					smork_hurt.particleEmitter.minEmission = 5;
					smork_hurt.particleEmitter.maxEmission = 6;
				}
			}
			else
			{
				if (plane_hp > max_hp * 0.2f)
				{
					if (!smork_hurt.particleEmitter.emit)
					{
						smork_hurt.particleEmitter.emit = true;
					}
					if (smork_hurt.particleEmitter.minEmission != 10)
					{
						smork_hurt.particleEmitter.minEmission = 10;
						smork_hurt.particleEmitter.maxEmission = 16;
					}
				}
				else
				{
					if (plane_hp <= max_hp * 0.2f && plane_hp > 0)
					{
						if (!smork_hurt.particleEmitter.emit)
						{
							smork_hurt.particleEmitter.emit = true;
						}
						if (smork_hurt.particleEmitter.minEmission != 15)
						{
							smork_hurt.particleEmitter.minEmission = 15;
							smork_hurt.particleEmitter.maxEmission = 25;
						}
					}
					else
					{
						if (plane_hp <= 0)
						{
							if (ai_sys)
							{
								ai_sys.action = 4;
							}
							// The first check at zero hp runs while crash is still false. The new
							// tag stops machine guns from targeting the plane, and setting crash
							// makes this block run only once.
							if (!plane_sys.crash)
							{
								gameObject.tag = "dead_plane";
								// Codes below 3 credit another player; code 3, from ground or
								// out-of-bounds damage, is reported as a self-kill.
								if (enemy_weapon < 3)
								{
									in_game_ui.update_info_bar(enemy_name + " KILLED " + player_name + " with ", enemy_weapon);
									// Only the server writes scores: the killer gets
									// update_score(…, 1, 0) and the victim (…, 0, 1).
									if (uLink.Network.isServer)
									{
										score_manager.update_score(enemy_name, 1, 0);
										score_manager.update_score(player_name, 0, 1);
									}
									// The local kill counter rises when the killer's name matches
									// the UI's own plane.
									if (enemy_name == in_game_ui.plane_info.player_name)
									{
										in_game_ui.update_kill_count(1);
									}
								}
								else
								{
									in_game_ui.update_info_bar(player_name + " KILLED HIMSELF!", enemy_weapon);
									if (uLink.Network.isServer)
									{
										score_manager.update_score(player_name, 0, 1);
									}
								}
								if ((((uLink.NetworkView)gameObject.GetComponent(typeof(uLink.NetworkView))).isMine && uLink.Network.peerType != uLink.NetworkPeerType.Disconnected) || (user_data.game_type == "mission" && !ai_sys.enabled))
								{
									in_game_ui.update_kill_count(0);
								}
								plane_sys.been_hit = 0.07f;
								explosion_manager.dead_effect(transform.position, 25);
								if (!smork_dead.particleEmitter.emit)
								{
									smork_dead.particleEmitter.emit = true;
									smork_dead.audio.enabled = true;
								}
								if (smork_hurt.particleEmitter.emit)
								{
									smork_hurt.particleEmitter.emit = false;
								}
								// dead_time starts the 5-second crash timeout checked in the
								// branch below.
								dead_time = Time.time;
								plane_sys.crash = true;
								in_game_ui.update_player_score();
								if (ai_sys.enabled)
								{
									in_game_ui.enemy_kill_count++;
								}
							}
							else
							{
								// While crashing, the plane dies at the first of three events:
								// ground within 3 units ahead, leaving the box (y outside
								// -20..500, or x or z outside ±500), or 5 s after the crash began.
								RaycastHit raycastHit;
								Physics.Raycast(transform.position, transform.forward, out raycastHit, 500);
								if (raycastHit.collider && raycastHit.collider.tag == "ground")
								{
									if (raycastHit.distance < 3 && !dead)
									{
										go_dead();
									}
								}
								if (transform.position.y < -20 || transform.position.y > 500
									|| transform.position.x > 500 || transform.position.x < -500
									|| transform.position.z > 500 || transform.position.z < -500)
								{
									if (!dead)
									{
										go_dead();
									}
								}
								if (Time.time - dead_time >= 5 && !dead)
								{
									go_dead();
								}
							}
						}
					}
				}
			}
		}
		else
		{
			if (smork_hurt.particleEmitter.emit)
			{
				smork_hurt.particleEmitter.emit = false;
			}
		}
		// Out of bounds, a non-AI owner, or the player in a mission, loses 6% of max_hp per check
		// (about 30% a second at 0.2 s polling) and is warned. Other cases outside help games take
		// a zero-damage code-3 hit that only plays effects.
		if (transform.position.y < -20 || transform.position.y > 500
			|| transform.position.x > 500 || transform.position.x < -500
			|| transform.position.z > 500 || transform.position.z < -500)
		{
			if (((uLink.NetworkView)GetComponent(typeof(uLink.NetworkView))).isMine || user_data.game_type == "mission")
			{
				if (plane_hp > 0 && !ai_sys.enabled)
				{
					gotdamage((int)(max_hp * 0.06f), "your father", 3);
					in_game_ui.update_info_bar("GO BACK TO BATTLEFIELD!", 3);
					return;
				}
			}
			if (plane_hp > 0 && user_data.game_type != "help")
			{
				gotdamage(0, "your father", 3);
			}
		}
	}

	/// <summary>
	/// Runs from check_state and, through the owner's RPC, on other peers.
	/// </summary>
	[RPC]
	public virtual void go_dead()
	{
		if (!ai_sys.enabled)
		{
			cam_sys.StartCoroutine(cam_sys.findplayer(0.5f));
		}
		smork_dead.audio.enabled = false;
		smork_dead.particleEmitter.emit = false;
		if (!client_dead)
		{
			explosion_manager.dead_effect(transform.position, 22);
			client_dead = true;
		}
		dead = true;
		// Only the owner in a live session broadcasts the death and schedules a respawn 1.5 s
		// later with a random value from 0 to 7. Pushing dead_time far ahead stops the 5-second
		// timeout from calling this again.
		if (((uLink.NetworkView)gameObject.GetComponent(typeof(uLink.NetworkView))).isMine && uLink.Network.peerType != uLink.NetworkPeerType.Disconnected)
		{
			((uLink.NetworkView)gameObject.GetComponent(typeof(uLink.NetworkView))).RPC("go_dead", uLink.RPCMode.Others, new object[0]);
			plane_manager.StartCoroutine(plane_manager.reborn(1.5f, UnityEngine.Random.Range(0, 8)));
			if (ai_sys.enabled)
			{
				ai_sys.action = 0;
			}
			dead_time = Time.time + 1000;
		}
		else
		{
			// Otherwise, in mission games the plane is destroyed; the death smoke is detached
			// first and set to self-destruct so it outlasts the plane.
			if (user_data.game_type == "mission")
			{
				ai_sys.action = 0;
				ParticleAnimator particleAnimator = (ParticleAnimator)smork_dead.GetComponent("ParticleAnimator");
				particleAnimator.autodestruct = true;
				smork_dead.particleEmitter.emit = false;
				smork_dead.transform.parent = null;
				UnityEngine.Object.Destroy(gameObject);
			}
		}
	}

	public virtual void OnCollisionStay(Collision collisionInfo)
	{
		if (collisionInfo.gameObject.tag == "ground")
		{
			// Ground contact cancels thrust and sets falling speed to the plane's current speed.
			plane_sys.plane_addspeed = 0;
			plane_sys.down_speed = plane_sys.plane_speed;
			if (((uLink.NetworkView)GetComponent(typeof(uLink.NetworkView))).isMine || user_data.game_type == "mission")
			{
				// Damage scales with the time step. With max_hp 100 and a 0.02 s step a player
				// takes (int)8 = 8, while AI takes (int)0.6 = 0, so AI loses hp only with larger
				// steps or a larger max_hp.
				int damage;
				if (ai_sys.enabled)
				{
					damage = (int)(max_hp * Time.deltaTime * 0.3f);
				}
				else
				{
					damage = (int)(max_hp * Time.deltaTime * 4);
				}
				gotdamage(damage, "ground", 3);
				if (ai_sys.enabled)
				{
					ai_sys.go_higher();
					ai_sys.action = 2;
				}
			}
			else
			{
				// Non-owners only play the code-3 hit effects; the owner's hp reaches them through
				// sync.
				gotdamage(0, "ground", 3);
			}
		}
	}

	public virtual void Main()
	{
		// check_state first runs 0.5 s after this call and then repeats every 0.2 s.
		InvokeRepeating("check_state", 0.5f, 0.2f);
	}
}
