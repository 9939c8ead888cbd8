/*
 * On load, reads the Debug setting into dbg, then checks the local Steam and icons databases and
 * reads each offered version file from its configured URL. A version file that cannot be read is
 * logged, and loading goes on.
 */
using System;
using System.Configuration;
using System.Windows.Forms;

namespace OculusTrayTool
{
    /// <summary>
    /// The main window; on load it checks the local databases and the versions offered for download.
    /// </summary>
    internal class FrmMain : Form
    {
        public bool dbg;

        public FrmMain()
        {
            // TryParse leaves dbg false when the Debug setting is missing or is not a valid bool.
            bool.TryParse(ConfigurationManager.AppSettings["Debug"], out dbg);
            Load += FrmMain_Load;
        }

        private void FrmMain_Load(object sender, EventArgs e)
        {
            // The local check sits outside the try, so an exception from it is not caught here and
            // every later step in this handler is skipped.
            GetSteamDBVersion.CheckSteamDB();
            try
            {
                GetSteamDBVersion.GetVersionFile(ConfigurationManager.AppSettings["SteamDBVersionUrl"]);
            }
            catch (Exception ex)
            {
                Log.WriteToLog("Steam DB version file not read: " + ex.Message);
            }
            GetIconsDBVersion.CheckIconDB();
            try
            {
                GetIconsDBVersion.GetVersionFile(ConfigurationManager.AppSettings["IconsDBVersionUrl"]);
            }
            catch (Exception ex)
            {
                Log.WriteToLog("Icons DB version file not read: " + ex.Message);
            }
        }
    }
}
