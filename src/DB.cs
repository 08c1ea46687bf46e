using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using milavan.BIMDesign.Core;

namespace milavan.BIMDesign.DB
{
    /// <summary>An equipment set row of a station; x or y 9999 marks a tower.</summary>
    public class comm_bstation_set
    {
        public string bstation_code, set_code, set_no, set_base, set_model;
        public double? x, y;
        public double rotation;

        /// <summary>The rows that meet strWhere, a condition in SQL, or all rows when it is empty.</summary>
        public DataTable GetList(string strWhere)
        {
            return ProjectManager.Instance.Query("select * from comm_bstation_set" + (string.IsNullOrEmpty(strWhere) ? "" : " where " + strWhere));
        }

        public static List<comm_bstation_set> GetList(DataTable rows)
        {
            return rows.Rows.Cast<DataRow>().Select(r => new comm_bstation_set
            {
                bstation_code = r["bstation_code"].ToString(),
                set_code = r["set_code"].ToString(),
                set_no = r["set_no"].ToString(),
                set_base = r["set_base"].ToString(),
                set_model = r["set_model"].ToString(),
                x = r["x"] as double?,
                y = r["y"] as double?,
                rotation = Convert.ToDouble(r["rotation"])
            }).ToList();
        }
    }

    public class route
    {
        public string route_name;

        public bool Exists(string route_code)
        {
            return ProjectManager.Instance.Query("select route_name from route where route_code = @p0", route_code).Rows.Count > 0;
        }

        /// <summary>Fills this route from the row of that code.</summary>
        public void GetModel(string route_code)
        {
            route_name = ProjectManager.Instance.Query("select route_name from route where route_code = @p0", route_code).Rows[0][0].ToString();
        }
    }
}
