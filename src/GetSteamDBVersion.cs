/*
 * Fetches the published version number for the Steam database and reads the local one for
 * comparison. GetVersionFile downloads a text file to dbversion.txt, takes the integer after "="
 * on matching lines into DropboxDBVersion, and always deletes the file. CheckSteamDB verifies
 * steam.db exists and has content, opens it through the library form's Steamcnn, stores the result
 * of GetDBVersion in that form's LocalDBVersion, then closes the connection.
 */
using Microsoft.VisualBasic.CompilerServices;
using Microsoft.VisualBasic;
using OculusTrayTool.My;
using System;
using System.IO;
using System.Net;
using System.Data.SQLite;

namespace OculusTrayTool
{
    internal sealed class GetSteamDBVersion
    {
        /// <summary>
        /// Static client reused for every download made by this class.
        /// </summary>
        private static WebClient client = new WebClient();

        /// <summary>
        /// Left unchanged if no line in the downloaded file mentions "version".
        /// </summary>
        public static int DropboxDBVersion;

        public static void GetVersionFile(string url)
        {
            string Dest = MyProject.Application.Info.DirectoryPath + "\\dbversion.txt";
            client.DownloadFile(new Uri(url), Dest);
            var file = new StreamReader(Dest);
            try
            {
                while (file.Peek() != -1)
                {
                    string line = file.ReadLine();
                    // Matching ignores letter case and later matches replace earlier ones;
                    // "version=5" yields tokens "version" and "5", giving 5.
                    if (line.ToLower().Contains("version"))
                    {
                        string[] tokens = Strings.Split(line, "=", -1, CompareMethod.Binary);
                        DropboxDBVersion = Conversions.ToInteger(tokens[1].Trim());
                        if (MyProject.Forms.FrmMain.dbg) Log.WriteToLog("Steam DB version available: " + Conversions.ToString(DropboxDBVersion));
                    }
                }
            }
            finally
            {
                // Closing first releases the file so the delete can succeed; both run whether or
                // not parsing succeeds.
                file.Close();
                File.Delete(Dest);
            }
        }

        public static bool CheckSteamDB()
        {
            bool retVal = false;

            if (File.Exists(MyProject.Application.Info.DirectoryPath + "\\steam.db"))
            {
                var file = new FileInfo(MyProject.Application.Info.DirectoryPath + "\\steam.db");
                long length = file.Length;

                // Empty files are rejected with a log entry and a false result, the same result as
                // a missing file.
                if (length > 0L)
                {
                    if (MyProject.Forms.FrmMain.dbg) Log.WriteToLog("steam.db looks OK at " + Conversions.ToString(length) + " bytes");

                    // A failed open still leads to a true return, with LocalDBVersion left as it
                    // was.
                    if (MyProject.Forms.frmLibrary.OpenSteamDB())
                    {
                        try
                        {
                            MyProject.Forms.frmLibrary.LocalDBVersion = GetDBVersion(MyProject.Forms.frmLibrary.Steamcnn);
                            if (MyProject.Forms.FrmMain.dbg) Log.WriteToLog("Local Steam DB version is " + Conversions.ToString(MyProject.Forms.frmLibrary.LocalDBVersion));
                        }
                        finally
                        {
                            MyProject.Forms.frmLibrary.Steamcnn.Close();
                        }

						// Forces a collection and waits for finalizers after the close, so
						// leftover SQLite objects are finalized immediately.
						GC.Collect();
                        GC.WaitForPendingFinalizers();
                    }
                    retVal = true;
                }
                else
                {
                    retVal = false;
                    Log.WriteToLog("steam.db is Not OK, size is 0 KB");
                }
            }
            else
            {

                retVal = false;

            }

            return retVal;
        }

        public static int GetDBVersion(SQLiteConnection sqConnection)
        {
            int retVal = 0;

            // The loop stops after one row, so only the first column of the first row counts; with
            // no rows the result is 0. The connection's open and close stay with the caller.
            using (var sqCommand = new SQLiteCommand("SELECT * From Ver", sqConnection))
            {
                using (SQLiteDataReader sqReader = sqCommand.ExecuteReader())
                {

                    if (sqReader.HasRows)

                        while (sqReader.Read())
                        {
                            retVal = Conversions.ToInteger(sqReader[0]);
                            break;
                        }
                }
            }

            return retVal;
        }
    }
}
