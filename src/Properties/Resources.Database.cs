/*
 * Produces the bytes of an empty master database each time the property is read. It reads the
 * embedded DDL script, runs it against a new temporary SQLite file, returns that file's contents
 * and then deletes the file.
 */
using System.Data.SQLite;
using System.IO;

namespace Zalnodor.Properties
{
    internal partial class Resources
    {
        /// <summary>
        /// 空のマスターDB (埋め込みの DDL zalnodor_db.sql から作ったファイルの中身)
        /// </summary>
        internal static byte[] empty_zalnodor_db
        {
            get
            {
                string ddl;
                using (Stream stream = typeof(Resources).Assembly.GetManifestResourceStream("Zalnodor.Music.Database.zalnodor_db.sql"))
                using (StreamReader reader = new StreamReader(stream))
                    ddl = reader.ReadToEnd();

                // GetTempFileName creates a zero-length file, which SQLite opens as a new empty
                // database.
                string path = Path.GetTempFileName();
                try
                {
                    using (SQLiteConnection cn = new SQLiteConnection(string.Format("data source={0}", path)))
                    {
                        cn.Open();
                        using (SQLiteCommand cmd = cn.CreateCommand())
                        {
                            cmd.CommandText = ddl;
                            // Runs the whole DDL script through one command.
                            cmd.ExecuteNonQuery();
                        }
                    }
                    // The file is read only after the connection's using block has closed it, so
                    // the returned bytes reflect the executed script.
                    return System.IO.File.ReadAllBytes(path);
                }
                finally
                {
                    // The temporary file is deleted even when the script or the read throws.
                    System.IO.File.Delete(path);
                }
            }
        }
    }
}
