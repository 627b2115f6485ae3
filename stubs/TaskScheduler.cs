// Stand-in for the Windows Task Scheduler service and its COM type library (namespace TaskScheduler,
// taskschd.dll): only the members the product calls. Tasks are kept as their XML definition in
// files under $SBA_STUB_STATE/Tasks (default: <temp>/sba-stubs/Tasks), one file per task path, as
// Windows keeps them under System32\Tasks. Compiled into 013 (Intel.SBA.ServiceManager.Common).
using System;
using System.IO;
using System.Xml;

namespace TaskScheduler
{
    public enum _TASK_LOGON_TYPE
    {
        TASK_LOGON_GROUP = 4,
        TASK_LOGON_SERVICE_ACCOUNT = 5
    }

    public enum _TASK_RUNLEVEL
    {
        TASK_RUNLEVEL_LUA = 0,
        TASK_RUNLEVEL_HIGHEST = 1
    }

    public enum _TASK_INSTANCES_POLICY
    {
        TASK_INSTANCES_PARALLEL = 0
    }

    public interface ITaskFolder
    {
        void RegisterTask(string path, string xmlText, int flags, object userId, object password, _TASK_LOGON_TYPE logonType, object sddl);

        void DeleteTask(string name, int flags);
    }

    public class TaskSchedulerClass
    {
        private string _root;

        /// <summary>
        /// Ignores every argument and connects to nothing, whereas Task Scheduler's Connect reaches
        /// the named computer with the given account.
        /// </summary>
        public void Connect(object serverName, object user, object domain, object password)
        {
            _root = Path.Combine(Environment.GetEnvironmentVariable("SBA_STUB_STATE") ?? Path.Combine(Path.GetTempPath(), "sba-stubs"), "Tasks");
            Directory.CreateDirectory(_root);
        }

        public ITaskFolder GetFolder(string path)
        {
            if (_root == null)
            {
                throw new InvalidOperationException("Not connected");
            }
            return new Folder(Path.Combine(_root, path.Trim('\\').Replace('\\', Path.DirectorySeparatorChar)));
        }

        private class Folder : ITaskFolder
        {
            private readonly string _path;

            public Folder(string path)
            {
                _path = path;
            }

            /// <summary>
            /// Ignores the flags, account, password, logon type and descriptor, and returns
            /// nothing, whereas Task Scheduler's RegisterTask applies them and returns the
            /// registered task.
            /// </summary>
            public void RegisterTask(string path, string xmlText, int flags, object userId, object password, _TASK_LOGON_TYPE logonType, object sddl)
            {
                new XmlDocument().LoadXml(xmlText);
                string file = TaskFile(path);
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.WriteAllText(file, xmlText);
            }

            public void DeleteTask(string name, int flags)
            {
                string file = TaskFile(name);
                if (!File.Exists(file))
                {
                    throw new FileNotFoundException("The task does not exist", name);
                }
                File.Delete(file);
            }

            private string TaskFile(string path)
            {
                return Path.Combine(_path, path.Trim('\\').Replace('\\', Path.DirectorySeparatorChar));
            }
        }
    }
}
