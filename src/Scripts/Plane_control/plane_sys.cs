/*
 * Flies a plane each frame from move_dir, turning and banking the transform and clamping pitch at
 * max_upangle. A boost from do_addspeed raises speed while filling an energy pool, and a full pool
 * locks out boost and dive until it drains. A timed dive from do_yanjingshe swings plane_body's
 * local x angle down and mixes in downward speed. Weapons fire only while that angle is back at 80
 * or more, and shots are mirrored to other peers by RPC. Crashing swaps steering for a tumble.
 */
using UnityEngine;

public class plane_sys : MonoBehaviour
{
	public float  plane_speed;        						
	public float  plane_rot;									
	public float  max_upangle;
	public float  plane_length;
	public float  plane_height;
	public float plane_enegy_max;
	public float plane_enegy_speed;
	public float plane_enegy;	// 飞机的能量
	public bool plane_out_enegy;	// 无法使用能量提升
	public machinegun_sys machinegun_sys;
	public sniper_sys sniper_sys;
	public shootgun_sys  shootgun_sys;
	public GameObject plane_body;
	public plane_info plane_info;
	public Vector2 move_dir;
	public Vector2 fly_dir;			//  飞行朝向控制
	public bool crash;									// 是否已坠毁
	public float been_hit;								// 是否有被打击的感觉
	public bool addspeed;
	public float addspeed_time;
	public float plane_addspeed;						// 速度附加值 
	public float machinegun_firetime = 0;
	
	public float yanjingshe_time;
	public float down_speed;
	
	public void Start()
	{
		// Offline mission and help games own every weapon; otherwise ownership follows the
		// NetworkView.
		if(uLink.Network.peerType == uLink.NetworkPeerType.Disconnected)
		{
			if(user_data.game_type == "mission" ||user_data.game_type == "help" )
			{
				if(machinegun_sys)	machinegun_sys.net_ismine = true;
				if(sniper_sys)		sniper_sys.net_ismine = true;
				if(shootgun_sys)	shootgun_sys.net_ismine = true;
				return;
			}
		}
		if(machinegun_sys)	machinegun_sys.net_ismine = GetComponent<uLink.NetworkView>().isMine;
		if(sniper_sys)		sniper_sys.net_ismine = GetComponent<uLink.NetworkView>().isMine;
		if(shootgun_sys)	shootgun_sys.net_ismine = GetComponent<uLink.NetworkView>().isMine;
	}
	
	public virtual void Update()
	{	
		if(crash)
		{	// 坠毁旋转 落地后进行爆炸
			// While crashed, fly_dir.x grows 0.3 per second, so the tumble keeps steepening and
			// extra speed keeps building.
			transform.localEulerAngles += (Vector3)(fly_dir*Time.deltaTime*3);
			fly_dir.x +=Time.deltaTime*0.3f;
			plane_addspeed += Time.deltaTime*8;
			if(been_hit>0)
			{
				been_hit-=Time.deltaTime;
				transform.Translate(transform.up*Random.Range(-15.1f,15.1f)*Time.deltaTime,Space.World);
				plane_addspeed += 50*Time.deltaTime;
			}
		}
		else
		{
			// 方向控制
			fly_dir.x = -move_dir.y/1.5f;
			// Vertical input drives pitch at two thirds strength and horizontal input drives yaw;
			// a dive scales both by 0.2/(time+0.2), e.g. 0.2 with 0.8 s left.
			fly_dir.y = move_dir.x;	
			// +300 -> 80 +80 -> 280
			
			if(yanjingshe_time>0) fly_dir *= 0.2f/(yanjingshe_time+0.2f);

			transform.localEulerAngles += (Vector3)(fly_dir*Time.deltaTime*plane_rot);
			// Yawing pushes roll toward 80 when z is below 180, else toward 280, slowing as it
			// nears them, so bank stays within about ±80 degrees.
			if(fly_dir.y !=0)	// 方向调整带来的倾斜度	
				if(transform.localEulerAngles.z <180)transform.localEulerAngles = new Vector3(transform.localEulerAngles.x	,	transform.localEulerAngles.y	,	transform.localEulerAngles.z +(-fly_dir.y)*Time.deltaTime*5*(80-transform.localEulerAngles.z));
				else  transform.localEulerAngles = new Vector3(transform.localEulerAngles.x	,	transform.localEulerAngles.y	,	transform.localEulerAngles.z +(-fly_dir.y)*Time.deltaTime*5*(transform.localEulerAngles.z-280));
	
			// With max_upangle 60, a pitch of 75 snaps to 60 and 290 snaps to 300.
			if(transform.eulerAngles.x >= max_upangle&&transform.eulerAngles.x <= 90)			//上仰抬头的最高角度
			{
				transform.eulerAngles = new Vector3(max_upangle,transform.eulerAngles.y,transform.eulerAngles.z);
			}	
			else if(transform.eulerAngles.x >= 270 &&transform.eulerAngles.x <= 360-max_upangle)
			{
				transform.eulerAngles = new Vector3(360-max_upangle,transform.eulerAngles.y,transform.eulerAngles.z);
			}
			
			if(been_hit>0)
			{ // 被打中的下落效果
				been_hit-=Time.deltaTime;
				transform.Translate(transform.up*Random.Range(-7.1f,7.1f)*Time.deltaTime,Space.World);
				plane_addspeed += 25*Time.deltaTime;
			}
		}
		if(addspeed_time>0) // 加速判断
			addspeed_time-=Time.deltaTime;
		else addspeed = false;
		
		// Boost needs no dive, spare energy and no lockout; extra speed eases toward plane_speed
		// with a wobble of up to ±15, and energy rises 1 per second.
		if(addspeed && yanjingshe_time <=0 &&plane_enegy < plane_enegy_max && !plane_out_enegy)
		{
			plane_addspeed = Mathf.Lerp(plane_addspeed, plane_speed+Mathf.Sin(Time.time*29)*15*Mathf.Cos(Time.time*8),Time.deltaTime*2);
			plane_enegy += Time.deltaTime;
		}
		else plane_addspeed = Mathf.Lerp(plane_addspeed, 0,Time.deltaTime*2);
		
		// Full engine volume is reached at 10 units of extra speed.
		plane_body.audio.volume = plane_addspeed*0.1f;
		
		if(yanjingshe_time > 0)
		{
			yanjingshe_time-= Time.deltaTime;
			
			// During a dive the body swings down at 170 degrees per second until below 10;
			// afterwards it returns at 150 per second and settles exactly at 80.
			if(plane_body.transform.localEulerAngles.x >= 10)
			{
				plane_body.transform.localEulerAngles =
					new Vector3(
					plane_body.transform.localEulerAngles.x	- Time.deltaTime*170,
					plane_body.transform.localEulerAngles.y,
					plane_body.transform.localEulerAngles.z);
			}
			down_speed = Mathf.Lerp(down_speed,plane_speed, Time.deltaTime*9);
		}
		else 
		{
			if(plane_body.transform.localEulerAngles.x < 80)
			{
				plane_body.transform.localEulerAngles =
					new Vector3(
					plane_body.transform.localEulerAngles.x	+ Time.deltaTime*150,
					plane_body.transform.localEulerAngles.y,
					plane_body.transform.localEulerAngles.z);
			}
			else if(plane_body.transform.localEulerAngles.x != 80)
			{
					plane_body.transform.localEulerAngles =
					new Vector3(
					80,
					plane_body.transform.localEulerAngles.y,
					plane_body.transform.localEulerAngles.z);
			}			
			down_speed = Mathf.Lerp(down_speed,0, Time.deltaTime*5);
		}
		
		// Energy drains at plane_enegy_speed per second; reaching plane_enegy_max sets the
		// lockout, which lasts until energy is back to 0.
		if(plane_enegy>0)
		{
			plane_enegy-=Time.deltaTime*plane_enegy_speed;
			if(plane_enegy >=plane_enegy_max &&!plane_out_enegy)
			{
				plane_out_enegy = true;
			}
		}
		else plane_out_enegy = false;
		
		// Downward speed costs 1.5 times its value in forward speed and pushes along up at 2.5
		// times.
		transform.Translate(transform.forward*(plane_speed+plane_addspeed-down_speed*1.5f)*Time.deltaTime + transform.up*down_speed*Time.deltaTime*2.5f,Space.World);
		// 开枪计时器
		if(machinegun_firetime > 0) // 将开枪命令传给子函数
			if(plane_body.transform.localEulerAngles.x >= 80 && machinegun_sys)
			{
				// The machine gun timer counts down only while the body is at 80 or more.
				machinegun_sys.fire_time = machinegun_firetime;
				machinegun_firetime-=Time.deltaTime;
			}				
	}
	
	public virtual void do_yanjingshe(float time_in)
	{
		// A dive costs 1.5 energy and is refused when it can't be paid or during lockout; time_in
		// 0 cancels a running dive.
		if(plane_enegy > plane_enegy_max-1.5f || time_in == 0 || plane_out_enegy)
		{
			if(time_in == 0) yanjingshe_time = time_in;
			return;
		}
			
		if(plane_body.transform.localEulerAngles.x >= 80)
		{
			yanjingshe_time = time_in;
			plane_enegy += 1.5f;
			// In help mode, diving completes tutorial step 64.
			if(user_data.game_type == "help" && help_fight.help_text_id == 64 && help_fight.action_done == false)
				help_fight.action_done = true;
		}
	}

	public virtual void do_addspeed(float time_long)
	{
		addspeed_time = time_long;
		addspeed = true;
	}
	
	public virtual void sniper_fire()
	{
		if(sniper_sys)
			if(plane_body.transform.localEulerAngles.x >= 80)
			 {
				// Recoil cancels base speed, so forward motion briefly stops and then eases back.
				if(sniper_sys.sniper_reload <= 0)
					plane_addspeed = -1*plane_speed; 
				// The RPC goes out whether or not the shot fired; receivers apply their own reload
				// check.
				sniper_sys.sniper_fire();

				if(uLink.Network.peerType != uLink.NetworkPeerType.Disconnected)
					GetComponent<uLink.NetworkView>().RPC("sniper_rpc",uLink.RPCMode.Others,new object[0]);
			}
	}
	
	[RPC]
	public virtual void sniper_rpc()
	{
		sniper_sys.GetComponent<sniper_sys>().sniper_fire();
	}

	public virtual void shootgun_fire()
	{
		if(shootgun_sys)
			if(plane_body.transform.localEulerAngles.x >= 80)
			{
				if(shootgun_sys.shootgun_reload <= 0)
					plane_addspeed = -1.5f*plane_speed; 
				shootgun_sys.shootgun_fire();

				if(uLink.Network.peerType != uLink.NetworkPeerType.Disconnected)
					GetComponent<uLink.NetworkView>().RPC("shootgun_RPC",uLink.RPCMode.Others,new object[0]);
			}
	}
	[RPC]
	public virtual void shootgun_RPC()
	{
		shootgun_sys.GetComponent<shootgun_sys>().shootgun_fire();
	}

	/// <summary>
	/// Without a crash, roll eases back toward 0 or 360, whichever side it is on; while crashed it
	/// spins 250 degrees per second.
	/// </summary>
	public virtual void LateUpdate ()
	{
		// 自动回正
		if(!crash)
			if(transform.localEulerAngles.z < 180)
				transform.localEulerAngles =
					new Vector3(transform.localEulerAngles.x,transform.localEulerAngles.y
								,Mathf.Lerp(transform.localEulerAngles.z,0,Time.deltaTime*2));
			else 
				transform.localEulerAngles =
					new Vector3(
						transform.localEulerAngles.x,
						transform.localEulerAngles.y
						,Mathf.Lerp(transform.localEulerAngles.z,360,Time.deltaTime*2));
		else
			transform.localEulerAngles =
					new Vector3(
					transform.localEulerAngles.x	,
					transform.localEulerAngles.y	,
					transform.localEulerAngles.z + Time.deltaTime * 250	);  // 坠毁ing
	}
	
}
