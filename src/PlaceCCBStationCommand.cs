/*
 * Places communication base-station models along route alignments for the active rail point, as a
 * key-in command that does all its work during install. OnInstall runs PlaceCCBStations once and
 * then exits. That method reads the station records and every base-station set row. For each
 * station it resolves the route curve and builds cells: either a single door-type cell, or per-set
 * cells and tower models plus an enclosure from PlaceSite, built around a local origin. It then
 * moves and rotates them onto the curve at the record's station, offset and altitude. Any
 * exception ends the progress bar and is shown as an error message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using KSJ.SDK.Command;
using Bentley.DgnPlatformNET;
using Bentley.MstnPlatformNET;
using milavan.BIMDesign.Model;
using Bentley.GeometryNET;
using KSJ.SDK.CivilCorridor;
using milavan.BIMDesign.Core;
using Bentley.DgnPlatformNET.Elements;
using KSJ.SDK.MstnNet;
using milavan.BIMDesign.DB;
using milavan.BIMDesign.ItemType;

namespace milavan.BIMDesign.Communication
{
    /// <summary>
    /// Geometry command with no interactive states. The override hooks other than OnInstall and
    /// KeyIn are empty, because placement happens in one pass inside OnInstall.
    /// </summary>
    class PlaceCCBStationCommand : KSJ.SDK.Command.KSJCommand.KSJGeometryCommand
    {
        /// <summary>
        /// Returned both by the KeyIn override and by the static KeyInCommand, so both report the
        /// same key-in text.
        /// </summary>
        private const string COMMAND_STRING = "EBDCommunicationCmd PlaceCCBStation";

        /// <summary>
        /// The base class receives the command name "PlaceCCBStation", not the full key-in string
        /// held in COMMAND_STRING.
        /// </summary>
        public PlaceCCBStationCommand()
            : base("PlaceCCBStation")
        {
        }

        /// <summary>
        /// Empty, as are OnExit, ProcessInstallParams and MoveToNextState below; OnInstall finishes
        /// with Exit, so no later state handling is reached.
        /// </summary>
        protected override void OnBeforeRestartCommand()
        {
        }

        protected override string KeyIn
        {
            get { return COMMAND_STRING; }
        }

        /// <summary>
        /// 获取关键字命令
        /// </summary>
        public static string KeyInCommand
        {
            // Static, so callers can get the key-in text without creating a command instance.
            get
            {
                return COMMAND_STRING;
            }
        }
        protected override void OnExit()
        {
        }

        protected override void ProcessInstallParams(string unparsedParams)
        {
        }

        protected override void MoveToNextState()
        {
        }

        /// <summary>
        /// Runs synchronously: prerequisites are set, every station is placed, and Exit is called
        /// before returning true. The command never waits for user input.
        /// </summary>
        protected override bool OnInstall()
        {
            this.SetPrerequisites(true);

            PlaceCCBStations();

            // Exit comes after placement, so the command ends whether the placement returned
            // early, finished, or caught an exception.
            this.Exit();

            return true;
        }

        /// <summary>
        /// 按照站址管理表布置通信基站
        /// </summary>
        private void PlaceCCBStations()
        {
            try
            {
                // Without an active rail point nothing is placed, and no progress bar is started.
                NavRailPointObject navRailPointObject = ProjectManager.Instance.ActiveRailPoint;
                if (navRailPointObject == null)
                {
                    return;
                }
                //工点里程
                NavFileObject navFileObject = navRailPointObject.GetNavFileObjectFromActiveDgnFile(EBDEnum.CivilTypes.CC优化与设计文件);
                // Also returns silently when the active DGN file has no nav file object of the
                // required civil type, or when that object's milavanCode is empty.
                if (navFileObject == null || string.IsNullOrEmpty(navFileObject.milavanCode))
                {
                    return;
                }

                List<Element> elements = new List<Element>();
                CCBStationModel ccbModel = new CCBStationModel();
                // Station records for the active rail point code. Each record drives one pass of
                // the loop below.
                List<CCBStationModel> ccbModels = ccbModel.GetCCBStationModels(ProjectManager.Instance.ActiveRailPointCode);
                // All set rows are loaded once before the loop and filtered in memory per station
                // by bstation_code. This avoids a query for each station.
                List<comm_bstation_set> comm_Basestation_sets = comm_bstation_set.GetList(new comm_bstation_set().GetList(""));
                // The bar's range is the record count. The index below is bumped for every record,
                // but the bar is only updated for records whose route curve resolved.
                KSJProgressBar.StartProgressBar("正在生成基站……", 0, ccbModels.Count);
                int nIndex = 0;
                foreach (CCBStationModel placeModel in ccbModels)
                {
                    nIndex++;

                    // GetRoute returns null for an unknown route code. Such a record is skipped
                    // with no message.
                    route route = GetRoute(placeModel.RouteCode);
                    if (route != null)
                    {
                        //get route curve

                        Bentley.CifNET.GeometryModel.LinearEntity2dInPlan routeCurve = null;

                        // The curve is looked up by route name in the command's model. If it is
                        // missing or not a LinearEntity2dInPlan, the `as` cast yields null and the
                        // record is skipped.
                        routeCurve = LinearEntityTools.GetLinearEntityFromName(route.route_name, this.Model) as Bentley.CifNET.GeometryModel.LinearEntity2dInPlan;
                        if (routeCurve != null)
                        {
                            string modelPath;
                            // An empty SiteArea selects the single-cell path driven by DoorType.
                            // Otherwise the station's sets, towers and enclosure are assembled and
                            // placed together.
                            if (String.IsNullOrEmpty(placeModel.SiteArea))
                            {
                                // The template path and DoorType are joined, then split back into
                                // directory and file name. The directory is attached as the
                                // library and the file name is the cell name. For example,
                                // DoorType "A\\B" attaches template path + "\\A" and creates cell
                                // "B".
                                modelPath = EBDSystem.Instance.DgnlibTempaltePath + "\\" + placeModel.DoorType;
                                string modelName = Path.GetFileName(modelPath);
                                modelPath = Path.GetDirectoryName(modelPath);
                                KSJCell.AttachLibrary(modelPath);
                                // The cell is created at the origin with identity rotation and
                                // unit scale, so the Move and Rotate below fully determine its
                                // final placement.
                                Element ele = KSJCell.CreateCellFromLib(modelName, DPoint3d.Zero, DMatrix3d.Identity, new DPoint3d(1, 1, 1), false, modelPath);
                                if (ele != null)
                                {
                                    //根据位置点设置位置和角度
                                    double offset = placeModel.OffsetDistance;
                                    // The station string becomes a distance along the curve. The
                                    // tangent direction at that distance and offset gives the base
                                    // angle, and CentPt is the 3D point on the curve at that
                                    // station and offset.
                                    double dis = StationEquationTools.GetDistanceFromStationString(routeCurve, placeModel.Station);
                                    double Chtangle = 0;
                                    double angle = AlignmentUtil.GetLinearPointAtThreeDSpace(routeCurve, dis, offset, ref Chtangle).TangentDirection;
                                    DPoint3d CentPt = AlignmentUtil.GetPointAtThreeDSpace(routeCurve, dis, offset);
                                    double nAltitude = 0;
                                    // An Altitude other than 9999 is used as the absolute Z.
                                    // Otherwise Z is the curve point's Z plus RelativeAltitude:
                                    // with CentPt.Z 120.5 and RelativeAltitude 0.3, the cell sits
                                    // at 120.8.
                                    if (placeModel.Altitude != 9999)
                                    {
                                        nAltitude = placeModel.Altitude;
                                    }
                                    else
                                    {
                                        nAltitude = CentPt.Z + placeModel.RelativeAltitude;
                                    }
                                    // The move comes first so the rotation pivots about CentPt,
                                    // the cell's new origin, keeping it on the station point.
                                    // AngleWithRoute is in degrees and is converted to radians: 90
                                    // adds π/2 to the tangent angle.
                                    MSUtil.Move(ele, new DPoint3d(CentPt.X, CentPt.Y, nAltitude));
                                    MSUtil.Rotate(ele, 2, CentPt, angle + placeModel.AngleWithRoute * Math.PI / 180);
                                    // Only this path adds its element to the model immediately. In
                                    // the site path, cellEles are added after the shared
                                    // transform.
                                    ele.AddToModel();
                                }
                            }
                            else
                            {
                                // Collects the set cells and the station's enclosure. All of them
                                // are created in one local frame and receive the same move and
                                // rotation at the end.
                                List<Element> cellEles = new List<Element>();
                                //按站址信息布置通信基站对象
                                List<comm_bstation_set> bstationSet = comm_Basestation_sets.FindAll(x => x.bstation_code == placeModel.BstationCode);
                                foreach (comm_bstation_set item in bstationSet)
                                {
                                    //厂界视图或站顶视图
                                    if (item.x.Value != 9999 && item.y.Value != 9999)
                                    {
                                        // The base cell gets the set code and number with a "-JC"
                                        // suffix. The model cell below gets them unchanged, so
                                        // each element carries one code.
                                        if (!string.IsNullOrEmpty(item.set_base))
                                        {
                                            modelPath = EBDSystem.Instance.DgnlibTempaltePath + "\\" + item.set_base;
                                            string modelName = Path.GetFileName(modelPath);
                                            modelPath = Path.GetDirectoryName(modelPath);
                                            KSJCell.AttachLibrary(modelPath);
                                            Element ele = KSJCell.CreateCellFromLib(modelName, DPoint3d.Zero, DMatrix3d.Identity, new DPoint3d(1, 1, 1), true, modelPath);
                                            if (ele != null)
                                            {
                                                // The two-argument constructor leaves Z at 0, so the
                                                // cell lies in the local plane. Height comes from
                                                // the final move of cellEles.
                                                DPoint3d basePt = new DPoint3d((double)item.x, (double)item.y);
                                                // The cell is rotated about the local origin before
                                                // it is moved, so the rotation turns it about its
                                                // own insertion point rather than about (x, y). The
                                                // rotation value is converted from degrees to
                                                // radians.
                                                MSUtil.Rotate(ele, 2, DPoint3d.Zero, item.rotation / 180 * Math.PI);
                                                MSUtil.Move(ele, basePt);
                                                cellEles.Add(ele);
                                                new CommunicationPrjItemType(ele) { Code = item.set_code + "-JC", Name = item.set_no + "-JC" }.Attach();
                                            }
                                        }
                                        if (!string.IsNullOrEmpty(item.set_model))
                                        {
                                            string dgnlibPath = EBDSystem.Instance.DgnlibTempaltePath + "\\" + item.set_model;
                                            string modelName = Path.GetFileName(dgnlibPath);
                                            dgnlibPath = Path.GetDirectoryName(dgnlibPath);
                                            KSJCell.AttachLibrary(dgnlibPath);
                                            Element ele = KSJCell.CreateCellFromLib(modelName, DPoint3d.Zero, DMatrix3d.Identity, new DPoint3d(1, 1, 1), true, dgnlibPath);
                                            if (ele != null)
                                            {
                                                DPoint3d basePt = new DPoint3d((double)item.x, (double)item.y);
                                                MSUtil.Rotate(ele, 2, DPoint3d.Zero, item.rotation / 180 * Math.PI);
                                                MSUtil.Move(ele, basePt);
                                                cellEles.Add(ele);
                                                new CommunicationPrjItemType(ele) { Code = item.set_code, Name = item.set_no }.Attach();
                                            }
                                        }
                                    }
                                    else
                                    {
                                        //基站站址范围示意图
                                        CCTowerModel towerModel = new CCTowerModel(item.set_code);
                                        if (towerModel != null)
                                        {
                                            List<Element> modEles = new List<Element>();
                                            if (!string.IsNullOrEmpty(towerModel.BaseType))
                                            {
                                                modelPath = EBDSystem.Instance.DgnlibTempaltePath + "\\" + towerModel.BaseType;
                                                string modelName = Path.GetFileName(modelPath);
                                                modelPath = Path.GetDirectoryName(modelPath);
                                                KSJCell.AttachLibrary(modelPath);
                                                Element ele = KSJCell.CreateCellFromLib(modelName, DPoint3d.Zero, DMatrix3d.Identity, new DPoint3d(1, 1, 1), true, modelPath);
                                                if (ele != null)
                                                {
                                                    modEles.Add(ele);
                                                }
                                            }
                                            if (!string.IsNullOrEmpty(towerModel.TowerType))
                                            {
                                                // The continue moves on to the next set item. The
                                                // tower cell, the tower enclosure and the placement
                                                // of anything already in modEles (such as the base
                                                // cell) are then all skipped for this item.
                                                if (item.set_model.Contains("房屋"))
                                                    continue;
                                                modelPath = EBDSystem.Instance.DgnlibTempaltePath + "\\" + towerModel.TowerType;
                                                string modelName = Path.GetFileName(modelPath);
                                                modelPath = Path.GetDirectoryName(modelPath);
                                                KSJCell.AttachLibrary(modelPath);
                                                Element ele = KSJCell.CreateCellFromLib(modelName, DPoint3d.Zero, DMatrix3d.Identity, new DPoint3d(1, 1, 1), true, modelPath);
                                                if (ele != null)
                                                {
                                                    modEles.Add(ele);
                                                }
                                            }
                                            // SiteArea is expected as "length/width". For example,
                                            // "20/15" gives dL 20 and dW 15. Any other number of
                                            // parts skips the enclosure, and an unparsable part
                                            // leaves its value at 0. bTower is true, so the
                                            // enclosure is centred on the origin.
                                            string[] siteArea = towerModel.SiteArea.Split('/');
                                            double dL = 0;
                                            double dW = 0;
                                            if (siteArea.Length == 2)
                                            {
                                                double.TryParse(siteArea[0], out dL);
                                                double.TryParse(siteArea[1], out dW);
                                                modEles.AddRange(PlaceSite(dL, dW, towerModel.DoorSide, towerModel.DoorType, true));
                                            }
                                            //图元已经创建在以模板为原点的空间中，再根据位置信息进行移动
                                            if (modEles.Count > 0)
                                            {
                                                // A positive offset is pushed further out by the
                                                // site width. With OffsetDistance 5 and dW 15 the
                                                // point is taken at offset 20. A zero or negative
                                                // offset is used as is.
                                                double offset = towerModel.OffsetDistance;
                                                if (towerModel.OffsetDistance > 0)
                                                {
                                                    offset += dW;
                                                }
                                                double dis = StationEquationTools.GetDistanceFromStationString(routeCurve, towerModel.Station);
                                                double Chtangle = 0;
                                                double angle = AlignmentUtil.GetLinearPointAtThreeDSpace(routeCurve, dis, offset, ref Chtangle).TangentDirection;
                                                DPoint3d CentPt = AlignmentUtil.GetPointAtThreeDSpace(routeCurve, dis, offset);
                                                double nAltitude = 0;
                                                if (towerModel.Altitude != 9999)
                                                {
                                                    nAltitude = towerModel.Altitude;
                                                }
                                                else
                                                {
                                                    nAltitude = CentPt.Z + towerModel.RelativeAltitude;
                                                }
                                                // Every tower element is moved, rotated about CentPt
                                                // and added individually. Their shared local origin
                                                // ends up at the station point.
                                                foreach (Element placeEle in modEles)
                                                {
                                                    MSUtil.Move(placeEle, new DPoint3d(CentPt.X, CentPt.Y, nAltitude));
                                                    MSUtil.Rotate(placeEle, 2, CentPt, angle + towerModel.angle_with_route * Math.PI / 180);
                                                    placeEle.AddToModel();
                                                }
                                            }
                                        }
                                    }
                                }
                                // Same "length/width" parsing for the station's own enclosure.
                                // Here bTower stays false, so the enclosure's corner, not its
                                // centre, sits at the local origin.
                                string[] siteArea1 = placeModel.SiteArea.Split('/');
                                double dL1 = 0;
                                double dW1 = 0;
                                if (siteArea1.Length == 2)
                                {
                                    double.TryParse(siteArea1[0], out dL1);
                                    double.TryParse(siteArea1[1], out dW1);
                                    cellEles.AddRange(PlaceSite(dL1, dW1, placeModel.DoorSide, placeModel.DoorType));
                                }
                                //图元已经创建在以模板为原点的空间中，再根据位置信息进行移动
                                if (cellEles.Count > 0)
                                {
                                    // Same widening rule as for towers. For example,
                                    // OffsetDistance 8 with dW1 12 puts the station point at
                                    // offset 20.
                                    double offset = placeModel.OffsetDistance;
                                    if (placeModel.OffsetDistance > 0)
                                    {
                                        offset += dW1;
                                    }
                                    double dis = StationEquationTools.GetDistanceFromStationString(routeCurve, placeModel.Station);
                                    double Chtangle = 0;
                                    double angle = AlignmentUtil.GetLinearPointAtThreeDSpace(routeCurve, dis, offset, ref Chtangle).TangentDirection;
                                    DPoint3d CentPt = AlignmentUtil.GetPointAtThreeDSpace(routeCurve, dis, offset);
                                    double nAltitude = 0;
                                    if (placeModel.Altitude != 9999)
                                    {
                                        nAltitude = placeModel.Altitude;
                                    }
                                    else
                                    {
                                        nAltitude = CentPt.Z + placeModel.RelativeAltitude;
                                    }
                                    // Each element is moved and rotated by the same transform, so
                                    // the relative layout built in the local frame is preserved.
                                    foreach (Element placeEle in cellEles)
                                    {
                                        MSUtil.Move(placeEle, new DPoint3d(CentPt.X, CentPt.Y, nAltitude));
                                        MSUtil.Rotate(placeEle, 2, CentPt, angle + placeModel.AngleWithRoute * Math.PI / 180);
                                        placeEle.AddToModel();

                                        //保证站址范围示意图只有一个项目
                                        CommunicationPrjItemType item=new CommunicationPrjItemType(placeEle);
                                        if (item != null)
                                        {
                                            item.Detach();
                                            if (!string.IsNullOrEmpty(item.Code))
                                            { 
                                                new CommunicationPrjItemType(placeEle) { Code = item.Code, Name = item.Name,Angle=(angle + placeModel.AngleWithRoute * Math.PI / 180).ToString() }.Attach();
                                            }
                                        }
                                    }
                                }

                                
                            }

                            // The bar shows the record index and its station number.
                            KSJProgressBar.UpdateProgressBar(nIndex, placeModel.BstationNo);
                        }
                    }
                }
                // Stations that were added before an exception stay in the model; the catch reports
                // the message and ends the progress bar.
                KSJProgressBar.EndProgressBar();
                // The view is fitted only after a run with no exception.
                KSJKeyIn.KeyIn("EBDCmd FitAllView");
            }
            catch (Exception ex)
            {
                // The bar is ended here too, so it is closed whether or not placement finished.
                KSJProgressBar.EndProgressBar();
                MessageCenter.Instance.ShowErrorMessage("创建通信基站模型失败", ex.Message, true);
            }
        }

        /// <summary>
        /// Exists is checked first, and GetModel then loads that route's fields into the same
        /// instance. A missing code yields null instead of an empty route.
        /// </summary>
        private route GetRoute(string route_code)
        {
            route lineroute = new route();
            bool bOk = lineroute.Exists(route_code);
            if (!bOk)
            {
                return null;
            }
            lineroute.GetModel(route_code);
            return lineroute;
        }

        /// <summary>
        /// Builds a site enclosure in local XY: a dL by dW rectangle with its corner at the origin.
        /// It has 0.24-thick, 3-high walls with a 3-wide opening on one side, wire cells along the
        /// wall tops, and a slab beneath. Elements are returned but not added to the model. When
        /// nDoorSide is 0 no wall, door, wire or slab is built, and the list holds only the wire
        /// cell created from an empty list.
        /// </summary>
        private List<Element> PlaceSite(
            double dL,//X方向的长度
            double dW,//y方向的长度
            int nDoorSide,   //0 站址四周均无围墙，1:左，2:上，3：右，4：下
            string doorType,
            bool bTower=false) //转动中心点为中点
        {
            List<Element> elements = new List<Element>();
            List<Element> wireElements = new List<Element>();
            List<DPoint3d> line = new List<DPoint3d>();
            // Wall height, used both as the sweep length and as the Z of the wire cells along the
            // wall tops.
            double height = 3;
            // The rectangle runs (0,0), (0,dW), (dL,dW), (dL,0) and is closed by repeating the
            // first point, giving four edge segments.
            line.Add(new DPoint3d(0, 0, 0));
            line.Add(new DPoint3d(0, dW, 0));
            line.Add(new DPoint3d(dL, dW, 0));
            line.Add(new DPoint3d(dL, 0, 0));
            if (line.Count > 0)
            {
                line.Add(line[0]);
            }

            if (nDoorSide != 0)
            {
                // The wire library and cell name are fixed. The same name and path are reused for
                // every wire cell created below.
                string modelPath = EBDSystem.Instance.DgnlibTempaltePath + "\\" + "滚龙刺丝.dgnlib";
                string modelName = "滚龙刺丝";
                KSJCell.AttachLibrary(modelPath);
                DPoint3d doorPt = DPoint3d.Zero;
                // The door sits 10 units from a corner on the chosen side: (0,10) on side 1,
                // (10,dW) on side 2, (dL,10) on side 3, (10,0) on side 4. Any other nonzero value
                // leaves it at the origin corner, which the on-segment test then matches on both
                // edges that meet there.
                if (nDoorSide == 1)
                {
                    doorPt = new DPoint3d(0, 10, 0);
                }
                else if (nDoorSide == 2)
                {
                    doorPt = new DPoint3d(10, dW, 0);
                }
                else if (nDoorSide == 3)
                {
                    doorPt = new DPoint3d(dL, 10, 0);
                }
                else if (nDoorSide == 4)
                {
                    doorPt = new DPoint3d(10, 0, 0);
                }
                double width = 0.24;
                // A vertical path from Z 0 to the wall height. Each footprint profile swept along
                // it becomes a solid 3 units high.
                Element wallSweepPath = KSJApplication.CreateLineElement2(new DPoint3d(0, 0, 0), new DPoint3d(0, 0, height));
                for (int i = 0; i < line.Count - 1; i++)
                {
                    DPoint3d CurrentPoint = line[i];
                    DPoint3d NextPoint = line[i + 1];

                    // vec2 points from NextPoint back toward CurrentPoint, and vecri is vec2
                    // rotated 90° in XY. For the edge (0,0) to (0,dW), vec2 is (0,-1) and vecri is
                    // (1,0), so vecri offsets give the wall's thickness.
                    DVector3d vec2 = CurrentPoint - NextPoint;
                    vec2.NormalizeInPlace();
                    DVector3d vecri = vec2.RotateXY(Angle.PI * 0.5);
                    // The door lies on this edge only when its distances to the two ends add up to
                    // the edge length, within 0.001. With dW 15 and the door at (0,10): 10 + 5 -
                    // 15 = 0. If the side is shorter than 10, no edge matches and no opening is
                    // made.
                    if (Math.Abs((CurrentPoint.DistanceXY(doorPt) +
                        NextPoint.DistanceXY(doorPt) -
                        CurrentPoint.DistanceXY(NextPoint))) < 0.001)
                    {
                        Element ele = null;
                        if (string.IsNullOrEmpty(doorType))
                        {
                            //创建门样式

                            DPoint3d p11 = DPoint3d.Add(doorPt, vec2, 1.5, vecri, width * 0.5 + 0.1);
                            DPoint3d p22 = DPoint3d.Add(doorPt, vec2, 1.5, vecri, -width * 0.5 - 0.1);
                            DPoint3d p33 = DPoint3d.Add(doorPt, -vec2, 1.5, vecri, -width * 0.5 - 0.1);
                            DPoint3d p44 = DPoint3d.Add(doorPt, -vec2, 1.5, vecri, width * 0.5 + 0.1);
                            ele = KSJApplication.SweepProfileAlongPath3(KSJApplication.CreateShapeElement1(
                                    new List<DPoint3d> {
                                        p11,p22,p33,p44,p11
                                    }), wallSweepPath);
                            if (ele != null)
                            {
                                elements.Add(ele);
                            }
                        }
                        else
                        {
                            //模型库
                            string doorPath = EBDSystem.Instance.DgnlibTempaltePath + "\\" + doorType;
                            string doorName = Path.GetFileName(doorPath);
                            doorPath = Path.GetDirectoryName(doorPath);
                            KSJCell.AttachLibrary(doorPath);
                            ele = KSJCell.CreateCellFromLib(doorName, DPoint3d.Zero, DMatrix3d.Identity, new DPoint3d(1, 1, 1), true, doorPath);
                            if (ele != null)
                            {
                                // The library door is turned from the X axis to vec2's XY angle
                                // about the origin, then moved to the door point, so it lines up
                                // with the edge.
                                double rotateD = DVector3d.AngleXYBetween(DVector3d.UnitX, vec2).Radians;
                                MSUtil.Rotate(ele, 2, DPoint3d.Zero, rotateD);
                                MSUtil.Move(ele, doorPt);
                                elements.Add(ele);
                            }
                        }

                        // pok lies 1.5 toward CurrentPoint and pok1 lies 1.5 toward NextPoint,
                        // leaving a 3-unit gap. For the left edge with dW 15 and door (0,10), the
                        // pieces are (0,0)-(0,8.5) and (0,11.5)-(0,15).
                        DPoint3d pok = DPoint3d.Add(doorPt, vec2, 1.5);
                        DPoint3d pok1 = DPoint3d.Add(doorPt, vec2, -1.5);

                        List<DPoint3d> doorExitPts = new List<DPoint3d> { CurrentPoint, pok, pok1, NextPoint };
                        List<Element> wallElements = new List<Element>();
                        // Stepping j by 2 over four points pairs CurrentPoint with pok and pok1
                        // with NextPoint, so only the wall pieces on either side of the gap are
                        // built.
                        for (int j = 0; j < doorExitPts.Count - 1; j += 2)
                        {
                            Element wallEle = null;
                            DPoint3d exitCurrentPt = doorExitPts[j];
                            DPoint3d exitNextPt = doorExitPts[j + 1];
                            if (j == 0)
                            {
                                // The first piece is extended by half the thickness past
                                // CurrentPoint along vec2, so it overlaps the neighbouring wall at
                                // the corner. Its end at the opening is not extended.
                                DPoint3d pp1 = DPoint3d.Add(exitCurrentPt, vec2, width * 0.5, vecri, width * 0.5);
                                DPoint3d pp2 = DPoint3d.Add(exitCurrentPt, vec2, width * 0.5, vecri, -width * 0.5);
                                DPoint3d pp3 = DPoint3d.Add(exitNextPt, vecri, -width * 0.5);
                                DPoint3d pp4 = DPoint3d.Add(exitNextPt, vecri, width * 0.5);
                                wallEle = KSJApplication.SweepProfileAlongPath3(KSJApplication.CreateShapeElement1(
                                        new List<DPoint3d> {
                                        pp1,pp2,pp3,pp4,pp1
                                        }), wallSweepPath);
                            }
                            else if (j == doorExitPts.Count - 2)
                            {
                                DPoint3d pp1 = DPoint3d.Add(exitCurrentPt, vecri, width * 0.5);
                                DPoint3d pp2 = DPoint3d.Add(exitCurrentPt, vecri, -width * 0.5);
                                // The last piece is extended by half the thickness past NextPoint,
                                // closing the other corner. Its end at the opening is not
                                // extended.
                                DPoint3d pp3 = DPoint3d.Add(exitNextPt, -vec2, width * 0.5, vecri, -width * 0.5);
                                DPoint3d pp4 = DPoint3d.Add(exitNextPt, -vec2, width * 0.5, vecri, width * 0.5);
                                wallEle = KSJApplication.SweepProfileAlongPath3(KSJApplication.CreateShapeElement1(
                                        new List<DPoint3d> {
                                        pp1,pp2,pp3,pp4,pp1
                                        }), wallSweepPath);
                            }
                            else
                            {
                                DPoint3d pp1 = DPoint3d.Add(exitCurrentPt, vecri, width * 0.5);
                                DPoint3d pp2 = DPoint3d.Add(exitCurrentPt, vecri, -width * 0.5);
                                DPoint3d pp3 = DPoint3d.Add(exitNextPt, vecri, -width * 0.5);
                                DPoint3d pp4 = DPoint3d.Add(exitNextPt, vecri, width * 0.5);
                                wallEle = KSJApplication.SweepProfileAlongPath3(KSJApplication.CreateShapeElement1(
                                        new List<DPoint3d> {
                                        pp1,pp2,pp3,pp4,pp1
                                        }), wallSweepPath);
                            }
                            if (wallEle != null)
                            {
                                wallElements.Add(wallEle);
                                double rotangle = vec2.AngleToXY(DVector3d.UnitX).Radians;
                                //建立刺丝层
                                double dllen = exitCurrentPt.Distance(exitNextPt);
                                for (double ddlen = 0.199; ddlen < dllen; ddlen += 0.199)
                                {
                                    Element wireEle = KSJCell.CreateCellFromLib(modelName,
                                        DPoint3d.Zero, DMatrix3d.Identity, new DPoint3d(1, 1, 1), true, modelPath);
                                    if (wireEle != null)
                                    {
                                        MSUtil.Rotate(wireEle, 2, DPoint3d.Zero, rotangle);
                                        DPoint3d wirePt = DPoint3d.Add(exitCurrentPt, vec2, -ddlen, DVector3d.UnitZ, height);
                                        MSUtil.Move(wireEle, wirePt);
                                        wireElements.Add(wireEle);
                                    }
                                }
                            }

                        }

                        //合并单元实体
                        Element wallCell = KSJCell.CreateCellElement1("wq", wallElements, DPoint3d.Zero);
                        if (wallCell != null)
                        {
                            //设置图层
                            LevelHandle levelHandle =  LevelUtil.FindLevelByName("变电所围墙");
                            if (levelHandle != null)
                            {
                                KSJElementUtil.SetLevelToElement(levelHandle, wallCell);
                            }
                            elements.Add(wallCell);
                        }


                    }
                    else
                    {
                        // A closed edge is one block from CurrentPoint to NextPoint, extended by
                        // 0.12 past each end so the corners overlap. A 20-long edge gives a 20.24
                        // by 0.24 footprint, 3 high.
                        DPoint3d pp1 = DPoint3d.Add(CurrentPoint, vec2, width * 0.5, vecri, width * 0.5);
                        DPoint3d pp2 = DPoint3d.Add(CurrentPoint, vec2, width * 0.5, vecri, -width * 0.5);
                        DPoint3d pp3 = DPoint3d.Add(NextPoint, -vec2, width * 0.5, vecri, -width * 0.5);
                        DPoint3d pp4 = DPoint3d.Add(NextPoint, -vec2, width * 0.5, vecri, width * 0.5);
                        Element wallEle = KSJApplication.SweepProfileAlongPath3(KSJApplication.CreateShapeElement1(
                                new List<DPoint3d> {
                            pp1,pp2,pp3,pp4,pp1
                                }), wallSweepPath);
                        if (wallEle != null)
                        {
                            //设置图层
                            LevelHandle levelHandle = LevelUtil.FindLevelByName("变电所围墙");
                            if (levelHandle != null)
                            {
                                KSJElementUtil.SetLevelToElement(levelHandle, wallEle);
                            }
                            elements.Add(wallEle);
                            double rotangle = vec2.AngleToXY(DVector3d.UnitX).Radians;
                            //建立刺丝层
                            double dllen = CurrentPoint.Distance(NextPoint);
                            for (double ddlen = 0.199; ddlen < dllen; ddlen += 0.199)
                            {
                                Element wireEle = KSJCell.CreateCellFromLib(modelName,
                                    DPoint3d.Zero, DMatrix3d.Identity, new DPoint3d(1, 1, 1), true, modelPath);
                                if (wireEle != null)
                                {
                                    MSUtil.Rotate(wireEle, 2, DPoint3d.Zero, rotangle);
                                    DPoint3d wirePt = DPoint3d.Add(CurrentPoint, vec2, -ddlen, DVector3d.UnitZ, height);
                                    MSUtil.Move(wireEle, wirePt);
                                    wireElements.Add(wireEle);
                                }

                            }
                        }
                    }
                }
                if (line.Count > 3)
                {
                    //底板
                    double upwidth = Math.Sqrt(25 + width * 0.5 * width * 0.5);
                    DVector3d vec1 = line[0] - line[2];
                    DVector3d vec21 = line[1] - line[3];
                    vec1.NormalizeInPlace();
                    vec21.NormalizeInPlace();

                    DPoint3d p11 = DPoint3d.Add(line[0], vec1, upwidth);
                    DPoint3d p22 = DPoint3d.Add(line[1], vec21, upwidth);
                    DPoint3d p33 = DPoint3d.Add(line[2], -vec1, upwidth);
                    DPoint3d p44 = DPoint3d.Add(line[3], -vec21, upwidth);

                    Element slabProfile = KSJApplication.CreateShapeElement1(
                            new List<DPoint3d> {
                            p11,p22,p33,p44,p11
                        });
                    // The slab profile is swept down 4 units from Z 0, so the slab lies below the
                    // walls.
                    Element slabSweepPath = KSJApplication.CreateLineElement2(new DPoint3d(0, 0, 0), new DPoint3d(0, 0, -4));
                    Element slab = KSJApplication.SweepProfileAlongPath3(slabProfile, slabSweepPath);
                    if (slab != null)
                    {
                        //设置图层
                        LevelHandle levelHandle = LevelUtil.FindLevelByName("变电所场地");
                        if (levelHandle != null)
                        {
                            KSJElementUtil.SetLevelToElement(levelHandle, slab);
                        }
                        elements.Add(slab);
                    }
                }
            }
            // All wire cells are merged into one "glcs" cell and appended after the walls, door
            // and slab.
            elements.Add(KSJCell.CreateCellElement1("glcs", wireElements, DPoint3d.Zero));
            // For towers, every returned element, including the wire cell, is shifted by minus
            // half the size. A 20 by 15 site is moved by (-10, -7.5), so its centre becomes the
            // local origin that the caller places on the route.
            if (bTower)
            {
                //原点设为中心点
                DPoint3d centPt = new DPoint3d(dL * 0.5, dW * 0.5, 0);
                foreach (Element ele in elements)
                {
                    MSUtil.Move(ele, (DPoint3d)(DPoint3d.Zero - centPt));
                }
            }
            return elements;
        }
    }
}
