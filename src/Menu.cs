/*
 * Runs the game's screens and the lifecycle of a run as a scene singleton. Start shows the menu
 * behind a blur with time stopped, refreshes saved best score and gold, and starts the chosen map
 * at once if the scene was just loaded for it; otherwise StartGame stores the map and loads its
 * scene. Car reports crashes to CrashCar, which schedules GameOver. A gold or video continue,
 * whose gold price doubles each time, recycles crashed cars into CarsGreate's pool and shows the
 * countdown overlay. GoMenu tears the run down and destroys the cars.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using UnityEngine.Purchasing;

public class Menu : MonoBehaviour
{


    public static Menu instance;
    /// <summary>
    /// Static, so the ads canvas is created only on the first Start in the process, not after each
    /// scene load.
    /// </summary>
    public static bool view = true;

    [Header("panels menu")]
    public GameObject panelStart,
                      paneGameOver,
                      panelPause,
                      panelGame,
                      panelSelectGame,
                      panelLeaderbord,
                      panelLoading,
                      panelError,
                      panelNewRecord,
                      panelTutorial,
                      panelCredits,
                      panelRestore;

        public int goldContinue;

        [Header("buttons menu")]
        public GameObject buttonVideoContinue,
                          buttonGoldGameOver,
                          buttonStartSelectGame,
                          timerStartContinue;



    private int currentGame;
    /// <summary>
    /// Price of the previous continue, doubled for the next one.
    /// </summary>
    private int lastGoldContinue;

    /// <summary>
    /// Static so it survives scene loads: set before loading a map scene so that scene's Start
    /// launches the map.
    /// </summary>
    public static bool loadScene;

    public HorizontalScrollSnap scroll;

    public bool test;

    /// <summary>
    /// Cars crashed in the current life; continues deactivate them and return them to the pool.
    /// </summary>
    public List<GameObject> carCrash = new List<GameObject>();

    [Header("blur animation")]
    private Blur _blur;
    /// <summary>
    /// car guards CrashCar so only the first crash of a life schedules game over.
    /// </summary>
    private bool animBlur,car = true;

    public float speedIteration = 2f;
  

    void Awake()
    {
        instance = this;
        if (!Application.isEditor)
        {
            // Builds are capped at 60 frames per second; the editor gets a higher cap.
            Application.targetFrameRate = 60;
        }
        else
        {
            Application.targetFrameRate = 300;
        }
        _blur = Camera.main.GetComponent<Blur>();
    }
	
	void Start () {

        if (view)
        {
            Vector3 _position = new Vector3(394.5f, 222f, 0f);
            Quaternion rotation = new Quaternion(0f, 0f, 0f, 0f);
            Instantiate(Resources.Load("CanvasAds"), _position, rotation);
            view = false;
        }

        // Best score is stored under the map-name key taken from Score.
        UI.instance.bestScoreMode1.text = PlayerSave.GetInt(Score.instance.nameMapGame).ToString();

        UI.instance.gold.text = PlayerSave.GetInt("Gold").ToString();
        UI.instance.goldGame.text = PlayerSave.GetInt("Gold").ToString();

        BlurOn();

        // True only in a scene loaded by StartGame's else branch; the map is started and the flag
        // cleared.
        if (loadScene)
        {
            StartGame(PlayerSave.GetInt("MapLoad"));
            loadScene = false;
        }
    }
	

	void Update () {

        if (animBlur)
        {
            if (_blur.iterations <= 15){}
        }
        else
        {
            if (_blur.iterations < 0){
                _blur.enabled = false;
            }
        }
	}

    private void BlurOn()
    {
        _blur.enabled = true;
        animBlur = true;
        panelGame.SetActive(false);
        // A timeScale of 0 freezes physics, spawning and scaled timers behind any menu panel.
        Time.timeScale = 0;
    }

    private void BlurOff()
    {
        animBlur = false;
        _blur.enabled = false;
    }

    public void StartGame(int gameMap)
    {
        // Starts only if the requested map's scene is already loaded. Otherwise StartGame(2) with
        // MapLoad 1 stores 2, loads "game2", and that scene's Start calls back here.
        if(PlayerSave.GetInt("MapLoad") == gameMap)
        {
            panelStart.SetActive(false);

            CarsGreate.instance._Start();
            Score.instance._Start();
            // First life of the run; GoldContinueGame prices the first continue at 8.
            currentGame = 1;
            Time.timeScale = 1;
            BlurOff();
            Score.instance.scoreMap = 0;
            panelGame.SetActive(true);
            car = true;

            CloseSelect();

            CarsGreate.instance.triggerCrash.SetActive(false);
            Score.instance.newRecord = true;

            UI.instance.goldGame.text = PlayerSave.GetInt("Gold").ToString();

            GetComponent<VideoGame>().InitializeVideo();

            // The first run ever opens the tutorial paused; Pause also opens the pause panel,
            // which is hidden again so only the tutorial shows.
            if (PlayerSave.GetInt("Tutorial") == 0)
            {
                panelTutorial.SetActive(true);
                Pause();
                panelPause.SetActive(false);
                PlayerSave.SetInt("Tutorial", 1, true);
            }

            UseSound.instance.button.Play();
            UseSound.instance.cityAmbience.Play();
        }
        else
        {
            loadScene = true;
            PlayerSave.SetInt("MapLoad", gameMap, true);
            SceneManager.LoadSceneAsync("game" + gameMap);

            print("scene load");

            PlayerSave.SetInt("MapImgButton", scroll.minButtonNum, true);
        }
    }

    public void Pause()
    {
        panelPause.SetActive(true);
        BlurOn();

        UseSound.instance.panelEffect.Play();
        UseSound.instance.button.Play();
        UseSound.instance.cityAmbience.Pause();
    }

    public void Resume()
    {
        panelPause.SetActive(false);
        Time.timeScale = 1;
        BlurOff();
        panelGame.SetActive(true);

        UseSound.instance.button.Play();
        UseSound.instance.cityAmbience.Play();
    }

    public void CrashCar()
    {
        // Game over arrives 4 scaled seconds after the first crash, and the crash trigger turns on
        // after 1.
        if (car)
        {
            Invoke("GameOver", 4f);
            StartCoroutine(TriggerCrashOn());
            car = false;
        }
    }

    public void GameOver()
    {
        // Skipped if the start screen is already showing when the delayed call fires.
        if (!panelStart.activeSelf)
        {
            BlurOn();
            Score.instance.SetSaveScore(Score.instance.nameMapGame);
            Score.instance.SetCoins();

            UI.instance.bestScoreLose.text = PlayerSave.GetInt(Score.instance.nameMapGame).ToString();

            UI.instance.scoreLose.text = Score.instance.scoreMap.ToString();
            paneGameOver.SetActive(true);

            UI.instance.goldGameOver.text = PlayerSave.GetInt("Gold").ToString();

            // Runs once per game over, and also updates lastGoldContinue, which sets the next
            // price.
            goldContinue = GoldContinueGame(currentGame);

            UI.instance.goldContinue.text = goldContinue.ToString();
            // The gold button is shown only if the saved balance covers the continue.
            if (PlayerSave.GetInt("Gold") >= goldContinue)
            {
                buttonGoldGameOver.SetActive(true);
            }
            else
            {
                buttonGoldGameOver.SetActive(false);
            }

            // After the first life, the video continue button is hidden.
            if (currentGame == 1)
            {
                GetComponent<VideoGame>().Loaded();
            }
            else
            {
                buttonVideoContinue.SetActive(false);
            }

            UseSound.instance.panelEffect.Play();
            UseSound.instance.lose.Play();
            UseSound.instance.cityAmbience.Pause();

        }
    }

    IEnumerator TriggerCrashOn()
    {

        yield return new WaitForSeconds(1f);
        CarsGreate.instance.triggerCrash.SetActive(true);
    }

    public void GoMenu()
    {
        // Start is reused to redo the blur and refresh the labels; because BlurOn stops time, the
        // next line sets timeScale back to 1.
        Start();
        Time.timeScale = 1;
        paneGameOver.SetActive(false);

        panelStart.SetActive(true);

        Score.instance.SetCoins();

        carCrash.Clear();

        GameObject[] m_cars = GameObject.FindGameObjectsWithTag("Player");
        for (int i = 0; i < m_cars.Length; i++)
        {
            // Destroys the root so each car's whole hierarchy goes.
            Destroy(m_cars[i].transform.root.gameObject);
        }
        // A second sweep 3 seconds later removes Player-tagged objects that exist by then.
        StartCoroutine(FindCar());
        CarsGreate.instance.StopGreate();

        panelPause.SetActive(false);

        Video.instance.AdvertiseMenu();

        if (LogInGame.isLogged)
        {
            PlayerSaveCloud.SaveCloud(LogInGame.idFacebook);
        }


        UseSound.instance.panelEffect.Play();
        UseSound.instance.button.Play();
        UseSound.instance.cityAmbience.Stop();

        GetComponent<LogInGame>().ShowUI();

        if (Score.instance.setRate)
        {
            if (PlayerSave.GetInt("Rate") == 0)
            {
                // The rate prompt needs at least 3 days since the day count stored under
                // ActionTime, with days counted from DateTime.MinValue; for example, stored 738000
                // and today 738003 shows it.
                if (DateTime.Today.Subtract(DateTime.MinValue).Days >= PlayerSave.GetInt("ActionTime") + 3)
                {
                    Vector3 _position = new Vector3(394.5f, 222f, 0f);
                    Quaternion rotation = new Quaternion(0f, 0f, 0f, 0f);
                    Instantiate(Resources.Load("CanvasRate"), _position, rotation);

                    Score.instance.setRate = false;
                }
            }
        }
    }

    IEnumerator FindCar()
    {
        yield return new WaitForSeconds(3f);
        GameObject[] m_cars2 = GameObject.FindGameObjectsWithTag("Player");
        for (int i = 0; i < m_cars2.Length; i++)
        {
            Destroy(m_cars2[i].transform.root.gameObject);
        }
    }

    public void ViewVideoContinue()
    {
        GetComponent<VideoGame>().ViewVideo();

        UseSound.instance.button.Play();
    }

    public void FinishVideo()
    {
        StartCoroutine(fin());
    }

    /// <summary>
    /// A realtime wait is used because game over left timeScale at 0, and a scaled wait would not
    /// finish. Time stays stopped here; the countdown overlay's TimerEnd restores it.
    /// </summary>
    IEnumerator fin()
    {
        yield return new WaitForSecondsRealtime(.2f);


        paneGameOver.SetActive(false);
        for (int i = 0; i < carCrash.Count; i++)
        {
            carCrash[i].gameObject.SetActive(false);
            CarsGreate.instance.AddPoolCar(carCrash[i]);
        }
        carCrash.Clear();
        timerStartContinue.SetActive(true);
        Score.instance.CoinsUpdate();
        BlurOff();
        // The next continue costs double.
        currentGame += 1;
        panelPause.SetActive(false);
        car = true;
        CarsGreate.instance.triggerCrash.SetActive(false);

        print("finish video new game");
    }

    public void GoldContinue()
    {
        // GameOver showed this button only when the balance covered goldContinue.
        PlayerSave.SetInt("Gold", PlayerSave.GetInt("Gold") - goldContinue, true);

        paneGameOver.SetActive(false);
        for (int i = 0; i < carCrash.Count; i++)
        {
            carCrash[i].gameObject.SetActive(false);
            CarsGreate.instance.AddPoolCar(carCrash[i]);
        }
        carCrash.Clear();
        timerStartContinue.SetActive(true);
        Score.instance.CoinsUpdate();
        currentGame += 1;
        BlurOff();
        panelPause.SetActive(false);
        car = true;
        CarsGreate.instance.triggerCrash.SetActive(false);

        UI.instance.goldGame.text = PlayerSave.GetInt("Gold").ToString();

        UseSound.instance.button.Play();
    }

    public void SatrtSelect()
    {
        Time.timeScale = 1f;
        buttonStartSelectGame.SetActive(false);
        panelSelectGame.SetActive(true);
        GetComponent<ScoreMap>().UpdateScoreMap();
        GetComponent<UnlockMap>().UpdateUnlock();

        scroll.PanelPos();

        UseSound.instance.button.Play();
    }

    public void CloseSelect()
    {
        buttonStartSelectGame.SetActive(true);
        panelSelectGame.SetActive(false);

        UseSound.instance.button.Play();
    }

    public void OpenLeaderbord(string scoreMap)
    {
        panelLoading.SetActive(true);
        panelStart.SetActive(false);
        Leaderbord.instance.GetScore(scoreMap,LogInGame.idFacebook);

        UseSound.instance.panelEffect.Play();
        UseSound.instance.button.Play();
    }

    public void CloseLeaderbord()
    {
        panelLeaderbord.SetActive(false);
        panelStart.SetActive(true);

        UseSound.instance.button.Play();
    }

    public void OkError()
    {
        panelError.SetActive(false);

        UseSound.instance.button.Play();

        // Returns to the start screen and also hides the loading panel that OpenLeaderbord opened.
        CloseLeaderbord();
        panelLoading.SetActive(false);
    }

    public void NewRecord()
    {
        panelNewRecord.SetActive(true);
        StartCoroutine(offPanelRecord());
        UseSound.instance.newRecord.Play();
    }

    IEnumerator offPanelRecord()
    {
        yield return new WaitForSeconds(3f);
        panelNewRecord.SetActive(false);
    }

    public void OkTutorial()
    {
        panelTutorial.SetActive(false);
        // Resume restarts time, since the tutorial was opened through Pause.
        Resume();

        UseSound.instance.button.Play();
    }

    public void CreditsOpen()
    {
        panelCredits.SetActive(true);
        GetComponent<Setting>().panelSetting.SetActive(false);

        UseSound.instance.panelEffect.Play();
        UseSound.instance.button.Play();
    }

    public void CreditsClose()
    {
        panelCredits.SetActive(false);
        GetComponent<Setting>().panelSetting.SetActive(true);

        UseSound.instance.button.Play();
    }

    public void OkRestore()
    {
        panelRestore.SetActive(false);
        GetComponent<Setting>().panelSetting.SetActive(true);

        UseSound.instance.button.Play();
    }

    public void RateGame()
    {
        Application.OpenURL(Setting.url);
        PlayerSave.SetInt("Rate", 1, true);
    }

    /// <summary>
    /// currentGame 1 costs 8, and each later continue doubles the previous price: 16, 32, 64.
    /// Values below 1 give 0.
    /// </summary>
    private int GoldContinueGame(int currentGame)
    {
        int gold = 0;

        if(currentGame == 1)
        {
            gold = currentGame * 8;
        }
        else if(currentGame >= 2)
        {
            gold = 2 * lastGoldContinue;
        }

        lastGoldContinue = gold;

        return gold;
    }

}
