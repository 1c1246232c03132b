/*
 * Drives one traffic car along a waypoint path. FixedUpdate steers the front wheels toward the
 * current child of the endPoint's PathSript. Update caps speed, applies motor or brake torque and
 * casts a forward ray to find a car ahead on the same path. Triggers switch the car into a brake
 * zone that holds it near 40 km/h and toggle whether it counts as visible. A collision with
 * another Player-tagged car either starts the crash and game-over flow or, when not visible,
 * returns the car to CarsGreate's pool. CarsGreate sets endPoint, point and oneForce and calls
 * _start before reactivating a pooled car.
 */
using UnityEngine;

public class Car : MonoBehaviour
{
    public WheelCollider[] WheelColliders = new WheelCollider[4];
    public GameObject CoM;
    public Transform forwardCar;

    //Move
    public float powerEngine = 3000;
    public float acceleration = 1f;
    public float maxBrake = 3000f;
    public float maxSpeed;
    public float speed;
    private Rigidbody rb;
    public float force = 10f;
    public float steer = 45f;
    private bool move = true;
    [HideInInspector]
    public bool oneForce = true;
    public float maxSpeedForce = 110f;
    /// <summary>
    /// Distance in world units, measured at the car's height, within which the current waypoint
    /// counts as reached.
    /// </summary>
    private float distanceFromPath = 3;
    public float distanceRay = 10;
    private bool moveDis = true;
    /// <summary>
    /// Lower and upper bounds in km/h of the cruising cap picked in Start; CarsGreate copies its
    /// own range here when it creates the car.
    /// </summary>
    public float[] limitSpeed = new float[2];
    private bool signal = true;

    //Path
    public Transform endPoint;
    private PathSript path;
    [HideInInspector]
    public int point;

    public int score;

    private int currentPathObj;

    [HideInInspector]
    public bool visible;

    public GameObject shadow, lights;

    private Vector3 forw;
    public Vector3 rayForward;
    private bool brakeTr;


    public GameObject explosion;
    public ParticleSystem powerEffect;

    RaycastHit hit;

    void Start ()
    {
        rb = GetComponent<Rigidbody>();
        rb.centerOfMass = CoM.transform.localPosition;

        // Each car cruises at its own cap; for example, limits 40 and 60 give a value between
        // them.
        maxSpeed = Random.Range(limitSpeed[0], limitSpeed[1]);

        // The ray offset is converted to world space once, so it keeps the car's rotation at
        // Start.
        forw = transform.TransformDirection(rayForward);

        if ( forwardCar == null)
        {
            forwardCar = transform;
        }
        path = endPoint.GetComponent<PathSript>();

        
    }
	
	void FixedUpdate () {
        GetSteer();
    }

    void Update()
    {

        MoveCar();
    }

    void LateUpdate()
    {

    }

    void MoveCar()
    {

        Move();

        if (shadow.activeSelf)
        {
            shadow.transform.position = new Vector3(transform.position.x, 3.5f, transform.position.z);
            shadow.transform.rotation = Quaternion.Euler(90f, transform.eulerAngles.y, 0f);
        }

        // Only another Player-tagged car bound for the same endPoint makes this car stop; a car on
        // another route only clears signal.
        if (Physics.Raycast(transform.position + forw, transform.forward, out hit, distanceRay))
        {
            if (hit.collider.gameObject.CompareTag("Player"))
            {
                if (endPoint == hit.collider.transform.root.gameObject.GetComponent<Car>().endPoint)
                {
                    Brake();
                    moveDis = false;
                }
                else
                {
                    if (signal)
                    {
                        signal = false;
                    }
                }
            }
        }
        else
        {
            // Acceleration resumes once the road ahead is clear, except inside a brake zone, which
            // keeps moveDis false.
            if (brakeTr == false)
            {
                moveDis = true;
            }
        }

        // In a brake zone the car hovers around 40 km/h, braking at or above it and driving below
        // it, until a crash clears move.
        if (brakeTr && move == true)
        {
            if (speed >= 40)
            {
                Brake();
            }
            else
            {
                Accel();
            }
        }
    }

    void Move()
    {
        // Converts speed from m/s to km/h; for example, 20 m/s gives 72.
        speed = rb.velocity.magnitude * 3.6f;

        // At the cap, velocity is rescaled to the cap. After the one-time boost (oneForce false),
        // only maxSpeedForce is enforced, so the car can run above maxSpeed.
        if (speed >= maxSpeed)
        {
            if (oneForce)
            {
                rb.velocity = (maxSpeed / 3.6f) * rb.velocity.normalized;
            }
            else
            {
                if (speed > maxSpeedForce)
                {
                    rb.velocity = (maxSpeedForce / 3.6f) * rb.velocity.normalized;
                }
            }
        }
        else
        {
            if (move && moveDis)
            {
                Accel();
            }
        }
    }

    void Brake()
    {
        foreach (WheelCollider wh in WheelColliders)
        {
            wh.motorTorque = 0;
            wh.brakeTorque = maxBrake * 2f;
        }
    }

    void BrakeCrash()
    {
        print("brake crash");
        // Clearing move stops both Move and the brake-zone logic from accelerating again until
        // _start sets it back.
        move = false;
        foreach (WheelCollider wh in WheelColliders)
        {
            wh.motorTorque = 0;
            wh.brakeTorque = maxBrake * 2f;
        }
    }

    public void Accel()
    {
        // Only the first two colliders, the steered ones, get drive torque; brakes on all four are
        // released.
        WheelColliders[0].motorTorque = powerEngine;
        WheelColliders[1].motorTorque = powerEngine;
        
        foreach (WheelCollider wh in WheelColliders)
        {
            wh.brakeTorque = 0;
        }
    }

    void GetSteer()
    {
        // The target is flattened to the car's height, so sPoint.x over its length is the sine of
        // the angle to it. Dead ahead gives 0, directly right gives the full steer (45 by default)
        // and left gives a negative angle.
        Vector3 sPoint = forwardCar.InverseTransformPoint(new Vector3(path.target[currentPathObj].position.x, transform.position.y, path.target[currentPathObj].position.z));

        float newSteer = steer * (sPoint.x / sPoint.magnitude) ;

        WheelColliders[0].steerAngle = newSteer;
        WheelColliders[1].steerAngle = newSteer;

        Debug.DrawLine(transform.position, path.target[currentPathObj].position, Color.blue);

        // Advances once within distanceFromPath; the last waypoint stays the target from then on.
        if (sPoint.magnitude <= distanceFromPath && currentPathObj < path.target.Length - 1)
        {
            currentPathObj++;
        }
    }

    public void Accceleration()
    {
        // oneForce makes the boost one-shot per spawn; CarsGreate sets it back to true when
        // recycling the car.
        if (oneForce)
        {
            rb.AddForce(transform.forward * force, ForceMode.Acceleration);

            powerEffect.Play();
            UseSound.instance.engineCar.Play();
            oneForce = false;
        }
    }

    void OnCollisionEnter(Collision col)
    {
        if (col.collider.gameObject.CompareTag("Player"))
        {
            // Crashes only count while visible. A hidden car is returned to the pool, and
            // GreatCarDestroy spawns at most one replacement at its start point per spawn tick.
            if (visible)
            {
                print("crash car " + gameObject.name);
                Menu.instance.CrashCar();
                Menu.instance.carCrash.Add(gameObject);
                brakeTr = false;
                BrakeCrash();
                lights.SetActive(false);
                explosion.SetActive(true);
                UseSound.instance.PlayCrash();
            }
            else
            {
                print("invisible destroy");

                CarsGreate.instance.GreatCarDestroy(point);
                CarsGreate.instance.AddPoolCar(gameObject);
                gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Resets per-run state for a pooled car. The path is read again because CarsGreate may have
    /// assigned a new endPoint.
    /// </summary>
    public void _start()
    {
        path = endPoint.GetComponent<PathSript>();
        brakeTr = false;
        moveDis = true;
        move = true;
        currentPathObj = 0;
        explosion.SetActive(false);
    }

    void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.CompareTag("BrakePoint"))
        {
            brakeTr = true;
            moveDis = false;
            print("brake");
        }

        if (col.gameObject.CompareTag("TriggerVisible"))
        {
            // Score is added once per entry, and only if the car was visible before entering.
            if (visible) Score.instance.AddScore(score);
            visible = false;
        }
    }

    void OnTriggerExit(Collider col)
    {
        if (col.gameObject.CompareTag("TriggerVisible"))
        {
            visible = true;
        }
    }
}
