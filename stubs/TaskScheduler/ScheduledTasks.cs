// Stand-in for the TaskScheduler library (not served on NuGet). The Windows task scheduler is a host
// and is not rebuilt: saved tasks are kept in this process, by name. Only the members the install
// framework calls are here.
using System;
using System.Collections.Generic;

namespace TaskScheduler
{
    /// <summary>The machine's scheduled tasks.</summary>
    public class ScheduledTasks : IDisposable
    {
        internal static readonly Dictionary<string, Task> Saved = new Dictionary<string, Task>(StringComparer.OrdinalIgnoreCase);

        /// <summary>A new task of that name; it is scheduled when it is saved. A name already in use throws.</summary>
        public Task CreateTask(string name)
        {
            lock (Saved)
                if (Saved.ContainsKey(name)) throw new ArgumentException("A task named " + name + " exists already.");
            return new Task(name);
        }

        /// <summary>Removes the task; false when there is none of that name.</summary>
        public bool DeleteTask(string name)
        {
            lock (Saved) return Saved.Remove(name);
        }

        public void Dispose() { }
    }

    /// <summary>One scheduled task.</summary>
    public class Task : IDisposable
    {
        internal Task(string name) { Name = name; Triggers = new TaskTriggers(); }

        public string Name { get; private set; }
        public string ApplicationName { get; set; }
        public string Parameters { get; set; }
        public string WorkingDirectory { get; set; }
        public string Comment { get; set; }
        public TimeSpan MaxRunTime { get; set; }
        public string AccountName { get; private set; }
        public TaskTriggers Triggers { get; private set; }

        /// <summary>An empty account name runs the task as the local system account.</summary>
        public void SetAccountInformation(string accountName, string password)
        {
            AccountName = accountName;
        }

        public void Save()
        {
            lock (ScheduledTasks.Saved) ScheduledTasks.Saved[Name] = this;
        }

        public void Close() { }

        public void Dispose() { Close(); }
    }

    public class TaskTriggers : List<Trigger>
    {
    }

    public abstract class Trigger
    {
    }

    /// <summary>A trigger that starts the task at a given time.</summary>
    public abstract class StartableTrigger : Trigger
    {
    }
}
