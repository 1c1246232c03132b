/*
 * Spawns traffic cars on a timer. _Start fills a pool of 50 inactive cars; each time timeLast runs
 * out, Update activates one pooled car at a randomly chosen start point and resets the timer to
 * startLvl, which shrinks toward minTime so spawns come faster. RandomCar avoids start points used
 * recently, tracked in ran, and CarGr places, resets and activates the car. Cars return through
 * AddPoolCar, from Car on a hidden collision or from Menu on a continue. Awake sets the singleton
 * and saves the initial interval that _Start restores.
 */
using System.Collections.Generic;
using UnityEngine;

public class CarsGreate : MonoBehaviour {

    private int point;

    /// <summary>
    /// Relative spawn weights, one per entry in cars, consumed by Choose.
    /// </summary>
    public float[] carPrefabs;

    public GameObject[] cars;

    public float startLvl = 3.5f;

    public float speedLvl = 20;

    private float stLvl;

    /// <summary>
    /// RandomCar draws indices 0 to pointLenght-1 into Points' start and end arrays.
    /// </summary>
    public int pointLenght = 8;

    public List<int> ran = new List<int>();

    private int lengt = 3;

    public float minTime = 1.0f;

    public static CarsGreate instance;

    /// <summary>
    /// ran holds ranLenght[0]+1 recent points while the interval is above minTime+0.2, and
    /// ranLenght[1]+1 after that.
    /// </summary>
    public int[] ranLenght = new int[] { 3, 5 };

    [Header("Time last")]
    public float timeLast;

    public bool isLight;

    public float[] limitSpeed = new float[2];

    private bool play;

    public GameObject triggerCrash;

    public Light sun;

    public bool isShadow;

    List<GameObject> carPool = new List<GameObject>();

    private bool offUp = true;
    void Awake()
    {
        instance = this;
        // Keeps the starting interval so _Start can restore it after startLvl has shrunk in an
        // earlier run.
        stLvl = startLvl;
        Invoke("S", 1);
    }

    public void _Start()
    {
        startLvl = stLvl;
        play = true;
        NewCars();
        timeLast = startLvl;
        
    }

    private void S()
    {
        offUp = false;
    }

    void NewCars()
    {
        carPool.Clear();

        // All 50 are created at the start transform of the current point; CarGr moves each one
        // before it is activated.
        for (int i = 0; i < 50; i++)
        {
            var Prefab = Choose(carPrefabs);
            var newCar = Instantiate(cars[Prefab],
                                     Points.instance.startPoint[point].transform.position,
                                     Points.instance.startPoint[point].transform.rotation) as GameObject;
            
            Car car = newCar.GetComponent<Car>();
            car.endPoint = Points.instance.endPoint[point].transform;
            car.limitSpeed[0] = limitSpeed[0];
            car.limitSpeed[1] = limitSpeed[1];
            if (isLight)
            {
                car.lights.SetActive(true);
            }

            if (!isShadow)
            {
                car.shadow.SetActive(false);
            }

            carPool.Add(newCar);

            newCar.SetActive(false);
        }
    }

    public void AddPoolCar(GameObject _car)
    {
        carPool.Add(_car);
    }

    void CarGr(int _x)
    {
        // Up to three random draws look for an inactive car; if all three hit active ones, the
        // last draw is used as it is.
        int ranz = Random.Range(0, carPool.Count);

        if (carPool[ranz].activeSelf)
        {
            ranz = Random.Range(0, carPool.Count);
            if (carPool[ranz].activeSelf)
            {
                ranz = Random.Range(0, carPool.Count);
            }
        }

        GameObject _car = carPool[ranz];

        Car car = _car.GetComponent<Car>();
        car.gameObject.transform.position = Points.instance.startPoint[_x].transform.position;
        car.gameObject.transform.rotation = Points.instance.startPoint[_x].transform.rotation;
        car.endPoint = Points.instance.endPoint[_x].transform;
        car.point = _x;
        car.oneForce = true;
        car._start();
        if (isLight)
        {
            car.lights.SetActive(true);
        }

        if (!isShadow)
        {
            car.shadow.SetActive(false);
        }

        car.gameObject.SetActive(true);

        // Removing by index keeps the car out of the pool until AddPoolCar adds it back.
        carPool.RemoveAt(ranz);
    }

    /// <summary>
    /// Returns true only if value differs from every entry. An empty list returns false, so the
    /// first RandomCar call falls through every retry to the final unconditional spawn.
    /// </summary>
    bool NotIn(List<int> list, int value)
    {
        bool c = false;
        foreach (int A in list)
        {
            if (value != A)
            {
                c = true;
            }
            else return c = false;
        }

        return c;
    }

    /// <summary>
    /// Weighted pick: with weights {1, 3}, total is 4. Random.value 0.5 gives 2, which is not below
    /// 1, drops to 1, and is below 3, so index 1 is returned. The final return covers a draw
    /// landing exactly on total.
    /// </summary>
    private int Choose(float[] probs)
    {
        float total = 0;

        foreach(float elem in probs)
        {
            total += elem;
        }

        float randomPoint = Random.value * total;

        for(int i = 0; i < probs.Length; i++)
        {
            if(randomPoint < probs[i])
            {
                return i;
            }
            else
            {
                randomPoint -= probs[i];
            }
        }

        return probs.Length - 1;
    }

    void RandomCar()
    {
        // Up to six draws try for a point not in ran; the seventh draw is spawned without a check.
        point = Random.Range(0, pointLenght);

        if (NotIn(ran, point) == true)
        {
            CarGr(point);
        }
        else
        {
            point = Random.Range(0, pointLenght);

            if (NotIn(ran, point) == true)
            {
                CarGr(point);
            }
            else
            {
                point = Random.Range(0, pointLenght);

                if (NotIn(ran, point) == true)
                {
                    CarGr(point);
                }
                else
                {
                    point = Random.Range(0, pointLenght);

                    if (NotIn(ran, point) == true)
                    {
                        CarGr(point);
                    }
                    else
                    {
                        point = Random.Range(0, pointLenght);

                        if (NotIn(ran, point) == true)
                        {
                            CarGr(point);
                        }
                        else
                        {
                            point = Random.Range(0, pointLenght);

                            if (NotIn(ran, point) == true)
                            {
                                CarGr(point);
                            }
                            else
                            {
                                point = Random.Range(0, pointLenght);

                                {
                                    CarGr(point);
                                    print("end random");
                                }
                            }
                        }
                    }
                }
            }
        }

        // Once the interval nears minTime, a longer history spreads spawns over more start points.
        if (startLvl > minTime + 0.2f)
        {
            lengt = ranLenght[0];
        }
        else
        {
            lengt = ranLenght[1];
        }

        if (ran.Count <= lengt)
        {
            ran.Add(point);
        }
        else
        {
            ran.RemoveAt(0);
            ran.Add(point);
        }
    }

    private bool carDestroyGreate = true;
    /// <summary>
    /// carDestroyGreate limits this to one replacement between spawn ticks; Update sets it true
    /// again on each tick.
    /// </summary>
    public void GreatCarDestroy(int _point)
    {
        if (carDestroyGreate)
        {
            print("new car after destory " + _point);
            CarGr(_point);
            carDestroyGreate = false;
        }
    }

    void Update()
    {
        // The interval shrinks by deltaTime/speedLvl per frame. With speedLvl 20 it drops 1 every
        // 20 seconds, so 3.5 reaches 1.0 after about 50 seconds; decay stops once it is below
        // minTime and pauses while timeScale is 0.
        if (startLvl >= minTime)
        {
            startLvl -= Time.deltaTime / speedLvl;
        }

        if (play)
        {
            timeLast -= Time.deltaTime;
            if (timeLast < 0f)
            {
                RandomCar();
                carDestroyGreate = true;
                // Reset to the current interval, so the gap between spawns follows startLvl's
                // decay.
                timeLast = startLvl;
            }
        }

        if (offUp)
        {
        }
    }

    void FixedUpdate()
    {
        if (offUp)
        {
        }
    }

    /// <summary>
    /// Stops spawning only; startLvl keeps decaying in Update.
    /// </summary>
    public void StopGreate()
    {
        play = false;
    }
}
