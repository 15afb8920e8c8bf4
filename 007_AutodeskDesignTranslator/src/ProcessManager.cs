using System;
using System.Collections.Concurrent;
using System.Diagnostics;

namespace Autodesk.DesignTranslator
{
    /// <summary>
    /// Process management class. This class is used to keep track on the running processes.
    /// </summary>
    public static class ProcessManager
    {
        /// <summary>
        /// Keyed by process id. The concurrent dictionary lets Exited handlers running on pool
        /// threads remove entries while other threads add or cancel.
        /// </summary>
        private static readonly ConcurrentDictionary<int, Process> runningProcesses = new ConcurrentDictionary<int, Process>();

        /// <summary>
        /// Add a process to the manager. The process is automatically 
        /// removed when it exits. (Normal or abnormal)
        /// </summary>
        /// <param name="process"></param>
        public static void Add(Process process)
        {
            if (process == null)
            {
                return;
            }
            // TryAdd fails for an id that is already tracked, so the Exited handler is attached
            // only once per id.
            if (runningProcesses.TryAdd(process.Id, process))
            {
                // Without this the Exited event never fires and the entry would stay in the
                // dictionary after the process ends.
                process.EnableRaisingEvents = true; // raise the attention when triggered
                // The id is copied while the process is still alive, since Id cannot be read once
                // the process has exited.
                var id = process.Id;
                process.Exited += (sender, args) =>
                {
                    Remove(id);
                };
            }
        }

        /// <summary>
        /// Manually remove a process from the manager
        /// </summary>
        /// <param name="id"></param>
        public static void Remove(int id)
        {
            runningProcesses.TryRemove(id, out _);
        }

        /// <summary>
        /// Cancel all running processes
        /// </summary>
        public static void CancelAll()
        {
            // Enumerating a ConcurrentDictionary does not throw when Exited handlers remove
            // entries during the loop.
            foreach (var process in runningProcesses.Values)
            {
                // No timeout is passed, so the default of 5000 is used. Cancel never reads the
                // timeout, so nothing waits here.
                Cancel(process); // default is 5sec
            }
        }

        /// <summary>
        /// Cancel a process. It is removed from the manager when it exits,
        /// or right away if it cannot be killed.
        /// </summary>
        /// <param name="process"></param>
        /// <param name="timeout"></param>
        public static void Cancel(Process process, int timeout = 5000)
        {
            if (process == null || process.HasExited)
            {
                return;
            }
            // Captured before Kill so the catch block can still remove the entry if the process
            // exits during the call.
            var Id = process.Id;
            try
            {
                process.Kill();
            }
            catch (Exception)
            {
                // If the process cannot be killed, Exited may never fire, so the entry is removed
                // here to avoid a stale one.
                Remove(Id);
            }
        }
    }
}
