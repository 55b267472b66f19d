/*
 * Hosts a drawing window that hands entity drawing, box picking and editing to a JczEntMgr, and
 * draws a nine-handle frame around the current pick. A mouse press on a handle stores the handle
 * index and the press point, sets CurMouseState to 4 and captures the mouse. Each move then
 * updates the current focus point and repaints, and DrawForeground previews the picked entities
 * through the matrix that GetPickTretchTranformMatrix builds from the two points. On release the
 * same matrix is applied with TransormAllPickEnt and the state returns to 0. Optional process
 * boxes coloured by state and guide lines are drawn over the foreground.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using JczEz3Base;// C++库支持
using JczMath;// 数学库支持
using JczTool;// 辅助工具支持
using LanveVio.Properties;// 图像获取

namespace LanveVio
{
    /* Comp---LorroviaWndControl(图像窗口)
     *--------------------------设计原则
     *LorroviaWndControl支持C++内核，功能包括
     *1. ENT的拾取
     */
    /// <summary>
    /// 拾取窗口
    /// </summary>
    public partial class LorroviaWndControl : JczLogWndControl
    {
        /// <summary>
        /// Hit tolerance for handles in device pixels; the test uses strict less-than, so a hit
        /// lies within 3 pixels on each axis (a 7 by 7 square); new hides the inherited member.
        /// </summary>
        public new const int PICKTOL_PIXEL = 4;//图像窗口直接拾取的距离
        /// <summary>
        /// Distance in device pixels by which GetPickFrame pushes each handle outward from the
        /// picked box, so handles do not sit on the entity outline.
        /// </summary>
        public const int PICK_BOX_SIZE = 8;//拾取框的大小（单位像素）
        public const int PICK_OFF_SIZE = 8;

        /// <summary>
        /// Index 0 to 8 of the handle grabbed at mouse down, in GetPickFrame order; it picks the
        /// case in GetPickTretchTranformMatrix.
        /// </summary>
        private int m_nCurFocusIndex;
        /// <summary>
        /// Device point updated on every mouse move while dragging (state 4); it is the moving end
        /// of the transform.
        /// </summary>
        public Point m_ptCurFocus;//当前的焦点
        /// <summary>
        /// Device point where the drag began; the transform is measured from here to m_ptCurFocus.
        /// </summary>
        public Point m_ptBaseFocus;//基础焦点

        private JczEntMgr m_entMgr;//LorroviaEntMgr的Ent管理者
        private ContextMenuStrip m_menuRight; //右键菜单

        //流程窗口菜单
        private Color m_ColorNeed = Color.Green;
        /// <summary>
        /// Process box colours: state 2 uses m_ColorFinish, state 1 uses m_ColorDoing plus a cross,
        /// any other value uses m_ColorNeed.
        /// </summary>
        private Color m_ColorFinish = Color.Yellow;
        private Color m_ColorDoing = Color.SlateBlue;

        /// <summary>
        /// Bit flags tested against nFlag in GetPickTretchTranformMatrix; the mouse paths in this
        /// class pass 0, so they only take effect for callers of the overload that take explicit
        /// points and flags.
        /// </summary>
        public int TRANFLAG_SNAP = 1;
        public int TRANFLAG_ZOOMCEN = 2;
        public int TRANFLAG_ORTHMODE = 4;

        /// <summary>
        /// Gates DrawWorkState; when false no process boxes are drawn even if ProcessList is set.
        /// </summary>
        public bool ShowProcessBox
        {
            get { return m_bShowProcessBox; }
            set { m_bShowProcessBox = value; }
        }
        private bool m_bShowProcessBox = false;

        public Box2d[] ProcessList
        {
            get { return m_box2dProcessList; }
            set
            {
                // Assigning a non-null list allocates a new state array of equal length with all
                // entries 0, so every box starts in the "need" colour; assigning null keeps the
                // old state array.
                m_box2dProcessList = value;
                if (m_box2dProcessList != null)
                {
                    m_nbox2dTypeList = new int[m_box2dProcessList.Length];
                }
            }
        }
        /// <summary>
        /// Replacing this array with one of a different length than ProcessList makes DrawWorkState
        /// draw nothing, because it requires equal lengths.
        /// </summary>
        public int[] Box2dStateTypeList
        {
            get { return m_nbox2dTypeList; }
            set { m_nbox2dTypeList = value; }
        }
        //需要、完成、正在做中三种颜色
        private Box2d[] m_box2dProcessList;
        private int[] m_nbox2dTypeList;

        public ContextMenuStrip MenuRight
        {
            get { return m_menuRight; }
            set
            {
                m_menuRight = value;
                // Also installs the menu as the control's ContextMenuStrip, so right clicks show
                // it without extra wiring.
                this.ContextMenuStrip = m_menuRight;
            }
        }

        /// <summary>
        /// Can be set from outside so that the explicit-point overload of
        /// GetPickTretchTranformMatrix computes the transform for a chosen handle.
        /// </summary>
        public int CurFocusIndex
        {
            get { return m_nCurFocusIndex; }
            set { m_nCurFocusIndex = value; }
        }

        public JczEntMgr EntMgr
        {
            get { return m_entMgr; }
            set
            {
                // Unsubscribes from the old manager before subscribing to the new one, so only the
                // current manager triggers redraws; assigning the same manager twice still leaves
                // one subscription per event.
                if (m_entMgr != null)
                {
                    m_entMgr.OnEntMgrChanged -= this.ForceDrawBackground;
                    m_entMgr.OnSelectEntChanged -= this.OnSelectEntChangedEvent;
                }
                m_entMgr = value;
                if (m_entMgr != null)
                {
                    m_entMgr.OnEntMgrChanged += this.ForceDrawBackground;//当Ent管理者改变时，重画背景
                    m_entMgr.OnSelectEntChanged += this.OnSelectEntChangedEvent;//当选择改变时
                }
            }
        }

        /// <summary>
        /// Skips the background redraw until a manager is attached, since the background comes from
        /// the manager's entities.
        /// </summary>
        public override void ForceDrawBackground()
        {
            if (m_entMgr == null)
            {
                return;
            }
            base.ForceDrawBackground();
        }


        /// <summary>
        /// Optional pen parameter panel; it is told the pen number of the pick whenever the
        /// selection changes.
        /// </summary>
        private LorroviaPenParamCtrl m_penParamCtrl;

        public LorroviaPenParamCtrl PenParamCtrl
        {
            get { return m_penParamCtrl; }
            set
            {
                m_penParamCtrl = value;
                if (m_penParamCtrl != null)
                {
                    // Gives the panel a back reference to this window.
                    m_penParamCtrl.LogWndControl = this;
                }
            }
        }
        //--------------------------
        public LorroviaWndControl()
        {
            InitializeComponent();
            // m_menuRight is still null here, so the control starts with no context menu until
            // MenuRight is assigned.
            this.ContextMenuStrip = m_menuRight;
        }
        //----------------------------------获取包含整副Entity的大小
        public Box2d GetMaxBox()
        {
            // These ±50 defaults go to GetAllEntityRange by reference; if the manager leaves them
            // as they are, the result is the box (-60,-60) to (60,60).
            double dx1 = -50;
            double dy1 = -50;
            double dx2 = 50;
            double dy2 = 50;
            bool bHave = true;
            // Requires EntMgr to be set; there is no null check on this path.
            m_entMgr.GetAllEntityRange(ref dx1, ref dy1, ref dx2, ref dy2, ref bHave);
            // Adds a margin of 10% of the larger side on every edge; a range (0,0) to (200,100)
            // gives dOff 20 and the box (-20,-20) to (220,120).
            double dOff = Math.Max(dx2 - dx1, dy2 - dy1) * 0.1;
            return new Box2d(dx1 - dOff, dy1 - dOff, dx2 + dOff, dy2 + dOff);
        }

        //--------------------------------绘图
        public override void DrawAllLogObject(Graphics g)
        {
            // Draws only when a background image exists, which the designer loads from resources.
            if (m_entMgr != null && ImageDrawBack != null)
            {
                // The device context must be released before the Graphics object is used again, so
                // each GetHdc is paired with ReleaseHdc right after the native call.
                IntPtr DC = g.GetHdc();
                m_entMgr.DrawInDC(DC, Width, Height, GetLogWndOriginX(), GetLogWndOriginY(), ViewScale);
                g.ReleaseHdc(DC);
            }
        }
        public override void DrawAllPickObject(Graphics g)
        {
            if (m_entMgr != null)
            {
                IntPtr DC = g.GetHdc();//获取DC，仅限GDI
                // A null matrix draws the picked entities where they are; DrawForeground passes
                // the drag matrix instead to preview a transform.
                m_entMgr.DrawPickEntInDC(DC, Width, Height, GetLogWndOriginX(), GetLogWndOriginY(), ViewScale, null);
                g.ReleaseHdc(DC);
            }
        }
        public void DrawWorkState(Graphics g)
        {
            if (!m_bShowProcessBox)
            {
                return;
            }

            // Boxes are drawn only when both arrays exist and have equal length; box i takes its
            // colour from state i.
            if (m_box2dProcessList != null && m_nbox2dTypeList != null)
            {
                if (m_box2dProcessList.Length == m_nbox2dTypeList.Length)
                {
                    for (int i = 0; i < m_box2dProcessList.Length; i++)
                    {
                        Color Drawcolor = m_ColorNeed;
                        if (m_nbox2dTypeList[i] == 2)
                        {
                            Drawcolor = m_ColorFinish;
                        }
                        else if (m_nbox2dTypeList[i] == 1)
                        {
                            Drawcolor = m_ColorDoing;
                            // Only the in-progress state also gets a cross, 50 pixels wide and
                            // tall, centred on the box.
                            DrawCross(g, m_box2dProcessList[i].GetCenterPt(), Drawcolor);
                        }
                        else
                        {
                            Drawcolor = m_ColorNeed;
                        }
                        DrawBox2d(g, m_box2dProcessList[i], Drawcolor, false);

                    }
                }
            }
        }




        /// <summary>
        /// Converts the logical corners to device points and insets the rectangle by 2 pixels on
        /// each side. The height A.Y - B.Y is positive only when A maps below B on screen, as for a
        /// lower-left A in a y-up logical box; for example A at (10,110) and B at (110,10) give
        /// Rectangle(12,12,96,96).
        /// </summary>
        private void DrawBox2d(Graphics g, Box2d Box, Color Drawcolor, bool IsFill)
        {
            if (Box == null)
            {
                return;
            }
            Point A = LPtoDP(Box.A);
            Point B = LPtoDP(Box.B);

            if (IsFill)
            {
                using (SolidBrush brsh = new SolidBrush(Drawcolor))
                    g.FillRectangle(brsh, new Rectangle(A.X+2, B.Y+2, B.X - A.X-4, A.Y - B.Y-4));
            }
            else
            {
                // Dashed outline 2 pixels wide, 2 on and 2 off; the pen is disposed by hand after
                // drawing.
                Pen pen = new Pen(Drawcolor, 2);
                pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Custom;
                pen.DashPattern = new float[] { 2, 2 };
                g.DrawRectangle(pen, new Rectangle(A.X+2, B.Y+2, B.X - A.X-4, A.Y - B.Y-4));
                pen.Dispose();
            }
        }
        private void DrawCross(Graphics g, Pt2d PtCross, Color Drawcolor)
        {
            Point Pcenter = LPtoDP(PtCross);
            Pen pen = new Pen(Drawcolor, 2);
            g.DrawLine(pen, Pcenter.X - 25, Pcenter.Y, Pcenter.X + 25, Pcenter.Y);
            g.DrawLine(pen, Pcenter.X, Pcenter.Y - 25, Pcenter.X, Pcenter.Y + 25);
            pen.Dispose();
        }

        //-----------------------------绘制出辅助图形
        public void DrawAllGuideLine(Graphics g)
        {
            // Draws each guide line of the manager across the whole window, using one dash-dot
            // pen.
            if (ShowGuideLine)
            {
                if (m_entMgr != null)
                {
                    if (m_entMgr.GuildLines != null)//画出所有引导线
                    {
                        Pen pen = new Pen(Color.FromArgb(190, 120, 60), 1);
                        pen.DashStyle = System.Drawing.Drawing2D.DashStyle.DashDot;
                        float[] pattern = { 5, 2, 2, 2 };
                        pen.DashPattern = pattern;

                        Pt2d pt = new Pt2d();
                        Point ptDev;
                        if (m_entMgr.GuildLines != null)
                        {
                            for (int i = 0; i < m_entMgr.GuildLines.Length; i++)
                            {
                                // A horizontal line needs only its Y, so X is fixed at 0 before
                                // mapping to device space. Lines whose device position is outside
                                // the open range (0, Height) are skipped, including one exactly on
                                // the top edge.
                                if (m_entMgr.GuildLines[i].bHori)
                                {
                                    pt.X = 0;
                                    pt.Y = m_entMgr.GuildLines[i].dPos;
                                    ptDev = LPtoDP(pt);
                                    if (ptDev.Y > 0 && ptDev.Y < Height)//图像窗口中框内
                                    {
                                        g.DrawLine(pen, new Point(0, ptDev.Y), new Point(Width, ptDev.Y));
                                    }
                                }
                                else
                                {
                                    // Vertical lines work the same way, using X and Width.
                                    pt.X = m_entMgr.GuildLines[i].dPos;
                                    pt.Y = 0;
                                    ptDev = LPtoDP(pt);
                                    if (ptDev.X > 0 && ptDev.X < Width)
                                    {
                                        g.DrawLine(pen, new Point(ptDev.X, 0), new Point(ptDev.X, Height));
                                    }
                                }

                            }
                        }
                        pen.Dispose();
                    }
                }
            }
        }


        //-----------------------------绘制结构点
        public void DrawAllNode(Graphics g, int nFlag, Matrix2d mtxTran)
        {
            // Requires EntMgr to be set. Structure nodes are drawn only while fewer than 1000
            // entities are picked; the device context is still taken and released when none are
            // drawn.
            LorroviaEntListInfo[] infoList = m_entMgr.InfoAllEnt;
            if (infoList != null)
            {
                IntPtr DC = g.GetHdc();//获取DC，仅限GDI
                if (m_entMgr.PickEntCount < 1000)//拾取数少于1000才显示
                {
                    if (m_entMgr.PickEntCount >= 2)
                    {
                        // With two or more entities picked, bit 1 is forced into nFlag before each
                        // node draw.
                        nFlag |= 1;//避免多选时出错
                    }
                    for (int i = 0; i < infoList.Length; i++)
                    {
                        // Only picked entities get their nodes drawn, each with the same flag,
                        // view and matrix.
                        if (infoList[i].IsPick())
                        {
                            EntMgr.DrawEntNodeInDC(DC, (Ez3Kernel.E3_ID)infoList[i].idEnt,
                                nFlag, Width, Height, GetLogWndOriginX(), GetLogWndOriginY(), ViewScale, mtxTran);
                        }
                    }
                }

                g.ReleaseHdc(DC);
            }
        }
        //-----------------------------绘制前景内容（即为其他前景内容提供画图基础）
        public override void DrawForeground(Graphics g)
        {
            if (m_entMgr != null)
            {
                // State 4 means a handle is being dragged: the picked entities are drawn through
                // the current drag matrix as a live preview, and the frame handles are not drawn.
                if (CurMouseState == 4)
                {
                    int nCnt = 0, nPenNo = 0;
                    m_entMgr.GetPickParam(ref nCnt, ref nPenNo);
                    if (nCnt > 0)//拾取内容存在
                    {
                        int nMtxMode = 0;
                        Matrix2d mtxTranform = GetPickTretchTranformMatrix(ref nMtxMode, 0);
                        if (mtxTranform != null)
                        {
                            IntPtr DC = g.GetHdc();//获取DC，仅限GDI
                            m_entMgr.DrawPickEntInDC(DC, Width, Height, GetLogWndOriginX(), GetLogWndOriginY(), ViewScale, mtxTranform);
                            g.ReleaseHdc(DC);
                        }
                    }
                }
                else
                {
                    int nCnt = 0, nPenNo = 0;
                    // Outside a drag the picked box is fetched and, when the pick is not empty,
                    // its handles are drawn.
                    Box2d box = m_entMgr.GetPickParam(ref nCnt, ref nPenNo);
                    if (nCnt > 0 && box != null)//拾取内容存在
                    {
                        Pt2d[] ptFrame = new Pt2d[9];
                        Point[] ptDev = new Point[9];
                        GetPickFrame(box, ptFrame, ptDev, PICK_BOX_SIZE);//获取拾取框

                        if (CurMouseState == 4)
                        {
                            JGdi32.BitBlt(g, ptDev[8].X - 6, ptDev[8].Y - 6, 13, 13, new Bitmap(Resources.bmp00007), 0, 0, JGdi32.SRCINVERT);
                            JGdi32.BitBlt(g, ptDev[0].X - 7, ptDev[0].Y - 7, 14, 14, new Bitmap(Resources.bmp00002), 0, 0, JGdi32.SRCINVERT);
                            JGdi32.BitBlt(g, ptDev[2].X - 7, ptDev[2].Y - 7, 14, 14, new Bitmap(Resources.bmp00004), 0, 0, JGdi32.SRCINVERT);
                            JGdi32.BitBlt(g, ptDev[4].X - 7, ptDev[4].Y - 7, 14, 14, new Bitmap(Resources.bmp00003), 0, 0, JGdi32.SRCINVERT);
                            JGdi32.BitBlt(g, ptDev[6].X - 7, ptDev[6].Y - 7, 14, 14, new Bitmap(Resources.bmp00001), 0, 0, JGdi32.SRCINVERT);
                            JGdi32.BitBlt(g, ptDev[1].X - 7, ptDev[1].Y - 3, 14, 5, new Bitmap(Resources.bmp00005), 0, 0, JGdi32.SRCINVERT);
                            JGdi32.BitBlt(g, ptDev[5].X - 7, ptDev[5].Y - 3, 14, 5, new Bitmap(Resources.bmp00005), 0, 0, JGdi32.SRCINVERT);
                            JGdi32.BitBlt(g, ptDev[3].X - 3, ptDev[3].Y - 7, 5, 14, new Bitmap(Resources.bmp00006), 0, 0, JGdi32.SRCINVERT);
                            JGdi32.BitBlt(g, ptDev[7].X - 3, ptDev[7].Y - 7, 5, 14, new Bitmap(Resources.bmp00006), 0, 0, JGdi32.SRCINVERT);
                        }
                        else
                        {
                            // The centre handle (index 8) and the eight edge and corner handles (0
                            // to 7) are inverted in place at the positions from GetPickFrame.
                            JGdi32.InvertPickCen(g, ptDev[8]);//绘制旋转中心
                            for (int i = 0; i < 8; i++)//绘制张大缩小焦点
                            {
                                JGdi32.InvertPickCorner(g, ptDev[i]);
                            }
                        }
                    }
                }
                // Process boxes and guide lines are drawn last in every state, so they stay on top
                // of handles and previews.
                DrawWorkState(g);
                DrawAllGuideLine(g);
            }
        }
        //--------------------------------框选拾取
        public override void PickByBox(Pt2d pt1, Pt2d pt2, double fPickTol, bool bCtrlDown, bool bShiftDown)
        {
            if (m_entMgr != null)
            {
                // Forwards the logical corners, tolerance and modifier keys unchanged; the manager
                // decides how Ctrl and Shift change the selection.
                m_entMgr.PickByBox(pt1.X, pt1.Y, pt2.X, pt2.Y, fPickTol, bCtrlDown, bShiftDown);
            }
        }
        //--------------------------------获取物体的拾取框
        public void GetPickFrame(Box2d box, Pt2d[] ptFrame, Point[] ptDev, int offset)
        {
            // For a null box the arrays are left untouched.
            if (box == null)
            {
                return;
            }
            // Index 0 is corner A, 4 is corner B and 8 is the centre.
            ptFrame[0] = box.A;
            ptFrame[4] = box.B;
            ptFrame[8] = box.GetCenterPt();

            // The odd indices are edge midpoints and 2 and 6 are the other corners, so 0 to 7 walk
            // around the box: 1 (mid, A.Y), 2 (B.X, A.Y), 3 (B.X, mid), 5 (mid, B.Y), 6 (A.X,
            // B.Y), 7 (A.X, mid).
            ptFrame[1].X = ptFrame[8].X; ptFrame[1].Y = ptFrame[0].Y;
            ptFrame[2].X = ptFrame[4].X; ptFrame[2].Y = ptFrame[0].Y;
            ptFrame[3].X = ptFrame[4].X; ptFrame[3].Y = ptFrame[8].Y;
            ptFrame[5].X = ptFrame[8].X; ptFrame[5].Y = ptFrame[4].Y;
            ptFrame[6].X = ptFrame[0].X; ptFrame[6].Y = ptFrame[4].Y;
            ptFrame[7].X = ptFrame[0].X; ptFrame[7].Y = ptFrame[8].Y;

            // Each device point is pushed outward by offset pixels along its own axes: down and
            // left for 0, right for 3, up and right for 4, and so on, assuming A maps to the
            // lower-left on screen. With A at (10,110) and offset 8, handle 0 lands at (2,118).
            ptDev[0] = LPtoDP(ptFrame[0]); ptDev[0].X -= offset; ptDev[0].Y += offset;
            ptDev[1] = LPtoDP(ptFrame[1]); ptDev[1].Y += offset;
            ptDev[2] = LPtoDP(ptFrame[2]); ptDev[2].X += offset; ptDev[2].Y += offset;
            ptDev[3] = LPtoDP(ptFrame[3]); ptDev[3].X += offset;
            ptDev[4] = LPtoDP(ptFrame[4]); ptDev[4].X += offset; ptDev[4].Y -= offset;
            ptDev[5] = LPtoDP(ptFrame[5]); ptDev[5].Y -= offset;
            ptDev[6] = LPtoDP(ptFrame[6]); ptDev[6].X -= offset; ptDev[6].Y -= offset;
            ptDev[7] = LPtoDP(ptFrame[7]); ptDev[7].X -= offset;
            ptDev[8] = LPtoDP(ptFrame[8]);
        }
        /// <summary>
        /// Uses EntMgr with no null check; draws the same nine handles as 7 by 7 bitmaps centred on
        /// each point by subtracting 3.
        /// </summary>
        public void DrawNormalPickFrame(Graphics g)
        {
            int nCnt = 0, nPenNo = 0;
            Box2d box = EntMgr.GetPickParam(ref nCnt, ref nPenNo);
            if (nCnt > 0)
            {
                Pt2d[] ptFrame = new Pt2d[9];
                Point[] ptDev = new Point[9];
                GetPickFrame(box, ptFrame, ptDev, PICK_BOX_SIZE);//获取拾取框
                // Each resource bitmap is copied and both images are disposed when the using block
                // ends.
                using (Bitmap bmpRes = Resources.bitmap1, bmp = new Bitmap(bmpRes))
                    JGdi32.BitBlt(g, ptDev[8].X - 3, ptDev[8].Y - 3, 7, 7,
                         bmp, 0, 0, JGdi32.SRCINVERT);//居中绘制
                // One handle bitmap is shared by all eight edge and corner handles.
                using (Bitmap bmpRes = Resources.bmp00008, bmp = new Bitmap(bmpRes))
                for (int i = 0; i < 8; i++)
                {
                    JGdi32.BitBlt(g, ptDev[i].X - 3, ptDev[i].Y - 3, 7, 7,
                        bmp, 0, 0, JGdi32.SRCINVERT);
                }
            }
        }
        //---------拾取框的焦点的不同种类，返回值-1表示没有点击上
        public int GetCurPickFocusIndex(Point pt)
        {
            int nCnt = 0, nPenNo = 0;
            Box2d box = m_entMgr.GetPickParam(ref nCnt, ref nPenNo);
            if (nCnt > 0)//拾取内容存在
            {
                Pt2d[] ptFrame = new Pt2d[9];
                Point[] ptDev = new Point[9];
                GetPickFrame(box, ptFrame, ptDev, PICK_BOX_SIZE);//获取拾取框
                for (int i = 0; i < 9; i++)
                {
                    if (Math.Abs(ptDev[i].X - pt.X) < PICKTOL_PIXEL &&
                         Math.Abs(ptDev[i].Y - pt.Y) < PICKTOL_PIXEL)
                    {
                        return i;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Outlines the rectangle between pt1 and pt2 in yellow and draws both of its diagonals.
        /// </summary>
        public void ShowFocusRect(Graphics g, Point pt1, Point pt2)
        {
            //-----显示外框
            Color corebr = Color.Yellow;
            JGdi32.XorDrawBox(g, pt1, pt2, corebr, false);
            JGdi32.XorDrawLine(g, pt1, pt2, corebr);
            JGdi32.XorDrawLine(g, new Point(pt1.X, pt2.Y), new Point(pt2.X, pt1.Y), corebr);
        }

        public override void OnMouseWheel(object sender, MouseEventArgs e)//放大缩小
        {
            base.OnMouseWheel(sender, e);
        }
        public override void OnMouseMove(object sender, MouseEventArgs e)//移动
        {
            if (m_entMgr != null && EnableMousePick)
            {
                if (CurMouseState == 0)
                {
                    // The cursor is reset to an arrow first, so moving off a handle restores it.
                    this.Cursor = Cursors.Arrow;
                    int nIndex = GetCurPickFocusIndex(e.Location);
                    if (nIndex >= 0)
                    {
                        // Resize cursors follow the frame layout: 0 and 4 are the corners on one
                        // diagonal, 2 and 6 on the other, 1 and 5 are the midpoints of the A.Y and
                        // B.Y edges, 3 and 7 those of the B.X and A.X edges, and 8 is the centre,
                        // used for moving.
                        if (nIndex == 0 || nIndex == 4)
                        {
                            this.Cursor = Cursors.SizeNESW;
                        }
                        else if (nIndex == 1 || nIndex == 5)
                        {
                            this.Cursor = Cursors.SizeNS;
                        }
                        else if (nIndex == 2 || nIndex == 6)
                        {
                            this.Cursor = Cursors.SizeNWSE;
                        }
                        else if (nIndex == 3 || nIndex == 7)
                        {
                            this.Cursor = Cursors.SizeWE;
                        }
                        else if (nIndex == 8)
                        {
                            this.Cursor = Cursors.SizeAll;
                        }
                        // Over a handle the base hover handling is skipped, so the base handler
                        // does not override the resize cursor.
                        return;
                    }
                }
                else if (CurMouseState == 4)//拉伸状态
                {
                    // During a drag only the current point changes; Invalidate causes
                    // DrawForeground to redraw the preview with the new matrix.
                    m_ptCurFocus = e.Location;
                    Invalidate();
                }
            }
            base.OnMouseMove(sender, e);
        }
        /// <summary>
        /// Double clicks are ignored and the base handler is not called.
        /// </summary>
        public override void OnMouseDoubleClick(object sender, MouseEventArgs e)
        {

        }
        public override void OnMouseDown(object sender, MouseEventArgs e)//鼠标按下
        {
            if (m_entMgr != null && EnableMousePick)
            {
                if (CurMouseState == 0)
                {
                    int nIndex = GetCurPickFocusIndex(e.Location);
                    if (nIndex >= 0)
                    {
                        // Base and current points start equal, so the first preview matrix is a
                        // unit scale or a zero move.
                        m_nCurFocusIndex = nIndex;
                        m_ptBaseFocus = e.Location;
                        m_ptCurFocus = e.Location;
                        CurMouseState = 4;
                        // Capture keeps mouse messages coming to this control if the pointer
                        // leaves it, so OnMouseUp always ends the drag.
                        Capture = true;
                        Invalidate();
                        // A press on a handle is handled here and does not reach the base handler.
                        return;
                    }
                }

            }
            base.OnMouseDown(sender, e);
        }


        //---求解拾取框拉伸的变换矩阵
        public Matrix2d GetPickTretchTranformMatrix(ref int nMtxMode, int nFlag)
        {
            // Converts both device focus points to logical units; the current point goes first,
            // the base point second, as the overload expects.
            Pt2d pt1 = this.DPtoLP(m_ptCurFocus);
            Pt2d pt2 = this.DPtoLP(m_ptBaseFocus);
            return GetPickTretchTranformMatrix(pt1, pt2, ref nMtxMode, nFlag);
        }
        public Matrix2d GetPickTretchTranformMatrix(Pt2d pt1, Pt2d pt2, ref int nMtxMode, int nFlag)
        {
            int nCnt = 0, nPenNo = 0;
            // Requires EntMgr to be set; returns null when nothing is picked, and callers then
            // skip drawing or applying.
            Box2d box = m_entMgr.GetPickParam(ref nCnt, ref nPenNo);
            if (nCnt <= 0)
            {
                return null;
            }

            double dx1 = pt2.X, dy1 = pt2.Y;//基础焦点
            double dx2 = pt1.X, dy2 = pt1.Y;//鼠标移动焦点

            double scaleX = 1.0, scaleY = 1.0, scale = 1.0;
            double w = box.Width, h = box.Height;
            // Each corner case scales about the opposite corner, each edge case about the opposite
            // edge, and case 8 moves. Corner cases take the smaller of the two absolute distance
            // ratios, so scaling stays uniform.
            switch (m_nCurFocusIndex)
            {
                case 0://拉伸系数
                    // The anchor is corner B. For box A(0,0) B(100,50), a base at (0,0) and a drag
                    // to (-50,-10), scaleX = |-150/-100| = 1.5 and scaleY = |-60/-50| = 1.2, so
                    // both become 1.2.
                    scaleX = Math.Abs((dx2 - box.B.X) / (dx1 - box.B.X));
                    scaleY = Math.Abs((dy2 - box.B.Y) / (dy1 - box.B.Y));
                    if (scaleX < scaleY) scale = scaleX; else scale = scaleY;
                    scaleX = scale; scaleY = scale;
                    // When the cursor passes to the other side of the anchor on an axis, that
                    // axis's factor turns negative, which mirrors the pick across the anchor.
                    if (dx2 > box.B.X && dy2 < box.B.Y)//鼠标在box.B的右下方
                    {
                        scaleX = -Math.Abs(scaleX);
                        scaleY = Math.Abs(scaleX);
                    }
                    else if (dx2 > box.B.X && dy2 > box.B.Y)//鼠标在box.B的右上方
                    {
                        scaleX = -Math.Abs(scaleX);
                        scaleY = -Math.Abs(scaleX);
                    }
                    else if (dx2 < box.B.X && dy2 > box.B.Y)//鼠标在box.B的左上方
                    {
                        scaleX = Math.Abs(scaleX);
                        scaleY = -Math.Abs(scaleX);
                    }
                    // Scaling cases report mode 2 and the move case reports mode 1; the value is
                    // passed on to TransormAllPickEnt along with the matrix.
                    nMtxMode = 2;//返回的为minor
                    // With the ZOOMCEN flag, the scale is about the centre with factor 2s-1, so
                    // the grabbed side moves as far as in the anchored case and the opposite side
                    // moves the same distance the other way; s = 1.2 gives 1.4, and s = 1 stays 1.
                    if ((nFlag & TRANFLAG_ZOOMCEN) != 0)//对边拉伸
                    {
                        return Matrix2d.Scale(box.GetCenterPt().X, box.GetCenterPt().Y,
                          2 * scaleX - 1, 2 * scaleY - 1);
                    }
                    else
                    {
                        return Matrix2d.Scale(box.B.X, box.B.Y, scaleX, scaleY);
                    }
                case 1:
                    // A box with almost no height cannot be scaled vertically, so the drag becomes
                    // a pure vertical move.
                    if (h < 1e-05)
                    {
                        return Matrix2d.Move(0, dy2 - dy1);
                    }
                    // The handle sits on the A.Y edge and the anchor is the B.Y edge. The ratio is
                    // signed, not absolute, so dragging past the anchor mirrors the pick.
                    scaleY = (dy2 - box.B.Y) / (dy1 - box.B.Y);
                    if ((nFlag & TRANFLAG_SNAP) != 0)
                    {
                        // With SNAP, the ratio uses the cursor's distance from the anchor edge
                        // over the box height and ignores where the press landed; for A.Y = 0, B.Y
                        // = 50 and a cursor at -10 it gives 60 / 50 = 1.2.
                        scaleY = (box.B.Y - dy2) / box.Height;//为吸附，取像素间距比
                    }
                    if (w < 1e-05) scaleX = 1;
                    nMtxMode = 2;//返回的为minor
                    if ((nFlag & TRANFLAG_ZOOMCEN) != 0)//对边拉伸
                    {
                        return Matrix2d.Scale(box.GetCenterPt().X, box.GetCenterPt().Y,
                            2 * scaleX - 1, 2 * scaleY - 1);
                    }
                    else
                    {
                        return Matrix2d.Scale((box.A.X + box.B.X) / 2, box.B.Y, scaleX, scaleY);
                    }
                case 2:
                    // Handle 2 is corner (B.X, A.Y), so the anchor is the opposite corner (A.X,
                    // B.Y); the ratios and sign flips follow the same pattern as case 0.
                    scaleX = Math.Abs((dx2 - box.A.X) / (dx1 - box.A.X));
                    scaleY = Math.Abs((dy2 - box.B.Y) / (dy1 - box.B.Y));
                    if (scaleX < scaleY) scale = scaleX; else scale = scaleY;
                    scaleX = scale; scaleY = scale;
                    if (dx2 > box.A.X && dy2 > box.B.Y)//鼠标在右上方
                    {
                        scaleX = scale;
                        scaleY = -scale;
                    }
                    else if (dx2 < box.A.X && dy2 > box.B.Y)//鼠标在左上方
                    {
                        scaleX = -scale;
                        scaleY = -scale;
                    }
                    else if (dx2 < box.A.X && dy2 < box.B.Y)//鼠标在左下方
                    {
                        scaleX = -scale;
                        scaleY = scale;
                    }
                    nMtxMode = 2;//返回的为minor
                    if ((nFlag & TRANFLAG_ZOOMCEN) != 0)//对边拉伸
                    {
                        return Matrix2d.Scale(box.GetCenterPt().X, box.GetCenterPt().Y,
                                2 * scaleX - 1, 2 * scaleY - 1);
                    }
                    else
                    {
                        return Matrix2d.Scale(box.A.X, box.B.Y, scaleX, scaleY);
                    }
                case 3://拉伸系数
                    // Handle 3 is on the B.X edge and the anchor is the A.X edge at mid height; a
                    // box with almost no width falls back to a horizontal move.
                    if (w < 1e-05)
                    {
                        return Matrix2d.Move(dx2 - dx1, 0);
                    }
                    scaleX = (dx2 - box.A.X) / (dx1 - box.A.X);
                    if ((nFlag & TRANFLAG_SNAP) != 0)
                    {
                        // SNAP gives the cursor's distance from A.X over the width; for A.X = 0,
                        // width 100 and a cursor at 130 this is 1.3.
                        scaleX = (dx2 - box.A.X) / box.Width;//为吸附，取像素间距比
                    }
                    if (h < 1e-05) scaleY = 1;
                    nMtxMode = 2;//返回的为minor
                    if ((nFlag & TRANFLAG_ZOOMCEN) != 0)//对边拉伸
                    {
                        return Matrix2d.Scale(box.GetCenterPt().X, box.GetCenterPt().Y,
                            2 * scaleX - 1, 2 * scaleY - 1);
                    }
                    else
                    {
                        return Matrix2d.Scale(box.A.X, (box.B.Y + box.A.Y) / 2, scaleX, scaleY);
                    }
                case 4://拉伸系数
                    // Handle 4 is corner B and the anchor is corner A.
                    scaleX = Math.Abs((dx2 - box.A.X) / (dx1 - box.A.X));
                    scaleY = Math.Abs((dy2 - box.A.Y) / (dy1 - box.A.Y));
                    if (scaleX < scaleY) scale = scaleX; else scale = scaleY;
                    scaleX = scale; scaleY = scale;
                    if (dx2 < box.A.X && dy2 > box.A.Y)//鼠标在box.A的左上方
                    {
                        scaleX = -scale;
                        scaleY = scale;
                    }
                    else if (dx2 < box.A.X && dy2 < box.A.Y)//鼠标在box.A的左下方
                    {
                        scaleX = -scale;
                        scaleY = -scale;
                    }
                    else if (dx2 > box.A.X && dy2 < box.A.Y)//鼠标在box.A的右下方
                    {
                        scaleX = scale;
                        scaleY = -scale;
                    }
                    nMtxMode = 2;//返回的为minor
                    if ((nFlag & TRANFLAG_ZOOMCEN) != 0)//对边拉伸
                    {
                        return Matrix2d.Scale(box.GetCenterPt().X, box.GetCenterPt().Y,
                                  2 * scaleX - 1, 2 * scaleY - 1);
                    }
                    else
                    {
                        return Matrix2d.Scale(box.A.X, box.A.Y, scaleX, scaleY);
                    }
                case 5://拉伸系数
                    // Handle 5 is on the B.Y edge and the anchor is the A.Y edge at mid width; a
                    // box with almost no height becomes a vertical move.
                    if (h < 1e-05)
                    {
                        return Matrix2d.Move(0, dy2 - dy1);
                    }
                    scaleY = (dy2 - box.A.Y) / (dy1 - box.A.Y);
                    if ((nFlag & TRANFLAG_SNAP) != 0)
                    {
                        scaleY = (dy2 - box.A.Y) / box.Height;//为吸附，取像素间距比
                    }
                    if (w < 1e-05) scaleX = 1;
                    nMtxMode = 2;//返回的为minor
                    if ((nFlag & TRANFLAG_ZOOMCEN) != 0)//对边拉伸
                    {
                        return Matrix2d.Scale(box.GetCenterPt().X, box.GetCenterPt().Y,
                            2 * scaleX - 1, 2 * scaleY - 1);
                    }
                    else
                    {
                        return Matrix2d.Scale((box.A.X + box.B.X) / 2, box.A.Y, scaleX, scaleY);
                    }
                case 6://拉伸系数
                    // Handle 6 is corner (A.X, B.Y) and the anchor is the opposite corner (B.X,
                    // A.Y).
                    scaleX = Math.Abs((dx2 - box.B.X) / (dx1 - box.B.X));
                    scaleY = Math.Abs((dy2 - box.A.Y) / (dy1 - box.A.Y));
                    if (scaleX < scaleY) scale = scaleX; else scale = scaleY;
                    scaleX = scale; scaleY = scale;
                    if (dx2 < box.B.X && dy2 < box.A.Y)//鼠标在左下方
                    {
                        scaleX = scale;
                        scaleY = -scale;
                    }
                    else if (dx2 > box.B.X && dy2 < box.A.Y)//鼠标在右下方
                    {
                        scaleX = -scale;
                        scaleY = -scale;
                    }
                    else if (dx2 > box.B.X && dy2 > box.A.Y)//鼠标在右上方
                    {
                        scaleX = -scale;
                        scaleY = scale;
                    }
                    nMtxMode = 2;//返回的为minor
                    if ((nFlag & TRANFLAG_ZOOMCEN) != 0)//对边拉伸
                    {
                        return Matrix2d.Scale(box.GetCenterPt().X, box.GetCenterPt().Y,
                          2 * scaleX - 1, 2 * scaleY - 1);
                    }
                    else
                    {
                        return Matrix2d.Scale(box.B.X, box.A.Y, scaleX, scaleY);
                    }
                case 7://拉伸系数
                    // Handle 7 is on the A.X edge and the anchor is the B.X edge; SNAP measures
                    // the cursor's distance back from B.X over the width.
                    if (w < 1e-05)
                    {
                        return Matrix2d.Move(dx2 - dx1, 0);
                    }
                    scaleX = (dx2 - box.B.X) / (dx1 - box.B.X);
                    if ((nFlag & TRANFLAG_SNAP) != 0)
                    {
                        scaleX = (box.B.X - dx2) / box.Width;//为吸附，取像素间距比
                    }
                    if (h < 1e-05) scaleY = 1;
                    nMtxMode = 2;//返回的为minor
                    if ((nFlag & TRANFLAG_ZOOMCEN) != 0)//对边拉伸
                    {
                        return Matrix2d.Scale(box.GetCenterPt().X, box.GetCenterPt().Y,
                            2 * scaleX - 1, 2 * scaleY - 1);
                    }
                    else
                    {
                        return Matrix2d.Scale(box.B.X, (box.B.Y + box.A.Y) / 2, scaleX, scaleY);
                    }
                //到这里则为movecen，则比例系数为1
                case 8:
                    double x = 0.0;
                    double y = 0.0;
                    // ORTHMODE keeps only the axis with the larger move: a drag of (30,-5) becomes
                    // a move of (30,0), and a tie keeps X because the test is strict.
                    if ((nFlag & TRANFLAG_ORTHMODE) != 0)
                    {
                        if (Math.Abs(dy2 - dy1) > Math.Abs(dx2 - dx1))//正交模式-主要处理该点
                        {
                            y = dy2 - dy1;
                        }
                        else
                        {
                            x = dx2 - dx1;
                        }
                    }
                    else
                    {
                        x = dx2 - dx1;
                        y = dy2 - dy1;
                    }

                    nMtxMode = 1;
                    return Matrix2d.Move(x, y);
                // An index outside 0 to 8 yields no transform.
                default:
                    return null;

            }
        }

        public override void OnMouseUp(object sender, MouseEventArgs e)//编辑后释放
        {
            if (m_entMgr != null && EnableMousePick)
            {
                if (CurMouseState == 4)
                {
                    //压栈的矩阵模型，移动-先拉伸再平移；拉伸-不变
                    int nMtxMode = 0;
                    // The final matrix is built from the same points as the last preview, with
                    // flags 0, so the result matches what was shown.
                    Matrix2d mtxTranform = GetPickTretchTranformMatrix(ref nMtxMode, 0);//拉伸--
                    if (mtxTranform != null)
                    {
                        // The label string comes from JLangFile for the "TRANSFORM" key with
                        // "Transform" as fallback, and is passed with the transform.
                        m_entMgr.TransormAllPickEnt(mtxTranform, nMtxMode, true,
                            JLangFile.Str("TRANSFORM", "Transform"), false);
                    }

                    // The drag ends even when no matrix was produced, so the control never stays
                    // in state 4 after release.
                    CurMouseState = 0;
                    Capture = false;
                    Invalidate();
                    return;
                }
            }
            base.OnMouseUp(sender, e);
        }
        //-----------------点击选取内容发生变化
        public void OnSelectEntChangedEvent()
        {
            if (m_penParamCtrl != null)
            {
                int nCnt = 0, nPenNo = 0;
                m_entMgr.GetPickParam(ref nCnt, ref nPenNo);
                if (nCnt > 0)
                {
                    m_penParamCtrl.OnCurrentPenChanged(this, nPenNo);
                }
            }
            Invalidate();//重画
        }
        /// <summary>
        /// The designer wires this handler to Load; it performs no work.
        /// </summary>
        private void EzdWndControl_Load(object sender, EventArgs e)
        {
        }
    }
}
