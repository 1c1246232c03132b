using UnityEngine;

public class UnlockMap : MonoBehaviour
{
    public GameObject[] lockMap;
    public int[] scoreUnlock;

    public void UpdateUnlock()
    {
        string[] nameMap = GetComponent<ScoreMap>().nameMap;

        for (int i = 1; i < lockMap.Length; i++)
        {
            lockMap[i].SetActive(PlayerSave.GetInt(nameMap[i - 1]) < scoreUnlock[i]);
        }
    }
}
