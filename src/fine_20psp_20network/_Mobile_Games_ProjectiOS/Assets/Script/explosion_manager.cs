/*
 * Spawns effect prefabs at given positions, and each clone takes this object's rotation. The
 * composite effects call several single-effect spawners at once, and super_effect does the same at
 * the manager's own position. Start deactivates each child, so any template kept under this object
 * stays hidden while its clones are made active.
 */
using UnityEngine;

[System.Serializable]
public class explosion_manager : MonoBehaviour
{
    public GameObject explosion_big;
    public GameObject explosion_mid;
    public GameObject explosion_small;
    public GameObject smoke_big;
    public GameObject smoke_trail;
    public GameObject spark;
    
    public virtual void Start()
    {
        // Instantiate copies an inactive template as inactive, so every spawner below activates
        // its clone.
        foreach (Transform child in this.transform) 
            child.gameObject.SetActive(false);
    }
    
    public virtual void sniper_effect(Vector3 pos, int num)
    {
        do_smoke_trail(num,pos);
        do_explosion_mid(pos);
    }
    
    public virtual void dead_effect(Vector3 pos , int num)
    {
        do_smoke_trail(num,pos);
        do_explosion_big(pos);
        do_smoke_big(pos);
        do_spark(pos);
    }
    
    public virtual void cg_bomb_effect(Vector3 pos , int num)
    {
        do_smoke_trail(num,pos);
        do_explosion_big(pos);
        do_spark(pos);
    }
    
    /// <summary>
    /// Spawns every effect kind at the manager's own position, with ten smoke trails.
    /// </summary>
    public virtual void super_effect()
    {
        do_smoke_trail(10,this.transform.position);
        do_explosion_big(this.transform.position);
        do_explosion_mid(this.transform.position);
        do_explosion_small(this.transform.position);
        do_smoke_big(this.transform.position);
        do_spark(this.transform.position);
    }
    
    public virtual void do_explosion_big(Vector3 pos)
    {
        GameObject clone = Instantiate(explosion_big,pos,this.transform.rotation) as GameObject;
        clone.SetActive(true);
    }
    
    public virtual void do_explosion_mid(Vector3 pos)
    {
        GameObject clone = Instantiate(explosion_mid,pos,this.transform.rotation) as GameObject;
        clone.SetActive(true);
    }
    
    public virtual void do_explosion_small(Vector3 pos)
    {
        GameObject clone = Instantiate(explosion_small,pos,this.transform.rotation) as GameObject;
        clone.SetActive(true);
    }
    
    public virtual void do_smoke_big(Vector3 pos)
    {
        GameObject clone = Instantiate(smoke_big,pos,this.transform.rotation) as GameObject;
        clone.SetActive(true);
    }
    
    public virtual void do_spark(Vector3 pos)
    {
        GameObject clone = Instantiate(spark,pos,this.transform.rotation) as GameObject;
        clone.SetActive(true);
    }
    
    /// <summary>
    /// Spawns num separate trail clones at pos, and none when num is zero or negative.
    /// </summary>
    public virtual void do_smoke_trail(int num , Vector3 pos)
    {
        for (int i = 0; i < num; ++i)
        {
            GameObject clone = Instantiate(smoke_trail,pos,this.transform.rotation) as GameObject;
            clone.SetActive(true);
        }
    }
    
    public virtual void Main()
    {
    }
    
}
