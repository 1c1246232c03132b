/*
 * Holds the gold and score texts shared by the panels; Awake publishes this object in instance for
 * other scripts.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI : MonoBehaviour
{
    public static UI instance;

    public Text bestScoreMode1,
                gold,
                goldGame,
                bestScoreLose,
                scoreLose,
                goldGameOver,
                goldContinue;

    public Animation _animGold;

    void Awake()
    {
        instance = this;
    }
}
