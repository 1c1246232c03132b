/*
 * Kept across scene loads; shows the plain "video" advert unless the saved Advertise value is
 * nonzero.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class Video : MonoBehaviour
{
    public static Video instance;

    void Awake()
    {
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void AdvertiseMenu()
    {
        if (PlayerSave.GetInt("Advertise") == 0)
        {
            Advertisement.Show("video");
        }
    }
}
