using System;
using System.Collections.Generic;

namespace Prilerel.ParticleSystems
{
    /// <summary>
    /// A queue of particle tasks for one thread, so the world and terrain threads can emit
    /// particles; the manager empties every registered queue in PushTasks.
    /// </summary>
    public class ParticleSystemTaskList
    {
        [ThreadStatic]
        public static ParticleSystemTaskList ps_TaskList_ForThread;

        public readonly List<ParticleSystemTask> Tasks = new List<ParticleSystemTask>();

        /// <summary>
        /// Gives the calling thread its own queue and registers it with the manager.
        /// </summary>
        public static void RegisterPSTaskList()
        {
            ps_TaskList_ForThread = new ParticleSystemTaskList();
            ParticleSystemManager.Manager.Register(ps_TaskList_ForThread);
        }
    }
}
