// Plain stand-in for the marking kernel's editing calls (JczEz3Base): editing the pick, entity
// parameters, bitmaps, barcodes, hatch, E3_Fun, copy and paste, arrays, replace.
// filled by the issue-4 work: until then each call refuses with E3_ERR_NOTIMPL.
using System.Drawing;
using System.Text;
using static JczEz3Base.Ez3Kernel;

namespace JczEz3Base
{
    public static partial class Ez3Kernel
    {
        public static E3_ERR E3_MoveRotateEnt(E3_ID idEnt, double dMoveX, double dMoveY, double dCenX, double dCenY, double dRotateAng) { return E3_ERR.E3_ERR_NOTIMPL; }

        public static E3_ERR E3_SetEntFlyMoveDistInfo(E3_ID idEM, E3_ID idEnt, double dFlyMoveDist, bool bUndo, string strUndo) { return E3_ERR.E3_ERR_NOTIMPL; }

        public static E3_ERR E3_SetTextBarcodeInfo(E3_ID idEM, E3_ID idEnt, int nParamCount, int[] nParam, int dParamCount, double[] dParam,
            string strBarcodeFontName, string strTextFontName, Ez3HatchParam hatchFill1, Ez3HatchParam hatchFill2, Ez3HatchParam hatchFill3,
            string strText, bool bUndo, string strUndo) { return E3_ERR.E3_ERR_NOTIMPL; }

        public static E3_ERR E3_SetEntHatchParam(E3_ID idEM, E3_ID idEnt, bool bEnableContour, bool bContourFirst,
            Ez3HatchParam param1, Ez3HatchParam param2, Ez3HatchParam param3, bool bUndo, string strUndo) { return E3_ERR.E3_ERR_NOTIMPL; }

        public static E3_ERR E3_DelEntHatchParam(E3_ID idEM, E3_ID idEnt, bool bUndo, string strUndo) { return E3_ERR.E3_ERR_NOTIMPL; }
    }

    public static partial class Ez3KernelPrime
    {
        // ---- editing the pick
        public static E3_ERR E3_MovePickEntToIndex(E3_ID idEM, int nIndex, bool bUndo, string strUndo) { return E3_ERR.E3_ERR_NOTIMPL; }

        public static E3_ERR E3_SetAllPickEntPen(E3_ID idEM, int nPenNo, bool bUndo, string strUndo, bool bCtrl) { return E3_ERR.E3_ERR_NOTIMPL; }

        public static E3_ERR E3_SetAllPickEntPosZA(E3_ID idEM, double z, double a, bool bUndo, string strUndo) { return E3_ERR.E3_ERR_NOTIMPL; }

        public static E3_ERR E3_TransormAllPickEnt(E3_ID idEM, double[] mtxValues, int nTranMode, bool bUndo, string strUndo, bool bCopy) { return E3_ERR.E3_ERR_NOTIMPL; }

        public static E3_ERR E3_CopyAllPickEnt(E3_ID idEM, bool bCut, bool bUndo, string strUndo) { return E3_ERR.E3_ERR_NOTIMPL; }

        public static E3_ERR E3_Paste(E3_ID idEM, bool bUndo, string strUndo) { return E3_ERR.E3_ERR_NOTIMPL; }

        public static bool E3_IsCanPaste(E3_ID idEM) { return false; }

        public static E3_ERR E3_DeleteAllPickEnt(E3_ID idEM, bool bUndo, string strUndo) { return E3_ERR.E3_ERR_NOTIMPL; }

        public static E3_ERR E3_ReplacePickEntPickEnt(E3_ID idEM, E3_ID idOldEnt, E3_ID idNewEnt, bool bUndo, string strUndo) { return E3_ERR.E3_ERR_NOTIMPL; }

        public static E3_ERR E3_ArrayPickEnt(E3_ID idEM, int nArrayFlag, int xCount, int yCount, double xDist, double yDist, bool bUndo, string strUndo) { return E3_ERR.E3_ERR_NOTIMPL; }

        public static E3_ERR E3_AddEntityToChild(E3_ID idEM, E3_ID idEnt, E3_ID idParent, bool bUndo) { return E3_ERR.E3_ERR_NOTIMPL; }

        public static E3_ERR E3_Fun(E3_ID idEM, int nFun, bool bUndo, string strUndo) { return E3_ERR.E3_ERR_NOTIMPL; }

        // ---- entity parameters
        public static E3_ERR E3_SetEntRectInfo(E3_ID idEM, E3_ID idEnt, int nCornerLT, int nCornerRT, int nCornerLB, int nCornerRB, bool bUndo, string strUndo) { return E3_ERR.E3_ERR_NOTIMPL; }

        public static E3_ERR E3_SetEntCircleInfo(E3_ID idEM, E3_ID idEnt, double dRadius, double dStartAng, bool bDirCW, bool bUndo, string strUndo) { return E3_ERR.E3_ERR_NOTIMPL; }

        public static E3_ERR E3_SetEntSpiralInfo(E3_ID idEM, E3_ID idEnt, int nSpiralMode, int bInsideToOutside, int nOutsideLoop, int nInsideLoop,
            double dSpiralPitchDistMin, double dSpiralPitchDistMax, double dSpiralPitchDistInc, double dMinRadius, double dTolError, bool bUndo, string strUndo) { return E3_ERR.E3_ERR_NOTIMPL; }

        public static E3_ERR E3_SetEntPolygonInfo(E3_ID idEM, E3_ID idEnt, int nEdge, bool bStar, bool bUndo, string strUndo) { return E3_ERR.E3_ERR_NOTIMPL; }

        public static E3_ERR E3_SetEntEllipseInfo(E3_ID idEM, E3_ID idEnt, double dStartAng, double dEndAng, bool bDirCW, bool bUndo, string strUndo) { return E3_ERR.E3_ERR_NOTIMPL; }

        public static E3_ERR E3_SetEntTimerInfo(E3_ID idEM, E3_ID idEnt, double dTimeDelay, bool bUndo, string strUndo) { return E3_ERR.E3_ERR_NOTIMPL; }

        public static E3_ERR E3_SetEntAxisInfo(E3_ID idEM, E3_ID idEnt, int nUnit, int nAxisId, int nMoveFlag, bool bRelative, double dPulsePerUnit, double dDist,
            double dMinSpeed, double dMaxSpeed, double dAxisAccTime, bool bUndo, string strUndo) { return E3_ERR.E3_ERR_NOTIMPL; }

        public static E3_ERR E3_SetEntCCDInfo(E3_ID idEM, E3_ID idEnt, bool bReset, bool bMoveToStartPos, bool bEnableCalibrate, bool bEnableChangeModel,
            int nModelIndex, int nFailMode, bool bRepeatTry, int nRepeatCount, int nFailJumpIndex, bool bUndo, string strUndo) { return E3_ERR.E3_ERR_NOTIMPL; }

        public static E3_ERR E3_SetEntJumpIndexInfo(E3_ID idEM, E3_ID idEnt, int nJumpIndex, bool bUndo, string strUndo) { return E3_ERR.E3_ERR_NOTIMPL; }

        public static E3_ERR E3_SetEntIoInputJumpInfo(E3_ID idEM, E3_ID idEnt, int nJumpIndex, int wIoHigh, int wIoLow, bool bUndo, string strUndo) { return E3_ERR.E3_ERR_NOTIMPL; }

        public static E3_ERR E3_SetEntIoInputInfo(E3_ID idEM, E3_ID idEnt, bool bEnablePrompt, string strPrompt, int wIoHigh, int wIoLow, bool bUndo, string strUndo) { return E3_ERR.E3_ERR_NOTIMPL; }

        public static E3_ERR E3_SetEntIoOutputInfo(E3_ID idEM, E3_ID idEnt, bool bAllOutMode, int wOutValue, int nOutPutBit, bool bHigh, bool bPulse, double dPulseTimeMs, bool bUndo, string strUndo) { return E3_ERR.E3_ERR_NOTIMPL; }

        public static E3_ERR E3_SetEntVectorFileInfo(E3_ID idEM, E3_ID idEnt, string strFileName, bool bOptimize, bool bAutoConnect, bool bDynFile, bool bFixedX, bool bFixedY,
            double dSizeX, double dSizeY, bool bFixedCoor, double dFixedCoorX, double dFixedCoorY, int nFixedPos, bool bUndo, string strUndo) { return E3_ERR.E3_ERR_NOTIMPL; }

        // ---- bitmaps
        public static E3_ERR E3_SetEntBmpFileInfo(E3_ID idEM, E3_ID idEnt, string strFileName, bool bBidir, double dBiDirOffset, bool bDrillmode, double dDrillTime, bool bScanY,
            bool bPixelPower, bool bFixedDPI, int nDpiX, int nDpiY, bool bDynFile, bool bFixedX, bool bFixedY, double dSizeX, double dSizeY, int nFixedPosition,
            bool bGray, bool bInvert, bool bDither, bool bOptimize, bool bLineOffset, bool bLineIncrement, int nLineIncrement,
            int nMinLowGrayPt, bool bDisableMarkLowGrayPt, double dAccDist, double dDecDist,
            int nGrayCurvePt, Point[] ptGrayCurveBuf, byte[] bGrayScaleBuf, bool bUndo, string strUndo) { return E3_ERR.E3_ERR_NOTIMPL; }

        public static E3_ERR E3_GetEntBmpFileInfo(E3_ID idEnt, ref string strFileName, ref bool bBidir, ref double dBiDirOffset, ref bool bDrillmode, ref double dDrillTime, ref bool bScanY,
            ref bool bPixelPower, ref bool bFixedDPI, ref int nDpiX, ref int nDpiY, ref bool bDynFile, ref bool bFixedX, ref bool bFixedY, ref double dSizeX, ref double dSizeY, ref int nFixedPosition,
            ref bool bGray, ref bool bInvert, ref bool bDither, ref bool bOptimize, ref bool bLineOffset, ref bool bLineIncrement, ref int nLineIncrement,
            ref int nMinLowGrayPt, ref bool bDisableMarkLowGrayPt, ref double dAccDist, ref double dDecDist,
            ref int nGrayCurvePt, Point[] ptGrayCurveBuf, byte[] bGrayScaleBuf) { return E3_ERR.E3_ERR_NOTIMPL; }

        public static E3_ERR E3_GetEntBmpFileData(E3_ID idEnt, ref int nImageW, ref int nImageH, ref int nImageScanW, ref int nImageBitCount, ref byte[] imageData) { return E3_ERR.E3_ERR_NOTIMPL; }

        public static E3_ERR E3_SetEntBmpFileData(E3_ID idEnt, int nImageW, int nImageH, int nImageScanW, int nImageBitCount, byte[] imageData) { return E3_ERR.E3_ERR_NOTIMPL; }

        // ---- barcodes
        public static E3_ERR E3_GetTextBarcodeInfo(E3_ID idEnt, int nParamCount, int[] nParam, int dParamCount, double[] dParam,
            StringBuilder strBarcodeFontName, StringBuilder strTextFontName,
            ref Ez3HatchParam hatchFill1, ref Ez3HatchParam hatchFill2, ref Ez3HatchParam hatchFill3) { return E3_ERR.E3_ERR_NOTIMPL; }

        // ---- hatch
        public static E3_ERR E3_HatchCurPickEnt(E3_ID idEM, bool bEnableContour, bool bHatchOneByOne, bool bContourFirst,
            Ez3HatchParam param1, Ez3HatchParam param2, Ez3HatchParam param3, bool bUndo, string strUndo) { return E3_ERR.E3_ERR_NOTIMPL; }

        public static E3_ERR E3_NoHatchCurPickEnt(E3_ID idEM, bool bUndo, string strUndo) { return E3_ERR.E3_ERR_NOTIMPL; }
    }
}
