using OculusTrayTool.My;
using System;
using System.Data.SQLite;
using System.IO;
using System.Windows.Forms;

namespace OculusTrayTool
{
    /// <summary>
    /// The library window; holds the connections to steam.db and icons.db and their local versions.
    /// </summary>
    internal class frmLibrary : Form
    {
        public SQLiteConnection Steamcnn;
        public SQLiteConnection Iconscnn;
        public int LocalDBVersion;
        public int IconsLocalDBVersion;

        public bool OpenSteamDB()
        {
            return OpenDB(ref Steamcnn, "steam.db");
        }

        public bool OpenIconsDB()
        {
            return OpenDB(ref Iconscnn, "icons.db");
        }

        private static bool OpenDB(ref SQLiteConnection cnn, string name)
        {
            try
            {
                // Path.Combine, since native SQLite does not read a backslash as a separator.
                cnn = new SQLiteConnection("Data Source=" + Path.Combine(MyProject.Application.Info.DirectoryPath, name));
                cnn.Open();
                return true;
            }
            catch (Exception ex)
            {
                Log.WriteToLog("Could not open " + name + ": " + ex.Message);
                return false;
            }
        }
    }
}
