/*
 * Queues parameterless callbacks from any code and runs them in Update of one persistent object,
 * which Unity calls on the main thread; a lock guards adding and snapshotting the list. Start
 * keeps the first manager across scene loads and destroys later copies.
 */
using UnityEngine;
using System.Collections.Generic;

public class ThreadManager : MonoBehaviour 
{
    public delegate void ThreadManagerTask();

    public static List<ThreadManagerTask> Tasks;

    private static readonly object tasksLock = new object();

	// Use this for initialization
	void Start () 
    {
        // An object named _ThreadManager already exists, so this copy removes itself.
        if (GameObject.Find("_ThreadManager"))
        {
            Destroy(gameObject);
        }
        else
        {
            DontDestroyOnLoad(gameObject);
            name = "_ThreadManager";
            Tasks = new List<ThreadManagerTask>();
        }
	}
	
	// Update is called once per frame
	void Update () 
    {
        if (Tasks!=null)
        {
            if (Tasks.Count > 0)
            {
                Debug.Log("THREADMANAGER - Found New Task");
                ThreadManagerTask[] ArrayTasks;
                lock (tasksLock)
                {
                    // Tasks run from a snapshot taken under the lock, so AddTask can append while
                    // they run and the new ones wait for a later frame.
                    ArrayTasks = Tasks.ToArray();
                }

                foreach (ThreadManagerTask task in ArrayTasks)
                {
                    task();
                    lock (tasksLock)
                    {
                        // Removes the first equal delegate once the task has run.
                        Tasks.Remove(task);
                    }
                }
            }
        }
        else
        {
            Tasks = new List<ThreadManagerTask>();
        }
	}

    public static void AddTask(ThreadManagerTask task)
    {
        lock (tasksLock)
        {
            // Creates the list if no manager has done so yet.
            if (Tasks == null)
            {
                Tasks = new List<ThreadManagerTask>();
            }
            Debug.Log("THREADMANAGER - Adding a new Task " + task);
            Tasks.Add(task);
            Debug.Log("THREADMANAGER - Added a new Task");
        }
    }
}
