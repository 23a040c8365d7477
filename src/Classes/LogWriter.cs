using System;
using System.Configuration;
using System.IO;
using System.Web.Hosting;

namespace FT.BaseUtility
{
    public static class LogWriter
    {
        /// <summary>
        /// Appends a dated line to the module's log of the day, in the folder that web.config's
        /// LogFolder names.
        /// </summary>
        public static void WriteLog(string strPage, string strMethod, string strMessage, string strModule)
        {
            string strFolder = HostingEnvironment.MapPath(ConfigurationManager.AppSettings["LogFolder"]);
            Directory.CreateDirectory(strFolder);
            File.AppendAllText(Path.Combine(strFolder, strModule + DateTime.Now.ToString("yyyyMMdd") + ".log"),
                DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + strPage + " " + strMethod + ": " + strMessage + Environment.NewLine);
        }
    }
}
