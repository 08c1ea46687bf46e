using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Bentley.DgnPlatformNET.Elements;
using Bentley.GeometryNET;
using Bentley.MstnPlatformNET;
using Microsoft.Data.Sqlite;
using milavan.BIMDesign.Communication;
using Xunit;

// Each test makes a project database from the shipped schema and the example's sample rows, with
// its own changes, opens the example's design file and sends the key-in to its handler.
public class PlaceCCBStationTests
{
    private static List<Element> Placed => Session.Instance.GetActiveDgnModel().Elements;

    private static string Run(string sql = "", params object[] values)
    {
        string dir = AppDomain.CurrentDomain.BaseDirectory;
        string db = Path.GetTempFileName();
        using (SqliteConnection connection = new SqliteConnection("Data Source=" + db))
        using (SqliteCommand command = connection.CreateCommand())
        {
            connection.Open();
            command.CommandText = File.ReadAllText(Path.Combine(dir, "schema.sql")) + File.ReadAllText(Path.Combine(dir, "sample.sql")) + sql;
            for (int i = 0; i < values.Length; i++)
            {
                command.Parameters.AddWithValue("@p" + i, values[i]);
            }
            command.ExecuteNonQuery();
        }
        Environment.SetEnvironmentVariable("EBD_PROJECT_DB", db);
        Session.Instance.OpenDesignFile(Path.Combine(dir, "sample.dgn"));
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        KeyinCommands.PlaceCCBStation("");
        return output.ToString();
    }

    private static void Near(double[] expected, params double[] actual)
    {
        Assert.Equal(expected.Length, actual.Length);
        for (int i = 0; i < expected.Length; i++)
        {
            Assert.Equal(expected[i], actual[i], 6);
        }
    }

    private static void At(DPoint3d point, double x, double y, double z)
    {
        Near(new[] { x, y, z }, point.X, point.Y, point.Z);
    }

    /// <summary>The plan extent of the walls: min X, min Y, max X, max Y.</summary>
    private static double[] WallExtent()
    {
        List<DPoint3d> points = Placed.Where(e => e.Level == "变电所围墙").SelectMany(e => e.Points.Concat(e.Parts.SelectMany(p => p.Points))).ToList();
        return new[] { points.Min(p => p.X), points.Min(p => p.Y), points.Max(p => p.X), points.Max(p => p.Y) };
    }

    // The route Z at K0+100 is 101: a relative altitude of 0.3 gives 101.3, an absolute one is kept.
    [Theory]
    [InlineData(9999, 101.3)]
    [InlineData(50, 50)]
    public void PlainStationStandsAtItsStationOffsetAndAltitude(double altitude, double z)
    {
        Run("update comm_bstation set altitude = @p0 where bstation_code = 'B01';", altitude);
        Element door = Placed[0];
        Assert.Equal("门", door.Name);
        At(door.Origin, 100, -5, z);
        Assert.Equal(Math.PI / 2, door.Rotation, 6);
    }

    // Offset 5 with site "20/10" puts the corner 15 right of the route; offset -5 puts it 5 left.
    [Theory]
    [InlineData(5, -15)]
    [InlineData(-5, 5)]
    public void FencedStationPlacesItsEquipmentAndSiteAsOneGroup(double offset, double cornerY)
    {
        Run("update comm_bstation set offset_distance = @p0 where bstation_code = 'B02'; delete from comm_bstation_set where set_code = 'T01';", offset);
        Element baseCell = Placed[1], cabinet = Placed[2];
        At(baseCell.Origin, 305, cornerY + 5, 103);
        Assert.Equal(Math.PI / 2, baseCell.Rotation, 6);
        Assert.Equal(new Dictionary<string, string> { { "Code", "S01-JC" }, { "Name", "机柜1-JC" }, { "Angle", "0" } }, baseCell.ItemType);
        Assert.Equal("S01", cabinet.ItemType["Code"]);
        Near(new[] { 299.88, cornerY - 0.12, 320.12, cornerY + 10.12 }, WallExtent());
        Assert.Equal(4, Placed.Count(e => e.Level == "变电所围墙"));
        Assert.Single(Placed, e => e.Level == "变电所场地");
        Element wire = Placed.Single(e => e.Name == "glcs");
        Assert.Equal(284, wire.Parts.Count);
        Assert.All(wire.Parts.SelectMany(p => p.Points), p => Assert.Equal(106, p.Z, 6));
    }

    // A negative offset is used as given; a positive one is widened by the site width 12. The
    // station's own site is left out (door side 0) so that only the tower's walls stand.
    [Theory]
    [InlineData(-20, 20)]
    [InlineData(20, -32)]
    public void TowerStandsAtItsOwnStationWithItsSiteCentred(double offset, double y)
    {
        Run("update comm_tower set offset_distance = @p0; update comm_bstation set door_side = 0;", offset);
        At(Placed.Single(e => e.Name == "铁塔").Origin, 500, y, 105);
        At(Placed.First(e => e.Name == "基础").Origin, 500, y, 105);
        At(Placed.Last(e => e.Name == "门").Origin, 504, y - 6, 105);
        Near(new[] { 493.88, y - 6.12, 506.12, y + 6.12 }, WallExtent());
    }

    [Fact]
    public void TowerRowOfAHouseIsSkipped()
    {
        Run("update comm_bstation_set set set_model = '通信房屋' where set_code = 'T01';");
        Assert.DoesNotContain(Placed, e => e.Origin.X > 400);
        Assert.Contains(Placed, e => e.Name == "机柜");
    }

    // With site "20/20" the corner lies 25 right of K0+300; the gate centre is 10 along its side.
    [Theory]
    [InlineData(1, 300, -15)]
    [InlineData(2, 310, -5)]
    [InlineData(3, 320, -15)]
    [InlineData(4, 310, -25)]
    public void GateStandsOnItsDoorSide(int side, double x, double y)
    {
        Run("update comm_bstation set site_area = '20/20', door_side = @p0 where bstation_code = 'B02'; delete from comm_bstation_set where set_code = 'T01';", side);
        List<DPoint3d> gate = Placed.Single(e => e.Kind == "solid" && e.Level == null).Points;
        Assert.Equal(x, (gate.Min(p => p.X) + gate.Max(p => p.X)) / 2, 6);
        Assert.Equal(y, (gate.Min(p => p.Y) + gate.Max(p => p.Y)) / 2, 6);
    }

    [Fact]
    public void DoorSideZeroBuildsNoSite()
    {
        Run("update comm_bstation set door_side = 0 where bstation_code = 'B02'; delete from comm_bstation_set where set_code = 'T01';");
        Assert.Equal(new[] { "门", "基础", "机柜", "glcs" }, Placed.Select(e => e.Name));
        Assert.Empty(Placed[3].Parts);
    }

    [Fact]
    public void StationsWithoutRouteOrAlignmentAreSkippedAndTheViewIsFittedAtTheEnd()
    {
        string output = Run("insert into route values ('R02', '支线');"
            + "insert into comm_bstation (bstation_code, bstation_no, rail_point_code, route_code, station, door_type) values"
            + "('B03', '基站3', 'RP01', 'R09', 'K0+700', '基站.dgnlib\\门'), ('B04', '基站4', 'RP01', 'R02', 'K0+800', '基站.dgnlib\\门');");
        Assert.Equal(new[] { "info: 正在生成基站…… 0/4", "info: 基站1 1/4", "info: 基站2 2/4", "info: progress end", "keyin: EBDCmd FitAllView" },
            output.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries));
        Assert.DoesNotContain(Placed, e => e.Origin.X > 600);
    }

    // The open file is not registered; it is registered as another type; its registration has no code.
    [Theory]
    [InlineData("update nav_file set file_name = 'other.dgn';")]
    [InlineData("update nav_file set civil_type = '';")]
    [InlineData("update nav_file set code = '';")]
    public void NothingIsPlacedWithoutActiveRailPointOrDesignFileCode(string sql)
    {
        Assert.Equal("", Run(sql));
        Assert.Empty(Placed);
    }

    [Fact]
    public void FailureIsShownAndWhatWasPlacedStays()
    {
        string output = Run("drop table comm_tower;");
        Assert.Contains("error: 创建通信基站模型失败: SQLite Error 1: 'no such table: comm_tower'.", output);
        Assert.DoesNotContain("FitAllView", output);
        Assert.Equal("门", Placed.Single().Name);
    }
}
