using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using JczMath;
using LanveVio;
using Xunit;

namespace LanveVio.Tests
{
    /// <summary>The logical view, JczLogWndControl, on a form (needs a display: xvfb-run).</summary>
    [Collection("Forms")]
    public class LogWndTests : IDisposable
    {
        /// <summary>The view with a PickByBox that records its calls, as a subclass picks.</summary>
        class PickView : JczLogWndControl
        {
            public readonly List<Pt2d[]> Picks = new List<Pt2d[]>();
            public readonly List<double> Tols = new List<double>();

            public override void PickByBox(Pt2d pt1, Pt2d pt2, double fPickTol, bool bCtrlDown, bool bShiftDown)
            {
                Picks.Add(new[] { pt1, pt2 });
                Tols.Add(fPickTol);
            }

            /// <summary>Raises the control's mouse event, as the window does for a user's mouse.</summary>
            public void Mouse(string what, MouseButtons button, int x, int y, int delta = 0)
            {
                MouseEventArgs e = new MouseEventArgs(button, 1, x, y, delta);
                if (what == "down") OnMouseDown(e);
                else if (what == "move") OnMouseMove(e);
                else if (what == "up") OnMouseUp(e);
                else OnMouseWheel(e);
                Application.DoEvents();
            }
        }

        readonly Form m_form = new Form { ClientSize = new Size(420, 320), StartPosition = FormStartPosition.Manual, Location = new Point(0, 0) };
        readonly PickView m_view = new PickView { BackColor = Color.White, Location = new Point(0, 0) };

        /// <summary>A 400 x 300 pixel view showing x -100..100, y -75..75 at 0.5 mm per pixel.</summary>
        public LogWndTests()
        {
            m_form.Controls.Add(m_view);
            m_view.Size = new Size(400, 300);
            m_form.Show();
            Application.DoEvents();
            m_view.SetLogWndCenAndSize(0, 0, 200, 100);
        }

        public void Dispose()
        {
            m_form.Dispose();
        }

        static bool Is(Color c, Color want)
        {
            return Math.Abs(c.R - want.R) < 40 && Math.Abs(c.G - want.G) < 40 && Math.Abs(c.B - want.B) < 40;
        }

        Color Screen(int x, int y)
        {
            using (Bitmap bm = new Bitmap(1, 1))
            {
                using (Graphics g = Graphics.FromImage(bm))
                    g.CopyFromScreen(m_view.PointToScreen(new Point(x, y)), Point.Empty, new Size(1, 1));
                return bm.GetPixel(0, 0);
            }
        }

        static Pt2d P(double x, double y) { return new Pt2d(x, y); }

        [Fact]
        public void View_ZoomsPansAndMapsWithinTheLogicalBounds()
        {
            int nChanged = 0;
            m_view.OnViewRegionChanged += () => nChanged++;

            // 200 x 100 mm on 400 x 300 px: the wider need wins, 0.5 mm/px, centred on (0, 0).
            Assert.Equal(0.5, m_view.ViewScale);
            Assert.Equal(-100, m_view.GetLogWndOriginX());
            Assert.Equal(-75, m_view.GetLogWndOriginY());
            Assert.Equal(new Point(200, 150), m_view.LPtoDP(P(0, 0)));
            Assert.Equal(new Point(220, 130), m_view.LPtoDP(P(10, 10)));
            Pt2d pt = m_view.DPtoLP(new Point(220, 130));
            Assert.Equal(10, pt.X, 9);
            Assert.Equal(10, pt.Y, 9);
            Assert.Equal(10, m_view.LogLenToDevLen(5.2));
            Assert.Equal(2.5, m_view.DevLenToLogLen(5));

            m_view.SetLogWndCenter(10, 20);
            Assert.Equal(-90, m_view.GetLogWndOriginX());
            Assert.Equal(-55, m_view.GetLogWndOriginY());
            Assert.Equal(10, m_view.GetWndLogCenterPt().X, 9);
            double x1 = 0, y1 = 0, x2 = 0, y2 = 0;
            m_view.GetLogWndBox(ref x1, ref y1, ref x2, ref y2);
            Assert.Equal(new[] { -90.0, -55, 110, 95 }, new[] { x1, y1, x2, y2 });

            // Scales that leave the bounds with the origin held, or the scale limits, are ignored.
            m_view.ViewScale = 20;
            m_view.ViewScale = 0.00001;
            Assert.Equal(0.5, m_view.ViewScale);
            m_view.ViewScale = 2;
            Assert.Equal(800, m_view.LogWndWidth);
            Assert.Equal(2, nChanged);
        }

        [Fact]
        public void Background_DrawsGridWorkspaceRingAndScanField()
        {
            m_view.ShowGridLine = true;
            m_view.GridLineSpace = 10;
            m_view.ForceDrawBackground();
            Bitmap bm = m_view.ImageDrawBack;
            Color grid = Color.FromArgb(200, 200, 200);
            // Lines every 10 mm = 20 px: x -90 is device column 20.
            Assert.True(Is(bm.GetPixel(20, 20), grid));
            Assert.True(Is(bm.GetPixel(30, 20), Color.White));
            // The workspace (-50, -50)-(50, 50): device 100..300 by 50..250, black, with a grey shadow.
            Assert.True(Is(bm.GetPixel(200, 50), Color.Black));
            Assert.True(Is(bm.GetPixel(100, 150), Color.Black));
            Assert.True(Is(bm.GetPixel(303, 150), Color.Gray));

            m_view.GridType = 1;
            m_view.ShowRingMode = true;
            m_view.RingDiameter = 10;
            m_view.ShowScanWorkspace = true;
            m_view.ScanCaliSize = 60;
            m_view.ForceDrawBackground();
            // Crosses at the grid points only: (20, 20) lies between two rows.
            Assert.True(Is(bm.GetPixel(20, 20), Color.White));
            Assert.True(Is(bm.GetPixel(21, 30), grid));
            // Ring mode: the frame's height is the ring's circumference, y -15.71..15.71.
            Assert.True(Is(bm.GetPixel(210, 50), Color.White));
            Assert.True(Is(bm.GetPixel(210, 119), Color.Black));
            Assert.True(Is(bm.GetPixel(210, 181), Color.Black));
            // The scan field: a dashed light-green square (-30, -30)-(30, 30), top edge at device y 90.
            int nGreen = 0;
            for (int x = 140; x <= 260; x++)
                nGreen += Is(bm.GetPixel(x, 90), Color.LightGreen) ? 1 : 0;
            Assert.InRange(nGreen, 30, 90);

            System.Collections.ArrayList pts = m_view.GetAllGridPoints();
            // One spacing of margin each side: x -110..110 (23 columns), y -80..90 (18 rows).
            Assert.Equal(23 * 18, pts.Count);
            Assert.Equal(-110, ((Pt2d)pts[0]).X, 9);
            Assert.Equal(-80, ((Pt2d)pts[0]).Y, 9);
        }

        [Fact]
        public void Draw_LinesBoxesPointsAndSnapMarkers()
        {
            using (Bitmap bm = new Bitmap(400, 300))
            using (Graphics g = Graphics.FromImage(bm))
            {
                g.Clear(Color.White);
                // Unclipped: through GDI+ with the pen; the matrix moves the points first.
                m_view.DrawLogLines(g, Pens.Red, new[] { P(-90, 60), P(-50, 60), P(-50, 40) }, Matrix2d.Move(0, -10), false);
                m_view.DrawLogBox2d(g, Pens.Blue, new Box2d(0, 0, 20, 20), null, false);
                m_view.DrawLogPoint(g, Pens.Green, P(-80, -60), null, false);
                m_view.DrawSnapPoint(g, P(60, -40), 1);
                m_view.DrawSnapPoint(g, P(80, -40), 8);
                m_view.DrawSnapPoint(g, P(40, -40), 999);
                // Clipped: through the device context the caller hands to GDI.
                m_view.GDI.HDC = g.GetHdc();
                m_view.DrawLogLine(g, Pens.Red, P(-90, -20), P(-50, -20), null, true);
                g.ReleaseHdc(m_view.GDI.HDC);
                m_view.GDI.HDC = IntPtr.Zero;

                Assert.True(Is(bm.GetPixel(40, 50), Color.Red));       // (-80, 50)
                Assert.True(Is(bm.GetPixel(100, 60), Color.Red));      // (-50, 45)
                Assert.True(Is(bm.GetPixel(40, 40), Color.White));
                Assert.True(Is(bm.GetPixel(200, 130), Color.Blue));    // left edge x = 0 mm
                Assert.True(Is(bm.GetPixel(220, 110), Color.Blue));    // top edge y = 20 mm
                Assert.True(Is(bm.GetPixel(220, 130), Color.White));
                Assert.True(Is(bm.GetPixel(42, 272), Color.Green));    // a 5 px dot right of and below (40, 270)
                Assert.True(Is(bm.GetPixel(316, 230), Color.Blue));    // the square's left edge, 4 px off
                Assert.True(Is(bm.GetPixel(320, 230), Color.White));
                Assert.True(Is(bm.GetPixel(360, 230), Color.Blue));    // the X's centre
                Assert.True(Is(bm.GetPixel(276, 230), Color.White));   // an unknown type draws nothing
                Assert.True(Is(bm.GetPixel(40, 190), Color.Red));      // the clipped line at y -20
            }
        }

        [Fact]
        public void Screen_ShowsRubberBandAndShiftedBackground()
        {
            m_view.ForceDrawBackground();
            Application.DoEvents();
            m_view.ShowDragRect(new Point(150, 200), new Point(30, 20));
            Assert.True(Is(Screen(30, 100), Color.Red));
            Assert.True(Is(Screen(90, 20), Color.Red));
            Assert.True(Is(Screen(90, 100), Color.White));

            // The workspace's left edge (device x 100) shown 30 px to the right; the gap is BackColor.
            m_view.BackColor = Color.Yellow;
            m_view.ShowBackgroundToWnd(30, 0);
            Assert.True(Is(Screen(130, 150), Color.Black));
            Assert.True(Is(Screen(100, 150), Color.White));
            Assert.True(Is(Screen(10, 150), Color.Yellow));
        }

        [Fact]
        public void Mouse_PicksByBoxAndClickZoomsAndPans()
        {
            // A left drag picks by the two logical corners, with a tolerance of PICKTOL_PIXEL.
            m_view.Mouse("down", MouseButtons.Left, 100, 100);
            Assert.Equal(1, m_view.CurMouseState);
            m_view.Mouse("move", MouseButtons.Left, 200, 160);
            m_view.Mouse("up", MouseButtons.Left, 200, 160);
            Assert.Equal(0, m_view.CurMouseState);
            Assert.Single(m_view.Picks);
            Assert.Equal(new[] { -50.0, 25, 0, -5 }, new[] { m_view.Picks[0][0].X, m_view.Picks[0][0].Y, m_view.Picks[0][1].X, m_view.Picks[0][1].Y });
            Assert.Equal(2, m_view.Tols[0]);

            // A click picks at its point alone, within PICKTOL_PIXEL: 4 px = 2 mm.
            m_view.Mouse("down", MouseButtons.Left, 200, 150);
            m_view.Mouse("up", MouseButtons.Left, 202, 151);
            Assert.Equal(new[] { 1.0, -0.5, 1, -0.5 }, new[] { m_view.Picks[1][0].X, m_view.Picks[1][0].Y, m_view.Picks[1][1].X, m_view.Picks[1][1].Y });
            Assert.Equal(2, m_view.Tols[1]);

            m_view.EnableMousePick = false;
            m_view.Mouse("down", MouseButtons.Left, 200, 150);
            m_view.Mouse("up", MouseButtons.Left, 200, 150);
            Assert.Equal(2, m_view.Picks.Count);

            // The wheel zooms in by 1.25 about the cursor: (-50, 25) stays under (100, 100).
            m_view.Mouse("wheel", MouseButtons.None, 100, 100, 120);
            Assert.Equal(0.4, m_view.ViewScale, 9);
            Assert.Equal(-90, m_view.GetLogWndOriginX(), 9);
            Assert.Equal(-55, m_view.GetLogWndOriginY(), 9);

            // A middle drag pans: 20 px right and 10 px up moves the origin by -8 and -4 mm.
            m_view.Mouse("down", MouseButtons.Middle, 200, 150);
            Assert.Equal(2, m_view.CurMouseState);
            m_view.Mouse("move", MouseButtons.Middle, 220, 140);
            m_view.Mouse("up", MouseButtons.Middle, 220, 140);
            Assert.Equal(0, m_view.CurMouseState);
            Assert.Equal(-98, m_view.GetLogWndOriginX(), 9);
            Assert.Equal(-59, m_view.GetLogWndOriginY(), 9);
            Assert.Equal(2, m_view.Picks.Count);
        }

        /// <summary>Whether a red pixel lies within 2 pixels of (x, y).</summary>
        static bool RedNear(Bitmap bm, int x, int y)
        {
            for (int dx = -2; dx <= 2; dx++)
                for (int dy = -2; dy <= 2; dy++)
                    if (Is(bm.GetPixel(x + dx, y + dy), Color.Red))
                        return true;
            return false;
        }

        [Fact]
        public void ClippedLines_DrawWholeCutOrNothingWithinTheDeviceWindow()
        {
            // A bitmap larger than the 400 x 300 window shows what the clip leaves out. Device
            // (20, 20) -> (380, 20) -> (500, 20) -> (550, 399) -> (20, 280): whole, cut at x 400,
            // wholly outside (dropped), and in from outside (cut at y 300).
            Pt2d[] pts = { P(-90, 65), P(90, 65), P(150, 65), P(175, -125), P(-90, -65) };
            using (Bitmap bm = new Bitmap(600, 500))
            using (Graphics g = Graphics.FromImage(bm))
            {
                g.Clear(Color.White);
                m_view.GDI.HDC = g.GetHdc();
                m_view.DrawLogLines(g, Pens.Red, pts, null, true);
                // Ends beyond 10000 px are clipped in doubles: cut to 0..400 at device y 100.
                m_view.DrawLogLine(g, Pens.Red, P(-10000, 25), P(10000, 25), null, true);
                g.ReleaseHdc(m_view.GDI.HDC);
                m_view.GDI.HDC = IntPtr.Zero;

                Assert.True(RedNear(bm, 200, 20));
                Assert.True(RedNear(bm, 396, 20));
                Assert.True(RedNear(bm, 60, 288));
                Assert.True(RedNear(bm, 200, 100));
                int[,] outside = { { 450, 20 }, { 520, 172 }, { 330, 349 }, { 450, 100 } };
                for (int i = 0; i < outside.GetLength(0); i++)
                    Assert.False(RedNear(bm, outside[i, 0], outside[i, 1]));

                // Unclipped, the same lines reach past the window.
                m_view.DrawLogLines(g, Pens.Red, pts, null, false);
                m_view.DrawLogLine(g, Pens.Red, P(-10000, 25), P(10000, 25), null, false);
                for (int i = 0; i < outside.GetLength(0); i++)
                    Assert.True(RedNear(bm, outside[i, 0], outside[i, 1]));
            }
        }

        [Fact]
        public void SetLogWndOrigin_ClampsEachAxisAndFitsAViewWiderThanTheBounds()
        {
            // The view is 200 x 150 mm; the bounds are -2001..2001 on both axes.
            m_view.SetLogWndOrigin(1900, 10);
            Assert.Equal(1801, m_view.GetLogWndOriginX(), 9);
            Assert.Equal(10, m_view.GetLogWndOriginY(), 9);
            m_view.SetLogWndOrigin(20, -2500);
            Assert.Equal(20, m_view.GetLogWndOriginX(), 9);
            Assert.Equal(-2001, m_view.GetLogWndOriginY(), 9);
            m_view.SetLogWndOrigin(-3000, 1900);
            Assert.Equal(-2001, m_view.GetLogWndOriginX(), 9);
            Assert.Equal(1851, m_view.GetLogWndOriginY(), 9);
            Assert.Equal(1851 + 150, m_view.GetLogClipMaxY(), 9);

            // At 10 mm/px from the far corner a 401 px wide window no longer fits: the whole range
            // is shown from the minimum corner at the smaller of the two fitting scales.
            m_view.SetLogWndOrigin(-2001, -2001);
            m_view.ViewScale = 10;
            m_view.SetDevWndSize(401, 300);
            m_view.SetLogWndOrigin(0, 0);
            Assert.Equal(-2001, m_view.GetLogWndOriginX(), 9);
            Assert.Equal(-2001, m_view.GetLogWndOriginY(), 9);
            Assert.Equal(4002 / 401.0, m_view.ViewScale, 9);
        }
    }
}
