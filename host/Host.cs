// Does Unity's part: builds the scene of a map as its scene file would, presses buttons, runs frames and shows the screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

public static class Host
{
    /// <summary>
    /// Leaderboard server address: GAME_SERVER when it is set, else the string
    /// GameServer.Server.Start returns; Build hands it to Leaderbord.
    /// </summary>
    public static string server = Environment.GetEnvironmentVariable("GAME_SERVER") ?? GameServer.Server.Start();
    /// <summary>
    /// Number of maps; it sizes the map buttons, the BestScore keys and every Named array, and
    /// scoreUnlock in Build must match it.
    /// </summary>
    const int maps = 3;

    // Panels of the Canvas, each with its children; only panelStart and the children start active.
    static string[] canvas =
    {
        "panelStart bestScoreMode1 gold buttonStartSelectGame buttonAddOff panelActionTime",
        "panelGame goldGame scoreGame",
        "paneGameOver bestScoreLose scoreLose goldGameOver goldContinue buttonVideoContinue buttonGoldGameOver",
        "panelSelectGame scroll",
        "panelSetting buttonLogIn",
        "panelShop timeShop action1 action2 action3",
        "panel timeStartPanel",
        "panelLeaderbord place1 place2 place3",
        "panelPause", "panelLoading", "panelError", "panelNewRecord", "panelTutorial", "panelCredits", "panelRestore", "timerStartContinue",
    };

    /// <summary>
    /// Build must be set before Load calls it; the frame after the load runs Awake and Start of the
    /// active scripts.
    /// </summary>
    public static void Start()
    {
        Engine.build = Build;
        Engine.Load("game1");
        Engine.Frame();
    }

    static GameObject Child(GameObject parent, string name, Vector3 position = default)
    {
        var g = new GameObject(name);
        g.transform.parent = parent?.transform;
        g.transform.localPosition = position;
        return g;
    }

    static void Build(string scene)
    {
        // Everything after the fourth character is the map number, so "game2" gives 2.
        int map = int.Parse(scene.Substring(4));
        var camera = new GameObject("Main Camera") { tag = "MainCamera" };
        camera.AddComponent<Camera>();
        camera.AddComponent<Blur>();

        var ui = new GameObject("Canvas");
        foreach (var names in canvas.Select(p => p.Split(' ')))
        {
            var panel = Child(ui, names[0]);
            // Children stay active themselves, so they show as soon as their panel is switched on.
            panel.SetActive(panel.name == "panelStart");
            foreach (var name in names.Skip(1))
                Child(panel, name);
        }
        var content = Child(Find("scroll"), "content");
        for (int i = 1; i <= maps; i++)
        {
            // Buttons sit 400 apart on x, at 0, 400 and 800; HorizontalScrollSnap sets content's x
            // to minus the chosen button's x.
            var button = Child(content, "buttonMap" + i, new Vector3(400 * (i - 1), 0, 0));
            Child(button, "bestMap" + i);
            Child(button, "lockMap" + i);
        }

        var menu = new GameObject("Menu");
        // These share one object because UnlockMap reads ScoreMap through GetComponent.
        foreach (var t in new[] { typeof(Menu), typeof(VideoGame), typeof(LogInGame), typeof(ScoreMap), typeof(UnlockMap), typeof(Setting) })
            menu.AddComponent(t);
        foreach (var t in new[] { typeof(UI), typeof(Score), typeof(UseSound), typeof(PurhaceGold), typeof(Purhaser), typeof(ActionPrice), typeof(Leaderbord), typeof(Points), typeof(CarsGreate) })
            new GameObject(t.Name).AddComponent(t);

        // The crossroads: from every side two lanes in, each with its path straight across, a brake point before the
        // crossing, and an off-screen zone where cars start and where the paths of the far side end, off their lanes.
        var points = Get<Points>();
        points.startPoint = new Transform[8];
        points.endPoint = new Transform[8];
        for (int i = 0; i < 8; i++)
        {
            // i / 2 picks the side and turns it by 90 degrees per side, so i = 5 gives 180.
            var side = Quaternion.Euler(0, 90 * (i / 2), 0);
            float lane = i % 2 == 0 ? 2.5f : 7.5f;
            // Along runs on z and across on x before the turn: on side 0, (-85, 2.5) gives (2.5,
            // 0, -85).
            Vector3 At(float along, float across) => side * new Vector3(across, 0, along);
            points.startPoint[i] = Child(null, "startPoint" + i, At(-85, lane)).transform;
            points.startPoint[i].rotation = side;
            var path = Child(null, "path" + i);
            path.AddComponent<PathSript>();
            // endPoint holds the path object itself; its five point children are the waypoints.
            points.endPoint[i] = path.transform;
            // The points stay in the lane up to 75, then at 85 move five further across, so 7.5
            // becomes 12.5.
            foreach (var (along, across) in new[] { (-30f, lane), (0f, lane), (30f, lane), (75f, lane), (85f, lane + 5) })
                Child(path, "point", At(along, across));
            Trigger("BrakePoint", At(-15, lane), 1);
            // One per side, on the centre line; radius 40 reaches both lanes' start points, which
            // lie 2.5 and 7.5 across.
            if (i % 2 == 0)
                Trigger("TriggerVisible", At(-85, 0), 40);
        }

        // Built inside the scene so that the field pass below fills it, then made a prefab at the
        // end.
        var car = new GameObject("Car") { tag = "Player" };
        car.AddComponent<Rigidbody>().mass = 1000;
        car.AddComponent<Collider>().radius = 2;
        var carScript = car.AddComponent<Car>();
        carScript.WheelColliders = Enumerable.Range(0, 4).Select(i => Child(car, "wheel" + i).AddComponent<WheelCollider>()).ToArray();
        carScript.rayForward = new Vector3(0, 0, 1.5f);
        carScript.score = 1;
        var ads = new GameObject("CanvasAds");
        ads.AddComponent<Video>();

        var cars = Get<CarsGreate>();
        (cars.cars, cars.carPrefabs, cars.limitSpeed, cars.isShadow) = (new[] { car }, new[] { 1f }, new[] { 50f, 70f }, true);
        // The keys are BestScore1 to BestScore3, so "game2" saves its score under BestScore2.
        var keys = Enumerable.Range(1, maps).Select(i => "BestScore" + i).ToArray();
        Get<Score>().nameMapGame = keys[map - 1];
        (Get<ScoreMap>().nameMap, Get<ScoreMap>().scoreMap) = (keys, Named("bestMap").Select(Add<Text>).ToArray());
        (Get<UnlockMap>().lockMap, Get<UnlockMap>().scoreUnlock) = (Named("lockMap"), new[] { 0, 10, 20 });
        // Its content field is left null here so that the field pass finds it by name.
        Add<HorizontalScrollSnap>(Find("scroll")).buttons = Named("buttonMap").Select(g => g.transform).ToArray();
        Get<PurhaceGold>().action = Named("action");
        Get<UseSound>().crash = Enumerable.Range(0, 3).Select(i => Child(Get<UseSound>().gameObject, "crash").AddComponent<AudioSource>()).ToArray();
        (Get<Leaderbord>().places, Get<Leaderbord>().server) = (Named("place").Select(Add<Text>).ToArray(), server);
        var timer = Find("timerStartContinue");
        timer.AddComponent<AnimTimer>();
        // Plays when the timer is switched on from off: PlayTimer at 0, 1 and 2 s of unscaled
        // time, then TimerEnd at 3.
        timer.AddComponent<Animation>().events = new() { (0, "PlayTimer"), (1, "PlayTimer"), (2, "PlayTimer"), (3, "TimerEnd") };

        // Every other field that names an object: the object of that name (in its own prefab first), else a new child.
        foreach (var c in GameObject.scene.ToList().SelectMany(g => g.GetComponents<Component>()))
            foreach (var f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public).Where(f => f.GetValue(c) == null && typeof(UnityEngine.Object).IsAssignableFrom(f.FieldType)))
            {
                // Takes the first name match in the component's own tree, depth first from its
                // root, then in the scene, so UI's gold field finds panelStart's gold.
                var g = Tree(c.transform.root.gameObject).Concat(GameObject.scene).FirstOrDefault(g => g.name == f.Name);
                // A Transform field with no match stays null rather than getting a new child.
                if (g == null && f.FieldType == typeof(Transform))
                    continue;
                g ??= Child(c.gameObject, f.Name);
                // GameObject fields take the object itself; other fields take its component of the
                // field's type, added if missing.
                f.SetValue(c, f.FieldType == typeof(GameObject) ? g : g.GetComponent(f.FieldType) ?? g.AddComponent(f.FieldType));
            }
        // Prefabs leave the scene, so frames never run them; CarsGreate and Resources.Load still
        // reach them.
        Engine.Prefab(car);
        Resources.prefabs["CanvasAds"] = Engine.Prefab(ads);
        Resources.prefabs["CanvasRate"] = Engine.Prefab(new GameObject("CanvasRate"));
    }

    static T Get<T>() => GameObject.scene.Select(g => g.GetComponent<T>()).First(c => c != null);
    static T Add<T>(GameObject g) where T : Component => g.GetComponent<T>() ?? g.AddComponent<T>();
    static IEnumerable<GameObject> Tree(GameObject g) => g.transform.Cast<Transform>().SelectMany(t => Tree(t.gameObject)).Prepend(g);

    /// <summary>
    /// Throws on an unknown name; among repeated names, the earliest one made wins.
    /// </summary>
    static GameObject Find(string name) => GameObject.scene.First(g => g.name == name);
    static GameObject[] Named(string prefix) => Enumerable.Range(1, maps).Select(i => Find(prefix + i)).ToArray();

    static void Trigger(string tag, Vector3 position, float radius)
    {
        var c = Child(null, tag, position).AddComponent<Collider>();
        c.gameObject.tag = tag;
        (c.radius, c.isTrigger) = (radius, true);
    }

    /// <summary>
    /// One frame per 0.02 s, rounded, so 1 s runs 50 frames; with timeScale 0, game time stands
    /// still during the wait.
    /// </summary>
    public static void Wait(float seconds)
    {
        for (int i = 0; i < Math.Round(seconds / 0.02f); i++)
            Engine.Frame();
    }

    // A button press (Target.Method [arg]) or "wait S"; a press is followed by one frame.
    public static void Do(string line)
    {
        // The line splits into at most two parts, so the argument may itself contain spaces.
        var words = line.Split(' ', 2);
        if (words[0] == "wait")
        {
            Wait(float.Parse(words[1], CultureInfo.InvariantCulture));
            return;
        }
        var name = words[0].Split('.');
        // "Car" picks the first visible car; any other name picks the first active script of that
        // type, else the first object with that name, whose methods, such as SetActive, can be
        // pressed too.
        object target = name[0] == "Car" ? Engine.All<Car>().FirstOrDefault(c => c.visible)
            : Engine.All<MonoBehaviour>().FirstOrDefault(b => b.GetType().Name == name[0]) ?? (object)GameObject.scene.FirstOrDefault(g => g.name == name[0]);
        try
        {
            var m = target.GetType().GetMethod(name[1], BindingFlags.Instance | BindingFlags.Public);
            // Every parameter gets the one argument converted to its type, so "2" for an int gives
            // 2.
            m.Invoke(target, m.GetParameters().Select(p => Convert.ChangeType(words[1], p.ParameterType, CultureInfo.InvariantCulture)).ToArray());
        }
        catch (Exception e)
        {
            // A missing target, method or argument ends up here and prints the innermost
            // exception's message.
            Console.WriteLine("cannot press " + line + ": " + e.GetBaseException().Message);
        }
        Engine.Frame();
    }

    // The active panels, buttons and texts of every canvas, and the speed of each car on the road.
    public static string Screen()
    {
        var s = new StringBuilder();
        void Show(GameObject g, int depth)
        {
            // An inactive object hides its whole subtree, whatever its children's own flags.
            if (!g.activeSelf)
                return;
            s.Append(new string(' ', depth * 2) + g.name + (g.GetComponent<Text>() is Text t ? ": " + t.text : "") + "\n");
            foreach (Transform child in g.transform)
                Show(child.gameObject, depth + 1);
        }
        // Root Canvas objects are shown, CanvasRate clones included, but no CanvasAds object or
        // clone.
        foreach (var g in GameObject.scene.Where(g => g.transform.parent == null && g.name.StartsWith("Canvas") && !g.name.StartsWith("CanvasAds")).ToList())
            Show(g, 0);
        var cars = Engine.All<Car>().Select(c => (int)c.speed).ToList();
        if (cars.Count > 0)
            s.Append("cars (km/h): " + string.Join(" ", cars) + "\n");
        return s.Append("--\n").ToString();
    }
}
