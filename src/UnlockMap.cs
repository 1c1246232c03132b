/*
 * Lock i shows while the previous map's saved best is below scoreUnlock[i]; the first lock never
 * shows.
 */
using UnityEngine;

public class UnlockMap : MonoBehaviour
{
    public GameObject[] lockMap;
    public int[] scoreUnlock;

    public void UpdateUnlock()
    {
        string[] nameMap = GetComponent<ScoreMap>().nameMap;

        for (int i = 0; i < lockMap.Length; i++)
        {
            lockMap[i].SetActive(i > 0 && PlayerSave.GetInt(nameMap[i - 1]) < scoreUnlock[i]);
        }
    }
}
