/*
 * Implements a zoomable, pannable 2D view that maps logical millimetre coordinates, with y growing
 * upward, to device pixels, with y growing downward, through an origin at the window's bottom-left
 * pixel and a scale in mm per pixel. Drawing is double-buffered: ForceDrawBackground redraws the
 * grid, the workspace and the subclass's objects into m_imageDrawBack, and Paint copies that
 * bitmap to the screen and then calls DrawForeground. The mouse handlers share CurMouseState to
 * run rubber-band picking, middle-button panning and wheel zoom. Every change to the view goes
 * through ViewScale or SetLogWndOrigin, which check it against fixed logical bounds and raise
 * OnViewRegionChanged. Subclasses fill in the virtual hooks for objects, picking and the
 * foreground, and line drawing clips segments to the window with Cohen–Sutherland outcodes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using JczMath;
using JczTool;

namespace LanveVio
{
    /// <summary>
    /// Parameterless notification raised after the visible logical region may have moved or been
    /// rescaled: by the ViewScale setter, on every exit of SetLogWndOrigin, and after a size
    /// change.
    /// </summary>
    public delegate void ViewRegionChangedEvent();

    public partial class JczLogWndControl : UserControl
    {
        /// <summary>
        /// Logical coordinates of the window's bottom-left pixel. DPtoLP maps device (0,
        /// m_nDevWndHeight) to exactly this point, so the visible logical box runs from here to
        /// here plus LogWndWidth and LogWndHeight.
        /// </summary>
        private double m_dLogOriginX = 0;
        private double m_dLogOriginY = 0;

        //最小和最大显示范围
        private double m_dLogMinX = -2001;
        /// <summary>
        /// Together with the unnumbered minimum X above, these form a fixed 4002 by 4002 mm box.
        /// The ViewScale setter rejects any scale that would push the window's right or top edge
        /// outside it, and SetLogWndOrigin clamps the window back inside it.
        /// </summary>
        private double m_dLogMinY = -2001;
        private double m_dLogMaxX = 2001;
        private double m_dLogMaxY = 2001;

        //最大和最小的显示比例
        private double m_dViewScale = 1.0;//mm per pixal
        /// <summary>
        /// Bounds on a new ViewScale value. The setter silently ignores anything outside them, so
        /// the wheel zoom simply stops at either end.
        /// </summary>
        private double m_MinViewScale = 0.0001;
        private double m_MaxViewScale = 10000;

        /// <summary>
        /// Half-tolerance derived from the scale, recomputed only in the ViewScale setter as 0.2 of
        /// one pixel in mm, with a floor of 0.0001. For example, scale 0.5 gives 0.1 mm.
        /// </summary>
        private double m_dDrawTol = 1;

        //裁切范围
        private double m_dLogClipMinX = 0;
        /// <summary>
        /// Copy of the logical window box, refreshed by UpdateLogClipBound after each origin
        /// change. It is readable only through the GetLogClip getters.
        /// </summary>
        private double m_dLogClipMinY = 0;
        private double m_dLogClipMaxX = 100;
        private double m_dLogClipMaxY = 100;

        /// <summary>
        /// When false, DrawWorkSpace draws nothing at all, including the scan-head box.
        /// </summary>
        private bool m_bShowWorkspace = true;

        /// <summary>
        /// DrawWorkSpace draws the rectangle only when this is 0. Other values draw no workspace.
        /// </summary>
        private int m_nWSType = 0;
        /// <summary>
        /// Workspace rectangle in logical mm, given by its bottom-left corner and its size. Ring
        /// mode replaces its Y extent when it is drawn.
        /// </summary>
        private double m_dWSLeftBottomX = -50;
        private double m_dWSLeftBottomY = -50;
        private double m_dWSSizeX = 100;
        private double m_dWSSizeY = 100;
        /// <summary>
        /// Side length of the square scan-head box centred on the logical origin. It is exposed
        /// twice, through ScanCaliSize and through CaliScanSize.
        /// </summary>
        private double m_dCaliScanSize = 100;
        private bool m_bShowScanHeadWorkspace = false;
        /// <summary>
        /// In ring mode the workspace's Y extent becomes ±(π × diameter) / 2. For example, a
        /// diameter of 10 gives about ±15.71 mm.
        /// </summary>
        private double m_dRingDiameter = 10;
        private bool m_bShowRingMode = false;

        private bool m_bShowGuideLine = true;
        private bool m_bShowGridLine = false;
        /// <summary>
        /// Grid spacing in logical mm. DrawAllGridLine skips the grid when this is under 0.001 or
        /// maps to fewer than 10 pixels.
        /// </summary>
        private double m_dGridLineSpace = 10;
        /// <summary>
        /// 0 draws full grid lines. Any other value draws a small cross at each grid point.
        /// </summary>
        private int m_nGridType = 0;

        /// <summary>
        /// Public snap switches. No code in this view reads them; they are left for subclasses and
        /// callers.
        /// </summary>
        public bool m_bSnapGridLine = false;
        public bool m_bSnapGuideLine = true;
        public bool m_bSnapObject = false;

        public bool ShowRingMode
        {
            get
            {
                return m_bShowRingMode;
            }
            set
            {
                m_bShowRingMode = value;
            }
        }

        public double RingDiameter
        {
            get
            {
                return m_dRingDiameter;
            }
            set
            {
                m_dRingDiameter = value;
            }
        }

        public int GridType
        {
            get
            {
                return m_nGridType;
            }
            set
            {
                m_nGridType = value;
            }
        }

        public bool ShowGuideLine
        {
            get
            {
                return m_bShowGuideLine;
            }
            set
            {
                m_bShowGuideLine = value;
            }
        }

        public bool ShowGridLine
        {
            get
            {
                return m_bShowGridLine;
            }
            set
            {
                m_bShowGridLine = value;
            }
        }

        public double GridLineSpace
        {
            get
            {
                return m_dGridLineSpace;
            }
            set
            {
                m_dGridLineSpace = value;
            }
        }

        /// <summary>
        /// Holds the device context and pen used by DrawLogLines in its clipping branch. That
        /// branch draws through gdi.HDC, not through the Graphics argument it is given.
        /// </summary>
        JGdi32 gdi = new JGdi32();
        /// <summary>
        /// Result codes of the clipping routines. CLIP_NOVIEW is never assigned, so it keeps int's
        /// default of 0. ALLVIEW means the segment is wholly inside, CLIPVIEW means it was
        /// shortened, and NOVIEW means it is wholly outside.
        /// </summary>
        private int CLIP_NOVIEW;
        private int CLIP_ALLVIEW = 1;
        private int CLIP_CLIPVIEW = 2;

        public event ViewRegionChangedEvent OnViewRegionChanged;

        /// <summary>
        /// Device size in pixels, kept in step with the control's client size by the SizeChanged
        /// handler. It feeds every coordinate conversion, LogWndWidth and LogWndHeight.
        /// </summary>
        int m_nDevWndWidth = 100;
        int m_nDevWndHeight = 100;
        /// <summary>
        /// Only stores the size; nothing is redrawn or re-clamped here. LogWndWidth and
        /// LogWndHeight follow at once, because they are computed from it.
        /// </summary>
        public void SetDevWndSize(int w, int h)
        {
            m_nDevWndWidth = w;
            m_nDevWndHeight = h;
        }

        public JGdi32 GDI
        {
            get
            {
                return gdi;
            }
        }

        /// <summary>
        /// Back buffer at client size. It stays null until the first size change with a positive
        /// width and height. While it is null, Paint and the pan preview just clear to BackColor,
        /// and ForceDrawBackground only invalidates.
        /// </summary>
        Bitmap m_imageDrawBack = null;
        public Bitmap ImageDrawBack//绘制模块可直接粗暴改写此图片内容
        {
            get
            {
                return m_imageDrawBack;
            }
            set
            {
                m_imageDrawBack = value;
            }
        }

        public bool ShowWorkspace
        {
            get
            {
                return m_bShowWorkspace;
            }
            set
            {
                m_bShowWorkspace = value;
            }
        }

        public bool ShowScanWorkspace
        {
            get
            {
                return m_bShowScanHeadWorkspace;
            }
            set
            {
                m_bShowScanHeadWorkspace = value;
            }
        }

        public double ScanCaliSize//振镜校正区域
        {
            get
            {
                return m_dCaliScanSize;
            }
            set
            {
                m_dCaliScanSize = value;
            }
        }

        public int WSType//工作区域类型 0矩形
        {
            get
            {
                return m_nWSType;
            }
            set
            {
                m_nWSType = value;
            }
        }

        public double WSLeftBottomX
        {
            get
            {
                return m_dWSLeftBottomX;
            }
            set
            {
                m_dWSLeftBottomX = value;
            }
        }

        public double WSLeftBottomY
        {
            get
            {
                return m_dWSLeftBottomY;
            }
            set
            {
                m_dWSLeftBottomY = value;
            }
        }

        public double WSSizeX
        {
            get
            {
                return m_dWSSizeX;
            }
            set
            {
                m_dWSSizeX = value;
            }
        }

        public double WSSizeY
        {
            get
            {
                return m_dWSSizeY;
            }
            set
            {
                m_dWSSizeY = value;
            }
        }

        //逻辑窗宽度和高度指的是当前显示的范围大小
        public double LogWndWidth
        {
            // Device width times scale. For example, a 445-pixel window at 0.5 mm per pixel shows
            // 222.5 mm.
            get
            {
                return m_nDevWndWidth * m_dViewScale;
            }
        }

        public double LogWndHeight
        {
            get
            {
                return m_nDevWndHeight * m_dViewScale;
            }
        }

        public int DevWndWidth
        {
            get
            {
                return m_nDevWndWidth;
            }
        }

        public int DevWndHeight
        {
            get
            {
                return m_nDevWndHeight;
            }
        }

        public double ViewScale
        {
            get
            {
                return m_dViewScale;
            }
            set
            {
                // Out-of-range values are dropped without notice, leaving the old scale and origin
                // untouched.
                if (value < m_MinViewScale)
                    return;
                if (value > m_MaxViewScale)
                    return;

                // Only the far edges are tested, since the origin does not move here. The window
                // grows from its bottom-left corner, so zooming out near the upper bounds can be
                // refused even when room exists below and to the left.
                double logRightX = m_dLogOriginX + m_nDevWndWidth * value;
                double logBottomY = m_dLogOriginY + m_nDevWndHeight * value;
                if (logRightX < m_dLogMinX || logRightX > m_dLogMaxX)
                    return;
                if (logBottomY < m_dLogMinY || logBottomY > m_dLogMaxY)
                    return;

                m_dViewScale = value;
                // One pixel in mm times 0.2, computed with the scale just stored.
                m_dDrawTol = 0.2 * DevLenToLogLen(1);
                if (m_dDrawTol < 0.0001)
                    m_dDrawTol = 0.0001;

                if (OnViewRegionChanged != null)
                    OnViewRegionChanged();
            }
        }

        public double CaliScanSize
        {
            get
            {
                return m_dCaliScanSize;
            }
            set
            {
                m_dCaliScanSize = value;
            }
        }

        public JczLogWndControl()
        {
            InitializeComponent();
        }

        public double GetLogWndOriginX()
        {
            return m_dLogOriginX;
        }

        public double GetLogWndOriginY()
        {
            return m_dLogOriginY;
        }

        /// <summary>
        /// The ref results are the bottom-left and top-right logical corners of the visible area:
        /// origin, and origin plus LogWndWidth and LogWndHeight.
        /// </summary>
        public void GetLogWndBox(ref double fMinX, ref double fMinY, ref double fMaxX, ref double fMaxY)
        {
            fMinX = m_dLogOriginX;
            fMinY = m_dLogOriginY;
            fMaxX = m_dLogOriginX + LogWndWidth;
            fMaxY = m_dLogOriginY + LogWndHeight;
        }

        public double GetLogMaxX()
        {
            return m_dLogMaxX;
        }

        public double GetLogMaxY()
        {
            return m_dLogMaxY;
        }

        public double GetLogMinX()
        {
            return m_dLogMinX;
        }

        public double GetLogMinY()
        {
            return m_dLogMinY;
        }

        public double GetLogClipMaxX()
        {
            return m_dLogClipMaxX;
        }

        public double GetLogClipMaxY()
        {
            return m_dLogClipMaxY;
        }

        public double GetLogClipMinX()
        {
            return m_dLogClipMinX;
        }

        public double GetLogClipMinY()
        {
            return m_dLogClipMinY;
        }

        /// <summary>
        /// Passes the clip fields themselves as ref targets, so they are overwritten with the
        /// current window box.
        /// </summary>
        public void UpdateLogClipBound()
        {
            GetLogWndBox(ref m_dLogClipMinX, ref m_dLogClipMinY, ref m_dLogClipMaxX, ref m_dLogClipMaxY);
        }

        /// <summary>
        /// Centre of the visible logical box. SetLogWndCenter does the inverse.
        /// </summary>
        public Pt2d GetWndLogCenterPt()
        {
            return new Pt2d(m_dLogOriginX + LogWndWidth / 2d, m_dLogOriginY + LogWndHeight / 2d);
        }

        /// <summary>
        /// Moves the window's bottom-left corner to (x, y) at the current scale, clamping it into
        /// the logical bounds. When the window cannot fit on an axis, it also shrinks the scale.
        /// Each outcome ends with UpdateLogClipBound and OnViewRegionChanged, even when nothing
        /// actually changed.
        /// </summary>
        public void SetLogWndOrigin(double x, double y)
        {
            double wnd_minx = x;
            double wnd_maxx = x + LogWndWidth;
            double wnd_miny = y;
            double wnd_maxy = y + LogWndHeight;

            // Scratch outputs for GetLogWndBox, used to re-test the far edges after clamping.
            double minx = 0, miny = 0, maxx = 0, maxy = 0;

            // The whole window fits: take the request as it is.
            if (wnd_minx >= m_dLogMinX && wnd_maxx <= m_dLogMaxX && wnd_miny >= m_dLogMinY && wnd_maxy <= m_dLogMaxY)
            {
                m_dLogOriginX = x;
                m_dLogOriginY = y;
                UpdateLogClipBound();
                if (OnViewRegionChanged != null)
                    OnViewRegionChanged();
                return;
            }

            // Y fits but X does not. Snap X to whichever bound it crossed. For example, with
            // bounds ±2001, 100 pixels and scale 1, x = 1950 gives a right edge of 2050, so the
            // origin becomes 2001 − 100 = 1901.
            if (wnd_miny >= m_dLogMinY && wnd_maxy <= m_dLogMaxY)
            {
                m_dLogOriginY = y;
                if (wnd_minx <= m_dLogMinX)
                {
                    m_dLogOriginX = m_dLogMinX;
                }
                else
                {
                    m_dLogOriginX = m_dLogMaxX - LogWndWidth;
                    if (m_dLogOriginX < m_dLogMinX)
                        m_dLogOriginX = m_dLogMinX;
                }
                // After snapping, a window wider than the whole range still overruns. At scale 50
                // the width is 5000, the origin clamps to −2001, and the right edge reaches 2999.
                GetLogWndBox(ref minx, ref miny, ref maxx, ref maxy);

                if (maxx > m_dLogMaxX)
                {
                    m_dLogOriginX = m_dLogMinX;
                    // Fits the whole X range into the window width. In that example the scale
                    // becomes 4002 / 100 = 40.02. The field is written directly, so the setter's
                    // checks and the m_dDrawTol update are skipped.
                    m_dViewScale = (m_dLogMaxX - m_dLogMinX) / m_nDevWndWidth;
                }

                UpdateLogClipBound();
                if (OnViewRegionChanged != null)
                    OnViewRegionChanged();
                return;
            }

            // Mirror of the previous case with the axes swapped: X fits, and Y is snapped and, if
            // needed, rescaled to the Y range.
            if (wnd_minx >= m_dLogMinX && wnd_maxx <= m_dLogMaxX)
            {
                m_dLogOriginX = x;
                if (wnd_miny <= m_dLogMinY)
                {
                    m_dLogOriginY = m_dLogMinY;
                }
                else
                {
                    m_dLogOriginY = m_dLogMaxY - LogWndHeight;
                    if (m_dLogOriginY < m_dLogMinY)
                        m_dLogOriginY = m_dLogMinY;
                }
                GetLogWndBox(ref minx, ref miny, ref maxx, ref maxy);

                if (maxy > m_dLogMaxY)
                {
                    m_dLogOriginY = m_dLogMinY;
                    m_dViewScale = (m_dLogMaxY - m_dLogMinY) / m_nDevWndHeight;
                }

                UpdateLogClipBound();
                if (OnViewRegionChanged != null)
                    OnViewRegionChanged();
                return;
            }

            // Neither axis fits: snap both, each to the bound it crossed.
            if (wnd_minx <= m_dLogMinX)
            {
                m_dLogOriginX = m_dLogMinX;
            }
            else
            {
                m_dLogOriginX = m_dLogMaxX - LogWndWidth;
                if (m_dLogOriginX < m_dLogMinX)
                    m_dLogOriginX = m_dLogMinX;
            }

            if (wnd_miny <= m_dLogMinY)
            {
                m_dLogOriginY = m_dLogMinY;
            }
            else
            {
                m_dLogOriginY = m_dLogMaxY - LogWndHeight;
                if (m_dLogOriginY < m_dLogMinY)
                    m_dLogOriginY = m_dLogMinY;
            }


            GetLogWndBox(ref minx, ref miny, ref maxx, ref maxy);
            // If either axis still overruns, restart at the minimum corner and use the smaller of
            // the two fit-to-range scales.
            if (maxx > m_dLogMaxX || maxy > m_dLogMaxY)
            {
                m_dLogOriginX = m_dLogMinX;
                m_dLogOriginY = m_dLogMinY;

                double sx = (m_dLogMaxX - m_dLogMinX) / m_nDevWndWidth;
                double sy = (m_dLogMaxY - m_dLogMinY) / m_nDevWndHeight;

                if (sx < sy)
                {
                    m_dViewScale = sx;
                }
                else
                {
                    m_dViewScale = sy;
                }
            }

            UpdateLogClipBound();
            if (OnViewRegionChanged != null)
                OnViewRegionChanged();
        }

        /// <summary>
        /// Converts a centre point to an origin at the current scale. Clamping may then move the
        /// window, so the centre is not guaranteed.
        /// </summary>
        public void SetLogWndCenter(double x, double y)
        {
            SetLogWndOrigin(x - LogWndWidth / 2d, y - LogWndHeight / 2d);
        }

        /// <summary>
        /// Zooms so that a w by h logical box fits inside the window, then centres it on (x, y).
        /// </summary>
        public void SetLogWndCenAndSize(double x, double y, double w, double h)
        {
            double sx = w / m_nDevWndWidth;
            double sy = h / m_nDevWndHeight;

            double s = 0;
            // Picks the larger per-axis scale so that both dimensions fit. For example, a 400 by
            // 200 pixel window and a 100 by 100 box give sx 0.25 and sy 0.5, so s = 0.5, showing
            // 200 by 100 mm.
            if (sx < sy)
            {
                s = sy;
            }
            else
            {
                s = sx;
            }

            // May be refused by the setter's checks, in which case centring uses the old scale.
            ViewScale = s;
            // LogWndWidth and LogWndHeight here already reflect whatever scale was kept.
            SetLogWndOrigin(x - LogWndWidth / 2d, y - LogWndHeight / 2d);
        }

        public double DevLenToLogLen(int len)
        {
            return len * m_dViewScale;
        }

        /// <summary>
        /// The cast truncates, so a length of 9.9 pixels counts as 9. DrawAllGridLine relies on
        /// this for its 10-pixel threshold.
        /// </summary>
        public int LogLenToDevLen(double len)
        {
            return (int)(len / m_dViewScale);
        }

        private void DPtoLP(int DevX, int DevY, ref double LogX, ref double LogY)
        {
            LogX = m_dLogOriginX + DevX * m_dViewScale;
            // Flips Y: device row m_nDevWndHeight is logical origin Y. For example, with height
            // 386, scale 0.5 and origin (0, 0), device row 0 maps to logical Y 193.
            LogY = m_dLogOriginY + (m_nDevWndHeight - DevY) * m_dViewScale;
        }

        private void LPtoDP(double LogX, double LogY, ref int DevX, ref int DevY)
        {
            // Adds 0.5 and then casts to round. The cast truncates toward zero, so negative
            // positions round toward zero.
            DevX = (int)((LogX - m_dLogOriginX) / m_dViewScale + 0.5);
            DevY = m_nDevWndHeight - (int)((LogY - m_dLogOriginY) / m_dViewScale + 0.5);
        }

        public Point LPtoDP(Pt2d pt)
        {
            int x = 0, y = 0;
            LPtoDP(pt.X, pt.Y, ref x, ref y);
            return new Point(x, y);
        }
        
        public Pt2d DPtoLP(Point pt)
        {
            double x = 0, y = 0;
            DPtoLP(pt.X, pt.Y, ref x, ref y);
            return new Pt2d(x, y);
        }

        /// <summary>
        /// Composes the buffer plus the drag box into a temporary bitmap and blits it straight onto
        /// the control through CreateGraphics. The back buffer itself stays unmarked, so the next
        /// Paint removes the box.
        /// </summary>
        public void ShowDragRect(Point pt1, Point pt2)
        {
            if (m_imageDrawBack != null)
            {
                Graphics screenG = this.CreateGraphics();
                Bitmap bm = new Bitmap(this.Width, this.Height, PixelFormat.Format24bppRgb);
                Graphics g = Graphics.FromImage(bm);
                g.Clear(this.BackColor);

                g.DrawImage(m_imageDrawBack, new Point(0, 0));
                // JGdi32.XorDrawBox receives the temporary bitmap's Graphics and both device
                // corners.
                JGdi32.XorDrawBox(g, pt1, pt2, Color.Red, false);
                screenG.DrawImage(bm, new Point(0, 0));

                g.Dispose();
                bm.Dispose();
                screenG.Dispose();
            }
            return;
        }

        /// <summary>
        /// Pan preview: draws the buffer shifted by the drag offset. The area it uncovers is left
        /// in BackColor from the Clear.
        /// </summary>
        public void ShowBackgroundToWnd(int offsetX, int offsetY)
        {
            Graphics screenG = this.CreateGraphics();
            if (m_imageDrawBack != null)
            {
                Bitmap bm = new Bitmap(this.Width, this.Height, PixelFormat.Format24bppRgb);
                Graphics g = Graphics.FromImage(bm);
                g.Clear(this.BackColor);
                g.DrawImageUnscaled(m_imageDrawBack, offsetX, offsetY);
                screenG.DrawImage(bm, new Point(0, 0));
                g.Dispose();
                bm.Dispose();
            }
            else
            {
                screenG.Clear(this.BackColor);
            }
            screenG.Dispose();
        }

        /// <summary>
        /// The pick tolerance, in pixels, of a click and of a drag; a press that moves no farther
        /// than this before release is a click, not a drag.
        /// </summary>
        public const int PICKTOL_PIXEL = 4;

        /// <summary>
        /// The drag in progress: 0 none, 1 the rubber band of a left drag, 2 a middle-button pan;
        /// a subclass uses other values (LorroviaWndControl: 4, a handle drag) for its own.
        /// </summary>
        public int CurMouseState { get; set; }

        /// <summary>
        /// When false a left click or drag picks nothing.
        /// </summary>
        public bool EnableMousePick { get; set; } = true;

        /// <summary>
        /// Device position of the press that started the current drag. OnMouseMove and OnMouseUp
        /// measure from it.
        /// </summary>
        private Point m_ptMouseDown;

        /// <summary>
        /// Picks what lies in the box of the two logical corners, or within fPickTol mm of a box
        /// no bigger than that. The view holds no objects of its own; a subclass picks them.
        /// </summary>
        public virtual void PickByBox(Pt2d pt1, Pt2d pt2, double fPickTol, bool bCtrlDown, bool bShiftDown)
        {
        }

        /// <summary>
        /// Zooms by 1.25 per wheel step, keeping the logical point under the cursor in place. The
        /// new scale obeys the ViewScale rules and the new origin SetLogWndOrigin's clamping.
        /// </summary>
        public virtual void OnMouseWheel(object sender, MouseEventArgs e)
        {
            // Taken before the scale changes, so it is the logical point that must stay under the
            // cursor.
            Pt2d ptLog = DPtoLP(e.Location);
            // Positive Delta zooms in by dividing mm per pixel. A value outside the setter's range
            // is ignored and the view stays as it is.
            ViewScale = e.Delta > 0 ? ViewScale / 1.25 : ViewScale * 1.25;
            // Solves for the origin that maps ptLog back to the cursor pixel: origin X = ptLog.X −
            // e.X × scale, with Y using the flipped row count. If the scale did not change, this
            // reproduces the current origin.
            SetLogWndOrigin(ptLog.X - e.X * ViewScale, ptLog.Y - (m_nDevWndHeight - e.Y) * ViewScale);
            // Wheel zoom redraws the buffer at once, because no Paint-time redraw follows a view
            // change.
            ForceDrawBackground();
        }

        /// <summary>
        /// A left press starts the rubber band (when picking is enabled), a middle press a pan.
        /// </summary>
        public virtual void OnMouseDown(object sender, MouseEventArgs e)
        {
            // A drag already in progress, including any subclass state, blocks a new one until its
            // mouse-up.
            if (CurMouseState != 0)
                return;
            if (e.Button == MouseButtons.Left && EnableMousePick)
                CurMouseState = 1;
            else if (e.Button == MouseButtons.Middle)
                CurMouseState = 2;
            else
                return;
            m_ptMouseDown = e.Location;
            // Capturing the mouse makes the matching mouse-up arrive even when it is released
            // outside the control.
            Capture = true;
        }

        /// <summary>
        /// Shows the rubber band from the press point, or the buffer shifted by the pan so far.
        /// </summary>
        public virtual void OnMouseMove(object sender, MouseEventArgs e)
        {
            // Moves only repaint previews; the view is not changed until release.
            if (CurMouseState == 1)
            {
                ShowDragRect(m_ptMouseDown, e.Location);
            }
            else if (CurMouseState == 2)
            {
                ShowBackgroundToWnd(e.X - m_ptMouseDown.X, e.Y - m_ptMouseDown.Y);
            }
        }

        /// <summary>
        /// Ends the drag: the rubber band picks by its two logical corners, a click by its point
        /// alone (a box of no size) with a tolerance of PICKTOL_PIXEL, so that it always picks as
        /// a point (Ctrl and Shift passed on); a pan moves the origin by the drag, logical y
        /// growing upward.
        /// </summary>
        public virtual void OnMouseUp(object sender, MouseEventArgs e)
        {
            if (CurMouseState == 1)
            {
                // Modifier keys are read at release time and passed to PickByBox unchanged.
                bool bCtrl = (ModifierKeys & Keys.Control) != 0;
                bool bShift = (ModifierKeys & Keys.Shift) != 0;
                // The 4-pixel pick tolerance converted to mm at the current scale. For example, at
                // 0.25 mm per pixel it is 1 mm.
                double dTol = DevLenToLogLen(PICKTOL_PIXEL);
                // More than 4 pixels of movement on either axis counts as a box pick. For example,
                // a press at (10, 10) and release at (13, 15) is a box, because dy is 5.
                if (Math.Abs(e.X - m_ptMouseDown.X) > PICKTOL_PIXEL || Math.Abs(e.Y - m_ptMouseDown.Y) > PICKTOL_PIXEL)
                {
                    PickByBox(DPtoLP(m_ptMouseDown), DPtoLP(e.Location), dTol, bCtrl, bShift);
                }
                else
                {
                    PickByBox(DPtoLP(e.Location), DPtoLP(e.Location), dTol, bCtrl, bShift);
                }
            }
            else if (CurMouseState == 2)
            {
                // Moves the origin opposite to the drag in X and along it in Y. For example,
                // dragging 10 pixels right and 4 down at 0.5 mm per pixel subtracts 5 from X and
                // adds 2 to Y, so the content follows the cursor.
                SetLogWndOrigin(m_dLogOriginX - (e.X - m_ptMouseDown.X) * m_dViewScale,
                    m_dLogOriginY + (e.Y - m_ptMouseDown.Y) * m_dViewScale);
                ForceDrawBackground();
            }
            else
            {
                return;
            }
            // Reached only for states 1 and 2. Other states return above, leaving them to
            // subclasses.
            CurMouseState = 0;
            Capture = false;
            // Repaints so that the rubber band or pan preview drawn through CreateGraphics is
            // replaced by the buffer.
            Invalidate();
        }

        /// <summary>
        /// A hook for subclasses: the view itself does nothing on a double click.
        /// </summary>
        public virtual void OnMouseDoubleClick(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// Static, so one flag is shared by every instance of this control. While any of them is
        /// painting, a nested Paint call on any instance returns without drawing.
        /// </summary>
        static bool bBusy = false;
        private void CQLogWndControl_Paint(object sender, PaintEventArgs e)
        {
            //此处使用的是图像缓冲画图法
            if (bBusy)
                return;
            bBusy = true;
            // The buffer is drawn at (0, 0) without scaling. It is recreated on each size change
            // to match the client size.
            if (m_imageDrawBack != null)
            {
				e.Graphics.DrawImage(m_imageDrawBack, new Point(0,0));
            }
            else
            {
				e.Graphics.Clear(this.BackColor);
            }

            // Foreground goes on top of the copied buffer on every paint, so overlays never need a
            // background redraw.
            DrawForeground(e.Graphics);

            bBusy = false;
        }

        public virtual void DrawForeground(Graphics g)
        {

        }

        /// <summary>
        /// Rebuilds the background layers into the buffer in order: grid, then workspace, then the
        /// subclass's objects. Each later layer draws over the earlier ones.
        /// </summary>
        public virtual void ForceDrawBackground()//重实现此函数
        {
            if (m_imageDrawBack != null)
            {
                Graphics g = Graphics.FromImage(m_imageDrawBack);
                // Clearing first is needed because the buffer is reused across redraws; without
                // it, old positions would remain.
                g.Clear(this.BackColor);

                DrawAllGridLine(g);
                DrawWorkSpace(g);
                DrawAllLogObject(g);

                g.Dispose();
            }
            // Invalidates even when there is no buffer, so Paint still clears and draws the
            // foreground.
            Invalidate();
        }

        /// <summary>
        /// Single segment routed through DrawLogLines as a two-point polyline, with the same matrix
        /// and clip behaviour.
        /// </summary>
        public void DrawLogLine(Graphics g, Pen pen, Pt2d ptLog1, Pt2d ptLog2, Matrix2d mtx, bool bClip)
        {
            Pt2d[] pt = new Pt2d[2];
            pt[0] = ptLog1;
            pt[1] = ptLog2;
            DrawLogLines(g, pen, pt, mtx, bClip);
        }

        /// <summary>
        /// Outcodes kept in fields rather than locals, and shared by both clip routines. Each call
        /// resets them before use.
        /// </summary>
        private uint CLIP_Flag_Tmp;
        private uint CLIP_Flag_Start;
        private uint CLIP_Flag_End;

        /// <summary>
        /// Cohen–Sutherland clipping in double precision. It rewrites the endpoints in place and
        /// returns ALLVIEW, CLIPVIEW or NOVIEW. The outcode bits are 0x1 below nMinx, 0x10 above
        /// nMaxx, 0x100 below nMiny and 0x1000 above nMaxy.
        /// </summary>
        private int Q_ClipLine_MAX_2D(ref double x0, ref double y0, ref double x1, ref double y1, double nMinx, double nMiny, double nMaxx, double nMaxy)//裁切直线到限定范围内
        {
            CLIP_Flag_Start = 0;
            CLIP_Flag_End = 0;

            if (x0 < nMinx)
                CLIP_Flag_Start |= 1; //0001 
            else if (x0 > nMaxx)
                CLIP_Flag_Start |= 0x10; //0010 
            if (y0 < nMiny)
                CLIP_Flag_Start |= 0x100; //0100 
            else if (y0 > nMaxy)
                CLIP_Flag_Start |= 0x1000; //1000

            if (x1 < nMinx)
                CLIP_Flag_End |= 1; //0001 
            else if (x1 > nMaxx)
                CLIP_Flag_End |= 0x10; //0010 
            if (y1 < nMiny)
                CLIP_Flag_End |= 0x100; //0100 
            else if (y1 > nMaxy)
                CLIP_Flag_End |= 0x1000; //1000


            // Both endpoints inside: accept as is.
            if (CLIP_Flag_Start == 0 && CLIP_Flag_End == 0)
            {
                return CLIP_ALLVIEW;
            }

            // Both endpoints beyond the same edge: nothing can be visible.
            if ((CLIP_Flag_Start & CLIP_Flag_End) != 0)
            {
                return CLIP_NOVIEW;
            }
            
            // Each pass moves one outside endpoint onto a box edge and recomputes its outcode,
            // until one of the two tests above succeeds.
            while (true)
            {
                if (CLIP_Flag_Start == 0 && CLIP_Flag_End == 0)
                {
                    return CLIP_CLIPVIEW;
                }
                if ((CLIP_Flag_Start & CLIP_Flag_End) != 0)
                {
                    return CLIP_NOVIEW;
                }

                // A vertical segment with a Y bit set. Its X bits are equal at both ends, so if X
                // were outside it would already have been rejected; clamping Y alone finishes it.
                if (((CLIP_Flag_Start | CLIP_Flag_End) & 0x1100) != 0)
                {
                    if (Math.Abs(x0 - x1) < 1e-12)
                    {
                        if (y0 < y1)
                        {
                            if (y0 < nMiny)
                                y0 = nMiny;
                            if (y1 > nMaxy)
                                y1 = nMaxy;
                        }
                        else
                        {
                            if (y0 > nMaxy)
                                y0 = nMaxy;
                            if (y1 < nMiny)
                                y1 = nMiny;
                        }
                        return CLIP_CLIPVIEW;
                    }
                }
                // Same shortcut for a horizontal segment, clamping only X. For example, in a box
                // of 0 to 100, (−50, 50) to (50, 50) becomes (0, 50) to (50, 50).
                if (((CLIP_Flag_Start | CLIP_Flag_End) & 0x11) != 0)
                {
                    if (Math.Abs(y0 - y1) < 1e-12)
                    {
                        if (x0 < x1)
                        {
                            if (x0 < nMinx)
                                x0 = nMinx;
                            if (x1 > nMaxx)
                                x1 = nMaxx;
                        }
                        else
                        {
                            if (x0 > nMaxx)
                                x0 = nMaxx;
                            if (x1 < nMinx)
                                x1 = nMinx;
                        }
                        return CLIP_CLIPVIEW;
                    }
                }

                // The start point is moved first if it is outside, otherwise the end point.
                double x = 0, y = 0;
                if (CLIP_Flag_Start != 0)
                {
                    CLIP_Flag_Tmp = CLIP_Flag_Start;
                }
                else
                {
                    CLIP_Flag_Tmp = CLIP_Flag_End;
                }

                // Edges are tried in the order left, top, right, bottom, and one edge is applied
                // per pass. For example, (−50, 0) to (50, 100) in a box of 0 to 100 meets the left
                // edge at y = 0 + 100 × 50 / 100 = 50.
                if ((CLIP_Flag_Tmp & 1) != 0)
                {
                    x = nMinx;
                    y = y0 + (y1 - y0) * (nMinx - x0) / (x1 - x0);
                }
                else if ((CLIP_Flag_Tmp & 0x1000) != 0)
                {
                    x = x0 + (x1 - x0) * (nMaxy - y0) / (y1 - y0);
                    y = nMaxy;
                }
                else if ((CLIP_Flag_Tmp & 0x10) != 0)
                {
                    x = nMaxx;
                    y = y0 + (y1 - y0) * (nMaxx - x0) / (x1 - x0);
                }
                else if ((CLIP_Flag_Tmp & 0x100) != 0)
                {
                    x = x0 + (x1 - x0) * (nMiny - y0) / (y1 - y0);
                    y = nMiny;
                }

                // Whichever endpoint was moved gets a fresh outcode. An intersection can still lie
                // outside on the other axis, which needs another pass.
                if (CLIP_Flag_Tmp == CLIP_Flag_Start)
                {
                    x0 = x;
                    y0 = y;
                    CLIP_Flag_Start = 0;
                    if (x0 < nMinx)
                        CLIP_Flag_Start |= 1; //0001 
                    else if (x0 > nMaxx)
                        CLIP_Flag_Start |= 0x10; //0010 
                    if (y0 < nMiny)
                        CLIP_Flag_Start |= 0x100; //0100 
                    else if (y0 > nMaxy)
                        CLIP_Flag_Start |= 0x1000; //1000
                }
                else
                {
                    x1 = x;
                    y1 = y;
                    CLIP_Flag_End = 0;
                    if (x1 < nMinx)
                        CLIP_Flag_End |= 1; //0001 
                    else if (x1 > nMaxx)
                        CLIP_Flag_End |= 0x10; //0010 
                    if (y1 < nMiny)
                        CLIP_Flag_End |= 0x100; //0100 
                    else if (y1 > nMaxy)
                        CLIP_Flag_End |= 0x1000; //1000
                }
            }
        }

        /// <summary>
        /// Integer version used for device coordinates. The interpolation uses integer division, so
        /// intersection points truncate toward zero.
        /// </summary>
        private int Q_ClipLine_2D(ref int x0, ref int y0, ref int x1, ref int y1, int nMinx, int nMiny, int nMaxx, int nMaxy)//裁切直线到限定范围内
        {
            // Beyond ±10000 on any coordinate, the work is done by the double routine so that the
            // interpolation products are formed in double. Its results are then cast back to int
            // by truncation.
            if (Math.Abs(x0) > 10000 || Math.Abs(y0) > 10000 || Math.Abs(x1) > 10000 || Math.Abs(y1) > 10000)
            {
                double x0_d = x0;
                double y0_d = y0;
                double x1_d = x1;
                double y1_d = y1;

                double nMinx_d = nMinx;
                double nMiny_d = nMiny;
                double nMaxx_d = nMaxx;
                double nMaxy_d = nMaxy;
                int nResult= Q_ClipLine_MAX_2D(ref x0_d, ref y0_d, ref x1_d, ref y1_d, nMinx_d, nMiny_d, nMaxx_d, nMaxy_d);
                x0 = (Int32)x0_d;
                y0 = (Int32)y0_d;
                x1 = (Int32)x1_d;
                y1 = (Int32)y1_d;
                return nResult;
            }
            // Same outcode scheme and the same steps as the double routine, with exact equality
            // for the vertical and horizontal shortcuts.
            CLIP_Flag_Start = 0;
            CLIP_Flag_End = 0;

            if (x0 < nMinx)
                CLIP_Flag_Start |= 1; //0001 
            else if (x0 > nMaxx)
                CLIP_Flag_Start |= 0x10; //0010 
            if (y0 < nMiny)
                CLIP_Flag_Start |= 0x100; //0100 
            else if (y0 > nMaxy)
                CLIP_Flag_Start |= 0x1000; //1000

            if (x1 < nMinx)
                CLIP_Flag_End |= 1; //0001 
            else if (x1 > nMaxx)
                CLIP_Flag_End |= 0x10; //0010 
            if (y1 < nMiny)
                CLIP_Flag_End |= 0x100; //0100 
            else if (y1 > nMaxy)
                CLIP_Flag_End |= 0x1000; //1000


            if (CLIP_Flag_Start == 0 && CLIP_Flag_End == 0)
            {
                return CLIP_ALLVIEW;
            }

            if ((CLIP_Flag_Start & CLIP_Flag_End) != 0)
            {
                return CLIP_NOVIEW;
            }
            
            while (true)
            {
                if (CLIP_Flag_Start == 0 && CLIP_Flag_End == 0)
                {
                    return CLIP_CLIPVIEW;
                }
                if ((CLIP_Flag_Start & CLIP_Flag_End) != 0)
                {
                    return CLIP_NOVIEW;
                }

                if (((CLIP_Flag_Start | CLIP_Flag_End) & 0x1100) != 0)
                {
                    if (x0 == x1)
                    {
                        if (y0 < y1)
                        {
                            if (y0 < nMiny)
                                y0 = nMiny;
                            if (y1 > nMaxy)
                                y1 = nMaxy;
                        }
                        else
                        {
                            if (y0 > nMaxy)
                                y0 = nMaxy;
                            if (y1 < nMiny)
                                y1 = nMiny;
                        }
                        return CLIP_CLIPVIEW;
                    }
                }
                if (((CLIP_Flag_Start | CLIP_Flag_End) & 0x11) != 0)
                {
                    if (y0 == y1)
                    {
                        if (x0 < x1)
                        {
                            if (x0 < nMinx)
                                x0 = nMinx;
                            if (x1 > nMaxx)
                                x1 = nMaxx;
                        }
                        else
                        {
                            if (x0 > nMaxx)
                                x0 = nMaxx;
                            if (x1 < nMinx)
                                x1 = nMinx;
                        }
                        return CLIP_CLIPVIEW;
                    }
                }

                int x = 0, y = 0;
                if (CLIP_Flag_Start != 0)
                {
                    CLIP_Flag_Tmp = CLIP_Flag_Start;
                }
                else
                {
                    CLIP_Flag_Tmp = CLIP_Flag_End;
                }

                if ((CLIP_Flag_Tmp & 1) != 0)
                {
                    x = nMinx;
                    y = y0 + (y1 - y0) * (nMinx - x0) / (x1 - x0);
                }
                else if ((CLIP_Flag_Tmp & 0x1000) != 0)
                {
                    x = x0 + (x1 - x0) * (nMaxy - y0) / (y1 - y0);
                    y = nMaxy;
                }
                else if ((CLIP_Flag_Tmp & 0x10) != 0)
                {
                    x = nMaxx;
                    y = y0 + (y1 - y0) * (nMaxx - x0) / (x1 - x0);
                }
                else if ((CLIP_Flag_Tmp & 0x100) != 0)
                {
                    x = x0 + (x1 - x0) * (nMiny - y0) / (y1 - y0);
                    y = nMiny;
                }

                if (CLIP_Flag_Tmp == CLIP_Flag_Start)
                {
                    x0 = x;
                    y0 = y;
                    CLIP_Flag_Start = 0;
                    if (x0 < nMinx)
                        CLIP_Flag_Start |= 1; //0001 
                    else if (x0 > nMaxx)
                        CLIP_Flag_Start |= 0x10; //0010 
                    if (y0 < nMiny)
                        CLIP_Flag_Start |= 0x100; //0100 
                    else if (y0 > nMaxy)
                        CLIP_Flag_Start |= 0x1000; //1000
                }
                else
                {
                    x1 = x;
                    y1 = y;
                    CLIP_Flag_End = 0;
                    if (x1 < nMinx)
                        CLIP_Flag_End |= 1; //0001 
                    else if (x1 > nMaxx)
                        CLIP_Flag_End |= 0x10; //0010 
                    if (y1 < nMiny)
                        CLIP_Flag_End |= 0x100; //0100 
                    else if (y1 > nMaxy)
                        CLIP_Flag_End |= 0x1000; //1000
                }
            }
        }

        /// <summary>
        /// Draws a polyline given in logical coordinates, optionally transformed by mtx first. With
        /// bClip it clips each segment to the device window and draws through gdi.HDC using only
        /// pen.Color. Without it, it hands every point to g.DrawLines, using the full pen. Fewer
        /// than two points draws nothing.
        /// </summary>
        public void DrawLogLines(Graphics g, Pen pen, Pt2d[] ptLog, Matrix2d mtx, bool bClip)//裁切 矩阵
        {
            if (ptLog == null || ptLog.Length < 2)
                return;

            if (bClip)
            {
                Point ptDev;
                if (mtx != null)
                {
                    ptDev = LPtoDP(ptLog[0] * mtx);
                }
                else
                {
                    ptDev = LPtoDP(ptLog[0]);
                }

                // The first segment is clipped on its own. ptDev then keeps the second point
                // unclipped, so the next segment starts from the true vertex.
                int x0 = ptDev.X, y0 = ptDev.Y;
                int x1, y1;
                if (mtx != null)
                {
                    ptDev = LPtoDP(ptLog[1] * mtx);
                }
                else
                {
                    ptDev = LPtoDP(ptLog[1]);
                }

                x1 = ptDev.X; y1 = ptDev.Y;
                // bOpen means the GDI current position already sits at the previous vertex, so a
                // fully visible next segment needs only LineTo.
                bool bOpen = false;
                gdi.SetPen(PenStyles.PS_SOLID, pen.Color);//设置画笔工具吧
                // The window box runs from 0 to the device width and height inclusive, one pixel
                // past the last row and column.
                if (Q_ClipLine_2D(ref x0, ref y0, ref x1, ref y1, 0, 0, m_nDevWndWidth, m_nDevWndHeight) != CLIP_NOVIEW)
                {
                    JGdi32.MoveToEx(gdi.HDC, x0, y0, IntPtr.Zero);
                    JGdi32.LineTo(gdi.HDC, x1, y1);
                    bOpen = true;
                }


                int i, ans;
                for (i = 2; i < ptLog.Length; ++i)
                {
                    // Starts from the previous unclipped vertex, because the clip call overwrote
                    // x0, y0, x1 and y1.
                    x0 = ptDev.X; y0 = ptDev.Y;
                    if (mtx != null)
                    {
                        ptDev = LPtoDP(ptLog[i] * mtx);
                    }
                    else
                    {
                        ptDev = LPtoDP(ptLog[i]);
                    }

                    x1 = ptDev.X; y1 = ptDev.Y;
                    ans = Q_ClipLine_2D(ref x0, ref y0, ref x1, ref y1, 0, 0, m_nDevWndWidth, m_nDevWndHeight);

                    // A fully visible segment continues from the pen position. A MoveToEx is
                    // needed only after a gap, and a previous clipped segment always leaves the
                    // pen at this segment's start when its end was inside.
                    if (ans == CLIP_ALLVIEW)
                    {
                        if (!bOpen)
                        {
                            JGdi32.MoveToEx(gdi.HDC, x0, y0, IntPtr.Zero);
                            bOpen = true;
                        }
                        JGdi32.LineTo(gdi.HDC, x1, y1);
                    }
                    else if (ans == CLIP_CLIPVIEW)
                    {
                        // A clipped segment has at least one endpoint moved, so the pen must be
                        // positioned explicitly.
                        JGdi32.MoveToEx(gdi.HDC, x0, y0, IntPtr.Zero);
                        JGdi32.LineTo(gdi.HDC, x1, y1);
                        bOpen = true;
                    }
                    else if (ans == CLIP_NOVIEW)
                    {
                        // A hidden segment breaks the chain, forcing a MoveToEx before the next
                        // visible one.
                        bOpen = false;
                    }
                }
            }
            else
            {
                // Unclipped path: all points are converted, including any far off-screen, and
                // drawn in one call with the pen's width and style.
                Point[] pt = new Point[ptLog.Length];
                for (int i = 0; i < ptLog.Length; ++i)
                {
                    if (mtx != null)
                    {
                        pt[i] = LPtoDP(ptLog[i] * mtx);
                    }
                    else
                    {
                        pt[i] = LPtoDP(ptLog[i]);
                    }
                }
                g.DrawLines(pen, pt);//注意这种画折线的方法
            }
        }

        /// <summary>
        /// Draws whatever point list Box2d.GetPoints returns as one polyline.
        /// </summary>
        public void DrawLogBox2d(Graphics g, Pen pen, Box2d box, Matrix2d mtx, bool bClip)
        {
            DrawLogLines(g, pen, box.GetPoints(), mtx, bClip);
        }

        /// <summary>
        /// Draws a 5 by 5 pixel filled dot whose bounding box has its top-left corner at the mapped
        /// point, so the dot sits about 2.5 pixels right of and below it. bClip is not used.
        /// </summary>
        public void DrawLogPoint(Graphics g, Pen pen, Pt2d ptLog, Matrix2d mtx, bool bClip)
        {
            Point pt;
            if (mtx != null)
            {
                pt = LPtoDP(ptLog * mtx);
            }
            else
            {
                pt = LPtoDP(ptLog);
            }
            using (SolidBrush brush = new SolidBrush(pen.Color))
                g.FillEllipse(brush, pt.X, pt.Y, 5, 5);
        }

        /// <summary>
        /// Hook for the subclass's objects. It is called by ForceDrawBackground as the last
        /// background layer.
        /// </summary>
        public virtual void DrawAllLogObject(Graphics g)
        {
        }

        /// <summary>
        /// Hook for drawing picked objects. No code in this view calls it.
        /// </summary>
        public virtual void DrawAllPickObject(Graphics g)
        {
        }

        /// <summary>
        /// Lists every grid intersection over the visible area plus one spacing of margin on each
        /// side, as Pt2d values in an ArrayList, column by column.
        /// </summary>
        public System.Collections.ArrayList GetAllGridPoints()
        {
            // Rounds the origin up to a grid multiple, and the next line steps back one spacing.
            // For example, with origin −37 and spacing 10, ceil(−3.7) = −3 gives −30, and then
            // −40.
            double startx = Math.Ceiling(GetLogWndOriginX() / GridLineSpace) * GridLineSpace;
            double starty = Math.Ceiling(GetLogWndOriginY() / GridLineSpace) * GridLineSpace;
            startx = startx - GridLineSpace;
            starty = starty - GridLineSpace;

            // Extends past the far edge by two spacings from the shifted start. In that example,
            // with a width of 100, the end is −40 + 100 + 20 = 80, giving 13 columns from −40 to
            // 80.
            double endx = startx + LogWndWidth + 2 * GridLineSpace;
            double endy = starty + LogWndHeight + 2 * GridLineSpace;




            System.Collections.ArrayList pts = new System.Collections.ArrayList();

            // Repeated floating-point addition can drift, so the last column near endx may or may
            // not be included.
            for (double x = startx; x <= endx; x += GridLineSpace)
            {
                for (double y = starty; y <= endy; y += GridLineSpace)
                {
                    pts.Add(new Pt2d(x, y));
                }
            }

            return pts;
        }

        /// <summary>
        /// Draws the grid into g over the same range as GetAllGridPoints, in light gray, as lines
        /// or as small crosses depending on GridType.
        /// </summary>
        public void DrawAllGridLine(Graphics g)
        {
            if (ShowGridLine == false)
                return;
            if (GridLineSpace < 0.001)
                return;
            // Skips dense grids. For example, at 2 mm per pixel, a 10 mm spacing is 5 pixels, so
            // nothing is drawn.
            if (LogLenToDevLen(GridLineSpace) < 10)
                return;
            double startx = Math.Ceiling(GetLogWndOriginX() / GridLineSpace) * GridLineSpace;
            double starty = Math.Ceiling(GetLogWndOriginY() / GridLineSpace) * GridLineSpace;
            startx = startx - GridLineSpace;
            starty = starty - GridLineSpace;

            double endx = startx + LogWndWidth + 2 * GridLineSpace;
            double endy = starty + LogWndHeight + 2 * GridLineSpace;

            Pen pen = new Pen(Color.FromArgb(200, 200, 200), 1);
            // Type 0: vertical lines at each X and then horizontal lines at each Y, spanning the
            // extended range. They are drawn unclipped through g.
            if (GridType == 0)
            {
                Pt2d ptStart = new Pt2d();
                Pt2d ptEnd = new Pt2d();
                ptStart.Y = starty;
                ptEnd.Y = endy;
                for (double x = startx; x < endx; x += GridLineSpace)
                {
                    ptStart.X = ptEnd.X = x;
                    DrawLogLine(g, pen, ptStart, ptEnd, null, false);
                }
                ptStart.X = startx;
                ptEnd.X = endx;
                for (double y = starty; y < endy; y += GridLineSpace)
                {
                    ptStart.Y = ptEnd.Y = y;
                    DrawLogLine(g, pen, ptStart, ptEnd, null, false);
                }
            }
            else
            {
                // Any other type: a 3-pixel cross centred on each grid point, drawn in device
                // coordinates.
                Pt2d ptLog = new Pt2d();
                for (double x = startx; x <= endx; x += GridLineSpace)
                {
                    for (double y = starty; y <= endy; y += GridLineSpace)
                    {
                        ptLog.X = x;
                        ptLog.Y = y;
                        Point ptDev = LPtoDP(ptLog);

                        g.DrawLine(pen, ptDev.X - 1, ptDev.Y, ptDev.X + 1, ptDev.Y);
                        g.DrawLine(pen, ptDev.X, ptDev.Y - 1, ptDev.X, ptDev.Y + 1);
                    }
                }
            }
            pen.Dispose();
        }

        /// <summary>
        /// Draws the workspace rectangle with a gray drop shadow, and optionally the dashed
        /// scan-head box. Nothing is drawn unless ShowWorkspace is on and WSType is 0.
        /// </summary>
        public virtual void DrawWorkSpace(Graphics g)
        {
            if (m_bShowWorkspace)
            {
                Pt2d ptWSLeftBottomLogPos = new Pt2d();
                Pt2d ptWSRightTopLogPos = new Pt2d();
                Pt2d ptCaliLeftBottomLogPos = new Pt2d();
                Pt2d ptCaliRightTopLogPos = new Pt2d();

                ptWSLeftBottomLogPos.X = m_dWSLeftBottomX;
                ptWSLeftBottomLogPos.Y = m_dWSLeftBottomY;
                ptWSRightTopLogPos.X = ptWSLeftBottomLogPos.X + m_dWSSizeX;
                ptWSRightTopLogPos.Y = ptWSLeftBottomLogPos.Y + m_dWSSizeY;

                // The scan-head box is centred on the logical origin. For example, a size of 100
                // spans −50 to 50 on both axes.
                ptCaliLeftBottomLogPos = new Pt2d((-1) * m_dCaliScanSize / 2, (-1) * m_dCaliScanSize / 2);
                ptCaliRightTopLogPos = new Pt2d(m_dCaliScanSize / 2, m_dCaliScanSize / 2);

                if (m_bShowRingMode)
                {
                    // Ring mode keeps the configured X extent but replaces Y with a band centred
                    // on Y = 0.
                    ptWSLeftBottomLogPos.Y = (-1) * (m_dRingDiameter * Math.PI) / 2;
                    ptWSRightTopLogPos.Y = (-1) * ptWSLeftBottomLogPos.Y;

                }
                if (m_nWSType == 0)
                {
                    // After the Y flip, the bottom-left corner has the larger device Y, so the
                    // rectangle's top edge is ptWSRight.Y.
                    Point ptWSLeft = LPtoDP(ptWSLeftBottomLogPos);
                    Point ptWSRight = LPtoDP(ptWSRightTopLogPos);

                    // Shadow strips 6 pixels thick along the bottom and right edges, offset 6
                    // pixels. They are drawn before the outline so the outline stays on top.
                    g.FillRectangle(Brushes.Gray, new Rectangle(ptWSLeft.X + 6, ptWSLeft.Y, (ptWSRight.X - ptWSLeft.X), 6));
                    g.FillRectangle(Brushes.Gray, new Rectangle(ptWSRight.X, ptWSRight.Y + 6, 6, (ptWSLeft.Y - ptWSRight.Y)));

                    g.DrawRectangle(Pens.Black, new Rectangle(ptWSLeft.X, ptWSRight.Y, (ptWSRight.X - ptWSLeft.X), (ptWSLeft.Y - ptWSRight.Y)));//画出了黑色的部分

                    //振镜可视范围框也是实现了
                    if (m_bShowScanHeadWorkspace)
                    {
                        Point ptCaliLeft = LPtoDP(ptCaliLeftBottomLogPos);
                        Point ptCaliRight = LPtoDP(ptCaliRightTopLogPos);
                        // Light green, 2 pixels wide, dashed 4 on and 4 off, in units of pen
                        // width.
                        Pen pen = new Pen(Color.LightGreen, 2);
                        pen.DashStyle = DashStyle.Custom;
                        pen.DashPattern = new Single[] { 4, 4 };
                        g.DrawRectangle(pen, new Rectangle(ptCaliLeft.X, ptCaliRight.Y, ptCaliRight.X - ptCaliLeft.X, ptCaliLeft.Y - ptCaliRight.Y));
                        pen.Dispose();
                    }
                }

            }
        }

        private void CQLogWndControl_SizeChanged(object sender, EventArgs e)
        {
            // A zero-size control, such as a minimized window, keeps its old buffer and device
            // size, because a Bitmap cannot be created with a zero dimension.
            if (this.Width > 0 && this.Height > 0)
            {
                // The device size changes but the origin and scale do not, so the visible logical
                // area grows or shrinks from the bottom-left corner.
                SetDevWndSize(this.Width, this.Height);
				// The buffer is recreated at the new client size, and the paint handlers copy it
				// at (0, 0) as it is. 32 bits a pixel: Mono's double-buffered paint draws no
				// 24-bit bitmap, so the window stayed blank there.
				if (m_imageDrawBack != null)
					m_imageDrawBack.Dispose();
				m_imageDrawBack = new Bitmap(this.Width, this.Height, PixelFormat.Format32bppRgb); 
                // The new buffer starts blank and must be filled before the next Paint copies it.
                ForceDrawBackground();
                if (OnViewRegionChanged != null)
                    OnViewRegionChanged();
            }
        }

        private void CQLogWndControl_Load(object sender, EventArgs e)
        {
            // User painting with no separate background erase, so every pixel comes from the Paint
            // handler copying the buffer.
            this.SetStyle(ControlStyles.UserPaint, true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.UpdateStyles();
        }

        /// <summary>
        /// Draws a small blue marker sized 4 pixels at the current scale around ptSnap. Its shape
        /// depends on nSnapType, and unlisted types draw nothing. All shapes go through the
        /// unclipped line helpers.
        /// </summary>
        public void DrawSnapPoint(Graphics g, Pt2d ptSnap, int nSnapType) 
        {
            // Marker half-size in mm, so the marker keeps its on-screen size at any zoom.
            double tol = DevLenToLogLen(4);
            Pen pen = new Pen(Color.Blue, 1);
            Pt2d ptStart = new Pt2d();
            Pt2d ptEnd = new Pt2d();
            Pt2d[] pt=null;
            switch (nSnapType)
            {
                // A square of side 2 × tol around the point.
                case 1:
                case 4096:
                case 8192:
                    ptStart.X = ptSnap.X - tol;
                    ptStart.Y = ptSnap.Y - tol;
                    ptEnd.X = ptSnap.X + tol;
                    ptEnd.Y = ptSnap.Y + tol;
                    DrawLogBox2d(g, pen, new Box2d(ptStart, ptEnd), null, false);
                    break;
                // A closed triangle, with the apex tol above the point and the base corners 1.5 ×
                // tol out and 0.5 × tol below.
                case 2:
                    pt = new Pt2d[4];
                    pt[0].X = ptSnap.X;
                    pt[0].Y = ptSnap.Y + tol;
                    pt[1].X = ptSnap.X - 1.5 * tol;
                    pt[1].Y = ptSnap.Y - tol * 0.5;
                    pt[2].X = ptSnap.X + 1.5 * tol;
                    pt[2].Y = ptSnap.Y - tol * 0.5;
                    pt[3] = pt[0];
                    DrawLogLines(g, pen, pt, null, false);
                    break;
                // An X made of the box's two diagonals.
                case 8:
                    ptStart.X = ptSnap.X - tol;
                    ptStart.Y = ptSnap.Y - tol;
                    ptEnd.X = ptSnap.X + tol;
                    ptEnd.Y = ptSnap.Y + tol;
                    DrawLogLine(g, pen, ptStart, ptEnd, null, false);
                    ptStart.X = ptSnap.X - tol;
                    ptStart.Y = ptSnap.Y + tol;
                    ptEnd.X = ptSnap.X + tol;
                    ptEnd.Y = ptSnap.Y - tol;
                    DrawLogLine(g, pen, ptStart, ptEnd, null, false);
                    break;
                // A vertical stroke through the point, plus a base line tol below it that is 1.5 ×
                // tol to each side.
                case 32:
                    ptStart.X = ptSnap.X;
                    ptStart.Y = ptSnap.Y - tol;
                    ptEnd.X = ptSnap.X;
                    ptEnd.Y = ptSnap.Y + tol;
                    DrawLogLine(g, pen, ptStart, ptEnd, null, false);
                    ptStart.X = ptSnap.X - 1.5 * tol;
                    ptStart.Y = ptSnap.Y - tol;
                    ptEnd.X = ptSnap.X + 1.5 * tol;
                    ptEnd.Y = ptSnap.Y - tol;
                    DrawLogLine(g, pen, ptStart, ptEnd, null, false);
                    break;
                // A closed diamond with its corners tol from the point on each axis.
                case 16:
                    pt = new Pt2d[5];
                    pt[0].X = ptSnap.X - tol;
                    pt[0].Y = ptSnap.Y;
                    pt[1].X = ptSnap.X;
                    pt[1].Y = ptSnap.Y - tol;
                    pt[2].X = ptSnap.X + tol;
                    pt[2].Y = ptSnap.Y;
                    pt[3].X = ptSnap.X;
                    pt[3].Y = ptSnap.Y + tol;
                    pt[4] = pt[0];
                    DrawLogLines(g, pen, pt, null, false);
                    break;
                case 64:
                    ptStart.X = ptSnap.X - 1.5 * tol;
                    // The bar sits tol plus 2 logical mm above the point. At coarse scales those 2
                    // mm are under a pixel, while at fine scales they can be many pixels.
                    ptStart.Y = ptSnap.Y + tol + 2;
                    ptEnd.X = ptSnap.X + 1.5 * tol;
                    ptEnd.Y = ptSnap.Y + tol + 2;
                    DrawLogLine(g, pen, ptStart, ptEnd, null, false);
                    break;
                default:
                    break;
            }
            pen.Dispose();
        }
    }
}
