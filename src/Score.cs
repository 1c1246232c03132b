/*
 * Counts the run's score and the coins picked up during it: each AddScore adds one coin, which the
 * gold text shows as saved gold plus pending coins until SetCoins saves it. SetSaveScore stores
 * scoreMap under a key only when it beats the saved value.
 */
using UnityEngine;
using UnityEngine.UI;

public class Score : MonoBehaviour
{
    public static Score instance;

    public string nameMapGame;
    public int scoreMap;
    public bool newRecord, setRate;

    public Text scoreGame;

    private int coins;

    void Awake()
    {
        instance = this;
    }

    public void _Start()
    {
        coins = 0;
        scoreGame.text = "0";
    }

    public void AddScore(int score)
    {
        scoreMap += score;
        scoreGame.text = scoreMap.ToString();
        coins++;
        CoinsUpdate();

        // newRecord allows a single NewRecord call, made once the score passes the saved best.
        if (newRecord && scoreMap > PlayerSave.GetInt(nameMapGame))
        {
            newRecord = false;
            Menu.instance.NewRecord();
        }
    }

    public void SetSaveScore(string key)
    {
        if (scoreMap > PlayerSave.GetInt(key))
        {
            PlayerSave.SetInt(key, scoreMap, true);
            setRate = true;
        }
    }

    public void SetCoins()
    {
        PlayerSave.SetInt("Gold", PlayerSave.GetInt("Gold") + coins, true);
        coins = 0;

        UI.instance.gold.text = PlayerSave.GetInt("Gold").ToString();
        CoinsUpdate();
    }

    public void CoinsUpdate()
    {
        UI.instance.goldGame.text = (PlayerSave.GetInt("Gold") + coins).ToString();
    }
}
