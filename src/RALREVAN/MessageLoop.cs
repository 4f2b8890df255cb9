/*
 * Keeps a thread-safe queue of typed messages, locked on the list itself. Send and AddToFront add
 * at either end and pulse all waiters. Receive and ReceiveOnly block on the same monitor until a
 * message, or one of the listed types, is available, while the Try variants return null at once.
 * Timed calls share one shrinking budget across repeated waits, and a zero timeout means wait
 * forever.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Diagnostics;


namespace RALREVAN
{
public class MessageLoop
{
    /// <summary>
    /// Mutable pair of an integer type code and an optional payload.
    /// </summary>
    public class Message
    {
        public int type;
        public object data;

        public Message() 
        {
        }
        public Message(int type, object data) 
        {
            this.type = type;
            this.data = data;
        }
    }

    /// <summary>
    /// Set only by the public constructor; the protected one leaves it null.
    /// </summary>
    Thread m_pThread;

    // message queue
    protected LinkedList<Message> m_pMessages = new LinkedList<Message>();
    
    

    // no default constructor
    protected MessageLoop()
    {
    }

    public MessageLoop(ThreadStart pHandler)
    {
        // Created unstarted; pHandler runs only after Start.
        m_pThread = new Thread(pHandler);
    }


    public void Start()
    {
        m_pThread.Start();
    }


    // post message to message loop
    public void Send(int type, object data = null)
    {
        lock(m_pMessages) {
            // PulseAll rather than Pulse wakes the filtered receivers too, so a waiter that wants
            // this type is not missed.
            m_pMessages.AddLast(new Message(type, data));
            Monitor.PulseAll(m_pMessages);
        }
    }
    public void AddToFront(int type, object data = null)
    {
        lock(m_pMessages) {
            // Like Send, this pulses so a thread already blocked in Receive wakes up.
            m_pMessages.AddFirst(new Message(type, data));
            Monitor.PulseAll(m_pMessages);
        }
    }


    // receive from message loop
    public Message Receive()
    {
        return Receive( TimeSpan.Zero );        // infinite => no timeout
    }
    public Message Receive(TimeSpan timeout)
    {
        lock(m_pMessages) {
            // A loop, because every waiter wakes and another receiver may take the message first.
            while (m_pMessages.Count == 0) {
                if ( ! WaitWithTimeout( m_pMessages, ref timeout )) {
                    return null;
                }
            }

            Message pAns = m_pMessages.First.Value;
            m_pMessages.RemoveFirst();
            return pAns;
        }
    }
    public Message TryReceive()
    {
        lock(m_pMessages) {
            if (m_pMessages.Count > 0) {
                Message pAns = m_pMessages.First.Value;
                m_pMessages.RemoveFirst();
                return pAns;
            }
        }
        return null;
    }


    public Message ReceiveOnly(params int[] messageTypes)
    {
        return ReceiveOnly(TimeSpan.Zero, messageTypes);
    }
    public Message ReceiveOnly(TimeSpan timeout, params int[] messageTypes)
    {
        lock(m_pMessages) {
            while (m_pMessages.Count == 0) {
                if ( ! WaitWithTimeout( m_pMessages, ref timeout )) {
                    return null;
                }
            }

            // The oldest matching message wins; skipped messages stay queued in order.
            var curNode = m_pMessages.First;
            while (true) {
                if (messageTypes.Contains(curNode.Value.type)) {
                    m_pMessages.Remove(curNode);
                    return curNode.Value;
                }

                // At the tail, wait for more; the scan resumes after curNode, so messages added to
                // the front meanwhile are not examined.
                while (curNode.Next == null) {
                    if ( ! WaitWithTimeout( m_pMessages, ref timeout )) {
                        return null;
                    }
                }
                curNode = curNode.Next;
            }
        }
    }
    public Message TryReceiveOnly(params int[] messageTypes)
    {
        lock(m_pMessages) {
            for (var curNode = m_pMessages.First; curNode != null; curNode = curNode.Next) {
                if (messageTypes.Contains(curNode.Value.type)) {
                    m_pMessages.Remove(curNode);
                    return curNode.Value;
                }
            }
            return null;
        }
    }



    /// <summary>
    /// A true result only means time remains, not that a message arrived, so callers recheck the
    /// queue.
    /// </summary>
    static bool WaitWithTimeout(object pObject, ref TimeSpan timeout)
    {
        if (timeout == TimeSpan.Zero) {
            // infinite wait
            Monitor.Wait(pObject);
        } else {
            // E.g. a 500 ms budget with 200 ms spent leaves 300 ms; a budget spent down to zero
            // returns false so it is never read as infinite.
            Stopwatch timer = Stopwatch.StartNew();
            Monitor.Wait(pObject, timeout);
            // subtract elapsed time
            timeout -= timer.Elapsed;
            // if we have no timeout left, return false as in Monitor.Wait
            if (timeout <= TimeSpan.Zero) return false;
        }

        return true;
    }
}


}       // namespace RALREVAN
