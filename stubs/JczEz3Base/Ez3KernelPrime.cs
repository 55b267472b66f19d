// Plain stand-in for the marking kernel's entry points (JczEz3Base.Ez3Kernel / Ez3KernelPrime),
// written from LanveVio's calls: documents, entities, picking, layers, files, guide lines, fonts
// and pens over the in-memory model of Ez3Model.cs.
using System;
using System.Drawing;
using System.Text;
using JczMath;
using LanveVio;
using static JczEz3Base.Ez3Kernel;

namespace JczEz3Base
{
    public static partial class Ez3Kernel
    {
        // ---- documents and files
        public static E3_ID E3_CreateEntMgr(int nUnitType) { return (E3_ID)0; }
        public static E3_ERR E3_FreeEntMgr(E3_ID idEM) { return E3_ERR.E3_ERR_NOTIMPL; }
        public static E3_ERR E3_SaveEntMgrToFile(string strFile, E3_ID idEM, bool bOnlySelect, bool bPreImage, string strAuthor, string strTime, string strNotes) { return E3_ERR.E3_ERR_NOTIMPL; }
        public static E3_ERR E3_OpenFileToEntMgr(string strFile, E3_ID idEM, bool bAddMode, bool bUndo) { return E3_ERR.E3_ERR_NOTIMPL; }
        public static E3_ERR E3_ImportFileToEntMgr(string strFile, E3_ID idEM, bool bUndo, string strUndo) { return E3_ERR.E3_ERR_NOTIMPL; }

        // ---- creating entities
        public static E3_ERR E3_CreateLines(E3_ID idEM, int nPen, PT_2D[] ptList, int nPtCount, bool bPick, bool bUndo, string strUndo) { return E3_ERR.E3_ERR_NOTIMPL; }
        public static E3_ERR E3_CreateBeziers(E3_ID idEM, int nPen, PT_2D[] ptList, int nPtCount, bool bPick, bool bUndo, string strUndo) { return E3_ERR.E3_ERR_NOTIMPL; }
        public static E3_ERR E3_CreatePoints(E3_ID idEM, int nPen, PT_2D[] ptList, int nPtCount, bool bPick, bool bUndo, string strUndo) { return E3_ERR.E3_ERR_NOTIMPL; }
        public static E3_ERR E3_CreateRect(E3_ID idEM, int nPen, PT_2D pt1, PT_2D pt2, bool bPick, bool bUndo, string strUndo) { return E3_ERR.E3_ERR_NOTIMPL; }
        public static E3_ERR E3_CreateCircle(E3_ID idEM, int nPen, PT_2D ptCen, PT_2D ptOn, bool bPick, bool bUndo, string strUndo) { return E3_ERR.E3_ERR_NOTIMPL; }
        public static E3_ERR E3_CreateEllipse(E3_ID idEM, int nPen, PT_2D pt1, PT_2D pt2, bool bPick, bool bUndo, string strUndo) { return E3_ERR.E3_ERR_NOTIMPL; }
        public static E3_ERR E3_CreatePolygon(E3_ID idEM, int nPen, PT_2D pt1, PT_2D pt2, bool bPick, bool bUndo, string strUndo) { return E3_ERR.E3_ERR_NOTIMPL; }
        public static E3_ERR E3_CreateSpiral(E3_ID idEM, int nPen, PT_2D ptCen, PT_2D ptOut, bool bPick, bool bUndo, string strUndo) { return E3_ERR.E3_ERR_NOTIMPL; }
        public static E3_ERR E3_CreateBitmap(E3_ID idEM, int nPen, string strBmpFile, int nBmpAttrib, int nScanAttrib, PT_2D ptBase, bool bPick, bool bUndo, string strUndo) { return E3_ERR.E3_ERR_NOTIMPL; }
        public static E3_ERR E3_CreateControl(E3_ID idEM, int nPen, int nControlType, bool bPick, bool bUndo, string strUndo) { return E3_ERR.E3_ERR_NOTIMPL; }
        public static E3_ERR E3_CreateText(E3_ID idEM, int nPen, PT_2D ptBase, string str, int nFontId, double dTextHeight, double dTextWidthRatio,
            int nTextSpaceType, double dTextSpace, double dTextAngle, int nAlignType, double dNullCharWidthRatio, double dLineSpace,
            bool bVerText, bool bBold, bool bItalic, bool bEnableVarText, bool bPick, bool bUndo, string strUndo) { return E3_ERR.E3_ERR_NOTIMPL; }

        // ---- layers
        public static E3_ERR E3_GetLayerCount(E3_ID idEM, ref int nCount, ref int nCurLayerIndex) { return E3_ERR.E3_ERR_NOTIMPL; }
        public static E3_ERR E3_GetLayerId(E3_ID idEM, int nIndex, ref E3_ID idLayer) { return E3_ERR.E3_ERR_NOTIMPL; }
        public static E3_ERR E3_SetCurLayer(E3_ID idEM, int nIndex) { return E3_ERR.E3_ERR_NOTIMPL; }
        public static E3_ERR E3_GetCurLayerId(E3_ID idEM, ref E3_ID idLayer, ref int nCurLayerIndex) { return E3_ERR.E3_ERR_NOTIMPL; }
        public static E3_ERR E3_GetEntCountInLayer(E3_ID idLayer, ref int nCount) { return E3_ERR.E3_ERR_NOTIMPL; }
        public static E3_ERR E3_FindEntInLayerByIndex(E3_ID idLayer, int nIndex, ref E3_ID idEnt) { return E3_ERR.E3_ERR_NOTIMPL; }
        public static E3_ERR E3_FindEntInLayerByName(E3_ID idLayer, string strName, ref E3_ID idEnt) { return E3_ERR.E3_ERR_NOTIMPL; }
        public static E3_ERR E3_ClearLayerAllChild(E3_ID idLayer, bool bUpdateParentInfo) { return E3_ERR.E3_ERR_NOTIMPL; }
        public static E3_ERR E3_ChangeTextByName(E3_ID idLayer, string strName, string strText) { return E3_ERR.E3_ERR_NOTIMPL; }

        // ---- entities by id
        public static E3_ERR E3_GetEntityName(E3_ID idEnt, StringBuilder strName) { return E3_ERR.E3_ERR_NOTIMPL; }
        public static E3_ERR E3_SetEntityName(E3_ID idEnt, string strName) { return E3_ERR.E3_ERR_NOTIMPL; }
        public static E3_ERR E3_SetEntPen2(E3_ID idEnt, int nPen, int nFlag) { return E3_ERR.E3_ERR_NOTIMPL; }
        public static E3_ERR E3_GetEntityIO(E3_ID idEnt, ref ushort wIoHigh, ref ushort wIoLow) { return E3_ERR.E3_ERR_NOTIMPL; }
        public static E3_ERR E3_SetEntityIO(E3_ID idEM, E3_ID idEnt, ushort wIoHigh, ushort wIoLow, bool bUndo, string strUndo) { return E3_ERR.E3_ERR_NOTIMPL; }
        public static E3_ERR E3_GetEntBaseInfo(E3_ID idEnt, ref int nType, ref int nPen, StringBuilder strName, ref BOX_2D box, ref double dScale, ref double dAngle) { return E3_ERR.E3_ERR_NOTIMPL; }
        public static E3_ERR E3_GetEntParam(E3_ID idEnt, ref double dMinX, ref double dMinY, ref double dMaxX, ref double dMaxY, ref double dMinZ, ref double dMaxZ, ref int nType) { return E3_ERR.E3_ERR_NOTIMPL; }
        public static E3_ERR E3_GetEntityRange(E3_ID idEM, ref double dMinX, ref double dMinY, ref double dMaxX, ref double dMaxY, ref bool bIsEmpty) { return E3_ERR.E3_ERR_NOTIMPL; }
        public static E3_ERR E3_ChangeEntProp(E3_ID idEM, int nIndex, string strName, uint nStatus, bool bUndo, string strUndo) { return E3_ERR.E3_ERR_NOTIMPL; }

        // ---- fonts
        public static Ez3FontRecord[] E3_GetAllFontRecord() { return null; }

        // ---- pens
        /// <summary>A colour packed as 0x00BBGGRR.</summary>
        public static int RGB(Color clr) { return clr.R | (clr.G << 8) | (clr.B << 16); }

        public static E3_ERR E3_ParamLibSetPenFromName(E3_ID idEM, int nPen, string strName) { return E3_ERR.E3_ERR_NOTIMPL; }

        public static E3_ERR E3_GetPenParam(E3_ID idEM, int nPen, StringBuilder strName, ref int nColor, ref bool bDisableMark, ref bool bUseDefParam,
            ref int nMarkLoop, ref double dMarkSpeed, ref double dPowerRatio, ref double dCurrent, ref double dFreq, ref double dQPulseWidth,
            ref int nStartTC, ref int nLaserOffTC, ref int nEndTC, ref int nPolyTC,
            ref double dJumpSpeed, ref int nMinJumpDelayTCUs, ref int nMaxJumpDelayTCUs, ref double dJumpLengthLimit, ref double dPointTimeMs,
            ref bool bSpiContinueMode, ref int nSpiWave, ref int nYagMarkMode, ref bool bPulsePointMode, ref int nPulseNum, ref bool bEnableACCMode,
            ref double dEndComp, ref double dAccDist, ref double dBreakAngle, ref bool bWobbleMode, ref double dWobbleDiameter, ref double dWobbleDist) { return E3_ERR.E3_ERR_NOTIMPL; }

        public static E3_ERR E3_SetPenParam(E3_ID idEM, int nPen, string strName, int nColor, bool bDisableMark, bool bUseDefParam,
            int nMarkLoop, double dMarkSpeed, double dPowerRatio, double dCurrent, double dFreq, double dQPulseWidth,
            int nStartTC, int nLaserOffTC, int nEndTC, int nPolyTC,
            double dJumpSpeed, int nMinJumpDelayTCUs, int nMaxJumpDelayTCUs, double dJumpLengthLimit, double dPointTimeMs,
            bool bSpiContinueMode, int nSpiWave, int nYagMarkMode, bool bPulsePointMode, int nPulseNum, bool bEnableACCMode,
            double dEndComp, double dAccDist, double dBreakAngle, bool bWobbleMode, double dWobbleDiameter, double dWobbleDist) { return E3_ERR.E3_ERR_NOTIMPL; }

        public static E3_ERR E3_GetPenParamSkyWriting(E3_ID idEM, int nPen, ref bool bEnSkyWrite, ref int nMode, ref double dLimitAngle, ref int nPrev, ref int nPost, ref double dTimelag, ref int nLaserOnShift) { return E3_ERR.E3_ERR_NOTIMPL; }
        public static E3_ERR E3_SetPenParamSkyWriting(E3_ID idEM, int nPen, bool bEnSkyWrite, int nMode, double dLimitAngle, int nPrev, int nPost, double dTimelag, int nLaserOnShift) { return E3_ERR.E3_ERR_NOTIMPL; }
        public static E3_ERR E3_GetPenParamExt(E3_ID idEM, int nPen, ref double dFocusDelta, ref int nFocusCount, ref double dFocusOffSet) { return E3_ERR.E3_ERR_NOTIMPL; }
        public static E3_ERR E3_SetPenParamExt(E3_ID idEM, int nPen, double dFocusDelta, int nFocusCount, double dFocusOffSet) { return E3_ERR.E3_ERR_NOTIMPL; }
        public static E3_ERR E3_GetPenParamExt2(E3_ID idEM, int nPen, ref bool bEnSelfCurveTol, ref double dSelfCurveTol) { return E3_ERR.E3_ERR_NOTIMPL; }
        public static E3_ERR E3_SetPenParamExt2(E3_ID idEM, int nPen, bool bEnSelfCurveTol, double dSelfCurveTol) { return E3_ERR.E3_ERR_NOTIMPL; }
        public static E3_ERR E3_GetPenParamExt4(E3_ID idEM, int nPen, ref bool bOptimize, ref double dScanberBiDirOffset, ref double dAccDist, ref double dEndComp) { return E3_ERR.E3_ERR_NOTIMPL; }
        public static E3_ERR E3_SetPenParamExt4(E3_ID idEM, int nPen, bool bOptimize, double dScanberBiDirOffset, double dAccDist, double dEndComp) { return E3_ERR.E3_ERR_NOTIMPL; }
        public static E3_ERR E3_GetPenParamWobble(E3_ID idEM, int nPen, ref bool bWobbleMode, ref int nWobbleType, ref double dDiameter, ref double dDiameterB, ref double dDist) { return E3_ERR.E3_ERR_NOTIMPL; }
        public static E3_ERR E3_SetPenParamWobble(E3_ID idEM, int nPen, bool bWobbleMode, int nWobbleType, double dDiameter, double dDiameterB, double dDist) { return E3_ERR.E3_ERR_NOTIMPL; }
        public static E3_ERR E3_GetPenParamPowerRamp(E3_ID idEM, int nPen, ref bool bEnAcc, ref double dAccStartRatio, ref double dAccLen, ref bool bEnDec, ref double dDecStartRatio, ref double dDecLen) { return E3_ERR.E3_ERR_NOTIMPL; }
        public static E3_ERR E3_SetPenParamPowerRamp(E3_ID idEM, int nPen, bool bEnAcc, double dAccStartRatio, double dAccLen, bool bEnDec, double dDecStartRatio, double dDecLen) { return E3_ERR.E3_ERR_NOTIMPL; }
        public static E3_ERR E3_GetPenParamSpeedRamp(E3_ID idEM, int nPen, ref bool bEnAcc, ref double dAccStartRatio, ref double dAccLen, ref bool bEnDec, ref double dDecStartRatio, ref double dDecLen) { return E3_ERR.E3_ERR_NOTIMPL; }
        public static E3_ERR E3_SetPenParamSpeedRamp(E3_ID idEM, int nPen, bool bEnAcc, double dAccStartRatio, double dAccLen, bool bEnDec, double dDecStartRatio, double dDecLen) { return E3_ERR.E3_ERR_NOTIMPL; }
        public static E3_ERR E3_GetPenParamFreqRamp(E3_ID idEM, int nPen, ref bool bEnAcc, ref double dAccStartRatio, ref double dAccLen, ref bool bEnDec, ref double dDecStartRatio, ref double dDecLen) { return E3_ERR.E3_ERR_NOTIMPL; }
        public static E3_ERR E3_SetPenParamFreqRamp(E3_ID idEM, int nPen, bool bEnAcc, double dAccStartRatio, double dAccLen, bool bEnDec, double dDecStartRatio, double dDecLen) { return E3_ERR.E3_ERR_NOTIMPL; }
        public static E3_ERR E3_GetPenParamStep(E3_ID idEM, int nPen, ref bool bEnStepMode, ref double dMarkStep) { return E3_ERR.E3_ERR_NOTIMPL; }
        public static E3_ERR E3_SetPenParamStep(E3_ID idEM, int nPen, bool bEnStepMode, double dMarkStep) { return E3_ERR.E3_ERR_NOTIMPL; }
    }

    public static partial class Ez3KernelPrime
    {
        /// <summary>
        /// Maps a point through the kernel's std-to-real map with that id. LanveVio creates no
        /// such map, so an id the kernel never made leaves the point as it is.
        /// </summary>
        public static Pt2d E3_AffineTranStdToReal(E3_ID idAffineTran, Pt2d pt)
        {
            return pt;
        }

        public static PT_2D Pt2d_To_PT_2D(Pt2d pt) { return new PT_2D(pt.X, pt.Y); }

        public static PT_2D[] Pt2d_To_PT_2D(Pt2d[] ptList)
        {
            if (ptList == null)
                return null;
            PT_2D[] pts = new PT_2D[ptList.Length];
            for (int i = 0; i < pts.Length; i++)
                pts[i] = Pt2d_To_PT_2D(ptList[i]);
            return pts;
        }

        // ---- the current layer's entities in order
        public static E3_ERR E3_GetAllEntCount(E3_ID idEM, ref int nCount, ref double dMinX, ref double dMinY, ref double dMaxX, ref double dMaxY) { return E3_ERR.E3_ERR_NOTIMPL; }
        public static LorroviaEntListInfo[] E3_GetAllEntInfo(E3_ID idEM, int nCount) { return null; }
        public static E3_ERR E3_GetAllEntPickInfo(E3_ID idEM, int nCount, uint[] bufPick) { return E3_ERR.E3_ERR_NOTIMPL; }
        public static E3_ERR E3_UpdateCurLayerAllInfo(E3_ID idEM) { return E3_ERR.E3_ERR_NOTIMPL; }

        // ---- picking
        public static E3_ERR E3_GetPickParam(E3_ID idEM, ref int nCount, ref double dMinX, ref double dMinY, ref double dMaxX, ref double dMaxY,
            ref double dPosZ, ref double dHighLowLevel, ref double dPosA, ref double dFocalLevel, ref int nPenNo, ref E3_ID idFirst) { return E3_ERR.E3_ERR_NOTIMPL; }
        public static E3_ERR E3_PickByBox(E3_ID idEM, double x1, double y1, double x2, double y2, double dPickTol, bool bCtrlDown, bool bShiftDown) { return E3_ERR.E3_ERR_NOTIMPL; }
        public static E3_ERR E3_PickEntByIndex(E3_ID idEM, int nCount, int[] bufPick) { return E3_ERR.E3_ERR_NOTIMPL; }
        public static E3_ERR E3_PcikEntity(E3_ID idEM, int nFlag, int nParam) { return E3_ERR.E3_ERR_NOTIMPL; }
        public static E3_ERR E3_SetEntityLock(E3_ID idEnt, bool bLock) { return E3_ERR.E3_ERR_NOTIMPL; }
        public static E3_ERR E3_IsEntityLock(E3_ID idEnt, ref bool bLock) { return E3_ERR.E3_ERR_NOTIMPL; }
        public static E3_ID E3_GetEntityByPickPoint(E3_ID idEM, bool bOnlyCheckPick, Pt2d ptPick, double dTol) { return (E3_ID)0; }
        public static E3_ERR E3_GetPickPtNodeParamOnEnt(E3_ID idEnt, Pt2d pt, double dTol, ref E3_ID idEntity, ref E3_ID idSectChain, ref E3_ID idSect, ref int nNodeIndex) { return E3_ERR.E3_ERR_NOTIMPL; }
        public static E3_ERR E3_GetSnapPoint(E3_ID idEM, ref JczSnapPointParam param) { return E3_ERR.E3_ERR_NOTIMPL; }

        // ---- layers
        public static E3_ERR E3_AddLayer(E3_ID idEM, bool bUndo, string strUndo) { return E3_ERR.E3_ERR_NOTIMPL; }
        public static E3_ID E3_CopyEntity(E3_ID idEnt) { return (E3_ID)0; }
        public static E3_ERR E3_AddLayer2(E3_ID idEM, E3_ID idLayer, bool bUndo, string strUndo) { return E3_ERR.E3_ERR_NOTIMPL; }
        public static E3_ERR E3_DeleteLayer(E3_ID idEM, int nLayerIndex, bool bUndo, string strUndo) { return E3_ERR.E3_ERR_NOTIMPL; }
        public static E3_ERR E3_GetLayerBaseParam(E3_ID idEM, int nLayerIndex, ref int nArrayFlag, ref int nArrayX, ref int nArrayY,
            ref double dArraySpacingX, ref double dArraySpacingY, ref double dDiameter, ref bool bEnableSplit, ref int nSplitType, ref double dSplitSize) { return E3_ERR.E3_ERR_NOTIMPL; }
        public static E3_ERR E3_SetLayerBaseParam(E3_ID idEM, int nLayerIndex, int nArrayFlag, int nArrayX, int nArrayY,
            double dArraySpacingX, double dArraySpacingY, double dDiameter, bool bEnableSplit, int nSplitType, double dSplitSize, bool bUndo, string strUndo) { return E3_ERR.E3_ERR_NOTIMPL; }
        public static E3_ERR E3_GetLayerBaseParam2(E3_ID idEM, int nLayerIndex, ref int nMarkMode, ref double dz) { return E3_ERR.E3_ERR_NOTIMPL; }
        public static E3_ERR E3_SetLayerBaseParam2(E3_ID idEM, int nLayerIndex, int nMarkMode, double dz, bool bUndo, string strUndo) { return E3_ERR.E3_ERR_NOTIMPL; }

        // ---- entities by id
        public static E3_ERR E3_GetEntChildCount(E3_ID idEnt, ref int nCount) { return E3_ERR.E3_ERR_NOTIMPL; }
        public static E3_ERR E3_GetPointEntInfo1(E3_ID idEnt, ref int nPtCount) { return E3_ERR.E3_ERR_NOTIMPL; }
        public static E3_ERR E3_GetPointEntInfo2(E3_ID idEnt, int nPtCount, double[,] ptBuf) { return E3_ERR.E3_ERR_NOTIMPL; }
        public static E3_ERR E3_VariableEntRefresh(E3_ID idEM, E3_ID idEnt) { return E3_ERR.E3_ERR_NOTIMPL; }

        // ---- guide lines
        public static E3_ERR E3_CreateGuildLine(E3_ID idEM, bool bHori, double dPos) { return E3_ERR.E3_ERR_NOTIMPL; }
        public static E3_ERR E3_GetLayerGuildLineCount(E3_ID idEM, E3_ID idLayer, ref int nCount) { return E3_ERR.E3_ERR_NOTIMPL; }
        public static E3_ERR E3_GetLayerGuildLineParam(E3_ID idEM, E3_ID idLayer, int nIndex, ref bool bHori, ref double dPos) { return E3_ERR.E3_ERR_NOTIMPL; }
        public static E3_ERR E3_SetLayerGuildLineParam(E3_ID idEM, E3_ID idLayer, int nIndex, bool bHori, double dPos) { return E3_ERR.E3_ERR_NOTIMPL; }
        public static E3_ERR E3_DeleteGuideLine(E3_ID idEM, E3_ID idLayer, int nIndex) { return E3_ERR.E3_ERR_NOTIMPL; }
    }
}
