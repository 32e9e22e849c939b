using System;
using System.IO;
using System.Threading;

namespace VELLAREX.BLL
{
    public static class FileWatchManager
    {
        /// <summary>
        /// Runs the handler once right away, then again after file changes anywhere under path,
        /// including subfolders.
        /// </summary>
        public static FileSystemWatcher Register(string path, Action handler)
        {
            var schedule = new Schedule(path, handler);
            return schedule.watcher;
        }

        class Schedule
        {
            public readonly FileSystemWatcher watcher;
            private volatile bool isWatcherUpdate = true;
            public Schedule(string path, Action handler)
            {
                watcher = new FileSystemWatcher(path);
                watcher.IncludeSubdirectories = true;
                watcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.LastWrite | NotifyFilters.CreationTime;
                // Each event starts a thread that sets the flag and waits 5 seconds. The first
                // thread to wake clears the flag and reloads, so a burst of events usually gives
                // one reload. The handler runs on that background thread; a reload that fails,
                // such as on a file still being written, keeps what was loaded before.
                watcher.Changed += delegate (object sender, FileSystemEventArgs e)
                {
                    new Thread(() =>
                    {
                        isWatcherUpdate = true;
                        Thread.Sleep(5000);
                        if (isWatcherUpdate)
                        {
                            isWatcherUpdate = false;
                            try { handler.Invoke(); } catch (Exception) { }
                        }
                    }).Start();
                };
                watcher.EnableRaisingEvents = true;
                handler.Invoke();
            }
        }
    }
}
