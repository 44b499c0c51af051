using System;
using System.IO;

namespace ARSS
{
    /// <summary>
    /// Singleton log. While activated, each line goes to a file named by the day inside
    /// DirectoryName; it is called from the UI, network and camera threads.
    /// </summary>
    public class Logger
    {
        static Logger thisInstance = new Logger();
        public static Logger Instance
        {
            get
            {
                return thisInstance;
            }
        }

        public string DirectoryName { get; set; }
        public bool IsActivated { get; set; }

        private object writeLock = new object();

        private Logger()
        {
            DirectoryName = ".";
            IsActivated = false;
        }

        public void Log(string message)
        {
            if (!IsActivated) return;
            lock (writeLock)
            {
                DateTime now = DateTime.Now;
                Directory.CreateDirectory(DirectoryName);
                File.AppendAllText(Path.Combine(DirectoryName, now.ToString("yyyy-MM-dd") + ".log"),
                    now.ToString("HH:mm:ss.fff") + " " + message + Environment.NewLine);
            }
        }
    }
}
