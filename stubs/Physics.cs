// Stand-in for Unity's physics (UnityEngine): sphere colliders, bodies driven along their forward by their wheels
// (a bicycle model), rays, and the contact messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public enum ForceMode { Acceleration }

public class Collider : Component
{
    public float radius = 0.5f;
    public bool isTrigger;
}

public class WheelCollider : Component
{
    public float motorTorque, brakeTorque, steerAngle;
}

public class Rigidbody : Component
{
    public float mass = 1;
    public Vector3 velocity, centerOfMass;
    public void AddForce(Vector3 force, ForceMode mode) => velocity += force * 0.02f;
}

public struct RaycastHit
{
    public Collider collider;
}

public class Collision
{
    public Collider collider;
}

public static class Physics
{
    const float dt = 0.02f, wheelRadius = 0.4f, wheelbase = 2.5f, degree = MathF.PI / 180;
    static HashSet<(Collider, Collider)> touching = new();

    static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;

    // Hits the nearest non-trigger collider that the ray starts outside of.
    public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
    {
        hitInfo = default;
        // Trigger colliders are skipped here, whereas Unity rays hit them under its default
        // queriesHitTriggers setting.
        foreach (var c in Engine.All<Collider>().Where(c => !c.isTrigger))
        {
            var o = origin - c.transform.position;
            float b = Dot(o, direction.normalized), e = b * b - Dot(o, o) + c.radius * c.radius, t = -b - MathF.Sqrt(e);
            if (Dot(o, o) > c.radius * c.radius && e >= 0 && t >= 0 && t <= maxDistance)
                (maxDistance, hitInfo.collider) = (t, c);
        }
        return hitInfo.collider != null;
    }

    internal static void Step()
    {
        foreach (var rb in Engine.All<Rigidbody>().ToList())
        {
            var t = rb.transform;
            var wheels = t.Cast<Transform>().Select(c => c.GetComponent<WheelCollider>()).Where(w => w != null).ToList();
            float s = Math.Max(0, Dot(rb.velocity, t.forward)) + wheels.Sum(w => w.motorTorque) / (rb.mass * wheelRadius) * dt;
            s = Math.Max(0, s - wheels.Sum(w => w.brakeTorque) / (rb.mass * wheelRadius) * dt);
            float turn = wheels.Count > 0 ? s * MathF.Tan(wheels[0].steerAngle * degree) / wheelbase * dt : 0;
            t.rotation = Quaternion.Euler(0, turn / degree, 0) * t.rotation;
            rb.velocity = t.forward * s;
            t.position += rb.velocity * dt;
        }
        var all = Engine.All<Collider>().ToList();
        var now = new HashSet<(Collider, Collider)>();
        foreach (var a in all)
            foreach (var b in all)
                if (a != b && !(a.isTrigger && b.isTrigger) && (a.transform.position - b.transform.position).magnitude < a.radius + b.radius)
                    now.Add((a, b));
        // Only triggers get exit messages in this stub, and no Stay messages are ever sent; Unity
        // also sends OnCollisionExit and the Stay messages.
        foreach (var (a, b) in touching.Except(now).ToList())
            if ((a.isTrigger || b.isTrigger) && all.Contains(a) && all.Contains(b))
                a.gameObject.SendMessage("OnTriggerExit", b);
        foreach (var (a, b) in now.Except(touching).ToList())
            a.gameObject.SendMessage(a.isTrigger || b.isTrigger ? "OnTriggerEnter" : "OnCollisionEnter", a.isTrigger || b.isTrigger ? b : new Collision { collider = b });
        touching = now;
    }
}
