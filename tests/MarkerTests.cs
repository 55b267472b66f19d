/*
 * Drives EzdMarker against the simulated controller and checks what it does through the scan
 * position, the last mark time, the list index and the controller's log. Logged keeps only the log
 * lines written while an action runs and tagged with this marker's id, and Ends pulls the end
 * point of each logged command, so most checks compare motion as lists of points. Documents supply
 * the pens; SetPen edits a pen and writes it back, which tests use to zero delays or set loops and
 * end compensation. Each test opens and disposes its own marker, and the config dialog is answered
 * by the timer AnswerDialog arms.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using JczEz3Base;
using JczMath;
using JczTool;
using LanveVio;
using Xunit;
using static JczEz3Base.Ez3Kernel;

namespace LanveVio.Tests
{
    /// <summary>EzdMarker on the simulated controller, as a program uses it.</summary>
    public class MarkerTests
    {
        static EzdMarker Open()
        {
            // Every test works in millimetres, so all positions and sizes below are in mm.
            return new EzdMarker(MarkerCfg.UNIT_MM);
        }

        static Pt2d Pos(EzdMarker m)
        {
            Pt2d pt = new Pt2d();
            m.GetScanPos(ref pt);
            return pt;
        }

        static void AssertPos(EzdMarker m, double x, double y)
        {
            Pt2d pt = Pos(m);
            Assert.Equal(x, pt.X, 6);
            Assert.Equal(y, pt.Y, 6);
        }

        static int Time(EzdMarker m)
        {
            int nMs = 0;
            string strErr = null;
            // The call must succeed; the result is the last mark's time in whole milliseconds.
            Assert.True(m.GetLastMarkTime(ref nMs, ref strErr));
            return nMs;
        }

        /// <summary>What the controller logged while act ran (the text after "Marker id: ").</summary>
        static List<string> Logged(EzdMarker m, Action act)
        {
            string strFile = JLogFile.LogFilePath;
            // The size before act marks where its output starts, so older entries are skipped; a
            // missing file counts as empty.
            long nStart = File.Exists(strFile) ? new FileInfo(strFile).Length : 0;
            act();
            // Only lines tagged with this marker's id are kept, so other markers writing to the
            // same log do not mix in.
            string strTag = "Marker " + (ulong)m.Id_Marker + ": ";
            // FileShare.ReadWrite lets the file be read while the logger still holds it open for
            // writing.
            using (FileStream fs = new FileStream(strFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                fs.Seek(nStart, SeekOrigin.Begin);
                // Lines are split on \n and trimmed, so \r\n endings leave no stray \r.
                return new StreamReader(fs).ReadToEnd().Split('\n').Where(l => l.Contains(strTag))
                    .Select(l => l.Substring(l.IndexOf(strTag) + strTag.Length).Trim()).ToList();
            }
        }

        /// <summary>The end points the log gives for each command ("... -> x:y at t ms").</summary>
        static Pt2d[] Ends(List<string> log)
        {
            return log.Where(l => l.Contains(" -> ")).Select(l =>
            {
                // Takes the first word after the arrow, an x:y pair, parsed with the invariant
                // culture so a comma-decimal culture cannot break it.
                string[] xy = l.Substring(l.IndexOf(" -> ") + 4).Split(' ')[0].Split(':');
                return new Pt2d(double.Parse(xy[0], CultureInfo.InvariantCulture), double.Parse(xy[1], CultureInfo.InvariantCulture));
            }).ToArray();
        }

        static Curve2d Curve(int nPen, params double[] xy)
        {
            double[,] pts = new double[xy.Length / 2, 2];
            for (int i = 0; i < xy.Length / 2; i++)
            {
                pts[i, 0] = xy[2 * i];
                pts[i, 1] = xy[2 * i + 1];
            }
            // Same point packing as the geometry tests, with the curve's pen set to nPen.
            return new Curve2d(1, nPen, xy.Length / 2, 0, 0, pts);
        }

        static Curve2dGroup Curves(params Curve2d[] curves)
        {
            Curve2dGroup g = new Curve2dGroup();
            foreach (Curve2d c in curves)
                g.AddCurve(c);
            return g;
        }

        static Point2dGroup Points(int nPen, params Pt2d[] pts)
        {
            Point2dGroup g = new Point2dGroup();
            g.AddPoint2d(new Point2d(1, nPen, 0, 0, pts));
            return g;
        }

        static void SetPen(JczEntMgr doc, int nPen, Action<LorroviaMarkPen> edit)
        {
            // The pen is read, edited and written back; the write must succeed, so a mark never
            // runs silently on old values.
            LorroviaMarkPen pen = doc.GetMarkerPen(nPen, true);
            edit(pen);
            Assert.True(doc.SetMarkerPenParam(nPen, true, pen));
        }

        /// <summary>Grid of nRow x nCol points, step apart, x stretched by kx, row by row from (x0, y0).</summary>
        static Pt2d[] Grid(int nRow, int nCol, double x0, double step, double kx)
        {
            Pt2d[] pts = new Pt2d[nRow * nCol];
            for (int i = 0; i < pts.Length; i++)
                pts[i] = new Pt2d((x0 + i % nCol * step) * kx, x0 + i / nCol * step);
            return pts;
        }

        /// <summary>When the config dialog shows, edits its config and presses OK or Cancel.</summary>
        static void AnswerDialog(Action<MarkerCfg> edit, bool bOk)
        {
            // A WinForms timer ticks on the UI message loop, so it fires while ShowDev's dialog is
            // open; it must be armed before that call.
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                foreach (Form dlg in Application.OpenForms)
                {
                    // The config dialog is recognised by its PropertyGrid, whose selected object
                    // is the MarkerCfg being edited.
                    PropertyGrid grid = dlg.Controls.OfType<PropertyGrid>().FirstOrDefault();
                    if (grid == null)
                        continue;
                    // Stopped first so a later tick cannot act again on this dialog or on the next
                    // one.
                    timer.Stop();
                    edit((MarkerCfg)grid.SelectedObject);
                    (bOk ? dlg.AcceptButton : dlg.CancelButton).PerformClick();
                    return;
                }
            };
            timer.Start();
        }

        [Fact]
        public void OpenAndConfigure_ConvertsUnitsStoresAndShowsTheConfig()
        {
            EzdMarker mm = Open();
            Assert.True(mm.IsValidMarker);
            // 25.4 mm is written to the config; the inch marker opened below reads it back as 1.0.
            mm.Cfg.AfterX = 25.4;
            mm.ChangeAndUpdateCfg();
            // Dispose may be called twice; afterwards the marker is no longer valid.
            mm.Dispose();
            mm.Dispose();
            Assert.False(mm.IsValidMarker);

            EzdMarker inch = new EzdMarker(MarkerCfg.UNIT_INCH);
            Assert.Equal(1.0, inch.Cfg.AfterX, 9);
            // A marker built from an existing Id_Marker shares that marker, unit included.
            EzdMarker same = new EzdMarker(inch.Id_Marker);
            Assert.Equal(MarkerCfg.UNIT_INCH, same.Cfg.UnitType);
            // UpdateCfgString on one instance, then RefreshCfgParam on the other, makes the other
            // see the config strings.
            inch.UpdateCfgString();
            same.RefreshCfgParam();
            Assert.Equal("Wait for start io", same.Cfg.strWaitForStartIO);

            // OK stores the edit, so AfterY reads 7; the next dialog sets 9 but is cancelled, and
            // AfterY stays 7.
            AnswerDialog(cfg => cfg.AfterY = 7, true);
            same.ShowDev();
            same.RefreshCfgParam();
            Assert.Equal(7, same.Cfg.AfterY);
            AnswerDialog(cfg => cfg.AfterY = 9, false);
            same.ShowDev();
            same.RefreshCfgParam();
            Assert.Equal(7, same.Cfg.AfterY);

            JczEntMgr doc = new JczEntMgr(0);
            // Pen -1 is edited like any other; UpDataDefultPenFromParamLib then resets it, so its
            // MarkSpeed equals that of a new LorroviaMarkPen.
            SetPen(doc, -1, p => p.MarkSpeed = 123);
            Assert.Equal(123, doc.GetMarkerPen(-1, false).MarkSpeed);
            same.UpDataDefultPenFromParamLib(doc.ID);
            Assert.Equal(new LorroviaMarkPen().MarkSpeed, doc.GetMarkerPen(-1, false).MarkSpeed);
            same.Dispose();
            doc.Dispose();
        }

        [Fact]
        public void CalibrateGalvo_MarksPatternsStoresTablesAndWritesFiles()
        {
            EzdMarker m = Open();
            // List index before the marks; each marking call below adds one, six in all by the
            // later check.
            int nCount = m.GetCurListIndex();
            Assert.True(m.MarkCorStdPoint(26214, 2621));
            m.MarkType = 0;
            Assert.True(m.MarkCorStdPoint_All(100, 80));
            Assert.True(m.MarkStdCheckLines());
            // The cross lines at (5, 5) leave the beam there with the first flag pair and at (6,
            // 5) with the second.
            Assert.True(m.MarkCrossLines(new[] { new Pt2d(5, 5) }, 2, true, false));
            AssertPos(m, 5, 5);
            Assert.True(m.MarkCrossLines(new[] { new Pt2d(5, 5) }, 2, false, true));
            AssertPos(m, 6, 5);
            JczEntMgr doc = new JczEntMgr(0);
            // Zero laser and jump delays and a huge jump speed leave only the marked length in the
            // timing.
            SetPen(doc, 0, p => { p.nStartTC = p.nLaserOffTC = p.nMinJumpDelayTCUs = p.nMaxJumpDelayTCUs = 0; p.dJumpSpeed = 1e9; });
            Pt2d[] cens = { new Pt2d(5, 5), new Pt2d(-5, 0) };
            // Each centre gets four circles, radius 1 down to 0.25 in steps of 0.25; each logged
            // end lies on one of them, so its distance from the centre is the radius, the first
            // four around (5, 5) and the rest around (-5, 0).
            Pt2d[] starts = Ends(Logged(m, () => Assert.True(m.MarkCircleLines(doc, cens, 1.0, 0.25))));
            Assert.Equal(new[] { 1, 0.75, 0.5, 0.25, 1, 0.75, 0.5, 0.25 }, starts.Select((p, i) => Math.Round(p.Dist(cens[i / 4]), 4)));
            // Their lengths, 2 x 2.5 x 2pi mm at 1000 mm/s, make the time.
            Assert.Equal(31, Time(m));
            // Six marks since nCount: the standard points twice, the check lines, two cross-line
            // marks and the circles.
            Assert.Equal(nCount + 6, m.GetCurListIndex());

            Pt2d[] pt9 = Grid(3, 3, -40, 40, 1);
            Assert.True(m.Set3x3PointCor(26214, 0, pt9));
            string strDir = Application.StartupPath;
            // The _All calls write their correction tables as files in the Param folder under the
            // program's start path.
            string[] strFiles = { strDir + @"\Param\DefLmc.cor", strDir + @"\Param\DefLmcMulti.cor" };
            Assert.True(m.Set3x3PointCor_All(100, 80, 0, pt9));
            Assert.True(m.SetMultiPointCor_All(100, 3, 5, Grid(3, 5, -50, 25, 1)));
            // The first table line holds four numbers, all -40 for the 3 x 3 pattern and all -50
            // for the 3 x 5 one; the files have two header lines plus one per point, 2 + 9 = 11
            // and 2 + 15 = 17.
            Assert.Equal(new[] { "-40 -40 -40 -40", "-50 -50 -50 -50" }, strFiles.Select(f => File.ReadAllLines(f)[2]));
            Assert.Equal(new[] { 11, 17 }, strFiles.Select(f => File.ReadAllLines(f).Length));
            // The first two numbers of each line walk the nominal grid row by row: y at -50, 0 and
            // 50 across the 100 field, x from -50 to 50 in steps of 25, whatever y the given
            // points had.
            Assert.Equal(from y in new[] { -50, 0, 50 } from x in new[] { -50, -25, 0, 25, 50 } select x + " " + y,
                File.ReadAllLines(strFiles[1]).Skip(2).Select(l => string.Join(" ", l.Split(' ').Take(2))));
            // The files are removed so later runs do not find them.
            foreach (string f in strFiles)
                File.Delete(f);
            m.MarkType = 1;
            Assert.True(m.Set3x3PointCor_All(100, 80, 0, pt9));

            double dKxy = 0;
            // A measured grid stretched in x by 1.02 is read back by GetKxy as that factor; the
            // same holds for 0.98 and for the fine 65 x 65 grid, which at step 1.5 from -48 spans
            // -48 to 48.
            Assert.True(m.SetMultiPointCor(100, 5, 5, Grid(5, 5, -50, 25, 1.02)));
            Assert.True(m.GetKxy(ref dKxy));
            Assert.Equal(1.02, dKxy, 9);
            Assert.True(m.SetMultiPointCor_All(100, 5, 5, Grid(5, 5, -50, 25, 0.98)));
            Assert.True(m.GetKxy(ref dKxy));
            Assert.Equal(0.98, dKxy, 9);
            Assert.True(m.SetFineMultiPointCor(Grid(65, 65, -48, 1.5, 1.01)));
            Assert.True(m.GetKxy(ref dKxy));
            Assert.Equal(1.01, dKxy, 9);
            m.Dispose();
            doc.Dispose();
        }

        [Fact]
        public void MoveTheBeam_GoesToPositionsAndTheAfterMarkCorner()
        {
            EzdMarker m = Open();
            m.GoToPos(new Pt2d(3, 4), 0, 1000);
            AssertPos(m, 3, 4);
            m.GotoCenter();
            AssertPos(m, 0, 0);
            Box2d box = new Box2d(1, 2, 5, 6);
            m.Cfg.AfterX = -3;
            m.Cfg.AfterY = -4;
            // Expected ends for modes 1 to 6 with the box (1, 2)-(5, 6): the centre, then the
            // corners top left, top right, bottom right and bottom left, then the AfterX, AfterY
            // point (-3, -4).
            double[][] expect = { new double[] { 0, 0 }, new double[] { 1, 6 }, new double[] { 5, 6 }, new double[] { 5, 2 }, new double[] { 1, 2 }, new double[] { -3, -4 } };
            for (int nMode = 1; nMode <= 6; nMode++)
            {
                // Each mode starts from (9, 9), so reaching the expected point shows a real move.
                m.GoToPos(new Pt2d(9, 9), 0, 1000);
                m.Cfg.AfterMode = nMode;
                m.GotoAfterPos(box);
                AssertPos(m, expect[nMode - 1][0], expect[nMode - 1][1]);
            }
            // Mode 0 with another box leaves the beam at (-3, -4), where mode 6 put it.
            m.Cfg.AfterMode = 0;
            m.GotoAfterPos(new Box2d(20, 20, 30, 30));
            AssertPos(m, -3, -4);
            // StopMark logs a stop command for this marker.
            Assert.Contains("stop", Logged(m, m.StopMark));
            m.Dispose();
        }

        [Fact]
        public void Io_ReadsTheOutputsWiredBackAndFindsEdges()
        {
            EzdMarker m = Open();
            // All outputs low first; on the simulated controller the outputs read back as inputs.
            for (int i = 0; i < 16; i++)
                m.SetOutPort(i, false, 0);
            m.SetOutPort(3, true, 0);
            Assert.True(m.GetOutHighList()[3]);
            Assert.True(m.GetInHighList()[3]);
            Assert.True(m.CheckInputLockOK(1 << 3, 1 << 4));
            Assert.False(m.CheckInputLockOK(1 << 4, 0));

            // A pulse on port 7 with 20 sets the port word to 0088 hex, bits 3 and 7, then back to
            // 0008, leaving 7 low.
            Assert.Equal(new[] { "out 0088", "out 0008" }, Logged(m, () => m.SetOutPort(7, true, 20)));
            Assert.False(m.GetOutHighList()[7]);
            m.SetRedLightPortOut(true, 8);
            Assert.True(m.GetOutHighList()[8]);
            m.MarkType = 0;
            Assert.Contains("red light on", Logged(m, () => m.SetRedLightPortOut(true, -1)));

            // GetStartIn reports an edge once: the rise on port 5 is seen by the first read and
            // not by the second.
            m.Cfg.MarkStartPort = 5;
            Assert.False(m.GetStartIn());
            m.SetOutPort(5, true, 0);
            Assert.True(m.GetStartIn());
            Assert.False(m.GetStartIn());
            // With MarkStartPortLowValid the start is a fall: the high port gives nothing, and
            // dropping it low is reported.
            m.Cfg.MarkStartPortLowValid = true;
            Assert.False(m.GetStartIn());
            m.SetOutPort(5, false, 0);
            Assert.True(m.GetStartIn());

            bool[] bLow = new bool[16];
            bLow[6] = true;
            m.SetOutPort(6, true, 0);
            // bLow marks input 6 as active low; the first call, with true, reports nothing
            // although 6 is high.
            Assert.DoesNotContain(true, m.GetSetInputIn(bLow, true));
            m.SetOutPort(2, true, 0);
            m.SetOutPort(6, false, 0);
            // The second call reports the changes since: input 2 rose and input 6, active low,
            // fell; input 3, high throughout, is not reported.
            bool[] bEdge = m.GetSetInputIn(bLow, false);
            Assert.True(bEdge[2]);
            Assert.True(bEdge[6]);
            Assert.False(bEdge[3]);
            m.Dispose();
        }

        [Fact]
        public void Axes_MoveHomeAndReset()
        {
            EzdMarker m = Open();
            string strErr = null;
            bool bHaveHome = false, bFinishHome = true;
            double dCoor = 0;
            // After the reset axis 1 has a home but has not homed yet.
            Assert.True(m.ReSetAxis(ref strErr));
            Assert.True(m.GetAxisHomeState(1, ref bHaveHome, ref bFinishHome, ref strErr));
            Assert.True(bHaveHome);
            Assert.False(bFinishHome);
            // Move parameters are set before the move, which then reaches exactly 12.5.
            Assert.True(m.SetAxisMoveParam(1, 200, 10, 0.2, ref strErr));
            Assert.True(m.AxisMove(1, 12.5, ref strErr));
            Assert.True(m.GetAxisCoor(1, ref dCoor, ref strErr));
            Assert.Equal(12.5, dCoor);
            Assert.True(m.StopAxis(1, ref strErr));
            // Homing finishes and brings the coordinate back to 0.
            Assert.True(m.AxisHome(1, ref strErr));
            Assert.True(m.GetAxisHomeState(1, ref bHaveHome, ref bFinishHome, ref strErr));
            Assert.True(bFinishHome);
            Assert.True(m.GetAxisCoor(1, ref dCoor, ref strErr));
            Assert.Equal(0, dCoor);
            // Axis 9 is refused, and the error text begins with the method name and Fail.
            Assert.False(m.AxisMove(9, 1, ref strErr));
            Assert.StartsWith("AxisMove->Fail", strErr);
            m.Dispose();
        }

        [Fact]
        public void DaSizeConversion_MarksTheSamePatternAsTheMmSizes()
        {
            EzdMarker m = Open();
            m.MarkType = 0;
            // The same standard pattern in MarkType 0 and 1 must land within 0.001 mm at all 18
            // logged ends.
            Pt2d[] mm = Ends(Logged(m, () => Assert.True(m.MarkCorStdPoint_All(100, 80))));
            m.MarkType = 1;
            Pt2d[] da = Ends(Logged(m, () => Assert.True(m.MarkCorStdPoint_All(100, 80))));
            Pt2d[] raw = Ends(Logged(m, () => Assert.True(m.MarkCorStdPoint(26214, 2621))));
            Assert.Equal(18, mm.Length);
            Assert.Equal(new Pt2d(40, 42), mm[17]);
            Assert.All(mm.Zip(da, (a, b) => a.Dist(b)), d => Assert.True(d < 0.001));
            // MarkCorStdPoint with these values gives exactly the MarkType 1 ends.
            Assert.Equal(da, raw);
            m.Dispose();
        }

        [Fact]
        public void NoMarkerOrAPortOutOfRange_IsHarmless()
        {
            // A marker built from id 0 is not valid; every call must fail or do nothing instead of
            // throwing.
            EzdMarker none = new EzdMarker((E3_ID)0);
            string strErr = null;
            bool bHave = false;
            string strMsg = null;
            int nParts = 0, nTime = 0;
            Assert.False(none.IsValidMarker);
            Assert.False(none.MarkEntity(0, 0, false, false, false, 0, 1, ref strErr));
            Assert.Equal("MarkEntity->Mark is Null", strErr);
            // The overload that returns E3_ERR reports E3_ERR_IO_INVALID_IO instead of a message.
            Assert.Equal(E3_ERR.E3_ERR_IO_INVALID_IO, none.MarkEntity(0, 0, false, false, false, false, false, 0, 1));
            Assert.False(none.MarkCorStdPoint_All(100, 80));
            Assert.False(none.MarkCurveGroup(null, Curves(Curve(0, 0, 0, 1, 1)), 0, 0, 0));
            Assert.False(none.GetMsg(ref bHave, ref strMsg, ref nParts, ref nTime));
            Assert.False(none.GetLastMarkTime(ref nTime, ref strErr));
            Assert.False(none.StopAxis(0, ref strErr));
            // These calls return nothing; they only have to run without throwing.
            none.ShowDev();
            none.GoToPos(new Pt2d(1, 1), 0, 1000);
            none.Dispose();

            EzdMarker m = Open();
            for (int i = 0; i < 16; i++)
                m.SetOutPort(i, false, 0);
            // Ports 16 and -1 are outside 0 to 15 and change no output.
            m.SetOutPort(16, true, 0);
            m.SetOutPort(-1, true, 0);
            Assert.DoesNotContain(true, m.GetOutHighList());
            m.Cfg.MarkStartPort = 16;
            Assert.False(m.GetStartIn());
            m.Dispose();
        }

        [Fact]
        public void MarkDocument_MarksTheLayerThePickTheBoxAndTheTime()
        {
            EzdMarker m = Open();
            JczEntMgr doc = new JczEntMgr(0);
            Assert.True(doc.CreateRect(0, new Pt2d(0, 0), new Pt2d(10, 10), false, false, ""));
            // A 10 mm square on pen 0 and a 10 mm line on pen 1 from (20, 0) to (30, 0), 50 mm of
            // outline together.
            Assert.True(doc.CreateLines(1, new[] { new Pt2d(20, 0), new Pt2d(30, 0) }, true, false, ""));
            E3_ID idLine = 0;
            Assert.True(doc.GetEntidByIndex(1, ref idLine));
            string strErr = null;
            int nCount = m.GetCurListIndex();
            // The full mark ends at the line's end, (30, 0).
            Assert.True(m.MarkEntity(doc.ID, 0, false, false, false, 0, 1, ref strErr));
            int nAll = Time(m);
            AssertPos(m, 30, 0);
            // With the third argument true the mark takes under half the full time, so it covers
            // far less of the outline.
            Assert.True(m.MarkEntity(doc.ID, 0, true, false, false, 0, 1, ref strErr));
            Assert.True(Time(m) < nAll / 2);
            // Each of the two marks added one list.
            Assert.Equal(nCount + 2, m.GetCurListIndex());

            bool bHave = false;
            string strMsg = null;
            int nParts = 0, nPartMs = 0, nCalcMs = 0;
            // This run adds three lists and reports three parts through GetMsg.
            Assert.True(m.MarkEntity(doc.ID, 0, false, true, false, 2, 5, ref strErr));
            Assert.Equal(nCount + 5, m.GetCurListIndex());
            Assert.True(m.GetMsg(ref bHave, ref strMsg, ref nParts, ref nPartMs));
            Assert.True(bHave);
            Assert.Equal(3, nParts);
            // The message is read once: a second GetMsg finds none.
            Assert.True(m.GetMsg(ref bHave, ref strMsg, ref nParts, ref nPartMs));
            Assert.False(bHave);
            // After this overload with its extra true flag, GetCaliTime reports a time within 1 ms
            // of the part time from GetMsg.
            Assert.True(m.MarkEntity(doc.ID, 0, false, false, false, true, 0, 1, ref strErr));
            Assert.True(m.GetCaliTime(ref nCalcMs, ref strErr));
            Assert.InRange(nCalcMs, nPartMs - 1, nPartMs + 1);

            // With the fifth argument true no list is added, and the log holds a command ending at
            // (0, 0), a corner of the document's box.
            Assert.True(m.MarkEntity(doc.ID, 0, false, false, true, 0, 1, ref strErr));
            Assert.Equal(nCount + 5, m.GetCurListIndex());
            Assert.Contains(Ends(Logged(m, () => m.MarkEntity(doc.ID, 0, false, false, true, 0, 1, ref strErr))), p => p.Equals(new Pt2d(0, 0)));

            // The E3_ERR overload marks by entity id and ends at (30, 0).
            Assert.Equal(E3_ERR.noerr, m.MarkEntity(doc.ID, idLine, false, false, false, false, false, 0, 1));
            AssertPos(m, 30, 0);
            Assert.Equal(E3_ERR.noerr, m.MarkEntity(doc.ID, idLine, false, false, false, true, false, 0, 1));
            // With the sixth flag set the end moves past 30 by 0.1 mm per millisecond of mark time
            // with Y unchanged; the seventh flag adds the same shift in Y.
            Assert.InRange(Pos(m).X - 30, 0.1 * Time(m) - 0.05, 0.1 * Time(m) + 0.05);
            Assert.Equal(0, Pos(m).Y, 9);
            Assert.Equal(E3_ERR.noerr, m.MarkEntity(doc.ID, idLine, false, false, false, true, true, 0, 1));
            Assert.True(Pos(m).Y > 0.1);
            Assert.Equal(Pos(m).X - 30, Pos(m).Y, 6);
            m.Dispose();
            doc.Dispose();
        }

        [Fact]
        public void MarkCurveGroups_PlainOffsetArcsLoopsAndCoolDelays()
        {
            EzdMarker m = Open();
            JczEntMgr doc = new JczEntMgr(0);
            Curve2dGroup line = Curves(Curve(0, 0, 0, 10, 0));
            m.GotoCenter();
            // The values after the group shift it by (1, 2), so the 10 mm line ends at (11, 2).
            Assert.True(m.MarkCurveGroup(doc, line, 1, 2, 0));
            AssertPos(m, 11, 2);
            int nMs = Time(m);
            // 5 in nParamExpand0 for pen 0 adds about 5 ms to the same mark; it is reset so later
            // marks are not slowed.
            doc.PenParamExpandList[0].nParamExpand0 = 5;
            m.GotoCenter();
            Assert.True(m.MarkCurveGroup(doc, line, 1, 2, 0));
            Assert.InRange(Time(m), nMs + 4, nMs + 6);
            doc.PenParamExpandList[0].nParamExpand0 = 0;

            // With dAccDist 0.5 and dEndComp 1, starting 0.5 before the path at (10.5, 0), the
            // line from 10 to 0 runs on to -1: 11.5 mm at 1000 mm/s, 11 to 12 ms.
            SetPen(doc, 0, p => { p.dAccDist = 0.5; p.dEndComp = 1; });
            m.MarkDataSoftOffset = true;
            m.GoToPos(new Pt2d(10.5, 0), 0, 1000);
            Assert.True(m.MarkCurveGroup(doc, Curves(Curve(0, 10, 0, 0, 0)), 0, 0, 0));
            AssertPos(m, -1, 0);
            Assert.InRange(Time(m), 11, 12);
            m.MarkDataSoftOffset = false;

            // 19 points on a radius-2 circle from 0 to 90 degrees in 5 degree steps.
            double[] xy = new double[38];
            for (int i = 0; i < 19; i++)
            {
                xy[2 * i] = 2 * Math.Cos(i * Math.PI / 36);
                xy[2 * i + 1] = 2 * Math.Sin(i * Math.PI / 36);
            }
            m.MarkDataSoftCircleMode = true;
            // In soft circle mode the points are fitted as one arc after the jump, ending at (0,
            // 2).
            List<string> arcs = Logged(m, () => Assert.True(m.MarkCurveGroup(doc, Curves(Curve(0, xy)), 0, 0, 0)));
            Assert.Equal(new[] { "Jump", "Arc" }, arcs.Take(2).Select(l => l.Split(' ')[0]));
            Assert.True(Pos(m).Dist(new Pt2d(0, 2)) < 1e-6);
            // Closing back to (2, 0) adds a straight part; with 2 and true two passes follow, each
            // an arc then a path, before Finish.
            double[] xyClosed = xy.Concat(new double[] { 2, 0 }).ToArray();
            List<string> runs = Logged(m, () => Assert.True(m.MarkCurveGroup(doc, Curves(Curve(0, xyClosed)), 0, 0, 0, 0, 2, true)));
            Assert.Equal(new[] { "Jump", "Arc", "Path", "Arc", "Path", "Finish:" }, runs.Select(l => l.Split(' ')[0]));
            AssertPos(m, 2, 0);
            m.MarkDataSoftCircleMode = false;

            // Pen 0's curve first, pen 1's second; pen 0 still has the 1 mm end compensation.
            Curve2dGroup two = Curves(Curve(0, 0, 0, 10, 0), Curve(1, 0, 5, 10, 5));
            // With 2 and false pen 0's curve is marked twice before pen 1's, both passes ending at
            // (11, 0).
            Assert.Equal(new[] { new Pt2d(11, 0), new Pt2d(11, 0) }, Ends(Logged(m, () => m.MarkCurveGroup(doc, two, 0, 0, 0, 0, 2, false))).Take(2));
            // With true the offset call logs two ends and leaves the beam at pen 1's end (10, 5);
            // with false it ends at (11, 5).
            Assert.Equal(2, Ends(Logged(m, () => m.MarkCurveGroupAddOffset(doc, two, 0, 0, 0, 0, 1, true, 1))).Length);
            AssertPos(m, 10, 5);
            Assert.True(m.MarkCurveGroupAddOffset(doc, two, 0, 0, 0, 0, 1, false, 1));
            AssertPos(m, 11, 5);
            m.Dispose();
            doc.Dispose();
        }

        [Fact]
        public void SoftCircleMode_MarksWholeCirclesAndArcsAcross180InFull()
        {
            EzdMarker m = Open();
            JczEntMgr doc = new JczEntMgr(0);
            m.MarkDataSoftCircleMode = true;
            // Radius 2 in 10 degree steps: a whole circle, and counter-clockwise from 45 to 315 degrees.
            foreach (int[] arc in new[] { new[] { 0, 360 }, new[] { 45, 315 } })
            {
                // Points every 10 degrees from arc[0] to arc[1] inclusive: 37 for the full circle,
                // 28 for 45 to 315.
                double[] xy = Enumerable.Range(0, (arc[1] - arc[0]) / 10 + 1).Select(i => (arc[0] + 10 * i) * Math.PI / 180)
                    .SelectMany(a => new[] { 2 * Math.Cos(a), 2 * Math.Sin(a) }).ToArray();
                List<string> log = Logged(m, () => Assert.True(m.MarkCurveGroup(doc, Curves(Curve(0, xy)), 0, 0, 0)));
                Assert.Equal(new[] { "Jump", "Arc" }, log.Take(2).Select(l => l.Split(' ')[0]));
                Assert.True(Pos(m).Dist(new Pt2d(xy[xy.Length - 2], xy[xy.Length - 1])) < 1e-6);
                // Times are read after the last " at " in the jump and arc lines; the full circle
                // is 2 x 2pi = 12.57 mm, so its arc takes 12.97 ms.
                double[] ms = log.Take(2).Select(l => double.Parse(l.Substring(l.LastIndexOf(" at ") + 4).Split(' ')[0], CultureInfo.InvariantCulture)).ToArray();
                // The arc's length at the pen's 1000 mm/s, after its 300 + 100 us laser delays.
                Assert.Equal(2 * (arc[1] - arc[0]) * Math.PI / 180 + 0.4, ms[1] - ms[0], 2);
            }

            // A run of one short step is marked as a line with its neighbours, keeping its own
            // point at the path's start or end or when alone, and the arc after it is still fitted.
            double[] arcAfter = Enumerable.Range(18, 19).SelectMany(i => new[] { 12 + 2 * Math.Cos(i * Math.PI / 18), 2 * Math.Sin(i * Math.PI / 18) }).ToArray();
            // A 0.1 step at the start, one at the end, a lone one, and the end step followed by a
            // half circle of radius 2 about (12, 0) from (10, 0) through (12, -2) to (14, 0).
            foreach (double[] xy in new[] { new double[] { 0, 0, 0.1, 0, 5, 0, 10, 0 }, new double[] { 0, 0, 5, 0, 5.1, 0 }, new double[] { 0, 0, 0.1, 0 },
                new double[] { 0, 0, 5, 0, 5.1, 0 }.Concat(arcAfter).ToArray() })
            {
                List<string> log = Logged(m, () => Assert.True(m.MarkCurveGroup(doc, Curves(Curve(0, xy)), 0, 0, 0)));
                // Only commands with an end point count, named by their first two words, so Path
                // lines keep their point count.
                string[] kinds = log.Where(l => l.Contains(" -> ")).Select(l => l.Split(' ')[0] + " " + l.Split(' ')[1]).ToArray();
                // Plain paths keep every point; with the arc after it the path holds (0, 0), (5,
                // 0), (5.1, 0) and the arc's start (10, 0), then one Arc.
                Assert.Equal(xy.Length > 8 ? new[] { "Path 4", "Arc" } : new[] { "Path " + xy.Length / 2 }, kinds.Select(k => k.StartsWith("Arc") ? "Arc" : k));
                Assert.True(Pos(m).Dist(new Pt2d(xy[xy.Length - 2], xy[xy.Length - 1])) < 1e-6);
            }
            m.Dispose();
            doc.Dispose();
        }

        [Fact]
        public void PenLoops_InterleavePassesReverseOpenCurvesAndJoinClosedOnes()
        {
            EzdMarker m = Open();
            JczEntMgr doc = new JczEntMgr(0);
            // MarkLoop 2 marks each curve twice.
            SetPen(doc, 0, p => p.MarkLoop = 2);
            Curve2dGroup two = Curves(Curve(0, 0, 0, 10, 0), Curve(1, 0, 5, 10, 5));
            // By default the passes interleave: curve one, curve two, then curve one again.
            Assert.Equal(new[] { new Pt2d(10, 0), new Pt2d(10, 5), new Pt2d(10, 0) }, Ends(Logged(m, () => m.MarkCurveGroup(doc, two, 0, 0, 0))).Take(3));
            // With 3 and true the open curve runs back on the next pass: out to (10, 0), back to
            // (0, 0), out again.
            Assert.Equal(new[] { new Pt2d(10, 0), new Pt2d(0, 0), new Pt2d(10, 0) }, Ends(Logged(m, () => m.MarkCurveGroup(doc, two, 0, 0, 0, 0, 3, true))).Take(3));
            // For a closed square the passes join: 5 points plus 4 more, the shared start counted
            // once, make one 9-point path, and the log holds just two lines.
            List<string> closed = Logged(m, () => m.MarkCurveGroup(doc, Curves(Curve(0, 0, 0, 4, 0, 4, 4, 0, 4, 0, 0)), 0, 0, 0, 0, 2, true));
            Assert.StartsWith("Path 9 pt", closed[0]);
            Assert.Equal(2, closed.Count);
            m.Dispose();
            doc.Dispose();
        }

        [Fact]
        public void MarkPointGroupsAndSpirals_PlaceACopyAtEveryPoint()
        {
            EzdMarker m = Open();
            JczEntMgr doc = new JczEntMgr(0);
            Point2dGroup pts = Points(0, new Pt2d(1, 1), new Pt2d(2, 2), new Pt2d(3, 3));
            m.GotoCenter();
            // Three points in a row; the mark ends on the last.
            Assert.True(m.MarkPointGroup(doc, pts, 0, 0, 0));
            AssertPos(m, 3, 3);
            Assert.InRange(Time(m), 30, 32);
            // Two passes log two Points commands; the shift of 1 in x leaves the beam at (4, 3).
            Assert.Equal(2, Logged(m, () => m.MarkPointGroup(doc, pts, 1, 0, 0, -1, 2, true)).Count(l => l.StartsWith("Points 3 pt")));
            AssertPos(m, 4, 3);
            Assert.Equal(2, Logged(m, () => Assert.True(m.MarkPointGroup(doc, pts, 0, 0, 0, 0, 2, false))).Count(l => l.StartsWith("Points 3 pt")));

            Assert.True(doc.CreateCircle(0, new Pt2d(0, 0), new Pt2d(1, 0), false, false, ""));
            E3_ID idCircle = 0;
            Assert.True(doc.GetEntidByIndex(0, ref idCircle));
            // The circle is placed at every point: the gaps between the first three ends repeat
            // the points' gaps, (1, 1) and (2, 2).
            Pt2d[] ends = Ends(Logged(m, () => Assert.True(m.MarkSpiralGroup(doc, pts, idCircle, 10, 0, 0, false))));
            Assert.True((ends[1] - ends[0]).Dist(new Pt2d(1, 1)) < 1e-4 && (ends[2] - ends[0]).Dist(new Pt2d(2, 2)) < 1e-4);
            // Sorting the text of all ends lets the comparison ignore order, since the true flag
            // may mark the copies in another order.
            Func<Pt2d[], string> sorted = e => string.Join(";", e.Select(p => p.X.ToString("0.000", CultureInfo.InvariantCulture) + "," + p.Y.ToString("0.000", CultureInfo.InvariantCulture)).OrderBy(t => t));
            Assert.Equal(sorted(ends), sorted(Ends(Logged(m, () => Assert.True(m.MarkSpiralGroup(doc, pts, idCircle, 10, 0, 0, true))))));
            // MarkSpiralGroup2 with the id in an array gives the same ends.
            Assert.Equal(sorted(ends), sorted(Ends(Logged(m, () => Assert.True(m.MarkSpiralGroup2(doc, pts, new[] { idCircle }, 10, 0, 0, true))))));
            Curve2dGroup[][] groups = { new[] { Curves(Curve(0, 0, 0, 1, 0)) } };
            // MarkSpiralGroup3 places the segment (0, 0)-(1, 0) at each point, so each end is the
            // point plus (1, 0).
            Assert.Equal(new[] { new Pt2d(2, 1), new Pt2d(3, 2), new Pt2d(4, 3) }, Ends(Logged(m, () => m.MarkSpiralGroup3(doc, pts, groups, 0, 0, 0, false))).Take(3));
            Assert.Equal("2.000,1.000;3.000,2.000;4.000,3.000", sorted(Ends(Logged(m, () => Assert.True(m.MarkSpiralGroup3(doc, pts, groups, 0, 0, 0, true))))));
            m.Dispose();
            doc.Dispose();
        }
    }
}
