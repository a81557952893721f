/*
 * Flies a computer-controlled plane by steering the move_dir of the plane_sys component on the
 * same object and calling its weapons. find_near_enemy picks a target among objects tagged
 * "Player". ai then chooses a maneuver, stored as the integer action plus a goal move_dir. Update
 * eases plane_sys.move_dir toward that goal every frame according to action, and attack fires at
 * anything lined up ahead. Skill comes from user_data.cur_mission_star, which scales maneuver
 * chances and the firing interval.
 */
using UnityEngine;
using System;

[Serializable]
public class ai_sys : MonoBehaviour {
  public GameObject enemy;
  public GameObject enemy_bad;
  public plane_sys plane_sys;
  public String enemytag;
  public GameObject [] enemy_all;
  public float enemy_dis;
  public float enemy_bad_dis;
  public float now_dis;
  public float trackspeed;
  public float dotvector;
  /// <summary>
  /// Steering mode read by Update: 0 turn, 1 chase the target, 2 climb, 3 descend; while it is 4,
  /// ai, no_crash and attack choose nothing.
  /// </summary>
  public int action;
  public Vector2 move_dir;
  public Vector3 enemy_dir;
  public float next_runaway;
  public bool attacked;
  public int ai_level;
  
  /// <summary>
  /// find_near_enemy and ai run before ai_level is read from user_data, so the first decision uses
  /// whatever ai_level held before.
  /// </summary>
  public virtual void Start () {
    attacked = false;
    plane_sys = (plane_sys)gameObject.GetComponent("plane_sys");
    enemytag = "Player";
    find_near_enemy();
    ai();
    next_runaway = 0;
    ai_level = user_data.cur_mission_star;
  }
  
  public virtual void find_near_enemy () {
    enemy_dis = 9999;
    enemy_bad_dis = 9999;
    enemy_all = GameObject.FindGameObjectsWithTag(enemytag);
     
    int i = 0;
    while (i < enemy_all.Length) {
      // Parts sharing this plane's root are nulled out, and later loops skip null entries.
      if (enemy_all[i].transform.root == transform.root) {
        enemy_all[i] = null;
      }
      i++;
       
    }  
     
    enemy = null;
    enemy_bad = null;
    foreach (GameObject t  in  enemy_all) {
      if (t) {
        now_dis = Vector3.Distance(transform.position, t.transform.position);
        // Targets in front (dot above 0.1) win by distance; the nearest of the rest is only a
        // fallback.
        if (check_aim(0.1f, t)) {
          if (enemy_dis > now_dis) {
            enemy_dis = now_dis;
            enemy = t;
          }
        }else if (enemy_bad_dis > now_dis) {
          enemy_bad_dis = now_dis;
          enemy_bad = t;
        }}
    }
     
     
    // With no target at all, enemy stays null and enemy_dis 9999, which ai treats as beyond 100.
    if (!enemy) {
      enemy = enemy_bad;
      enemy_dis = enemy_bad_dis;
    }
  }
  
  public virtual void ai () {
    if (action != 4) {
      if (enemy_dis > 100) {
        trackspeed = UnityEngine.Random.value*2.5f+1;
        action = 1;
      }else if (enemy_dis <= 100 && enemy_dis > 50) {
        // At level 1 the turn chance is 0.7*4/8 = 0.35 here and 0.45 below 50 units, and chase
        // speed is 2 to 3; from level 7 the close-range turn is certain.
        if (UnityEngine.Random.value <= 0.7*(ai_level+3)/8) {
          rot();
          action = 0;
        }else {
          trackspeed = UnityEngine.Random.value*2*(ai_level+3)/8+2;
          action = 1;
        }}else if (enemy_dis <= 50) {
        if (UnityEngine.Random.value <= 0.9*(ai_level+3)/8) {
          rot();
          action = 0;
        }else {
          trackspeed = UnityEngine.Random.value*2*(ai_level+3)/8+2;
          action = 1;
        }}
       
       
      // The ceiling is redrawn each call as an integer from 200 to 299, and descending replaces
      // the choice above.
      if (transform.position.y > UnityEngine.Random.Range(200,300)) {
        go_lower();
        action = 3;
      }
       
      // Runs last so that ground ahead overrides every earlier choice.
      no_crash();
    }
     
  }
  
  public virtual void no_crash () {
    if (action != 4) {
      RaycastHit hit = new RaycastHit();
      // Only the first hit within 500 units along the nose counts; it climbs when that is ground
      // closer than 25.
      Physics.Raycast(transform.position, transform.forward, out hit, 500);
      if (hit.collider && hit.collider.tag == "ground") {
        if (hit.distance < 25) {
          go_higher();
          action = 2;
        }}
       
    }
     
  }
  
  public virtual void rot () {
    move_dir = new Vector2(UnityEngine.Random.Range(-0.99f,0.99f), UnityEngine.Random.Range(-0.05f,0.05f));
  }
  
  public virtual void turn_around () {
    if (UnityEngine.Random.value > 0.5) {
      move_dir = new Vector2(1, UnityEngine.Random.Range(-0.05f,0.05f));
    }else {
      move_dir = new Vector2(-1, UnityEngine.Random.Range(-0.05f,0.05f));
    }
     
     
  }
  
  public virtual void go_higher () {
    move_dir = new Vector2(UnityEngine.Random.Range(-0.99f,0.99f), UnityEngine.Random.Range(0.2f,0.5f));
  }
  
  public virtual void go_lower () {
    move_dir = new Vector2(UnityEngine.Random.Range(-0.99f,0.99f), UnityEngine.Random.Range(-0.8f,-0.2f));
  }
  
  /// <summary>
  /// At most one new maneuver per 2 seconds of next_runaway, but the boost roll below happens on
  /// every call.
  /// </summary>
  public virtual void run_away () {
    if (next_runaway <= 0) {
      if (UnityEngine.Random.value <= 0.5*(ai_level+3)/8) {
        turn_around();
        action = 0;
      }else {
        trackspeed = UnityEngine.Random.value+3;
        action = 1;
      }
      next_runaway = 2;
    }
     
    if (UnityEngine.Random.value <= 0.15*(ai_level+3)/8) {
      this.plane_sys.do_addspeed(UnityEngine.Random.Range(0.2f,1.5f));
    }else {
      this.plane_sys.yanjingshe_time = 1.2f;
    }
     
     
  }
  
  /// <summary>
  /// acc is a cosine threshold on the angle to the nose; for example, 0.99 is about 8 degrees and
  /// 0.9 about 26.
  /// </summary>
  public virtual bool check_aim (float acc, GameObject enemy_in) {
    dotvector = Vector3.Dot(transform.forward, (enemy_in.transform.position-transform.position).normalized);
    if (dotvector > acc) {
      return true;
    }
     
    // Reached only when the dot is at most acc, so only the 0.99 and 0.9 checks in attack can
    // trigger this chase at trackspeed 4 to 5.
    if (dotvector > 0.85) {
      trackspeed = UnityEngine.Random.value+4;
      if (transform.position.y < 300) {
        action = 1;
      }}
     
    return false;
  }
  
  /// <summary>
  /// Every listed target is checked, so several lined-up targets can fire several times per call;
  /// the 80-unit test uses the chosen target's enemy_dis.
  /// </summary>
  public virtual void attack () {
    foreach (GameObject t  in  enemy_all) {
      if (action != 4 && t) {
        // check_aim runs first, so its chase side effect happens even when sniper_sys is off.
        if (check_aim(0.99f, t) && this.plane_sys.sniper_sys) {
          this.plane_sys.sniper_fire();
          if (enemy && enemy_dis < 80) {
            this.plane_sys.shootgun_fire();
          }
          
        }else if (check_aim(0.9f, t)) {
          if (enemy && enemy_dis < 80) {
            this.plane_sys.shootgun_fire();
          }
          
          this.plane_sys.machinegun_firetime = 0.5f;
        }}
    }
     
     
  }
  
  public virtual void Update () {
    if (next_runaway > 0) {
      next_runaway -= Time.deltaTime;
    }
     
    if (action == 0) {
      this.plane_sys.move_dir = Vector2.Lerp(this.plane_sys.move_dir, move_dir, Time.deltaTime*5);
    }else if (action == 1) {
      // Without a target, enemy_dir keeps its last value.
      if (enemy) {
        enemy_dir = transform.InverseTransformDirection((enemy.transform.position-transform.position).normalized);
      }
      
      move_dir = new Vector2(enemy_dir.x, enemy_dir.y)*trackspeed;
      // MoveTowards limits the change to 10 units per second, while the other modes Lerp by
      // 5*deltaTime per frame.
      this.plane_sys.move_dir = Vector2.MoveTowards(this.plane_sys.move_dir, move_dir, Time.deltaTime*10);
    }else if (action == 2) {
      this.plane_sys.move_dir = Vector2.Lerp(this.plane_sys.move_dir, move_dir, Time.deltaTime*5);
    }else if (action == 3) {
      this.plane_sys.move_dir = Vector2.Lerp(this.plane_sys.move_dir, move_dir, Time.deltaTime*5);
    }
     
     
  }
  
  public virtual void Main () {
    InvokeRepeating("find_near_enemy", 1, 0.3f+UnityEngine.Random.value);
    InvokeRepeating("ai", 1, 0.3f+UnityEngine.Random.value*0.5f);
    // At star 1 the attack interval is 0.1 + 7.1/6, giving 1.28 to 1.48 seconds; at star 3 it
    // drops to 0.61 to 0.81.
    InvokeRepeating("attack", 5, 0.1f+UnityEngine.Random.value*0.2f+7.1f/(user_data.cur_mission_star*user_data.cur_mission_star+5));
  }
}
