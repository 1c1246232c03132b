/*
 * Fills each text with the saved best score under the key at the same index of nameMap.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScoreMap : MonoBehaviour
{
    public string[] nameMap;
    public Text[] scoreMap;

    public void UpdateScoreMap()
    {
        for (int i = 0; i < nameMap.Length; i++)
        {
            scoreMap[i].text = PlayerSave.GetInt(nameMap[i]).ToString();
        }
    }
}
