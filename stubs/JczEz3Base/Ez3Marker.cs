// Plain stand-in for the marking controller (JczEz3Base), a device that is not here: one simulated
// controller with its config, a mark list run in memory, an IO word and a few axes.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;
using JczMath;
using JczTool;
using LanveVio;
using static JczEz3Base.Ez3Kernel;

namespace JczEz3Base
{
    /// <summary>The controller's config. Lengths are in the unit UnitType names (0 mm, 1 inch).</summary>
    public class MarkerCfg
    {
        public const int UNIT_MM = 0;
        public const int UNIT_INCH = 1;

        [Category("Unit")] public int UnitType { get; set; }
        [Category("Status")] public string strWaitForStartIO { get; set; } = "";
        [Category("Status")] public string strConnectHost { get; set; } = "";
        [Category("Status")] public string strAskHost { get; set; } = "";
        [Category("Status")] public string strWaitForHost { get; set; } = "";
        [Category("Correction")] public string CorrectFile { get; set; } = "";
        /// <summary>Where the beam goes after marking: 0 stays, 2..5 a box corner, 6 (AfterX, AfterY).</summary>
        [Category("After mark")] public int AfterMode { get; set; }
        [Category("After mark")] public double AfterX { get; set; }
        [Category("After mark")] public double AfterY { get; set; }
        [Category("Start IO")] public int MarkStartPort { get; set; }
        [Category("Start IO")] public bool MarkStartPortLowValid { get; set; }

        /// <summary>Converts the lengths to nUnit (mm or inch) and sets UnitType to it.</summary>
        public void ChangeUnit(int nUnit)
        {
            double dScale = (UnitType == UNIT_INCH ? 25.4 : 1) / (nUnit == UNIT_INCH ? 25.4 : 1);
            AfterX *= dScale;
            AfterY *= dScale;
            UnitType = nUnit;
        }

        internal MarkerCfg Copy()
        {
            return (MarkerCfg)MemberwiseClone();
        }
    }

    /// <summary>A point handed to the list calls; z is kept for the caller's sake.</summary>
    public struct Pt3d
    {
        public double x;
        public double y;
        public double z;
    }

    /// <summary>One command of a mark list.</summary>
    internal class E3MarkCmd
    {
        public enum CmdKind { Jump, Path, Points, Delay, Arc }

        public CmdKind Kind;
        public Pt2d[] Pts;
        public LorroviaMarkPen Pen;
        /// <summary>The delay in us, or the arc's angle in degrees.</summary>
        public double Value;
        /// <summary>Traced with the laser off at jump speed (red light).</summary>
        public bool Red;
        /// <summary>Arc: add the pen's laser-on / laser-off delays.</summary>
        public bool LaserOn, LaserOff;
    }

    /// <summary>A simulated axis: speeds, a home switch and a coordinate; moves finish at once.</summary>
    internal class E3Axis
    {
        public double MinSpeed, MaxSpeed = 100, AccTime = 0.1;
        public bool HaveHome = true, FinishHome;
        public double Coor;
    }

    /// <summary>
    /// The one simulated controller. It keeps its state while closed, as a device keeps its own;
    /// each open gives it a new id. Times: a jump takes its length at the pen's jump speed plus
    /// its jump delay, a mark its length at the mark speed plus the laser on/off delays.
    /// </summary>
    internal class E3Marker
    {
        public const int FLAG_REDLIGHT = 1 << 1;
        public const int FLAG_SELECT = 1 << 8;
        public const int FLAG_CONTMODE = 1 << 9;
        public const int FLAG_FLYMODE = 1 << 10;
        public const int FLAG_CALCTIME = 1 << 24;
        public const int FLAG_TWOENCODE = 1 << 26;
        /// <summary>The field in mm that the 16-bit DA range spans.</summary>
        public const double FIELD_SIZE = 100;
        /// <summary>The speed in mm/s of the simulated conveyor in fly marking.</summary>
        public const double FLY_SPEED = 100;

        static readonly E3Marker s_device = new E3Marker();
        static bool s_bOpen;

        public E3_ID Id;
        /// <summary>The serial index among the controllers: this one is the only one, 0.</summary>
        public int SN;
        /// <summary>Cfg is what SetMarkerCfg stored; Applied is the config in effect.</summary>
        public MarkerCfg Cfg = new MarkerCfg(), Applied = new MarkerCfg();
        public Pt2d Pos;
        public double Z;
        public ushort Port;
        /// <summary>The red (guide) light, on while switched on or while a box is traced.</summary>
        public bool RedLight;
        public int MarkCount, MakingTimeMs, CalcTimeMs;
        public bool HaveMsg;
        public string Msg = "";
        public int MsgParts, MsgPartTimeMs;

        public E3Doc ListDoc;
        public List<E3MarkCmd> List;
        public bool ListOpen;
        public int ListFlag;
        public LorroviaMarkPen ListPen;

        /// <summary>The device's own pen for the calibration patterns, which have no document.</summary>
        public LorroviaMarkPen CaliPen = new LorroviaMarkPen();
        public double[,] Cor3x3;
        public int Cor3x3DaSize, Cor3x3Mode;
        /// <summary>The last multi-point or fine grid stored: rows x cols measured points.</summary>
        public double[,] Grid;
        public int GridRows, GridCols;
        public double GridField;
        public E3Axis[] Axes = { new E3Axis(), new E3Axis(), new E3Axis(), new E3Axis() };

        public static E3_ID Open()
        {
            lock (s_device)
            {
                if (!s_bOpen)
                {
                    s_device.Id = E3Store.Add(s_device);
                    s_bOpen = true;
                }
                return s_device.Id;
            }
        }

        public void Close()
        {
            lock (s_device)
            {
                List = null;
                ListOpen = false;
                E3Store.Remove(Id);
                s_bOpen = false;
            }
        }

        public static E3Marker Find(E3_ID id)
        {
            return id == 0 ? null : E3Store.Find<E3Marker>(id);
        }

        public void Log(string str)
        {
            JLogFile.Log("Marker " + (ulong)Id + ": " + str);
        }

        /// <summary>Adds the outline of the entity and its children, each with its own pen and loops.</summary>
        public static void AddEnt(List<E3MarkCmd> cmds, E3Doc doc, E3Ent ent, Matrix2d mtx, bool bRed)
        {
            if (ent.IsHide)
                return;
            LorroviaMarkPen pen = doc.GetPen(ent.Pen) ?? doc.DefaultPen;
            for (int loop = 0; loop < pen.nMarkLoop && !pen.bDisableMark; loop++)
            {
                foreach (Pt2d[] line in ent.Lines)
                {
                    if (line.Length == 0)
                        continue;
                    Pt2d[] pts = new Pt2d[line.Length];
                    for (int i = 0; i < pts.Length; i++)
                        pts[i] = mtx == null ? line[i] : line[i] * mtx;
                    E3MarkCmd.CmdKind kind = pts.Length == 1 ? E3MarkCmd.CmdKind.Points : E3MarkCmd.CmdKind.Path;
                    cmds.Add(new E3MarkCmd { Kind = kind, Pts = pts, Pen = pen, Red = bRed });
                }
            }
            foreach (E3Ent child in ent.Children)
                AddEnt(cmds, doc, child, mtx, bRed);
        }

        /// <summary>
        /// Runs the commands from the current position and gives the time in seconds. In fly
        /// marking the part moves by vFly (mm/s), so every target is shifted by vFly times the time
        /// elapsed. With bMove false only the time is worked out.
        /// </summary>
        public double Run(List<E3MarkCmd> cmds, Pt2d vFly, bool bMove)
        {
            Pt2d pos = Pos;
            double t = 0;
            LorroviaMarkPen penJump = CaliPen;
            // Moves the beam to pt (moved by the part until the beam gets there) in the given time.
            Action<Pt2d, Func<double, double>> moveTo = (pt, time) =>
            {
                t += time(pos.Dist(pt + vFly * t));
                pos = pt + vFly * t;
            };
            Action<Pt2d, LorroviaMarkPen> jump = (pt, pen) => moveTo(pt, d => d <= 0 ? 0
                : d / pen.dJumpSpeed + 1e-6 * (d > pen.dJumpLengthLimit ? pen.nMaxJumpDelayTCUs : pen.nMinJumpDelayTCUs));
            foreach (E3MarkCmd cmd in cmds)
            {
                LorroviaMarkPen pen = cmd.Pen ?? penJump;
                double dSpeed = cmd.Red ? pen.dJumpSpeed : pen.dMarkSpeed;
                switch (cmd.Kind)
                {
                    case E3MarkCmd.CmdKind.Jump:
                        jump(cmd.Pts[0], pen);
                        break;
                    case E3MarkCmd.CmdKind.Path:
                        jump(cmd.Pts[0], pen);
                        t += cmd.Red ? 0 : 1e-6 * (pen.nStartTC + pen.nLaserOffTC);
                        for (int i = 1; i < cmd.Pts.Length; i++)
                            moveTo(cmd.Pts[i], d => d / dSpeed);
                        break;
                    case E3MarkCmd.CmdKind.Points:
                        foreach (Pt2d pt in cmd.Pts)
                        {
                            jump(pt, pen);
                            t += cmd.Red ? 0 : 1e-3 * pen.dPointTimeMs;
                        }
                        break;
                    case E3MarkCmd.CmdKind.Delay:
                        t += 1e-6 * cmd.Value;
                        break;
                    case E3MarkCmd.CmdKind.Arc:
                        Pt2d vec = pos - (cmd.Pts[0] + vFly * t);
                        double dAng = cmd.Value * Math.PI / 180;
                        t += (cmd.LaserOn ? 1e-6 * pen.nStartTC : 0) + (cmd.LaserOff ? 1e-6 * pen.nLaserOffTC : 0);
                        t += vec.Dist(new Pt2d()) * Math.Abs(dAng) / dSpeed;
                        vec.Rotate(dAng);
                        pos = cmd.Pts[0] + vFly * t + vec;
                        break;
                }
                if (bMove)
                    Log(string.Format(CultureInfo.InvariantCulture, "{0}{1} {2} -> {3:0.00000}:{4:0.00000} at {5:0.000} ms", cmd.Kind, cmd.Red ? " (red light)" : "",
                        cmd.Pts != null ? cmd.Pts.Length + " pt" : cmd.Value + " us", pos.X, pos.Y, t * 1000));
            }
            if (bMove)
                Pos = pos;
            return t;
        }

        /// <summary>Runs the commands nParts times and reports it as the last run.</summary>
        public void RunParts(List<E3MarkCmd> cmds, Pt2d vFly, int nParts, bool bCount)
        {
            double t = 0;
            for (int i = 0; i < nParts; i++)
                t += Run(cmds, vFly, true);
            MakingTimeMs = (int)Math.Round(t * 1000);
            if (bCount)
                MarkCount += nParts;
            HaveMsg = true;
            MsgParts = nParts;
            MsgPartTimeMs = MakingTimeMs / Math.Max(1, nParts);
            Msg = "Finish: " + nParts + " part(s), " + MakingTimeMs + " ms";
            Log(Msg);
        }

        /// <summary>Shows the config in a PropertyGrid with OK and Cancel; true when OK was pressed.</summary>
        public static bool ShowCfgDialog(MarkerCfg cfg)
        {
            using (Form dlg = new Form())
            {
                dlg.Text = "Marker config";
                dlg.Size = new System.Drawing.Size(420, 480);
                PropertyGrid grid = new PropertyGrid { Dock = DockStyle.Fill, SelectedObject = cfg };
                Button btnOk = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
                Button btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Bottom };
                dlg.Controls.Add(grid);
                dlg.Controls.Add(btnOk);
                dlg.Controls.Add(btnCancel);
                dlg.AcceptButton = btnOk;
                dlg.CancelButton = btnCancel;
                return dlg.ShowDialog() == DialogResult.OK;
            }
        }
    }
}
