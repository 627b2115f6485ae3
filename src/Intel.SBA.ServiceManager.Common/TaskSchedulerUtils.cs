/*
 * Turns a TaskDataBase into a Task Scheduler 1.2 XML definition, then registers or deletes it
 * through the scheduler's COM interface. Each call connects to the local scheduler anew and opens
 * the root folder. The task is addressed by a path built from ProductName and TaskName, so both
 * must be the same when scheduling and unscheduling. No state is kept between calls.
 */
using System;
using System.Globalization;
using System.Security;
using Intel.SBA.Utils;
using TaskScheduler;

namespace Intel.SBA.ServiceManager.Common
{
    /// <summary>A scheduled task of the product, run every TaskFrequencyInDays days.</summary>
    public class TaskDataBase
    {
        public string ProductName { get; set; }
        public string TaskName { get; set; }
        public string ActionPath { get; set; }
        public string Arguments { get; set; }
        public string UserId { get; set; }
        /// <summary>
        /// Also decides whether UserId is written into the XML as a group or as a user principal.
        /// </summary>
        public _TASK_LOGON_TYPE LogonType { get; set; }
        public _TASK_RUNLEVEL TaskRunLevel { get; set; }
        public _TASK_INSTANCES_POLICY TaskInstancesPolicy { get; set; }
        /// <summary>
        /// Becomes the DaysInterval of the daily calendar trigger.
        /// </summary>
        public int TaskFrequencyInDays { get; set; }
        /// <summary>
        /// Added to the moment of registration to give the trigger's start boundary.
        /// </summary>
        public int FirstRunDelayDays { get; set; }
    }

    /// <summary>
    /// Registers and removes the product's tasks with the Task Scheduler, in a folder named after
    /// the product. Failures are logged, not thrown.
    /// </summary>
    public static class TaskSchedulerUtils
    {
        /// <summary>
        /// 6 is the create-or-update registration flag, so scheduling an existing task replaces its
        /// definition.
        /// </summary>
        private const int TaskCreateOrUpdate = 6;

        public static void ScheduleTask(TaskDataBase task)
        {
            try
            {
                // Only the user and logon type are passed, and no password.
                RootFolder().RegisterTask(TaskPath(task), TaskXml(task), TaskCreateOrUpdate, task.UserId, null, task.LogonType, null);
            }
            catch (Exception e)
            {
                SbaLogger.Instance.Error(e, "Failed to schedule the task " + task.TaskName);
            }
        }

        public static void UnscheduleTask(TaskDataBase task)
        {
            try
            {
                RootFolder().DeleteTask(TaskPath(task), 0);
            }
            catch (Exception e)
            {
                // Any failure lands here, such as a task that does not exist, and is logged only
                // at verbose level.
                SbaLogger.Instance.Verbose("The task " + task.TaskName + " was not removed: " + e.Message);
            }
        }

        private static ITaskFolder RootFolder()
        {
            var service = new TaskSchedulerClass();
            // Null arguments connect to the local computer as the current user.
            service.Connect(null, null, null, null);
            return service.GetFolder("\\");
        }

        private static string TaskPath(TaskDataBase task)
        {
            // For example, ProductName "P" and TaskName "T" give the path \P\T under the root
            // folder.
            return "\\" + task.ProductName + "\\" + task.TaskName;
        }

        private static string TaskXml(TaskDataBase task)
        {
            // A group logon type writes the account as GroupId, and any other type writes it as
            // UserId.
            bool group = task.LogonType == _TASK_LOGON_TYPE.TASK_LOGON_GROUP;
            // Every value taken from the task is XML-escaped. The start boundary is the current
            // local time plus FirstRunDelayDays, written in sortable format without a time zone.
            // Only the highest run level maps to HighestAvailable, and only the parallel policy
            // maps to Parallel; every other value becomes LeastPrivilege or IgnoreNew. Arguments
            // is left out when null.
            return "<?xml version=\"1.0\" encoding=\"UTF-16\"?>" +
                   "<Task version=\"1.2\" xmlns=\"http://schemas.microsoft.com/windows/2004/02/mit/task\">" +
                   "<RegistrationInfo><Author>" + SecurityElement.Escape(task.ProductName) + "</Author></RegistrationInfo>" +
                   "<Triggers><CalendarTrigger><StartBoundary>" + DateTime.Now.AddDays(task.FirstRunDelayDays).ToString("s", CultureInfo.InvariantCulture) + "</StartBoundary>" +
                   "<ScheduleByDay><DaysInterval>" + task.TaskFrequencyInDays + "</DaysInterval></ScheduleByDay></CalendarTrigger></Triggers>" +
                   "<Principals><Principal id=\"Author\">" + (group ? "<GroupId>" : "<UserId>") + SecurityElement.Escape(task.UserId) + (group ? "</GroupId>" : "</UserId>") +
                   "<RunLevel>" + (task.TaskRunLevel == _TASK_RUNLEVEL.TASK_RUNLEVEL_HIGHEST ? "HighestAvailable" : "LeastPrivilege") + "</RunLevel></Principal></Principals>" +
                   "<Settings><MultipleInstancesPolicy>" + (task.TaskInstancesPolicy == _TASK_INSTANCES_POLICY.TASK_INSTANCES_PARALLEL ? "Parallel" : "IgnoreNew") + "</MultipleInstancesPolicy></Settings>" +
                   "<Actions Context=\"Author\"><Exec><Command>" + SecurityElement.Escape(task.ActionPath) + "</Command>" +
                   (task.Arguments == null ? string.Empty : "<Arguments>" + SecurityElement.Escape(task.Arguments) + "</Arguments>") + "</Exec></Actions></Task>";
        }
    }
}
