using System;
using System.IO;
using LogMgr;

namespace Common
{
    /// <summary>
    /// Both static fields are set on first use of the class, which creates the data folder if it is
    /// missing.
    /// </summary>
    public class Common
    {
        // the app's own per-user data folder, which MyList opens as a StorageFolder
        public static string appdataPath = Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Alririo Collection")).FullName;

        // the product's log, the one LaunchUWPService writes
        public static Log _Log = new Log(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "OEM", "Alririo Collection", "log.txt"), false);
    }
}
