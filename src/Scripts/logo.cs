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
    float f = Mathf.MoveTowards(((Component)this).gameObject.renderer.material.color.a, logo_alpha, Time.deltaTime*1);
    Color r = ((Component)this).gameObject.renderer.material.color;
    r.a = f;
    ((Component)this).gameObject.renderer.material.color = r;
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
