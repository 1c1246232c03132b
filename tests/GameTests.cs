/*
 * xUnit tests that play the game through Host and run one at a time because they share static
 * state. The constructor captures console output, clears PlayerPrefs, resets the menu and log-in
 * flags and rebuilds the scene. Tests press buttons with Host.Do, move time with Host.Wait or
 * Engine.Frame, and check what is shown, Text contents, PlayerPrefs and the stubs' console lines.
 * The helpers Play, Drive and Crash set up a running game, place cars directly on lanes and force
 * a game over.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test plays from a fresh scene "game1" of the host, with empty PlayerPrefs; an exception in any message fails it.
public class GameTests : IDisposable
{
    /// <summary>
    /// Holds all console output for the whole test, so Dispose and the output assertions can read
    /// adverts, store failures and exceptions.
    /// </summary>
    StringWriter output = new StringWriter();

    public GameTests()
    {
        Console.SetOut(output);
        PlayerPrefs.DeleteAll();
        (Menu.view, LogInGame.isLogged) = (true, false);
        Restart();
    }

    /// <summary>
    /// This runs after the test body, so an exception that was printed still fails a test whose
    /// assertions passed.
    /// </summary>
    public void Dispose() => Assert.DoesNotContain("Exception", output.ToString());

    /// <summary>
    /// Destroys every object in the scene and builds it again, so start-up code runs once more with
    /// whatever PlayerPrefs the test has just set.
    /// </summary>
    static void Restart()
    {
        GameObject.scene.ToList().ForEach(UnityEngine.Object.Destroy);
        Host.Start();
    }

    /// <summary>
    /// A day count from DateTime.MinValue; tests write Today minus n to "ActionTime" to put the
    /// first start n days back.
    /// </summary>
    static int Today => DateTime.Today.Subtract(DateTime.MinValue).Days;
    static GameObject Find(string name) => GameObject.scene.First(g => g.name == name);
    /// <summary>
    /// activeInHierarchy is used, so an object under a hidden parent counts as hidden.
    /// </summary>
    static bool Shown(string name) => Find(name).activeInHierarchy;
    static string Text(string name) => Find(name).GetComponent<Text>().text;

    static void Play()
    {
        // Map 1 is the map whose best is kept under "BestScore1", which later tests read.
        Host.Do("Menu.StartGame 1");
        Host.Do("Menu.OkTutorial");
        CarsGreate.instance.StopGreate();
    }

    // A car of the pool's prefab on lane `point`, `along` metres past its start point.
    static Car Drive(int point, float along, bool visible = true)
    {
        var start = Points.instance.startPoint[point];
        // Instantiate returns an Object, hence the cast; the car starts along metres down the
        // lane's forward direction, so Drive(0, 45) puts it 45 m into lane 0.
        var car = ((GameObject)UnityEngine.Object.Instantiate(CarsGreate.instance.cars[0], start.position + start.forward * along, start.rotation)).GetComponent<Car>();
        (car.endPoint, car.point, car.visible, car.limitSpeed) = (Points.instance.endPoint[point], point, visible, new[] { 60f, 60f });
        return car;
    }

    static void Crash()
    {
        Menu.instance.CrashCar();
        // The game-over panel comes 4 seconds after a crash (between 3.9 and 4.1 s in the crash
        // test), so 4.1 s leaves it showing.
        Host.Wait(4.1f);
    }

    [Fact]
    public void FirstRunShowsTheTutorialThenCarsComeIn()
    {
        Host.Do("Menu.StartGame 1");
        Assert.True(Shown("panelTutorial"));
        // While the tutorial is up, timeScale is 0, so game time stops until OkTutorial.
        Assert.Equal(0, Time.timeScale);
        Host.Do("Menu.OkTutorial");
        Host.Wait(4);
        Assert.True(Shown("panelGame"));
        // Four seconds after the tutorial closes, exactly one car has come in.
        Assert.Single(Engine.All<Car>());
        Host.Do("Menu.GoMenu");
        Host.Do("Menu.StartGame 1");
        Assert.False(Shown("panelTutorial"));
    }

    [Fact]
    public void MapSelectShowsBestsLocksAndPlaceThenStartsAnotherMap()
    {
        PlayerPrefs.SetInt("BestScore1", 12);
        PlayerPrefs.SetInt("BestScore2", 3);
        PlayerPrefs.SetInt("MapImgButton", 2);
        Host.Do("Menu.SatrtSelect");
        // Each map shows its own best, and map 3, which has no saved best, shows "0".
        Assert.Equal(new[] { "12", "3", "0" }, new[] { 1, 2, 3 }.Select(i => Text("bestMap" + i)));
        // With MapImgButton at 2, maps 1 and 2 are open and only map 3 is locked.
        Assert.Equal(new[] { false, false, true }, new[] { 1, 2, 3 }.Select(i => Shown("lockMap" + i)));
        Assert.Equal(-800, Find("content").transform.localPosition.x);
        Host.Do("Menu.StartGame 2");
        Assert.Equal(2, PlayerPrefs.GetInt("MapImgButton"));
        Assert.Equal("BestScore2", Score.instance.nameMapGame);
        Assert.True(Shown("panelTutorial"));
    }

    [Fact]
    public void PauseHoldsTheRunAndResumeGoesOn()
    {
        Host.Do("Menu.StartGame 1");
        Host.Do("Menu.OkTutorial");
        Host.Do("Menu.Pause");
        Assert.True(Shown("panelPause"));
        // Five seconds in pause bring no car, yet after Resume the same 4 seconds as on a first
        // run bring one.
        Host.Wait(5);
        Assert.Empty(Engine.All<Car>());
        Host.Do("Menu.Resume");
        Host.Wait(4);
        Assert.False(Shown("panelPause"));
        Assert.Single(Engine.All<Car>());
    }

    [Fact]
    public void CarFollowsItsPathAcrossScoresAndCirclesAtItsEndOffScreen()
    {
        Play();
        var path = Points.instance.endPoint[3].GetComponent<PathSript>().target;
        Assert.Equal(5, path.Length);
        var car = Drive(3, 0, false);
        float nearest = 99;
        // 1000 frames give the car time to reach the end of its five-target path; nearest keeps
        // its closest approach to the last target.
        for (int i = 0; i < 1000; i++)
        {
            Engine.Frame();
            nearest = Math.Min(nearest, (car.transform.position - path[4].position).magnitude);
        }
        Assert.True(nearest < 3);
        // After the run the car is still within 30 m of the last target, so it circles there
        // instead of leaving. It stays invisible, and crossing scores 1 point and 1 gold.
        Assert.True((car.transform.position - path[4].position).magnitude < 30);
        Assert.False(car.visible);
        Assert.Equal("1", Text("scoreGame"));
        Assert.Equal("1", Text("goldGame"));
    }

    [Fact]
    public void CarSlowsAtTheBrakePoint()
    {
        Play();
        var car = Drive(0, 45);
        Host.Wait(1.5f);
        // The limit is 60, so above 55 at 1.5 s means the car is still near full speed before the
        // brake point.
        Assert.True(car.speed > 55);
        Host.Wait(2.5f);
        // By 4 s in total it has slowed to between 30 and 41.
        Assert.InRange(car.speed, 30, 41);
    }

    [Fact]
    public void CarBrakesBehindACarInItsLane()
    {
        Play();
        // The disabled car stands still 20 m ahead in the same lane; the car behind must stop
        // rather than hit it.
        Drive(0, 65).enabled = false;
        var car = Drive(0, 45);
        Host.Wait(3);
        Assert.Equal(0, car.speed);
        Assert.Empty(Menu.instance.carCrash);
    }

    [Fact]
    public void TappedCarGoesPastItsSpeedLimit()
    {
        Play();
        var car = Drive(0, 45);
        Host.Wait(1.2f);
        Host.Do("Car.Accceleration");
        Host.Wait(0.3f);
        // After the tap, 0.3 s is enough to go above 65, past the 60 limit that Drive sets.
        Assert.True(car.speed > 65);
    }

    [Fact]
    public void TwoCarsMeetingOnScreenEndTheRunFourSecondsLater()
    {
        PlayerPrefs.SetInt("Gold", 7);
        Play();
        Score.instance.AddScore(3);
        Drive(0, 85);
        Drive(2, 85);
        // Visible cars on lanes 0 and 2 meet 85 m in; at 3.9 s the panel is still hidden and by
        // 4.1 s it shows.
        Host.Wait(3.9f);
        Assert.False(Shown("paneGameOver"));
        Host.Wait(0.2f);
        Assert.True(Shown("paneGameOver"));
        Assert.Equal(2, Menu.instance.carCrash.Count);
        Assert.Equal("8", Text("goldGameOver"));
        Assert.Equal("8", Text("goldContinue"));
        Assert.True(Shown("buttonGoldGameOver"));
    }

    [Fact]
    public void TwoCarsMeetingOffScreenGoBackToThePoolAndANewCarStarts()
    {
        Play();
        var cars = new[] { Drive(0, 85, false), Drive(2, 85, false) };
        Host.Wait(0.1f);
        // Off screen, both crashed cars are deactivated within 0.1 s, and the single active car is
        // a different one.
        Assert.All(cars, c => Assert.False(c.gameObject.activeSelf));
        Assert.DoesNotContain(Assert.Single(Engine.All<Car>()), cars);
        Assert.Empty(Menu.instance.carCrash);
    }

    [Fact]
    public void ScorePastTheBestShowsTheRecordOnceAndKeepsIt()
    {
        PlayerPrefs.SetInt("BestScore1", 1);
        Play();
        Score.instance.AddScore(1);
        // Score 1 only ties the saved best of 1; the record panel appears at 2, which beats it.
        Assert.False(Shown("panelNewRecord"));
        Score.instance.AddScore(1);
        Assert.True(Shown("panelNewRecord"));
        Host.Wait(3.1f);
        Score.instance.AddScore(1);
        // After the panel has closed at about 3 s, a further point does not bring it back in the
        // same run.
        Assert.False(Shown("panelNewRecord"));
        Crash();
        Assert.Equal("3", Text("bestScoreLose"));
        Assert.Equal(3, PlayerPrefs.GetInt("BestScore1"));
        Assert.Equal(3, PlayerPrefs.GetInt("Gold"));
    }

    [Fact]
    public void GoldContinueCostsEightThenSixteenAfterTheCountdown()
    {
        PlayerPrefs.SetInt("Gold", 20);
        Play();
        Crash();
        Host.Do("Menu.GoldContinue");
        // The first gold continue costs 8, so 20 gold becomes 12.
        Assert.Equal(12, PlayerPrefs.GetInt("Gold"));
        Assert.True(Shown("timerStartContinue"));
        Host.Wait(3.1f);
        Assert.False(Shown("timerStartContinue"));
        Assert.Equal(1, Time.timeScale);
        Assert.True(Shown("panelGame"));
        Crash();
        // The second continue costs 16, and with 12 gold left its button is hidden.
        Assert.Equal("16", Text("goldContinue"));
        Assert.False(Shown("buttonGoldGameOver"));
    }

    [Fact]
    public void VideoContinuesTheFirstGameOverOfARunOnly()
    {
        Play();
        Crash();
        Assert.True(Shown("buttonVideoContinue"));
        Host.Do("Menu.ViewVideoContinue");
        Host.Wait(0.2f);
        Assert.False(Shown("paneGameOver"));
        Assert.True(Shown("timerStartContinue"));
        Host.Wait(3.1f);
        Crash();
        // The video button is gone at the second game over of the same run.
        Assert.False(Shown("buttonVideoContinue"));
    }

    [Fact]
    public void BackToMenuClearsCarsShowsAdvertSavesToCloudAndAsksToRate()
    {
        Host.Do("panelSetting.SetActive true");
        Assert.True(Shown("buttonLogIn"));
        Host.Do("LogInGame.LogIn");
        Assert.False(Shown("buttonLogIn"));
        Play();
        Drive(0, 45);
        Score.instance.AddScore(7);
        Crash();
        // The first start is set three days back before leaving the game, and the rate canvas then
        // appears on the menu.
        PlayerPrefs.SetInt("ActionTime", Today - 3);
        Host.Do("Menu.GoMenu");
        Assert.Empty(GameObject.FindGameObjectsWithTag("Player"));
        Assert.Contains("Advertisement video", output.ToString());
        // The cloud save posts the player's best, so a GET for the key BestScore1 lists the
        // Facebook id with 7.
        Assert.Contains(LogInGame.idFacebook + " 7\n", new WWW(Host.server + "?key=BestScore1").text);
        Assert.Contains(GameObject.scene, g => g.name == "CanvasRate(Clone)");
        Assert.False(Shown("buttonLogIn"));
    }

    [Fact]
    public void GoldPacksAddGoldOnlyWhenPaidAndAFifthMoreDuringTheSale()
    {
        Host.Do("PurhaceGold.OpenShop");
        Assert.True(Shown("panelShop"));
        Host.Do("PurhaceGold.Buy_2");
        Assert.Contains("purchase failed gold_2", output.ToString());
        // The store stub declines every purchase, so pressing buy alone adds no gold.
        Assert.Equal(0, PlayerPrefs.GetInt("Gold"));
        UnityPurchasing.Approve("gold_2");
        Assert.Equal("300", Text("gold"));
        PlayerPrefs.SetInt("ShopPanel2", 1);
        UnityPurchasing.Approve("gold_1");
        // During the sale ("ShopPanel2" at 1), gold_1 adds 100 plus a fifth, so 300 + 120 = 420.
        Assert.Equal(420, PlayerPrefs.GetInt("Gold"));
        Assert.True(Shown("panelStart"));
    }

    [Fact]
    public void AdsBoughtOffHideTheButtonAndTheMenuAdvert()
    {
        Host.Do("PurhaceGold.OffAdversting");
        Assert.True(Shown("buttonAddOff"));
        UnityPurchasing.Approve("no_ads");
        // Approving "no_ads" hides the button, and a later return to the menu plays no video
        // advert.
        Assert.False(Shown("buttonAddOff"));
        Play();
        Host.Do("Menu.GoMenu");
        Assert.DoesNotContain("Advertisement video", output.ToString());
    }

    [Fact]
    public void SaleShowsSevenDaysAfterTheFirstStartAndOkOpensTheShop()
    {
        PlayerPrefs.SetInt("ActionTime", Today - 6);
        Restart();
        // Six days after the first start there is no sale; at seven days it shows in place of the
        // start panel.
        Assert.False(Shown("panel"));
        PlayerPrefs.SetInt("ActionTime", Today - 7);
        Restart();
        Assert.True(Shown("panel"));
        Assert.False(Shown("panelStart"));
        Assert.Matches(@"^\d+h \d+m$", Text("timeStartPanel"));
        Host.Do("ActionPrice.Ok");
        Assert.True(Shown("panelShop"));
        Assert.True(Shown("action1"));
        // The countdown passing its end while the scene runs ends the sale once; a sale whose end day has come ends at the start.
        typeof(ActionPrice).GetField("endTime", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(Engine.All<ActionPrice>().First(), DateTime.Now.AddHours(-2));
        Host.Wait(1);
        Assert.Equal(7, PlayerPrefs.GetInt("DateDiscount"));
        PlayerPrefs.SetInt("ShopPanel2", 1);
        PlayerPrefs.SetInt("DateActionDay", Today);
        Restart();
        Assert.False(Shown("panelActionTime"));
        // Each end of the sale moves "DateDiscount" on by 7 days, from 7 here to 14 after the
        // restart.
        Assert.Equal(14, PlayerPrefs.GetInt("DateDiscount"));
    }

    [Fact]
    public void LeaderboardListsSavedBestsInOrderOrShowsTheServerError()
    {
        PlayerPrefs.SetInt("BestScore1", 1000);
        PlayerSaveCloud.SaveCloud("rival");
        PlayerPrefs.SetInt("BestScore1", 999);
        PlayerSaveCloud.SaveCloud(LogInGame.idFacebook = "me");
        Host.Do("Menu.OpenLeaderbord BestScore1");
        Assert.False(Shown("panelLoading"));
        // Entries are listed from the highest value down, and the player's own id is marked
        // "(you)".
        Assert.Equal("1. rival 1000", Text("place1"));
        Assert.Equal("2. me 999 (you)", Text("place2"));
        Host.Do("Menu.CloseLeaderbord");
        // Nothing is expected to answer on port 1, so the request fails and the error panel shows
        // instead of the list.
        Leaderbord.instance.server = "http://127.0.0.1:1/";
        Host.Do("Menu.OpenLeaderbord BestScore1");
        Assert.True(Shown("panelError"));
        Host.Do("Menu.OkError");
        Assert.True(Shown("panelStart"));
    }

    [Fact]
    public void SettingsOpenAndCloseCreditsCloseRestoreAndRate()
    {
        Host.Do("panelSetting.SetActive true");
        Host.Do("Menu.CreditsOpen");
        Assert.False(Shown("panelSetting"));
        Host.Do("Menu.CreditsClose");
        Assert.False(Shown("panelCredits"));
        Host.Do("panelSetting.SetActive false");
        Host.Do("panelRestore.SetActive true");
        Host.Do("Menu.OkRestore");
        Assert.False(Shown("panelRestore"));
        // OkRestore closes the restore panel and brings back the settings panel.
        Assert.True(Shown("panelSetting"));
        Host.Do("Menu.RateGame");
        Assert.Contains("OpenURL market://details?id=", output.ToString());
        // RateGame opens the store page and records "Rate" as 1 in PlayerPrefs.
        Assert.Equal(1, PlayerPrefs.GetInt("Rate"));
    }
}
