/*
 * Tests the version checks for the Steam and icons databases. Version files are written to temp
 * files and passed in as file URLs. Local databases are built as SQLite files with a one-column
 * Ver table in the application directory. Each test checks the version read, that the temporary
 * version file is gone afterwards, and that bad input throws while leaving the connection closed.
 */
using OculusTrayTool;
using OculusTrayTool.My;
using System;
using System.Data;
using System.Data.SQLite;
using System.IO;
using Xunit;

public class DBVersionTests
{
    /// <summary>
    /// The database and version files live in this shared directory, so the tests overwrite the
    /// same files there.
    /// </summary>
    private static readonly string Dir = MyProject.Application.Info.DirectoryPath;

    public DBVersionTests()
    {
        MyProject.Forms.FrmMain.dbg = true;
    }

    private static string VersionFileUrl(string text)
    {
        string path = Path.GetTempFileName();
        File.WriteAllText(path, text);
        // The absolute URI of a local path is a file: URL, so the version file is read from disk
        // instead of the network.
        return new Uri(path).AbsoluteUri;
    }

    private static void MakeDB(string name, int? version)
    {
        // Deleting first makes the table go into a fresh file; File.Delete does not throw when the
        // file is absent.
        File.Delete(Path.Combine(Dir, name));
        using (var cnn = new SQLiteConnection("Data Source=" + Path.Combine(Dir, name)))
        {
            cnn.Open();
            new SQLiteCommand("CREATE TABLE Ver (Version INTEGER)", cnn).ExecuteNonQuery();
            // A null version leaves Ver empty, which the icons test uses to expect 0.
            if (version.HasValue)
            {
                var cmd = new SQLiteCommand("INSERT INTO Ver VALUES (@v)", cnn);
                cmd.Parameters.AddWithValue("@v", version.Value);
                cmd.ExecuteNonQuery();
            }
        }
    }

    [Fact]
    public void SteamVersionOffered()
    {
        // Only the Version line sets DropboxDBVersion to 5; the name and size lines do not.
        GetSteamDBVersion.GetVersionFile(VersionFileUrl("name = steam\nVersion = 5\nsize = 300\n"));
        Assert.Equal(5, GetSteamDBVersion.DropboxDBVersion);
        Assert.False(File.Exists(Dir + "\\dbversion.txt"));

        // A version line with no "=" fails, and the file is still closed and removed.
        Assert.Throws<IndexOutOfRangeException>(() => GetSteamDBVersion.GetVersionFile(VersionFileUrl("version 6\n")));
        Assert.False(File.Exists(Dir + "\\dbversion.txt"));
    }

    [Fact]
    public void LocalSteamDB()
    {
        MakeDB("steam.db", 12);
        Assert.True(GetSteamDBVersion.CheckSteamDB());
        Assert.Equal(12, MyProject.Forms.frmLibrary.LocalDBVersion);

        // A steam.db that is not a database fails the query, and the connection is still closed.
        File.WriteAllText(Path.Combine(Dir, "steam.db"), "not a database");
        Assert.Throws<SQLiteException>(() => GetSteamDBVersion.CheckSteamDB());
        Assert.Equal(ConnectionState.Closed, MyProject.Forms.frmLibrary.Steamcnn.State);

        // An empty file makes the check return false instead of throwing.
        File.WriteAllBytes(Path.Combine(Dir, "steam.db"), new byte[0]);
        Assert.False(GetSteamDBVersion.CheckSteamDB());
    }

    [Fact]
    public void IconsVersionOfferedLastLineWins()
    {
        // Both lines match whatever their case, and the later value 9 replaces 2.
        GetIconsDBVersion.GetVersionFile(VersionFileUrl("version = 2\nVERSION = 9\n"));
        Assert.Equal(9, GetIconsDBVersion.IconsDropboxDBVersion);

        // A non-numeric version fails its conversion, and iconsdbversion.txt is still removed.
        Assert.ThrowsAny<InvalidCastException>(() => GetIconsDBVersion.GetVersionFile(VersionFileUrl("version = x\n")));
        Assert.False(File.Exists(Dir + "\\iconsdbversion.txt"));
    }

    [Fact]
    public void LocalIconsDB()
    {
        MakeDB("icons.db", 7);
        Assert.True(GetIconsDBVersion.CheckIconDB());
        Assert.Equal(7, MyProject.Forms.frmLibrary.IconsLocalDBVersion);

        // An empty Ver table gives 0.
        MakeDB("icons.db", null);
        Assert.True(GetIconsDBVersion.CheckIconDB());
        Assert.Equal(0, MyProject.Forms.frmLibrary.IconsLocalDBVersion);

        File.WriteAllText(Path.Combine(Dir, "icons.db"), "not a database");
        Assert.Throws<SQLiteException>(() => GetIconsDBVersion.CheckIconDB());
        Assert.Equal(ConnectionState.Closed, MyProject.Forms.frmLibrary.Iconscnn.State);

        // With no icons.db at all, the check returns false.
        File.Delete(Path.Combine(Dir, "icons.db"));
        Assert.False(GetIconsDBVersion.CheckIconDB());
    }
}
