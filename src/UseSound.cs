/*
 * Singleton of named audio sources; PlayCrash plays one of the first three crash sources at a
 * random pitch.
 */
using UnityEngine;

public class UseSound : MonoBehaviour {

    public static UseSound instance;

    public AudioSource button,
                       panelEffect,
                       newRecord,
                       lose,
                       cityAmbience,
                       signalCar,
                       gold,
                       timer,
                       engineCar;

    public AudioSource[] crash;

    void Awake()
    {
        instance = this;
    }

   public void PlayCrash()
    {
        // Integer Random.Range excludes its upper bound, so the index is 0 to 2 and the pitch
        // varies between 0.9 and 1.1.
        int _ran = Random.Range(0, 3);
        crash[_ran].pitch = Random.Range(0.9f,1.1f);
        crash[_ran].Play();
    }

}
