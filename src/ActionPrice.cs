/*
 * Runs a timed shop offer from day counts kept in PlayerSave. Start records a first day, then
 * opens the offer panel once seven days plus the stored DateDiscount have passed. An ended offer
 * clears its flags and adds seven to DateDiscount, pushing the next offer back. Update counts down
 * while the offer is active.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class ActionPrice : MonoBehaviour {
	public GameObject panel;
	public Text timeShop;
	public Text timeStartPanel;
	DateTime endTime;
	int act;
	// Use this for initialization
	void Start () {
		// Whole days since DateTime.MinValue, so the stored day numbers compare as plain integers.
		int today = DateTime.Today.Subtract(DateTime.MinValue).Days;




		if (PlayerSave.GetInt("ActionStart")== 0) { PlayerSave.SetInt("ActionTime", today, true);
			PlayerSave.SetInt("ActionStart",1,true);
			PlayerSave.SetInt ("DateActionDay", 1, true);
		}
		// Example: ActionTime 1000 and DateDiscount 7 open the offer on day 1014 or later.
		if (today >= PlayerSave.GetInt("ActionTime")+7+ PlayerSave.GetInt("DateDiscount") && PlayerSave.GetInt("ShopPanel2") == 0)
		{
			panel.SetActive(true);
			Menu.instance.panelStart.SetActive(false);
			PlayerSave.SetInt("ShopPanel2",1,true);
			// The offer ends at the start of the next day.
			PlayerSave.SetInt ("DateActionDay", today+1, true);
			print ("action");
		}
		int actionDay = PlayerSave.GetInt ("DateActionDay");
		endTime = DateTime.MinValue.AddDays(actionDay);

		if (PlayerSave.GetInt ("ShopPanel2") == 1 && PlayerSave.GetInt ("DateActionDay") <= today) { 
			PlayerSave.SetInt("ShopPanel2",0,true);
			PlayerSave.SetInt("ActionStart",0,true);
			PlayerSave.SetInt("DateDiscount",PlayerSave.GetInt("DateDiscount")+7,true);
			print ("end action");
		}
		if (PlayerSave.GetInt ("ShopPanel2") == 1) {
			PurhaceGold.instance.panelActionTime.SetActive (true);
		} else {
			PurhaceGold.instance.panelActionTime.SetActive (false);
		}




		act = PlayerSave.GetInt ("ShopPanel2");
	}
	public void Ok()
	{
		panel.SetActive(false);
		PurhaceGold.instance.OpenShop ();

	}

	public void No()
	{
		panel.SetActive(false);
		Menu.instance.panelStart.SetActive (true);
	}
	void Update()
	{
		if (act  == 1) {
			var span = endTime.Subtract (DateTime.Now);
			string ss = string.Format ("{0}h {1}m", span.Hours, span.Minutes);
			if (PurhaceGold.instance.panelShop.activeSelf) {
				timeShop.text = ss;
			}
			timeStartPanel.text = ss;
			// Hours turns negative only once the end has passed by at least an hour.
			if (span.Hours < 0) {
				PlayerSave.SetInt ("ShopPanel2", 0, true);
				PlayerSave.SetInt ("ActionStart", 0, true);
				PlayerSave.SetInt ("DateDiscount", PlayerSave.GetInt ("DateDiscount") + 7, true);
				act = 0;
			}
		}
	}
}
