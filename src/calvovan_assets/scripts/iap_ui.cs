/*
 * Turns taps on twelve 3D purchase buttons into in-app purchase requests. Each frame a ray from
 * the main camera through the cursor finds the collider under it. A press on a button shrinks it
 * to 0.8. A release over a button starts the iap_pay.pay coroutine with that button's product id,
 * one of six coin and six gem packs. Every release, hit or not, then calls reset_button to put all
 * buttons back at 0.9.
 */
using UnityEngine;

using System;
using Object = UnityEngine.Object;

[Serializable]
public class iap_ui : MonoBehaviour
{
	/// <summary>
	/// In Update these pair in order with coin199 through coin9999; all must be assigned, since
	/// reset_button touches each one.
	/// </summary>
	public GameObject button_jinbi_1;
	public GameObject button_jinbi_2;
	public GameObject button_jinbi_3;
	public GameObject button_jinbi_4;
	public GameObject button_jinbi_5;
	public GameObject button_jinbi_6;
	/// <summary>
	/// Paired in order with gem199 through gem9999.
	/// </summary>
	public GameObject button_zuanshi_1;
	public GameObject button_zuanshi_2;
	public GameObject button_zuanshi_3;
	public GameObject button_zuanshi_4;
	public GameObject button_zuanshi_5;
	public GameObject button_zuanshi_6;

	/// <summary>
	/// The purchase coroutines run on this component, so they end if its GameObject is deactivated
	/// or destroyed.
	/// </summary>
	public iap_pay iap_pay;

	public virtual void Start()
	{
	}

	public virtual void Update()
	{
		Ray r = Camera.main.ScreenPointToRay(Input.mousePosition);
		RaycastHit hit;

		// Only colliders within 100 units count, and both the press and release checks need a hit
		// in that same frame, so a release off every button buys nothing.
		if (Physics.Raycast(r, out hit, 100))
		{
			if (Input.GetMouseButtonDown(0))
			{
				// The press only gives feedback; hit.transform is the attached rigidbody's
				// transform when there is one, otherwise the collider's own.
				if (hit.collider.gameObject == button_jinbi_1)
				{
					hit.transform.localScale = new Vector3(0.8F, 0.8F, 0.8F);
				}

				else if (hit.collider.gameObject == button_jinbi_2)
				{
					hit.transform.localScale = new Vector3(0.8F, 0.8F, 0.8F);
				}

				else if (hit.collider.gameObject == button_jinbi_3)
				{
					hit.transform.localScale = new Vector3(0.8F, 0.8F, 0.8F);
				}

				else if (hit.collider.gameObject == button_jinbi_4)
				{
					hit.transform.localScale = new Vector3(0.8F, 0.8F, 0.8F);
				}

				else if (hit.collider.gameObject == button_jinbi_5)
				{
					hit.transform.localScale = new Vector3(0.8F, 0.8F, 0.8F);
				}

				else if (hit.collider.gameObject == button_jinbi_6)
				{
					hit.transform.localScale = new Vector3(0.8F, 0.8F, 0.8F);
				}

				else if (hit.collider.gameObject == button_zuanshi_1)
				{
					hit.transform.localScale = new Vector3(0.8F, 0.8F, 0.8F);
				}

				else if (hit.collider.gameObject == button_zuanshi_2)
				{
					hit.transform.localScale = new Vector3(0.8F, 0.8F, 0.8F);
				}

				else if (hit.collider.gameObject == button_zuanshi_3)
				{
					hit.transform.localScale = new Vector3(0.8F, 0.8F, 0.8F);
				}

				else if (hit.collider.gameObject == button_zuanshi_4)
				{
					hit.transform.localScale = new Vector3(0.8F, 0.8F, 0.8F);
				}

				else if (hit.collider.gameObject == button_zuanshi_5)
				{
					hit.transform.localScale = new Vector3(0.8F, 0.8F, 0.8F);
				}

				else if (hit.collider.gameObject == button_zuanshi_6)
				{
					hit.transform.localScale = new Vector3(0.8F, 0.8F, 0.8F);
				}
			}

			if (Input.GetMouseButtonUp(0))
			{
				// Buying happens on release, not press: pressing one button and releasing over
				// another buys the second.
				if (hit.collider.gameObject == button_jinbi_1)
				{
					// Example: a release over button_jinbi_1 starts pay("coin199"); the other
					// branches differ only in the product id.
					iap_pay.StartCoroutine_Auto(iap_pay.pay("coin199"));

				}

				else if (hit.collider.gameObject == button_jinbi_2)
				{
					iap_pay.StartCoroutine_Auto(iap_pay.pay("coin499"));

				}

				else if (hit.collider.gameObject == button_jinbi_3)
				{
					iap_pay.StartCoroutine_Auto(iap_pay.pay("coin999"));

				}

				else if (hit.collider.gameObject == button_jinbi_4)
				{
					iap_pay.StartCoroutine_Auto(iap_pay.pay("coin1999"));

				}

				else if (hit.collider.gameObject == button_jinbi_5)
				{
					iap_pay.StartCoroutine_Auto(iap_pay.pay("coin4999"));

				}

				else if (hit.collider.gameObject == button_jinbi_6)
				{
					iap_pay.StartCoroutine_Auto(iap_pay.pay("coin9999"));

				}

				else if (hit.collider.gameObject == button_zuanshi_1)
				{
					iap_pay.StartCoroutine_Auto(iap_pay.pay("gem199"));

				}

				else if (hit.collider.gameObject == button_zuanshi_2)
				{
					iap_pay.StartCoroutine_Auto(iap_pay.pay("gem499"));

				}

				else if (hit.collider.gameObject == button_zuanshi_3)
				{
					iap_pay.StartCoroutine_Auto(iap_pay.pay("gem999"));

				}

				else if (hit.collider.gameObject == button_zuanshi_4)
				{
					iap_pay.StartCoroutine_Auto(iap_pay.pay("gem1999"));

				}

				else if (hit.collider.gameObject == button_zuanshi_5)
				{
					iap_pay.StartCoroutine_Auto(iap_pay.pay("gem4999"));

				}

				else if (hit.collider.gameObject == button_zuanshi_6)
				{
					iap_pay.StartCoroutine_Auto(iap_pay.pay("gem9999"));

				}
			}
		}

		// This runs after the purchase checks, so every release restores the rest scale even when
		// the ray hit nothing.
		if (Input.GetMouseButtonUp(0)) reset_button();
	}

	/// <summary>
	/// Sets all twelve buttons to the 0.9 rest scale; an unassigned button field makes this fail.
	/// </summary>
	public virtual void reset_button()
	{
		button_jinbi_1.transform.localScale = new Vector3(0.9F, 0.9F, 0.9F);
		button_jinbi_2.transform.localScale = new Vector3(0.9F, 0.9F, 0.9F);
		button_jinbi_3.transform.localScale = new Vector3(0.9F, 0.9F, 0.9F);
		button_jinbi_4.transform.localScale = new Vector3(0.9F, 0.9F, 0.9F);
		button_jinbi_5.transform.localScale = new Vector3(0.9F, 0.9F, 0.9F);
		button_jinbi_6.transform.localScale = new Vector3(0.9F, 0.9F, 0.9F);
		button_zuanshi_1.transform.localScale = new Vector3(0.9F, 0.9F, 0.9F);
		button_zuanshi_2.transform.localScale = new Vector3(0.9F, 0.9F, 0.9F);
		button_zuanshi_3.transform.localScale = new Vector3(0.9F, 0.9F, 0.9F);
		button_zuanshi_4.transform.localScale = new Vector3(0.9F, 0.9F, 0.9F);
		button_zuanshi_5.transform.localScale = new Vector3(0.9F, 0.9F, 0.9F);
		button_zuanshi_6.transform.localScale = new Vector3(0.9F, 0.9F, 0.9F);
	}

	public void Main()
	{
	}
}
