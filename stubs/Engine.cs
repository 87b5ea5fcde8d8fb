// Stand-in for the Unity engine's player loop and physics: the host calls Frame once per frame, and the engine
// sends the scripts' messages, steps the physics in fixed steps and loads the scenes that the host registers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<GameObject> destroyed = new List<GameObject>();
        internal static int sceneToLoad = -1;
        /// <summary>Unscaled seconds that the frames have reached; the audio plays by it.</summary>
        internal static double audioTime;
        static readonly Dictionary<int, Action> builders = new Dictionary<int, Action>();
        static readonly List<(IEnumerator routine, double resumeAt)> routines = new List<(IEnumerator, double)>();
        static HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();
        static double scaledTime;
        static double fixedTime;

        /// <summary>Registers what SceneManager.LoadScene(buildIndex) builds.</summary>
        public static void Register(int buildIndex, Action build)
        {
            builders[buildIndex] = build;
        }

        /// <summary>Puts back the time scale, the volume, the quit flag and the controllers, for a new session.</summary>
        public static void Reset()
        {
            Time.timeScale = 1;
            AudioListener.volume = 1;
            Application.quitRequested = false;
            Rewired.ReInput.players.Reset();
        }

        public static void Frame(float seconds)
        {
            Time.frameCount++;
            audioTime += seconds;
            // Awake and Start both run at the next Frame call for any new behaviour, where Unity
            // calls Awake as soon as the object is created or loaded.
            foreach (MonoBehaviour b in Live<MonoBehaviour>().Where(b => !b.awoken))
            {
                b.awoken = true;
                Send(b, "Awake");
            }
            foreach (MonoBehaviour b in Live<MonoBehaviour>().Where(b => b.awoken && !b.started))
            {
                b.started = true;
                Send(b, "Start");
            }
            Time.deltaTime = seconds * Time.timeScale;
            fixedTime += Time.deltaTime;
            while (fixedTime >= Time.fixedDeltaTime)
            {
                fixedTime -= Time.fixedDeltaTime;
                Broadcast("FixedUpdate");
                Step(Time.fixedDeltaTime);
            }
            scaledTime += Time.deltaTime;
            Broadcast("Update");
            foreach (var waiting in routines.Where(r => r.resumeAt <= scaledTime).ToList())
            {
                routines.Remove(waiting);
                Resume(waiting.routine);
            }
            EndFrame();
        }

        internal static void Resume(IEnumerator routine)
        {
            if (routine.MoveNext())
            {
                routines.Add((routine, scaledTime + (routine.Current is WaitForSeconds wait ? wait.seconds : 0)));
            }
        }

        internal static List<T> Live<T>() where T : Component
        {
            return components.OfType<T>().Where(c => c.gameObject.activeInHierarchy).ToList();
        }

        static void EndFrame()
        {
            for (int i = 0; i < destroyed.Count; i++)
            {
                GameObject obj = destroyed[i];
                obj.transform.parent = null;
                foreach (Transform child in obj.transform)
                {
                    destroyed.Add(child.gameObject);
                }
                components.RemoveAll(c => c.gameObject == obj);
            }
            destroyed.Clear();
            if (sceneToLoad >= 0)
            {
                components.Clear();
                routines.Clear();
                contacts.Clear();
                int index = sceneToLoad;
                sceneToLoad = -1;
                builders[index]();
            }
        }

        static void Broadcast(string message)
        {
            foreach (MonoBehaviour b in Live<MonoBehaviour>())
            {
                if (b.started && b.gameObject.activeInHierarchy)
                {
                    Send(b, message);
                }
            }
        }

        static void Send(Component target, string message, params object[] args)
        {
            MethodInfo method = target.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            method?.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
        }

        static void SendAll(GameObject target, string message, object arg)
        {
            foreach (MonoBehaviour b in target.components.OfType<MonoBehaviour>().ToList())
            {
                Send(b, message, arg);
            }
        }

        static Rigidbody Body(Transform t)
        {
            return t == null ? null : t.GetComponent<Rigidbody>() ?? Body(t.parent);
        }

        static Transform Root(Transform t)
        {
            return t.parent == null ? t : Root(t.parent);
        }

        static Vector3 Overlap(Collider a, Collider b)
        {
            Vector3 d = a.transform.position - b.transform.position;
            return new Vector3((a.size.x + b.size.x) / 2 - MathF.Abs(d.x), (a.size.y + b.size.y) / 2 - MathF.Abs(d.y), (a.size.z + b.size.z) / 2 - MathF.Abs(d.z));
        }

        static bool Apart(Vector3 overlap) => overlap.x <= 0 || overlap.y <= 0 || overlap.z <= 0;

        /// <summary>
        /// Gravity and velocity, then every pair of overlapping colliders of different hierarchies with a Rigidbody on
        /// one side, in the order the colliders were made: triggers get OnTriggerStay on both sides; solid pairs are
        /// pushed apart along the axis of least overlap, deepest first, and get OnCollisionEnter on first contact.
        /// </summary>
        static void Step(float dt)
        {
            foreach (Rigidbody rb in Live<Rigidbody>())
            {
                rb.velocity.y -= 9.81f * dt;
                rb.transform.position += rb.velocity * dt;
            }
            var cols = Live<Collider>().Select(c => (collider: c, body: Body(c.transform), root: Root(c.transform))).ToList();
            var solids = new List<(Collider a, Collider b, Rigidbody bodyA, Rigidbody bodyB, float depth)>();
            for (int i = 0; i < cols.Count; i++)
            {
                for (int j = i + 1; j < cols.Count; j++)
                {
                    var (a, b) = (cols[i], cols[j]);
                    if ((a.body == null && b.body == null) || a.root == b.root)
                    {
                        continue;
                    }
                    Vector3 o = Overlap(a.collider, b.collider);
                    if (Apart(o))
                    {
                        continue;
                    }
                    // Only OnTriggerStay is sent, once every fixed step while the boxes overlap;
                    // unlike Unity, no OnTriggerEnter or OnTriggerExit is ever sent.
                    if (a.collider.isTrigger || b.collider.isTrigger)
                    {
                        SendAll(a.collider.gameObject, "OnTriggerStay", b.collider);
                        SendAll(b.collider.gameObject, "OnTriggerStay", a.collider);
                    }
                    else
                    {
                        solids.Add((a.collider, b.collider, a.body, b.body, o.x * o.y * o.z));
                    }
                }
            }
            foreach (var s in solids.OrderByDescending(s => s.depth))
            {
                PushApart(s.a, s.b, s.bodyA, s.bodyB);
            }
            var touching = new HashSet<(Collider, Collider)>();
            foreach (var s in solids)
            {
                touching.Add((s.a, s.b));
                if (!contacts.Contains((s.a, s.b)))
                {
                    // No OnCollisionStay or OnCollisionExit is sent in this stub, unlike Unity,
                    // which also reports those.
                    SendAll(s.a.gameObject, "OnCollisionEnter", new Collision(s.b.gameObject));
                    SendAll(s.b.gameObject, "OnCollisionEnter", new Collision(s.a.gameObject));
                }
            }
            contacts = touching;
        }

        /// <summary>
        /// Unlike Unity's solver, which works with velocities, friction and bounce, this moves the
        /// bodies apart along one axis and sets their velocity on that axis to zero.
        /// </summary>
        static void PushApart(Collider a, Collider b, Rigidbody bodyA, Rigidbody bodyB)
        {
            Vector3 o = Overlap(a, b);
            if (Apart(o))
            {
                return;
            }
            int axis = o.x < o.y ? (o.x < o.z ? 0 : 2) : (o.y < o.z ? 1 : 2);
            float push = (a.transform.position[axis] >= b.transform.position[axis] ? 1 : -1) * o[axis];
            float share = bodyA != null && bodyB != null ? 0.5f : 1;
            Move(bodyA, axis, push * share);
            Move(bodyB, axis, -push * share);
        }

        static void Move(Rigidbody body, int axis, float distance)
        {
            if (body != null)
            {
                Vector3 p = body.transform.position;
                p[axis] += distance;
                body.transform.position = p;
                body.velocity[axis] = 0;
            }
        }
    }
}
