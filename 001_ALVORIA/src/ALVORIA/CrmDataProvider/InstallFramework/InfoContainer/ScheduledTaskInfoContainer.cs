/*
 * Holds the settings for one scheduled task: its name and description, relative executable and
 * work folder locations, parameters, a runtime cap, logon credentials and a list of triggers.
 */
using System;
using System.Collections.Generic;

namespace ALVORIA.CrmDataProvider.InstallFramework.InfoContainer
{
    public class ScheduledTaskInfoContainer
    {
        /// <summary>
        /// Sets the defaults: a generic name and description, a 120-minute runtime cap, and an
        /// empty trigger list, so callers can add triggers without a null check.
        /// </summary>
        public ScheduledTaskInfoContainer()
        {
            TaskName = "Task";
            TaskDescription = "Task to do";
            MaxRuntimeInMinutes = 120;
            TaskTrigger = new List<TaskScheduler.StartableTrigger>();
        }

        public String TaskName { get; set; }

        public String RelativeTaskExecuteableLocation { get; set; }

        public String ParametersForTask { get; set; }

        public String RelativeTaskWorkFolderLocation { get; set; }

        public String TaskDescription { get; set; }

        public Int32 MaxRuntimeInMinutes { get; set; }

        public String TaskUserFullQualifiedLogon { get; set; }

        public String TaskUserPassword { get; set; }

        public List<TaskScheduler.StartableTrigger> TaskTrigger { get; set; }
    }
}
