// Plain stand-in for the marking controller's entry points in JczEz3Base.Ez3Kernel: open and config,
// the mark list, marking a document, moves, IO and axes, all on the simulated controller of Ez3Marker.cs.
using System.Collections.Generic;
using JczMath;
using LanveVio;

namespace JczEz3Base
{
    public static partial class Ez3Kernel
    {
        /// <summary>Opens the controller when it is closed and gives its id.</summary>
        public static E3_ID E3_MarkerGetFirstValidId()
        {
            return E3Marker.Open();
        }

        public static E3_ERR E3_CloseMarker(E3_ID idMarker)
        {
            E3Marker m = E3Marker.Find(idMarker);
            if (m == null)
                return E3_ERR.E3_ERR_IO_INVALID_IO;
            m.Log("close");
            m.Close();
            return E3_ERR.E3_ERR_NOERROR;
        }

        /// <summary>One of the controller's values into value.</summary>
        static E3_ERR GetValue<T>(E3_ID idMarker, System.Func<E3Marker, T> get, ref T value)
        {
            E3Marker m = E3Marker.Find(idMarker);
            if (m == null)
                return E3_ERR.E3_ERR_IO_INVALID_IO;
            value = get(m);
            return E3_ERR.E3_ERR_NOERROR;
        }

        public static E3_ERR E3_GetMarkerSN(E3_ID idMarker, ref int nSN)
        {
            return GetValue(idMarker, m => m.SN, ref nSN);
        }

        /// <summary>A copy of the stored config; an unknown id gives the default config.</summary>
        public static MarkerCfg GetMarkerCfg(E3_ID idMarker)
        {
            E3Marker m = E3Marker.Find(idMarker);
            return m == null ? new MarkerCfg() : m.Cfg.Copy();
        }

        public static E3_ERR SetMarkerCfg(E3_ID idMarker, MarkerCfg cfg)
        {
            E3Marker m = E3Marker.Find(idMarker);
            if (m == null)
                return E3_ERR.E3_ERR_IO_INVALID_IO;
            m.Cfg = cfg.Copy();
            return E3_ERR.E3_ERR_NOERROR;
        }

        /// <summary>Stores the four status strings; they take effect at once.</summary>
        public static E3_ERR SetMarkerCfgString(E3_ID idMarker, MarkerCfg cfg)
        {
            E3Marker m = E3Marker.Find(idMarker);
            if (m == null)
                return E3_ERR.E3_ERR_IO_INVALID_IO;
            foreach (MarkerCfg c in new[] { m.Cfg, m.Applied })
            {
                c.strWaitForStartIO = cfg.strWaitForStartIO;
                c.strConnectHost = cfg.strConnectHost;
                c.strAskHost = cfg.strAskHost;
                c.strWaitForHost = cfg.strWaitForHost;
            }
            return E3_ERR.E3_ERR_NOERROR;
        }

        /// <summary>bApply: the stored config takes effect; otherwise the config in effect is re-read.</summary>
        public static E3_ERR E3_MarkerUpdateParam(E3_ID idMarker, bool bApply)
        {
            E3Marker m = E3Marker.Find(idMarker);
            if (m == null)
                return E3_ERR.E3_ERR_IO_INVALID_IO;
            if (bApply)
                m.Applied = m.Cfg.Copy();
            else
                m.Cfg = m.Applied.Copy();
            return E3_ERR.E3_ERR_NOERROR;
        }

        /// <summary>Edits the config in a dialog; on OK it is stored and applied and bSet is true.</summary>
        public static E3_ERR E3_MarkerDlgSetCfg(E3_ID idMarker, ref bool bSet)
        {
            E3Marker m = E3Marker.Find(idMarker);
            if (m == null)
                return E3_ERR.E3_ERR_IO_INVALID_IO;
            MarkerCfg cfg = m.Cfg.Copy();
            bSet = E3Marker.ShowCfgDialog(cfg);
            if (bSet)
            {
                m.Cfg = cfg;
                m.Applied = cfg.Copy();
            }
            return E3_ERR.E3_ERR_NOERROR;
        }

        /// <summary>Opens a new mark list for the document, dropping one not yet run.</summary>
        public static E3_ERR E3_MarkerListReady(E3_ID idMarker, E3_ID idEntMgr, int nFlag)
        {
            E3Marker m = E3Marker.Find(idMarker);
            if (m == null)
                return E3_ERR.E3_ERR_IO_INVALID_IO;
            E3Doc doc = E3Store.Find<E3Doc>(idEntMgr);
            if (doc == null)
                return E3_ERR.E3_ERR_INVALID_ID;
            m.ListDoc = doc;
            m.List = new List<E3MarkCmd>();
            m.ListOpen = true;
            m.ListFlag = nFlag;
            m.ListPen = doc.GetPen(0);
            return E3_ERR.E3_ERR_NOERROR;
        }

        /// <summary>The controller if it has an open list, with err telling why not.</summary>
        static E3Marker OpenList(E3_ID idMarker, out E3_ERR err)
        {
            E3Marker m = E3Marker.Find(idMarker);
            err = m == null ? E3_ERR.E3_ERR_IO_INVALID_IO : m.ListOpen ? E3_ERR.E3_ERR_NOERROR : E3_ERR.E3_ERR_MARKER_LISTNOTREADY;
            return err == E3_ERR.E3_ERR_NOERROR ? m : null;
        }

        static E3_ERR AddPtsToList(E3_ID idMarker, E3MarkCmd.CmdKind kind, int nType, int nPen, int nCount, int nFlag, double[,] pts)
        {
            E3_ERR err;
            E3Marker m = OpenList(idMarker, out err);
            if (m == null)
                return err;
            LorroviaMarkPen pen = m.ListDoc.GetPen(nPen);
            if (pen == null || nCount < 1 || nCount > pts.GetLength(0))
                return E3_ERR.E3_ERR_PARAM;
            Pt2d[] ptBuf = new Pt2d[nCount];
            for (int i = 0; i < nCount; i++)
                ptBuf[i] = new Pt2d(pts[i, 0], pts[i, 1]);
            m.List.Add(new E3MarkCmd { Kind = kind, Pts = ptBuf, Pen = pen, Red = ((m.ListFlag | nFlag) & E3Marker.FLAG_REDLIGHT) != 0 });
            m.ListPen = pen;
            return E3_ERR.E3_ERR_NOERROR;
        }

        /// <summary>
        /// Adds a polyline of nCount points marked with pen nPen (nFlag: the red-light bit); nType,
        /// the curve's kind, changes nothing in how a polyline is marked.
        /// </summary>
        public static E3_ERR E3_MarkerCurveToList(E3_ID idMarker, int nType, int nPen, int nCount, int nFlag, double[,] pts)
        {
            return AddPtsToList(idMarker, E3MarkCmd.CmdKind.Path, nType, nPen, nCount, nFlag, pts);
        }

        /// <summary>Adds nCount points, each marked for the pen's point time.</summary>
        public static E3_ERR E3_MarkerPointsToList(E3_ID idMarker, int nType, int nPen, int nCount, int nFlag, double[,] pts)
        {
            return AddPtsToList(idMarker, E3MarkCmd.CmdKind.Points, nType, nPen, nCount, nFlag, pts);
        }

        public static E3_ERR E3_MarkerDelayUsToList(E3_ID idMarker, int nDelayUs)
        {
            E3_ERR err;
            E3Marker m = OpenList(idMarker, out err);
            if (m == null)
                return err;
            m.List.Add(new E3MarkCmd { Kind = E3MarkCmd.CmdKind.Delay, Value = nDelayUs });
            return E3_ERR.E3_ERR_NOERROR;
        }

        /// <summary>Adds a jump to the point with the list's current pen.</summary>
        public static E3_ERR E3_MarkerBasicJumpToPtList(E3_ID idMarker, Pt3d pt)
        {
            E3_ERR err;
            E3Marker m = OpenList(idMarker, out err);
            if (m == null)
                return err;
            m.List.Add(new E3MarkCmd { Kind = E3MarkCmd.CmdKind.Jump, Pts = new[] { new Pt2d(pt.x, pt.y) }, Pen = m.ListPen });
            return E3_ERR.E3_ERR_NOERROR;
        }

        /// <summary>
        /// Adds an arc from where the beam is about ptCen by dAngle degrees (positive counter-clockwise),
        /// with the list's current pen; bLaserOn / bLaserOff add that pen's laser delays.
        /// </summary>
        public static E3_ERR E3_MarkerArcMarkToPtList(E3_ID idMarker, Pt3d ptCen, double dAngle, bool bLaserOn, bool bLaserOff)
        {
            E3_ERR err;
            E3Marker m = OpenList(idMarker, out err);
            if (m == null)
                return err;
            m.List.Add(new E3MarkCmd
            {
                Kind = E3MarkCmd.CmdKind.Arc, Pts = new[] { new Pt2d(ptCen.x, ptCen.y) }, Value = dAngle, Pen = m.ListPen,
                LaserOn = bLaserOn, LaserOff = bLaserOff,
            });
            return E3_ERR.E3_ERR_NOERROR;
        }

        /// <summary>Adds a copy of the entity moved by the matrix values, with its pens.</summary>
        public static E3_ERR E3_MarkerMarkEntToList(E3_ID idMarker, ulong idEnt, double[] dMatrix)
        {
            E3_ERR err;
            E3Marker m = OpenList(idMarker, out err);
            if (m == null)
                return err;
            E3Ent ent = E3Store.Find<E3Ent>((E3_ID)idEnt);
            if (ent == null)
                return E3_ERR.E3_ERR_INVALID_ID;
            E3Marker.AddEnt(m.List, m.ListDoc, ent, dMatrix == null ? null : new Matrix2d { Values = dMatrix },
                (m.ListFlag & E3Marker.FLAG_REDLIGHT) != 0);
            return E3_ERR.E3_ERR_NOERROR;
        }

        /// <summary>Closes the list to further commands; a list not yet run can still be run.</summary>
        public static E3_ERR E3_MarkerListEnd(E3_ID idMarker)
        {
            E3_ERR err;
            E3Marker m = OpenList(idMarker, out err);
            if (m == null)
                return err;
            m.ListOpen = false;
            return E3_ERR.E3_ERR_NOERROR;
        }

        /// <summary>
        /// Runs the list made since E3_MarkerListReady (or the last run); a red-light list is not
        /// counted. A list still open takes further commands for the next run.
        /// </summary>
        public static E3_ERR E3_MarkerWaitForFinish(E3_ID idMarker)
        {
            E3Marker m = E3Marker.Find(idMarker);
            if (m == null)
                return E3_ERR.E3_ERR_IO_INVALID_IO;
            if (m.List == null)
                return E3_ERR.E3_ERR_MARKER_LISTNOTREADY;
            List<E3MarkCmd> cmds = m.List;
            m.List = m.ListOpen ? new List<E3MarkCmd>() : null;
            m.RunParts(cmds, new Pt2d(), 1, (m.ListFlag & E3Marker.FLAG_REDLIGHT) == 0);
            return E3_ERR.E3_ERR_NOERROR;
        }

        public static E3_ERR E3_MarkerMarkEnt2(E3_ID idMarker, E3_ID idEntMgr, E3_ID idEnt, int nFlag, int nStartPart, int nMaxPart)
        {
            return E3_MarkerMarkEnt(idMarker, idEntMgr, idEnt, nFlag, null, nStartPart, nMaxPart);
        }

        /// <summary>
        /// Marks the entity idEnt of the document (0: the current layer, a layer id: that layer),
        /// moved by the matrix values when given. Flags: select marks only the pick; red light
        /// traces the box once at jump speed; continue marks parts nStartPart..nMaxPart-1 one after
        /// another (none is refused), else one part; fly and two-encoder follow a part moving in X and
        /// Y at FLY_SPEED; bit 24 only works out the time (E3_MarkerGetCalcMarkTime).
        /// </summary>
        public static E3_ERR E3_MarkerMarkEnt(E3_ID idMarker, E3_ID idEntMgr, E3_ID idEnt, int nFlag, double[] dMatrix, int nStartPart, int nMaxPart)
        {
            E3Marker m = E3Marker.Find(idMarker);
            if (m == null)
                return E3_ERR.E3_ERR_IO_INVALID_IO;
            E3Doc doc = E3Store.Find<E3Doc>(idEntMgr);
            if (doc == null)
                return E3_ERR.E3_ERR_INVALID_ID;
            List<E3Ent> ents = new List<E3Ent>();
            E3Ent ent = idEnt == 0 ? doc.CurLayer : E3Store.Find<E3Ent>(idEnt);
            if (ent == null || doc.LayerOf(ent) == null)
                return E3_ERR.E3_ERR_INVALID_ID;
            ents.AddRange(ent.Type == JEntType.LAYER ? ent.Children : new List<E3Ent> { ent });
            if ((nFlag & E3Marker.FLAG_SELECT) != 0)
                ents.RemoveAll(e => !e.IsPick);
            Matrix2d mtx = dMatrix == null ? null : new Matrix2d { Values = dMatrix };
            Pt2d vFly = new Pt2d((nFlag & E3Marker.FLAG_FLYMODE) != 0 ? E3Marker.FLY_SPEED : 0, (nFlag & E3Marker.FLAG_TWOENCODE) != 0 ? E3Marker.FLY_SPEED : 0);

            List<E3MarkCmd> cmds = new List<E3MarkCmd>();
            if ((nFlag & E3Marker.FLAG_REDLIGHT) != 0)
            {
                Box2d box = new Box2d();
                foreach (E3Ent e in ents)
                    if (!e.IsHide && e.HasOutline)
                        box.Union(e.GetBox());
                if (ents.Count > 0 && box.Width >= 0)
                {
                    Pt2d[] pts = box.GetPoints();
                    for (int i = 0; i < pts.Length && mtx != null; i++)
                        pts[i] = pts[i] * mtx;
                    cmds.Add(new E3MarkCmd { Kind = E3MarkCmd.CmdKind.Path, Pts = pts, Pen = doc.GetPen(ents[0].Pen) ?? doc.DefaultPen, Red = true });
                }
                m.RedLight = true;
                m.RunParts(cmds, vFly, 1, false);
                m.RedLight = false;
                return E3_ERR.E3_ERR_NOERROR;
            }
            foreach (E3Ent e in ents)
                E3Marker.AddEnt(cmds, doc, e, mtx, false);
            if ((nFlag & E3Marker.FLAG_CALCTIME) != 0)
            {
                m.CalcTimeMs = (int)System.Math.Round(m.Run(cmds, vFly, false) * 1000);
                return E3_ERR.E3_ERR_NOERROR;
            }
            int nParts = (nFlag & E3Marker.FLAG_CONTMODE) != 0 ? nMaxPart - nStartPart : 1;
            if (nParts < 1)
                return E3_ERR.E3_ERR_PARAM;
            m.RunParts(cmds, vFly, nParts, true);
            return E3_ERR.E3_ERR_NOERROR;
        }

        /// <summary>The number of parts marked since the controller was made.</summary>
        public static E3_ERR E3_MarkerGetMarkCount(E3_ID idMarker, ref int nCount)
        {
            return GetValue(idMarker, m => m.MarkCount, ref nCount);
        }

        public static E3_ERR E3_MarkerGetMakingTime(E3_ID idMarker, ref int nTimeMs)
        {
            return GetValue(idMarker, m => m.MakingTimeMs, ref nTimeMs);
        }

        public static E3_ERR E3_MarkerGetCalcMarkTime(E3_ID idMarker, ref int nTimeMs)
        {
            return GetValue(idMarker, m => m.CalcTimeMs, ref nTimeMs);
        }

        /// <summary>The finish message of the last run, given once.</summary>
        public static E3_ERR E3_MarkerGetMsg(E3_ID idMarker, ref bool bHaveMsg, ref string strMsg, ref int nPartCount, ref int nPartTimeMs)
        {
            E3Marker m = E3Marker.Find(idMarker);
            if (m == null)
                return E3_ERR.E3_ERR_IO_INVALID_IO;
            bHaveMsg = m.HaveMsg;
            if (m.HaveMsg)
            {
                strMsg = m.Msg;
                nPartCount = m.MsgParts;
                nPartTimeMs = m.MsgPartTimeMs;
                m.HaveMsg = false;
            }
            return E3_ERR.E3_ERR_NOERROR;
        }

        public static E3_ERR E3_MarkerJumpTo(E3_ID idMarker, double x, double y, double z, double dSpeed)
        {
            E3Marker m = E3Marker.Find(idMarker);
            if (m == null)
                return E3_ERR.E3_ERR_IO_INVALID_IO;
            if (dSpeed <= 0)
                return E3_ERR.E3_ERR_PARAM;
            m.Pos = new Pt2d(x, y);
            m.Z = z;
            m.Log("jump to " + x + ":" + y + ":" + z + " at " + dSpeed + " mm/s");
            return E3_ERR.E3_ERR_NOERROR;
        }

        public static E3_ERR E3_MarkerGetPos(E3_ID idMarker, ref double x, ref double y, ref double z)
        {
            E3Marker m = E3Marker.Find(idMarker);
            if (m == null)
                return E3_ERR.E3_ERR_IO_INVALID_IO;
            x = m.Pos.X;
            y = m.Pos.Y;
            z = m.Z;
            return E3_ERR.E3_ERR_NOERROR;
        }

        /// <summary>Drops the list not yet run.</summary>
        public static E3_ERR E3_MarkerStop(E3_ID idMarker)
        {
            E3Marker m = E3Marker.Find(idMarker);
            if (m == null)
                return E3_ERR.E3_ERR_IO_INVALID_IO;
            m.List = null;
            m.ListOpen = false;
            m.Log("stop");
            return E3_ERR.E3_ERR_NOERROR;
        }

        public static E3_ERR E3_MarkerSwitchRedLight(E3_ID idMarker, bool bOn)
        {
            E3Marker m = E3Marker.Find(idMarker);
            if (m == null)
                return E3_ERR.E3_ERR_IO_INVALID_IO;
            m.RedLight = bOn;
            m.Log("red light " + (bOn ? "on" : "off"));
            return E3_ERR.E3_ERR_NOERROR;
        }

        public static E3_ERR E3_MarkerWritePort(E3_ID idMarker, ushort usPort)
        {
            E3Marker m = E3Marker.Find(idMarker);
            if (m == null)
                return E3_ERR.E3_ERR_IO_INVALID_IO;
            m.Port = usPort;
            m.Log("out " + usPort.ToString("X4"));
            return E3_ERR.E3_ERR_NOERROR;
        }

        public static E3_ERR E3_MarkerGetWritePort(E3_ID idMarker, ref ushort usPort)
        {
            return GetValue(idMarker, m => m.Port, ref usPort);
        }

        /// <summary>The inputs are wired back to the outputs, so this reads the output word.</summary>
        public static E3_ERR E3_MarkerReadPort(E3_ID idMarker, ref ushort usPort)
        {
            return E3_MarkerGetWritePort(idMarker, ref usPort);
        }

        /// <summary>The controller's axis, with err telling why there is none.</summary>
        static E3Axis FindAxis(E3_ID idMarker, int nAxis, out E3_ERR err)
        {
            E3Marker m = E3Marker.Find(idMarker);
            err = m == null ? E3_ERR.E3_ERR_IO_INVALID_IO : nAxis < 0 || nAxis >= m.Axes.Length ? E3_ERR.E3_ERR_PARAM : E3_ERR.E3_ERR_NOERROR;
            return err == E3_ERR.E3_ERR_NOERROR ? m.Axes[nAxis] : null;
        }

        /// <summary>Moves finish at once, so the axis already stands; only the index is checked.</summary>
        public static E3_ERR E3_AxisStopMoving(E3_ID idMarker, int nAxis)
        {
            E3_ERR err;
            FindAxis(idMarker, nAxis, out err);
            return err;
        }

        public static E3_ERR E3_IsAxisHaveHome(E3_ID idMarker, int nAxis, ref bool bHaveHome, ref bool bFinishHome)
        {
            E3_ERR err;
            E3Axis axis = FindAxis(idMarker, nAxis, out err);
            if (axis == null)
                return err;
            bHaveHome = axis.HaveHome;
            bFinishHome = axis.FinishHome;
            return E3_ERR.E3_ERR_NOERROR;
        }

        /// <summary>Resets every axis: coordinate 0, not homed.</summary>
        public static E3_ERR E3_InitAllAxis(E3_ID idMarker)
        {
            E3Marker m = E3Marker.Find(idMarker);
            if (m == null)
                return E3_ERR.E3_ERR_IO_INVALID_IO;
            foreach (E3Axis axis in m.Axes)
            {
                axis.Coor = 0;
                axis.FinishHome = false;
            }
            return E3_ERR.E3_ERR_NOERROR;
        }

        public static E3_ERR E3_SetAxisSpeedParam(E3_ID idMarker, int nAxis, double dMinSpeed, double dMaxSpeed, double dAccTime)
        {
            E3_ERR err;
            E3Axis axis = FindAxis(idMarker, nAxis, out err);
            if (axis == null)
                return err;
            axis.MinSpeed = dMinSpeed;
            axis.MaxSpeed = dMaxSpeed;
            axis.AccTime = dAccTime;
            return E3_ERR.E3_ERR_NOERROR;
        }

        /// <summary>The move finishes at once, so bWait changes nothing.</summary>
        public static E3_ERR E3_AxisMoveTo(E3_ID idMarker, int nAxis, double dPos, bool bWait)
        {
            E3_ERR err;
            E3Axis axis = FindAxis(idMarker, nAxis, out err);
            if (axis == null)
                return err;
            axis.Coor = dPos;
            return E3_ERR.E3_ERR_NOERROR;
        }

        /// <summary>Goes to the home switch, which is coordinate 0, and marks the axis homed.</summary>
        public static E3_ERR E3_AxisHome(E3_ID idMarker, int nAxis, bool bWait)
        {
            E3_ERR err;
            E3Axis axis = FindAxis(idMarker, nAxis, out err);
            if (axis == null)
                return err;
            axis.Coor = 0;
            axis.FinishHome = true;
            return E3_ERR.E3_ERR_NOERROR;
        }

        public static E3_ERR E3_GetAxisCoor(E3_ID idMarker, int nAxis, ref double dCoor)
        {
            E3_ERR err;
            E3Axis axis = FindAxis(idMarker, nAxis, out err);
            if (axis == null)
                return err;
            dCoor = axis.Coor;
            return E3_ERR.E3_ERR_NOERROR;
        }
    }
}
