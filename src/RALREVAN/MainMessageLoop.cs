using UnityEngine;
using System.Collections;
using System.Collections.Generic;


namespace RALREVAN
{
// subclass of MessageLoop that provides functions to support
// "Receive" from Unity MonoBehaviour
public class MainMessageLoop : MessageLoop
{
    Queue<object> m_pReceivers;

    public MainMessageLoop()
    {
        m_pReceivers = new Queue<object>();
    }

    /// <summary>
    /// Coroutine version of Receive that polls once a frame and never blocks the main thread; the
    /// result is copied into pMessage because iterators cannot return values.
    /// </summary>
    public IEnumerator Receive(MessageLoop.Message pMessage)
    {
        // A fresh token per call gives each waiting coroutine its own turn in the line, so
        // messages are handed out in call order.
        object pToken = new object();
        m_pReceivers.Enqueue(pToken);

        // the first caller gets to read message, others wait for next frame
        while (! object.ReferenceEquals(m_pReceivers.Peek(), pToken)) {
            yield return CoroutineCaches.NextFrame;
        }

        MessageLoop.Message pReceivedMessage;
        for (; ; ) {
            lock (m_pMessages) {
                if (m_pMessages.Count > 0) {
                    pReceivedMessage = m_pMessages.First.Value;
                    m_pMessages.RemoveFirst();
                    break;      // break out of the for
                }
            }

            yield return CoroutineCaches.NextFrame;
        }
        // Dequeue only after a message was taken; a coroutine stopped before this point leaves its
        // token at the head and blocks later receivers.
        m_pReceivers.Dequeue();

        pMessage.type = pReceivedMessage.type;
        pMessage.data = pReceivedMessage.data;
    }
}


}       // namespace RALREVAN
