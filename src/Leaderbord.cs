/*
 * Fetches "id score" lines for a key from server in a coroutine and hides the loading panel; on
 * failure it shows Menu's error panel, otherwise it fills the place texts and shows the
 * leaderboard panel.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class Leaderbord : MonoBehaviour
{
    public static Leaderbord instance;

    public string server;

    public Text[] places;

    void Awake()
    {
        instance = this;
    }

    public void GetScore(string key, string id)
    {
        StartCoroutine(LoadScore(key, id));
    }

    IEnumerator LoadScore(string key, string id)
    {
        WWW www = new WWW(server + "?key=" + key);
        yield return www;

        Menu.instance.panelLoading.SetActive(false);

        if (www.error != null)
        {
            Menu.instance.panelError.SetActive(true);
            yield break;
        }

        string[][] players = www.text.Split('\n').Where(line => line != "").Select(line => line.Split(' '))
            .OrderByDescending(player => int.Parse(player[1])).ToArray();

        for (int i = 0; i < places.Length; i++)
        {
            // Highest score comes first, so a line "x 9" with id "x" shows "1. x 9 (you)"; places
            // beyond the list are blanked.
            places[i].text = i < players.Length ? (i + 1) + ". " + players[i][0] + " " + players[i][1] + (players[i][0] == id ? " (you)" : "") : "";
        }
        Menu.instance.panelLeaderbord.SetActive(true);
    }
}
