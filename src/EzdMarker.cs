/*
 * Drives one laser marker through the Ez3Kernel handle kept in m_idMarker: it loads and writes
 * back the marker configuration, runs field-correction routines, queues curves, point sets and
 * entities for marking, and reads or writes the 16-bit I/O ports and the motion axes. A handle of
 * 0 means no device, and most methods then return false or do nothing. Geometry is marked in one
 * order: E3_MarkerListReady, then ToList calls per curve or point with optional cooling delays,
 * then E3_MarkerWaitForFinish and E3_MarkerListEnd. Before queuing, curves can be end-extended by
 * RoundLineAutoOffset and split into line and arc runs by SoftCircleModeLineAndCircleGroup.
 */
using JczControl;
using JczEz3Base;
using JczMath;
using JczTool;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using static JczEz3Base.Ez3Kernel;

namespace LanveVio
{
    /// <summary>
    /// Holds one marker handle and a local copy of its configuration. m_nMarkType, set from outside
    /// through MarkType, picks between two kernel routes in the correction methods and in
    /// SetRedLightPortOut, so it must be set before those are called.
    /// </summary>
    public class EzdMarker
    {

        /// <summary>
        /// Single-bit values OR-ed into the nFlag argument of the MarkEntity overloads. Each sits
        /// in its own bit, so they combine without overlap: REDLIGHT is 2, SELECT 256, CONTMODE
        /// 512, FLYMODE 1024 and TWOENCODE 67108864.
        /// </summary>
        const int MAKRFLAG_DISABLEESC = (1 << 0);

        const int MAKRFLAG_REDLIGHT = (1 << 1);

        const int MAKRFLAG_CLICKSPACEKEY = 4096;

        const int MAKRFLAG_WELD = 8192;

        const int MAKRFLAG_DISABLEAUTORUN = 524288;

        const int MAKRFLAG_SELECT = (1 << 8);

        const int MAKRFLAG_CONTMODE = (1 << 9);

        const int MAKRFLAG_FLYMODE = (1 << 10);

        const int MAKRFLAG_TWOENCODE = (1 << 26);
        /// <summary>
        /// Stored and exposed through EntMgr; the marking methods in this class take their entity
        /// manager as a parameter instead of reading this field.
        /// </summary>
        JczEntMgr m_Entmgr;
        public JczEntMgr EntMgr { get { return m_Entmgr; } set { m_Entmgr = value; } }
        /// <summary>
        /// Local copy of the kernel configuration. Edits made through Cfg stay local until
        /// ChangeAndUpdateCfg sends them, or, for the four status texts, UpdateCfgString;
        /// RefreshCfgParam overwrites the copy with what the kernel holds.
        /// </summary>
        JczEz3Base.MarkerCfg m_cfgMarker;
        public JczEz3Base.MarkerCfg Cfg
        {
            get { return m_cfgMarker; }
            set { m_cfgMarker = value; }
        }
        /// <summary>
        /// Stops any running mark, closes the handle and then sets it to 0. Because the whole block
        /// is guarded by the non-zero check, a second call does nothing, and later methods that
        /// test the handle see no device.
        /// </summary>
        public void Dispose()
        {
            if (m_idMarker != 0)
            {
                StopMark();
                JczEz3Base.Ez3Kernel.E3_CloseMarker(m_idMarker);
                m_idMarker = 0;
            }
        }
        /// <summary>
        /// Kernel handle of the marker; 0 means no device. Only the constructors set it and only
        /// Dispose clears it, and IsValidMarker reports whether it is non-zero.
        /// </summary>
        JczEz3Base.Ez3Kernel.E3_ID m_idMarker;

        public JczEz3Base.Ez3Kernel.E3_ID Id_Marker
        {
            get { return m_idMarker; }
        }
        /// <summary>
        /// Write-only through MarkType and 0 by default. The value 0 sends the correction methods
        /// to E3_MarkCorStdPoint2, E3_FunCF9 and E3_SetMultiPointCor2 and lets SetRedLightPortOut
        /// use the kernel red-light switch; any other value uses the DA-size routines instead.
        /// </summary>
        int m_nMarkType;
        public int MarkType
        {
            set
            {
                m_nMarkType = value;
            }
        }
        /// <summary>
        /// Filled by E3_GetMarkerSN in the constructors when the handle is non-zero; assigning
        /// DevIndex changes only this field and sends nothing to the kernel.
        /// </summary>
        int m_nDevIndex;

        public int DevIndex
        {
            get { return m_nDevIndex; }
            set { m_nDevIndex = value; }
        }
        /// <summary>
        /// When true, the MarkCurveGroup methods (except MarkCurveGroupAddOffset) split each curve
        /// into line runs and fitted arcs with SoftCircleModeLineAndCircleGroup before queuing it.
        /// </summary>
        bool m_bMarkDataSoftCircleMode;

        public bool MarkDataSoftCircleMode
        {
            get { return m_bMarkDataSoftCircleMode; }
            set { m_bMarkDataSoftCircleMode = value; }
        }
        /// <summary>
        /// Segment length limit for that split: a segment longer than this starts or continues a
        /// line run, one at or under it belongs to an arc run. With the default 0.4, a segment of
        /// 0.5 is a line and one of exactly 0.4 is an arc candidate.
        /// </summary>
        double m_dMarkDataSoftCircleLimitLineDis = 0.4;
        public double MarkDataSoftCircleLimitLineDis
        {
            get { return m_dMarkDataSoftCircleLimitLineDis; }
            set { m_dMarkDataSoftCircleLimitLineDis = value; }
        }
        /// <summary>
        /// When true, curves whose pen has bEnableACCMode off get their two end points pushed
        /// outwards by RoundLineAutoOffset in the repeat branches; the non-repeat branches of the
        /// eight- and nine-argument curve methods do this without checking this flag.
        /// </summary>
        bool m_bMarkDataSoftOffset;

        public bool MarkDataSoftOffset
        {
            get { return m_bMarkDataSoftOffset; }
            set { m_bMarkDataSoftOffset = value; }
        }
        public bool IsValidMarker
        {
            get { return m_idMarker != 0; }
        }
        /// <summary>
        /// Adopts an existing handle. For a non-zero handle it first calls E3_MarkerUpdateParam
        /// with false, then reads the configuration and the value E3_GetMarkerSN writes into
        /// m_nDevIndex; for 0 the configuration stays a fresh MarkerCfg and DevIndex stays 0.
        /// </summary>
        public EzdMarker(JczEz3Base.Ez3Kernel.E3_ID MarkerID)
        {
            m_idMarker = 0;
            m_cfgMarker = new JczEz3Base.MarkerCfg();
            m_idMarker = MarkerID;
            if (m_idMarker != 0)
            {
                JczEz3Base.Ez3Kernel.E3_MarkerUpdateParam(m_idMarker, false);
                m_cfgMarker = JczEz3Base.Ez3Kernel.GetMarkerCfg(m_idMarker);
                JczEz3Base.Ez3Kernel.E3_GetMarkerSN(m_idMarker, ref m_nDevIndex);
            }
        }
        /// <summary>
        /// Takes the first valid marker the kernel reports. If the loaded configuration's UnitType
        /// differs from nUnitMode, it converts the configuration with ChangeUnit and writes it
        /// back; with no marker found, the conversion touches only the local fresh MarkerCfg,
        /// because ChangeAndUpdateCfg skips a 0 handle.
        /// </summary>
        public EzdMarker(int nUnitMode)
        {
            m_idMarker = 0;
            m_cfgMarker = new JczEz3Base.MarkerCfg();
            m_idMarker = JczEz3Base.Ez3Kernel.E3_MarkerGetFirstValidId();
            if (m_idMarker != 0)
            {
                JczEz3Base.Ez3Kernel.E3_MarkerUpdateParam(m_idMarker, false);
                m_cfgMarker = JczEz3Base.Ez3Kernel.GetMarkerCfg(m_idMarker);
                JczEz3Base.Ez3Kernel.E3_GetMarkerSN(m_idMarker, ref m_nDevIndex);
            }
            if (m_cfgMarker.UnitType != nUnitMode)
            {
                m_cfgMarker.ChangeUnit(nUnitMode);
                ChangeAndUpdateCfg();
            }
        }
        /// <summary>
        /// Sends m_cfgMarker to the kernel, applies it with E3_MarkerUpdateParam(true), then reads
        /// it back, so the local copy ends up matching whatever the kernel kept rather than what
        /// was sent. Nothing happens for a 0 handle.
        /// </summary>
        public void ChangeAndUpdateCfg()
        {
            if (m_idMarker != 0)
            {
                JczEz3Base.Ez3Kernel.SetMarkerCfg(m_idMarker, m_cfgMarker);
                JczEz3Base.Ez3Kernel.E3_MarkerUpdateParam(m_idMarker, true);


                RefreshCfgParam();
            }
        }
        /// <summary>
        /// Replaces the local configuration with the kernel's. Unlike ChangeAndUpdateCfg it has no
        /// 0-handle check, so callers call it only with a valid marker; SetMultiPointCor_All uses
        /// it to get a current CorrectFile.
        /// </summary>
        public void RefreshCfgParam()
        {
            m_cfgMarker = JczEz3Base.Ez3Kernel.GetMarkerCfg(m_idMarker);
        }

        /// <summary>
        /// Opens the kernel's configuration dialog for this marker. The bSet value written back by
        /// the call is discarded and m_cfgMarker is left as it was, so the local copy reflects
        /// dialog changes only after RefreshCfgParam.
        /// </summary>
        public void ShowDev()
        {
            bool bSet = false;
            JczEz3Base.Ez3Kernel.E3_MarkerDlgSetCfg(m_idMarker, ref bSet);
        }

        /// <summary>
        /// Fills the four status texts of the configuration from the language file, with the second
        /// argument of each JLangFile.Str call as the default text, and sends them to the kernel
        /// with SetMarkerCfgString. Nothing happens for a 0 handle.
        /// </summary>
        public void UpdateCfgString()
        {
            if (m_idMarker != 0)
            {
                m_cfgMarker.strWaitForStartIO = JczTool.JLangFile.Str("WAITIOINPUT", "Wait for start io");
                m_cfgMarker.strConnectHost = JczTool.JLangFile.Str("CONNECTHOST", "Connect host");
                m_cfgMarker.strAskHost = JczTool.JLangFile.Str("ASKINGHOST", "Asking host");
                m_cfgMarker.strWaitForHost = JczTool.JLangFile.Str("WAITFORHOST", "Wait for host");
                JczEz3Base.Ez3Kernel.SetMarkerCfgString(m_idMarker, m_cfgMarker);
            }
        }
        /// <summary>
        /// Applies the parameter-library entry named Default to the entity manager given by
        /// EntMgrID, passing -1 as the second argument; this marker's handle is not used, so it
        /// works even with no marker.
        /// </summary>
        public void UpDataDefultPenFromParamLib(JczEz3Base.Ez3Kernel.E3_ID EntMgrID)
        {
            JczEz3Base.Ez3Kernel.E3_ParamLibSetPenFromName(EntMgrID, -1, "Default");
        }
        /// <summary>
        /// Marks the standard correction pattern from raw DA sizes and maps the kernel result to a
        /// bool: true only for E3_ERR_NOERROR, and false without any kernel call for a 0 handle.
        /// </summary>
        public bool MarkCorStdPoint(int nRectSizeDa, int nPointSizeDa)
        {
            if (m_idMarker != 0)
            {
                var err = Ez3KernelPrime.E3_MarkCorStdPoint(m_idMarker, nRectSizeDa, nPointSizeDa);
                if (err != JczEz3Base.Ez3Kernel.E3_ERR.E3_ERR_NOERROR)
                {
                    return false;
                }

                return true;
            }
            return false;
        }
        /// <summary>
        /// Field-size variant of MarkCorStdPoint. With mark type 0 both field sizes go unchanged to
        /// E3_MarkCorStdPoint2; any other mark type turns them into DA sizes below and calls
        /// E3_MarkCorStdPoint.
        /// </summary>
        public bool MarkCorStdPoint_All(double dScanField, double dCaliField)
        {
            if (m_idMarker != 0)
            {
                if (m_nMarkType == 0)
                {
                    var err = Ez3KernelPrime.E3_MarkCorStdPoint2(m_idMarker, dScanField, dCaliField);
                    if (err != JczEz3Base.Ez3Kernel.E3_ERR.E3_ERR_NOERROR)
                    {
                        return false;
                    }

                    return true;
                }
                else
                {
                    // The DA size is the calibration field's share of half the scan field, scaled
                    // to 65535 and truncated. Example: scan field 100 and calibration field 80
                    // give 65535 * 0.4 = 26214, and the point size below is 26214 / 10 = 2621 by
                    // integer division. dScanField must not be 0.
                    int nRectSizeDa = (int)(65535 * (dCaliField / dScanField / 2));
                    int nPointSizeDa = nRectSizeDa / 10;
                    var err = Ez3KernelPrime.E3_MarkCorStdPoint(m_idMarker, nRectSizeDa, nPointSizeDa);
                    if (err != JczEz3Base.Ez3Kernel.E3_ERR.E3_ERR_NOERROR)
                    {
                        return false;
                    }

                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Sends nine measured points for a 3x3 correction, each made relative to ptCoor[4], the
        /// middle entry, so that entry becomes (0,0). ptCoor needs at least nine entries or the
        /// loop throws. Example: ptCoor[4] = (1,2) and ptCoor[0] = (-9,-8) give (-10,-10).
        /// </summary>
        public bool Set3x3PointCor(int nDaSize, int nMode, JczMath.Pt2d[] ptCoor)
        {
            if (m_idMarker != 0)
            {
                double[,] ptcoorAct = new double[9, 2];
                for (int i = 0; i < 9; i++)
                {
                    ptcoorAct[i, 0] = ((ptCoor[i]).X - ptCoor[4].X);
                    ptcoorAct[i, 1] = ((ptCoor[i]).Y - ptCoor[4].Y);
                }
                var err = Ez3KernelPrime.E3_Set3x3PointCor(m_idMarker, nDaSize, nMode, ptcoorAct);
                if (err != JczEz3Base.Ez3Kernel.E3_ERR.E3_ERR_NOERROR)
                {
                    return false;
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// With mark type 0 the raw, uncentred points and both field sizes go to E3_FunCF9 together
        /// with the path of DefLmc.cor in the Param folder under the startup folder, and its bool
        /// result is returned as is. Any other mark type centres the points on ptCoor[4] and
        /// derives the DA size as MarkCorStdPoint_All does.
        /// </summary>
        public bool Set3x3PointCor_All(double dScanField, double dCaliField, int nMode, JczMath.Pt2d[] ptCoor)
        {
            if (m_idMarker != 0)
            {
                if (m_nMarkType == 0)
                {
                    string strPath = System.Windows.Forms.Application.StartupPath + @"\Param";
                    // string.Format without arguments returns the text unchanged, so the path
                    // simply gains the file name DefLmc.cor.
                    strPath += string.Format("\\DefLmc.cor");
                    return Ez3KernelPrime.E3_FunCF9(m_idMarker, strPath, nMode,ptCoor, dScanField, dCaliField);
                }
                else
                {
                    double[,] ptcoorAct = new double[9, 2];
                    for (int i = 0; i < 9; i++)
                    {
                        ptcoorAct[i, 0] = ((ptCoor[i]).X - ptCoor[4].X);
                        ptcoorAct[i, 1] = ((ptCoor[i]).Y - ptCoor[4].Y);
                    }
                    // Same scaling as MarkCorStdPoint_All: scan field 100 and calibration field 80
                    // give a DA size of 26214.
                    int nDaSize = (int)(65535 * (dCaliField / dScanField / 2));
                    var err = Ez3KernelPrime.E3_Set3x3PointCor(m_idMarker, nDaSize, nMode, ptcoorAct);
                    if (err != JczEz3Base.Ez3Kernel.E3_ERR.E3_ERR_NOERROR)
                    {
                        return false;
                    }
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 多点校准，振镜使用
        /// </summary>
        public bool SetMultiPointCor_All(double dFieldSize, int row, int col, JczMath.Pt2d[] ptCoor)
        {
            if (m_idMarker != 0)
            {
                if (m_nMarkType == 0)
                {
                    // Applying the parameters and reading the configuration back comes first, so
                    // the m_cfgMarker.CorrectFile passed below is the kernel's current value and
                    // not an older local copy.
                    JczEz3Base.Ez3Kernel.E3_MarkerUpdateParam(m_idMarker, true);
                    RefreshCfgParam();

                    // The new table goes to DefLmcMulti.cor in the Param folder under the startup
                    // folder, with the current CorrectFile passed as the other file argument.
                    string strPath = System.Windows.Forms.Application.StartupPath + @"\Param\DefLmcMulti.cor";
                    // The grid starts at the lower-left corner -dFieldSize/2; the column step is
                    // dFieldSize/(col-1) and the row step dFieldSize/(row-1). Example: field 100
                    // with 5 columns gives origin -50 and step 25. row and col must be at least 2.
                    return Ez3KernelPrime.E3_SetMultiPointCor2(m_cfgMarker.CorrectFile, strPath, ptCoor, row, col, -dFieldSize / 2, -dFieldSize / 2, dFieldSize / (col - 1), dFieldSize / (row - 1));
                }
                else
                {
                    // The other route copies row * col points unchanged, without centring; ptCoor
                    // must hold at least that many points. Example: a 5 by 5 grid needs 25.
                    double[,] ptcoorAct = new double[row * col, 2];
                    for (int i = 0; i < row * col; i++)
                    {
                        ptcoorAct[i, 0] = (ptCoor[i]).X;
                        ptcoorAct[i, 1] = (ptCoor[i]).Y;
                    }
                    var err = Ez3KernelPrime.E3_SetMultiPointCor(m_idMarker, dFieldSize, row, col, ptcoorAct);
                    if (err != JczEz3Base.Ez3Kernel.E3_ERR.E3_ERR_NOERROR)
                    {
                        return false;
                    }
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Uses the copy route of SetMultiPointCor_All whatever the mark type: row * col points go
        /// unchanged to E3_SetMultiPointCor with the field size, and false comes back for a 0
        /// handle or a kernel error.
        /// </summary>
        public bool SetMultiPointCor(double dFieldSize, int row, int col, JczMath.Pt2d[] ptCoor)
        {
            if (m_idMarker != 0)
            {
                {
                    double[,] ptcoorAct = new double[row * col, 2];
                    for (int i = 0; i < row * col; i++)
                    {
                        ptcoorAct[i, 0] = (ptCoor[i]).X;
                        ptcoorAct[i, 1] = (ptCoor[i]).Y;
                    }
                    var err = Ez3KernelPrime.E3_SetMultiPointCor(m_idMarker, dFieldSize, row, col, ptcoorAct);
                    if (err != JczEz3Base.Ez3Kernel.E3_ERR.E3_ERR_NOERROR)
                    {
                        return false;
                    }
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Reads one value from E3_GetFineMultiPointParam into dKxy. For a 0 handle it returns
        /// false without a call and dKxy keeps the caller's value.
        /// </summary>
        public bool GetKxy(ref double dKxy)
        {
            if (m_idMarker != 0)
            {
                var err = Ez3KernelPrime.E3_GetFineMultiPointParam(m_idMarker, ref dKxy);
                if (err != JczEz3Base.Ez3Kernel.E3_ERR.E3_ERR_NOERROR)
                {
                    return false;
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// 多点校准精修(65X65)，振镜使用
        /// </summary>
        public bool SetFineMultiPointCor(JczMath.Pt2d[] ptCoor)
        {
            if (m_idMarker != 0)
            {
                // The fine grid is fixed at 65 by 65, so ptCoor must hold at least 4225 points;
                // they are passed without centring.
                int nPt = 65 * 65;
                double[,] ptcoorAct = new double[nPt, 2];
                for (int i = 0; i < nPt; i++)
                {
                    ptcoorAct[i, 0] = (ptCoor[i]).X;
                    ptcoorAct[i, 1] = (ptCoor[i]).Y;
                }
                var err = Ez3KernelPrime.E3_SetFineMultiPointCor(m_idMarker, ptcoorAct);
                if (err != JczEz3Base.Ez3Kernel.E3_ERR.E3_ERR_NOERROR)
                {
                    return false;
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// Marks the kernel's check-line pattern; false for a 0 handle or any error code other than
        /// E3_ERR_NOERROR.
        /// </summary>
        public bool MarkStdCheckLines()
        {
            if (m_idMarker != 0)
            {
                var err = Ez3KernelPrime.E3_MarkStdCheckLines(m_idMarker);
                if (err != JczEz3Base.Ez3Kernel.E3_ERR.E3_ERR_NOERROR)
                {
                    return false;
                }

                return true;
            }
            return false;
        }
        /// <summary>
        /// Copies every point of ptBuf into a two-column array and passes its length as the count,
        /// so an empty array sends a count of 0; dLen, bMarkCenter and bCircleMode go to the kernel
        /// unchanged.
        /// </summary>
        public bool MarkCrossLines(JczMath.Pt2d[] ptBuf, double dLen, bool bMarkCenter, bool bCircleMode)
        {
            if (m_idMarker != 0)
            {
                double[,] ptCoor = new double[ptBuf.Length, 2];
                for (int i = 0; i < ptBuf.Length; i++)
                {
                    ptCoor[i, 0] = (ptBuf[i]).X;
                    ptCoor[i, 1] = (ptBuf[i]).Y;
                }
                var err = Ez3KernelPrime.E3_MarkCrossLines(m_idMarker, ptBuf.Length, ptCoor, dLen, bMarkCenter, bCircleMode);
                if (err != JczEz3Base.Ez3Kernel.E3_ERR.E3_ERR_NOERROR)
                {
                    return false;
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// Fills each centre in ptCen with concentric circles dLineDis apart, queued as closed
        /// polylines between E3_MarkerListReady and E3_MarkerWaitForFinish. There is no 0-handle
        /// check here; a refused list start returns false. Results of E3_MarkerCurveToList are not
        /// checked, so one failed circle does not stop the rest.
        /// </summary>
        public bool MarkCircleLines(JczEntMgr EM, JczMath.Pt2d[] ptCen, double dR, double dLineDis)
        {
            if (JczEz3Base.Ez3Kernel.E3_MarkerListReady(m_idMarker, EM.ID, 0) != JczEz3Base.Ez3Kernel.E3_ERR.E3_ERR_NOERROR)
            {
                return false;
            }
            // The circle count is truncated. Example: dR 1.0 and dLineDis 0.3 give 3 circles, with
            // radii 0.9, 0.6 and 0.3.
            int nCircle = (int)(dR / dLineDis);

            for (int pc = 0; pc < ptCen.Length; pc++)
            {
                for (int cc = 0; cc < nCircle; cc++)
                {
                    // Radii run from the outermost circle inwards, down to dLineDis. A radius
                    // under 0.05 is dropped by the check below.
                    double R = dLineDis * (nCircle - cc);
                    if (R < 0.05)
                    {
                        continue;
                    }
                    // The edge count aims at edges of about 0.05 along the circumference, clamped
                    // to 12..360. Example: R 0.9 gives 5.65 / 0.05 = 113 edges, R 0.06 gives 7 and
                    // is raised to 12, and R 10 gives 1256 and is cut to 360.
                    int nEdge = (int)((R * Math.PI * 2) / 0.05);
                    if (nEdge > 360)
                    {
                        nEdge = 360;
                    }
                    if (nEdge < 12)
                    {
                        nEdge = 12;
                    }
                    // The point is rotated by dAng before each store, so the first of the nEdge +
                    // 1 points sits one step past angle 0 and the last one lands on that same
                    // angle after a full turn, which closes the polyline.
                    double dAng = Math.PI * 2 / nEdge;
                    double[,] coordate = new double[nEdge + 1, 2];
                    Pt2d pt = new Pt2d(R, 0);
                    for (int i = 0; i < nEdge + 1; i++)
                    {
                        pt.Rotate(dAng);
                        coordate[i, 0] = (pt.X + ptCen[pc].X);
                        coordate[i, 1] = (pt.Y + ptCen[pc].Y);
                    }
                    // Type, pen and flag are all 0 here, so every circle is drawn with pen 0
                    // whatever EM holds.
                    JczEz3Base.Ez3Kernel.E3_MarkerCurveToList(m_idMarker, 0, 0, nEdge + 1, 0, coordate);
                }
            }

            // Whatever the wait returns, the list is ended before the method returns.
            if (JczEz3Base.Ez3Kernel.E3_MarkerWaitForFinish(m_idMarker) != JczEz3Base.Ez3Kernel.E3_ERR.E3_ERR_NOERROR)
            {
                JczEz3Base.Ez3Kernel.E3_MarkerListEnd(m_idMarker);
                return false;
            }
            JczEz3Base.Ez3Kernel.E3_MarkerListEnd(m_idMarker);
            return true;
        }
        /// <summary>
        /// Jumps the scanner to LogPos at height z with the given speed; nothing happens for a 0
        /// handle.
        /// </summary>
        public void GoToPos(Pt2d LogPos, double z, double Speed)
        {
            if (m_idMarker != 0)
            {
                JczEz3Base.Ez3Kernel.E3_MarkerJumpTo(m_idMarker, LogPos.X, LogPos.Y, z, Speed);
            }
        }
        /// <summary>
        /// Jumps to the field origin (0,0,0) at the fixed speed 3000, the same speed GotoAfterPos
        /// uses.
        /// </summary>
        public void GotoCenter()
        {
            if (m_idMarker != 0)
            {
                JczEz3Base.Ez3Kernel.E3_MarkerJumpTo(m_idMarker, 0, 0, 0, 3000);
            }
        }
        /// <summary>
        /// Reads the current scanner position. z is fetched but dropped, and there is no 0-handle
        /// check, so CurPos becomes (0,0) whenever the kernel writes nothing into x and y.
        /// </summary>
        public void GetScanPos(ref JczMath.Pt2d CurPos)
        {
            double x = 0;
            double y = 0;
            double z = 0;
            JczEz3Base.Ez3Kernel.E3_MarkerGetPos(m_idMarker, ref x, ref y, ref z);
            CurPos = new Pt2d(x, y);
        }
        /// <summary>
        /// Moves to a parking position picked by Cfg.AfterMode: 2 is (A.X, B.Y) of the box, 3 is B,
        /// 4 is (B.X, A.Y), 5 is A and 6 is the configured AfterX, AfterY. Mode 0 does nothing; any
        /// other value, such as 1, jumps to (0,0) because x and y keep their start values.
        /// </summary>
        public void GotoAfterPos(JczMath.Box2d bb)
        {
            if ((m_idMarker != 0) && (Cfg.AfterMode != 0))
            {
                double x = 0;
                double y = 0;
                if (Cfg.AfterMode == 2)
                {
                    x = bb.A.X;
                    y = bb.B.Y;
                }
                else if (Cfg.AfterMode == 3)
                {
                    x = bb.B.X;
                    y = bb.B.Y;
                }
                else if (Cfg.AfterMode == 4)
                {
                    x = bb.B.X;
                    y = bb.A.Y;
                }
                else if (Cfg.AfterMode == 5)
                {
                    x = bb.A.X;
                    y = bb.A.Y;
                }
                else if (Cfg.AfterMode == 6)//指定位置
                {
                    x = Cfg.AfterX;
                    y = Cfg.AfterY;
                }
                JczEz3Base.Ez3Kernel.E3_MarkerJumpTo(m_idMarker, x, y, 0, 3000);
            }
        }
        /// <summary>
        /// Asks the kernel to stop the current mark; Dispose calls it before closing the handle.
        /// </summary>
        public void StopMark()
        {
            if (m_idMarker != 0)
            {
                JczEz3Base.Ez3Kernel.E3_MarkerStop(m_idMarker);
            }
        }
        /// <summary>
        /// Marks entity idEnt of entity manager idEM in one kernel call, building nFlag from the
        /// three switches. Example: bMarkSelect and bRedLight give 256 | 2 = 258. Errors come back
        /// through strErr and false; no list is opened here, so no E3_MarkerListEnd is needed.
        /// </summary>
        public bool MarkEntity(JczEz3Base.Ez3Kernel.E3_ID idEM, JczEz3Base.Ez3Kernel.E3_ID idEnt, bool bMarkSelect, bool bMarkContinue, bool bRedLight, int nStartPartNum, int nMaxPartCount, ref string strErr)
        {
            if (m_idMarker == 0)
            {
                strErr = "MarkEntity->Mark is Null";
                return false;
            }
            int nFlag = 0;
            if (bMarkSelect)
                nFlag |= MAKRFLAG_SELECT;
            if (bMarkContinue)
                nFlag |= MAKRFLAG_CONTMODE;
            if (bRedLight)
                nFlag |= MAKRFLAG_REDLIGHT;

            JczEz3Base.Ez3Kernel.E3_ERR eErr = JczEz3Base.Ez3Kernel.E3_MarkerMarkEnt2(m_idMarker, idEM, idEnt, nFlag, nStartPartNum, nMaxPartCount);
            if (eErr != JczEz3Base.Ez3Kernel.E3_ERR.E3_ERR_NOERROR)
            {
                strErr = "MarkEntity->MarkEnt->" + eErr.ToString();
                return false;
            }

            return true;
        }
        /// <summary>
        /// Same as the overload above with one extra bit, 1 &lt;&lt; 24 (16777216), set when
        /// bCaliTime is true; the other flags and the error text are built the same way.
        /// </summary>
        public bool MarkEntity(JczEz3Base.Ez3Kernel.E3_ID idEM, JczEz3Base.Ez3Kernel.E3_ID idEnt, bool bMarkSelect, bool bMarkContinue, bool bRedLight, bool bCaliTime, int nStartPartNum, int nMaxPartCount, ref string strErr)
        {
            if (m_idMarker == 0)
            {
                strErr = "MarkEntity->Mark is Null";
                return false;
            }
            int nFlag = 0;
            if (bMarkSelect)
                nFlag |= MAKRFLAG_SELECT;
            if (bMarkContinue)
                nFlag |= MAKRFLAG_CONTMODE;
            if (bRedLight)
                nFlag |= MAKRFLAG_REDLIGHT;
            if (bCaliTime)
                nFlag |= (1 << 24);
            JczEz3Base.Ez3Kernel.E3_ERR eErr = JczEz3Base.Ez3Kernel.E3_MarkerMarkEnt2(m_idMarker, idEM, idEnt, nFlag, nStartPartNum, nMaxPartCount);
            if (eErr != JczEz3Base.Ez3Kernel.E3_ERR.E3_ERR_NOERROR)
            {
                strErr = "MarkEntity->MarkEnt->" + eErr.ToString();
                return false;
            }

            return true;
        }
        /// <summary>
        /// Returns what E3_MarkerGetMarkCount writes; the error code is ignored, so -1 stays when
        /// the kernel leaves the value untouched.
        /// </summary>
        public int GetCurListIndex()
        {
            int nIndex = -1;
            E3_MarkerGetMarkCount(m_idMarker, ref nIndex);
            return nIndex;
        }
        /// <summary>
        /// Returns the kernel error instead of a bool, and E3_ERR_IO_INVALID_IO for a 0 handle. It
        /// can add FLYMODE (1024) and TWOENCODE (67108864) and calls E3_MarkerMarkEnt with null as
        /// its fifth argument, while the other overloads call E3_MarkerMarkEnt2.
        /// </summary>
        public JczEz3Base.Ez3Kernel.E3_ERR MarkEntity(JczEz3Base.Ez3Kernel.E3_ID idEM, JczEz3Base.Ez3Kernel.E3_ID idEnt, bool bMarkSelect, bool bMarkContinue, bool bRedLight, bool bFlyMark, bool bTwoEncode, int nStartPartNum, int nMaxPartCount)
        {
            if (m_idMarker == 0)
            {
                return JczEz3Base.Ez3Kernel.E3_ERR.E3_ERR_IO_INVALID_IO;
            }
            int nFlag = 0;
            if (bMarkSelect)
                nFlag |= MAKRFLAG_SELECT;
            if (bMarkContinue)
                nFlag |= MAKRFLAG_CONTMODE;
            if (bRedLight)
                nFlag |= MAKRFLAG_REDLIGHT;
            if (bFlyMark)
                nFlag |= MAKRFLAG_FLYMODE;
            if (bTwoEncode)
                nFlag |= MAKRFLAG_TWOENCODE;
            return JczEz3Base.Ez3Kernel.E3_MarkerMarkEnt(m_idMarker, idEM, idEnt, nFlag, null, nStartPartNum, nMaxPartCount);

        }
        /// <summary>
        /// TimeMs is set to 0 before the call, so it holds 0 unless the kernel writes a value;
        /// there is no 0-handle check, and the kernel error text goes into strErr.
        /// </summary>
        public bool GetLastMarkTime(ref int TimeMs, ref string strErr)
        {
            TimeMs = 0;
            JczEz3Base.Ez3Kernel.E3_ERR eErr = JczEz3Base.Ez3Kernel.E3_MarkerGetMakingTime(m_idMarker, ref TimeMs);
            if (eErr != JczEz3Base.Ez3Kernel.E3_ERR.E3_ERR_NOERROR)
            {
                strErr = "GetLastMarkTime->" + eErr.ToString();
                return false;
            }
            return true;
        }
        /// <summary>
        /// Same pattern as GetLastMarkTime for E3_MarkerGetCalcMarkTime; its error text starts with
        /// GetCalcMarkTime rather than the method's own name.
        /// </summary>
        public bool GetCaliTime(ref int TimeMs, ref string strErr)
        {
            TimeMs = 0;
            JczEz3Base.Ez3Kernel.E3_ERR eErr = JczEz3Base.Ez3Kernel.E3_MarkerGetCalcMarkTime(m_idMarker, ref TimeMs);
            if (eErr != JczEz3Base.Ez3Kernel.E3_ERR.E3_ERR_NOERROR)
            {
                strErr = "GetCalcMarkTime->" + eErr.ToString();
                return false;
            }
            return true;
        }
        /// <summary>
        /// Fills bHaveMsg, strMsg, nPartCount and nPartTime from E3_MarkerGetMsg; false means a 0
        /// handle or a kernel error, and in those cases the values may not have been written.
        /// </summary>
        public bool GetMsg(ref bool bHaveMsg,ref string strMsg, ref int nPartCount,ref int nPartTime)
        {
            if (m_idMarker == 0)
                return false;
            E3_ERR eRet = Ez3Kernel.E3_MarkerGetMsg(m_idMarker, ref bHaveMsg,ref strMsg,ref nPartCount,ref nPartTime);
            if (eRet != JczEz3Base.Ez3Kernel.E3_ERR.E3_ERR_NOERROR)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Queues every curve with the loop count of its own pen. Pen parameters for all 256 pens
        /// are read first; the number of passes is the largest MarkLoop, and in each pass a curve
        /// is queued only while the pass index is below its pen's MarkLoop. Example: pen 1 with
        /// MarkLoop 3 and pen 2 with 1 give three passes, pen 2 curves only in the first. nFlag
        /// goes to E3_MarkerListReady and to each curve.
        /// </summary>
        public bool MarkCurveGroup(JczEntMgr EM, Curve2dGroup curveGroup, double dOffsetX, double dOffsetY,int nFlag)
        {
            if (m_idMarker == 0)
            {
                JczTool.JLogFile.Log("MarkCurveGroup false ");
                return false;
            }

            if (JczEz3Base.Ez3Kernel.E3_MarkerListReady(m_idMarker, EM.ID, nFlag) != JczEz3Base.Ez3Kernel.E3_ERR.E3_ERR_NOERROR)
            {
                return false;
            }
            LorroviaMarkPen MP = new LorroviaMarkPen();
            int[] MarkList = new int[256];
            int[] ProCoolTime = new int[256];
            double[] dEndAdd = new double[256];
            double[] dEndCompAdd = new double[256];
            bool[] bACCMode = new bool[256];
            bool[] bSkyWrite = new bool[256];
            // line.Pen indexes these 256-entry tables, so curves must use pens 0 to 255. MP is
            // reused for every pen, which is fine because its fields are copied into the tables at
            // once. bACCMode holds the negation of bEnableACCMode.
            for (int pen = 0; pen < 256; pen++)
            {
                EM.GetMarkerPenParam(pen, true, ref MP);
                MarkList[pen] = MP.MarkLoop;
                ProCoolTime[pen] = MP.nProMode_CoolDelay;
                bSkyWrite[pen] = MP.bEnSkyWrite;
                bACCMode[pen] = !MP.bEnableACCMode;
                dEndAdd[pen] = MP.dAccDist;
                dEndCompAdd[pen] = MP.dEndComp;
            }

            // If no pen has a MarkLoop above 0, no pass runs and the method only waits and ends an
            // empty list.
            int nMaxMarkCount = MarkList.Max();

            for (int i = 0; i < nMaxMarkCount; i++)
            {
                for (int j = 0; j < curveGroup.CurveCount; j++)
                {
                    Curve2d line = curveGroup.Curve(j);
                    if (line == null)
                    {
                        continue;
                    }

                    if (i >= MarkList[line.Pen])
                    {
                        continue;
                    }
                    JczMath.Pt2d[] pts = line.Points;
                    // The start moves out by the pen's dAccDist and the end by dEndComp. pts is
                    // replaced by a copy, so the curve's own points are untouched; a curve with
                    // fewer than 2 points fails here and the whole method returns false.
                    if (bACCMode[line.Pen] && MarkDataSoftOffset)
                    {
                        string strErr = null;
                        if (!RoundLineAutoOffset(pts, dEndAdd[line.Pen], dEndCompAdd[line.Pen], ref pts, ref strErr))
                        {
                            JczTool.JLogFile.Log("RoundLineAutoOffset-->Fail,ERR:" + strErr);
                            JczEz3Base.Ez3Kernel.E3_MarkerListEnd(m_idMarker);
                            return false;
                        }
                    }

                    // Each run from the split is queued on its own: type 0 runs as polylines with
                    // the offset added, type 1 runs as arcs given by centre, start point and
                    // sweep.
                    if (MarkDataSoftCircleMode)
                    {



                        int[] nDataType = new int[0];
                        JczMath.Pt2d[][] ptDataArrayList = new JczMath.Pt2d[0][];
                        string sErr = "";
                        if (!SoftCircleModeLineAndCircleGroup(pts, ref nDataType, ref ptDataArrayList, ref sErr))
                        {
                            JczTool.JLogFile.Log("SoftCircleModeLineAndCircleGroup-->Fail,ERR:" + sErr);
                            JczEz3Base.Ez3Kernel.E3_MarkerListEnd(m_idMarker);
                            return false;
                        }


                        for (int n = 0; n < nDataType.Length; n++)
                        {
                            if (nDataType[n] == 0)
                            {

                                // Here the log shows each point after the offset is added, unlike
                                // the plain branch below, which logs the points before it.
                                double[,] pt = new double[ptDataArrayList[n].Length, 2];
                                for (int l = 0; l < ptDataArrayList[n].Length; l++)
                                {
                                    pt[l, 0] = ptDataArrayList[n][l].X + dOffsetX;
                                    pt[l, 1] = ptDataArrayList[n][l].Y + dOffsetY;
                                    JczTool.JLogFile.Log("Line-->" + n.ToString("000") + "   " + pt[l, 0].ToString("0.00000").PadLeft(10, ' ') + ":" + pt[l, 1].ToString("0.00000").PadLeft(10, ' '));
                                }

                                if (JczEz3Base.Ez3Kernel.E3_MarkerCurveToList(m_idMarker, line.Type, line.Pen, ptDataArrayList[n].Length, nFlag, pt) != JczEz3Base.Ez3Kernel.E3_ERR.E3_ERR_NOERROR)
                                {
                                    JczEz3Base.Ez3Kernel.E3_MarkerListEnd(m_idMarker);
                                    return false;
                                }
                            }
                            else if (nDataType[n] == 1)
                            {
                                // An arc entry holds [centre, start, (sweep, radius)]; only the
                                // centre, the start and the sweep in the X of the third point are
                                // used.
                                JczMath.Pt2d[] ptDate = ptDataArrayList[n];

                                Pt3d pt3dCen = new Pt3d();
                                Pt3d pt3dStart = new Pt3d();
                                pt3dCen.x = ptDate[0].X + dOffsetX;
                                pt3dCen.y = ptDate[0].Y + dOffsetY;
                                pt3dStart.x = ptDate[1].X + dOffsetX;
                                pt3dStart.y = ptDate[1].Y + dOffsetY;
                                double dir = ptDate[2].X;
                                // Only the first run (n == 0) gets an explicit jump to its start
                                // and true for both flags of E3_MarkerArcMarkToPtList. Later arcs
                                // rely on the previous run ending at their start point, which
                                // holds because neighbouring runs from the split share their
                                // joining point.
                                bool UseRedMark = n == 0;
                                JczTool.JLogFile.Log("Circle-->Start->" + n.ToString("000") + "   " + pt3dStart.x.ToString("0.00000").PadLeft(10, ' ') + ":" + pt3dStart.y.ToString("0.00000").PadLeft(10, ' '));
                                JczTool.JLogFile.Log("Circle-->Cen->" + n.ToString("000") + "   " + pt3dCen.x.ToString("0.00000").PadLeft(10, ' ') + ":" + pt3dCen.y.ToString("0.00000").PadLeft(10, ' '));

                                if (UseRedMark)
                                {
                                    JczTool.JLogFile.Log("Jump-->" + n.ToString("000") + "   " + pt3dStart.x.ToString("0.00000").PadLeft(10, ' ') + ":" + pt3dStart.y.ToString("0.00000").PadLeft(10, ' '));

                                    JczEz3Base.Ez3Kernel.E3_MarkerBasicJumpToPtList(m_idMarker, pt3dStart);
                                }
                                if (JczEz3Base.Ez3Kernel.E3_MarkerArcMarkToPtList(m_idMarker, pt3dCen, dir, UseRedMark, UseRedMark) != E3_ERR.E3_ERR_NOERROR)
                                {
                                    JczEz3Base.Ez3Kernel.E3_MarkerListEnd(m_idMarker);
                                    return false;
                                }

                            }

                        }
                    }
                    else
                    {
                        // Without the arc split the whole curve goes as one polyline, each point
                        // logged as stored and then shifted by dOffsetX and dOffsetY.
                        double[,] pts2 = new double[pts.Length, 2];
                        for (int l = 0; l < pts.Length; l++)

                        {
                            JczTool.JLogFile.Log("Line-->" + l.ToString("000") + "   " + pts[l].X.ToString("0.00000").PadLeft(10, ' ') + ":" + pts[l].Y.ToString("0.00000").PadLeft(10, ' '));


                            pts2[l, 0] = (pts)[l].X + dOffsetX;
                            pts2[l, 1] = (pts)[l].Y + dOffsetY;
                        }
                        if (JczEz3Base.Ez3Kernel.E3_MarkerCurveToList(m_idMarker, line.Type, line.Pen, pts.Length, nFlag, pts2) != JczEz3Base.Ez3Kernel.E3_ERR.E3_ERR_NOERROR)
                        {
                            JczEz3Base.Ez3Kernel.E3_MarkerListEnd(m_idMarker);

                            return false;
                        }
                    }
                    // The pen's cooling delay is multiplied by 1000 for the microsecond call:
                    // nProMode_CoolDelay 5 queues 5000 after each curve in each pass.
                    if (ProCoolTime[line.Pen] > 0)
                    {
                        JczEz3Base.Ez3Kernel.E3_MarkerDelayUsToList(m_idMarker, 1000 * ProCoolTime[line.Pen]);
                    }
                }
            }
            // Waits for the queued data to finish and ends the list on both outcomes.
            if (JczEz3Base.Ez3Kernel.E3_MarkerWaitForFinish(m_idMarker) != JczEz3Base.Ez3Kernel.E3_ERR.E3_ERR_NOERROR)
            {
                JczEz3Base.Ez3Kernel.E3_MarkerListEnd(m_idMarker);
                return false;
            }
            JczEz3Base.Ez3Kernel.E3_MarkerListEnd(m_idMarker);
            return true;
        }
        /// <summary>
        /// Marks only curves drawn with PenIndex, LoopCount times, using that pen's parameters read
        /// once. OneLineRepeat repeats each curve in place before moving on; otherwise every pass
        /// covers all matching curves before the next starts. E3_MarkerListReady gets flag 0 while
        /// nFlag goes to the curve calls, and the list is ended before the final wait.
        /// </summary>
        public bool MarkCurveGroup(JczEntMgr EM, Curve2dGroup curveGroup, double dOffsetX, double dOffsetY, int nFlag, int PenIndex, int LoopCount, bool OneLineRepeat)
        {
            if (m_idMarker == 0)
            {
                JczTool.JLogFile.Log("MarkCurveGroup false,MarkID 0 ");
                return false;
            }
            LorroviaMarkPen MP = new LorroviaMarkPen();
            EM.GetMarkerPenParam(PenIndex, true, ref MP);
            double dEndAdd = MP.dAccDist;
            double dEndCompAdd = MP.dEndComp;
            bool bACCMode = !MP.bEnableACCMode;
            double dFreq = MP.dFreq;
            bool bSkyWrite = MP.bEnSkyWrite;

            if (JczEz3Base.Ez3Kernel.E3_MarkerListReady(m_idMarker, EM.ID, 0) != JczEz3Base.Ez3Kernel.E3_ERR.E3_ERR_NOERROR)
            {
                return false;
            }
            if (OneLineRepeat)//变长Loop行效率高
            {
                for (int j = 0; j < curveGroup.CurveCount; j++)
                {
                    try
                    {
                        Curve2d line = curveGroup.Curve(j);

                        if (line == null)
                        {
                            continue;
                        }
                        if (PenIndex != line.Pen)
                        {
                            continue;
                        }

                        JczMath.Pt2d[] pts = line.Points;
                        // A closed curve (ends within 0.0005) is unrolled into one polyline of
                        // LoopCount rounds, skipping any point equal to the one just added.
                        // Example: a square stored as 5 points with the first repeated at the end
                        // and LoopCount 2 gives 5 + 4 = 9 points, since the second round's first
                        // point equals the last one added.
                        if (line.IsClosedCurve(0.0005))
                        {
                            if (line.Points.Length < 3)
                            {
                                continue;
                            }
                            List<JczMath.Pt2d> pts_reload = new List<JczMath.Pt2d>();
                            JczMath.Pt2d ptLast = new JczMath.Pt2d();
                            for (int a = 0; a < LoopCount; a++)
                            {
                                for (int b = 0; b < pts.Length; b++)
                                {
                                    if (a == 0 && b == 0)
                                    {
                                        ptLast = pts[0];
                                        pts_reload.Add(ptLast);
                                    }
                                    else
                                    {
                                        if (pts[b].X != ptLast.X || pts[b].Y != ptLast.Y)
                                        {
                                            ptLast = pts[b];
                                            pts_reload.Add(ptLast);
                                        }
                                    }
                                }
                            }

                            pts = pts_reload.ToArray();
                            // LoopCount 0 or less leaves the list empty and dropped duplicates can
                            // shrink it, so anything under 3 points is skipped without being
                            // queued.
                            if (pts.Length < 3)
                            {
                                continue;
                            }
                            // The end extension applies to the whole unrolled path, so only its
                            // very first and very last points move, not each round.
                            if (bACCMode && MarkDataSoftOffset)
                            {
                                string strErr = null;
                                if (!RoundLineAutoOffset(pts, dEndAdd, dEndCompAdd, ref pts, ref strErr))
                                {
                                    JczTool.JLogFile.Log("RoundLineAutoOffset-->Fail,ERR:" + strErr);
                                    JczEz3Base.Ez3Kernel.E3_MarkerListEnd(m_idMarker);
                                    return false;
                                }
                            }

                            if (MarkDataSoftCircleMode)
                            {



                                int[] nDataType = new int[0];
                                JczMath.Pt2d[][] ptDataArrayList = new JczMath.Pt2d[0][];
                                string sErr = "";
                                if (!SoftCircleModeLineAndCircleGroup(pts, ref nDataType, ref ptDataArrayList, ref sErr))
                                {
                                    JczTool.JLogFile.Log("SoftCircleModeLineAndCircleGroup-->Fail,ERR:" + sErr);
                                    JczEz3Base.Ez3Kernel.E3_MarkerListEnd(m_idMarker);
                                    return false;
                                }


                                for (int n = 0; n < nDataType.Length; n++)
                                {
                                    if (nDataType[n] == 0)
                                    {

                                        double[,] pt = new double[ptDataArrayList[n].Length, 2];
                                        for (int l = 0; l < ptDataArrayList[n].Length; l++)
                                        {
                                            pt[l, 0] = ptDataArrayList[n][l].X + dOffsetX;
                                            pt[l, 1] = ptDataArrayList[n][l].Y + dOffsetY;
                                            JczTool.JLogFile.Log("Line-->" + n.ToString("000") + "   " + pt[l, 0].ToString("0.00000").PadLeft(10, ' ') + ":" + pt[l, 1].ToString("0.00000").PadLeft(10, ' '));
                                        }

                                        if (JczEz3Base.Ez3Kernel.E3_MarkerCurveToList(m_idMarker, line.Type, line.Pen, ptDataArrayList[n].Length, nFlag, pt) != JczEz3Base.Ez3Kernel.E3_ERR.E3_ERR_NOERROR)
                                        {
                                            JczEz3Base.Ez3Kernel.E3_MarkerListEnd(m_idMarker);
                                            return false;
                                        }
                                    }
                                    else if (nDataType[n] == 1)
                                    {
                                        JczMath.Pt2d[] ptDate = ptDataArrayList[n];

                                        Pt3d pt3dCen = new Pt3d();
                                        Pt3d pt3dStart = new Pt3d();
                                        pt3dCen.x = ptDate[0].X + dOffsetX;
                                        pt3dCen.y = ptDate[0].Y + dOffsetY;
                                        pt3dStart.x = ptDate[1].X + dOffsetX;
                                        pt3dStart.y = ptDate[1].Y + dOffsetY;
                                        double dir = ptDate[2].X;
                                        bool UseRedMark = n == 0;
                                        JczTool.JLogFile.Log("Circle-->Start->" + n.ToString("000") + "   " + pt3dStart.x.ToString("0.00000").PadLeft(10, ' ') + ":" + pt3dStart.y.ToString("0.00000").PadLeft(10, ' '));
                                        JczTool.JLogFile.Log("Circle-->Cen->" + n.ToString("000") + "   " + pt3dCen.x.ToString("0.00000").PadLeft(10, ' ') + ":" + pt3dCen.y.ToString("0.00000").PadLeft(10, ' '));

                                        if (UseRedMark)
                                        {
                                            JczTool.JLogFile.Log("Jump-->" + n.ToString("000") + "   " + pt3dStart.x.ToString("0.00000").PadLeft(10, ' ') + ":" + pt3dStart.y.ToString("0.00000").PadLeft(10, ' '));

                                            JczEz3Base.Ez3Kernel.E3_MarkerBasicJumpToPtList(m_idMarker, pt3dStart);
                                        }
                                        if (JczEz3Base.Ez3Kernel.E3_MarkerArcMarkToPtList(m_idMarker, pt3dCen, dir, UseRedMark, UseRedMark) != E3_ERR.E3_ERR_NOERROR)
                                        {
                                            JczEz3Base.Ez3Kernel.E3_MarkerListEnd(m_idMarker);
                                            return false;
                                        }

                                    }

                                }
                            }
                            else
                            {
                                double[,] pts2 = new double[pts.Length, 2];
                                for (int l = 0; l < pts.Length; l++)
                                {
                                    pts2[l, 0] = (pts)[l].X + dOffsetX;
                                    pts2[l, 1] = (pts)[l].Y + dOffsetY;
                                }
                                if (JczEz3Base.Ez3Kernel.E3_MarkerCurveToList(m_idMarker, line.Type, line.Pen, pts.Length, nFlag, pts2) != JczEz3Base.Ez3Kernel.E3_ERR.E3_ERR_NOERROR)
                                {
                                    JczEz3Base.Ez3Kernel.E3_MarkerListEnd(m_idMarker);

                                    return false;
                                }
                            }

                            // Closed curves get one cooling delay after the whole unrolled path,
                            // not one per round.
                            if (MP.nProMode_CoolDelay > 0)
                            {
                                JczEz3Base.Ez3Kernel.E3_MarkerDelayUsToList(m_idMarker, 1000 * MP.nProMode_CoolDelay);
                            }
                        }
                        else
                        {
                            // Open curves are queued LoopCount times, alternating the forward copy
                            // pts2 and the reversed copy pts3 so each pass begins where the last
                            // one ended. Example: LoopCount 3 queues forward, reversed, forward,
                            // with a cooling delay after each pass. No end extension or arc split
                            // is applied to open curves here.
                            double[,] pts2 = new double[pts.Length, 2];
                            for (int l = 0; l < pts.Length; l++)
                            {
                                pts2[l, 0] = (pts)[l].X + dOffsetX;
                                pts2[l, 1] = (pts)[l].Y + dOffsetY;
                            }

                            double[,] pts3 = new double[pts.Length, 2];
                            for (int l = 0; l < pts.Length; l++)
                            {
                                pts3[l, 0] = (pts)[pts.Length - 1 - l].X + dOffsetX;
                                pts3[l, 1] = (pts)[pts.Length - 1 - l].Y + dOffsetY;
                            }
                            for (int lc = 0; lc < LoopCount; lc++)
                            {
                                if (lc % 2 == 0)
                                {
                                    if (JczEz3Base.Ez3Kernel.E3_MarkerCurveToList(m_idMarker, line.Type, line.Pen, pts.Length, nFlag, pts2) != JczEz3Base.Ez3Kernel.E3_ERR.E3_ERR_NOERROR)
                                    {
                                        JczEz3Base.Ez3Kernel.E3_MarkerListEnd(m_idMarker);

                                        return false;
                                    }
                                }
                                else
                                {
                                    if (JczEz3Base.Ez3Kernel.E3_MarkerCurveToList(m_idMarker, line.Type, line.Pen, pts.Length, nFlag, pts3) != JczEz3Base.Ez3Kernel.E3_ERR.E3_ERR_NOERROR)
                                    {
                                        JczEz3Base.Ez3Kernel.E3_MarkerListEnd(m_idMarker);
                                        return false;
                                    }
                                }

                                if (MP.nProMode_CoolDelay > 0)
                                {
                                    JczEz3Base.Ez3Kernel.E3_MarkerDelayUsToList(m_idMarker, 1000 * MP.nProMode_CoolDelay);
                                }
                            }

                        }
                    }
                    catch (Exception e)
                    {
                        JczTool.JLogFile.Log("MarkCurveGroup false,ex: " + e.ToString());
                        break;
                    }
                }

            }
            else//变短，效率低，画完所有次再画第二种线,只有loop能用
            {
                // Each of the LoopCount passes walks all curves of PenIndex. Here the end
                // extension runs whenever bACCMode is true, without the MarkDataSoftOffset check,
                // so a curve with under 2 points makes RoundLineAutoOffset fail and the method
                // return false.
                for (int i = 0; i < LoopCount; i++)
                {
                    for (int j = 0; j < curveGroup.CurveCount; j++)
                    {
                        Curve2d line = curveGroup.Curve(j);

                        if (line == null)
                        {
                            continue;
                        }
                        if (PenIndex != line.Pen)
                        {
                            continue;
                        }

                        JczMath.Pt2d[] pts = line.Points;
                        if (bACCMode)
                        {
                            string strErr = null;
                            if (!RoundLineAutoOffset(pts, dEndAdd, dEndCompAdd, ref pts, ref strErr))
                            {
                                JczTool.JLogFile.Log("RoundLineAutoOffset-->Fail,ERR:" + strErr);
                                JczEz3Base.Ez3Kernel.E3_MarkerListEnd(m_idMarker);
                                return false;
                            }



                        }
                        if (MarkDataSoftCircleMode)
                        {



                            int[] nDataType = new int[0];
                            JczMath.Pt2d[][] ptDataArrayList = new JczMath.Pt2d[0][];
                            string sErr = "";
                            if (!SoftCircleModeLineAndCircleGroup(pts, ref nDataType, ref ptDataArrayList, ref sErr))
                            {
                                JczTool.JLogFile.Log("SoftCircleModeLineAndCircleGroup-->Fail,ERR:" + sErr);
                                JczEz3Base.Ez3Kernel.E3_MarkerListEnd(m_idMarker);
                                return false;
                            }


                            for (int n = 0; n < nDataType.Length; n++)
                            {
                                if (nDataType[n] == 0)
                                {

                                    double[,] pt = new double[ptDataArrayList[n].Length, 2];
                                    for (int l = 0; l < ptDataArrayList[n].Length; l++)
                                    {
                                        pt[l, 0] = ptDataArrayList[n][l].X + dOffsetX;
                                        pt[l, 1] = ptDataArrayList[n][l].Y + dOffsetY;
                                        JczTool.JLogFile.Log("Line-->" + n.ToString("000") + "   " + pt[l, 0].ToString("0.00000").PadLeft(10, ' ') + ":" + pt[l, 1].ToString("0.00000").PadLeft(10, ' '));
                                    }

                                    if (JczEz3Base.Ez3Kernel.E3_MarkerCurveToList(m_idMarker, line.Type, line.Pen, ptDataArrayList[n].Length, nFlag, pt) != JczEz3Base.Ez3Kernel.E3_ERR.E3_ERR_NOERROR)
                                    {
                                        JczEz3Base.Ez3Kernel.E3_MarkerListEnd(m_idMarker);
                                        return false;
                                    }
                                }
                                else if (nDataType[n] == 1)
                                {
                                    JczMath.Pt2d[] ptDate = ptDataArrayList[n];

                                    Pt3d pt3dCen = new Pt3d();
                                    Pt3d pt3dStart = new Pt3d();
                                    pt3dCen.x = ptDate[0].X + dOffsetX;
                                    pt3dCen.y = ptDate[0].Y + dOffsetY;
                                    pt3dStart.x = ptDate[1].X + dOffsetX;
                                    pt3dStart.y = ptDate[1].Y + dOffsetY;
                                    double dir = ptDate[2].X;
                                    bool UseRedMark = n == 0;
                                    JczTool.JLogFile.Log("Circle-->Start->" + n.ToString("000") + "   " + pt3dStart.x.ToString("0.00000").PadLeft(10, ' ') + ":" + pt3dStart.y.ToString("0.00000").PadLeft(10, ' '));
                                    JczTool.JLogFile.Log("Circle-->Cen->" + n.ToString("000") + "   " + pt3dCen.x.ToString("0.00000").PadLeft(10, ' ') + ":" + pt3dCen.y.ToString("0.00000").PadLeft(10, ' '));

                                    if (UseRedMark)
                                    {
                                        JczTool.JLogFile.Log("Jump-->" + n.ToString("000") + "   " + pt3dStart.x.ToString("0.00000").PadLeft(10, ' ') + ":" + pt3dStart.y.ToString("0.00000").PadLeft(10, ' '));

                                        JczEz3Base.Ez3Kernel.E3_MarkerBasicJumpToPtList(m_idMarker, pt3dStart);
                                    }
                                    if (JczEz3Base.Ez3Kernel.E3_MarkerArcMarkToPtList(m_idMarker, pt3dCen, dir, UseRedMark, UseRedMark) != E3_ERR.E3_ERR_NOERROR)
                                    {
                                        JczEz3Base.Ez3Kernel.E3_MarkerListEnd(m_idMarker);
                                        return false;
                                    }

                                }

                            }
                        }
                        else
                        {
                            double[,] pts2 = new double[pts.Length, 2];
                            for (int l = 0; l < pts.Length; l++)
                            {
                                pts2[l, 0] = (pts)[l].X + dOffsetX;
                                pts2[l, 1] = (pts)[l].Y + dOffsetY;
                            }
                            if (JczEz3Base.Ez3Kernel.E3_MarkerCurveToList(m_idMarker, line.Type, line.Pen, pts.Length, nFlag, pts2) != JczEz3Base.Ez3Kernel.E3_ERR.E3_ERR_NOERROR)
                            {
                                JczEz3Base.Ez3Kernel.E3_MarkerListEnd(m_idMarker);
                                return false;
                            }
                        }

                        if (MP.nProMode_CoolDelay > 0)
                        {
                            JczEz3Base.Ez3Kernel.E3_MarkerDelayUsToList(m_idMarker, 1000 * MP.nProMode_CoolDelay);
                        }
                    }
                }
            }

            // The list is ended before waiting; if the wait fails the method returns false with no
            // further E3_MarkerListEnd call.
            JczEz3Base.Ez3Kernel.E3_MarkerListEnd(m_idMarker);

            JczTool.JLogFile.Log("E3_MarkerCurve ");
            if (JczEz3Base.Ez3Kernel.E3_MarkerWaitForFinish(m_idMarker) != JczEz3Base.Ez3Kernel.E3_ERR.E3_ERR_NOERROR)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Like the eight-argument MarkCurveGroup, but marks curves of two pens, PenIndex and
        /// PenIndex + PenOffset. End extension and the repeat-branch cooling delays use PenIndex's
        /// parameters (MP); MP2 is used only for the cooling delay of offset-pen curves in the
        /// non-repeat branch. Closed curves here get no three-point check and no arc split.
        /// </summary>
        public bool MarkCurveGroupAddOffset(JczEntMgr EM, Curve2dGroup curveGroup, double dOffsetX, double dOffsetY, int nFlag, int PenIndex, int LoopCount, bool OneLineRepeat, int PenOffset)
        {
            if (m_idMarker == 0)
            {
                JczTool.JLogFile.Log("MarkCurveGroup false,MarkID 0 ");
                return false;
            }

            // Example: PenIndex 2 and PenOffset 10 select pens 2 and 12.
            int offsetPenIndex = PenIndex + PenOffset;

            LorroviaMarkPen MP = new LorroviaMarkPen();
            EM.GetMarkerPenParam(PenIndex, true, ref MP);
            LorroviaMarkPen MP2 = new LorroviaMarkPen();
            EM.GetMarkerPenParam(offsetPenIndex, true, ref MP2);

            double dEndAdd = MP.dAccDist;
            double dEndCompAdd = MP.dEndComp;
            bool bACCMode = !MP.bEnableACCMode;
            double dFreq = MP.dFreq;
            bool bSkyWrite = MP.bEnSkyWrite;

            double dEndAdd2 = MP2.dAccDist;
            double dEndCompAdd2 = MP2.dEndComp;
            bool bACCMode2 = !MP2.bEnableACCMode;
            double dFreq2 = MP2.dFreq;
            bool bSkyWrite2 = MP2.bEnSkyWrite;

            if (JczEz3Base.Ez3Kernel.E3_MarkerListReady(m_idMarker, EM.ID, 0) != JczEz3Base.Ez3Kernel.E3_ERR.E3_ERR_NOERROR)
            {
                return false;
            }
            if (OneLineRepeat)//变长Loop行效率高
            {
                for (int j = 0; j < curveGroup.CurveCount; j++)
                {
                    try
                    {
                        Curve2d line = curveGroup.Curve(j);

                        if (line == null)
                        {
                            continue;
                        }
                        if (PenIndex != line.Pen && offsetPenIndex != line.Pen)
                        {
                            continue;
                        }
                        JczMath.Pt2d[] pts = line.Points;
                        // Same unrolling as in MarkCurveGroup, queued afterwards as one polyline
                        // with MP's end extension when MarkDataSoftOffset is set.
                        if (line.IsClosedCurve(0.0005))
                        {
                            List<JczMath.Pt2d> pts_reload = new List<JczMath.Pt2d>();
                            JczMath.Pt2d ptLast = new JczMath.Pt2d();
                            for (int a = 0; a < LoopCount; a++)
                            {
                                for (int b = 0; b < pts.Length; b++)
                                {
                                    if (a == 0 && b == 0)
                                    {
                                        ptLast = pts[0];
                                        pts_reload.Add(ptLast);
                                    }
                                    else
                                    {
                                        if (pts[b].X != ptLast.X || pts[b].Y != ptLast.Y)
                                        {
                                            ptLast = pts[b];
                                            pts_reload.Add(ptLast);
                                        }
                                    }
                                }
                            }

                            pts = pts_reload.ToArray();
                            if (bACCMode && MarkDataSoftOffset)
                            {
                                string strErr = null;
                                if (!RoundLineAutoOffset(pts, dEndAdd, dEndCompAdd, ref pts, ref strErr))
                                {
                                    JczTool.JLogFile.Log("RoundLineAutoOffset-->Fail,ERR:" + strErr);
                                    JczEz3Base.Ez3Kernel.E3_MarkerListEnd(m_idMarker);
                                    return false;
                                }
                            }
                            double[,] pts2 = new double[pts.Length, 2];
                            for (int l = 0; l < pts.Length; l++)
                            {
                                pts2[l, 0] = (pts)[l].X + dOffsetX;
                                pts2[l, 1] = (pts)[l].Y + dOffsetY;
                            }
                            if (JczEz3Base.Ez3Kernel.E3_MarkerCurveToList(m_idMarker, line.Type, line.Pen, pts.Length, nFlag, pts2) != JczEz3Base.Ez3Kernel.E3_ERR.E3_ERR_NOERROR)
                            {
                                JczEz3Base.Ez3Kernel.E3_MarkerListEnd(m_idMarker);

                                return false;
                            }
                            if (MP.nProMode_CoolDelay > 0)
                            {
                                JczEz3Base.Ez3Kernel.E3_MarkerDelayUsToList(m_idMarker, 1000 * MP.nProMode_CoolDelay);
                            }
                        }
                        else
                        {
                            double[,] pts2 = new double[pts.Length, 2];
                            for (int l = 0; l < pts.Length; l++)
                            {
                                pts2[l, 0] = (pts)[l].X + dOffsetX;
                                pts2[l, 1] = (pts)[l].Y + dOffsetY;
                            }

                            double[,] pts3 = new double[pts.Length, 2];
                            for (int l = 0; l < pts.Length; l++)
                            {
                                pts3[l, 0] = (pts)[pts.Length - 1 - l].X + dOffsetX;
                                pts3[l, 1] = (pts)[pts.Length - 1 - l].Y + dOffsetY;
                            }
                            for (int lc = 0; lc < LoopCount; lc++)
                            {
                                if (lc % 2 == 0)
                                {
                                    if (JczEz3Base.Ez3Kernel.E3_MarkerCurveToList(m_idMarker, line.Type, line.Pen, pts.Length, nFlag, pts2) != JczEz3Base.Ez3Kernel.E3_ERR.E3_ERR_NOERROR)
                                    {
                                        JczEz3Base.Ez3Kernel.E3_MarkerListEnd(m_idMarker);

                                        return false;
                                    }
                                }
                                else
                                {
                                    if (JczEz3Base.Ez3Kernel.E3_MarkerCurveToList(m_idMarker, line.Type, line.Pen, pts.Length, nFlag, pts3) != JczEz3Base.Ez3Kernel.E3_ERR.E3_ERR_NOERROR)
                                    {
                                        JczEz3Base.Ez3Kernel.E3_MarkerListEnd(m_idMarker);
                                        return false;
                                    }
                                }

                                if (MP.nProMode_CoolDelay > 0)
                                {
                                    JczEz3Base.Ez3Kernel.E3_MarkerDelayUsToList(m_idMarker, 1000 * MP.nProMode_CoolDelay);
                                }
                            }

                        }
                    }
                    catch (Exception e)
                    {
                        JczTool.JLogFile.Log("MarkCurveGroup false,ex: " + e.ToString());
                        break;
                    }
                }

            }
            else//变短，效率低，画完所有次再画第二种线,只有loop能用
            {
                for (int i = 0; i < LoopCount; i++)
                {
                    for (int j = 0; j < curveGroup.CurveCount; j++)
                    {
                        Curve2d line = curveGroup.Curve(j);

                        if (line == null)
                        {
                            continue;
                        }
                        if (PenIndex != line.Pen && offsetPenIndex != line.Pen)
                        {
                            continue;
                        }
                        JczMath.Pt2d[] pts = line.Points;
                        // As in MarkCurveGroup, the non-repeat branch extends ends whenever
                        // bACCMode is true, and it uses MP's offsets for curves of both pens.
                        if (bACCMode)
                        {
                            string strErr = null;
                            if (!RoundLineAutoOffset(pts, dEndAdd, dEndCompAdd, ref pts, ref strErr))
                            {
                                JczTool.JLogFile.Log("RoundLineAutoOffset-->Fail,ERR:" + strErr);
                                JczEz3Base.Ez3Kernel.E3_MarkerListEnd(m_idMarker);
                                return false;
                            }

                        }
                        double[,] pts2 = new double[pts.Length, 2];
                        for (int l = 0; l < pts.Length; l++)
                        {
                            pts2[l, 0] = (pts)[l].X + dOffsetX;
                            pts2[l, 1] = (pts)[l].Y + dOffsetY;
                        }
                        if (JczEz3Base.Ez3Kernel.E3_MarkerCurveToList(m_idMarker, line.Type, line.Pen, pts.Length, nFlag, pts2) != JczEz3Base.Ez3Kernel.E3_ERR.E3_ERR_NOERROR)
                        {
                            JczEz3Base.Ez3Kernel.E3_MarkerListEnd(m_idMarker);
                            return false;
                        }
                        // Each curve gets the cooling delay of its own pen: MP2's for the offset
                        // pen and MP's for PenIndex.
                        if (line.Pen == offsetPenIndex && MP2.nProMode_CoolDelay > 0)
                        {
                            JczEz3Base.Ez3Kernel.E3_MarkerDelayUsToList(m_idMarker, 1000 * MP2.nProMode_CoolDelay);
                        }

                        if (line.Pen == PenIndex && MP.nProMode_CoolDelay > 0)
                        {
                            JczEz3Base.Ez3Kernel.E3_MarkerDelayUsToList(m_idMarker, 1000 * MP.nProMode_CoolDelay);
                        }
                    }
                }
            }

            JczTool.JLogFile.Log("E3_MarkerCurve ");
            // Unlike the eight-argument MarkCurveGroup, this one waits first and ends the list
            // afterwards on both outcomes.
            if (JczEz3Base.Ez3Kernel.E3_MarkerWaitForFinish(m_idMarker) != JczEz3Base.Ez3Kernel.E3_ERR.E3_ERR_NOERROR)
            {
                JczEz3Base.Ez3Kernel.E3_MarkerListEnd(m_idMarker);
                return false;
            }
            JczEz3Base.Ez3Kernel.E3_MarkerListEnd(m_idMarker);
            return true;
        }

        /// <summary>
        /// Queues point sets with E3_MarkerPointsToList instead of curves. A negative PenIndex
        /// marks sets of every pen, otherwise only those with that pen. OneLineRepeat queues each
        /// set LoopCount times in a row, each followed by its pen's cooling delay; otherwise
        /// LoopCount passes walk all sets.
        /// </summary>
        public bool MarkPointGroup(JczEntMgr EM, Point2dGroup pointGroup, double dOffsetX, double dOffsetY, int nFlag, int PenIndex, int LoopCount, bool OneLineRepeat)
        {
            if (m_idMarker == 0)
            {
                JczTool.JLogFile.Log("Mark PointeGroup false,No marker ");
                return false;
            }
            LorroviaMarkPen MP = new LorroviaMarkPen();
            int[] MarkList = new int[256];
            int[] ProCoolTime = new int[256];
            double[] dEndAdd = new double[256];
            double[] dEndCompAdd = new double[256];
            bool[] bACCMode = new bool[256];
            double[] dFreq = new double[256];
            bool[] bSkyWrite = new bool[256];
            // line.Pen indexes these 256-entry tables, so point sets must use pens 0 to 255 or the
            // cooling-delay lookup throws.
            for (int pen = 0; pen < 256; pen++)
            {
                EM.GetMarkerPenParam(pen, true, ref MP);
                MarkList[pen] = MP.MarkLoop;
                ProCoolTime[pen] = MP.nProMode_CoolDelay;
                dFreq[pen] = MP.Freq;
                bSkyWrite[pen] = MP.bEnSkyWrite;
                bACCMode[pen] = !MP.bEnableACCMode;
                dEndAdd[pen] = MP.dAccDist;
                dEndCompAdd[pen] = MP.dEndComp;
            }

            if (JczEz3Base.Ez3Kernel.E3_MarkerListReady(m_idMarker, EM.ID, 0) != JczEz3Base.Ez3Kernel.E3_ERR.E3_ERR_NOERROR)
            {
                return false;
            }
            if (OneLineRepeat)//变长Loop行效率高
            {

                for (int i = 0; i < pointGroup.PointCount; i++)
                {
                    Point2d line = pointGroup.Point2d(i);
                    if (line == null)
                    {
                        continue;
                    }
                    if (PenIndex >= 0 && PenIndex != line.Pen)
                    {
                        continue;
                    }
                    // The shifted coordinates are built once per set and the same array is sent in
                    // every round.
                    double[,] pts = new double[line.Points.Length, 2];
                    for (int l = 0; l < line.Points.Length; l++)
                    {
                        pts[l, 0] = (line.Points)[l].X + dOffsetX;
                        pts[l, 1] = (line.Points)[l].Y + dOffsetY;

                    }
                    for (int lc = 0; lc < LoopCount; lc++)
                    {
                        if (JczEz3Base.Ez3Kernel.E3_MarkerPointsToList(m_idMarker, line.Type, line.Pen, line.Points.Length, nFlag, pts) != JczEz3Base.Ez3Kernel.E3_ERR.E3_ERR_NOERROR)
                        {
                            JczEz3Base.Ez3Kernel.E3_MarkerListEnd(m_idMarker);

                            return false;
                        }

                        if (ProCoolTime[line.Pen] > 0)
                        {
                            JczEz3Base.Ez3Kernel.E3_MarkerDelayUsToList(m_idMarker, 1000 * ProCoolTime[line.Pen]);
                        }
                    }
                }
            }
            else
            {

                for (int l = 0; l < LoopCount; l++)
                {
                    {
                        for (int i = 0; i < pointGroup.PointCount; i++)
                        {

                            Point2d line = pointGroup.Point2d(i);
                            if (line == null)
                            {
                                continue;
                            }
                            if (PenIndex >= 0)
                            {
                                if (PenIndex != line.Pen)
                                {
                                    continue;
                                }
                            }

                            double[,] pts = new double[line.Points.Length, 2];
                            for (int j = 0; j < line.Points.Length; j++)

                            {
                                pts[j, 0] = (line.Points)[j].X + dOffsetX;
                                pts[j, 1] = (line.Points)[j].Y + dOffsetY;

                            }
                            if (JczEz3Base.Ez3Kernel.E3_MarkerPointsToList(m_idMarker, line.Type, line.Pen, line.Points.Length, nFlag, pts) != JczEz3Base.Ez3Kernel.E3_ERR.E3_ERR_NOERROR)
                            {
                                JczEz3Base.Ez3Kernel.E3_MarkerListEnd(m_idMarker);

                                return false;
                            }


                            if (ProCoolTime[line.Pen] > 0)
                            {
                                JczEz3Base.Ez3Kernel.E3_MarkerDelayUsToList(m_idMarker, 1000 * ProCoolTime[line.Pen]);
                            }
                        }
                    }




                }

            }



            JczTool.JLogFile.Log("E3_MarkerCurve ");
            if (JczEz3Base.Ez3Kernel.E3_MarkerWaitForFinish(m_idMarker) != JczEz3Base.Ez3Kernel.E3_ERR.E3_ERR_NOERROR)
            {
                JczEz3Base.Ez3Kernel.E3_MarkerListEnd(m_idMarker);
                return false;
            }
            JczEz3Base.Ez3Kernel.E3_MarkerListEnd(m_idMarker);
            return true;
        }
        /// <summary>
        /// Per-pen repeat version for point sets: passes run up to the largest MarkLoop, and a set
        /// is queued in a pass only while the pass index is below its pen's MarkLoop, as in the
        /// five-argument MarkCurveGroup. Every pen is included, and E3_MarkerListReady gets flag 0
        /// while nFlag goes to each point call.
        /// </summary>
        public bool MarkPointGroup(JczEntMgr EM, Point2dGroup pointGroup, double dOffsetX, double dOffsetY, int nFlag)
        {
            if (m_idMarker == 0)
            {
                JczTool.JLogFile.Log("MarkCurveGroup false ");
                return false;
            }
            LorroviaMarkPen MP = new LorroviaMarkPen();
            int[] MarkList = new int[256];
            int[] ProCoolTime = new int[256];
            double[] dEndAdd = new double[256];
            double[] dEndCompAdd = new double[256];
            bool[] bACCMode = new bool[256];
            double[] dFreq = new double[256];
            bool[] bSkyWrite = new bool[256];
            for (int pen = 0; pen < 256; pen++)
            {
                EM.GetMarkerPenParam(pen, true, ref MP);
                MarkList[pen] = MP.MarkLoop;
                ProCoolTime[pen] = MP.nProMode_CoolDelay;
                dFreq[pen] = MP.Freq;
                bSkyWrite[pen] = MP.bEnSkyWrite;
                bACCMode[pen] = !MP.bEnableACCMode;
                dEndAdd[pen] = MP.dAccDist;
                dEndCompAdd[pen] = MP.dEndComp;
            }

            if (JczEz3Base.Ez3Kernel.E3_MarkerListReady(m_idMarker, EM.ID, 0) != JczEz3Base.Ez3Kernel.E3_ERR.E3_ERR_NOERROR)
            {
                return false;
            }

            {
                // If every pen has MarkLoop 0 or less, no pass runs and only the wait and list end
                // follow.
                int nMaxMarkCount = MarkList.Max();

                for (int i = 0; i < nMaxMarkCount; i++)
                {
                    for (int j = 0; j < pointGroup.PointCount; j++)
                    {
                        Point2d line = pointGroup.Point2d(j);
                        if (line == null)
                        {
                            continue;
                        }

                        if (i >= MarkList[line.Pen])
                        {
                            continue;
                        }


                        double[,] pts = new double[line.Points.Length, 2];
                        for (int l = 0; l < line.Points.Length; l++)
                        {
                            pts[l, 0] = (line.Points)[l].X + dOffsetX;
                            pts[l, 1] = (line.Points)[l].Y + dOffsetY;

                        }
                        if (JczEz3Base.Ez3Kernel.E3_MarkerPointsToList(m_idMarker, line.Type, line.Pen, line.Points.Length, nFlag, pts) != JczEz3Base.Ez3Kernel.E3_ERR.E3_ERR_NOERROR)
                        {
                            JczEz3Base.Ez3Kernel.E3_MarkerListEnd(m_idMarker);

                            return false;
                        }
                        if (ProCoolTime[line.Pen] > 0)
                        {
                            JczEz3Base.Ez3Kernel.E3_MarkerDelayUsToList(m_idMarker, 1000 * ProCoolTime[line.Pen]);
                        }
                    }
                }

            }

            if (JczEz3Base.Ez3Kernel.E3_MarkerWaitForFinish(m_idMarker) != JczEz3Base.Ez3Kernel.E3_ERR.E3_ERR_NOERROR)
            {
                JczEz3Base.Ez3Kernel.E3_MarkerListEnd(m_idMarker);
                return false;
            }
            JczEz3Base.Ez3Kernel.E3_MarkerListEnd(m_idMarker);
            return true;
        }

        /// <summary>
        /// Places one kernel entity, idSpiral, at every point of every set: for each point a
        /// translation matrix to point plus offset is passed with the entity ID to
        /// E3_MarkerMarkEntToList. Pens play no part here, and nFlag is not passed to the kernel.
        /// </summary>
        public bool MarkSpiralGroup(JczEntMgr EM, Point2dGroup pointGroup, JczEz3Base.Ez3Kernel.E3_ID idSpiral, double dOffsetX, double dOffsetY, int nFlag, bool bRandomMode)
        {
            if (m_idMarker == 0)
            {
                JczTool.JLogFile.Log("MarkCurveGroup false ");
                return false;
            }
            if (JczEz3Base.Ez3Kernel.E3_MarkerListReady(m_idMarker, EM.ID, 0) != JczEz3Base.Ez3Kernel.E3_ERR.E3_ERR_NOERROR)
            {
                return false;
            }



            int[] idArray = new int[pointGroup.PointCount];
            for (int i = 0; i < idArray.Length; i++)
            {
                idArray[i] = i;
            }

            if (bRandomMode)
            {
                // Sorting by fresh GUIDs gives a random order of the sets; the points inside each
                // set are shuffled the same way below. With bRandomMode false both orders stay as
                // stored.
                idArray = idArray.OrderBy(x => Guid.NewGuid()).ToArray();

            }

            for (int i = 0; i < pointGroup.PointCount; i++)
            {
                int id = idArray[i];

                Point2d line = pointGroup.Point2d(id);
                if (line == null)
                {
                    continue;
                }



                //spiral
                int[] idArray2 = new int[line.Points.Length];
                for (int k = 0; k < idArray2.Length; k++)
                {
                    idArray2[k] = k;
                }

                if (bRandomMode)
                {
                    idArray2 = idArray2.OrderBy(x => Guid.NewGuid()).ToArray();

                }

                for (int j = 0; j < line.Points.Length; j++)
                {
                    int id2 = idArray2[j];
                    // Matrix2d.Move builds a pure translation to the point plus the offset, so the
                    // entity keeps its own size and angle.
                    double[] matrixMove = JczMath.Matrix2d.Move((dOffsetX + line.Points[id2].X), (dOffsetY + line.Points[id2].Y)).Values;
                    if (JczEz3Base.Ez3Kernel.E3_MarkerMarkEntToList(m_idMarker, (ulong)idSpiral, matrixMove) != JczEz3Base.Ez3Kernel.E3_ERR.E3_ERR_NOERROR)
                    {
                        JczEz3Base.Ez3Kernel.E3_MarkerListEnd(m_idMarker);

                        return false;
                    }
                }
            }

            if (JczEz3Base.Ez3Kernel.E3_MarkerWaitForFinish(m_idMarker) != JczEz3Base.Ez3Kernel.E3_ERR.E3_ERR_NOERROR)
            {
                JczEz3Base.Ez3Kernel.E3_MarkerListEnd(m_idMarker);
                return false;
            }
            JczEz3Base.Ez3Kernel.E3_MarkerListEnd(m_idMarker);
            return true;
        }
        /// <summary>
        /// Same as MarkSpiralGroup, but the entity comes from idSpiral[line.Pen], so the array
        /// needs an entry for every pen the sets use.
        /// </summary>
        public bool MarkSpiralGroup2(JczEntMgr EM, Point2dGroup pointGroup, JczEz3Base.Ez3Kernel.E3_ID[] idSpiral, double dOffsetX, double dOffsetY, int nFlag, bool bRandomMode)
        {
            if (m_idMarker == 0)
            {
                JczTool.JLogFile.Log("MarkCurveGroup false ");
                return false;
            }
            if (JczEz3Base.Ez3Kernel.E3_MarkerListReady(m_idMarker, EM.ID, 0) != JczEz3Base.Ez3Kernel.E3_ERR.E3_ERR_NOERROR)
            {
                return false;
            }

            int[] idArray = new int[pointGroup.PointCount];
            for (int i = 0; i < idArray.Length; i++)
            {
                idArray[i] = i;
            }

            if (bRandomMode)
            {
                idArray = idArray.OrderBy(x => Guid.NewGuid()).ToArray();

            }

            for (int i = 0; i < pointGroup.PointCount; i++)
            {
                int id = idArray[i];

                Point2d line = pointGroup.Point2d(id);
                if (line == null)
                {
                    continue;
                }


                //spiral
                int[] idArray2 = new int[line.Points.Length];
                for (int k = 0; k < idArray2.Length; k++)
                {
                    idArray2[k] = k;
                }

                if (bRandomMode)
                {
                    idArray2 = idArray2.OrderBy(x => Guid.NewGuid()).ToArray();

                }

                for (int j = 0; j < line.Points.Length; j++)
                {
                    int id2 = idArray2[j];
                    double[] matrixMove = JczMath.Matrix2d.Move((dOffsetX + line.Points[id2].X), (dOffsetY + line.Points[id2].Y)).Values;
                    // The E3_ID is cast to ulong for E3_MarkerMarkEntToList, as in
                    // MarkSpiralGroup.
                    if (JczEz3Base.Ez3Kernel.E3_MarkerMarkEntToList(m_idMarker, (ulong)idSpiral[line.Pen], matrixMove) != JczEz3Base.Ez3Kernel.E3_ERR.E3_ERR_NOERROR)
                    {
                        JczEz3Base.Ez3Kernel.E3_MarkerListEnd(m_idMarker);

                        return false;
                    }
                }
            }

            if (JczEz3Base.Ez3Kernel.E3_MarkerWaitForFinish(m_idMarker) != JczEz3Base.Ez3Kernel.E3_ERR.E3_ERR_NOERROR)
            {
                JczEz3Base.Ez3Kernel.E3_MarkerListEnd(m_idMarker);
                return false;
            }
            JczEz3Base.Ez3Kernel.E3_MarkerListEnd(m_idMarker);
            return true;
        }
        /// <summary>
        /// Like MarkSpiralGroup2, but each pen maps to an array of curve groups instead of a kernel
        /// entity; the curves are shifted onto every point and queued as polylines. MarkLoop is
        /// read for all 256 pens first to decide how often each group repeats.
        /// </summary>
        public bool MarkSpiralGroup3(JczEntMgr EM, Point2dGroup pointGroup, Curve2dGroup[][] idSpiral, double dOffsetX, double dOffsetY, int nFlag, bool bRandomMode)
        {
            if (m_idMarker == 0)
            {
                JczTool.JLogFile.Log("MarkSpiralGroup3 false,MarkerID->Invalid ");
                return false;
            }

            LorroviaMarkPen MP = new LorroviaMarkPen();
            int[] MarkList = new int[256];
            for (int pen = 0; pen < 256; pen++)
            {
                EM.GetMarkerPenParam(pen, true, ref MP);
                MarkList[pen] = MP.MarkLoop;
            }

            if (JczEz3Base.Ez3Kernel.E3_MarkerListReady(m_idMarker, EM.ID, 0) != JczEz3Base.Ez3Kernel.E3_ERR.E3_ERR_NOERROR)
            {
                return false;
            }


            int[] idArray = new int[pointGroup.PointCount];
            for (int i = 0; i < idArray.Length; i++)
            {
                idArray[i] = i;
            }

            if (bRandomMode)
            {
                idArray = idArray.OrderBy(x => Guid.NewGuid()).ToArray();

            }

            for (int i = 0; i < pointGroup.PointCount; i++)
            {
                int id = idArray[i];

                Point2d line = pointGroup.Point2d(id);
                if (line == null)
                {
                    continue;
                }

                //spiral
                int[] idArray2 = new int[line.Points.Length];
                for (int k = 0; k < idArray2.Length; k++)
                {
                    idArray2[k] = k;
                }

                if (bRandomMode)
                {
                    idArray2 = idArray2.OrderBy(x => Guid.NewGuid()).ToArray();

                }

                for (int j = 0; j < line.Points.Length; j++)
                {
                    int id2 = idArray2[j];
                    double[] matrixMove = JczMath.Matrix2d.Move((dOffsetX + line.Points[id2].X), (dOffsetY + line.Points[id2].Y)).Values;
                    Curve2dGroup[] cg = idSpiral[line.Pen];
                    for (int l = 0; l < cg.Length; l++)
                    {
                        Curve2dGroup curveGp = cg[l];
                        // The repeat count is looked up by the group's position l, so the l-th
                        // group follows pen l's MarkLoop. Example: MarkLoop 2 for pen 0 and 1 for
                        // pen 1 queue group 0 twice and group 1 once at each point.
                        for (int n = 0; n < MarkList[l]; n++)
                        {
                            for (int m = 0; m < curveGp.CurveCount; m++)
                            {
                                Curve2d curve = curveGp.Curve(m);
                                double[,] special_pts = new double[curve.Points.Length, 2];
                                for (int starIndex = 0; starIndex < (curve.Points).Length; starIndex++)
                                {
                                    // matrixMove (the point plus the offset) moves the curves there.
                                    special_pts[starIndex, 0] = (curve.Points)[starIndex].X + matrixMove[4];
                                    special_pts[starIndex, 1] = (curve.Points)[starIndex].Y + matrixMove[5];
                                }
                                if (JczEz3Base.Ez3Kernel.E3_MarkerCurveToList(m_idMarker, curve.Type, curve.Pen, curve.Points.Length, nFlag, special_pts) != JczEz3Base.Ez3Kernel.E3_ERR.E3_ERR_NOERROR)
                                {
                                    JczEz3Base.Ez3Kernel.E3_MarkerListEnd(m_idMarker);

                                    return false;
                                }
                            }
                        }
                    }

                }

            }

            if (JczEz3Base.Ez3Kernel.E3_MarkerWaitForFinish(m_idMarker) != JczEz3Base.Ez3Kernel.E3_ERR.E3_ERR_NOERROR)
            {
                JczEz3Base.Ez3Kernel.E3_MarkerListEnd(m_idMarker);
                return false;
            }
            JczEz3Base.Ez3Kernel.E3_MarkerListEnd(m_idMarker);
            return true;
        }
        /// <summary>
        /// For a closed path (first and last points within 0.001) it adds a lead-in made of the
        /// last StartOffset length of the path before the start and a run-out made of the first
        /// EndOffset length after the end, so both ends are traced twice. Open paths and paths
        /// under 3 points come back unchanged and with true.
        /// </summary>
        bool RoundLineAutoOffset2(JczMath.Pt2d[] ptBufBase, double StartOffset, double EndOffset, ref JczMath.Pt2d[] ptBufResult, ref string strErr)
        {
            bool bRet = true;
            try
            {
                int nPtNum = ptBufBase.Length;
                if (nPtNum < 3)
                {
                    ptBufResult = ptBufBase;
                    return true;
                }
                if (Math.Abs(ptBufBase[0].Dist(ptBufBase[nPtNum - 1])) > 0.001)
                {
                    ptBufResult = ptBufBase;
                    return true;
                }
                //先修改起点 
                List<JczMath.Pt2d> ptResultListStart = new List<JczMath.Pt2d>();
                List<JczMath.Pt2d> ptResultListEnd = new List<JczMath.Pt2d>();
                double dSumLineLenEnd = 0;
                double dSumLineLenStart = 0;
                bool bStartOver = false;
                bool bEndOver = false;
                // Each step walks one more segment, backwards from the end for the start part and
                // forwards from the start for the end part, adding the far point while the summed
                // length stays under the offset and an interpolated point at the exact offset once
                // it would pass it. Example: square (0,0),(10,0),(10,10),(0,10),(0,0) with
                // StartOffset 5 and EndOffset 15 gives start part (0,5) and end part
                // (10,0),(10,5).
                for (int i = 0; i < nPtNum; i++)
                {

                    if (!bStartOver && StartOffset > 0)
                    {

                        // When an offset is longer than the whole path, the walk reaches index -1,
                        // or nPtNum for the end part, and the catch below returns false with
                        // strErr set.
                        int curP = nPtNum - 2 - i;
                        int curNum = nPtNum - 1 - i;
                        JczMath.Pt2d curPt = ptBufBase[curNum];
                        JczMath.Pt2d LastPt = ptBufBase[curP];
                        double dLen = LastPt.Dist(curPt);
                        double dLenSum = dLen + dSumLineLenStart;
                        if (dLenSum < StartOffset)
                        {
                            ptResultListStart.Add(LastPt);
                            dSumLineLenStart = dSumLineLenStart + dLen;

                        }
                        else if (dLenSum == StartOffset)
                        {
                            ptResultListStart.Add(LastPt);
                            dSumLineLenStart = dSumLineLenStart + dLen;
                            bStartOver = true;

                        }
                        else
                        {
                            double dDistCur = StartOffset - dSumLineLenStart;
                            JczMath.Pt2d dNormalVect = LastPt - curPt;
                            dNormalVect.Normalize();
                            dNormalVect = dNormalVect * dDistCur;
                            JczMath.Pt2d dRet = curPt + dNormalVect;
                            ptResultListStart.Add(dRet);
                            bStartOver = true;

                        }

                    }
                    if (!bEndOver && EndOffset > 0)
                    {
                        int curP = i + 1;
                        int curNum = i;
                        JczMath.Pt2d curPt = ptBufBase[curNum];
                        JczMath.Pt2d LastPt = ptBufBase[curP];
                        double dLen = LastPt.Dist(curPt);
                        double dLenSum = dLen + dSumLineLenEnd;
                        if (dLenSum < EndOffset)
                        {
                            ptResultListEnd.Add(LastPt);
                            dSumLineLenEnd = dSumLineLenEnd + dLen;
                        }
                        else if (dLenSum == EndOffset)
                        {
                            ptResultListEnd.Add(LastPt);
                            dSumLineLenEnd = dSumLineLenEnd + dLen;
                            bEndOver = true;

                        }
                        else
                        {
                            double dDistCur = EndOffset - dSumLineLenEnd;
                            JczMath.Pt2d dNormalVect = LastPt - curPt;
                            dNormalVect.Normalize();
                            dNormalVect = dNormalVect * dDistCur;
                            JczMath.Pt2d dRet = curPt + dNormalVect;
                            ptResultListEnd.Add(dRet);
                            bEndOver = true;

                        }

                    }

                    if (bStartOver & bEndOver)
                    {
                        break;
                    }

                }
                List<JczMath.Pt2d> result = new List<JczMath.Pt2d>();
                // The start part was collected from the end backwards, so it is reversed before
                // going in front. For the square example the result is
                // (0,5),(0,0),(10,0),(10,10),(0,10),(0,0),(10,0),(10,5).
                if (StartOffset > 0)
                {
                    ptResultListStart.Reverse();
                    result.AddRange(ptResultListStart);
                }
                result.AddRange(ptBufBase);
                if (EndOffset > 0)
                {
                    result.AddRange(ptResultListEnd);
                }
                ptBufResult = result.ToArray();

                return bRet;
            }
            catch (Exception e)
            {
                strErr = "RoundLineAutoOffset->Fail,EX:" + e.ToString();
                return false;
            }
        }

        /// <summary>
        /// Moves the first point StartOffset further out along the first segment and the last point
        /// EndOffset further out along the last segment; every other point stays. Negative offsets
        /// pull the ends inwards. Fewer than 2 points fail with strErr set.
        /// </summary>
        bool RoundLineAutoOffset(JczMath.Pt2d[] ptBufBase, double StartOffset, double EndOffset, ref JczMath.Pt2d[] ptBufResult, ref string strErr)
        {
            bool bRet = true;
            try
            {
                int nPtNum = ptBufBase.Length;
                if (nPtNum < 2)
                {
                    strErr = "LineStartEndOffset->Fail,Only One Point";
                    return false;
                }



                double dLenStart = ptBufBase[0].Dist(ptBufBase[1]);
                double dLenEnd = ptBufBase[nPtNum - 1].Dist(ptBufBase[nPtNum - 2]);

                JczMath.Pt2d dNormalVectS = ptBufBase[0] - ptBufBase[1];
                dNormalVectS.Normalize();
                // The new start is P1 plus the unit vector towards P0 scaled to the segment length
                // plus the offset. Example: P0 (0,0), P1 (10,0) and StartOffset 2 give direction
                // (-1,0) scaled to 12, so the start becomes (-2,0).
                dNormalVectS = dNormalVectS * (dLenStart + StartOffset);
                JczMath.Pt2d dRetS = ptBufBase[1] + dNormalVectS;

                JczMath.Pt2d dNormalVectE = ptBufBase[nPtNum - 1] - ptBufBase[nPtNum - 2];
                dNormalVectE.Normalize();
                dNormalVectE = dNormalVectE * (dLenEnd + EndOffset);
                JczMath.Pt2d dRetE = ptBufBase[nPtNum - 2] + dNormalVectE;

                // The result is a copy of the array, so callers can pass the same variable as
                // input and as ref output without the input changing under them.
                ptBufResult = (JczMath.Pt2d[])ptBufBase.Clone();
                ptBufResult[0] = dRetS;
                ptBufResult[nPtNum - 1] = dRetE;



                return bRet;
            }
            catch (Exception e)
            {
                strErr = "LineStartEndOffset->Fail,EX:" + e.ToString();
                return false;
            }
        }
        /// <summary>
        /// Splits a polyline into runs by segment length: segments longer than
        /// MarkDataSoftCircleLimitLineDis form line runs (type 0), the rest arc runs (type 1). Each
        /// arc run with at least 3 points becomes a fitted-circle entry [centre, start, (sweep in
        /// degrees, radius)]; shorter arc runs are folded into line runs. Neighbouring runs share
        /// their joining point, and the ref outputs are written only on success.
        /// </summary>
        bool SoftCircleModeLineAndCircleGroup(JczMath.Pt2d[] ptBufBase, ref int[] nTypeDataList, ref JczMath.Pt2d[][] ptDataList, ref string strErr)
        {
            bool bRet = true;
            try
            {
                if (ptBufBase.Length < 2)
                {
                    strErr = "SoftCircleModeLineAndCircleGroup->Fail,Only One Point";
                    return false;
                }
                List<JczMath.Pt2d[]> ptBufList = new List<JczMath.Pt2d[]>();
                List<int> nTypeBufList = new List<int>();



                JczMath.Pt2d ptLast = ptBufBase[0];
                int nTypeTemp = 0;
                List<JczMath.Pt2d> bufListTemp = new List<JczMath.Pt2d>();
                // Example: points A, B, C, D with AB long and BC, CD short give the line run [A,B]
                // and the arc run [B,C,D]; at B the type changes, so B closes the first run and
                // opens the second.
                for (int i = 1; i < ptBufBase.Length; i++)
                {
                    //分类别分段
                    if (ptLast.Dist(ptBufBase[i]) > MarkDataSoftCircleLimitLineDis)
                    {
                        // The first segment only sets the type of the first run and puts the first
                        // point into it.
                        if (i == 1)
                        {

                            nTypeTemp = 0;
                            bufListTemp.Add(ptLast);
                        }
                        else if (nTypeTemp == 0)
                        {
                            bufListTemp.Add(ptLast);

                        }
                        else
                        {

                            bufListTemp.Add(ptLast);
                            ptBufList.Add(bufListTemp.ToArray());
                            nTypeBufList.Add(nTypeTemp);
                            bufListTemp = new List<JczMath.Pt2d>();
                            bufListTemp.Add(ptLast);
                            nTypeTemp = 0;
                        }
                    }
                    else
                    {
                        if (i == 1)
                        {

                            nTypeTemp = 1;
                            bufListTemp.Add(ptLast);
                        }
                        else if (nTypeTemp == 1)
                        {
                            bufListTemp.Add(ptLast);

                        }
                        else
                        {

                            bufListTemp.Add(ptLast);
                            ptBufList.Add(bufListTemp.ToArray());
                            nTypeBufList.Add(nTypeTemp);
                            bufListTemp = new List<JczMath.Pt2d>();
                            bufListTemp.Add(ptLast);
                            nTypeTemp = 1;
                        }
                    }
                    ptLast = ptBufBase[i];
                }
                // The last point closes the run still open when the loop ends, so every run has at
                // least two points.
                bufListTemp.Add(ptLast);
                ptBufList.Add(bufListTemp.ToArray());
                nTypeBufList.Add(nTypeTemp);



                for (int i = 0; i < nTypeBufList.Count; i++)
                {
                    if (nTypeBufList[i] == 1)
                    {
                        JczMath.Pt2d[] ptArrayTemp = ptBufList[i];
                        // An arc run with fewer than 3 points cannot be fitted. It is merged with
                        // its neighbours into one line run; at the path's start or end it gives
                        // its own outer point. The loop goes on with the run after the merged one.
                        if (ptArrayTemp.Length < 3)
                        {
                            // Example: runs line [A,B], arc [B,C] and line [C,D] become the single
                            // line run [A,B,C,D]; an arc [A,B] at the start followed by line
                            // [B,C,D] becomes [A,B,C,D] as well.
                            List<JczMath.Pt2d> pts = new List<JczMath.Pt2d>();
                            int nStart = i;
                            int nRemoveCount = 1;
                            if (i != 0)
                            {
                                nStart = i - 1;
                                nRemoveCount++;
                                pts.AddRange(ptBufList[i - 1]);
                            }
                            else
                                pts.Add(ptArrayTemp[0]);
                            if (i != nTypeBufList.Count - 1)
                            {
                                nRemoveCount++;
                                pts.AddRange(ptBufList[i + 1]);
                            }
                            else
                                pts.Add(ptArrayTemp[ptArrayTemp.Length - 1]);
                            ptBufList.RemoveRange(nStart, nRemoveCount);
                            nTypeBufList.RemoveRange(nStart, nRemoveCount);

                            ptBufList.Insert(nStart, pts.ToArray());
                            nTypeBufList.Insert(nStart, 0);
                            i = nStart;
                        }
                        else
                        {



                            JczMath.Pt2d CirCen = new JczMath.Pt2d();

                            double CirR = 0;
                            // A failed circle fit fails the whole split, and each caller then ends
                            // the list and returns false.
                            if (!JczMath.JMath.CircleFit(ptArrayTemp, ref CirCen, ref CirR))
                            {
                                strErr = "SoftCircleModeLineAndCircleGroup->Fail,BuildCirle->Fail";
                                return false;
                            }
                            // The sweep, in degrees, is the sum of the angle steps between
                            // consecutive points, each wrapped into -180..180, so its sign gives
                            // the direction and a whole circle gives 360. Example: start angle 0
                            // and end angle pi/2 give 90.
                            double dir = 0;
                            // Example of the wrap: an angle step from 170 to -170 degrees is -340
                            // raw, which IEEERemainder turns into +20, so crossing the angle seam
                            // does not flip the sweep.
                            for (int k = 1; k < ptArrayTemp.Length; k++)
                                dir += Math.IEEERemainder(ptArrayTemp[k].GetAngle(CirCen) - ptArrayTemp[k - 1].GetAngle(CirCen), Math.PI * 2) / Math.PI * 180;

                            // The radius goes into the Y of the third entry; the marking code in
                            // this class reads only its X, the sweep.
                            ptBufList[i] = new JczMath.Pt2d[] { CirCen, ptArrayTemp[0], new JczMath.Pt2d(dir, CirR) };
                        }
                    }

                }
                ptDataList = ptBufList.ToArray();

                nTypeDataList = nTypeBufList.ToArray();

                return bRet;
            }
            catch (Exception e)
            {
                strErr = "SoftCircleModeLineAndCircleGroup->Fail,EX:" + e.ToString();
                return false;
            }
        }
        string[] m_strListSelectEntNames;
        public string[] SELECTENTS
        {
            get
            {
                return this.m_strListSelectEntNames;
            }
            set
            {
                this.m_strListSelectEntNames = value;
            }
        }
        /// <summary>
        /// Reads the 16-bit input port once and expands it into 16 bools, bit i into element i.
        /// Example: a port value of 0x0005 sets elements 0 and 2. There is no 0-handle check; usVal
        /// starts at 0, so all are false unless the kernel writes a value.
        /// </summary>
        public bool[] GetInHighList()
        {
            ushort usVal = 0;

            JczEz3Base.Ez3Kernel.E3_MarkerReadPort(m_idMarker, ref usVal);
            bool[] val16 = new bool[16];

            for (int i = 0; i < 16; i++)
            {
                int nMask = 0x1;
                nMask = nMask << i;
                val16[i] = ((usVal & nMask) == 0) ? false : true;
            }
            return val16;
        }
        /// <summary>
        /// True when every input whose bit is set in nHigh reads high and every input whose bit is
        /// set in nLow reads low; inputs in neither mask are ignored, and a bit set in both masks
        /// always fails. Example: nHigh 0x3 and nLow 0x4 require inputs 0 and 1 high and input 2
        /// low.
        /// </summary>
        public bool CheckInputLockOK(int nHigh, int nLow)
        {
            bool[] val16 = GetInHighList();
            for (int i = 0; i < 16; i++)
            {
                int nMask = 0x1;
                nMask = nMask << i;
                if ((nHigh & nMask) != 0)
                {
                    if (!val16[i])
                    {
                        return false;
                    }

                }
                if ((nLow & nMask) != 0)
                {
                    if (val16[i])
                    {
                        return false;
                    }
                }
            }



            return true;
        }
        /// <summary>
        /// Active state of the start input seen by the previous GetStartIn call; starting false
        /// means an input already active on the first call counts as an edge.
        /// </summary>
        bool LastStartInAsSet = false;
        /// <summary>
        /// Reports a rising edge of the configured start input: true only on the call where it
        /// turns active after being inactive on the previous call. MarkStartPortLowValid makes a
        /// low level count as active. Example: active states false, true, true, false, true over
        /// five calls return false, true, false, false, true. A port outside 0 to 15 returns false
        /// without changing the stored state.
        /// </summary>
        public bool GetStartIn()
        {
            int PortID = m_cfgMarker.MarkStartPort;
            if (PortID < 0 || PortID > 15)
            {
                return false;
            }
            bool LowValid = m_cfgMarker.MarkStartPortLowValid;
            bool[] inList = GetInHighList();
            bool bHigh = inList[PortID];
            bool InState = (bHigh && !LowValid) || (!bHigh && LowValid);
            if (!LastStartInAsSet && InState)
            {
                LastStartInAsSet = InState;
                return true;
            }
            else
            {
                LastStartInAsSet = InState;
                return false;
            }

        }
        /// <summary>
        /// Per-input active states from the previous GetSetInputIn call; null until the first call.
        /// </summary>
        bool[] LastInputAsSetState = null;
        /// <summary>
        /// Edge detection for all 16 inputs at once: element i is true when input i is active now
        /// and was not on the previous call, with LowValid[i] choosing low as the active level. The
        /// first call, or ResetMode true, seeds the stored states with !LowValid[i], so an already
        /// active active-high input gives no edge while an already active active-low one does.
        /// LowValid needs at least 16 entries.
        /// </summary>
        public bool[] GetSetInputIn(bool[] LowValid, bool ResetMode)
        {
            if (LastInputAsSetState == null)
            {
                ResetMode = true;
            }
            if (ResetMode)
            {
                LastInputAsSetState = new bool[16];
                for (int i = 0; i < 16; i++)
                {
                    LastInputAsSetState[i] = !LowValid[i];
                }
            }
            bool[] ret = new bool[16];
            bool[] inList = GetInHighList();
            for (int i = 0; i < 16; i++)
            {
                bool bHigh = inList[i];
                bool InState = (bHigh && !LowValid[i]) || (!bHigh && LowValid[i]);
                if (!LastInputAsSetState[i] && InState)
                {
                    ret[i] = true;
                }
                LastInputAsSetState[i] = InState;
            }
            return ret;
        }
        /// <summary>
        /// Expands the output word from E3_MarkerGetWritePort bit by bit, exactly as GetInHighList
        /// does for inputs.
        /// </summary>
        public bool[] GetOutHighList()
        {
            ushort usVal = 0;

            JczEz3Base.Ez3Kernel.E3_MarkerGetWritePort(m_idMarker, ref usVal);
            bool[] val16 = new bool[16];

            for (int i = 0; i < 16; i++)
            {
                int nMask = 0x1;
                nMask = nMask << i;
                val16[i] = ((usVal & nMask) == 0) ? false : true;
            }
            return val16;
        }
        /// <summary>
        /// Changes one output bit by reading the output word, setting or clearing the bit and
        /// writing the word back, so other outputs keep their levels. With PulseWidth above 0 the
        /// calling thread sleeps that many milliseconds and then writes the opposite level.
        /// Example: port 3, high, 50 gives mask 0x0008: bit 3 set, 50 ms wait, bit 3 cleared. Ports
        /// outside 0 to 15 do nothing.
        /// </summary>
        public void SetOutPort(int PortIndex, bool IsHigh, int PulseWidth)
        {
            if (PortIndex < 0 || PortIndex >= 16)
            {
                return;
            }
            ushort nMask = 1;
            if (PortIndex > 0)
            {
                nMask = (ushort)(nMask << PortIndex);
            }
            ushort usVal = 0;
            JczEz3Base.Ez3Kernel.E3_MarkerGetWritePort(m_idMarker, ref usVal);
            if (IsHigh)
            {
                usVal |= nMask;
            }
            else
            {
                usVal &= (ushort)~nMask;
            }
            JczEz3Base.Ez3Kernel.E3_MarkerWritePort(m_idMarker, usVal);
            if (PulseWidth > 0)
            {
                System.Threading.Thread.Sleep(PulseWidth);
                if (IsHigh)
                {
                    usVal &= (ushort)~nMask;
                }
                else
                {
                    usVal |= nMask;
                }
                JczEz3Base.Ez3Kernel.E3_MarkerWritePort(m_idMarker, usVal);
            }
        }
        /// <summary>
        /// An OutPort of 0 or more drives that output as a steady level, and one of 16 or more is
        /// then dropped by SetOutPort's range check. A negative OutPort uses the kernel red-light
        /// switch, but only with mark type 0; otherwise nothing happens. Exceptions from the switch
        /// are logged and not passed on.
        /// </summary>
        public void SetRedLightPortOut(bool On, int OutPort)
        {
            if (OutPort > -1)
            {
                SetOutPort(OutPort, On, 0);
            }
            else
            {
                if (m_nMarkType == 0)
                {
                    try
                    {
                        Ez3Kernel.E3_MarkerSwitchRedLight(m_idMarker, On);
                    }
                    catch (Exception e)
                    {
                        JLogFile.Log("SetRedLightPortOut->Fail,EX->" + e.ToString());

                    }
                }
            }

        }
        /// <summary>
        /// The axis methods each wrap one kernel call, return true for E3_ERR_NOERROR and otherwise
        /// put the method name and the error code into strErr; none of them checks for a 0 handle.
        /// </summary>
        public bool StopAxis(int AxisIndex, ref string strErr)
        {
            E3_ERR e3Err = Ez3Kernel.E3_AxisStopMoving(m_idMarker, AxisIndex);
            if (e3Err == E3_ERR.E3_ERR_NOERROR)
            {
                return true;
            }
            else
            {
                strErr = "StopAxis->Fail,Err->" + e3Err.ToString();
                return false;
            }
        }
        /// <summary>
        /// HaveHome and FinishHome are filled by E3_IsAxisHaveHome; on failure they may keep the
        /// caller's values.
        /// </summary>
        public bool GetAxisHomeState(int AxisIndex, ref bool HaveHome, ref bool FinishHome, ref string strErr)
        {
            E3_ERR e3Err = Ez3Kernel.E3_IsAxisHaveHome(m_idMarker, AxisIndex, ref HaveHome, ref FinishHome);
            if (e3Err == E3_ERR.E3_ERR_NOERROR)
            {
                return true;
            }
            else
            {
                strErr = "IsAxisHaveHome->Fail,Err->" + e3Err.ToString();
                return false;
            }
        }
        public bool ReSetAxis(ref string strErr)
        {
            E3_ERR e3Err = Ez3Kernel.E3_InitAllAxis(m_idMarker);
            if (e3Err == E3_ERR.E3_ERR_NOERROR)
            {
                return true;
            }
            else
            {
                strErr = "ReSetAxis->Fail,Err->" + e3Err.ToString();
                return false;
            }
        }
        /// <summary>
        /// AxisMaxSpeed comes before AxisMinSpeed in this method's parameters, but
        /// E3_SetAxisSpeedParam receives the minimum first, then the maximum, then the acceleration
        /// time.
        /// </summary>
        public bool SetAxisMoveParam(int AxisIndex, double AxisMaxSpeed, double AxisMinSpeed, double AxisAccTime, ref string strErr)
        {
            E3_ERR e3Err = Ez3Kernel.E3_SetAxisSpeedParam(m_idMarker, AxisIndex, AxisMinSpeed, AxisMaxSpeed, AxisAccTime);
            if (e3Err == E3_ERR.E3_ERR_NOERROR)
            {
                return true;
            }
            else
            {
                strErr = "SetAxisMoveParam->Fail,Err->" + e3Err.ToString();
                return false;
            }
        }
        /// <summary>
        /// Passes true as the last argument of E3_AxisMoveTo; AxisHome below passes true to
        /// E3_AxisHome in the same position.
        /// </summary>
        public bool AxisMove(int AxisIndex, double AxisMoveAimPos, ref string strErr)
        {
            E3_ERR e3Err = Ez3Kernel.E3_AxisMoveTo(m_idMarker, AxisIndex, AxisMoveAimPos, true);
            if (e3Err == E3_ERR.E3_ERR_NOERROR)
            {
                return true;
            }
            else
            {
                strErr = "AxisMove->Fail,Err->" + e3Err.ToString();
                return false;
            }
        }
        public bool AxisHome(int AxisIndex, ref string strErr)
        {
            E3_ERR e3Err = Ez3Kernel.E3_AxisHome(m_idMarker, AxisIndex, true);
            if (e3Err == E3_ERR.E3_ERR_NOERROR)
            {
                return true;
            }
            else
            {
                strErr = "AxisHome->Fail,Err->" + e3Err.ToString();
                return false;
            }
        }
        public bool GetAxisCoor(int AxisIndex, ref double AxisCoor, ref string strErr)
        {
            E3_ERR e3Err = Ez3Kernel.E3_GetAxisCoor(m_idMarker, AxisIndex, ref AxisCoor);
            if (e3Err == E3_ERR.E3_ERR_NOERROR)
            {
                return true;
            }
            else
            {
                strErr = "GetAxisCoor->Fail,Err->" + e3Err.ToString();
                return false;
            }
        }
    }
}
