/*
 * Downloads a version text file from a caller-supplied URL into the application folder, parses an
 * integer version from it into a static field, then deletes the download. CheckIconDB handles the
 * local side: it accepts icons.db only if the file exists and is non-empty, opens it through the
 * library form, reads its version with GetDBVersion into that form's IconsLocalDBVersion, and
 * closes the connection. Comparing the remote and local numbers is left to callers.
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
    
    internal sealed class GetIconsDBVersion
    {
        /// <summary>
        /// One static client is shared by every call to GetVersionFile.
        /// </summary>
        private static WebClient client = new WebClient();

        /// <summary>
        /// Keeps its previous value (0 at start) when the downloaded file has no line containing
        /// "version".
        /// </summary>
        public static int IconsDropboxDBVersion;

        public static void GetVersionFile(string url)
        {
            string Dest = MyProject.Application.Info.DirectoryPath + "\\iconsdbversion.txt";
            client.DownloadFile(new Uri(url), Dest);
            var file = new StreamReader(Dest);
            try
            {
                // Every line containing "version" in any letter case overwrites the field, so the
                // last such line wins; "Version = 12" splits at "=" into "Version " and " 12",
                // which trims and converts to 12.
                while (file.Peek() != -1)
                {
                    string line = file.ReadLine();
                    if (line.ToLower().Contains("version"))
                    {
                        string[] tokens = Strings.Split(line, "=", -1, CompareMethod.Binary);
                        IconsDropboxDBVersion = Conversions.ToInteger(tokens[1].Trim());
                        if (MyProject.Forms.FrmMain.dbg) Log.WriteToLog("Icons DB version available: " + Conversions.ToString(IconsDropboxDBVersion));
                    }
                }
            }
            finally
            {
                // The reader is closed before deleting so the file is no longer held open, and the
                // finally block removes the download even when parsing throws.
                file.Close();
                File.Delete(Dest);
            }
        }

        public static bool CheckIconDB()
        {
            bool retVal = false;

            if (File.Exists(MyProject.Application.Info.DirectoryPath + "\\icons.db"))
            {
                var file = new FileInfo(MyProject.Application.Info.DirectoryPath + "\\icons.db");
                long length = file.Length;

                // A zero-length file counts as bad, just like a missing one.
                if (length > 0L)
                {
                    if (MyProject.Forms.FrmMain.dbg) Log.WriteToLog("icons.db looks OK at " + Conversions.ToString(length) + " bytes");

                    // If opening fails, the method still returns true and IconsLocalDBVersion
                    // keeps whatever value it had.
                    if (MyProject.Forms.frmLibrary.OpenIconsDB())
                    {
                        try
                        {
                            MyProject.Forms.frmLibrary.IconsLocalDBVersion = GetDBVersion(MyProject.Forms.frmLibrary.Iconscnn);

                            if (MyProject.Forms.FrmMain.dbg) Log.WriteToLog("Local Icons DB version is " + Conversions.ToString(MyProject.Forms.frmLibrary.IconsLocalDBVersion));
                        }
                        finally
                        {
                            MyProject.Forms.frmLibrary.Iconscnn.Close();
                        }
						
						// Runs after the connection is closed so that finalizers of leftover
						// SQLite objects run now rather than later.
						GC.Collect();
                        GC.WaitForPendingFinalizers();
                    }
                    retVal = true;
                }
                else
                {
                    retVal = false;
                    Log.WriteToLog("icons.db is Not OK, size is 0 KB");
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

            // Reads only the first column of the first row of Ver and returns 0 when the table is
            // empty; the caller must pass an open connection and close it afterwards.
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
