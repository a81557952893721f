/*
 * Spins the object about its local y axis at 5000 degrees per second, independent of frame rate.
 */
using UnityEngine;
using System;

[Serializable]
public class lxj : MonoBehaviour {
  
  public virtual void Start () {
  }
  
  public virtual void Update () {
    float r = transform.localEulerAngles.y+Time.deltaTime*5000;
    Vector3 r2 = transform.localEulerAngles;
    r2.y = r;
    transform.localEulerAngles = r2;
  }
  
  public virtual void Main () {
    
  }
}
