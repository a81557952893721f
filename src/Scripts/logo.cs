/*
 * Fades the material's alpha toward logo_alpha at one unit per second, so a full fade takes a
 * second. Start shows the logo from 14.3 to 25.3 seconds, and show and off set the target
 * directly.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

[Serializable]
public class logo : MonoBehaviour {
  public float logo_alpha;
  
  public virtual IEnumerator Start () {
    logo_alpha = 0;
    
    yield return new WaitForSeconds(14.3f);
     
    logo_alpha = 1;
    
    yield return new WaitForSeconds(11);
     
    logo_alpha = 0;
  }
  
  public virtual void Update () {
    float alpha = Mathf.MoveTowards(gameObject.renderer.material.color.a, logo_alpha, Time.deltaTime);
    Color color = gameObject.renderer.material.color;
    color.a = alpha;
    gameObject.renderer.material.color = color;
  }
  
  public virtual void show () {
    logo_alpha = 1;
  }
  
  public virtual void off () {
    logo_alpha = 0;
  }
  
  public virtual void Main () {
      
  }
}
