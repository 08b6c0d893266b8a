// Stands in for iTween: MoveTo/ValueTo with Hashtable arguments and Stop, run on EngineLoop.Tick; callbacks by SendMessage.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
    // Only `linear` is used, so every tween runs linearly.
    public enum EaseType
    {
        linear
    }

    private sealed class Job
    {
        public GameObject go;
        public bool move;
        public bool islocal;
        public Vector3 from;
        public Vector3 to;
        public float fromValue;
        public float toValue;
        public float time;
        public float elapsed;
        public string onupdate;
        public string oncomplete;
        public bool started;
        public bool stopped;
    }

    private static readonly List<Job> jobs = new List<Job>();
    private static bool hooked;

    // "position" is world space unless "islocal" is true; "time" defaults to 1 second. The arguments are read now,
    // so the caller may reuse the table. A new MoveTo replaces a move still running on the same object.
    public static void MoveTo(GameObject target, Hashtable args)
    {
        Job job = Read(target, args);
        job.move = true;
        job.islocal = args["islocal"] is bool && (bool)args["islocal"];
        job.to = args["position"] is Vector3 ? (Vector3)args["position"] : (job.islocal ? target.transform.localPosition : target.transform.position);
        foreach (Job j in jobs)
        {
            if (j.go == target && j.move)
            {
                j.stopped = true;
            }
        }
        Add(job);
    }

    // Sends "onupdate" the value running from "from" to "to" every frame.
    public static void ValueTo(GameObject target, Hashtable args)
    {
        Job job = Read(target, args);
        // Only numbers are taken here: a Vector3 or Color "from", which real iTween's ValueTo also
        // accepts, would make Convert.ToSingle throw.
        job.fromValue = Number(args["from"], 0f);
        job.toValue = Number(args["to"], 0f);
        Add(job);
    }

    public static void Stop(GameObject target)
    {
        Stop(target, false);
    }

    public static void Stop(GameObject target, bool includechildren)
    {
        foreach (Job j in jobs)
        {
            if (j.go == target || (includechildren && j.go != null && target != null && IsChildOf(j.go.transform, target.transform)))
            {
                j.stopped = true;
            }
        }
    }

    private static bool IsChildOf(Transform t, Transform ancestor)
    {
        for (Transform p = t.parent; p != null; p = p.parent)
        {
            if (p == ancestor)
            {
                return true;
            }
        }
        return false;
    }

    private static float Number(object value, float fallback)
    {
        return value == null ? fallback : Convert.ToSingle(value);
    }

    /// <summary>
    /// Only time, onupdate and oncomplete are read here, plus what MoveTo and ValueTo read
    /// themselves; real iTween also honours arguments such as delay, easetype, looptype and speed,
    /// which this stub ignores, so a tween here always starts on the first tick and plays once.
    /// </summary>
    private static Job Read(GameObject target, Hashtable args)
    {
        Job job = new Job();
        job.go = target;
        job.time = Number(args["time"], 1f);
        job.onupdate = args["onupdate"] as string;
        job.oncomplete = args["oncomplete"] as string;
        return job;
    }

    private static void Add(Job job)
    {
        if (!hooked)
        {
            hooked = true;
            EngineLoop.Tick += OnTick;
        }
        jobs.Add(job);
    }

    private static void OnTick(float deltaTime)
    {
        foreach (Job j in jobs.ToArray())
        {
            if (!j.stopped)
            {
                try
                {
                    Advance(j, deltaTime);
                }
                catch (Exception e)
                {
                    j.stopped = true;
                    Debug.LogError(e.ToString());
                }
            }
        }
        jobs.RemoveAll(j => j.stopped);
    }

    // Like the iTween component it stands for, a tween waits while its object is inactive.
    private static void Advance(Job j, float deltaTime)
    {
        if (j.go == null)
        {
            j.stopped = true;
            return;
        }
        if (!j.go.activeInHierarchy)
        {
            return;
        }
        Transform tf = j.go.transform;
        if (!j.started)
        {
            j.started = true;
            j.from = j.islocal ? tf.localPosition : tf.position;
        }
        j.elapsed += deltaTime;
        float p = j.time <= 0f ? 1f : Math.Min(1f, j.elapsed / j.time);
        if (j.move)
        {
            Vector3 v = new Vector3(j.from.x + (j.to.x - j.from.x) * p, j.from.y + (j.to.y - j.from.y) * p, j.from.z + (j.to.z - j.from.z) * p);
            if (j.islocal)
            {
                tf.localPosition = v;
            }
            else
            {
                tf.position = v;
            }
        }
        if (j.onupdate != null)
        {
            j.go.SendMessage(j.onupdate, j.fromValue + (j.toValue - j.fromValue) * p, SendMessageOptions.DontRequireReceiver);
        }
        if (p >= 1f)
        {
            j.stopped = true;
            if (j.oncomplete != null && j.go != null)
            {
                j.go.SendMessage(j.oncomplete, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
