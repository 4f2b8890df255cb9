using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

namespace RALREVAN
{
	/// <summary>
	/// Single worker thread that runs queued Tasks one at a time in order; this object is the lock
	/// and the signal for both queue and completion.
	/// </summary>
	public class RunLoop 
	{	
        // base Task class
        public abstract class Task {
            /// <summary>
            /// Volatile because the worker sets it while coroutines on the main thread poll it
            /// without taking the lock.
            /// </summary>
            public volatile bool        complete;
            public Exception            error;

            public Task() {
                this.complete = false;
                this.error = null;
            }
            
            // Implement this
            public abstract void Run();
        }

        // A version that takes an action (method pointer) as argument
        // which is invoked on the run loop thread.
        public class SingleRunTask : Task
        {
            Action      m_pAction;

            public SingleRunTask(Action action) {
                m_pAction = action;
            }

            public override void Run() {
                m_pAction();
            }
        }

        // Like SingleRunTask, but submits itself after completion
        public class RepeatingTask : Task
        {
            Action      m_pAction;
            RunLoop     m_pRunLoop;
            volatile bool        m_bCancelled;

            /// <summary>
            /// Created cancelled, so it does nothing until AddToLoop queues it.
            /// </summary>
            public RepeatingTask(RunLoop runLoop, Action action) {
                m_pRunLoop = runLoop;
                m_pAction = action;

                // RepeatingTask's are created inactive, you must call AddToLoop()
                m_bCancelled = true;
            }

            // Callable from run loop thread only!
            public void RemoveFromLoop() {
                m_bCancelled = true;        // Will not repeat
            }

            // Callable from run loop thread only!
            public void AddToLoop() {
                m_bCancelled = false;
                m_pRunLoop.RunTask(this, false);
            }

            public override void Run() {
                if (!m_bCancelled) 	{
                    m_pAction();

					// Checked again because the action itself may call RemoveFromLoop.
					if (!m_bCancelled) {
	                	m_pRunLoop.RunTask(this, false);
					}
                }
            }
        }


		Thread 				m_pThread;
        Queue<Task>         m_pTasks;
        volatile bool       m_bExitRequested;


		public RunLoop()
		{
			m_pTasks = new Queue<Task>();
			m_bExitRequested = false;
			m_pThread = new Thread(ThreadFunc);
		}

		public void Start()
		{
			m_pThread.Start();
		}

        // Adds a Task to run on RunLoop thread
        // Call this from coroutines blocks forward progress in the current coroutine until this Task has completed
        // Does not return a value: if you need a return value wrap this in a Task class that stores the resulting value.
        public virtual IEnumerator RunTaskCoroutine(Task pTask, bool bThrowExceptions = true)
        {
        	// After shutdown is requested the task is dropped and never run, and the coroutine
        	// ends at once with complete still false.
        	lock(this) {
        		if (m_bExitRequested) {
        			yield break;
        		}

                m_pTasks.Enqueue(pTask);
                Monitor.PulseAll(this);
        	}

            // Polls once a frame rather than blocking, so the main thread keeps running while the
            // worker is busy.
            while (!pTask.complete) {
                yield return CoroutineCaches.NextFrame;
            }

            if (bThrowExceptions && pTask.error != null) {
                throw pTask.error;
            }

            // if we want to return a value pass it in our Task subclass
            yield break;
        }

        // Adds a Task to run on RunLoop thread
        // if !bWaitUntilComplete, returns immediately.
        // Task's MUST re-add themselves to the runloop if they repeat, otherwise
        // it is possible that Tasks.Run would run on multiple threads at once which can cause conflicts.
        public virtual void RunTask(Task pTask, bool bWaitUntilComplete)
        {
            lock(this) {
                if (m_bExitRequested) {
                    return;
                }

                m_pTasks.Enqueue(pTask);
                Monitor.PulseAll(this);
                
                // Waiting here on the worker thread itself would deadlock, since nobody else could
                // run the task.
                if (bWaitUntilComplete) {
                    while (!pTask.complete) {
                        Monitor.Wait(this);
                    }
                }
            }
        }


        // just wait until a provided Task completes
        public void WaitForTask(Task pTask)
        {
            // Fast path without the lock; complete is volatile, so this read is current.
            if (pTask.complete) return;

            lock (this) {
                while (!pTask.complete) {
                    Monitor.Wait(this);
                }
            }
        }


        // wait until there are no more tasks
        public void WaitUntilEmpty()
        {
            lock (this) {
                while (m_pTasks.Count > 0) {
                    Monitor.Wait(this);
                }
            }
        }

        /// <summary>
        /// Blocks the calling thread inside the lock until the queue drains, so a main-thread
        /// caller stalls for the whole wait.
        /// </summary>
        public IEnumerator WaitUntilEmptyCoroutine()
		{
			lock(this) {
				while (m_pTasks.Count > 0) {
					Monitor.Wait(this);
				}
			}
			yield return null;
		}


        // "Graceful" shutdown
        public void Shutdown(bool bWaitUntilComplete, bool bImmediate)
        {
            lock(this) {
                m_bExitRequested = true;

                // if immediate, remove all tasks from the queue
                if (bImmediate) {
                    foreach (Task task in m_pTasks) {
                        task.complete = true;
                    }
                    m_pTasks.Clear();
                }

                Monitor.PulseAll(this);
        
                // The worker clears m_pThread and pulses in CheckAndExitThread, which ends this
                // wait.
                if (bWaitUntilComplete) {
                    while (m_pThread != null) {
                        Monitor.Wait(this);
                    }
                }
            }
        }

        public IEnumerator ShutdownCoroutine(bool bImmediate)
        {
            lock(this) {
                m_bExitRequested = true;

                // if immediate, remove all tasks from the queue
                if (bImmediate) {
                    foreach (Task pTask in m_pTasks) {
                        pTask.complete = true;
                    }
                    m_pTasks.Clear();
                }

                Monitor.PulseAll(this);
            }

            while (m_pThread != null) {
                yield return CoroutineCaches.NextFrame;
            }
        }


        void ThreadFunc()
        {
		    for (;;) {
    	    	Task pTask;
                lock (this) {
                	while (!m_bExitRequested && m_pTasks.Count == 0) {
                		Monitor.Wait(this);
                	}

                    if (CheckAndExitThread() == false) {
                        break;      // break out of the for
                    }

                    // Peek rather than Dequeue keeps the task counted in the queue while it runs,
                    // so WaitUntilEmpty does not return early.
                    pTask = m_pTasks.Peek();
                }

                try {
                    pTask.Run();
                } catch (Exception e) {
                    pTask.error = e;
                }

  				lock (this) {
                	// only dequeue once execution is complete, this
                	// way later Task submissions see that the queue isn't empty
                	if (m_pTasks.Count > 0) {
                    	m_pTasks.Dequeue();
                    }
                	pTask.complete = true;

                    if (CheckAndExitThread() == false) {
                        break;      // break out of the for
                    }

                    Monitor.PulseAll(this);
				}
			}
		}

        /// <summary>
        /// Must be called holding the lock; exits only after the queue is empty, so a normal
        /// shutdown finishes the queued tasks first.
        /// </summary>
        bool CheckAndExitThread()
        {
            if (m_bExitRequested && m_pTasks.Count == 0) {
                m_pThread = null;
                Monitor.PulseAll(this);
                return false;
            }
            return true;
        }
    }

}
