/*
 * Shop screen and purchase callbacks for gold and ad removal. Buy buttons forward to Purhaser. On
 * success the static PurhaceSucces credits the static gold amount, adding a 20 percent bonus while
 * ShopPanel2 is 1, saves the balance, refreshes the label and returns to the start menu.
 * SuccesOfAds records ad removal and reruns Start to hide the ad-off button.
 */
using UnityEngine;

public class PurhaceGold : MonoBehaviour {

    public GameObject panelShop,buttonAddOff,panelActionTime;

    public GameObject[] action;

    public static PurhaceGold instance;

    /// <summary>
    /// Static amount credited by PurhaceSucces.
    /// </summary>
    public static int gold;

	// Use this for initialization
	void Awake () {
        instance = this;
	}

    public void Start()
    {
        if (PlayerSave.GetInt("Advertise") == 0)
        {
            buttonAddOff.SetActive(true);
        }
        else
        {
            buttonAddOff.SetActive(false);
        }
    }

    public void OpenShop()
    {
        panelShop.SetActive(true);
        Menu.instance.panelStart.SetActive(false);

        // The action objects are shown only while ShopPanel2 is 1, the same flag that grants the
        // 20 percent bonus in PurhaceSucces.
        if(PlayerSave.GetInt("ShopPanel2") == 1)
        {
            for (int i = 0; i < action.Length; i++)
            {
                action[i].SetActive(true);
            }
        }
        else
        {
            for (int i = 0; i < action.Length; i++)
            {
                action[i].SetActive(false);
            }
        }

        UseSound.instance.panelEffect.Play();
        UseSound.instance.button.Play();
    }

    public void CloseShop()
    {
        panelShop.SetActive(false);
        Menu.instance.panelStart.SetActive(true);

        UseSound.instance.button.Play();
    }

    public void Buy_1()
    {
        Purhaser.instance.BuyGold_1();
        UseSound.instance.button.Play();
    }
    public void Buy_2()
    {
        Purhaser.instance.BuyGold_2();
        UseSound.instance.button.Play();
    }

    public void Buy_3()
    {
        Purhaser.instance.BuyGold_3();
        UseSound.instance.button.Play();
    }

    public static void PurhaceSucces()
    {
        if (PlayerSave.GetInt("ShopPanel2") == 1)
        {
            // The bonus uses integer division: gold 100 adds 120, and gold 7 adds 7 + 140/100 = 8.
            PlayerSave.SetInt("Gold", PlayerSave.GetInt("Gold") + gold + ((gold * 20) / 100), true);
            print("action gold " + (gold + ((gold * 20) / 100)));
        }
        else
        {
            PlayerSave.SetInt("Gold", PlayerSave.GetInt("Gold") + gold, true);
        }


        UI.instance.gold.text = PlayerSave.GetInt("Gold").ToString();
        instance.panelShop.SetActive(false);
        Menu.instance.panelStart.SetActive(true);

        if (LogInGame.isLogged)
        {
            PlayerSaveCloud.SaveCloud(LogInGame.idFacebook);
        }

        
        UseSound.instance.gold.Play();
        UI.instance._animGold.Play();

        print("Gold purchase " + gold);
    }

    public static void SuccesOfAds()
    {
        PlayerSave.SetInt("Advertise", 1, true);
        // Start is rerun so the ad-off button reflects the new Advertise value.
        instance.Start();

        if (LogInGame.isLogged)
        {
            PlayerSaveCloud.SaveCloud(LogInGame.idFacebook);
        }
    }

    public void OffAdversting()
    {
        Purhaser.instance.OffAds();
        UseSound.instance.button.Play();
    }

}
