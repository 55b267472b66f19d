/*
 * Holds one laser pen's marking parameters as public fields, with a matching property for most of
 * them, and turns part of that state into a text report. Each property reads and writes its own
 * backing field directly, so a change made through either the field or the property shows up
 * through both. None of the setters validate or clamp their values. The static fields at the top
 * are shared by every pen, and nothing in this class reads them. GetDataString reads the fields
 * directly, so it always reflects the latest value written by either route.
 */
using System.Windows.Forms;

using System.Drawing;
using JczEz3Base;

namespace LanveVio
{
    /// <summary>
    /// One instance describes one pen. All defaults come from the field initializers, so a fresh
    /// pen starts at speed 1000, power 50, frequency 20000, loop count 1, start delay 300 and
    /// polygon delay 100.
    /// </summary>
    public class LorroviaMarkPen
    {
        //Mark
        public static LaserTypeEnum m_LaserType = LaserTypeEnum.LTE_LPC;
        /// <summary>
        /// Static, so every pen shares this value, and an assignment made through one pen changes
        /// it for all of them.
        /// </summary>
        public static FiberTypeEnum m_FiberType = FiberTypeEnum.FTE_Default;

        /// <summary>
        /// Frequency bounds shared by all pens. Neither Freq nor FreqKHz checks against them, so
        /// any range check has to happen wherever values are accepted.
        /// </summary>
        public static double m_dMinFreq = 1000;
        public static double m_dMaxFreq = 10000000;

        /// <summary>
        /// Galvo speed bounds, also unchecked here. The default jump speed of 10000 already equals
        /// this maximum.
        /// </summary>
        public static double m_dMinGalvoSpeed = 1;
        public static double m_dMaxGalvoSpeed = 10000;

        /************************
         * 主参数＊
         ***********************/
        //笔索引0~255
        private int nPenNo;
        /// <summary>
        /// Public field that the DisableMark property also exposes, so both views always agree.
        /// </summary>
        public bool bDisableMark;
        //MarkLoop
        public int nMarkLoop = 1;
        //Speed
        public double dMarkSpeed = 1000;
        //Power
        public double dPowerRatio = 50;
        //Freq
        public double dFreq = 20000;
        //Duty
        public double dQPulseWidth = 10;

        /// <summary>
        /// Defaults to 1 and, like the other properties here, the Current property can set any
        /// value without a check.
        /// </summary>
        public double dCurrent = 1;

        /************************
         * 高级参数＊
         ***********************/
        public bool bUseDefParam;
        /// <summary>
        /// Has no property wrapper, so callers can only reach it through the field.
        /// </summary>
        public int nYagMarkMode;
        //StartTC start mark delay
        public int nStartTC = 300;
        //LaserOffTC
        public int nLaserOffTC = 100;
        //End delay
        public int nEndTC;
        //PolyTC
        public int nPolyTC = 100;

        /// <summary>
        /// Jump settings used together: the jump speed, the delay window from 10 to 80
        /// (microseconds by its name) and a length limit of 10. The class keeps no rule that the
        /// minimum stays below the maximum.
        /// </summary>
        public double dJumpSpeed = 10000;
        public int nMinJumpDelayTCUs = 10;
        public int nMaxJumpDelayTCUs = 80;
        public double dJumpLengthLimit = 10;
        //time------------
        public double dPointTimeMs = 10;
        /// <summary>
        /// Pulse-point mode and pulse count sit beside the point time. No code here ties them
        /// together or switches between them.
        /// </summary>
        public bool bPulsePointMode;
        public int nPulseNum = 1;
        //ACC------------
        public bool bEnableACCMode;
        /// <summary>
        /// The acceleration distance and end compensation both start at 0, and the mode flag starts
        /// off.
        /// </summary>
        public double dEndComp;
        public double dAccDist;
        //Arc Mode-------
        public double dBreakAngle = 89;
        //SpiMode----------
        public bool bSpiContinueMode;
        /// <summary>
        /// Like bSpiContinueMode, this has no property and is reached only as a field.
        /// </summary>
        public int nSpiWave;
        //Wobble Mode----------
        public bool bWobbleMode;
        /// <summary>
        /// A plain integer with default 0. This class defines no named values or range for it.
        /// </summary>
        public int nWobbleType = 0;
        public double dWobbleDiameter = 1;
        public double dWobbleDiameterB = 1;
        public double dWobbleDist = 0.5;
        //Focus shift
        public int nFocusCount;
        /// <summary>
        /// Both focus values start at 0, and so does the focus count.
        /// </summary>
        public double dFocusDelta;
        public double dFocusOffSet;

        /// <summary>
        /// Reachable through the ProMode_CoolDelay property, whose name matches the field apart
        /// from the prefix.
        /// </summary>
        public int nProMode_CoolDelay;
        //SkyWrite----------
        public bool bEnSkyWrite;
        /// <summary>
        /// The sky-write settings default to mode 1, limit angle 30 and time lag 30, with the flag
        /// off, so they only matter once EnSkyWrite is set.
        /// </summary>
        public int nSkyWriteMode = 1;
        public double dSkyWriteLimitAngle = 30;
        public int nSkyWriteNprev;
        public int nSkyWriteNpost;
        public double dSkyWriteTimelag = 30;
        public int nSkyWriteLaserOnShift;

        /// <summary>
        /// The tolerance defaults to 0.001 and stays stored even while its flag is false.
        /// </summary>
        public bool bEnSelfCurveTol;
        public double dSelfCurveTol = 0.001;

        /// <summary>
        /// Six independent on/off flags, all false by default. Each one pairs with a start-ratio
        /// field and a length field below, and those values are kept even while the flag is off.
        /// </summary>
        public bool bEnPowerRampAcc;
        public bool bEnPowerRampDec;
        public bool bEnSpeedRampAcc;
        public bool bEnSpeedRampDec;
        public bool bEnFreqRampAcc;
        public bool bEnFreqRampDec;

        /// <summary>
        /// Every ramp starts at ratio 50 and length 0.5. No code here ties the acceleration and
        /// deceleration pairs to each other.
        /// </summary>
        public double dPowerRampAccStartRatio = 50;
        public double dPowerRampAccLen = 0.5;

        public double dPowerRampDecStartRatio = 50;
        public double dPowerRampDecLen = 0.5;

        public double dSpeedRampAccStartRatio = 50;
        public double dSpeedRampAccLen = 0.5;

        public double dSpeedRampDecStartRatio = 50;
        public double dSpeedRampDecLen = 0.5;

        public double dFreqRampAccStartRatio = 50;
        public double dFreqRampAccLen = 0.5;

        public double dFreqRampDecStartRatio = 50;
        public double dFreqRampDecLen = 0.5;
        //step mode
        public bool bEnStepMode;
        /// <summary>
        /// Stored step distance for step mode. It is exposed as MarkStepDis, while the flag above
        /// it is exposed as EnMarkStepMode.
        /// </summary>
        public double dMarkStep = 0.1;
        //optimize
        public bool bOptimize;
        /// <summary>
        /// Exposed as OptimizeScanberBiDirOffset, and its flag bOptimize is exposed as EnOptimize.
        /// </summary>
        public double dScanberBiDirOffset;

        /************************
         * 备注参数＊
         ***********************/
        private string strName = "Default";
        /// <summary>
        /// The name and color are private and reachable only through PenName and PenColor. Neither
        /// setter rejects a null name.
        /// </summary>
        private Color clrColor = Color.Black;

        /// <summary>
        /// Empty on purpose: every default is already set by a field initializer.
        /// </summary>
        public LorroviaMarkPen()
        { }

        /// <summary>
        /// The comment on nPenNo gives a range of 0~255, but this setter stores any int.
        /// </summary>
        public int PenNo
        {
            get { return nPenNo; }
            set { nPenNo = value; }
        }
        public bool DisableMark
        {
            get { return bDisableMark; }
            set { bDisableMark = value; }
        }
        public Color PenColor
        {
            get { return clrColor; }
            set { clrColor = value; }
        }
        public bool UseDefParam
        {
            get { return bUseDefParam; }
            set { bUseDefParam = value; }
        }
        public string PenName
        {
            get { return strName; }
            set { strName = value; }
        }

        public int MarkLoop
        {
            get { return nMarkLoop; }
            set { nMarkLoop = value; }
        }
        public double MarkSpeed
        {
            get { return dMarkSpeed; }
            set { dMarkSpeed = value; }
        }
        public double Freq
        {
            get { return dFreq; }
            set { dFreq = value; }
        }
        /// <summary>
        /// Converts on every access instead of storing a second value. With dFreq = 20000 the
        /// getter returns 20. Setting 30 stores 30000. Multiplying by 0.001 can add a tiny
        /// floating-point error compared with dividing by 1000.
        /// </summary>
        public double FreqKHz
        {
            get { return dFreq * 0.001; }
            set { dFreq = value * 1000; }
        }
        public double PowerRatio
        {
            get { return dPowerRatio; }
            set { dPowerRatio = value; }
        }
        public double QPulseWidth
        {
            get { return dQPulseWidth; }
            set { dQPulseWidth = value; }
        }
        public double Current
        {
            get { return dCurrent; }
            set { dCurrent = value; }
        }
        public int StartTC
        {
            get { return nStartTC; }
            set { nStartTC = value; }
        }
        public int LaserOffTC
        {
            get { return nLaserOffTC; }
            set { nLaserOffTC = value; }
        }
        public int EndTC
        {
            get { return nEndTC; }
            set { nEndTC = value; }
        }
        public int PolyTC
        {
            get { return nPolyTC; }
            set { nPolyTC = value; }
        }
        public double JumpSpeed
        {
            get { return dJumpSpeed; }
            set { dJumpSpeed = value; }
        }
        public int MinJumpDelayTCUs
        {
            get { return nMinJumpDelayTCUs; }
            set { nMinJumpDelayTCUs = value; }
        }
        public int MaxJumpDelayTCUs
        {
            get { return nMaxJumpDelayTCUs; }
            set { nMaxJumpDelayTCUs = value; }
        }
        public double JumpLengthLimit
        {
            get { return dJumpLengthLimit; }
            set { dJumpLengthLimit = value; }
        }
        public double PointTimeMs
        {
            get { return dPointTimeMs; }
            set { dPointTimeMs = value; }
        }
        public bool PulsePointMode
        {
            get { return bPulsePointMode; }
            set { bPulsePointMode = value; }
        }
        public int PulseNum
        {
            get { return nPulseNum; }
            set { nPulseNum = value; }
        }
        public bool EnableACCMode
        {
            get { return bEnableACCMode; }
            set { bEnableACCMode = value; }
        }
        public double EndComp
        {
            get { return dEndComp; }
            set { dEndComp = value; }
        }
        public double AccDist
        {
            get { return dAccDist; }
            set { dAccDist = value; }
        }
        public double BreakAngle
        {
            get { return dBreakAngle; }
            set { dBreakAngle = value; }
        }
        public int FocusCount
        {
            get { return nFocusCount; }
            set { nFocusCount = value; }
        }
        public double FocusDelta
        {
            get { return dFocusDelta; }
            set { dFocusDelta = value; }
        }
        public double FocusOffSet
        {
            get { return dFocusOffSet; }
            set { dFocusOffSet = value; }
        }
        /// <summary>
        /// Backed by bWobbleMode. The property adds an "En" prefix that the field does not have.
        /// </summary>
        public bool EnWobbleMode
        {
            get { return bWobbleMode; }
            set { bWobbleMode = value; }
        }

        public int WobbleType
        {
            get { return nWobbleType; }
            set { nWobbleType = value; }
        }

        public double WobbleDiameter
        {
            get { return dWobbleDiameter; }
            set { dWobbleDiameter = value; }
        }
        public double WobbleDiameterB
        {
            get { return dWobbleDiameterB; }
            set { dWobbleDiameterB = value; }
        }
        public double WobbleDist
        {
            get { return dWobbleDist; }
            set { dWobbleDist = value; }
        }
        public int ProMode_CoolDelay
        {
            get { return nProMode_CoolDelay; }
            set { nProMode_CoolDelay = value; }
        }

        public bool EnSkyWrite
        {
            get { return bEnSkyWrite; }
            set { bEnSkyWrite = value; }
        }

        public int SkyWriteMode
        {
            get { return nSkyWriteMode; }
            set { nSkyWriteMode = value; }
        }

        public double SkyWriteLimitAngle
        {
            get { return dSkyWriteLimitAngle; }
            set { dSkyWriteLimitAngle = value; }
        }

        public int SkyWriteNprev
        {
            get { return nSkyWriteNprev; }
            set { nSkyWriteNprev = value; }
        }

        public int SkyWriteNpost
        {
            get { return nSkyWriteNpost; }
            set { nSkyWriteNpost = value; }
        }

        public double SkyWriteTimelag
        {
            get { return dSkyWriteTimelag; }
            set { dSkyWriteTimelag = value; }
        }
        public int SkyWriteLaserOnShift
        {
            get { return nSkyWriteLaserOnShift; }
            set { nSkyWriteLaserOnShift = value; }
        }

        public bool EnSelfCurveTol
        {
            get { return bEnSelfCurveTol; }
            set { bEnSelfCurveTol = value; }
        }
        public double SelfCurveTol
        {
            get { return dSelfCurveTol; }
            set { dSelfCurveTol = value; }
        }
        /// <summary>
        /// Backed by bOptimize, so renaming either one means checking both names.
        /// </summary>
        public bool EnOptimize
        {
            get { return bOptimize; }
            set { bOptimize = value; }
        }
        public double OptimizeScanberBiDirOffset
        {
            get { return dScanberBiDirOffset; }
            set { dScanberBiDirOffset = value; }
        }

        /// <summary>
        /// Backed by bEnStepMode, and MarkStepDis below is backed by dMarkStep.
        /// </summary>
        public bool EnMarkStepMode
        {
            get { return bEnStepMode; }
            set { bEnStepMode = value; }
        }
        public double MarkStepDis
        {
            get { return dMarkStep; }
            set { dMarkStep = value; }
        }

        /// <summary>
        /// Together with the paired ratio and length properties, these expose the ramp fields one
        /// for one without any conversion.
        /// </summary>
        public bool EnPowerRampAcc
        {
            get { return bEnPowerRampAcc; }
            set { bEnPowerRampAcc = value; }
        }
        public double PowerRampAccStartRatio
        {
            get { return dPowerRampAccStartRatio; }
            set { dPowerRampAccStartRatio = value; }
        }

        public double PowerRampAccLen
        {
            get { return dPowerRampAccLen; }
            set { dPowerRampAccLen = value; }
        }

        public bool EnPowerRampDec
        {
            get { return bEnPowerRampDec; }
            set { bEnPowerRampDec = value; }
        }

        public double PowerRampDecStartRatio
        {
            get { return dPowerRampDecStartRatio; }
            set { dPowerRampDecStartRatio = value; }
        }

        public double PowerRampDecLen
        {
            get { return dPowerRampDecLen; }
            set { dPowerRampDecLen = value; }
        }
        public bool EnSpeedRampAcc
        {
            get { return bEnSpeedRampAcc; }
            set { bEnSpeedRampAcc = value; }
        }
        public double SpeedRampAccStartRatio
        {
            get { return dSpeedRampAccStartRatio; }
            set { dSpeedRampAccStartRatio = value; }
        }
        public double SpeedRampAccLen
        {
            get { return dSpeedRampAccLen; }
            set { dSpeedRampAccLen = value; }
        }

        public bool EnSpeedRampDec
        {
            get { return bEnSpeedRampDec; }
            set { bEnSpeedRampDec = value; }
        }


        public double SpeedRampDecStartRatio
        {
            get { return dSpeedRampDecStartRatio; }
            set { dSpeedRampDecStartRatio = value; }
        }
        public double SpeedRampDecLen
        {
            get { return dSpeedRampDecLen; }
            set { dSpeedRampDecLen = value; }
        }
        public bool EnFreqRampAcc
        {
            get { return bEnFreqRampAcc; }
            set { bEnFreqRampAcc = value; }
        }
        public double FreqRampAccStartRatio
        {
            get { return dFreqRampAccStartRatio; }
            set { dFreqRampAccStartRatio = value; }
        }
        public double FreqRampAccLen
        {
            get { return dFreqRampAccLen; }
            set { dFreqRampAccLen = value; }
        }

        public bool EnFreqRampDec
        {
            get { return bEnFreqRampDec; }
            set { bEnFreqRampDec = value; }
        }

        public double FreqRampDecStartRatio
        {
            get { return dFreqRampDecStartRatio; }
            set { dFreqRampDecStartRatio = value; }
        }
        public double FreqRampDecLen
        {
            get { return dFreqRampDecLen; }
            set { dFreqRampDecLen = value; }
        }

        /// <summary>
        /// Builds thirteen "label,value" lines, each ending in CRLF, with Chinese labels for pen
        /// number, loop count, mark speed, frequency, power, four delays, jump speed, minimum and
        /// maximum jump delay, and the jump length limit. The frequency is divided by 1000.0, so a
        /// default pen prints 20. Numbers are formatted with the current culture. The name, color
        /// and advanced settings are left out.
        /// </summary>
        public string GetDataString()
        {
            return string.Format("笔号,{0}\r\n标刻次数,{1}\r\n标刻速度(毫米/秒),{2}\r\n频率(KHz),{3}\r\n功率,{4}\r\n开光延时,{5}\r\n关光延时,{6}\r\n结束延时,{7}\r\n转角延时,{8}\r\n跳转速度(毫米/秒),{9}\r\n最小延时,{10}\r\n最大延时,{11}\r\n极限长度(毫米),{12}\r\n",
              nPenNo, nMarkLoop, dMarkSpeed, (dFreq / 1000.0), dPowerRatio, nStartTC, nLaserOffTC, nEndTC, nPolyTC, dJumpSpeed, nMinJumpDelayTCUs, nMaxJumpDelayTCUs, dJumpLengthLimit);
        }
    }
}
