using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using JczControl.JPropertyGrid;
using JczEz3Base;
using JczMath;
using LanveVio;
using Xunit;

namespace LanveVio.Tests
{
    /// <summary>
    /// The tests that show forms run after the others, alone: a form shown on another test's
    /// thread meanwhile (the marker's config dialog) upsets Mono's property grid now and then.
    /// </summary>
    [CollectionDefinition("Forms", DisableParallelization = true)]
    public class FormsCollection
    {
    }

    /// <summary>The document view and the pen panel on a form (needs a display: xvfb-run).</summary>
    [Collection("Forms")]
    public class ViewTests : IDisposable
    {
        readonly Form m_form = new Form { ClientSize = new Size(640, 420), StartPosition = FormStartPosition.Manual, Location = new Point(0, 0) };
        readonly LorroviaWndControl m_view = new LorroviaWndControl { Bounds = new Rectangle(0, 0, 400, 300), ShowWorkspace = false };
        readonly JczEntMgr m_mgr = new JczEntMgr(0);

        /// <summary>
        /// A 400 x 300 pixel view at 0.5 mm per pixel, origin (-100, -75): (x, y) mm is device
        /// (200 + 2x, 150 - 2y). Layer 1 (current): a red rectangle (0, 0)-(20, 10) in pen 1 and a
        /// green circle about (60, 0) of radius 5 in pen 3; layer 2: a blue rectangle
        /// (-60, -30)-(-40, -20) in pen 2.
        /// </summary>
        public ViewTests()
        {
            m_mgr.SetMarkerPenBaseParam(1, "one", Color.Red, false, false, 1);
            m_mgr.SetMarkerPenBaseParam(2, "two", Color.Blue, false, false, 1);
            m_mgr.SetMarkerPenBaseParam(3, "three", Color.Lime, false, false, 1);
            m_mgr.CreateRect(1, P(0, 0), P(20, 10), false, false, "");
            m_mgr.CreateCircle(3, P(60, 0), P(65, 0), false, false, "");
            m_mgr.AddLayer(false);
            m_mgr.CreateRect(2, P(-60, -30), P(-40, -20), false, false, "");
            m_mgr.SetCurLayer(0);
            m_form.Controls.Add(m_view);
            m_form.Show();
            Application.DoEvents();
            m_view.SetLogWndCenAndSize(0, 0, 200, 100);
        }

        public void Dispose()
        {
            m_form.Dispose();
            m_mgr.Dispose();
        }

        static Pt2d P(double x, double y) { return new Pt2d(x, y); }

        /// <summary>Calls one of the view's mouse handlers as the window's mouse event does.</summary>
        void Mouse(MouseEventHandler handler, MouseButtons button, int x, int y, int delta = 0)
        {
            handler(m_view, new MouseEventArgs(button, 1, x, y, delta));
            Application.DoEvents();
        }

        static bool Is(Color c, Color want)
        {
            return new[] { c.R - want.R, c.G - want.G, c.B - want.B }.All(d => Math.Abs(d) < 40);
        }

        /// <summary>How many pixels of the row y, from x1 to x2, are of the colour.</summary>
        static int Count(Bitmap bm, int y, int x1, int x2, Color want)
        {
            int n = 0;
            for (int x = x1; x <= x2; x++)
                n += Is(bm.GetPixel(x, y), want) ? 1 : 0;
            return n;
        }

        /// <summary>A white 400 x 300 bitmap drawn on by the action.</summary>
        static Bitmap Draw(Action<Graphics> draw)
        {
            Bitmap bm = new Bitmap(400, 300);
            using (Graphics g = Graphics.FromImage(bm))
            {
                g.Clear(Color.White);
                draw(g);
            }
            return bm;
        }

        /// <summary>The view as painted on the screen.</summary>
        Bitmap Screen()
        {
            m_view.Refresh();
            Bitmap bm = new Bitmap(400, 300);
            using (Graphics g = Graphics.FromImage(bm))
                g.CopyFromScreen(m_view.PointToScreen(Point.Empty), Point.Empty, bm.Size);
            return bm;
        }

        static readonly Color Dim = Color.FromArgb(255, 128, 128);

        [Fact]
        public void DocumentView_ShowsLayersPickGuideLinesProcessBoxesAndNodes()
        {
            m_view.EntMgr = m_mgr;
            m_view.ForceDrawBackground();
            Bitmap bm = m_view.ImageDrawBack;
            Assert.True(Is(bm.GetPixel(220, 150), Color.Red));     // the rectangle's bottom edge
            Assert.True(Is(bm.GetPixel(320, 140), Color.Lime));    // the circle's top
            Assert.True(Is(bm.GetPixel(100, 210), Color.White));   // layer 2 is not shown
            m_mgr.ShowAllLayer = true;
            m_view.ForceDrawBackground();
            Assert.True(Is(bm.GetPixel(100, 210), Color.FromArgb(128, 128, 255)));  // shown dimmed
            Assert.True(Is(bm.GetPixel(220, 150), Color.Red));

            Box2d box = m_view.GetMaxBox();
            // The whole document, every layer: (-60, -30)-(65, 10) with a tenth of the larger side around it.
            Assert.Equal(new[] { -72.5, -42.5, 77.5, 22.5 }, new[] { box.A.X, box.A.Y, box.B.X, box.B.Y });

            // The pick's nine handles, 8 px out from its box, as black squares and a centre mark.
            m_mgr.PickEntByIndex(new[] { 1, 0 });
            m_mgr.CreateGuildLine(true, 30);
            m_mgr.CreateGuildLine(false, -80);
            m_view.ShowProcessBox = true;
            m_view.ProcessList = new[] { new Box2d(-90, -70, -70, -50), new Box2d(60, 20, 90, 60) };
            m_view.Box2dStateTypeList[1] = 1;
            Bitmap fg = Draw(g =>
            {
                m_view.DrawForeground(g);
                m_view.DrawAllNode(g, 0, null);
            });
            Assert.True(Is(fg.GetPixel(192, 158), Color.Black));
            Assert.True(Is(fg.GetPixel(248, 122), Color.Black));
            Assert.True(Is(fg.GetPixel(215, 140), Color.Black));
            Assert.True(Is(fg.GetPixel(230, 140), Color.White));
            // Pending: a dashed green frame 2 px inside (20, 250)-(60, 290); running: a cross at (350, 70).
            Assert.InRange(Count(fg, 252, 22, 58, Color.Green), 8, 30);
            Assert.True(Is(fg.GetPixel(365, 70), Color.SlateBlue));
            // Guide lines at y 30 mm (device row 90) and x -80 mm (device column 40).
            Assert.InRange(Count(fg, 90, 100, 399, Color.FromArgb(190, 120, 60)), 150, 299);
            Assert.True(Is(fg.GetPixel(40, 30), Color.FromArgb(190, 120, 60)) || Is(fg.GetPixel(40, 31), Color.FromArgb(190, 120, 60)));
            // Nodes: squares of 5 px in the pen's colour at the picked rectangle's corners only.
            Assert.True(Is(fg.GetPixel(198, 150), Color.Red));
            Assert.True(Is(fg.GetPixel(242, 130), Color.Red));
            Assert.True(Is(fg.GetPixel(308, 150), Color.White));   // none at the circle (310, 150)
            // The window paints the document with the pick's handles over it, on the screen.
            fg = Screen();
            Assert.True(Is(fg.GetPixel(220, 150), Color.Red));
            Assert.True(Is(fg.GetPixel(248, 122), Color.Black));
            // The pick alone, as the kernel draws it over the document: dimmed, the circle left out.
            fg = Draw(g => m_view.DrawAllPickObject(g));
            Assert.True(Is(fg.GetPixel(220, 150), Dim));
            Assert.True(Is(fg.GetPixel(320, 140), Color.White));
        }

        [Fact]
        public void DocumentView_MousePicksDragsAHandleZoomsAndPans()
        {
            m_view.EntMgr = m_mgr;
            m_view.ForceDrawBackground();
            // A click on the rectangle's edge picks it, a rubber band round both shapes both,
            // a click on empty ground none.
            Mouse(m_view.OnMouseDown, MouseButtons.Left, 220, 150);
            Mouse(m_view.OnMouseUp, MouseButtons.Left, 220, 150);
            Assert.Equal(1, m_mgr.PickEntCount);
            Assert.Equal(1, m_mgr.PickEntPenNo);
            Mouse(m_view.OnMouseDown, MouseButtons.Left, 190, 100);
            Mouse(m_view.OnMouseMove, MouseButtons.Left, 360, 170);
            Mouse(m_view.OnMouseUp, MouseButtons.Left, 360, 170);
            Assert.Equal(2, m_mgr.PickEntCount);
            Mouse(m_view.OnMouseDown, MouseButtons.Left, 300, 250);
            Mouse(m_view.OnMouseUp, MouseButtons.Left, 300, 250);
            Assert.Equal(0, m_mgr.PickEntCount);

            // The wheel zooms about the cursor, (10, 0) mm staying under (220, 150): the
            // rectangle's right edge (x 20) moves to column 245; a middle drag pans.
            Mouse(m_view.OnMouseWheel, MouseButtons.None, 220, 150, 120);
            Assert.Equal(0.4, m_view.ViewScale, 9);
            Assert.True(Is(m_view.ImageDrawBack.GetPixel(245, 140), Color.Red));
            Mouse(m_view.OnMouseDown, MouseButtons.Middle, 200, 150);
            Mouse(m_view.OnMouseMove, MouseButtons.Middle, 220, 140);
            Mouse(m_view.OnMouseUp, MouseButtons.Middle, 220, 140);
            Assert.Equal(-86, m_view.GetLogWndOriginX(), 9);
            Assert.Equal(-64, m_view.GetLogWndOriginY(), 9);
            m_view.SetLogWndCenAndSize(0, 0, 200, 100);

            // The handles of the picked rectangle: the cursor tells each one.
            Mouse(m_view.OnMouseDown, MouseButtons.Left, 220, 150);
            Mouse(m_view.OnMouseUp, MouseButtons.Left, 220, 150);
            Assert.Equal(4, m_view.GetCurPickFocusIndex(new Point(251, 119)));
            Assert.Equal(-1, m_view.GetCurPickFocusIndex(new Point(252, 122)));
            int[,] handles = { { 248, 122 }, { 220, 158 }, { 192, 122 }, { 248, 140 }, { 220, 140 }, { 300, 250 } };
            Cursor[] cursors = { Cursors.SizeNESW, Cursors.SizeNS, Cursors.SizeNWSE, Cursors.SizeWE, Cursors.SizeAll, Cursors.Arrow };
            for (int i = 0; i < cursors.Length; i++)
            {
                Mouse(m_view.OnMouseMove, MouseButtons.None, handles[i, 0], handles[i, 1]);
                Assert.Equal(cursors[i], m_view.Cursor);
            }

            // Dragging the top-right handle from (24, 14) to (48, 28) mm doubles the pick about
            // its bottom-left corner: the preview shows the top edge at y 20 mm (row 110), dimmed.
            int nPickEvents = 0;
            m_mgr.OnSelectEntChanged += () => nPickEvents++;
            Mouse(m_view.OnMouseDown, MouseButtons.Left, 248, 122);
            Assert.Equal(4, m_view.CurMouseState);
            Mouse(m_view.OnMouseMove, MouseButtons.Left, 296, 94);
            int nMode = 0;
            Assert.Equal(new double[] { 2, 0, 0, 2, 0, 0 }, m_view.GetPickTretchTranformMatrix(ref nMode, 0).Values);
            Bitmap fg = Draw(g => m_view.DrawForeground(g));
            Assert.True(Is(fg.GetPixel(260, 110), Dim));
            Assert.True(Is(fg.GetPixel(220, 130), Color.White));
            // The release transforms the pick by that matrix (TransormAllPickEnt).
            Mouse(m_view.OnMouseUp, MouseButtons.Left, 296, 94);
            Assert.Equal(0, m_view.CurMouseState);
            Assert.Equal(1, nPickEvents);
            Box2d box = m_mgr.PickEntBox;
            Assert.Equal(new[] { 0.0, 0, 40, 20 }, new[] { box.A.X, box.A.Y, box.B.X, box.B.Y });
        }

        [Fact]
        public void DocumentView_AClickOnAnOutlinePicksItAtEveryPixel()
        {
            m_view.EntMgr = m_mgr;
            m_view.SetLogWndCenAndSize(10, 5, 41.9, 30);   // 0.10475 mm a pixel: no round binary steps
            // Clicks on the rectangle's left and top edges, each at the pixel LPtoDP gives.
            for (int i = 0; i <= 20; i++)
                foreach (Pt2d p in new[] { P(0, i * 0.5), P(i, 10) })
                {
                    Point pt = m_view.LPtoDP(p);
                    Mouse(m_view.OnMouseDown, MouseButtons.Left, pt.X, pt.Y);
                    Mouse(m_view.OnMouseUp, MouseButtons.Left, pt.X, pt.Y);
                    Assert.True(m_mgr.PickEntCount == 1 && m_mgr.PickEntPenNo == 1, $"({p.X}, {p.Y}) at {pt}");
                }
            // A click 5 mm below the rectangle picks nothing.
            Point empty = m_view.LPtoDP(P(10, -5));
            Mouse(m_view.OnMouseDown, MouseButtons.Left, empty.X, empty.Y);
            Mouse(m_view.OnMouseUp, MouseButtons.Left, empty.X, empty.Y);
            Assert.Equal(0, m_mgr.PickEntCount);
        }

        [Fact]
        public void DocumentView_PaintsTheGuideLinesCreatedThroughTheDocument()
        {
            m_view.EntMgr = m_mgr;
            m_view.ForceDrawBackground();
            Assert.True(m_mgr.CreateGuildLine(false, 10));
            Assert.True(m_mgr.CreateGuildLine(true, -5));
            Assert.Equal(new[] { "False 10", "True -5" }, m_mgr.GuildLines.Select(l => l.bHori + " " + l.dPos));
            int col = m_view.LPtoDP(P(10, 0)).X, row = m_view.LPtoDP(P(0, -5)).Y;
            Color guide = Color.FromArgb(190, 120, 60);
            Bitmap bm = Screen();
            // Dash-dot lines along the whole column and row, and no guide colour off them.
            int onCol = Enumerable.Range(0, 300).Count(y => Is(bm.GetPixel(col, y), guide)), onRow = Count(bm, row, 0, 399, guide);
            Assert.InRange(onCol, 150, 299);
            Assert.InRange(onRow, 200, 399);
            Assert.Equal(onCol + onRow - (Is(bm.GetPixel(col, row), guide) ? 1 : 0), Enumerable.Range(0, 300).Sum(y => Count(bm, y, 0, 399, guide)));
            m_view.ShowGuideLine = false;
            bm = Screen();
            Assert.Equal(0, Enumerable.Range(0, 300).Sum(y => Count(bm, y, 0, 399, guide)));
        }

        /// <summary>The pen panel beside the view, joined to it and to the document.</summary>
        LorroviaPenParamCtrl Panel(Action<LorroviaPenParamCtrl> setup = null)
        {
            LorroviaPenParamCtrl panel = new LorroviaPenParamCtrl { Bounds = new Rectangle(410, 0, 220, 410) };
            setup?.Invoke(panel);
            m_form.Controls.Add(panel);
            Application.DoEvents();
            panel.EntMgr = m_mgr;
            m_view.EntMgr = m_mgr;
            m_view.PenParamCtrl = panel;
            return panel;
        }

        static JPropertyGridCtrl Grid(LorroviaPenParamCtrl panel)
        {
            return (JPropertyGridCtrl)panel.Controls[0];
        }

        static JPropertyDescriptor Row(LorroviaPenParamCtrl panel, string name)
        {
            return Grid(panel).Item.First(row => row.Name == name);
        }

        /// <summary>The row's grid item, found as the grid shows it, under its category.</summary>
        static GridItem FindItem(GridItem item, string name)
        {
            if (item.PropertyDescriptor != null && item.PropertyDescriptor.Name == name)
                return item;
            foreach (GridItem child in item.GridItems)
            {
                GridItem found = FindItem(child, name);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>Enters the text in the row as the grid's editor does: converted, stored and reported changed.</summary>
        static void Edit(LorroviaPenParamCtrl panel, string name, string text)
        {
            GridItem root = Grid(panel).SelectedGridItem;
            while (root.Parent != null)
                root = root.Parent;
            GridItem item = FindItem(root, name);
            MethodInfo set = item.GetType().GetMethod("SetValue", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                null, new[] { typeof(object), typeof(string).MakeByRefType() }, null);
            set.Invoke(item, new object[] { text, null });
        }

        LorroviaMarkPen Pen(int n)
        {
            LorroviaMarkPen pen = new LorroviaMarkPen();
            m_mgr.GetMarkerPenParam(n, true, ref pen);
            return pen;
        }

        [Fact]
        public void PenPanel_BuildsRowsFollowsThePickAndSavesEdits()
        {
            LorroviaPenParamCtrl panel = Panel(p => { p.ShowDELAYParam = true; p.ShowJUMPParam = true; });
            Assert.Same(m_view, panel.LogWndControl);
            Assert.Equal(new[] { "PenNo", "DisableMark", "PenColor", "PenName", "UseDefParam", "MarkLoop", "MarkSpeed", "FreqKHz", "PowerRatio",
                "StartTC", "LaserOffTC", "EndTC", "PolyTC", "JumpSpeed", "MinJumpDelayTCUs", "MaxJumpDelayTCUs", "JumpLengthLimit" },
                Grid(panel).Item.Select(row => row.Name));
            Assert.Equal("4.Delay parameter", Row(panel, "StartTC").Category);
            Assert.Equal("5.Jump parameter", Row(panel, "JumpSpeed").Category);
            // On the screen the first category row lies on the grid's LineColor, not a dark bar.
            panel.Refresh();
            using (Bitmap bm = new Bitmap(1, 1))
            {
                using (Graphics g = Graphics.FromImage(bm))
                    g.CopyFromScreen(panel.PointToScreen(new Point(180, 8)), Point.Empty, bm.Size);
                Assert.True(Is(bm.GetPixel(0, 0), Grid(panel).LineColor));
            }

            // Picking the rectangle in the view shows pen 1.
            Mouse(m_view.OnMouseDown, MouseButtons.Left, 220, 150);
            Mouse(m_view.OnMouseUp, MouseButtons.Left, 220, 150);
            Assert.Equal(1, panel.PenParam.PenNo);
            Assert.Equal("one", Row(panel, "PenName").Value);
            Assert.Equal(Color.Red.ToArgb(), ((Color)Row(panel, "PenColor").Value).ToArgb());

            int nBaseInfo = 0;
            panel.OnPenBaseInfoChanged += () => nBaseInfo++;
            Edit(panel, "MarkSpeed", "1234");
            Edit(panel, "MarkLoop", "3");
            Assert.Equal(0, nBaseInfo);
            Edit(panel, "PenColor", "Blue");
            Assert.Equal(1, nBaseInfo);
            LorroviaMarkPen pen = Pen(1);
            Assert.Equal(1234, pen.MarkSpeed);
            Assert.Equal(3, pen.MarkLoop);
            Assert.Equal(Color.Blue.ToArgb(), pen.PenColor.ToArgb());

            // The frequency row shows FreqKHz over ShowRatio_Freq and saves it back multiplied.
            panel.ShowRatio_Freq = 0.5;
            panel.ChangeLaserType();
            Assert.Equal(40.0, Row(panel, "FreqKHz").Value);
            Edit(panel, "FreqKHz", "60");
            Assert.Equal(30, Pen(1).FreqKHz, 9);

            panel.OnCurrentPenChanged(m_view, 2);
            Assert.Equal(2, Row(panel, "PenNo").Value);
            Assert.Equal("two", panel.PenParam.PenName);
        }

        static bool[] ReadOnly(LorroviaPenParamCtrl panel)
        {
            return Grid(panel).Item.Select(row => row.IsReadOnly).ToArray();
        }

        [Fact]
        public void PenPanel_LocksRowsByOnlyReadDisableMarkAndUseDefParam()
        {
            LorroviaPenParamCtrl panel = Panel();
            panel.OnCurrentPenChanged(m_view, 1);
            // PenNo and PenName stay locked; the rest is open while the pen marks on its own values.
            Assert.Equal(new[] { true, false, false, true, false, false, false, false, false }, ReadOnly(panel));

            // The default parameters: the pen takes the default pen's values and locks them.
            Edit(panel, "MarkSpeed", "777");
            Edit(panel, "UseDefParam", "True");
            Assert.True(Pen(1).UseDefParam);
            Assert.Equal(Pen(-1).MarkSpeed, Pen(1).MarkSpeed);
            Assert.Equal(new[] { true, false, false, true, false, true, true, true, true }, ReadOnly(panel));

            // A disabled pen locks everything below its colour, and reports the change.
            int nBaseInfo = 0;
            panel.OnPenBaseInfoChanged += () => nBaseInfo++;
            Edit(panel, "DisableMark", "False");
            Assert.True(Pen(1).DisableMark);
            Assert.Equal(1, nBaseInfo);
            Assert.Equal(new[] { true, false, false, true, true, true, true, true, true }, ReadOnly(panel));

            panel.OnlyRead = true;
            panel.ChangeLaserType();
            Assert.All(ReadOnly(panel), Assert.True);
        }

        [Fact]
        public void PenPanel_RowsFollowTheLaserAndFiberTypesAndDisableChangeOnOff()
        {
            LorroviaPenParamCtrl panel = Panel(p => p.DisableChangeOnOff = true);
            try
            {
                string[][] rows = new string[3][];
                LaserTypeEnum[] lasers = { LaserTypeEnum.MopfaRFConst, LaserTypeEnum.MopfaRFPulse, LaserTypeEnum.MopfaRFPulse };
                FiberTypeEnum[] fibers = { FiberTypeEnum.FTE_Default, FiberTypeEnum.YLR, FiberTypeEnum.FTE_Default };
                for (int i = 0; i < 3; i++)
                {
                    LorroviaMarkPen.m_LaserType = lasers[i];
                    LorroviaMarkPen.m_FiberType = fibers[i];
                    panel.ChangeLaserType();
                    rows[i] = Grid(panel).Item.Select(row => row.Name).ToArray();
                }
                Assert.Equal(new[] { "PenName", "MarkSpeed", "FreqKHz", "QPulseWidth", "Current" }, rows[0]);
                Assert.Equal(new[] { "PenName", "MarkSpeed", "FreqKHz", "PowerRatio", "QPulseWidth" }, rows[1]);
                Assert.Equal(new[] { "PenName", "MarkSpeed", "FreqKHz", "PowerRatio" }, rows[2]);
                Assert.True(Row(panel, "PenName").IsReadOnly);
            }
            finally
            {
                LorroviaMarkPen.m_LaserType = LaserTypeEnum.LTE_LPC;
                LorroviaMarkPen.m_FiberType = FiberTypeEnum.FTE_Default;
            }
        }

        /// <summary>
        /// The pick is the rectangle (0, 0)-(20, 10) ("rect"), or a line (0, 30)-(20, 30)
        /// ("flat") or (0, 0)-(0, 20) ("thin"); the handle is dragged from the base point to the
        /// mouse. Flags: 1 TRANFLAG_SNAP, 2 TRANFLAG_ZOOMCEN, 4 TRANFLAG_ORTHMODE. Every matrix
        /// is a scale and move: (sx, 0, 0, sy, dx, dy); mode 2 a scale, 1 a move, 0 left as given.
        /// </summary>
        [Theory]
        [InlineData(0, 0, "rect", 0, 0, -10, -5, 1.5, 1.5, -10, -5, 2)]   // corners: the smaller ratio, about the opposite corner
        [InlineData(0, 2, "rect", 0, 0, -10, -5, 2, 2, -10, -5, 2)]      // ZOOMCEN: 2s - 1 about the centre
        [InlineData(0, 0, "rect", 0, 0, 30, 0, -0.5, 0.5, 30, 5, 2)]     // past the fixed corner: mirrored
        [InlineData(2, 0, "rect", 20, 0, 30, -5, 1.5, 1.5, 0, -5, 2)]
        [InlineData(2, 0, "rect", 20, 0, 30, 20, 1, -1, 0, 20, 2)]
        [InlineData(4, 0, "rect", 20, 10, 40, 15, 1.5, 1.5, 0, 0, 2)]
        [InlineData(4, 2, "rect", 20, 10, 40, 15, 2, 2, -10, -5, 2)]
        [InlineData(6, 0, "rect", 0, 10, -10, 15, 1.5, 1.5, -10, 0, 2)]
        [InlineData(1, 0, "rect", 10, 2, 10, -6, 1, 2, 0, -10, 2)]       // edges: the ratio of the drags
        [InlineData(1, 1, "rect", 10, 2, 10, -6, 1, 1.6, 0, -6, 2)]      // SNAP: the mouse's distance over the height
        [InlineData(1, 3, "rect", 10, 2, 10, -6, 1, 2.2, 0, -6, 2)]
        [InlineData(3, 0, "rect", 22, 5, 33, 5, 1.5, 1, 0, 0, 2)]
        [InlineData(3, 1, "rect", 22, 5, 33, 5, 1.65, 1, 0, 0, 2)]
        [InlineData(5, 0, "rect", 10, 12, 10, 24, 1, 2, 0, 0, 2)]
        [InlineData(5, 1, "rect", 10, 12, 10, 24, 1, 2.4, 0, 0, 2)]
        [InlineData(7, 0, "rect", -2, 5, -10, 5, 30 / 22.0, 1, -20 * (30 / 22.0 - 1), 0, 2)]
        [InlineData(7, 1, "rect", -2, 5, -10, 5, 1.5, 1, -10, 0, 2)]
        [InlineData(8, 0, "rect", 10, 5, 13, 9, 1, 1, 3, 4, 1)]          // the centre moves
        [InlineData(8, 4, "rect", 10, 5, 13, 9, 1, 1, 0, 4, 1)]          // ORTHMODE: the larger axis only
        [InlineData(8, 4, "rect", 10, 5, 13, 8, 1, 1, 3, 0, 1)]          // a tie keeps x
        [InlineData(1, 0, "flat", 10, 30, 10, 35, 1, 1, 0, 5, 0)]        // no height: a move instead
        [InlineData(5, 1, "flat", 10, 30, 10, 27, 1, 1, 0, -3, 0)]
        [InlineData(3, 0, "flat", 20, 30, 30, 30, 1.5, 1, 0, 0, 2)]
        [InlineData(7, 0, "thin", 0, 10, -4, 13, 1, 1, -4, 0, 0)]        // no width: a move instead
        public void HandleMatrix_ScalesAboutTheFixedSideOrMoves(int nHandle, int nFlag, string pick, double bx, double by, double mx, double my,
            double sx, double sy, double dx, double dy, int nModeWant)
        {
            m_view.EntMgr = m_mgr;
            if (pick == "rect")
                m_mgr.PickEntByIndex(new[] { 1 });
            else
                m_mgr.CreateLines(1, pick == "flat" ? new[] { P(0, 30), P(20, 30) } : new[] { P(0, 0), P(0, 20) }, true, false, "");
            m_view.CurFocusIndex = nHandle;
            int nMode = 0;
            double[] mtx = m_view.GetPickTretchTranformMatrix(P(mx, my), P(bx, by), ref nMode, nFlag).Values;
            double[] want = { sx, 0, 0, sy, dx, dy };
            for (int i = 0; i < 6; i++)
                Assert.Equal(want[i], mtx[i], 9);
            Assert.Equal(nModeWant, nMode);
        }

        [Fact]
        public void HarmlessMistakes_NoEntMgrYetAndNothingPicked()
        {
            // No document yet: nothing is drawn, a click picks nothing, the panel has no rows.
            m_view.ForceDrawBackground();
            Bitmap fg = Draw(g => { m_view.DrawAllLogObject(g); m_view.DrawForeground(g); });
            Assert.Equal(400, Count(fg, 150, 0, 399, Color.White));
            Mouse(m_view.OnMouseDown, MouseButtons.Left, 220, 150);
            Mouse(m_view.OnMouseUp, MouseButtons.Left, 220, 150);
            Assert.Equal(0, m_view.CurMouseState);
            LorroviaPenParamCtrl panel = new LorroviaPenParamCtrl();
            panel.ChangeLaserType();
            panel.OnSelectEntChanged();
            Assert.Empty(Grid(panel).Item);

            // Nothing picked: no handles, no nodes, no matrix; a press where a handle would be
            // starts the rubber band.
            m_view.EntMgr = m_mgr;
            m_view.ForceDrawBackground();
            fg = Draw(g => { m_view.DrawForeground(g); m_view.DrawAllNode(g, 0, null); m_view.DrawNormalPickFrame(g); });
            Assert.Equal(400 * 300, Enumerable.Range(0, 300).Sum(y => Count(fg, y, 0, 399, Color.White)));
            Assert.Equal(-1, m_view.GetCurPickFocusIndex(new Point(248, 122)));
            m_view.CurFocusIndex = 8;
            int nMode = 0;
            Assert.Null(m_view.GetPickTretchTranformMatrix(P(1, 1), P(0, 0), ref nMode, 0));
            Mouse(m_view.OnMouseDown, MouseButtons.Left, 248, 122);
            Assert.Equal(1, m_view.CurMouseState);
            Mouse(m_view.OnMouseUp, MouseButtons.Left, 248, 122);
            Assert.Equal(0, m_mgr.PickEntCount);
        }
    }
}
