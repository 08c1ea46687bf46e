// Plain stand-in for the CAD host (Bentley.*): the geometry types, the design file open in the
// host with its levels, named alignments and placed elements, and the message center. It is not
// the host: it holds what the plug-in's code reads and writes, and prints what it shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Bentley.CifNET.GeometryModel;
using Bentley.DgnPlatformNET;

namespace Bentley.GeometryNET
{
    public struct DPoint3d
    {
        public double X, Y, Z;

        public DPoint3d(double x, double y, double z = 0)
        {
            X = x; Y = y; Z = z;
        }

        public static readonly DPoint3d Zero = new DPoint3d(0, 0, 0);

        public static DPoint3d Add(DPoint3d point, DVector3d vector, double scale)
        {
            return new DPoint3d(point.X + vector.X * scale, point.Y + vector.Y * scale, point.Z + vector.Z * scale);
        }

        public static DPoint3d Add(DPoint3d point, DVector3d vector1, double scale1, DVector3d vector2, double scale2)
        {
            return Add(Add(point, vector1, scale1), vector2, scale2);
        }

        public static DVector3d operator -(DPoint3d a, DPoint3d b)
        {
            return new DVector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        }

        public double DistanceXY(DPoint3d other)
        {
            return Math.Sqrt((X - other.X) * (X - other.X) + (Y - other.Y) * (Y - other.Y));
        }

        public double Distance(DPoint3d other)
        {
            return (this - other).Magnitude;
        }

        /// <summary>Reads "x,y,z" as the design file and cell library stand-ins write it.</summary>
        internal static DPoint3d Parse(string text)
        {
            double[] v = text.Split(',').Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
            return new DPoint3d(v[0], v[1], v[2]);
        }
    }

    public struct DVector3d
    {
        public double X, Y, Z;

        public DVector3d(double x, double y, double z)
        {
            X = x; Y = y; Z = z;
        }

        public static readonly DVector3d UnitX = new DVector3d(1, 0, 0);
        public static readonly DVector3d UnitZ = new DVector3d(0, 0, 1);

        public double Magnitude => Math.Sqrt(X * X + Y * Y + Z * Z);

        public void NormalizeInPlace()
        {
            double m = Magnitude;
            X /= m; Y /= m; Z /= m;
        }

        public DVector3d RotateXY(Angle angle)
        {
            double c = Math.Cos(angle.Radians), s = Math.Sin(angle.Radians);
            return new DVector3d(X * c - Y * s, X * s + Y * c, Z);
        }

        /// <summary>The signed angle in plan from vector1 to vector2.</summary>
        public static Angle AngleXYBetween(DVector3d vector1, DVector3d vector2)
        {
            return new Angle { Radians = Math.Atan2(vector1.X * vector2.Y - vector1.Y * vector2.X, vector1.X * vector2.X + vector1.Y * vector2.Y) };
        }

        public Angle AngleToXY(DVector3d other)
        {
            return AngleXYBetween(this, other);
        }

        public static DVector3d operator -(DVector3d v)
        {
            return new DVector3d(-v.X, -v.Y, -v.Z);
        }

        public static explicit operator DPoint3d(DVector3d v)
        {
            return new DPoint3d(v.X, v.Y, v.Z);
        }
    }

    public struct Angle
    {
        public double Radians;

        public static readonly Angle PI = new Angle { Radians = Math.PI };

        public static Angle operator *(Angle angle, double scale)
        {
            return new Angle { Radians = angle.Radians * scale };
        }
    }

    /// <summary>A 3x3 matrix by rows.</summary>
    public struct DMatrix3d
    {
        private readonly double[] m;

        private DMatrix3d(params double[] values)
        {
            m = values;
        }

        public static readonly DMatrix3d Identity = new DMatrix3d(1, 0, 0, 0, 1, 0, 0, 0, 1);

        public DPoint3d Multiply(DPoint3d p)
        {
            return new DPoint3d(m[0] * p.X + m[1] * p.Y + m[2] * p.Z, m[3] * p.X + m[4] * p.Y + m[5] * p.Z, m[6] * p.X + m[7] * p.Y + m[8] * p.Z);
        }

        /// <summary>The turn about Z that the matrix gives the X axis.</summary>
        public double RotationZ => Math.Atan2(m[3], m[0]);
    }
}

namespace Bentley.CifNET.GeometryModel
{
    /// <summary>A named alignment: its start station and its plan vertices with elevations.</summary>
    public class LinearEntity2dInPlan
    {
        public string Name;
        public double StartStation;
        public List<Bentley.GeometryNET.DPoint3d> Vertices;
    }
}

namespace Bentley.DgnPlatformNET
{
    public class LevelHandle
    {
        public string Name;
    }

    public class DgnModel
    {
        public readonly List<Elements.Element> Elements = new List<Elements.Element>();
        public readonly List<LinearEntity2dInPlan> Alignments = new List<LinearEntity2dInPlan>();
    }

    /// <summary>
    /// The design file stand-in, a text file of lines "level NAME" and
    /// "alignment NAME START_STATION x,y,z x,y,z ...", with one model.
    /// </summary>
    public class DgnFile
    {
        private readonly string fileName;
        public readonly List<string> Levels = new List<string>();
        public readonly DgnModel Model = new DgnModel();

        public DgnFile(string fileName)
        {
            this.fileName = fileName;
            foreach (string[] f in File.ReadAllLines(fileName).Select(l => l.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries)))
            {
                if (f.Length == 2 && f[0] == "level")
                {
                    Levels.Add(f[1]);
                }
                else if (f.Length > 4 && f[0] == "alignment")
                {
                    Model.Alignments.Add(new LinearEntity2dInPlan
                    {
                        Name = f[1],
                        StartStation = double.Parse(f[2], CultureInfo.InvariantCulture),
                        Vertices = f.Skip(3).Select(Bentley.GeometryNET.DPoint3d.Parse).ToList()
                    });
                }
            }
        }

        public string GetFileName()
        {
            return fileName;
        }
    }
}

namespace Bentley.DgnPlatformNET.Elements
{
    using Bentley.GeometryNET;
    using Bentley.MstnPlatformNET;

    /// <summary>A line, shape, solid or cell with its points, parts, level and item type.</summary>
    public class Element
    {
        public string Kind;
        public string Name;
        public string Level;
        /// <summary>A cell's origin, else the element's first point.</summary>
        public DPoint3d Origin;
        /// <summary>Radians turned about Z since it was made.</summary>
        public double Rotation;
        public List<DPoint3d> Points = new List<DPoint3d>();
        public List<Element> Parts = new List<Element>();
        /// <summary>The values of the item type attached to the element, null when none is.</summary>
        public Dictionary<string, string> ItemType;

        public void AddToModel()
        {
            Session.Instance.GetActiveDgnModel().Elements.Add(this);
        }

        internal void Transform(Func<DPoint3d, DPoint3d> map, double turnZ)
        {
            Origin = map(Origin);
            Points = Points.Select(map).ToList();
            Rotation += turnZ;
            Parts.ForEach(p => p.Transform(map, turnZ));
        }
    }
}

namespace Bentley.MstnPlatformNET
{
    /// <summary>The host's session: the design file it has open, and the key-ins sent to it.</summary>
    public class Session
    {
        public static readonly Session Instance = new Session();
        private DgnFile activeFile;

        /// <summary>The host's part: opens a design file stand-in as the active file and model.</summary>
        public void OpenDesignFile(string fileName)
        {
            activeFile = new DgnFile(fileName);
        }

        public DgnFile GetActiveDgnFile()
        {
            return activeFile;
        }

        public DgnModel GetActiveDgnModel()
        {
            return activeFile?.Model;
        }

        public void Keyin(string keyin)
        {
            Console.WriteLine("keyin: " + keyin);
        }
    }

    public class MessageCenter
    {
        public static readonly MessageCenter Instance = new MessageCenter();

        public void ShowErrorMessage(string brief, string detailed, bool openAlert)
        {
            Console.WriteLine("error: " + brief + ": " + detailed);
        }

        public void ShowInfoMessage(string brief, string detailed, bool openAlert)
        {
            Console.WriteLine("info: " + brief + " " + detailed);
        }
    }
}
