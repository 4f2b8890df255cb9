/*
 * Lets a coroutine wait for MarkFinished: Coroutine yields frame by frame until the flag is set,
 * and nothing resets the flag afterwards.
 */
using System.Collections;

namespace RALREVAN
{
    public class WaitForCallback
    {
        public WaitForCallback()
        {

        }

        public void MarkFinished()
        {
            Finished = true;
        }

        public IEnumerator Coroutine()
        {
            while (!Finished)
            {
                yield return CoroutineCaches.NextFrame;
            }
        }

        private bool Finished = false;
    }
}
