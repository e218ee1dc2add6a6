/*
 * Runs a subclass's DoWork on a dedicated background thread in a polling loop. Start creates and
 * starts the thread. OnEnable and OnDisable switch the work on and off, and OnDestroy ends the
 * loop. Each DoWork call runs inside a monitor that other code can also take through Lock and
 * Unlock, so the two sides never touch the shared state at the same time.
 */
using System.Threading;
using UnityEngine;
using UnityEngine.Profiling;

public abstract class ZS_Multithread : ZS_MonoBehaviour
{
    [SerializeField]
    private string threadName = "WorkerThread";

    private bool threadRunning = false;
    private bool threadUse = false;
    private bool paused = false;
    /// <summary>
    /// Volatile so the worker thread's loop check sees the value written by OnDestroy on the main
    /// thread.
    /// </summary>
    private volatile bool stop = false;
    private Thread thread;
    private CustomSampler sampler;

    public bool Paused
    {
        get
        {
            return paused;
        }

        set
        {
            paused = value;
        }
    }

    public bool IsRunning
    {
        get
        {
            return threadRunning;
        }
    }

    protected void Start()
    {
        sampler = CustomSampler.Create("MyCustomSampler", false);

        thread = new Thread(Work);
        thread.Name = threadName;
        // The thread starts looping at once but calls DoWork only after OnEnable has set threadUse
        // and while Paused is false.
        thread.Start();
    }

    protected void OnEnable()
    {
        threadUse = true;
    }

    protected void OnDisable()
    {
        threadUse = false;
    }

    protected void OnDestroy()
    {
        // The loop finishes its current pass, including the sleep, before it exits. The thread is
        // not joined, so IsRunning can stay true for a short time after destruction.
        stop = true;
    }

    private object mutex = new object();

    /// <summary>
    /// Monitor locks are reentrant and must be released by the same thread that took them. While a
    /// caller holds the lock, the worker blocks before its next DoWork. A caller that locks waits
    /// for any DoWork in progress to return.
    /// </summary>
    public void Lock()
    {
        Monitor.Enter(mutex);
    }

    public void Unlock()
    {
        Monitor.Exit(mutex);
    }

    protected abstract void DoWork();

    private void Work()
    {
        threadRunning = true;
        while (!stop)
        {
            if (threadUse && !paused)
            {
                Lock();
                // The finally block releases the monitor even when DoWork throws, so Lock callers
                // are not left blocked.
                try
                {
                    DoWork();
                }
                finally
                {
                    Unlock();
                }
            }
            // Every pass sleeps 10 ms, even when idle, so DoWork runs at most about 100 times per
            // second.
            Thread.Sleep(10);
        }
        threadRunning = false;
        UnityEngine.Profiling.Profiler.EndThreadProfiling();
    }
}


public class ZS_PathFindingMultithread : ZS_MonoBehaviour
{
}
