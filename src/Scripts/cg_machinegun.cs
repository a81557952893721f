/*
 * Blinks the muzzle flashes of child gun barrels while they emit particles, switching all barrels
 * on or off together at random. Each direct child is a barrel, and its last child is the flash
 * whose renderer Update toggles.
 */
using UnityEngine;
using System;

[Serializable]
public class cg_machinegun : MonoBehaviour {
  public GameObject [] all_weapon_fire;
  public GameObject [] all_weapon_effect;
  public float next_time;
  
  public virtual void Start () {
    all_weapon_fire = new GameObject[transform.childCount];
    all_weapon_effect = new GameObject[transform.childCount];
    int i = 0;
    foreach (Transform machine_fire  in  transform) {
      all_weapon_fire[i] = machine_fire.gameObject;
      // Only the last child of each barrel is kept as its flash, and every barrel needs at least
      // one child.
      foreach (Transform effect  in  all_weapon_fire[i].transform) {
        all_weapon_effect[i] = effect.gameObject;
        all_weapon_effect[i].renderer.enabled = false;
      }
      i++;
       
    }  
   
  }
  
  public virtual void Update () {
    // Every 0.04 seconds each emitting barrel gets a random roll and its flash flips on or off;
    // idle barrels have their flash hidden.
    if (Time.time-next_time > 0.04) {
      int i = 0;
      while (i < all_weapon_effect.Length) {
        if (all_weapon_fire[i].particleEmitter.emit) {
          int roll_angle = UnityEngine.Random.Range(0,360);
          Vector3 r = all_weapon_fire[i].transform.localEulerAngles;
          r.z = roll_angle;
          all_weapon_fire[i].transform.localEulerAngles = r;
          if (all_weapon_effect[i].renderer.enabled) {
            all_weapon_effect[i].renderer.enabled = false;
          }else {
            all_weapon_effect[i].renderer.enabled = true;
          }}else if (all_weapon_effect[i].renderer.enabled) {
          all_weapon_effect[i].renderer.enabled = false;
        }
        next_time = Time.time;
        i++;
         
      }  
    }  
     
  }
  
  public virtual void  random_fire () {
    // Every half-second all barrels fire or stop together with equal chance.
    if (UnityEngine.Random.value > 0.5) {
      foreach (GameObject weapon_fire  in  all_weapon_fire) {
        weapon_fire.particleEmitter.emit = true;
      }
       
    }else {
      foreach (GameObject weapon_fire  in  all_weapon_fire) {
        weapon_fire.particleEmitter.emit = false;
      }
    }
     
     
  }
  
  public virtual void Main () {
    InvokeRepeating("random_fire", 26, 0.5f);
  }
}
