using OculusTrayTool.My;
using System;
using System.IO;

namespace OculusTrayTool
{
    /// <summary>
    /// Appends time-stamped lines to log.txt next to the executable.
    /// </summary>
    internal sealed class Log
    {
        public static void WriteToLog(string text)
        {
            string Dest = MyProject.Application.Info.DirectoryPath + "\\log.txt";
            File.AppendAllText(Dest, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + text + Environment.NewLine);
        }
    }
}
