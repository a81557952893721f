/*
 * Fires a spread of 25 raycasts from this object's forward direction. Each pellet that hits a
 * "Player"-tagged collider under another root, while net_ismine is set, triggers a coroutine that
 * applies damage after a travel delay. When networked, that damage is also sent to other peers by
 * RPC. Update shrinks the muzzle spark and counts down the reload timer that shootgun_fire resets.
 */
using UnityEngine;
using System.Collections;

public class shootgun_sys : MonoBehaviour {
	
	public int shootgun_damage;
	public int shootgun_dis;
	public float shootgun_reload;
	public float shootgun_reload_max;
	public GameObject shootgun_spark;
	public GameObject enemy;	// 射中的对象
	public string playername;
	public bool net_ismine;
	
	// Use this for initialization
	public void Start () {
		// Range is fixed to 70 units here, replacing any inspector value.
		shootgun_dis = 70;
	}
	
	// Update is called once per frame
	public void Update () {
		if(shootgun_spark.transform.localScale.x>0)		// 子弹的消失控制
			shootgun_spark.transform.localScale = shootgun_spark.transform.localScale-new Vector3(1,1,1)*Time.deltaTime*19;
		else if(shootgun_spark.transform.localScale != Vector3.zero) 
			shootgun_spark.transform.localScale = Vector3.zero;
		if(shootgun_reload>0)shootgun_reload-=Time.deltaTime;
		if(Input.GetKeyDown("l"))
		{

		}
	}
	
	public virtual void shootgun_fire()
	{					// 新方法，散弹计算
		if(shootgun_reload <=0)
		{
			int i;
			for(i = 0; i<25;i++)
			{
				// Each pellet adds up to ±0.2 of up and right to forward, spreading shots in a
				// small cone.
				Vector3 shootgun_dir = transform.forward+transform.up*Random.Range(-0.2f,0.2f)+transform.right*Random.Range(-0.2f,0.2f);
				RaycastHit hit;
				Physics.Raycast(transform.position, shootgun_dir, out hit, shootgun_dis);
				// The Raycast result is ignored, so a miss is detected by the empty collider in
				// hit.
				if(hit.collider)
				if(hit.collider.tag == "Player" && hit.transform.root!=transform.root&&net_ismine)	// 加上生成死人演示的判断
				{ // 调用协同attack_enemy 
					StartCoroutine_Auto(attack_enemy(hit.distance,hit.collider.gameObject));
				}
			}
			
			particleEmitter.Emit();		//  枪口火焰和 烟雾
			
			shootgun_spark.transform.localScale = new Vector3(1.5f,1.5f,1.5f);
			shootgun_reload = shootgun_reload_max;
			
			audio.Play();	// 播放重击炮的声音
		}
	}
	
	public virtual IEnumerator attack_enemy(float dis, GameObject enemy)
	{
		// Pellets are treated as travelling 200 units per second; a hit at 70 units waits 0.35 s.
		// The target may be destroyed meanwhile, hence the check below.
		float destroy_time = dis/200;
		yield return new WaitForSeconds(destroy_time);
		if (!enemy)
			yield break;
		plane_info plane_info = enemy.GetComponent("plane_info") as plane_info;
		// The final 1 identifies this weapon to gotdamage; the sniper passes 2.
		plane_info.gotdamage(shootgun_damage,playername,1);

		if(uLink.Network.peerType != uLink.NetworkPeerType.Disconnected)
			enemy.GetComponent<uLink.NetworkView>().RPC("gotdamage",uLink.RPCMode.Others,shootgun_damage,playername,1);
	}
}
