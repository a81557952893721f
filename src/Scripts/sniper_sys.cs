/*
 * Acts as both launcher and projectile. With sniper_zidan set, sniper_fire clones it, casts one
 * ray up to sniper_dis and schedules damage on a hit. An instance without sniper_zidan instead
 * flies forward at 800 units per second and destroys itself once life (2 s) runs out.
 */
using UnityEngine;
using System.Collections;

public class sniper_sys : MonoBehaviour
{
	public GameObject sniper_zidan;
	public GameObject sniper_fire_spark;
	public int sniper_damage;
	public float 	sniper_dis;
	public float sniper_reload;
	public float sniper_reload_max;
	float life;
	public string playername;
	public bool net_ismine;
	// Use this for initialization
	public void Start () 
	{
		if(sniper_zidan)
		{
			// The template stays inactive, so it never runs on its own.
			sniper_zidan.SetActive(false);
			if(sniper_fire_spark.transform.localScale != Vector3.zero)
				sniper_fire_spark.transform.localScale = Vector3.zero;
		}
		life = 2;
	}
	
	// Update is called once per frame
	public void Update () 
	{
		if(!sniper_zidan)
		{
			transform.Translate(transform.forward*Time.deltaTime*800,Space.World);
			if(life>0) life-=Time.deltaTime;
			else Object.Destroy(gameObject);
		}
		else
		{
			if(sniper_fire_spark.transform.localScale.x>0)		// 子弹的消失控制
				sniper_fire_spark.transform.localScale = sniper_fire_spark.transform.localScale-new Vector3(1,1,1)*Time.deltaTime*19;
			else if(sniper_fire_spark.transform.localScale != Vector3.zero) 
				sniper_fire_spark.transform.localScale = Vector3.zero;
			if(sniper_reload>0)
				sniper_reload-=Time.deltaTime;
		}
	}
	
	public virtual void sniper_fire()
	{ 
		if(sniper_reload<=0)
		{	// 在原地再实例化一个只有particle emmiter 组件的狙击枪
			
			GameObject clone = (GameObject)Instantiate(sniper_zidan, transform.position, transform.rotation);
			// Clones copy the template's inactive state, so they must be switched on here.
			clone.SetActive(true);			// 千万不要漏写
			RaycastHit hit;			// 是否会击中，击中谁。
			Physics.Raycast(transform.position, transform.forward, out hit, sniper_dis);
			if(hit.collider)
			if(hit.collider.tag == "Player" && hit.transform.root!=transform.root&&net_ismine)	// 加上生成死人演示的判断
			{ // 调用协同attack_enemy 
				// Damage is applied only by the owning instance, and only to another plane's
				// "Player" collider.
				StartCoroutine_Auto(attack_enemy(hit.distance,hit.collider.gameObject));
			}
	
			particleEmitter.Emit();		//  枪口火焰和 烟雾
			
			sniper_fire_spark.transform.localScale = new Vector3(1.5f,1.5f,1.5f);
			sniper_reload = sniper_reload_max;
			
			audio.Play();	// 播放狙击枪的射击声音
		}
	}
	
	public virtual IEnumerator attack_enemy(float dis, GameObject enemy)
	{
		// The shot is treated as travelling 500 units per second, so a hit at 250 units waits 0.5
		// s.
		float destroy_time = dis/500;
		yield return new WaitForSeconds(destroy_time);
		if (!enemy)
			yield break;
		plane_info plane_info = enemy.GetComponent("plane_info") as plane_info;
		// The final 2 identifies this weapon to gotdamage.
		plane_info.gotdamage(sniper_damage,playername,2);

		if(uLink.Network.peerType != uLink.NetworkPeerType.Disconnected)
			enemy.GetComponent<uLink.NetworkView>().RPC("gotdamage",uLink.RPCMode.Others,sniper_damage,playername,2);
	}
}
