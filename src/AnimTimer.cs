/*
 * Finishing the countdown restores normal time, reshows the game panel, hides this object and
 * resumes ambience.
 */
using UnityEngine;

public class AnimTimer : MonoBehaviour {

	public void TimerEnd()
    {
        Time.timeScale = 1;
        Menu.instance.panelGame.SetActive(true);
        gameObject.SetActive(false);

        UseSound.instance.cityAmbience.Play();
    }

    public void PlayTimer()
    {
        UseSound.instance.timer.Play();
    }

}
