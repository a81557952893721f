/*
 * Spins this object about its Y axis from horizontal mouse or touch drags. Update turns the drag
 * into move_dir, an offset from a lagging start point clamped to plus or minus touch_range on each
 * axis. It also eases speed_damp toward 2 while held and toward 0.5 otherwise. LateUpdate eases
 * rot_speed toward move_dir.x scaled to plus or minus 50 at the speed_damp rate and turns the
 * object by it, so after release the spin coasts and slows gently.
 */
using UnityEngine;

using System;
using Object = UnityEngine.Object;

[Serializable]
public class earth_rot : MonoBehaviour
{

	public Vector2 move_org;
	public Vector2 move_dir;//滑动向量
	public float touch_range;//单次滑动上限
	public float rot_speed;
	public float speed_damp;//阻尼

	public void Start()
	{
		move_org = Vector2.zero;//将开始滑动坐标至零点
		move_dir = Vector2.zero;//将滑动向量至零点
		// Integer division: a 1080-pixel screen gives a limit of 180.
		touch_range = Screen.height / 6;//本次滑动上限初始化
	}

	public void Update()
	{
		if (Input.GetMouseButtonDown(0))
		{

			move_org = new Vector2(Input.mousePosition.x, Input.mousePosition.y);//记录开始滑动坐标
			move_dir = Vector2.zero;//将滑动向量至零点

		}


		if (Input.GetMouseButton(0))
		{

			// Pulling the start point toward the cursor makes a finger held still lose its offset
			// over time, so the spin fades even before release.
			move_org = Vector2.Lerp(move_org, new Vector2(Input.mousePosition.x, Input.mousePosition.y), Time.deltaTime * 0.5F);
			//将开始滑动坐标与当前滑动坐标插值
			move_dir = new Vector2(Input.mousePosition.x, Input.mousePosition.y) - move_org;
			//测当前滑动偏移
			//检测滑动偏移是否大于滑动上限
			if (move_dir.x > touch_range) move_dir.x = touch_range;
			else if (move_dir.x < -touch_range) move_dir.x = -touch_range;

			if (move_dir.y > touch_range) move_dir.y = touch_range;
			else if (move_dir.y < -touch_range) move_dir.y = -touch_range;


			speed_damp = Mathf.Lerp(speed_damp, 2, Time.deltaTime * 3);//阻尼加快
		}
		else speed_damp = Mathf.Lerp(speed_damp, 0.5F, Time.deltaTime * 3);//阻尼减速

		if (Input.GetMouseButtonUp(0))
		{

			move_org = Vector2.zero;//将开始滑动坐标至零点
			move_dir = Vector2.zero;//将滑动向量至零点

		}


	}

	public void LateUpdate()
	{

		// Example: with move_dir.x at touch_range the target is 50, so yaw drops by up to 100
		// degrees a second; rightward drags lower Y.
		rot_speed = Mathf.Lerp(rot_speed, (move_dir.x / touch_range * 50), Time.deltaTime * speed_damp);//速度与滑动位置插值
																									   //依时旋转
		float y = transform.eulerAngles.y - rot_speed * Time.deltaTime * 2;
		Vector3 r = transform.eulerAngles;
		r.y = y;
		transform.eulerAngles = r;



	}

	public void Main()
	{
	}
}
