using System;
using System.Collections;

namespace RALREVAN
{
	// "reboot" RunLoop for debugging:
	//		- implements the RunLoop interface
	//		- runs tasks inline 
	// 		- allows debugging with a stack on any thread
	public class DebugRunLoop : RunLoop
	{
        public DebugRunLoop()
        {
        }

        /// <summary>
        /// Runs the task on the caller's thread instead of a worker, leaving the frame before and
        /// after so timing stays close to the threaded version.
        /// </summary>
        public override IEnumerator RunTaskCoroutine(Task pTask, bool bThrowExceptions = true)
        {
        	// attempt to clear anything in our lost/find queue
        	System.GC.Collect();
        	
        	// wait a frame, to get in lockstep
        	yield return null;
        	
            try {
                pTask.Run();
            } catch (Exception e) {
                pTask.error = e;
				if (bThrowExceptions) {
					throw e;
				}
            }
            
        	// attempt to clear anything in our lost/find queue
        	System.GC.Collect();
        	
        	// wait a frame, to get in lockstep
        	yield return null;
        }

        /// <summary>
        /// Runs at once on the caller's thread and ignores bWaitUntilComplete; complete is never
        /// set, so WaitForTask on such a task would block forever.
        /// </summary>
        public override void RunTask(Task pTask, bool bWaitUntilComplete)
        {
            try {
                pTask.Run();
            } catch (Exception e) {
                pTask.error = e;
            }
        }
	}
	
}
