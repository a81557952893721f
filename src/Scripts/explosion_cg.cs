/*
 * Plays a timed cutscene: it sets cur_mission_star to 1, fades in after 1 second and out 52
 * seconds later, while rand_exp spawns random explosions through explosion_manager.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

[Serializable]
public class explosion_cg : MonoBehaviour {
  public explosion_manager explosion_manager;
  public mask_effect mask_effect;
  
  public virtual IEnumerator Start () {
    user_data.cur_mission_star = 1;
     
    yield return new WaitForSeconds(1);
     
    this.mask_effect.bright();
     
    yield return new WaitForSeconds(52);
     
    this.mask_effect.dark();
  }
  
  public virtual void Update () {
      
  }
  
  public virtual void rand_exp () {
    // Integer Range excludes its maximum, so x is -500..69, y 10..119, z -200..89, and bomb size 2
    // to 4.
    Vector3 pos = new Vector3(UnityEngine.Random.Range(-500,70),UnityEngine.Random.Range(10,120),UnityEngine.Random.Range(-200,90));
    if (UnityEngine.Random.value <= 0.85) {
      this.explosion_manager.cg_bomb_effect(pos, UnityEngine.Random.Range(2,5));
    }else {
      this.explosion_manager.sniper_effect(pos, 0);
    }
     
     
  }
  
  public virtual void Main () {
    InvokeRepeating("rand_exp", 13, 0.15f);
  }
}
