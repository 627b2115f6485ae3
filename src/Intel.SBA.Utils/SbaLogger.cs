using System;
using System.IO;

namespace Intel.SBA.Utils
{
    /// <summary>
    /// The product's log: one file per application under the common application data folder.
    /// </summary>
    public class SbaLogger
    {
        /// <summary>
        /// Created when the type is first used. The constructor names the log after the app domain,
        /// for example "Wizard.exe" gives Wizard.log.
        /// </summary>
        private static readonly SbaLogger _instance = new SbaLogger();
        private readonly object _sync = new object();
        private string _logFile;

        public static SbaLogger Instance
        {
            get { return _instance; }
        }

        private SbaLogger()
        {
            Init(AppDomain.CurrentDomain.FriendlyName);
        }

        public string LogFile
        {
            get { return _logFile; }
        }

        public void Init(string applicationName)
        {
            // The folder is <common application data>\Intel\SBA\Logs. Init can be called again to
            // point later writes at another file.
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Intel", "SBA", "Logs");
            // Only the extension is dropped, so "Setup.exe" becomes Setup.log and a name without
            // an extension gets ".log" added.
            _logFile = Path.Combine(folder, Path.GetFileNameWithoutExtension(applicationName) + ".log");
        }

        public void Error(string message)
        {
            Write("ERROR", message);
        }

        public void Error(Exception exception)
        {
            Write("ERROR", exception.ToString());
        }

        public void Error(Exception exception, string message)
        {
            Write("ERROR", message + Environment.NewLine + exception);
        }

        public void Warning(string message)
        {
            Write("WARNING", message);
        }

        public void Warning(Exception exception)
        {
            Write("WARNING", exception.ToString());
        }

        public void Info(string message)
        {
            Write("INFO", message);
        }

        public void Info(Exception exception)
        {
            Write("INFO", exception.ToString());
        }

        public void Verbose(string message)
        {
            Write("VERBOSE", message);
        }

        public void Verbose(Exception exception)
        {
            Write("VERBOSE", exception.ToString());
        }

        public void SupportInfo(string message)
        {
            Write("SUPPORT", message);
        }

        private void Write(string level, string message)
        {
            // The lock orders writes only within this process. Other processes writing the same
            // file are not covered by it.
            lock (_sync)
            {
                // The folder is created on every write, so logging resumes if it was deleted. IO
                // and access errors are swallowed so logging never throws into the caller.
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(_logFile));
                    // Each line looks like "<'u' timestamp> WARNING text", using the local time.
                    File.AppendAllText(_logFile, string.Format("{0:u} {1} {2}{3}", DateTime.Now, level, message, Environment.NewLine));
                }
                catch (IOException)
                {
                }
                catch (UnauthorizedAccessException)
                {
                }
            }
        }
    }
}
