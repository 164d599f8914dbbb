using System.Threading;

namespace CaldeLix.WorldModel
{
    /// <summary>
    /// Base of a manager whose work runs on its own worker thread: the thread sleeps on m_arEvent
    /// and runs one DoWork pass each time the event is set, until StopManager.
    /// </summary>
    public abstract class ManagerBase
    {
        protected readonly string m_name;
        protected readonly bool m_threaded;
        protected Thread m_thread;
        /// <summary>
        /// Managed id of the thread that does the work; calls made on it need no queuing.
        /// </summary>
        protected int m_threadID;
        protected EventWaitHandle m_arEvent = new EventWaitHandle(false, EventResetMode.ManualReset);
        private volatile bool m_running;

        /// <summary>
        /// The processor is the hardware thread the worker was pinned to on the console; a PC
        /// thread takes no affinity, so it is not kept. Without threading no worker is started and
        /// the owner's thread counts as the worker: it runs DoWork itself.
        /// </summary>
        protected ManagerBase(string name, bool threaded, int processor)
        {
            m_name = name;
            m_threaded = threaded;
            m_threadID = Thread.CurrentThread.ManagedThreadId;
        }

        /// <summary>
        /// A background worker does not keep the program alive once the game has exited.
        /// </summary>
        protected void StartManager(bool background)
        {
            if (!m_threaded || m_running)
                return;
            m_running = true;
            m_thread = new Thread(Run) { Name = m_name, IsBackground = background };
            m_threadID = m_thread.ManagedThreadId;
            m_thread.Start();
        }

        /// <summary>
        /// Wakes the worker so it sees the stop, and waits for its current pass to end.
        /// </summary>
        protected void StopManager()
        {
            if (!m_running)
                return;
            m_running = false;
            m_arEvent.Set();
            if (Thread.CurrentThread != m_thread)
                m_thread.Join();
        }

        private void Run()
        {
            while (m_running)
            {
                m_arEvent.WaitOne();
                // A true result means the manager has finished for good.
                if (!m_running || DoWork())
                    break;
            }
            m_running = false;
        }

        /// <summary>
        /// One pass of work; returns true when the worker should end.
        /// </summary>
        protected abstract bool DoWork();
    }
}
