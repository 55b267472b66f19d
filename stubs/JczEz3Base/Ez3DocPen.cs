// Plain stand-in for the marking kernel's pen calls (JczEz3Base): each document's 256 pens and
// its default pen (pen -1), kept as LorroviaMarkPen records, and the parameter library.
using System;
using System.Drawing;
using System.Reflection;
using System.Text;
using LanveVio;
using static JczEz3Base.Ez3Kernel;

namespace JczEz3Base
{
    public static partial class Ez3Kernel
    {
        /// <summary>A colour packed as 0x00BBGGRR: red in the low byte.</summary>
        public static int RGB(Color clr)
        {
            return clr.R | (clr.G << 8) | (clr.B << 16);
        }

        /// <summary>
        /// Copies the parameter-library entry strName into pen nPen (-1: the default pen), keeping
        /// the pen's number. The library holds one entry, "Default", with the factory values.
        /// </summary>
        public static E3_ERR E3_ParamLibSetPenFromName(E3_ID idEM, int nPen, string strName)
        {
            LorroviaMarkPen pen;
            E3_ERR err = FindPen(idEM, nPen, out pen);
            if (err != E3_ERR.noerr)
                return err;
            if (strName != "Default")
                return E3_ERR.E3_ERR_NOTFOUND;
            CopyPen(new LorroviaMarkPen(), pen);
            return E3_ERR.noerr;
        }

        /// <summary>Copies every value of one pen into another, all but the pen number.</summary>
        internal static void CopyPen(LorroviaMarkPen from, LorroviaMarkPen to)
        {
            int nPenNo = to.PenNo;
            foreach (FieldInfo field in typeof(LorroviaMarkPen).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                field.SetValue(to, field.GetValue(from));
            to.PenNo = nPenNo;
        }

        static E3_ERR FindPen(E3_ID idEM, int nPen, out LorroviaMarkPen pen)
        {
            pen = null;
            E3Doc doc = E3Doc.Find(idEM);
            if (doc == null)
                return E3_ERR.E3_ERR_INVALID_ID;
            pen = doc.GetPen(nPen);
            return pen == null ? E3_ERR.E3_ERR_PARAM : E3_ERR.noerr;
        }

        public static E3_ERR E3_GetPenParam(E3_ID idEM, int nPen, StringBuilder strName, ref int nColor, ref bool bDisableMark, ref bool bUseDefParam,
            ref int nMarkLoop, ref double dMarkSpeed, ref double dPowerRatio, ref double dCurrent, ref double dFreq, ref double dQPulseWidth,
            ref int nStartTC, ref int nLaserOffTC, ref int nEndTC, ref int nPolyTC,
            ref double dJumpSpeed, ref int nMinJumpDelayTCUs, ref int nMaxJumpDelayTCUs, ref double dJumpLengthLimit, ref double dPointTimeMs,
            ref bool bSpiContinueMode, ref int nSpiWave, ref int nYagMarkMode, ref bool bPulsePointMode, ref int nPulseNum, ref bool bEnableACCMode,
            ref double dEndComp, ref double dAccDist, ref double dBreakAngle, ref bool bWobbleMode, ref double dWobbleDiameter, ref double dWobbleDist)
        {
            LorroviaMarkPen p;
            E3_ERR err = FindPen(idEM, nPen, out p);
            if (err != E3_ERR.noerr)
                return err;
            strName.Clear().Append(p.PenName);
            nColor = RGB(p.PenColor);
            bDisableMark = p.bDisableMark; bUseDefParam = p.bUseDefParam;
            nMarkLoop = p.nMarkLoop; dMarkSpeed = p.dMarkSpeed; dPowerRatio = p.dPowerRatio; dCurrent = p.dCurrent; dFreq = p.dFreq; dQPulseWidth = p.dQPulseWidth;
            nStartTC = p.nStartTC; nLaserOffTC = p.nLaserOffTC; nEndTC = p.nEndTC; nPolyTC = p.nPolyTC;
            dJumpSpeed = p.dJumpSpeed; nMinJumpDelayTCUs = p.nMinJumpDelayTCUs; nMaxJumpDelayTCUs = p.nMaxJumpDelayTCUs; dJumpLengthLimit = p.dJumpLengthLimit; dPointTimeMs = p.dPointTimeMs;
            bSpiContinueMode = p.bSpiContinueMode; nSpiWave = p.nSpiWave; nYagMarkMode = p.nYagMarkMode; bPulsePointMode = p.bPulsePointMode; nPulseNum = p.nPulseNum; bEnableACCMode = p.bEnableACCMode;
            dEndComp = p.dEndComp; dAccDist = p.dAccDist; dBreakAngle = p.dBreakAngle; bWobbleMode = p.bWobbleMode; dWobbleDiameter = p.dWobbleDiameter; dWobbleDist = p.dWobbleDist;
            return E3_ERR.noerr;
        }

        /// <summary>Stores the values; nColor is 0x00BBGGRR.</summary>
        public static E3_ERR E3_SetPenParam(E3_ID idEM, int nPen, string strName, int nColor, bool bDisableMark, bool bUseDefParam,
            int nMarkLoop, double dMarkSpeed, double dPowerRatio, double dCurrent, double dFreq, double dQPulseWidth,
            int nStartTC, int nLaserOffTC, int nEndTC, int nPolyTC,
            double dJumpSpeed, int nMinJumpDelayTCUs, int nMaxJumpDelayTCUs, double dJumpLengthLimit, double dPointTimeMs,
            bool bSpiContinueMode, int nSpiWave, int nYagMarkMode, bool bPulsePointMode, int nPulseNum, bool bEnableACCMode,
            double dEndComp, double dAccDist, double dBreakAngle, bool bWobbleMode, double dWobbleDiameter, double dWobbleDist)
        {
            LorroviaMarkPen p;
            E3_ERR err = FindPen(idEM, nPen, out p);
            if (err != E3_ERR.noerr)
                return err;
            p.PenName = strName ?? "";
            p.PenColor = Color.FromArgb(255, nColor & 0xff, (nColor >> 8) & 0xff, (nColor >> 16) & 0xff);
            p.bDisableMark = bDisableMark; p.bUseDefParam = bUseDefParam;
            p.nMarkLoop = nMarkLoop; p.dMarkSpeed = dMarkSpeed; p.dPowerRatio = dPowerRatio; p.dCurrent = dCurrent; p.dFreq = dFreq; p.dQPulseWidth = dQPulseWidth;
            p.nStartTC = nStartTC; p.nLaserOffTC = nLaserOffTC; p.nEndTC = nEndTC; p.nPolyTC = nPolyTC;
            p.dJumpSpeed = dJumpSpeed; p.nMinJumpDelayTCUs = nMinJumpDelayTCUs; p.nMaxJumpDelayTCUs = nMaxJumpDelayTCUs; p.dJumpLengthLimit = dJumpLengthLimit; p.dPointTimeMs = dPointTimeMs;
            p.bSpiContinueMode = bSpiContinueMode; p.nSpiWave = nSpiWave; p.nYagMarkMode = nYagMarkMode; p.bPulsePointMode = bPulsePointMode; p.nPulseNum = nPulseNum; p.bEnableACCMode = bEnableACCMode;
            p.dEndComp = dEndComp; p.dAccDist = dAccDist; p.dBreakAngle = dBreakAngle; p.bWobbleMode = bWobbleMode; p.dWobbleDiameter = dWobbleDiameter; p.dWobbleDist = dWobbleDist;
            return E3_ERR.noerr;
        }

        public static E3_ERR E3_GetPenParamSkyWriting(E3_ID idEM, int nPen, ref bool bEnSkyWrite, ref int nMode, ref double dLimitAngle, ref int nPrev, ref int nPost, ref double dTimelag, ref int nLaserOnShift)
        {
            LorroviaMarkPen p;
            E3_ERR err = FindPen(idEM, nPen, out p);
            if (err != E3_ERR.noerr)
                return err;
            bEnSkyWrite = p.bEnSkyWrite; nMode = p.nSkyWriteMode; dLimitAngle = p.dSkyWriteLimitAngle;
            nPrev = p.nSkyWriteNprev; nPost = p.nSkyWriteNpost; dTimelag = p.dSkyWriteTimelag; nLaserOnShift = p.nSkyWriteLaserOnShift;
            return E3_ERR.noerr;
        }

        public static E3_ERR E3_SetPenParamSkyWriting(E3_ID idEM, int nPen, bool bEnSkyWrite, int nMode, double dLimitAngle, int nPrev, int nPost, double dTimelag, int nLaserOnShift)
        {
            LorroviaMarkPen p;
            E3_ERR err = FindPen(idEM, nPen, out p);
            if (err != E3_ERR.noerr)
                return err;
            p.bEnSkyWrite = bEnSkyWrite; p.nSkyWriteMode = nMode; p.dSkyWriteLimitAngle = dLimitAngle;
            p.nSkyWriteNprev = nPrev; p.nSkyWriteNpost = nPost; p.dSkyWriteTimelag = dTimelag; p.nSkyWriteLaserOnShift = nLaserOnShift;
            return E3_ERR.noerr;
        }

        public static E3_ERR E3_GetPenParamExt(E3_ID idEM, int nPen, ref double dFocusDelta, ref int nFocusCount, ref double dFocusOffSet)
        {
            LorroviaMarkPen p;
            E3_ERR err = FindPen(idEM, nPen, out p);
            if (err != E3_ERR.noerr)
                return err;
            dFocusDelta = p.dFocusDelta; nFocusCount = p.nFocusCount; dFocusOffSet = p.dFocusOffSet;
            return E3_ERR.noerr;
        }

        public static E3_ERR E3_SetPenParamExt(E3_ID idEM, int nPen, double dFocusDelta, int nFocusCount, double dFocusOffSet)
        {
            LorroviaMarkPen p;
            E3_ERR err = FindPen(idEM, nPen, out p);
            if (err != E3_ERR.noerr)
                return err;
            p.dFocusDelta = dFocusDelta; p.nFocusCount = nFocusCount; p.dFocusOffSet = dFocusOffSet;
            return E3_ERR.noerr;
        }

        public static E3_ERR E3_GetPenParamExt2(E3_ID idEM, int nPen, ref bool bEnSelfCurveTol, ref double dSelfCurveTol)
        {
            LorroviaMarkPen p;
            E3_ERR err = FindPen(idEM, nPen, out p);
            if (err != E3_ERR.noerr)
                return err;
            bEnSelfCurveTol = p.bEnSelfCurveTol; dSelfCurveTol = p.dSelfCurveTol;
            return E3_ERR.noerr;
        }

        public static E3_ERR E3_SetPenParamExt2(E3_ID idEM, int nPen, bool bEnSelfCurveTol, double dSelfCurveTol)
        {
            LorroviaMarkPen p;
            E3_ERR err = FindPen(idEM, nPen, out p);
            if (err != E3_ERR.noerr)
                return err;
            p.bEnSelfCurveTol = bEnSelfCurveTol; p.dSelfCurveTol = dSelfCurveTol;
            return E3_ERR.noerr;
        }

        public static E3_ERR E3_GetPenParamExt4(E3_ID idEM, int nPen, ref bool bOptimize, ref double dScanberBiDirOffset, ref double dAccDist, ref double dEndComp)
        {
            LorroviaMarkPen p;
            E3_ERR err = FindPen(idEM, nPen, out p);
            if (err != E3_ERR.noerr)
                return err;
            bOptimize = p.bOptimize; dScanberBiDirOffset = p.dScanberBiDirOffset; dAccDist = p.dAccDist; dEndComp = p.dEndComp;
            return E3_ERR.noerr;
        }

        public static E3_ERR E3_SetPenParamExt4(E3_ID idEM, int nPen, bool bOptimize, double dScanberBiDirOffset, double dAccDist, double dEndComp)
        {
            LorroviaMarkPen p;
            E3_ERR err = FindPen(idEM, nPen, out p);
            if (err != E3_ERR.noerr)
                return err;
            p.bOptimize = bOptimize; p.dScanberBiDirOffset = dScanberBiDirOffset; p.dAccDist = dAccDist; p.dEndComp = dEndComp;
            return E3_ERR.noerr;
        }

        public static E3_ERR E3_GetPenParamWobble(E3_ID idEM, int nPen, ref bool bWobbleMode, ref int nWobbleType, ref double dDiameter, ref double dDiameterB, ref double dDist)
        {
            LorroviaMarkPen p;
            E3_ERR err = FindPen(idEM, nPen, out p);
            if (err != E3_ERR.noerr)
                return err;
            bWobbleMode = p.bWobbleMode; nWobbleType = p.nWobbleType; dDiameter = p.dWobbleDiameter; dDiameterB = p.dWobbleDiameterB; dDist = p.dWobbleDist;
            return E3_ERR.noerr;
        }

        public static E3_ERR E3_SetPenParamWobble(E3_ID idEM, int nPen, bool bWobbleMode, int nWobbleType, double dDiameter, double dDiameterB, double dDist)
        {
            LorroviaMarkPen p;
            E3_ERR err = FindPen(idEM, nPen, out p);
            if (err != E3_ERR.noerr)
                return err;
            p.bWobbleMode = bWobbleMode; p.nWobbleType = nWobbleType; p.dWobbleDiameter = dDiameter; p.dWobbleDiameterB = dDiameterB; p.dWobbleDist = dDist;
            return E3_ERR.noerr;
        }

        /// <summary>A ramp's six values: [0] acc enable, start ratio, length, [3] dec enable, start ratio, length.</summary>
        delegate void RampAccess(LorroviaMarkPen p, ref bool bEnAcc, ref double dAccStartRatio, ref double dAccLen, ref bool bEnDec, ref double dDecStartRatio, ref double dDecLen);

        static E3_ERR Ramp(E3_ID idEM, int nPen, RampAccess access, ref bool bEnAcc, ref double dAccStartRatio, ref double dAccLen, ref bool bEnDec, ref double dDecStartRatio, ref double dDecLen)
        {
            LorroviaMarkPen p;
            E3_ERR err = FindPen(idEM, nPen, out p);
            if (err == E3_ERR.noerr)
                access(p, ref bEnAcc, ref dAccStartRatio, ref dAccLen, ref bEnDec, ref dDecStartRatio, ref dDecLen);
            return err;
        }

        public static E3_ERR E3_GetPenParamPowerRamp(E3_ID idEM, int nPen, ref bool bEnAcc, ref double dAccStartRatio, ref double dAccLen, ref bool bEnDec, ref double dDecStartRatio, ref double dDecLen)
        {
            return Ramp(idEM, nPen, (LorroviaMarkPen p, ref bool ea, ref double ar, ref double al, ref bool ed, ref double dr, ref double dl) =>
            {
                ea = p.bEnPowerRampAcc; ar = p.dPowerRampAccStartRatio; al = p.dPowerRampAccLen;
                ed = p.bEnPowerRampDec; dr = p.dPowerRampDecStartRatio; dl = p.dPowerRampDecLen;
            }, ref bEnAcc, ref dAccStartRatio, ref dAccLen, ref bEnDec, ref dDecStartRatio, ref dDecLen);
        }

        public static E3_ERR E3_SetPenParamPowerRamp(E3_ID idEM, int nPen, bool bEnAcc, double dAccStartRatio, double dAccLen, bool bEnDec, double dDecStartRatio, double dDecLen)
        {
            return Ramp(idEM, nPen, (LorroviaMarkPen p, ref bool ea, ref double ar, ref double al, ref bool ed, ref double dr, ref double dl) =>
            {
                p.bEnPowerRampAcc = ea; p.dPowerRampAccStartRatio = ar; p.dPowerRampAccLen = al;
                p.bEnPowerRampDec = ed; p.dPowerRampDecStartRatio = dr; p.dPowerRampDecLen = dl;
            }, ref bEnAcc, ref dAccStartRatio, ref dAccLen, ref bEnDec, ref dDecStartRatio, ref dDecLen);
        }

        public static E3_ERR E3_GetPenParamSpeedRamp(E3_ID idEM, int nPen, ref bool bEnAcc, ref double dAccStartRatio, ref double dAccLen, ref bool bEnDec, ref double dDecStartRatio, ref double dDecLen)
        {
            return Ramp(idEM, nPen, (LorroviaMarkPen p, ref bool ea, ref double ar, ref double al, ref bool ed, ref double dr, ref double dl) =>
            {
                ea = p.bEnSpeedRampAcc; ar = p.dSpeedRampAccStartRatio; al = p.dSpeedRampAccLen;
                ed = p.bEnSpeedRampDec; dr = p.dSpeedRampDecStartRatio; dl = p.dSpeedRampDecLen;
            }, ref bEnAcc, ref dAccStartRatio, ref dAccLen, ref bEnDec, ref dDecStartRatio, ref dDecLen);
        }

        public static E3_ERR E3_SetPenParamSpeedRamp(E3_ID idEM, int nPen, bool bEnAcc, double dAccStartRatio, double dAccLen, bool bEnDec, double dDecStartRatio, double dDecLen)
        {
            return Ramp(idEM, nPen, (LorroviaMarkPen p, ref bool ea, ref double ar, ref double al, ref bool ed, ref double dr, ref double dl) =>
            {
                p.bEnSpeedRampAcc = ea; p.dSpeedRampAccStartRatio = ar; p.dSpeedRampAccLen = al;
                p.bEnSpeedRampDec = ed; p.dSpeedRampDecStartRatio = dr; p.dSpeedRampDecLen = dl;
            }, ref bEnAcc, ref dAccStartRatio, ref dAccLen, ref bEnDec, ref dDecStartRatio, ref dDecLen);
        }

        public static E3_ERR E3_GetPenParamFreqRamp(E3_ID idEM, int nPen, ref bool bEnAcc, ref double dAccStartRatio, ref double dAccLen, ref bool bEnDec, ref double dDecStartRatio, ref double dDecLen)
        {
            return Ramp(idEM, nPen, (LorroviaMarkPen p, ref bool ea, ref double ar, ref double al, ref bool ed, ref double dr, ref double dl) =>
            {
                ea = p.bEnFreqRampAcc; ar = p.dFreqRampAccStartRatio; al = p.dFreqRampAccLen;
                ed = p.bEnFreqRampDec; dr = p.dFreqRampDecStartRatio; dl = p.dFreqRampDecLen;
            }, ref bEnAcc, ref dAccStartRatio, ref dAccLen, ref bEnDec, ref dDecStartRatio, ref dDecLen);
        }

        public static E3_ERR E3_SetPenParamFreqRamp(E3_ID idEM, int nPen, bool bEnAcc, double dAccStartRatio, double dAccLen, bool bEnDec, double dDecStartRatio, double dDecLen)
        {
            return Ramp(idEM, nPen, (LorroviaMarkPen p, ref bool ea, ref double ar, ref double al, ref bool ed, ref double dr, ref double dl) =>
            {
                p.bEnFreqRampAcc = ea; p.dFreqRampAccStartRatio = ar; p.dFreqRampAccLen = al;
                p.bEnFreqRampDec = ed; p.dFreqRampDecStartRatio = dr; p.dFreqRampDecLen = dl;
            }, ref bEnAcc, ref dAccStartRatio, ref dAccLen, ref bEnDec, ref dDecStartRatio, ref dDecLen);
        }

        public static E3_ERR E3_GetPenParamStep(E3_ID idEM, int nPen, ref bool bEnStepMode, ref double dMarkStep)
        {
            LorroviaMarkPen p;
            E3_ERR err = FindPen(idEM, nPen, out p);
            if (err != E3_ERR.noerr)
                return err;
            bEnStepMode = p.bEnStepMode; dMarkStep = p.dMarkStep;
            return E3_ERR.noerr;
        }

        public static E3_ERR E3_SetPenParamStep(E3_ID idEM, int nPen, bool bEnStepMode, double dMarkStep)
        {
            LorroviaMarkPen p;
            E3_ERR err = FindPen(idEM, nPen, out p);
            if (err != E3_ERR.noerr)
                return err;
            p.bEnStepMode = bEnStepMode; p.dMarkStep = dMarkStep;
            return E3_ERR.noerr;
        }
    }
}
