/*
 * Turns rows of the project database, fetched through ProjectManager.Query, into plain objects for
 * placement. A rail point finds its registered file for the open design file, station rows are
 * read per rail point, and a tower fills itself from the rows of one set code. Each lookup runs
 * its own query, so nothing is cached between calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using milavan.BIMDesign.Core;

namespace milavan.BIMDesign.Model
{
    public class NavRailPointObject
    {
        public readonly string Code;

        public NavRailPointObject(string code)
        {
            Code = code;
        }

        /// <summary>This rail point's registered file of that type for the open design file, or null.</summary>
        public NavFileObject GetNavFileObjectFromActiveDgnFile(EBDEnum.CivilTypes type)
        {
            // All three must match: the rail point code, the type's enum name as text, and the
            // open file's name without its folder.
            DataTable rows = ProjectManager.Instance.Query(
                "select code from nav_file where rail_point_code = @p0 and civil_type = @p1 and file_name = @p2",
                Code, type.ToString(), ProjectManager.ActiveFileName);
            // Only the first row is used; with no order by, which row comes first among several
            // matches is up to SQLite. No match gives null.
            return rows.Rows.Count == 0 ? null : new NavFileObject { milavanCode = rows.Rows[0][0].ToString() };
        }
    }

    public class NavFileObject
    {
        public string milavanCode;
    }

    /// <summary>A station row of the site table (comm_bstation).</summary>
    public class CCBStationModel
    {
        public string BstationCode, BstationNo, RouteCode, Station, SiteArea, DoorType;
        public double OffsetDistance, AngleWithRoute, Altitude, RelativeAltitude;
        public int DoorSide;

        /// <summary>The station rows of that rail point, in table order.</summary>
        public List<CCBStationModel> GetCCBStationModels(string railPointCode)
        {
            return ProjectManager.Instance.Query("select * from comm_bstation where rail_point_code = @p0", railPointCode)
                .Rows.Cast<DataRow>().Select(r => new CCBStationModel
                {
                    BstationCode = r["bstation_code"].ToString(),
                    BstationNo = r["bstation_no"].ToString(),
                    RouteCode = r["route_code"].ToString(),
                    Station = r["station"].ToString(),
                    OffsetDistance = Convert.ToDouble(r["offset_distance"]),
                    AngleWithRoute = Convert.ToDouble(r["angle_with_route"]),
                    Altitude = Convert.ToDouble(r["altitude"]),
                    RelativeAltitude = Convert.ToDouble(r["relative_altitude"]),
                    SiteArea = r["site_area"].ToString(),
                    DoorSide = Convert.ToInt32(r["door_side"]),
                    DoorType = r["door_type"].ToString()
                }).ToList();
        }
    }

    /// <summary>The tower of an equipment set (comm_tower), placed at its own station on the station's route.</summary>
    public class CCTowerModel
    {
        public string BaseType, TowerType, SiteArea, DoorType, Station;
        public double OffsetDistance, angle_with_route, Altitude, RelativeAltitude;
        public int DoorSide;

        /// <summary>
        /// Zero matching rows leave the defaults: null strings and zero numbers, DoorSide 0
        /// included.
        /// </summary>
        public CCTowerModel(string setCode)
        {
            // Every row overwrites the fields in turn, so with several rows for one set code the
            // last row returned wins.
            foreach (DataRow r in ProjectManager.Instance.Query("select * from comm_tower where set_code = @p0", setCode).Rows)
            {
                BaseType = r["base_type"].ToString();
                TowerType = r["tower_type"].ToString();
                SiteArea = r["site_area"].ToString();
                DoorSide = Convert.ToInt32(r["door_side"]);
                DoorType = r["door_type"].ToString();
                Station = r["station"].ToString();
                OffsetDistance = Convert.ToDouble(r["offset_distance"]);
                angle_with_route = Convert.ToDouble(r["angle_with_route"]);
                Altitude = Convert.ToDouble(r["altitude"]);
                RelativeAltitude = Convert.ToDouble(r["relative_altitude"]);
            }
        }
    }
}
