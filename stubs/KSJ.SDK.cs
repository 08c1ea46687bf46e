// Small working replacement for the SDK that wraps the CAD host (KSJ.SDK.*): the command base,
// element, cell, level, key-in and progress utilities, and the alignment tools, with the members
// the plug-in calls. It works on the host stand-in in Bentley.cs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Bentley.CifNET.GeometryModel;
using Bentley.DgnPlatformNET;
using Bentley.DgnPlatformNET.Elements;
using Bentley.GeometryNET;
using Bentley.MstnPlatformNET;

namespace KSJ.SDK.Command
{
    public static class KSJCommand
    {
        public abstract class KSJGeometryCommand
        {
            protected KSJGeometryCommand(string name)
            {
            }

            protected abstract string KeyIn { get; }
            protected abstract void OnBeforeRestartCommand();
            protected abstract void OnExit();
            protected abstract void ProcessInstallParams(string unparsedParams);
            protected abstract void MoveToNextState();
            protected abstract bool OnInstall();

            /// <summary>The active model of the host.</summary>
            protected DgnModel Model => Session.Instance.GetActiveDgnModel();

            /// <summary>Installs the command for a key-in with its parameters.</summary>
            public bool Install(string unparsedParams)
            {
                ProcessInstallParams(unparsedParams);
                return OnInstall();
            }

            /// <summary>The stand-in host has no prerequisites to set.</summary>
            protected void SetPrerequisites(bool value)
            {
            }

            protected void Exit()
            {
                OnExit();
            }
        }
    }
}

namespace KSJ.SDK.MstnNet
{
    public static class MSUtil
    {
        /// <summary>Moves the element by the point taken as a vector.</summary>
        public static void Move(Element element, DPoint3d by)
        {
            element.Transform(p => new DPoint3d(p.X + by.X, p.Y + by.Y, p.Z + by.Z), 0);
        }

        /// <summary>Turns the element about axis 0 (X), 1 (Y) or 2 (Z) through the centre.</summary>
        public static void Rotate(Element element, int axis, DPoint3d centre, double radians)
        {
            int i = (axis + 1) % 3, j = (axis + 2) % 3;
            double c = Math.Cos(radians), s = Math.Sin(radians);
            element.Transform(p =>
            {
                double[] v = { p.X - centre.X, p.Y - centre.Y, p.Z - centre.Z };
                double vi = v[i] * c - v[j] * s;
                v[j] = v[i] * s + v[j] * c;
                v[i] = vi;
                return new DPoint3d(v[0] + centre.X, v[1] + centre.Y, v[2] + centre.Z);
            }, axis == 2 ? radians : 0);
        }
    }

    public static class KSJApplication
    {
        public static Element CreateLineElement2(DPoint3d start, DPoint3d end)
        {
            return new Element { Kind = "line", Origin = start, Points = { start, end } };
        }

        public static Element CreateShapeElement1(List<DPoint3d> points)
        {
            return new Element { Kind = "shape", Origin = points[0], Points = points.ToList() };
        }

        /// <summary>Sweeps the profile along the line into a solid: the profile, then the profile moved by the line.</summary>
        public static Element SweepProfileAlongPath3(Element profile, Element path)
        {
            DVector3d d = path.Points.Last() - path.Points[0];
            List<DPoint3d> bottom = profile.Points;
            return new Element
            {
                Kind = "solid",
                Origin = bottom[0],
                Points = bottom.Concat(bottom.Select(p => DPoint3d.Add(p, d, 1))).ToList()
            };
        }
    }

    public static class KSJCell
    {
        private static readonly Dictionary<string, string[]> attached = new Dictionary<string, string[]>();

        /// <summary>Reads the library file once, so that its cells can be placed from it.</summary>
        public static void AttachLibrary(string libraryPath)
        {
            if (File.Exists(libraryPath))
            {
                attached[libraryPath] = File.ReadAllLines(libraryPath);
            }
        }

        /// <summary>
        /// The cell of that name from the attached library file, a text file of lines
        /// "CELL_NAME line|shape x,y,z x,y,z ...", each a part; null when the library is not
        /// attached or has no such cell. The stand-in does not use the flag.
        /// </summary>
        public static Element CreateCellFromLib(string cellName, DPoint3d origin, DMatrix3d rotation, DPoint3d scale, bool flag, string libraryPath)
        {
            string[] lines;
            if (!attached.TryGetValue(libraryPath, out lines))
            {
                return null;
            }
            List<Element> parts = lines
                .Select(l => l.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
                .Where(f => f.Length > 2 && f[0] == cellName)
                .Select(f => f[1] == "line" ? KSJApplication.CreateLineElement2(DPoint3d.Parse(f[2]), DPoint3d.Parse(f[3]))
                    : KSJApplication.CreateShapeElement1(f.Skip(2).Select(DPoint3d.Parse).ToList()))
                .ToList();
            if (parts.Count == 0)
            {
                return null;
            }
            Element cell = CreateCellElement1(cellName, parts, DPoint3d.Zero);
            cell.Transform(p =>
            {
                DPoint3d r = rotation.Multiply(new DPoint3d(p.X * scale.X, p.Y * scale.Y, p.Z * scale.Z));
                return new DPoint3d(r.X + origin.X, r.Y + origin.Y, r.Z + origin.Z);
            }, rotation.RotationZ);
            return cell;
        }

        /// <summary>A named cell of the elements, as they stand.</summary>
        public static Element CreateCellElement1(string cellName, List<Element> elements, DPoint3d origin)
        {
            return new Element { Kind = "cell", Name = cellName, Origin = origin, Parts = elements };
        }
    }

    public static class LevelUtil
    {
        /// <summary>The level of that name in the open design file, or null.</summary>
        public static LevelHandle FindLevelByName(string levelName)
        {
            return Session.Instance.GetActiveDgnFile().Levels.Contains(levelName) ? new LevelHandle { Name = levelName } : null;
        }
    }

    public static class KSJElementUtil
    {
        public static void SetLevelToElement(LevelHandle level, Element element)
        {
            element.Level = level.Name;
        }
    }

    public static class KSJKeyIn
    {
        public static void KeyIn(string keyin)
        {
            Session.Instance.Keyin(keyin);
        }
    }

    public static class KSJProgressBar
    {
        private static int maximum;

        public static void StartProgressBar(string text, int minimum, int maximum)
        {
            KSJProgressBar.maximum = maximum;
            MessageCenter.Instance.ShowInfoMessage(text, minimum + "/" + maximum, false);
        }

        public static void UpdateProgressBar(int value, string text)
        {
            MessageCenter.Instance.ShowInfoMessage(text, value + "/" + maximum, false);
        }

        public static void EndProgressBar()
        {
            MessageCenter.Instance.ShowInfoMessage("progress", "end", false);
        }
    }
}

namespace KSJ.SDK.CivilCorridor
{
    public static class LinearEntityTools
    {
        /// <summary>The alignment of that name in the model, or null.</summary>
        public static LinearEntity2dInPlan GetLinearEntityFromName(string name, DgnModel model)
        {
            return model.Alignments.Find(a => a.Name == name);
        }
    }

    public static class StationEquationTools
    {
        /// <summary>The distance along the alignment of a station such as "K1+234.5" (1234.5).</summary>
        public static double GetDistanceFromStationString(LinearEntity2dInPlan alignment, string station)
        {
            string[] parts = station.Substring(station.IndexOfAny("0123456789".ToCharArray())).Split('+');
            double value = double.Parse(parts[0], CultureInfo.InvariantCulture) * 1000;
            if (parts.Length > 1)
            {
                value += double.Parse(parts[1], CultureInfo.InvariantCulture);
            }
            return value - alignment.StartStation;
        }
    }

    /// <summary>A point on an alignment with the plan direction of travel there.</summary>
    public class LinearPoint
    {
        public DPoint3d Point;
        /// <summary>Radians from +X.</summary>
        public double TangentDirection;
    }

    public static class AlignmentUtil
    {
        /// <summary>
        /// The point at that distance along the alignment and that offset from it, positive to the
        /// right of the direction of travel, with the alignment's elevation there.
        /// </summary>
        public static LinearPoint GetLinearPointAtThreeDSpace(LinearEntity2dInPlan alignment, double distance, double offset, ref double angle)
        {
            List<DPoint3d> v = alignment.Vertices;
            for (int k = 1; ; k++)
            {
                double length = v[k - 1].DistanceXY(v[k]);
                if (distance <= length || k == v.Count - 1)
                {
                    DVector3d d = v[k] - v[k - 1];
                    double t = distance / length;
                    return new LinearPoint
                    {
                        Point = new DPoint3d(v[k - 1].X + d.X * t + offset * d.Y / length, v[k - 1].Y + d.Y * t - offset * d.X / length, v[k - 1].Z + d.Z * t),
                        TangentDirection = Math.Atan2(d.Y, d.X)
                    };
                }
                distance -= length;
            }
        }

        public static DPoint3d GetPointAtThreeDSpace(LinearEntity2dInPlan alignment, double distance, double offset)
        {
            double angle = 0;
            return GetLinearPointAtThreeDSpace(alignment, distance, offset, ref angle).Point;
        }
    }
}
