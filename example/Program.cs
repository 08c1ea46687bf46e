// The host's part: opens the design file stand-in named on the command line, sends the key-in
// EBDCommunicationCmd PlaceCCBStation to its handler, then lists what the model holds.
using System;
using System.Globalization;
using System.Linq;
using Bentley.DgnPlatformNET.Elements;
using Bentley.MstnPlatformNET;
using milavan.BIMDesign.Communication;

static class Program
{
    static void Main(string[] args)
    {
        Session.Instance.OpenDesignFile(args[0]);
        KeyinCommands.PlaceCCBStation("");
        foreach (Element e in Session.Instance.GetActiveDgnModel().Elements)
        {
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0} {1} level={2} at ({3:0.###},{4:0.###},{5:0.###}) rot={6:0.##}{7}{8}",
                e.Kind, e.Name, e.Level, e.Origin.X, e.Origin.Y, e.Origin.Z, e.Rotation * 180 / Math.PI,
                e.ItemType == null ? "" : " " + string.Join(" ", e.ItemType.Select(p => p.Key + "=" + p.Value)),
                e.Kind == "cell" ? " parts=" + e.Parts.Count : ""));
        }
    }
}
