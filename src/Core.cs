using System;
using System.Data;
using System.IO;
using Bentley.MstnPlatformNET;
using Microsoft.Data.Sqlite;
using milavan.BIMDesign.Model;

namespace milavan.BIMDesign.Core
{
    public class EBDSystem
    {
        public static readonly EBDSystem Instance = new EBDSystem();

        /// <summary>
        /// The template folder of the cell libraries: the setting EBD_DGNLIB_PATH, else the folder
        /// Templates beside the program.
        /// </summary>
        public string DgnlibTempaltePath
        {
            get { return Environment.GetEnvironmentVariable("EBD_DGNLIB_PATH") ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Templates"); }
        }
    }

    /// <summary>The open project, whose database is the SQLite file named by the setting EBD_PROJECT_DB.</summary>
    public class ProjectManager
    {
        public static readonly ProjectManager Instance = new ProjectManager();

        /// <summary>The rail point whose registered file is the design file open in the host, or null.</summary>
        public NavRailPointObject ActiveRailPoint
        {
            get
            {
                DataTable rows = Query("select rail_point_code from nav_file where file_name = @p0", ActiveFileName);
                return rows.Rows.Count == 0 ? null : new NavRailPointObject(rows.Rows[0][0].ToString());
            }
        }

        public string ActiveRailPointCode
        {
            get { return ActiveRailPoint?.Code; }
        }

        /// <summary>The name of the design file open in the host, without its folder.</summary>
        internal static string ActiveFileName
        {
            get { return Path.GetFileName(Session.Instance.GetActiveDgnFile()?.GetFileName() ?? ""); }
        }

        /// <summary>Runs a query on the project database with the values as parameters @p0, @p1, ...</summary>
        internal DataTable Query(string sql, params object[] values)
        {
            using (SqliteConnection connection = new SqliteConnection("Data Source=" + Environment.GetEnvironmentVariable("EBD_PROJECT_DB")))
            using (SqliteCommand command = connection.CreateCommand())
            {
                connection.Open();
                command.CommandText = sql;
                for (int i = 0; i < values.Length; i++)
                {
                    command.Parameters.AddWithValue("@p" + i, values[i]);
                }
                DataTable table = new DataTable();
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    table.Load(reader);
                }
                return table;
            }
        }
    }

    public class EBDEnum
    {
        /// <summary>The file type of a registered design file.</summary>
        public enum CivilTypes
        {
            CC优化与设计文件
        }
    }
}
