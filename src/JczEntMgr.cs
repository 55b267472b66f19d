/*
 * Wraps one kernel entity-manager handle and keeps a managed cache of its state for the UI: a
 * per-entity info array with overall bounds, the current pick summary, the current layer and that
 * layer's guide lines. Almost every editing method follows one path: call the kernel, then
 * RefreshAllEnInfo, then RefreshCurPickEntInfo, then set the modified flag. The entity array must
 * be reloaded first because the pick refresh copies flags into it by its length. Each refresh
 * raises its own change event. Other groups of methods read and write layer mark-mode bit words as
 * a whole, get and set pen parameters, cut a layer into guide-line boxes and align entities.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using JczEz3Base;
using static JczEz3Base.Ez3Kernel;
using JczMath;
using JczTool;
using System.Windows.Forms;
using System.IO;
using System.Drawing;
using JczControl;
using System.Runtime.InteropServices;

#pragma warning disable CA1416

namespace LanveVio
{
	/// <summary>
	/// Owns the kernel handle in m_idEM from construction until Dispose. The cached fields below
	/// are only as fresh as the last Refresh call, so readers such as AllEntCount, PickEntBox or
	/// GetFirstPickEntIndex match the kernel only after a refresh.
	/// </summary>
	public class JczEntMgr
	{
		/// <summary>
		/// Kernel handle made in the constructor. Zero means none, which Dispose checks so that a
		/// second Dispose does not free it again.
		/// </summary>
		E3_ID m_idEM = (E3_ID)0;
		/// <summary>
		/// Per-entity cache filled by RefreshAllEnInfo. It is null, not empty, when the kernel
		/// reports no entities, so loops must check for null. Positions here are the indices that
		/// ChangeEntProp and PickEntByIndex take.
		/// </summary>
		LorroviaEntListInfo[] m_infoAllEnt = null;
		/// <summary>
		/// Guide lines of the current layer as loaded by RefreshCurLayerGuideLine. Null when the
		/// layer has none.
		/// </summary>
		GuideLine[] m_guildLines = null;

		public List<String> LayerNameList
		{
			get { return m_strLayerNameList; }
			set { m_strLayerNameList = value; }
		}

		/// <summary>
		/// Split-mode codes kept in m_nSplitType and exposed through LasrDataSplitType. This class
		/// only stores the value.
		/// </summary>
		public const int SPLIT_BYSIZE = 0;
		public const int SPLIT_BYGUIDELINE = 1;
		public const int SPLIT_BYENT = 2;
		public const int SPLIT_BYENTBOX = 3;
		int m_nSplitType = SPLIT_BYENT;
		int m_nSplitPen = 0;

		/// <summary>
		/// Overall bounds from the last RefreshAllEnInfo that found entities. When the count drops
		/// to zero, the previous box is kept.
		/// </summary>
		Box2d m_boxAllEnt = null;
		int m_nPickEntCount = 0;
		/// <summary>
		/// Null whenever the last pick refresh found nothing picked. ArrayPickEnt2 uses a null box
		/// as its "nothing picked" test.
		/// </summary>
		Box2d m_boxPickEnt = null;
		double m_dPickZ = 0;
		double m_dPickA = 0;
		/// <summary>
		/// Starts at -1. ChangePickEntPenNo writes here directly when nothing is picked, and
		/// RefreshCurPickEntInfo passes it to the kernel by ref without resetting it.
		/// </summary>
		int m_nPickEntPenNo = -1;
		E3_ID m_idPickEntFirst = (E3_ID)0;

		List<String> m_strLayerNameList = null;

		E3_ID m_idCurLayer = (E3_ID)0;
		int m_nCurLayerIndex = 0;
		string m_strCurLayerName = "";
		Box2d m_boxCurLayerAllEnt = null;

		bool m_bEnAutoChangeStartPosMode = false;
		double m_dAutoChangeStartPosMinScale = 2.0;
		double m_dAutoChangeStartPosMinLineLength = 0.02;

		double m_dCloseLineLimitDis = 0.0001;

		double m_dKeyboardMoveEntityDis = 0.1;
		double m_dKeyboardRotateEntityAngle = 30.0;
		double m_dKeyboardMoveEntityBigScale = 10.0;

		public string CurLayerName { get { return m_strCurLayerName; } }
		public E3_ID CurLayerId { get { return m_idCurLayer; } }

		public string FileNameType { get; set; }

		public double KeyboardMoveEntityDis
		{
			get { return m_dKeyboardMoveEntityDis; }
			set { m_dKeyboardMoveEntityDis = value; }
		}

		public double KeyboardRotateEntityAngle
		{
			get { return m_dKeyboardRotateEntityAngle; }
			set { m_dKeyboardRotateEntityAngle = value; }
		}

		public double KeyboardMoveEntityBigScale
		{
			get { return m_dKeyboardMoveEntityBigScale; }
			set { m_dKeyboardMoveEntityBigScale = value; }
		}

		bool m_bUseExtendMarkPointsData = false;
		public bool UseExtendMarkPointsData
		{
			get { return m_bUseExtendMarkPointsData; }
			set { m_bUseExtendMarkPointsData = value; }
		}

		int m_nEditIndex = 0; 
		public int MultiMarkPointsCurEditIndex
		{
			get { return m_nEditIndex; }
			set { m_nEditIndex = value; }
		}

		bool m_bMultiMode = false;
		public bool MultiMarkPointsMode
		{
			get { return m_bMultiMode; }
			set { m_bMultiMode = value; }
		}

		/// <summary>
		/// One expansion entry for each pen number 0 to 255. The pen get and set methods read and
		/// write nParamExpand0 at index nPenNo only inside that range.
		/// </summary>
		PenParamExpand[] m_stuPenParamExpandList = new PenParamExpand[256];
		public PenParamExpand[] PenParamExpandList
		{
			get { return m_stuPenParamExpandList; }
			set { m_stuPenParamExpandList = value; }
		}

		LorroviaFontMgr m_fontMgr = new LorroviaFontMgr();
		public LorroviaFontMgr FontMgr
		{
			get { return m_fontMgr; }
			set { m_fontMgr = value; }
		}

		string m_strCurFileName = "";
		public string StrCurFileName
		{
			get { return m_strCurFileName; }
			set { m_strCurFileName = value; }
		}

		bool m_bIsModify = false;
		public bool IsModify
		{
			get { return m_bIsModify; }
			set { m_bIsModify = value; }
		}

		bool m_bShowAllLayer = false;
		public bool ShowAllLayer
		{
			get { return m_bShowAllLayer; }
			set { m_bShowAllLayer = value; }
		}

		/// <summary>
		/// Maps each type to a language key plus an English fallback for JLangFile.Str. SUPERTEXT
		/// reuses the TEXT key, so both show the same name, and every unlisted type gets the
		/// UNKNOWN entry.
		/// </summary>
		public static string GetEntTypeName(JEntType nType)
		{
			switch (nType)
			{
				case JEntType.CURVE2D:
					return JLangFile.Str("CURVE", "Curve");
				case JEntType.POINT2D:
					return JLangFile.Str("POINT", "Point");
				case JEntType.RECT2D:
					return JLangFile.Str("RECT", "Rect");
				case JEntType.CIRCLE2D:
					return JLangFile.Str("CIRCLE", "Circle");
				case JEntType.SPIRAL2D:
					return JLangFile.Str("SPIRAL", "Spiral");
				case JEntType.ELLIPSE2D:
					return JLangFile.Str("ELLPISE", "Ellipse");
				case JEntType.POLYGON2D:
					return JLangFile.Str("POLYGON", "Polygon");
				case JEntType.GROUP:
					return JLangFile.Str("GROUP", "Group");
				case JEntType.HATCH_GROUP:
					return JLangFile.Str("HATCH", "Hatch");
				case JEntType.BITMAP:
					return JLangFile.Str("BMPFILE", "Bitmap");
				case JEntType.VECTORFILE:
					return JLangFile.Str("VECTORFILE", "Vector file");
				case JEntType.TEXT:
					return JLangFile.Str("TEXT", "Text");
				case JEntType.PATHTEXT:
					return JLangFile.Str("PATHTEXT", "Path text");
				case JEntType.CIRCLETEXT:
					return JLangFile.Str("CIRCLETEXT", "Circle text");
				case JEntType.COMBINE:
					return JLangFile.Str("COMBINE", "Combine");
				case JEntType.TIMERDELAY:
					return JLangFile.Str("TIMER", "Timer");
				case JEntType.IOINPUT:
					return JLangFile.Str("IOINPUT", "Input");
				case JEntType.IOOUTPUT:
					return JLangFile.Str("IOOUTPUT", "Output");
				case JEntType.EXTAXIS:
					return JLangFile.Str("EXTAXIS", "Extand axis");
				case JEntType.FLYMOVEDIST:
					return JLangFile.Str("ENCODERDIST", "Encoder");
				case JEntType.SUPERTEXT:
					return JLangFile.Str("TEXT", "Text");
				case JEntType.JUMPINDEX:
					return JLangFile.Str("JUMPINDEX", "JumpIndex");
				case JEntType.CCD:
					return JLangFile.Str("CCD", "CCD");
				case JEntType.IOINPUTJUMP:
					return JLangFile.Str("IOINPUTJUMP", "Input Jump");
				default:
					return JLangFile.Str("UNKNOWN", "Unknow");
			}
		}

		/// <summary>
		/// Returns an index into an image list kept elsewhere. PATHTEXT and CIRCLETEXT share 11,
		/// and SUPERTEXT shares 10 with TEXT. Types without a case, such as SPIRAL2D or CCD, return
		/// -1, which callers must treat as no image.
		/// </summary>
		public static int GetEntTypeImageIndex(JEntType nType)
		{
			switch (nType)
			{
				case JEntType.CURVE2D:
					return 0;
				case JEntType.POINT2D:
					return 1;
				case JEntType.RECT2D:
					return 2;
				case JEntType.CIRCLE2D:
					return 3;
				case JEntType.ELLIPSE2D:
					return 4;
				case JEntType.POLYGON2D:
					return 5;
				case JEntType.GROUP:
					return 12;
				case JEntType.HATCH_GROUP:
					return 7;
				case JEntType.BITMAP:
					return 8;
				case JEntType.VECTORFILE:
					return 9;
				case JEntType.TEXT:
					return 10;
				case JEntType.PATHTEXT:
					return 11;
				case JEntType.CIRCLETEXT:
					return 11;
				case JEntType.COMBINE:
					return 6;
				case JEntType.TIMERDELAY:
					return 13;
				case JEntType.IOINPUT:
					return 14;
				case JEntType.IOOUTPUT:
					return 15;
				case JEntType.EXTAXIS:
					return 17;
				case JEntType.FLYMOVEDIST:
					return 18;
				case JEntType.SUPERTEXT:
					return 10;
				default:
					return -1;
			}
		}

		/// <summary>
		/// Saved DisableMark value that SetSplitPen restores. A single value serves every pen. It
		/// starts true, so a restore call made without an earlier disable call leaves the pen
		/// disabled.
		/// </summary>
		bool m_bSplitPenLastEnableState = true;

		/// <summary>
		/// The unit type is handed to the kernel when the manager is made. The current layer is
		/// read at once so that CurLayerIndex, CurLayerId and CurLayerName are set before any file
		/// is opened.
		/// </summary>
		public JczEntMgr(int nUnitType)
		{
			m_idEM = Ez3Kernel.E3_CreateEntMgr(nUnitType);
			GetCurLayer(ref m_nCurLayerIndex, ref m_idCurLayer);
		}

		/// <summary>
		/// Frees the kernel manager and zeroes the handle. Any later call that passes m_idEM sends
		/// a zero handle.
		/// </summary>
		public void Dispose()
		{
			if (m_idEM != (E3_ID)0)
			{
				Ez3Kernel.E3_FreeEntMgr(m_idEM);
				m_idEM = (E3_ID)0;
			}
		}

		//------------------------------------------------------------------
		public int LasrDataSplitType { get { return m_nSplitType; }set { m_nSplitType = value; } }
		public int SplitBoxPen { get { return m_nSplitPen; } set { m_nSplitPen = value; } }

		public GuideLine[] GuildLines { get { return m_guildLines; }set { m_guildLines = value; } }

		public E3_ID ID { get { return m_idEM; } set { m_idEM = value; } }
		public LorroviaEntListInfo[] InfoAllEnt { get { return m_infoAllEnt; } set { m_infoAllEnt = value; } }
		public int CurLayerIndex { get { return m_nCurLayerIndex; } }
		public int PickEntPenNo { get { return m_nPickEntPenNo; } }
		/// <summary>
		/// Zero when the cache is null, which is how a document with no entities appears after
		/// RefreshAllEnInfo.
		/// </summary>
		public int AllEntCount
		{
			get
			{
				if (m_infoAllEnt == null)
					return 0;
				return m_infoAllEnt.Length;
			}
		}
		public Box2d CurLayerBox { get { return m_boxCurLayerAllEnt; } }
		public Box2d AllEntBox { get { return m_boxAllEnt; } }
		public int PickEntCount { get { return m_nPickEntCount; } }
		public Box2d PickEntBox { get { return m_boxPickEnt; } }
		public double PickEntZ { get { return m_dPickZ; } }
		public double PickEntA { get { return m_dPickA; } }
		public E3_ID PickEntFirst { get { return m_idPickEntFirst; } }


		//------------------------------------------------------------------

		bool m_bShowPsoParam = false;
		public bool ShowPsoParam { get { return m_bShowPsoParam; } set { m_bShowPsoParam = value; } }
		public bool EnAutoChangeStartPosMode { get { return m_bEnAutoChangeStartPosMode; } set { m_bEnAutoChangeStartPosMode = value; } }
		public double AutoChangeStartPosMinScale { get { return m_dAutoChangeStartPosMinScale; }set { m_dAutoChangeStartPosMinScale = value; } }
		public double AutoChangeStartPosMinLineLength { get { return m_dAutoChangeStartPosMinLineLength; }set { m_dAutoChangeStartPosMinLineLength = value; } }

		public double CloseLineLimitDis { get { return m_dCloseLineLimitDis; }set { m_dCloseLineLimitDis = value; } }

		/// <summary>
		/// Uses the cached pick count as a quick gate, then scans the cached flags and returns the
		/// lowest picked index, or -1. Both values come from the last RefreshCurPickEntInfo.
		/// </summary>
		public int GetFirstPickEntIndex()
		{
			if (m_infoAllEnt == null|| m_nPickEntCount<=0)
				return -1;
			for(int i=0;i< m_infoAllEnt.Length;i++)
			{
				if (m_infoAllEnt[i].IsPick())
					return i;
			}
			return -1;
		}

		bool m_bShowBackImage = false;
		public bool ShowBackImage { get { return m_bShowBackImage; } set { m_bShowBackImage = value; } }

		/// <summary>
		/// The result holds one slot per cached entity: 1 for picked, 0 otherwise. This is the same
		/// flag layout PickEntByIndex accepts. Null means nothing is picked or there is no cache.
		/// </summary>
		public int[] GetAllPickEntIndexList()
		{
			if (m_infoAllEnt == null || m_nPickEntCount <= 0)
				return null;
			int[] EntIndexlist = new int[m_infoAllEnt.Length];
			for (int i = 0; i < m_infoAllEnt.Length; i++)
			{
				if (m_infoAllEnt[i].IsPick())
					EntIndexlist[i] = 1;
			}
			return EntIndexlist;
		}

		/// <summary>
		/// Linear search that compares each cached id as an unsigned 64-bit value. Returns the
		/// first matching position, or -1.
		/// </summary>
		public int FindEntIndex(E3_ID idEnt)
		{
			if (m_infoAllEnt == null)
				return -1;
			for (int i = 0; i < m_infoAllEnt.Length; i++)
			{
				if (m_infoAllEnt[i].idEnt == (ulong)idEnt)
					return i;
			}
			return -1;
		}

		//文件类型的读取
		public bool GetBmpFileType(ref E3_ID BmpEnt, ref string strFileType)
		{
			// Only the first picked entity counts: if it is not a bitmap, the method returns false
			// at once. If nothing is picked, the kernel is still asked with a zero id and its
			// status decides the result.
			if (m_infoAllEnt == null)
				return false;
			BmpEnt = (E3_ID)0;
			for (int i = 0; i < m_infoAllEnt.Length; i++)
			{
				if (m_infoAllEnt[i].IsPick())
				{
					if (JEntType.BITMAP == (JEntType)m_infoAllEnt[i].type)
					{
						BmpEnt = m_infoAllEnt[i].GetEntId();
						break;
					}
					else
						return false;
				}
			}

			// The kernel call fills every bitmap setting, but only the file name is used here; the
			// other locals just receive values the call's signature requires. GrayCurveBuf and
			// GrayScaleBuf are sized 20 and 256 for the kernel to write into.
			string strFile= "";
			bool bBidir = false;
			double dBiDirOffset = 0;
			bool bDrillMode = false;
			double dDrillTime = 1;
			bool bScanY = false;
			bool bPixelPower = false;
			bool bFixedDPI = false;
			int nDpiX = 0;
			int nDpiY = 0;
			bool bDynFile = false;
			bool bFixedX = false;
			bool bFixedY = false;
			double dSizeX = 0;
			double dSizeY = 0;
			int nFixedPosition = 0;
			bool bGray = false;
			bool bInvert = false;
			bool bDither = false;
			bool bOptimize = false;
			bool bLineOffset = false;
			bool bLineIncrement = false;
			int nLineIncrement = 0;

			int nMinLowGrayPt= 0;
			bool bDisableMarkLowGrayPt = false;

			double dAccDist = 0;
			double dDecDist = 0;

			int GrayCurvePt = 0;

			Point[] GrayCurveBuf = new Point[20];
			byte[] GrayScaleBuf = new byte[256];

			E3_ERR ret = Ez3KernelPrime.E3_GetEntBmpFileInfo(BmpEnt, ref strFile, ref bBidir, ref dBiDirOffset, ref bDrillMode, ref dDrillTime, ref bScanY, ref bPixelPower, ref bFixedDPI, ref nDpiX, ref nDpiY, ref bDynFile, ref bFixedX, ref bFixedY, ref dSizeX, ref dSizeY, ref nFixedPosition, ref bGray, ref bInvert, ref bDither, ref bOptimize, ref bLineOffset, ref bLineIncrement, ref nLineIncrement, ref nMinLowGrayPt, ref bDisableMarkLowGrayPt, ref dAccDist, ref dDecDist, ref GrayCurvePt, GrayCurveBuf, GrayScaleBuf);

			if (ret != E3_ERR.noerr)
			{
				return false;
			}
			// The type is the text after the last dot, so "logo.png" gives "png". For a name with
			// no dot, LastIndexOf returns -1, so Substring(0) returns the whole path.
			strFileType=strFile.Substring (strFile.LastIndexOf('.') + 1);
		return true;
		}

		public bool GetBmpEntData(ref E3_ID BmpEnt, ref int ImageW, ref int ImageH, ref int ImageScanW, ref int ImageBitCount, ref byte[] Imagedata)
		{
			if (m_infoAllEnt == null)
				return false;
			// Same first-picked-bitmap rule as GetBmpFileType. The pixel buffer and its sizes come
			// back through the ref parameters. False means either a non-bitmap pick or a kernel
			// error.
			BmpEnt = (E3_ID)0;
			for (int i = 0; i < m_infoAllEnt.Length; i++)
			{
				if (m_infoAllEnt[i].IsPick())
				{
					if (JEntType.BITMAP == (JEntType)m_infoAllEnt[i].type)
					{
						BmpEnt = m_infoAllEnt[i].GetEntId();
						break;
					}
					else
						return false;
				}
			}

			E3_ERR ret = Ez3KernelPrime.E3_GetEntBmpFileData(BmpEnt, ref ImageW, ref ImageH, ref ImageScanW, ref ImageBitCount, ref Imagedata);
			if (ret != E3_ERR.noerr)
				return false;
			return true;
		}

		public bool SetBmpEntData(E3_ID BmpEnt, int ImageW, int ImageH, int ImageScanW, int ImageBitCount, byte[] Imagedata)
		{
			// Writes a pixel buffer back to a given bitmap entity. No cache refresh happens and
			// the modified flag is not set here, so the caller must refresh.
			E3_ERR ret = Ez3KernelPrime.E3_SetEntBmpFileData(BmpEnt, ImageW, ImageH, ImageScanW, ImageBitCount, Imagedata);
			if (ret != E3_ERR.noerr)
				return false;
			return true;
		}

		public bool SaveFile(string strFile, bool bSelect, bool bPreImage, string strAuthor, string strTime, string strNotes)
		{
			// A failed save keeps the file name and the modified flag as they were.
			if (Ez3Kernel.E3_SaveEntMgrToFile(strFile, m_idEM, bSelect, bPreImage, strAuthor, strTime, strNotes) != E3_ERR.noerr)
				return false;

			m_strCurFileName = strFile;
			m_bIsModify = false;
			return true;
		}

		public bool OpenFile(string strFile)
		{
			// The caches are refreshed even when opening fails, so the display matches whatever
			// the kernel now holds. The file name and the modified flag change only on success.
			E3_ERR ret = Ez3Kernel.E3_OpenFileToEntMgr(strFile, m_idEM, false, false);

			RefreshAllEnInfo();
			RefreshCurPickEntInfo();
			RefreshCurLayerInfo();
			if (ret != E3_ERR.noerr)
				return false;
			m_strCurFileName = strFile;
			m_bIsModify = false;
			return true;
		}

		public bool AddModeOpenFile(string strFile)
		{
			// Same as OpenFile but with the kernel's append flag set. The document is marked
			// modified even when loading fails, and m_strCurFileName keeps the earlier name.
			E3_ERR ret = Ez3Kernel.E3_OpenFileToEntMgr(strFile, m_idEM, true, false);
			RefreshAllEnInfo();
			RefreshCurPickEntInfo();
			RefreshCurLayerInfo();
			m_bIsModify = true;
			if (ret == E3_ERR.noerr)
				return true;
			return false;
		}

		/// <summary>
		/// Variant of OpenFile that can skip the pick refresh. The entity cache is still reloaded,
		/// but without the pick refresh the cached pick count, box and flags are not read from the
		/// kernel for the new content.
		/// </summary>
		public bool OpenFile(string strFile,bool EnRefreshCurPickEntInf)
		{
			E3_ERR ret = Ez3Kernel.E3_OpenFileToEntMgr(strFile, m_idEM, false, false);
			RefreshAllEnInfo();
			if (EnRefreshCurPickEntInf)
				RefreshCurPickEntInfo();
			RefreshCurLayerInfo();
			if (ret != E3_ERR.noerr)
				return false;
			m_strCurFileName = strFile;
			m_bIsModify = false;
			return true;
		}

		public bool ImportFile(string strFile)
		{
			// Any exception from the import or the refreshes is swallowed and reported as false.
			// If it is thrown after the kernel call, the caches may be only partly reloaded and
			// the modified flag may not be set.
			try {
				E3_ERR ret = Ez3Kernel.E3_ImportFileToEntMgr(strFile, m_idEM, true, JLangFile.Str("IMPORTFILE","Import file"));
				RefreshAllEnInfo();
				RefreshCurPickEntInfo();
				RefreshCurLayerInfo();
				m_bIsModify = true;
				if (ret == E3_ERR.noerr)
					return true;
				return false;
			} catch { return false; }
		}

		//===============================================================

		public bool DrawInDC(IntPtr dc, int bmpwidth, int bmpheight, double dLogOriginX, double dLogOriginY, double dLogScale)
		{
			// Reads the current layer through GetCurLayer, which also updates the cached layer
			// fields. A failure shows a message box and nothing is drawn.
			int CurLayer = 0;
			E3_ID idLayer = (E3_ID)0;
			if (!GetCurLayer(ref CurLayer, ref idLayer))
			{
				MessageBox.Show("DrawInDC GetCurLayer Error");
				return false;
			}
			// In all-layer mode every layer is drawn into the same DC in index order, with flag 1
			// for each layer whose index is not the current one. The first kernel error stops the
			// loop, so later layers are not drawn.
			if (m_bShowAllLayer)
			{
				E3_ID[] LayerIdList = GetAllLayerId();
				for (int i = 0; i < LayerIdList.Length; i++)
				{
					int nFlags = 0;
					if (CurLayer != i)
						nFlags |= 1;//只要当前图层，把不是当前层的图层影藏
					E3_ERR ret = Ez3KernelPrime.E3_DrawEnt(dc, LayerIdList[i], nFlags, bmpwidth, bmpheight, dLogOriginX, dLogOriginY, dLogScale, false,null);
					if (ret != E3_ERR.noerr)
						return false;
				}
				return true;
			}
			else
			{
				// Default mode draws only the current layer, with no flags.
				E3_ERR ret = Ez3KernelPrime.E3_DrawEnt(dc, idLayer, 0, bmpwidth, bmpheight, dLogOriginX, dLogOriginY, dLogScale, false,null);
				if (ret != E3_ERR.noerr)
					return false;
				return true;
			}
		}

		public bool DrawPickEntInDC(IntPtr dc, int bmpwidth, int bmpheight, double dLogOriginX, double dLogOriginY, double dLogScale, Matrix2d mtxTran)
		{
			int CurLayer = 0;
			E3_ID idLayer = (E3_ID)0;
			if (!GetCurLayer(ref CurLayer, ref idLayer))
			{
				MessageBox.Show("DrawPickEntInDC GetCurLayer Error");
				return false;
			}
			// Draws only the picked entities of the current layer (flag 1 with the picked switch
			// set). A null matrix passes null to the kernel; otherwise the matrix's Values array
			// is passed.
			if (mtxTran == null)
			{
				E3_ERR ret = Ez3KernelPrime.E3_DrawEnt(dc, idLayer, 1, bmpwidth, bmpheight, dLogOriginX, dLogOriginY, dLogScale, true,null);
				if (ret != E3_ERR.noerr)
					return false;
				return true;
			}
			else
			{
				E3_ERR ret = Ez3KernelPrime.E3_DrawEnt(dc, idLayer, 1, bmpwidth, bmpheight, dLogOriginX, dLogOriginY, dLogScale, true, mtxTran.Values);
				if (ret != E3_ERR.noerr)
					return false;
				return true;
			}
		}

		public bool DrawEntNodeInDC(IntPtr dc,E3_ID idEnt, int flag, int bmpwidth, int bmpheight, double dLogOriginX, double dLogOriginY, double dLogScale, Matrix2d mtxTran)
		{
			// Draws one entity's nodes with the given flag. It uses the same null-matrix rule as
			// DrawPickEntInDC.
			if (mtxTran == null)
			{
				E3_ERR ret = Ez3KernelPrime.E3_DrawEntNodeInDC(dc, idEnt, flag,bmpwidth, bmpheight, dLogOriginX, dLogOriginY, dLogScale, null);
				if (ret != E3_ERR.noerr)
					return false;
				return true;
			}
			else
			{
				E3_ERR ret = Ez3KernelPrime.E3_DrawEntNodeInDC(dc, idEnt, flag, bmpwidth, bmpheight, dLogOriginX, dLogOriginY, dLogScale, mtxTran.Values);
				if (ret != E3_ERR.noerr)
					return false;
				return true;
			}
		}

		//===============================================================

		public Box2d GetPickParam(ref int nPickCount, ref int nPenNo)
		{
			// Returns cached values only, so call RefreshCurPickEntInfo first if the kernel
			// selection may have changed. The box is null when nothing is picked.
			nPickCount = m_nPickEntCount;
			nPenNo = m_nPickEntPenNo;
			return m_boxPickEnt;
		}

		public void PickByBox(double x1, double y1, double x2, double y2, double fPickTol, bool bCtrlDown, bool bShiftDown)
		{
			// The Ctrl and Shift states are passed through unchanged. The pick cache is then
			// reloaded so that PickEntCount and the per-entity flags match the kernel.
			Ez3KernelPrime.E3_PickByBox(m_idEM, x1, y1, x2, y2, fPickTol, bCtrlDown, bShiftDown);
			RefreshCurPickEntInfo();
		}

		public void PickEntByIndex(int[] nBufPick)
		{
			// The array holds one flag per entity, and its length is sent as the count, so it
			// should match AllEntCount. A null array is ignored and nothing is refreshed.
			if (nBufPick == null)
				return;
			Ez3KernelPrime.E3_PickEntByIndex(m_idEM, nBufPick.Length, nBufPick);
			RefreshCurPickEntInfo();
		}
		public void PickEntByEntNameList(string[] EntNameList)
		{
			// Builds a flag array the size of the cache and marks every entity whose name equals
			// any listed name, so all entities with a duplicate name are marked. Assumes the cache
			// is loaded.
			int[] EnablePickIndex = new int[m_infoAllEnt.Length];
			//保存的名称列表，与当前实体列表中的名称匹配
			for (int i = 0; i < EnablePickIndex.Length; i++)
			{
				string EntName = m_infoAllEnt[i].Name();
				for (int j = 0; j < EntNameList.Length; j++)
				{
					if (EntName == EntNameList[j])
					{
						EnablePickIndex[i] = 1;
						break;
					}
				}
			}
			PickEntByIndex(EnablePickIndex);
		}

		public void GetPickEntList(ref int PickEntCount, ref E3_ID[] PickEntIdList, ref int[] PickEntIndexList, ref string[] PickEntNameList)
		{
			// The outputs are parallel arrays: position k holds the id, cache index and name of
			// the k-th picked entity in cache order. With a null cache the count is 0 and the
			// arrays are left as passed in.
			PickEntCount = 0;
			List<E3_ID> lstPickEntId = new List<E3_ID>();
			List<int> lstPickEntIndex = new List<int>();
			List<string> lstPickEntName = new List<string>();
			if (m_infoAllEnt == null)
				return;
			for (int i = 0; i < m_infoAllEnt.Length; i++)
			{
				if (m_infoAllEnt[i].IsPick())
				{
					lstPickEntId.Add(m_infoAllEnt[i].GetEntId());
					lstPickEntIndex.Add(i);
					lstPickEntName.Add(m_infoAllEnt[i].Name());
					++PickEntCount;
				}
			}
			PickEntIdList = lstPickEntId.ToArray();
			PickEntIndexList = lstPickEntIndex.ToArray();
			PickEntNameList = lstPickEntName.ToArray();
		}

		public void GetEntIsOnlyOnePickedByName(string EntityName, ref bool IsOnlyOne, ref bool IsPicked)
		{
			// Counts exact name matches; IsOnlyOne is true only for exactly one. IsPicked takes
			// the flag of the last match, or stays as passed when there is none. Assumes a loaded
			// cache.
			int NumberRepeat = 0;
			for (int i = 0; i < m_infoAllEnt.Length; i++)
			{
				if (m_infoAllEnt[i].Name() == EntityName)
				{
					++NumberRepeat;
					IsPicked = m_infoAllEnt[i].IsPick();
				}
			}

			IsOnlyOne = (NumberRepeat == 1);
		}

		public void GetEntListByName(string SearchEntityName, bool IsSelectMode, bool IsFullName, bool IsStart, ref E3_ID[] EntList)
		{
			// Three match rules: the exact name when IsFullName, otherwise a prefix when IsStart
			// or a suffix when not. With IsSelectMode only picked entities count. An empty search
			// string matches every name in the prefix and suffix modes, because StartsWith and
			// EndsWith return true for it.
			EntList = null;
			if (m_infoAllEnt == null)
				return;
			List<E3_ID> lstEntId = new List<E3_ID>();
			for (int i = 0; i < m_infoAllEnt.Length; i++)
			{
				string EntityName = m_infoAllEnt[i].Name();
				if (IsFullName)
				{
					if (EntityName == SearchEntityName)
					{
						if (IsSelectMode && (!m_infoAllEnt[i].IsPick()))
							continue;

						lstEntId.Add((E3_ID)m_infoAllEnt[i].idEnt);
					}
				}
				else
				{
					if (IsStart)//前缀
					{
						if (EntityName.StartsWith(SearchEntityName))
						{
							if (IsSelectMode && (!m_infoAllEnt[i].IsPick()))
								continue;
							lstEntId.Add((E3_ID)m_infoAllEnt[i].idEnt);
						}
					}
					else//后缀
					{
						if (EntityName.EndsWith(SearchEntityName))
						{
							if (IsSelectMode && (!m_infoAllEnt[i].IsPick()))
								continue;
							lstEntId.Add((E3_ID)m_infoAllEnt[i].idEnt);
						}
					}
				}
			}
			EntList = lstEntId.ToArray();
		}

		public void MovePickEntToIndex(int nIndex)
		{
			// Moves the picked entities to position nIndex, with undo. It then reloads the entity
			// cache before the pick cache, because cache positions have shifted.
			Ez3KernelPrime.E3_MovePickEntToIndex(m_idEM, nIndex, true, JLangFile.Str("CHANGEORDER","Change Order"));
			RefreshAllEnInfo();
			RefreshCurPickEntInfo();
			m_bIsModify = true;
		}

		public void ChangePickEntPenNo(int nPenNo, bool bUndo, string strUndoName, bool bCtrl)
		{
			// Pen numbers outside 0 to 255, the range of PenParamExpandList, are ignored. With a
			// pick, the kernel changes every picked entity; with none, only the cached pen number
			// is updated. The document is marked modified in both cases.
			if (nPenNo < 0 || nPenNo > 255)
				return;
			if (m_nPickEntCount > 0)
			{
				Ez3KernelPrime.E3_SetAllPickEntPen(m_idEM, nPenNo, bUndo, strUndoName, bCtrl);
				RefreshAllEnInfo();
			}
			else
			{
				m_nPickEntPenNo = nPenNo;
			}
			RefreshCurPickEntInfo();
			m_bIsModify = true;
		}

		public void ChangePickEntPosZA(double z, double a, bool bUndo, string strUndoName)
		{
			// When the cached pick count is zero, nothing happens, not even a refresh.
			if (m_nPickEntCount > 0)
			{
				Ez3KernelPrime.E3_SetAllPickEntPosZA(m_idEM, z, a, bUndo, strUndoName);
				RefreshAllEnInfo();
				RefreshCurPickEntInfo();
				m_bIsModify = true;
			}
			
		}

		/// <summary>
		/// Values for PickEnt's nFlag; the names are spelled PCIK as they stand.
		/// </summary>
		public const int PCIK_ALL = 0;
		public const int PCIK_INVERT = 1;
		public const int PCIK_UNALL = 2;
		public const int PCIK_PEN = 3;

		public void PickEnt(int nFlag, int nParam)
		{
			// nFlag is one of the PCIK codes and nParam is passed through unchanged. The pick
			// cache is reloaded afterwards.
			Ez3KernelPrime.E3_PcikEntity(m_idEM, nFlag, nParam);
			RefreshCurPickEntInfo();
		}

		public void PickLock()
		{
			// Locks each picked entity with one kernel call per id taken from the cache. Only the
			// pick cache is refreshed; the entity cache is not reloaded here.
			int nPickCount = 0;
			E3_ID[] PickEntIdList = new E3_ID[0];
			int[] PickEntIndexList = new int[0];
			string[] PickEntNameList = new string[0];
			GetPickEntList(ref nPickCount, ref PickEntIdList, ref PickEntIndexList, ref PickEntNameList);

			for (int i = 0; i < nPickCount; i++)
			{
				Ez3KernelPrime.E3_SetEntityLock(PickEntIdList[i], true);
			}
			RefreshCurPickEntInfo();
		}

		public int GetPickLockCount()
		{
			// Asks the kernel about each picked id, so the lock count is live even though the pick
			// list comes from the cache.
			int LockCount = 0;
			int nPickCount = 0;
			E3_ID[] PickEntIdList = new E3_ID[0];
			int[] PickEntIndexList = new int[0];
			string[] PickEntNameList = new string[0];
			GetPickEntList(ref nPickCount, ref PickEntIdList, ref PickEntIndexList, ref PickEntNameList);
			for (int i = 0; i < nPickCount; i++)
			{
				bool IsLock = false;
				Ez3KernelPrime.E3_IsEntityLock(PickEntIdList[i], ref IsLock);
				if (IsLock)
					++LockCount;
			}
			return LockCount;
		}

		public int GetLockCount()
		{
			// Zero for a null or empty cache; otherwise one kernel query per cached entity.
			int lockCount = 0;
			if ((m_infoAllEnt == null) || (m_infoAllEnt.Length == 0))
				return lockCount;

			for (int i = 0; i < m_infoAllEnt.Length; i++)
			{
				bool IsLock = false;
				Ez3KernelPrime.E3_IsEntityLock(m_infoAllEnt[i].GetEntId(), ref IsLock);
				if (IsLock)
					lockCount++;
			}
			return lockCount;
		}

		public void PickUnLock()
		{
			int nPickCount = 0;
			E3_ID[] PickEntIdList = new E3_ID[0];
			int[] PickEntIndexList = new int[0];
			string[] PickEntNameList = new string[0];
			GetPickEntList(ref nPickCount, ref PickEntIdList, ref PickEntIndexList, ref PickEntNameList);

			for (int i = 0; i < nPickCount; i++)
			{
				Ez3KernelPrime.E3_SetEntityLock(PickEntIdList[i], false);
			}
			RefreshCurPickEntInfo();
		}

		public void PickUnLockAll()
		{
			// Unlocks every cached entity, then reloads the entity cache but not the pick cache.
			// Assumes the cache is loaded.
			for (int i = 0; i < m_infoAllEnt.Length; i++)
			{
				Ez3KernelPrime.E3_SetEntityLock(m_infoAllEnt[i].GetEntId(), false);
			}
			RefreshAllEnInfo();
		}

		public LorroviaNodePosParam GetPickPtNodeParamOnEnt(Pt2d pt, E3_ID pEnt, double dTol)
		{
			// Returns null when the kernel reports an error for pt on pEnt within dTol. Otherwise
			// the struct holds the entity, section chain, section and node index the kernel wrote.
			LorroviaNodePosParam stu = new LorroviaNodePosParam();
			E3_ERR ret = Ez3KernelPrime.E3_GetPickPtNodeParamOnEnt(pEnt, pt, dTol, ref stu.m_pEntity,
				ref stu.m_pSectChain, ref stu.m_pSect, ref stu.m_nNodeIndex);
			if (ret != E3_ERR.noerr)
				return null;
			return stu;
		}

		public E3_ID GetEntityByPickPoint(bool bOnlyCheckPick, Pt2d ptPick, double dTol)
		{
			// Hit test in document coordinates with tolerance dTol. The kernel's returned id is
			// passed through and no cache is touched.
			return Ez3KernelPrime.E3_GetEntityByPickPoint(m_idEM, bOnlyCheckPick, ptPick, dTol);
		}

		//===============================图层操作============================

		public int GetCurLayerCount(ref int nCurLayerIndex)
		{
			// Returns 0 on a kernel error, so a 0 result cannot tell a failure from an empty
			// manager. nCurLayerIndex also receives the current index.
			int nCount = 0;
			E3_ERR ret = Ez3Kernel.E3_GetLayerCount(m_idEM, ref nCount, ref nCurLayerIndex);
			if (ret != E3_ERR.noerr)
				return 0;
			return nCount;
		}

		public E3_ID[] GetAllLayerId()
		{
			int LayerCount = 0;
			int LayerIndex = 0;
			// Null when the count query fails or there are no layers. An entry whose id cannot be
			// fetched becomes a zero id, so the array always has LayerCount entries.
			E3_ERR ret = Ez3Kernel.E3_GetLayerCount(m_idEM, ref LayerCount, ref LayerIndex);
			if ((ret != E3_ERR.noerr) || LayerCount <= 0)
				return null;
			E3_ID[] LayerId = new E3_ID[LayerCount];
			for (int i = 0; i < LayerCount; i++)
			{
				E3_ID EntChildId = (E3_ID)0;
				ret = Ez3Kernel.E3_GetLayerId(m_idEM, i, ref EntChildId);

				if (ret != E3_ERR.noerr)
					LayerId[i] = (E3_ID)0;
				else
					LayerId[i] = EntChildId;
			}
			return LayerId;
		}
		public string [] GetAllLayerName()
		{
			int LayerCount = 0;
			int LayerIndex = 0;
			// Same walk as GetAllLayerId, but returns names read through a 256-character buffer.
			// An entry whose id lookup fails stays null.
			E3_ERR ret = Ez3Kernel.E3_GetLayerCount(m_idEM, ref LayerCount, ref LayerIndex);
			if ((ret != E3_ERR.noerr) || LayerCount <= 0)
				return null;
			String [] strTempLayerNameList = new string[LayerCount];
			for (int i = 0; i < LayerCount; i++)
			{
				E3_ID EntChildId = (E3_ID)0;
				ret = Ez3Kernel.E3_GetLayerId(m_idEM, i, ref EntChildId);
				if (ret == E3_ERR.noerr)
				{
					StringBuilder str = new StringBuilder(256);
					Ez3Kernel.E3_GetEntityName(EntChildId, str);
					strTempLayerNameList[i] = str.ToString();
				}
			}
			return strTempLayerNameList; 
		}

		public Boolean SelectLayerByName(string LayerName, ref int LayerIndex)
		{
			// Checks every layer rather than stopping at the first hit. With duplicate names,
			// SetCurLayer runs once per match, and the last matching layer ends up current with
			// its index in LayerIndex.
			Boolean FindFlag=false;
			E3_ID[] LayerIdList = GetAllLayerId();
			for (int i = 0; i < LayerIdList.Length; i++)
			{
				StringBuilder str = new StringBuilder(256);
				Ez3Kernel.E3_GetEntityName(LayerIdList[i], str);
				string EntityName = str.ToString();
				if (LayerName==EntityName)
				{
					this.SetCurLayer(i);
					LayerIndex = i;
					FindFlag = true;
				}
			}
			return FindFlag;
		}
		public int GetSelectLayerIndex(E3_ID SelectLayerId)
		{
			int LayerCount = 0;
			int LayerIndex = 0;
			// Returns -1 when no layer has the id, when the count query fails, or as soon as any
			// id lookup fails.
			E3_ERR ret = Ez3Kernel.E3_GetLayerCount(m_idEM, ref LayerCount, ref LayerIndex);
			if ((ret != E3_ERR.noerr) || LayerCount <= 0)
				return -1;
			
			for (int i = 0; i < LayerCount; i++)
			{
				E3_ID EntChildId = (E3_ID)0;
				ret = Ez3Kernel.E3_GetLayerId(m_idEM, i, ref EntChildId);
				if (ret != E3_ERR.noerr)
					return -1;
				if (SelectLayerId == EntChildId)
					return i;
			}
			return -1;
		}

		public void AddLayer(bool bUndo)
		{
			// An error is shown in a message box, but the caches are still reloaded and the
			// document is marked modified.
			E3_ERR ret = Ez3KernelPrime.E3_AddLayer(m_idEM, bUndo, JLangFile.Str("AddLAYER","Add layer"));
			if (ret != E3_ERR.noerr)
				MessageBox.Show("AddLayer Error");
			RefreshAllEnInfo();
			RefreshCurPickEntInfo();
			RefreshCurLayerInfo();
			m_bIsModify = true;
		}

		public void CopyLayer(bool bUndo)
		{
			// Copies the cached current layer, adds "+" to its name ("Layer1" becomes "Layer1+")
			// and adds the copy as a new layer. The layer copied is m_idCurLayer as last cached;
			// it is not read again here.
			E3_ID id = Ez3KernelPrime.E3_CopyEntity(m_idCurLayer);
			StringBuilder str = new StringBuilder(256);
			Ez3Kernel.E3_GetEntityName(id, str);
			Ez3Kernel.E3_SetEntityName(id, str.ToString() + "+");

			E3_ERR ret = Ez3KernelPrime.E3_AddLayer2(m_idEM, id, bUndo, JLangFile.Str("COPYLAYER", "Copy layer"));
			if (ret != E3_ERR.noerr)
				MessageBox.Show("Copy Layer Error");
			RefreshAllEnInfo();
			RefreshCurPickEntInfo();
			RefreshCurLayerInfo();
			m_bIsModify = true;
		}

		public void DeleteLayer(int nLayerIndex, bool bUndo)
		{
			// The kernel status is not checked, so the caches are reloaded and the modified flag
			// is set either way.
			Ez3KernelPrime.E3_DeleteLayer(m_idEM, nLayerIndex, bUndo, JLangFile.Str("DELLAYER","Delete layer"));
			RefreshAllEnInfo();
			RefreshCurPickEntInfo();
			RefreshCurLayerInfo();
			m_bIsModify = true;
		}

		public void SetCurLayer(int nLayerIndex)
		{
			// The three caches are reloaded even after an error, so they match whatever layer the
			// kernel has as current.
			E3_ERR ret = Ez3Kernel.E3_SetCurLayer(m_idEM, nLayerIndex);
			if (ret != E3_ERR.noerr)
				MessageBox.Show("SetCurLayer error");
			RefreshAllEnInfo();
			RefreshCurPickEntInfo();
			RefreshCurLayerInfo();
		}

		public bool GetCurLayer(ref int nCurLayerIndex, ref E3_ID idLayer)
		{
			// The cached index, id and name change only when the kernel succeeds and returns a
			// non-zero layer id. Otherwise they keep their earlier values and false is returned.
			E3_ERR ret = Ez3Kernel.E3_GetCurLayerId(m_idEM, ref idLayer, ref nCurLayerIndex);
			if (ret != E3_ERR.noerr || idLayer == (E3_ID)0)
				return false;
			m_nCurLayerIndex = nCurLayerIndex;
			m_idCurLayer = idLayer;
			StringBuilder str = new StringBuilder(256);
			Ez3Kernel.E3_GetEntityName(m_idCurLayer, str);
			m_strCurLayerName = str.ToString();
			return true;
		}

		public void GetLayerBaseParam(int nCurLayerIndex, ref int nArrayFlag, ref int nArrayX, ref int nArrayY,
			ref double dArraySpacingX, ref double dArraySpacingY, ref double dDiameter,
			ref bool bEnableSplit, ref int nSplitType, ref double dSplitSize)
		{
			// Pass-through read of the layer's array and split settings. The _Extend variant below
			// makes the same call.
			Ez3KernelPrime.E3_GetLayerBaseParam(m_idEM, nCurLayerIndex, ref nArrayFlag, ref nArrayX, ref nArrayY,
				ref dArraySpacingX, ref dArraySpacingY, ref dDiameter, ref bEnableSplit, ref nSplitType, ref dSplitSize);
		}


		public void GetLayerBaseParam_Extend(int nCurLayerIndex, ref int nArrayFlag, ref int nArrayX, ref int nArrayY,
			ref double dArraySpacingX, ref double dArraySpacingY, ref double dDiameter,
			ref bool bEnableSplit, ref int nSplitType, ref double dSplitSize)
		{
			Ez3KernelPrime.E3_GetLayerBaseParam(m_idEM, nCurLayerIndex, ref nArrayFlag, ref nArrayX, ref nArrayY,
				ref dArraySpacingX, ref dArraySpacingY, ref dDiameter, ref bEnableSplit, ref nSplitType, ref dSplitSize);
		}

		/// <summary>
		/// Reads one layer's mark-mode word and base Z. The GetMarkMode and SetMarkMode methods
		/// decode and encode that word.
		/// </summary>
		public void GetLayerBaseParam2(int nCurLayerIndex, ref int nMarkMode, ref double dz)
		{
			Ez3KernelPrime.E3_GetLayerBaseParam2(m_idEM, nCurLayerIndex, ref nMarkMode, ref dz);
		}

		//===============================================================
		public bool GetAllEntListInLayer(E3_ID AimLayerID,ref int EntCount, ref E3_ID[] EntIDList, ref string strErr)
		{
			// On success, EntIDList holds EntCount ids in layer order, or an empty array for an
			// empty layer. On failure, strErr names the failing step and the array may be only
			// partly filled.
			if (AimLayerID == (E3_ID)0)
			{
				strErr= "AimLayerID Null";
				return false;
			}

			E3_ERR err;
			//count
			err = Ez3Kernel.E3_GetEntCountInLayer(AimLayerID, ref EntCount);
			if (err != E3_ERR.noerr)
			{
				strErr= "GetAllEntListInLayer->GetEntCountInLayer->"+err.ToString();
				return false;
			}
			if (EntCount == 0)//空图层返回
			{
				EntIDList = new E3_ID[0];
				return true;
			}

			//get all ent id
			EntIDList=new E3_ID[EntCount];
			for (int i = 0; i < EntCount; i++)
			{
				err = Ez3Kernel.E3_FindEntInLayerByIndex(AimLayerID, i,ref EntIDList[i]);
				if (err != E3_ERR.noerr)
				{
					strErr = "GetAllEntListInLayer->E3_FindEntInLayerByIndex->"+err.ToString();
					return false;
				}
			}

			return true;
		}
		
		//===============================================================
		public bool UpDataLayerAllSuperText(bool bOnlyPick, ref string strErr)
		{
			// Refreshes only SUPERTEXT entries, optionally only picked ones, and stops at the
			// first kernel error with its code in strErr. strErr stays null on success, and a null
			// cache counts as success. The entity cache is not reloaded here.
			strErr = null;
			if (m_infoAllEnt == null)
				return true;

			for (int i = 0; i < m_infoAllEnt.Length; i++)
			{
				if (bOnlyPick && (!m_infoAllEnt[i].IsPick()))
					continue;
				if (m_infoAllEnt[i].type == (uint)JEntType.SUPERTEXT)
				{
					//只更新该实体
					E3_ERR err = Ez3KernelPrime.E3_VariableEntRefresh(this.ID, (E3_ID)m_infoAllEnt[i].idEnt);

					if (err != E3_ERR.noerr)
					{
						strErr = "ERR:" + err.ToString();
						return false;
					}
				}
			}

			return true;
		}
		//更新图 层文 字////////
		public bool GetSelectTextEntList(bool bOnlyPick, ref E3_ID[] TextIdList)
		{
			// Collects the ids of SUPERTEXT and CIRCLETEXT entries; group entries are not added to
			// the list. Assumes the cache is loaded, and always returns true.
			List<E3_ID> IDList = new List<E3_ID>();
			for (int i = 0; i < m_infoAllEnt.Length; i++)
			{
				if (bOnlyPick && (!m_infoAllEnt[i].IsPick()))
					continue;
				if (m_infoAllEnt[i].type == (uint)JEntType.SUPERTEXT)
				{
					IDList.Add(m_infoAllEnt[i].GetEntId());
				}
				else if (m_infoAllEnt[i].type == (uint)JEntType.CIRCLETEXT)
				{
					IDList.Add(m_infoAllEnt[i].GetEntId());
				}
				else if (m_infoAllEnt[i].type == (uint)JEntType.GROUP)
				{
					E3_ID idGroup = m_infoAllEnt[i].GetEntId();
					int nCountChild = 0;
					Ez3KernelPrime.E3_GetEntChildCount(idGroup, ref nCountChild);
				}
			}
			TextIdList = IDList.ToArray();
			return true;
		}
		private bool IsTextExistInFile(string strFileName, string strTextData, ref string strErr)
		{
			try
			{
				// Reads line by line and stops at the first line that contains strTextData. strErr
				// is written only on a hit or an exception, and a missing file gives false.
				bool bExist = false;
				if (File.Exists(strFileName))
				{
					StreamReader sr = new StreamReader(strFileName);
					while (true)
					{
						string strLine = sr.ReadLine();
						if (strLine == null)
							break;
						bExist = strLine.Contains(strTextData);
						if (bExist)
						{
							strErr = "Find->" + strTextData + "<";
							break;
						}
					}
					sr.Close();
				}
				return bExist;
			}
			catch (Exception ex)
			{
				strErr = "IsTextExistInFile->EX:" + ex.ToString();
				return false;
			}
		}
		private bool TextbackupInFile(string strFileName, string strTextData, string strTimeData, ref string strErr)
		{
			try
			{
				// Opens the file in append mode (the true argument), which creates it if it does
				// not exist. The time line, when given, is written before the text line.
				StreamWriter sw = new StreamWriter(strFileName, true);
				if (strTimeData != null)
					sw.WriteLine(strTimeData);
				sw.WriteLine(strTextData);
				sw.Close();

				return true;
			}
			catch (Exception ex)
			{
				strErr = "TextbackupInFile->EX:" + ex.ToString();
				return false;
			}
		}

		public void SetBaseZ(double SetBaseZValue)
		{
			// Reads the mark-mode word first so it can be written back unchanged while only base Z
			// is replaced. The write is recorded for undo.
			int nMarkMode = 0;
			double dz = 0;
			Ez3KernelPrime.E3_GetLayerBaseParam2(m_idEM, this.CurLayerIndex, ref nMarkMode,ref dz);
			Ez3KernelPrime.E3_SetLayerBaseParam2(m_idEM, this.CurLayerIndex, nMarkMode, SetBaseZValue, true,JLangFile.Str("MODIFY","Modify"));
		}
		public void GetLayerBaseZ( ref double GetBaseZValue)
		{
			// Reads base Z of the cached current layer; the mode word read with it is thrown away.
			int nMarkMode = 0;
			Ez3KernelPrime.E3_GetLayerBaseParam2(m_idEM, this.CurLayerIndex, ref nMarkMode,ref GetBaseZValue);
		}
		public void GetLayerBaseZ(int LayerIndex, ref double GetBaseZValue)
		{
			int nMarkMode = 0;
			Ez3KernelPrime.E3_GetLayerBaseParam2(m_idEM, LayerIndex, ref nMarkMode, ref GetBaseZValue);
		}
		//设定
		public void SetLayerMarkMode3(bool EnInputLock,int HighValue,int LowValue)
		{
			// Read-modify-write of the current layer's mode word: only MARK_INPUTLOCK is set or
			// cleared, and Z is written back as it was read.
			int nMarkMode = 0;
			double dz = 0;
			Ez3KernelPrime.E3_GetLayerBaseParam2(m_idEM, this.CurLayerIndex, ref nMarkMode, ref dz);
			if (EnInputLock == true)
				nMarkMode |= MARK_INPUTLOCK;
			else
				nMarkMode &= ~MARK_INPUTLOCK;

			Ez3KernelPrime.E3_SetLayerBaseParam2(m_idEM, this.CurLayerIndex, nMarkMode, dz, true, JLangFile.Str("MODIFY", "Modify"));

			// The IO pair is stored on the layer entity. Both values are cast to ushort, so only
			// the low 16 bits survive (70000 becomes 4464). The layer id is taken from
			// GetAllLayerId at CurLayerIndex, which must be in range.
			E3_ID idLayer = GetAllLayerId()[this.CurLayerIndex];
			ushort wIoHigh = (ushort)HighValue;
			ushort wIoLow = (ushort)LowValue;
			Ez3Kernel.E3_SetEntityIO(m_idEM, idLayer, wIoHigh, wIoLow, true, JLangFile.Str("MODIFY", "Modify"));
			return;
		}
		//读取标记模式中输入锁定状态
		public void GetLayerMarkMode3(int nLayerIndex, ref bool EnInputLock, ref int HighValue, ref int LowValue)
		{
			int nMarkMode = 0;
			double dz = 0;
			if (this != null)
			{	
				Ez3KernelPrime.E3_GetLayerBaseParam2(m_idEM, nLayerIndex, ref nMarkMode, ref dz);
			}

			// If the read was skipped or wrote nothing, nMarkMode stays 0 and the lock reads as
			// off.
			EnInputLock = (nMarkMode & MARK_INPUTLOCK) != 0;

			E3_ID idLayer = GetAllLayerId()[nLayerIndex];
			ushort wIoHigh = 0;
			ushort wIoLow = 0;
			Ez3Kernel.E3_GetEntityIO(idLayer, ref wIoHigh, ref wIoLow);
			HighValue = wIoHigh;
			LowValue= wIoLow;
			return;
		}
		//记录印字分条数据属性
		public void GetMarkMode(ref bool AutoScale, ref bool SpeedPriority, ref bool PensIndependent)
		{
			// Bit 0 has the opposite sense: AutoScale is reported true when bit 0 is clear, while
			// the other flags are true when their bit is set. For example, a word of 0x0006 gives
			// AutoScale, SpeedPriority and PensIndependent all true.
			AutoScale = false;
			SpeedPriority = false;
			PensIndependent = false;

			int nMarkMode = 0;
			double dz = 0;
			Ez3KernelPrime.E3_GetLayerBaseParam2(m_idEM, this.CurLayerIndex, ref nMarkMode,ref dz);

			AutoScale = (nMarkMode & 1) == 0;
			SpeedPriority = (nMarkMode & MARK_SPEEDPRIORITY) != 0;
			PensIndependent = (nMarkMode & MARK_PENSINDEPENDENT) != 0;
			return;
		}
		//记录印字分条数据属性
		public void GetMarkMode(ref bool AutoScale, ref bool SpeedPriority, ref bool PensIndependent, ref bool NoMarkSelectData)
		{
			// Same decoding as above, plus MARK_NOTSELECTMARK.
			AutoScale = false;
			SpeedPriority = false;
			PensIndependent = false;

			int nMarkMode = 0;
			double dz = 0;
			Ez3KernelPrime.E3_GetLayerBaseParam2(m_idEM, this.CurLayerIndex, ref nMarkMode,ref dz);

			AutoScale = (nMarkMode & 1) == 0;
			SpeedPriority = (nMarkMode & MARK_SPEEDPRIORITY) != 0;
			PensIndependent = (nMarkMode & MARK_PENSINDEPENDENT) != 0;
			NoMarkSelectData = (nMarkMode & MARK_NOTSELECTMARK) != 0;
			return;
		}
		//记录印字分条数据属性
		public void GetMarkMode(ref bool AutoScale, ref bool SpeedPriority, ref bool PensIndependent, ref bool NoMarkSelectData, ref bool BadMarkLayer)
		{
			// Adds MARK_BADMARKLAYER. The later outputs are not preset to false, because every
			// output is assigned after the read.
			AutoScale = false;
			SpeedPriority = false;
			PensIndependent = false;

			int nMarkMode = 0;
			double dz = 0;
			Ez3KernelPrime.E3_GetLayerBaseParam2(m_idEM, this.CurLayerIndex, ref nMarkMode,ref dz);

			AutoScale = (nMarkMode & 1) == 0;
			SpeedPriority = (nMarkMode & MARK_SPEEDPRIORITY) != 0;
			PensIndependent = (nMarkMode & MARK_PENSINDEPENDENT) != 0;
			NoMarkSelectData = (nMarkMode & MARK_NOTSELECTMARK) != 0;
			BadMarkLayer= (nMarkMode & MARK_BADMARKLAYER) != 0;
			return;
		}

		//记录印字分条数据属性
		public void GetMarkMode(ref bool AutoScale, ref bool SpeedPriority, ref bool PensIndependent, ref bool NoMarkSelectData, ref bool BadMarkLayer, ref bool BarcodeLayer)
		{
			// Full decode including MARK_BARCODELAYER. For example, 0x0041 gives AutoScale false,
			// BarcodeLayer true and all other flags false.
			AutoScale = false;
			SpeedPriority = false;
			PensIndependent = false;

			int nMarkMode = 0;
			double dz = 0;
			Ez3KernelPrime.E3_GetLayerBaseParam2(m_idEM, this.CurLayerIndex, ref nMarkMode, ref dz);

			AutoScale = (nMarkMode & 1) == 0;
			SpeedPriority = (nMarkMode & MARK_SPEEDPRIORITY) != 0;
			PensIndependent = (nMarkMode & MARK_PENSINDEPENDENT) != 0;
			NoMarkSelectData = (nMarkMode & MARK_NOTSELECTMARK) != 0;
			BadMarkLayer = (nMarkMode & MARK_BADMARKLAYER) != 0;
			BarcodeLayer = (nMarkMode & MARK_BARCODELAYER) != 0;
			return;
		}
		//设定分条数据属性
		public void SetMarkMode(bool AutoScale, bool SpeedPriority, bool PensIndependent)
		{
			// Read-modify-write of the current layer's word: each flag named here is set or
			// cleared, and every other bit and the Z value are written back as read, with undo.
			// AutoScale true clears bit 0, matching the reversed decode in GetMarkMode.
			int nMarkMode = 0;
			double dz = 0;
			Ez3KernelPrime.E3_GetLayerBaseParam2(m_idEM, this.CurLayerIndex, ref nMarkMode, ref dz);

			if (AutoScale == true)
				nMarkMode &= ~1;
			else
				nMarkMode |= 1;

			if (SpeedPriority == true)
				nMarkMode |= MARK_SPEEDPRIORITY;
			else
				nMarkMode &= ~MARK_SPEEDPRIORITY;

			if (PensIndependent == true)
				nMarkMode |= MARK_PENSINDEPENDENT;
			else
				nMarkMode &= ~MARK_PENSINDEPENDENT;

			Ez3KernelPrime.E3_SetLayerBaseParam2(m_idEM, this.CurLayerIndex, nMarkMode, dz, true, JLangFile.Str("MODIFY", "Modify"));
			return;
		}
		//设定分条数据属性
		public void SetMarkMode(bool AutoScale, bool SpeedPriority, bool PensIndependent, bool NoMarkSelectData)
		{
			// Same as the three-flag version, plus MARK_NOTSELECTMARK.
			int nMarkMode = 0;
			double dz = 0;
			Ez3KernelPrime.E3_GetLayerBaseParam2(m_idEM, this.CurLayerIndex, ref nMarkMode, ref dz);

			if (AutoScale == true)
				nMarkMode &= ~1;
			else
				nMarkMode |= 1;

			if (SpeedPriority == true)
				nMarkMode |= MARK_SPEEDPRIORITY;
			else
				nMarkMode &= ~MARK_SPEEDPRIORITY;

			if (PensIndependent == true)
				nMarkMode |= MARK_PENSINDEPENDENT;
			else
				nMarkMode &= ~MARK_PENSINDEPENDENT;

			if (NoMarkSelectData == true)
				nMarkMode |= MARK_NOTSELECTMARK;
			else
				nMarkMode &= ~MARK_NOTSELECTMARK;

			Ez3KernelPrime.E3_SetLayerBaseParam2(m_idEM, this.CurLayerIndex, nMarkMode, dz, true, JLangFile.Str("MODIFY", "Modify"));
			return;
		}
		//设定分条数据属性
		public void SetMarkMode(bool AutoScale, bool SpeedPriority, bool PensIndependent, bool NoMarkSelectData, bool BadMarkLayer)
		{
			// Also writes MARK_BADMARKLAYER.
			int nMarkMode = 0;
			double dz = 0;
			Ez3KernelPrime.E3_GetLayerBaseParam2(m_idEM, this.CurLayerIndex, ref nMarkMode, ref dz);

			if (AutoScale == true)
				nMarkMode &= ~1;
			else
				nMarkMode |= 1;

			if (SpeedPriority == true)
				nMarkMode |= MARK_SPEEDPRIORITY;
			else
				nMarkMode &= ~MARK_SPEEDPRIORITY;

			if (PensIndependent == true)
				nMarkMode |= MARK_PENSINDEPENDENT;
			else
				nMarkMode &= ~MARK_PENSINDEPENDENT;

			if (NoMarkSelectData == true)
				nMarkMode |= MARK_NOTSELECTMARK;
			else
				nMarkMode &= ~MARK_NOTSELECTMARK;

			if (BadMarkLayer == true)
				nMarkMode |= MARK_BADMARKLAYER;
			else
				nMarkMode &= ~MARK_BADMARKLAYER;

			Ez3KernelPrime.E3_SetLayerBaseParam2(m_idEM, this.CurLayerIndex, nMarkMode, dz, true, JLangFile.Str("MODIFY", "Modify"));
			return;
		}

		//设定分条数据属性
		public void SetMarkMode(bool AutoScale, bool SpeedPriority, bool PensIndependent, bool NoMarkSelectData, bool BadMarkLayer,bool BarcodeLayer)
		{
			// Writes all six flags. For example, starting from 0x0009 with AutoScale and
			// BarcodeLayer true and the rest false gives 0x0048, which keeps MARK_INPUTLOCK.
			int nMarkMode = 0;
			double dz = 0;
			Ez3KernelPrime.E3_GetLayerBaseParam2(m_idEM, this.CurLayerIndex, ref nMarkMode, ref dz);

			if (AutoScale == true)
				nMarkMode &= ~1;
			else
				nMarkMode |= 1;

			if (SpeedPriority == true)
				nMarkMode |= MARK_SPEEDPRIORITY;
			else
				nMarkMode &= ~MARK_SPEEDPRIORITY;

			if (PensIndependent == true)
				nMarkMode |= MARK_PENSINDEPENDENT;
			else
				nMarkMode &= ~MARK_PENSINDEPENDENT;

			if (NoMarkSelectData == true)
				nMarkMode |= MARK_NOTSELECTMARK;
			else
				nMarkMode &= ~MARK_NOTSELECTMARK;

			if (BadMarkLayer == true)
				nMarkMode |= MARK_BADMARKLAYER;
			else
				nMarkMode &= ~MARK_BADMARKLAYER;

			if (BarcodeLayer == true)
				nMarkMode |= MARK_BARCODELAYER;
			else
				nMarkMode &= ~MARK_BARCODELAYER;

			Ez3KernelPrime.E3_SetLayerBaseParam2(m_idEM, this.CurLayerIndex, nMarkMode, dz, true, JLangFile.Str("MODIFY", "Modify"));
			return;
		}

		/// <summary>
		/// Bits of a layer's array flag word. ArrayPickEnt2 reads the first three, and SetMarkMode2
		/// writes ARRAY_NEEDFINDPOS and ARRAY_MATCHALLTHENMARK.
		/// </summary>
		public const int ARRAY_YFIRST = 0x0001;
		public const int ARRAY_BIDIR = 0x0002;

		public const int ARRAY_SPACINGEDGE = 0x0004;
		public const int ARRAY_EVERYPARTANG = 0x0008;
		public const int ARRAY_NEEDFINDPOS = 0x0010;
		public const int ARRAY_MATCHALLTHENMARK = 0x0020;	

		/// <summary>
		/// Bits of the layer mark-mode word. MARK_AUTOSCALE is the bit that the GetMarkMode and
		/// SetMarkMode methods treat with the opposite sense.
		/// </summary>
		public const int MARK_AUTOSCALE = 0x0001;
		public const int MARK_SPEEDPRIORITY = 0x0002;
		public const int MARK_PENSINDEPENDENT = 0x0004;
		public const int MARK_INPUTLOCK = 0x0008;
		public const int MARK_NOTSELECTMARK = 0x0010;
		public const int MARK_BADMARKLAYER = 0x0020;
		public const int MARK_BARCODELAYER = 0x0040;

		public void SetMarkMode2(bool UserSetArray, bool MatchThenMark)
		{
			// These defaults matter only if the read writes nothing. Otherwise every array and
			// split value is read and written back, so only the two flag bits change. The layer
			// cache is reloaded before the entity cache.
			int nArrayFlag = 0;
			int nArrayX = 1;
			int ArrayY = 1;
			double dArraySpacingX = 1;
			double dArraySpacingY = 1;
			double dDiameter = 1;

			bool EnableSplit = false;
			int nSplitType = 0;
			double dSplitSize = 1;
			Ez3KernelPrime.E3_GetLayerBaseParam(m_idEM, this.CurLayerIndex, ref nArrayFlag, ref nArrayX, ref ArrayY, 
				ref dArraySpacingX, ref dArraySpacingY, ref dDiameter, ref EnableSplit, ref nSplitType, ref dSplitSize);

			if (UserSetArray == true)
				nArrayFlag |= ARRAY_NEEDFINDPOS;
			else
				nArrayFlag &= ~ARRAY_NEEDFINDPOS;

			if (MatchThenMark == true)
				nArrayFlag |= ARRAY_MATCHALLTHENMARK;
			else
				nArrayFlag &= ~ARRAY_MATCHALLTHENMARK;

			Ez3KernelPrime.E3_SetLayerBaseParam(m_idEM, this.CurLayerIndex, nArrayFlag,  nArrayX,  ArrayY,
										dArraySpacingX,  dArraySpacingY,  dDiameter,  EnableSplit,  nSplitType,  dSplitSize, true, JLangFile.Str("MODIFY", "Modify"));

			RefreshCurLayerInfo();
			RefreshAllEnInfo();
		}

		//===============================================================

		public void RefreshCurPickEntInfo()
		{
			// Every pick field is reset first, so a kernel failure leaves "nothing picked". The
			// count, box and first id then come from the kernel, and the box, Z and A are kept
			// only when the count is positive.
			m_nPickEntCount = 0;
			m_boxPickEnt = null;
			m_dPickZ = 0;
			m_dPickA = 0;
			m_idPickEntFirst = (E3_ID)0;
			double dMinx = 0, dMiny = 0, dMaxx = 0, dMaxy = 0;
			double dPosZ = 0, dHighLowLevel = 0, dPosA = 0, dFocalLevel = 0;
			E3_ERR ret = Ez3KernelPrime.E3_GetPickParam(m_idEM, ref m_nPickEntCount, ref dMinx, ref dMiny, ref dMaxx, ref dMaxy, ref dPosZ, ref dHighLowLevel, ref dPosA, ref dFocalLevel, ref m_nPickEntPenNo, ref m_idPickEntFirst);
			if (ret == E3_ERR.noerr)
			{
				if (m_nPickEntCount > 0)
				{
					m_boxPickEnt = new Box2d(dMinx, dMiny, dMaxx, dMaxy);
					m_dPickZ = dPosZ;
					m_dPickA = dPosA;
				}
			}

			// Per-entity pick flags are copied into the cache using its current length. After any
			// change in the number of entities, RefreshAllEnInfo must run first, as the editing
			// methods do.
			if (m_infoAllEnt != null)
			{
				uint[] bufPick = new uint[m_infoAllEnt.Length];
				ret = Ez3KernelPrime.E3_GetAllEntPickInfo(m_idEM, m_infoAllEnt.Length, bufPick);
				if (ret == E3_ERR.noerr)
				{
					for (int i = 0; i < m_infoAllEnt.Length; i++)
					{
						m_infoAllEnt[i].Pick(bufPick[i] != 0 ? true : false);
					}
				}
			}
			// Raised on every call, whether or not the selection changed.
			if (OnSelectEntChanged != null)
				OnSelectEntChanged();
		}
		public void RefreshAllEnInfo()
		{
			double dMinx = 0, dMiny = 0, dMaxx = 0, dMaxy = 0;
			int nCount = 0;
			// The count and overall bounds come from one call, then the info array is fetched for
			// that many entries. If the call leaves nCount at 0, the cache is set to null.
			Ez3KernelPrime.E3_GetAllEntCount(m_idEM, ref nCount, ref dMinx, ref dMiny, ref dMaxx, ref dMaxy);
			if (nCount > 0)
			{
				m_infoAllEnt = Ez3KernelPrime.E3_GetAllEntInfo(m_idEM, nCount);
				m_boxAllEnt = new Box2d(dMinx, dMiny, dMaxx, dMaxy);
			}
			else
				m_infoAllEnt = null;
			// Raised after the cache is replaced, including when it became null.
			OnEntMgrChanged?.Invoke();
		}

		/// <summary>
		/// Each event is raised from its matching Refresh method, on the thread that called it.
		/// </summary>
		public event SelectEntChangedEvent OnSelectEntChanged;
		public event EntMgrEntChangedEvent OnEntMgrChanged;
		public event LayerEntChangedEvent OnLayerEntChanged;

		public void RefreshCurLayerInfo()
		{
			// Reloads the cached layer fields and raises OnLayerEntChanged before reloading the
			// guide lines. Handlers therefore still see the previous guide lines in GuildLines.
			GetCurLayer(ref m_nCurLayerIndex, ref m_idCurLayer);

			if (OnLayerEntChanged != null)
				OnLayerEntChanged();
			RefreshCurLayerGuideLine();
		}

		#region  ---删除图层下所有子实体----

		/// <summary>
		/// No cache is refreshed here, so callers should follow with RefreshAllEnInfo and
		/// RefreshCurPickEntInfo.
		/// </summary>
		public void ClearLayerAllChild(E3_ID layerID, bool bUpdateParentInfot)
		{
			//E3_ClearLayerAllChild(layerID)此方法未加入撤销，慎用
			Ez3Kernel.E3_ClearLayerAllChild(layerID, bUpdateParentInfot);
		}

		#endregion

		//对于单个实体的操作
		//无撤销
		public void GetEntInputLockValue(E3_ID EntID,ref int HighValue, ref int LowValue)
		{
			// The 16-bit IO pair is widened to int without change.
			ushort wIoHigh = 0;
			ushort wIoLow = 0;
			Ez3Kernel.E3_GetEntityIO(EntID, ref wIoHigh, ref wIoLow);
			HighValue = wIoHigh;
			LowValue = wIoLow;
			return;
		}
		//撤销操作
		public void SetEntInputLockValue(E3_ID EntID, int HighValue, int LowValue)
		{
			// Both values are cast to ushort, keeping only the low 16 bits. The change goes
			// through the manager with undo.
			ushort wIoHigh = (ushort)HighValue;
			ushort wIoLow = (ushort)LowValue;
			Ez3Kernel.E3_SetEntityIO(m_idEM, EntID, wIoHigh, wIoLow, true, JLangFile.Str("MODIFY", "Modify"));
			return;
		}
		
		//不支持撤销操作
		public bool GetEntBaseInfo(E3_ID EntID, ref int PenNo, ref string EntName, ref JEntType EntType)
		{
			// The box, scale and angle are read but not returned. The kernel status is not
			// checked, so the result is always true.
			int nType = 0;
			int nPenNo = 0;
			BOX_2D box = new BOX_2D();
			double dScale = 0;
			double dAngle = 0;
			StringBuilder str = new StringBuilder(256);
			Ez3Kernel.E3_GetEntBaseInfo(EntID, ref nType, ref nPenNo, str, ref box, ref dScale, ref dAngle);
			PenNo = nPenNo;
			EntName = str.ToString();
			EntType = (JEntType)nType;
			return true;
		}

		//扩展 可获得 实体的最大z值和最小z值
		public bool GetEntBaseInfoExtend(E3_ID EntID,ref double dMinX, ref double dMinY, ref double dMaxX, ref double dMaxY, ref double dMinZ, ref double dMaxZ)
		{
			// Only the Z outputs are zeroed first. On failure, the XY outputs hold whatever the
			// kernel left and false is returned.
			int nType = 0;

			dMinZ = 0;
			dMaxZ = 0;

			E3_ERR ret=Ez3Kernel.E3_GetEntParam(EntID,
				ref dMinX, ref dMinY, ref dMaxX, ref dMaxY, ref  dMinZ, ref dMaxZ, ref nType);
			if (ret != E3_ERR.noerr)
				return false;
			return true;
		}
		//支持撤销操作
		public bool SetEntBaseInfo(E3_ID EntID, int PenNo, string EntName)
		{
			// Sets the name, then the pen with flag 1. No cache refresh happens and the modified
			// flag is not set; always returns true.
			Ez3Kernel.E3_SetEntityName(EntID, EntName);
			Ez3Kernel.E3_SetEntPen2(EntID, PenNo, 1);
			return true;
		}

		public bool GetEntidByName(string EntName, ref E3_ID EntID)
		{
			// An empty name returns the current layer's own id. Otherwise the search covers only
			// the current layer.
			if (EntName == "")
			{
				EntID = m_idCurLayer;
				return true;
			}
			E3_ERR ret = Ez3Kernel.E3_FindEntInLayerByName(m_idCurLayer, EntName, ref EntID);
			if (ret != E3_ERR.noerr)
				return false;
			return true;
		}

		public bool GetEntidByIndex(int Index, ref E3_ID EntID)
		{
			// Looks up an entity by index in the cached current layer; false on any kernel error.
			E3_ERR ret = Ez3Kernel.E3_FindEntInLayerByIndex(m_idCurLayer, Index, ref EntID);
			if (ret != E3_ERR.noerr)
				return false;
			return true;
		}

		//不支持撤销
		public bool SetTextEntDataByName(string EntName,string EntText)
		{
			// The caches are reloaded and the document marked modified only when the change
			// succeeds.
			E3_ERR ret = Ez3Kernel.E3_ChangeTextByName(m_idCurLayer, EntName, EntText);
			if (ret == E3_ERR.noerr)
			{
				RefreshAllEnInfo();
				RefreshCurPickEntInfo();
				m_bIsModify = true;
				return true;
			}
			return false;
		}

		public void GetAllEntityRange(ref double pageMinx, ref double pageMiny, ref double pageMaxx, ref double pageMaxy, ref bool bIsEmpty)
		{
			// Reads the extent of all entities; bIsEmpty tells whether the coordinates hold a real
			// extent.
			Ez3Kernel.E3_GetEntityRange(m_idEM, ref pageMinx, ref pageMiny, ref pageMaxx, ref pageMaxy, ref bIsEmpty);
		}

		public void ChangeEntProp(int nIndex, string strName, uint status)
		{
			// Writes the name and status of the entity at cache index nIndex, without undo, then
			// reloads both caches. Loops that change many entries use the overloads with refresh
			// turned off and reload once at the end.
			Ez3Kernel.E3_ChangeEntProp(m_idEM, nIndex, strName, status, false, JLangFile.Str("CHANGEPROPERTY", "Change property"));
			RefreshAllEnInfo();
			RefreshCurPickEntInfo();
			m_bIsModify = true;
		}
		/// <summary>
		/// Unlike the overload below, this sets the modified flag only when bRefresh is true.
		/// </summary>
		public void ChangeEntPropNoRefreshAll(int nIndex, string strName, uint status,bool bRefresh)
		{
			Ez3Kernel.E3_ChangeEntProp(m_idEM, nIndex, strName, status, false, JLangFile.Str("CHANGEPROPERTY", "Change property"));
			
			if (bRefresh)
			{
				RefreshAllEnInfo();
				RefreshCurPickEntInfo();
				m_bIsModify = true;
			}
		}
		/// <summary>
		/// Always marks the document modified. The refresh is optional so that loops such as
		/// HidePenEnt and ReNameAllEnt can reload once at the end.
		/// </summary>
		public void ChangeEntProp(int nIndex, string strName, uint status, bool Refresh)
		{
			Ez3Kernel.E3_ChangeEntProp(m_idEM, nIndex, strName, status, false, JLangFile.Str("CHANGEPROPERTY", "Change property"));
			
			if (Refresh)
			{
				RefreshAllEnInfo();
				RefreshCurPickEntInfo();
			}
			m_bIsModify = true;
		}
		//===============================================================

		public void TransormAllPickEnt(Matrix2d mtxTran, int nTranMode, bool bUndo, string strUndoName, bool bCopy)
		{
			// The matrix must not be null. nTranMode and bCopy are passed straight through.
			Ez3KernelPrime.E3_TransormAllPickEnt(m_idEM, mtxTran.Values, nTranMode, bUndo, strUndoName, bCopy);
			RefreshAllEnInfo();
			RefreshCurPickEntInfo();
			m_bIsModify = true;
		}

		public bool GetSnapPoint(ref JczSnapPointParam Param)
		{
			// Param is both input and output; false on a kernel error.
			E3_ERR ret = Ez3KernelPrime.E3_GetSnapPoint(m_idEM, ref Param);
			if (ret != E3_ERR.noerr)
				return false;
			return true;
		}


		public void RefreshCurLayerGuideLine()
		{
			// Rebuilds the array from the kernel for m_idCurLayer as cached; zero lines makes
			// GuildLines null. Kernel statuses are not checked.
			int nCount = 0;
			Ez3KernelPrime.E3_GetLayerGuildLineCount(m_idEM, m_idCurLayer, ref nCount);
			GuideLine[] lines = null;
			if (nCount > 0)
			{
				lines = new GuideLine[nCount];
				for (int i = 0; i < nCount; i++)
				{
					Ez3KernelPrime.E3_GetLayerGuildLineParam(m_idEM, m_idCurLayer, i, ref lines[i].bHori, ref lines[i].dPos);
				}
			}
			m_guildLines = lines;
		}


		//===============================================================

		public void SetGuideLineParam(int index, bool bHori, double dPos)
		{
			// Edits and deletions address guide lines by index within the current layer, and the
			// cache is reloaded after each change.
			Ez3KernelPrime.E3_SetLayerGuildLineParam(m_idEM, m_idCurLayer, index, bHori, dPos);
			RefreshCurLayerGuideLine();
			m_bIsModify = true;

		}

		public void DeleteGuideLine(int index)
		{
			Ez3KernelPrime.E3_DeleteGuideLine(m_idEM, m_idCurLayer, index);
			RefreshCurLayerGuideLine();
			m_bIsModify = true;
		}

		public bool CreateGuildLine(bool bHori, double dPos)
		{
			// The cache is reloaded and the document marked modified even when creation fails.
			E3_ERR ret = Ez3KernelPrime.E3_CreateGuildLine(m_idEM, bHori, dPos);
			RefreshCurLayerGuideLine();
			m_bIsModify = true;
			if (ret != E3_ERR.noerr)
				return false;
			return true;
		}

		//===============================================================

		public Box2d[] GetGuildLineSplitBoxes(E3_ID nLayerId, int nFlag, Box2d boxAll)
		{
			// nFlag 0 uses lines in both directions, 1 only vertical lines and 2 only horizontal
			// ones. Positions are sorted, and flag 0 falls back to 1 or 2 when one direction has
			// no lines. Returns null for a zero layer id, a null box, or no usable lines.
			if(nLayerId==(E3_ID)0)
				return null;
			if (boxAll == null)
				return null;
			int nGuideLineCount = 0;
			Ez3KernelPrime.E3_GetLayerGuildLineCount(m_idEM, nLayerId, ref nGuideLineCount);

			ArrayList alHori = new ArrayList();
			ArrayList alVert = new ArrayList();
			if (nGuideLineCount > 0)
			{
				bool bHori = false;
				double dPos = 0;
				for (int i = 0; i < nGuideLineCount; i++)
				{
					Ez3KernelPrime.E3_GetLayerGuildLineParam(m_idEM, nLayerId, i, ref bHori, ref dPos);
					if (bHori == true)
					{
						if (nFlag == 0 || nFlag == 2)
							alHori.Add(dPos);
					}
					else
					{
						if (nFlag == 0 || nFlag == 1)
							alVert.Add(dPos);
					}
				}
			}

			if (alHori.Count <= 0 && alVert.Count <= 0)
				return null;

			if (alHori.Count > 1)
				alHori.Sort();
			if (alVert.Count > 1)
				alVert.Sort();

			if (nFlag == 0 && alHori.Count <= 0)
				nFlag = 1;
			else if (nFlag == 0 && alVert.Count <= 0)
				nFlag = 2;

			// The box is widened by 0.0001 on each side, so entities lying on the border fall
			// inside the outer cells.
			double left = boxAll.A.X - 0.000100;
			double top = boxAll.A.Y - 0.000100;
			double right = boxAll.B.X + 0.000100;
			double bottom = boxAll.B.Y + 0.000100;
			if (nFlag == 0)
			{
				// n lines give n+1 bands, and odd rows run right to left. With one vertical line
				// at x=5 and one horizontal line at y=3, the cells come out as (left..5, top..3),
				// (5..right, top..3), (5..right, 3..bottom), (left..5, 3..bottom).
				int nHoriCount = alHori.Count + 1;
				int nVertCount = alVert.Count + 1;
				List<Box2d> box = new List<Box2d>();
				for (int n = 0; n < nHoriCount; n++)
				{
					for (int m = 0; m < nVertCount; m++)
					{
						int index = m;
						if (n % 2 == 1)//偶数电放
							index = nVertCount - 1 - m;

						double l = 0, t = 0, r = 0, b = 0;

						if (index == 0)
							l = left;
						else
							l = (double)alVert[index - 1];

						if (index == nVertCount - 1)
							r = right;
						else
							r = (double)alVert[index];

						if (n == 0)
							t = top;
						else
							t = (double)alHori[n - 1];

						if (n == nHoriCount - 1)
							b = bottom;
						else
							b = (double)alHori[n];

						// Cells with no area, such as one bounded by a line beyond the box edge,
						// are dropped. A cell is kept when it contains the box, lies inside it, or
						// meets it within 0.001.
						if (l < r && t < b)
						{
                            Box2d boxEnt = new Box2d(l, t, r, b);
                            if (boxEnt.IsInclude(boxAll) || boxAll.IsInclude(boxEnt))
                                box.Add(boxEnt);
                            else if (boxEnt.IsIntersect(boxAll, 0.001d))
                            {
								box.Add(boxEnt);
                            }
						}
					}
				}
				return box.ToArray();
			}
			else if (nFlag == 1)
			{//竖线
				// The vertical-only and horizontal-only branches return every strip without an
				// intersection test. Strips run left to right or top to bottom.
				if (alVert.Count > 0)
				{
					Box2d[] box = new Box2d[alVert.Count + 1];
					double l = left;
					for (int i = 0; i < box.Length - 1; i++)
					{
						box[i] = new Box2d(l, top, (double)alVert[i], bottom);
						l = (double)alVert[i];
					}
					box[box.Length - 1] = new Box2d(l, top, right, bottom);
					return box;
				}
			}
			else if (nFlag == 2)
			{//横线
				if (alHori.Count > 0)
				{
					Box2d[] box = new Box2d[alHori.Count + 1];
					double t = top;
					for (int i = 0; i < box.Length - 1; i++)
					{
						box[i] = new Box2d(left, t, right, (double)alHori[i]);
						t = (double)alHori[i];
					}
					box[box.Length - 1] = new Box2d(left, t, right, bottom);
					return box;
				}
			}

			return null;
		}

		public Box2d[] GetEntBoxSplitBoxes(int Pen)
		{
			// One box for each cached entity drawn with pen Pen, in cache order. Assumes a loaded
			// cache.
			List<Box2d> box = new List<Box2d>();
			for (int i = 0; i < this.m_infoAllEnt.Length; i++)
			{
				if (m_infoAllEnt[i].penNo == Pen)
				{
					box.Add(new Box2d(m_infoAllEnt[i].dMinx, m_infoAllEnt[i].dMiny, m_infoAllEnt[i].dMaxx, m_infoAllEnt[i].dMaxy));
				}
			}
			return box.ToArray();
		}
		 
		public Pt2d[] GetEntBoxCen(string EntName)
		{
			// Returns the centre of each cached entity with exactly this name; a box (0,0)-(4,2)
			// gives (2,1). Several entities can share a name, so several points can come back.
			List<Pt2d> lstPtCen = new List<Pt2d>();
			for (int i = 0; i < this.m_infoAllEnt.Length; i++)
			{
				if (m_infoAllEnt[i].Name() == EntName)
				{
					lstPtCen.Add(new Pt2d((m_infoAllEnt[i].dMinx+ m_infoAllEnt[i].dMaxx)/2.0,(m_infoAllEnt[i].dMiny+m_infoAllEnt[i].dMaxy)/2.0));
				}
			}
			return lstPtCen.ToArray();
		}
		//hide one pen ent
		public void HidePenEnt(int Pen,bool Hide)
		{
			// Hide() changes the cached entry, and ChangeEntProp pushes that status to the kernel
			// before the refresh reloads the cache.
			for (int i = 0; i < this.m_infoAllEnt.Length; i++)
			{
				// ChangeEntProp is called with refresh off, so the cache, and with it this loop's
				// indices, is not replaced until the single RefreshAllEnInfo after the loop.
				if (m_infoAllEnt[i].penNo == Pen)
				{
					m_infoAllEnt[i].Hide(Hide);
					ChangeEntProp(i, m_infoAllEnt[i].Name(), m_infoAllEnt[i].status, false);
				}
			}
			RefreshAllEnInfo();
		}

		//===============================================================

		public bool LoadParamFromLib(int nPen,string strName)
		{
			// Applies a named library parameter set to pen nPen; true only when the kernel
			// succeeds.
			E3_ERR ret = Ez3Kernel.E3_ParamLibSetPenFromName(m_idEM, nPen, strName);
			return ret == E3_ERR.noerr;
		}

		public LorroviaMarkPen GetMarkerPen(int nPenNo, bool ExtMode)
		{
			// The read's result is ignored, so after a failure the pen holds its constructor
			// values plus whatever was read.
			LorroviaMarkPen pen = new LorroviaMarkPen();
			GetMarkerPenParam(nPenNo, ExtMode, ref pen);
			return pen;
		}

		//----------------------------------------------------------
		//基本信息

		public bool GetMarkerPenBaseParam(int nPenNo, ref string strPenName, ref Color clrColor,
			ref bool bDisableMark, ref bool bUseDefParam, ref int nMarkLoop)
		{
			// Every pen field is read into a throwaway pen only because the call needs them. The
			// name and colour outputs are written even when the call failed.
			LorroviaMarkPen pen = new LorroviaMarkPen();
			StringBuilder strbuild = new StringBuilder("", 256);
			int nColor = 0;
			E3_ERR ret = Ez3Kernel.E3_GetPenParam(m_idEM, nPenNo, strbuild, ref nColor, ref bDisableMark, ref bUseDefParam,
				ref nMarkLoop, ref pen.dMarkSpeed, ref pen.dPowerRatio,
				ref pen.dCurrent,
				ref pen.dFreq, ref pen.dQPulseWidth,
				ref pen.nStartTC, ref pen.nLaserOffTC, ref pen.nEndTC, ref pen.nPolyTC,
				ref pen.dJumpSpeed, ref pen.nMinJumpDelayTCUs, ref pen.nMaxJumpDelayTCUs, ref pen.dJumpLengthLimit, ref pen.dPointTimeMs,
				ref pen.bSpiContinueMode, ref pen.nSpiWave, ref pen.nYagMarkMode, ref pen.bPulsePointMode, ref pen.nPulseNum, ref pen.bEnableACCMode, ref pen.dEndComp, ref pen.dAccDist,
				ref pen.dBreakAngle,
				ref pen.bWobbleMode, ref pen.dWobbleDiameter, ref pen.dWobbleDist);
			strPenName = strbuild.ToString();
			// The kernel colour keeps red in the low byte, green in the next byte and blue above
			// that, so 0x0000FF becomes opaque red. Alpha is always 255.
			clrColor = Color.FromArgb(255, (nColor & 0xff), ((nColor >> 8) & 0xff), ((nColor >> 16)));
			if (ret != E3_ERR.noerr)
				return false;
			return true;
		}

		public bool SetMarkerPenBaseParam(int nPenNo, string strPenName, Color clrColor,
			bool bDisableMark, bool bUseDefParam, int nMarkLoop)
		{
			// Read-modify-write: the pen's full parameter set is read, then only the name, colour,
			// DisableMark, UseDefParam and loop count are replaced before everything is written
			// back. If the read fails, nothing is written.
			LorroviaMarkPen pen = new LorroviaMarkPen();
			StringBuilder strbuild = new StringBuilder("", 256);
			int nColor = 0;
			bool bTempDisableMark = false;
			bool bTempUseDef = false;
			E3_ERR getret = Ez3Kernel.E3_GetPenParam(m_idEM, nPenNo, strbuild, ref nColor, ref bTempDisableMark, ref bTempUseDef,
				ref pen.nMarkLoop, ref pen.dMarkSpeed, ref pen.dPowerRatio,
				ref pen.dCurrent,
				ref pen.dFreq, ref pen.dQPulseWidth,
				ref pen.nStartTC, ref pen.nLaserOffTC, ref pen.nEndTC, ref pen.nPolyTC,
				ref pen.dJumpSpeed, ref pen.nMinJumpDelayTCUs, ref pen.nMaxJumpDelayTCUs, ref pen.dJumpLengthLimit, ref pen.dPointTimeMs,
				ref pen.bSpiContinueMode, ref pen.nSpiWave, ref pen.nYagMarkMode, ref pen.bPulsePointMode, ref pen.nPulseNum, ref pen.bEnableACCMode, ref pen.dEndComp, ref pen.dAccDist,
				ref pen.dBreakAngle,
				ref pen.bWobbleMode, ref pen.dWobbleDiameter, ref pen.dWobbleDist);
			if (getret != E3_ERR.noerr)
				return false;
			E3_ERR ret = Ez3Kernel.E3_SetPenParam(m_idEM, nPenNo, strPenName, Ez3Kernel.RGB(clrColor), bDisableMark, bUseDefParam,
				nMarkLoop, pen.dMarkSpeed, pen.dPowerRatio,
				pen.dCurrent,
				pen.dFreq, pen.dQPulseWidth,
				pen.nStartTC, pen.nLaserOffTC, pen.nEndTC, pen.nPolyTC,
				pen.dJumpSpeed, pen.nMinJumpDelayTCUs, pen.nMaxJumpDelayTCUs, pen.dJumpLengthLimit, pen.dPointTimeMs,
				pen.bSpiContinueMode, pen.nSpiWave, pen.nYagMarkMode, pen.bPulsePointMode, pen.nPulseNum, pen.bEnableACCMode, pen.dEndComp, pen.dAccDist,
				pen.dBreakAngle,
				pen.bWobbleMode, pen.dWobbleDiameter, pen.dWobbleDist);
			if (ret != E3_ERR.noerr)
				return false;
			m_bIsModify = true;
			if (ret != E3_ERR.noerr)
				return false;
			return true;
		}

		//包含扩展信息
		public bool GetMarkerPenParam(int nPenNo, bool ExtMode, ref LorroviaMarkPen pen)
		{
			// The main read's status is checked only at the end, so the other reads (sky writing,
			// wobble, ramps, step) run and overwrite pen fields regardless. Their own statuses are
			// not checked.
			StringBuilder strbuild = new StringBuilder("", 256);
			int nColor = 0;
			bool bDisableMark = false;
			bool bUseDefParam = false;
			E3_ERR ret = Ez3Kernel.E3_GetPenParam(m_idEM, nPenNo, strbuild, ref nColor, ref bDisableMark, ref bUseDefParam,
				ref pen.nMarkLoop, ref pen.dMarkSpeed, ref pen.dPowerRatio,
				ref pen.dCurrent,
				ref pen.dFreq, ref pen.dQPulseWidth,
				ref pen.nStartTC, ref pen.nLaserOffTC, ref pen.nEndTC, ref pen.nPolyTC,
				ref pen.dJumpSpeed, ref pen.nMinJumpDelayTCUs, ref pen.nMaxJumpDelayTCUs, ref pen.dJumpLengthLimit, ref pen.dPointTimeMs,
				ref pen.bSpiContinueMode, ref pen.nSpiWave, ref pen.nYagMarkMode, ref pen.bPulsePointMode, ref pen.nPulseNum, ref pen.bEnableACCMode, ref pen.dEndComp, ref pen.dAccDist,
				ref pen.dBreakAngle,
				ref pen.bWobbleMode, ref pen.dWobbleDiameter, ref pen.dWobbleDist);
			pen.PenName = strbuild.ToString();
			pen.PenColor = Color.FromArgb(255, (nColor & 0xff), ((nColor >> 8) & 0xff), ((nColor >> 16)));
			pen.PenNo = nPenNo;
			pen.DisableMark = bDisableMark;
			pen.UseDefParam = bUseDefParam;

			Ez3Kernel.E3_GetPenParamSkyWriting(m_idEM, nPenNo,
				ref pen.bEnSkyWrite, ref pen.nSkyWriteMode, ref pen.dSkyWriteLimitAngle, ref pen.nSkyWriteNprev, ref pen.nSkyWriteNpost,
				ref pen.dSkyWriteTimelag, ref pen.nSkyWriteLaserOnShift);

			Ez3Kernel.E3_GetPenParamExt2(m_idEM, nPenNo, ref pen.bEnSelfCurveTol, ref pen.dSelfCurveTol);

			Ez3Kernel.E3_GetPenParamWobble(m_idEM, nPenNo, ref pen.bWobbleMode, ref pen.nWobbleType, ref pen.dWobbleDiameter, ref pen.dWobbleDiameterB, ref pen.dWobbleDist);

			Ez3Kernel.E3_GetPenParamPowerRamp(m_idEM, nPenNo, ref pen.bEnPowerRampAcc, ref pen.dPowerRampAccStartRatio, ref pen.dPowerRampAccLen,
											ref pen.bEnPowerRampDec, ref pen.dPowerRampDecStartRatio, ref pen.dPowerRampDecLen);

			Ez3Kernel.E3_GetPenParamSpeedRamp(m_idEM, nPenNo, ref pen.bEnSpeedRampAcc, ref pen.dSpeedRampAccStartRatio, ref pen.dSpeedRampAccLen,
											ref pen.bEnSpeedRampDec, ref pen.dSpeedRampDecStartRatio, ref pen.dSpeedRampDecLen);

			Ez3Kernel.E3_GetPenParamFreqRamp(m_idEM, nPenNo, ref pen.bEnFreqRampAcc, ref pen.dFreqRampAccStartRatio, ref pen.dFreqRampAccLen,
											ref pen.bEnFreqRampDec, ref pen.dFreqRampDecStartRatio, ref pen.dFreqRampDecLen);

			Ez3Kernel.E3_GetPenParamStep(m_idEM, nPenNo, ref pen.bEnStepMode, ref pen.dMarkStep);

			// Extended mode also reads the focus values and returns false at once if that fails.
			// The Ext4 values go through locals and are copied back only on success, and an
			// exception from that call is swallowed so the earlier values remain.
			if (ExtMode)
			{
				if (Ez3Kernel.E3_GetPenParamExt(m_idEM, nPenNo, ref pen.dFocusDelta, ref pen.nFocusCount, ref pen.dFocusOffSet) != E3_ERR.noerr)
					return false;

				try
				{
					bool bOptimize = pen.bOptimize;
					double dScanberBiDirOffset = pen.dScanberBiDirOffset;
					double dAccDist = pen.dAccDist;
					double dEndComp = pen.dEndComp;
					if (Ez3Kernel.E3_GetPenParamExt4(m_idEM, nPenNo, ref bOptimize, ref dScanberBiDirOffset, ref dAccDist, ref dEndComp) != E3_ERR.noerr)
						return false;
					pen.bOptimize = bOptimize;
					pen.dScanberBiDirOffset = dScanberBiDirOffset;
					pen.dAccDist = dAccDist;
					pen.dEndComp = dEndComp;
				}
				catch { }
			}

			// The cool-delay value comes from the in-memory expansion list, not the kernel, and
			// only for pens 0 to 255.
			if ((m_stuPenParamExpandList != null) && (nPenNo < 256) && (nPenNo >= 0))
			{
				pen.nProMode_CoolDelay = m_stuPenParamExpandList[nPenNo].nParamExpand0;
			}

			if (ret != E3_ERR.noerr)
				return false;
			return true;
		}

		public bool SetMarkerPenParam(int nPenNo, bool ExtMode, LorroviaMarkPen pen)
		{
			// Writes the main parameters, then each other group whatever the main status was. The
			// main status decides the final result, except that an extended-mode failure returns
			// false before the expansion entry and the modified flag are updated.
			E3_ERR ret = Ez3Kernel.E3_SetPenParam(m_idEM, nPenNo, pen.PenName, Ez3Kernel.RGB(pen.PenColor), pen.DisableMark, pen.UseDefParam,
				pen.nMarkLoop, pen.dMarkSpeed, pen.dPowerRatio,
				pen.dCurrent,
				pen.dFreq, pen.dQPulseWidth,
				pen.nStartTC, pen.nLaserOffTC, pen.nEndTC, pen.nPolyTC,
				pen.dJumpSpeed, pen.nMinJumpDelayTCUs, pen.nMaxJumpDelayTCUs, pen.dJumpLengthLimit, pen.dPointTimeMs,
				pen.bSpiContinueMode, pen.nSpiWave, pen.nYagMarkMode, pen.bPulsePointMode, pen.nPulseNum, pen.bEnableACCMode, pen.dEndComp, pen.dAccDist,
				pen.dBreakAngle,
				pen.bWobbleMode, pen.dWobbleDiameter, pen.dWobbleDist);

			Ez3Kernel.E3_SetPenParamSkyWriting(m_idEM, nPenNo,
				pen.bEnSkyWrite, pen.nSkyWriteMode, pen.dSkyWriteLimitAngle, pen.nSkyWriteNprev, pen.nSkyWriteNpost,
				pen.dSkyWriteTimelag, pen.nSkyWriteLaserOnShift);

			Ez3Kernel.E3_SetPenParamExt2(m_idEM, nPenNo, pen.bEnSelfCurveTol, pen.dSelfCurveTol);

			Ez3Kernel.E3_SetPenParamWobble(m_idEM, nPenNo, pen.bWobbleMode, pen.nWobbleType, pen.dWobbleDiameter, pen.dWobbleDiameterB, pen.dWobbleDist);

			Ez3Kernel.E3_SetPenParamPowerRamp(m_idEM, nPenNo, pen.bEnPowerRampAcc, pen.dPowerRampAccStartRatio, pen.dPowerRampAccLen,
											pen.bEnPowerRampDec, pen.dPowerRampDecStartRatio, pen.dPowerRampDecLen);

			Ez3Kernel.E3_SetPenParamSpeedRamp(m_idEM, nPenNo, pen.bEnSpeedRampAcc, pen.dSpeedRampAccStartRatio, pen.dSpeedRampAccLen,
											pen.bEnSpeedRampDec, pen.dSpeedRampDecStartRatio, pen.dSpeedRampDecLen);

			Ez3Kernel.E3_SetPenParamFreqRamp(m_idEM, nPenNo, pen.bEnFreqRampAcc, pen.dFreqRampAccStartRatio, pen.dFreqRampAccLen,
											pen.bEnFreqRampDec, pen.dFreqRampDecStartRatio, pen.dFreqRampDecLen);

			Ez3Kernel.E3_SetPenParamStep(m_idEM, nPenNo, pen.bEnStepMode, pen.dMarkStep);

			if (ExtMode)
			{
				if (Ez3Kernel.E3_SetPenParamExt(m_idEM, nPenNo, pen.dFocusDelta, pen.nFocusCount, pen.FocusOffSet) != E3_ERR.noerr)
					return false;
				try
				{
					if (Ez3Kernel.E3_SetPenParamExt4(m_idEM, nPenNo, pen.EnOptimize, pen.OptimizeScanberBiDirOffset, pen.AccDist, pen.dEndComp) != E3_ERR.noerr)
						return false;
				}
				catch { }
			}

			// Stores the cool-delay value only in the managed list, which leaves this object
			// through PenParamExpandList.
			if ((m_stuPenParamExpandList != null) && (nPenNo >= 0 && nPenNo < 256))
			{
				m_stuPenParamExpandList[nPenNo].nParamExpand0 = pen.nProMode_CoolDelay;
			}

			m_bIsModify = true;
			if (ret != E3_ERR.noerr)
				return false;
			return true;
		}

		public bool GetCurWorkPenParamData(ref string WorkPenData)
		{
			// Uses the cached pick count and pen, so RefreshCurPickEntInfo must be current.
			// Returns false when nothing is picked, leaving WorkPenData unchanged.
			int nPickCount = 0, nPenNo = 0;
			GetPickParam(ref nPickCount, ref nPenNo);
			if (nPickCount <= 0)
				return false;
			WorkPenData = GetMarkerPen(nPenNo, true).GetDataString();
			return true;
		}
		//不支持撤销操作
		public bool SetSplitPen(int nPenNo, bool IsSplitPen,ref string strErr)
		{
			// Pair the calls for one pen. True saves the pen's DisableMark in
			// m_bSplitPenLastEnableState and disables the pen; false writes the saved value back.
			// Two true calls in a row replace the saved value with true. Errors and exceptions are
			// reported through strErr.
			try
			{
				if (IsSplitPen)
				{
					LorroviaMarkPen pen = new LorroviaMarkPen();
					if (!this.GetMarkerPenParam(nPenNo, false, ref pen))
					{
						strErr = "SetSplitPen->GetMarkerPenParam->Fail,PenNo=" + nPenNo.ToString();
						return false;
					}
					m_bSplitPenLastEnableState = pen.DisableMark;
					pen.DisableMark = true;
					if (!SetMarkerPenParam(nPenNo, false, pen))
					{
						strErr = "SetSplitPen->SetMarkerPenParam->Fail,PenNo=" + nPenNo.ToString();
						return false;
					}
				}
				else
				{
					LorroviaMarkPen pen = new LorroviaMarkPen();
					if (!this.GetMarkerPenParam(nPenNo, false, ref pen))
					{
						strErr = "SetSplitPen->GetMarkerPenParam->Fail,PenNo=" + nPenNo.ToString();
						return false;
					}
					pen.DisableMark = m_bSplitPenLastEnableState;
					if (!SetMarkerPenParam(nPenNo, false, pen))
					{
						strErr = "SetSplitPen->SetMarkerPenParam->Fail,PenNo=" + nPenNo.ToString();
						return false;
					}
				}
				return true;
			}
			catch (Exception ex)
			{
				strErr = "SetSplitPen->Fail,Ex->" + ex.ToString();
				return false;
			}
		}



		//ALine 图形对齐
		public bool ALineGroupEnt(E3_ID[] m_idAlineList, int ALineMode, ref string strErr)
		{
			try
			{
				// The first pass builds each entity's box from the kernel and grows the union box.
				// Any failure returns false before anything moves.
				Box2d[] boxArr = new Box2d[m_idAlineList.Length];

				double dMaxX = 0;
				double dMaxY = 0;
				double dMinX = 0;
				double dMinY = 0;

				int nType = 0;
				int nPenNo = 0;
				BOX_2D box = new BOX_2D();
				StringBuilder str = new StringBuilder(256);
				double dScale = 0;
				double dAngle = 0;

				for (int i = 0; i < m_idAlineList.Length; i++)
				{
					E3_ERR ret = Ez3Kernel.E3_GetEntBaseInfo(m_idAlineList[i], ref nType, ref nPenNo, str, ref box, ref dScale, ref dAngle);
					if (ret != E3_ERR.noerr)
					{
						strErr = "ALineGroupEnt->Fail,GetEntBaseInfo->" + ret.ToString();
						return false;
					}
					boxArr[i] = new Box2d(box.A.x, box.A.y, box.B.x, box.B.y);
					if (i == 0)
					{
						dMaxX = boxArr[i].B.X;
						dMaxY = boxArr[i].B.Y;
						dMinX = boxArr[i].A.X;
						dMinY = boxArr[i].A.Y;
					}
					else
					{
						if (boxArr[i].B.X > dMaxX)
							dMaxX = boxArr[i].B.X;
						if (boxArr[i].B.Y > dMaxY)
							dMaxY = boxArr[i].B.Y;
						if (boxArr[i].A.X < dMinX)
							dMinX = boxArr[i].A.X;
						if (boxArr[i].A.Y < dMinY)
							dMinY = boxArr[i].A.Y;
					}
				}

				// Modes: 0 centres both axes; 1 moves left edges to the union's min X; 2 centres
				// X; 3 moves right edges to max X; 4 moves max-Y edges to max Y; 5 centres Y; 6
				// moves min-Y edges to min Y. With boxes (0,0)-(2,2) and (4,1)-(8,3), the union is
				// (0,0)-(8,3) with centre (4,1.5). Mode 1 moves the second box by -4 in X; mode 0
				// moves the first by (3,0.5).
				Pt2d ptCenter = new Pt2d((dMaxX + dMinX) / 2, (dMaxY + dMinY) / 2);
				// A failed move returns false after the earlier entities have already moved. An
				// unknown mode moves nothing but still refreshes and marks the document modified.
				for (int i = 0; i < m_idAlineList.Length; i++)
				{
					if (ALineMode == 0)
					{
						Pt2d ptOffSet = ptCenter - boxArr[i].GetCenterPt();
						E3_ERR ret = Ez3Kernel.E3_MoveRotateEnt(m_idAlineList[i], ptOffSet.X, ptOffSet.Y, 0, 0, 0);
						if (ret != E3_ERR.noerr)
						{
							strErr = "ALineGroupEnt->Fail,MoveRotateEnt->" + ret.ToString();
							return false;
						}
					}
					else if (ALineMode == 1)
					{
						double dOffSetX = dMinX - boxArr[i].A.X;
						E3_ERR ret = Ez3Kernel.E3_MoveRotateEnt(m_idAlineList[i], dOffSetX, 0, 0, 0, 0);
						if (ret != E3_ERR.noerr)
						{
							strErr = "ALineGroupEnt->Fail,MoveRotateEnt->" + ret.ToString();
							return false;
						}
					}
					else if (ALineMode == 2)
					{
						Pt2d ptOffSet = ptCenter - boxArr[i].GetCenterPt();
						E3_ERR ret = Ez3Kernel.E3_MoveRotateEnt(m_idAlineList[i], ptOffSet.X, 0, 0, 0, 0);
						if (ret != E3_ERR.noerr)
						{
							strErr = "ALineGroupEnt->Fail,MoveRotateEnt->" + ret.ToString();
							return false;
						}
					}
					else if (ALineMode == 3)
					{
						double dOffSetX = dMaxX - boxArr[i].B.X;
						E3_ERR ret = Ez3Kernel.E3_MoveRotateEnt(m_idAlineList[i], dOffSetX, 0, 0, 0, 0);
						if (ret != E3_ERR.noerr)
						{
							strErr = "ALineGroupEnt->Fail,MoveRotateEnt->" + ret.ToString();
							return false;
						}
					}
					else if (ALineMode == 4)
					{
						double dOffSetY = dMaxY - boxArr[i].B.Y;
						E3_ERR ret = Ez3Kernel.E3_MoveRotateEnt(m_idAlineList[i], 0, dOffSetY, 0, 0, 0);
						if (ret != E3_ERR.noerr)
						{
							strErr = "ALineGroupEnt->Fail,MoveRotateEnt->" + ret.ToString();
							return false;
						}
					}
					else if (ALineMode == 5)
					{
						Pt2d ptOffSet = ptCenter - boxArr[i].GetCenterPt();
						E3_ERR ret = Ez3Kernel.E3_MoveRotateEnt(m_idAlineList[i], 0, ptOffSet.Y, 0, 0, 0);
						if (ret != E3_ERR.noerr)
						{
							strErr = "ALineGroupEnt->Fail,MoveRotateEnt->" + ret.ToString();
							return false;
						}
					}
					else if (ALineMode == 6)
					{
						double dOffSetY = dMinY - boxArr[i].A.Y;
						E3_ERR ret = Ez3Kernel.E3_MoveRotateEnt(m_idAlineList[i], 0, dOffSetY, 0, 0, 0);
						if (ret != E3_ERR.noerr)
						{
							strErr = "ALineGroupEnt->Fail,MoveRotateEnt->" + ret.ToString();
							return false;
						}
					}
				}

				RefreshAllEnInfo();
				RefreshCurPickEntInfo();
				m_bIsModify = true;

				return true;
			}
			catch (Exception ex)
			{
				strErr = "ALineGroupEnt->EX," + ex.ToString();
				return false;
			}
		}

		public double[,] GetPointEntParam(E3_ID m_idPointEnt)
		{
			// Two-step read: the count first, then an n-by-2 array of X and Y that the kernel
			// fills. Returns null when the count is not positive.
			double[,] dataPtArr = null;
			int nPtCount = -1;
			Ez3KernelPrime.E3_GetPointEntInfo1(m_idPointEnt, ref nPtCount);
			if (nPtCount <= 0)
				return null;
			dataPtArr = new double[nPtCount, 2];
			Ez3KernelPrime.E3_GetPointEntInfo2(m_idPointEnt, nPtCount, dataPtArr);
			return dataPtArr;
		}

		public Pt2d[] GetPointEntPtList(E3_ID m_idPointEnt)
		{
			// Turns each row of GetPointEntParam into a point, in the same order; returns null in
			// the same cases.
			double[,] dataPtArr = null;
			dataPtArr = this.GetPointEntParam(m_idPointEnt);
			if (dataPtArr == null)
				return null;
			Pt2d[] ptArr2d = new Pt2d[dataPtArr.GetLength(0)];
			for (int i = 0; i < ptArr2d.Length; i++)
			{
				ptArr2d[i].X = dataPtArr[i, 0];
				ptArr2d[i].Y = dataPtArr[i, 1];
			}
			return ptArr2d;
		}

		public bool CopyAllPickEnt(bool bCut, bool bUndo, string strUndo)
		{
			// Only a cut changes the document, so only then are the caches reloaded. The modified
			// flag is not set here.
			E3_ERR err = Ez3KernelPrime.E3_CopyAllPickEnt(m_idEM, bCut, bUndo, strUndo);
			if (bCut)
			{
				RefreshAllEnInfo();
				RefreshCurPickEntInfo();
			}
			if (err != E3_ERR.noerr)
				return false;
			return true;
		}

		public bool DeleteAllPickEnt(bool bUndo, string strUndo)
		{
			// Delete, replace, array and paste share one pattern: the caches are reloaded and the
			// modified flag is set even when the kernel reports an error, and that status is
			// returned afterwards.
			E3_ERR err = Ez3KernelPrime.E3_DeleteAllPickEnt(m_idEM, bUndo, strUndo);
			RefreshAllEnInfo();
			RefreshCurPickEntInfo();
			m_bIsModify = true;
			if (err != E3_ERR.noerr)
				return false;
			return true;
		}

		public bool ReplacePickEnt(E3_ID idOldEnt, E3_ID idNewEnt, bool bUndo, string strUndo)
		{
			E3_ERR err = Ez3KernelPrime.E3_ReplacePickEntPickEnt(m_idEM, idOldEnt, idNewEnt, bUndo, strUndo);
			RefreshAllEnInfo();
			RefreshCurPickEntInfo();
			m_bIsModify = true;
			if (err != E3_ERR.noerr)
				return false;
			return true;
		}

		public bool ArrayPickEnt(int nArrayFlag, int xCount, int yCount, double xDist, double yDist, bool bUndo, string strUndo)
		{
			E3_ERR err = Ez3KernelPrime.E3_ArrayPickEnt(m_idEM, nArrayFlag, xCount, yCount, xDist, yDist, bUndo, strUndo);
			RefreshAllEnInfo();
			RefreshCurPickEntInfo();
			m_bIsModify = true;
			if (err != E3_ERR.noerr)
				return false;
			return true;
		}
		public bool ArrayPickEnt2(int nArrayFlag, int xCount, int yCount, double xDist, double yDist, bool bUndo, string strUndo)
		{
			// Copies the pick into an xCount by yCount grid on the managed side. With
			// ARRAY_SPACINGEDGE the pitch is the gap plus the pick size, so a pick 10 wide with
			// xDist 2 repeats every 12.
			int pickCount = -1;
			int nPenNo = -1;
			Box2d boxPick = this.GetPickParam(ref pickCount, ref nPenNo);
			if (boxPick == null)
				return false;
			
			E3_ID[] PickEntIdList;
			PickEntIdList = new E3_ID[0];
			List<int> PickEntIndexList = new List<int>();
			string[] PickEntNameList = new string[0];
			int[] allEntIndexList = new int[0];
			this.GetPickEntList(ref pickCount, ref PickEntIdList, ref allEntIndexList, ref PickEntNameList);
			int x = 0;
			int y = 0;
			double dSplitX = 0;
			double dSplitY = 0;
			bool bBidir = ((nArrayFlag & ARRAY_BIDIR) == ARRAY_BIDIR);
			bool bYFirst = ((nArrayFlag & ARRAY_YFIRST) == ARRAY_YFIRST);
			if ((nArrayFlag & ARRAY_SPACINGEDGE) == ARRAY_SPACINGEDGE)
			{
				dSplitX = xDist + boxPick.Width;
				dSplitY = yDist + boxPick.Height;
			}
			else
			{
				dSplitX = xDist;
				dSplitY = yDist;
			}
			PickEntIndexList = allEntIndexList.ToList();
			int curEntCount = m_infoAllEnt.Length;
			// Cell 0 is the original pick and is skipped. With ARRAY_YFIRST, x = i mod xCount and
			// y = i div xCount, and with ARRAY_BIDIR odd columns run y backwards: for a 3 by 2
			// grid, i=4 gives x=1, y=1, which flips to y=0.
			for (int i = 0; i < xCount * yCount; i++)
			{
				//step 1 找到 x y
				if (i != 0)
				{
					if (bYFirst)
					{
						x = i % xCount;
						y = (i / xCount);
						//列交错
						if (bBidir && (x % 2 == 1))
							y = yCount - 1 - y;
					}
					else
					{
						// Otherwise x = i div yCount and y = i mod yCount, and odd y rows flip x.
						// For a 3 by 2 grid, i=1 gives x=0, y=1, which flips to x=2.
						x = i / yCount;
						y = i % yCount;
						if (bBidir && (y % 2 == 1))
							x = xCount - 1 - x;
					}
					//复制
					for (int j = 0; j < pickCount; j++)
					{
						// Each copy is added to the current layer without undo and moved by its
						// cell offset. Its cache index is taken to be the next one after the
						// existing entries, and that index is recorded so the copy can be picked.
						E3_ID idNewEnt = Ez3KernelPrime.E3_CopyEntity(PickEntIdList[j]);
						Ez3KernelPrime.E3_AddEntityToChild(m_idEM, idNewEnt, m_idCurLayer, false);
						Ez3Kernel.E3_MoveRotateEnt(idNewEnt, x * dSplitX, y * dSplitY, 0, 0, 0);
						curEntCount++;
						//add pick list
						PickEntIndexList.Add(curEntCount - 1);
					}
				}
			}
			this.RefreshAllEnInfo();
			// After the reload, the new pick array keeps every entity already picked and adds the
			// recorded copy indices. Picking and refreshing then update the kernel selection and
			// the cache. Once a pick box exists, the method always returns true.
			allEntIndexList = new int[m_infoAllEnt.Length];
			for (int i = 0; i < m_infoAllEnt.Length; i++)
			{
				allEntIndexList[i] = m_infoAllEnt[i].IsPick() ? 1 : 0;
				if (PickEntIndexList.IndexOf(i) >= 0)
					allEntIndexList[i] = 1;
			}
			this.PickEntByIndex(allEntIndexList);
			this.RefreshCurPickEntInfo();
			m_bIsModify = true;
			return true;
		}

		public bool Paste(bool bUndo, string strUndo)
		{
			E3_ERR err = Ez3KernelPrime.E3_Paste(m_idEM, bUndo, strUndo);
			RefreshAllEnInfo();
			RefreshCurPickEntInfo();
			m_bIsModify = true;
			if (err != E3_ERR.noerr)
				return false;
			return true;
		}

		/// <summary>
		/// Asks the kernel whether paste is possible; no cache is touched.
		/// </summary>
		public bool IsCanPaste()
		{
			return Ez3KernelPrime.E3_IsCanPaste(m_idEM);
		}

		public bool Funtion(int nFun, bool bUndo, string strUndo)
		{
			// nFun is passed to the kernel unchanged, followed by the usual reload and modified
			// flag.
			E3_ERR err = Ez3KernelPrime.E3_Fun(m_idEM, nFun, bUndo, strUndo);
			RefreshAllEnInfo();
			RefreshCurPickEntInfo();
			m_bIsModify = true;
			if (err != E3_ERR.noerr)
				return false;
			return true;
		}

		public bool ReNameAllEnt(String NewName, bool AddIndex, Int32 SelectPen)
		{
			// Entities whose pen matches SelectPen, or every entity when it is -1, get NewName.
			// With AddIndex the suffix counts only renamed entities, giving "Part_0", "Part_1".
			// Names are written with refresh off and the cache is reloaded once at the end. A null
			// cache returns true with no change.
			if (m_infoAllEnt == null)
				return true;
			int Index = 0;
			for (int i = 0, n = m_infoAllEnt.Length; i < n; i++)
			{
				if (SelectPen == -1 || SelectPen == m_infoAllEnt[i].penNo)
				{
					string name = (String)NewName.Clone();
					if (AddIndex)
						name += "_" + Index.ToString();
					ChangeEntProp(i, name, m_infoAllEnt[i].status, false);
					++Index;
				}
			}
			RefreshAllEnInfo();
			m_bIsModify = true;
			return true;
		}

		public bool GetAllEntNameAndState(ref int Count,ref string[] NameList,ref bool[] HideStateList,ref bool[] SelectStateList)
		{
			// Fills three parallel arrays from the cache in index order; false when the cache is
			// null.
			if (m_infoAllEnt == null)
				return false;
			Count = m_infoAllEnt.Length;
			NameList = new string[Count];
			HideStateList = new bool[Count];
			SelectStateList = new bool[Count];
			for (int i = 0; i < Count; i++)
			{
				NameList[i] = m_infoAllEnt[i].Name();
				HideStateList[i] = m_infoAllEnt[i].IsHide();
				SelectStateList[i] = m_infoAllEnt[i].IsPick();
			}
			return true;
		}
		public bool SetAllEntNameAndState(int Count,  bool[] HideStateList, bool[] SelectStateList)
		{
			// The first Count cache entries take the given pick and hide states. Then every cached
			// entry's status is written to the kernel with refresh off, followed by one reload of
			// both caches. Count must not exceed the cache length or either array length.
			for (int i = 0; i < Count; i++)
			{
				m_infoAllEnt[i].Pick(SelectStateList[i]);
				m_infoAllEnt[i].Hide(HideStateList[i]);
			}
			int ent_count = m_infoAllEnt.Length;
			for (int i = 0; i < ent_count; i++)
			{
				this.ChangeEntProp(i, m_infoAllEnt[i].Name(), m_infoAllEnt[i].status,false);
			}
			this.RefreshAllEnInfo();
			this.RefreshCurPickEntInfo();
			m_bIsModify = true;
			return true;
		}
		public bool CreateLines(int nPen, Pt2d[] ptList, bool bPick, bool bUndo, string strUndo)
		{
			// The line is built from the whole point list. The current layer's info is updated in
			// the kernel before the caches are reloaded.
			E3_ERR err = Ez3Kernel.E3_CreateLines(m_idEM, nPen, Ez3KernelPrime.Pt2d_To_PT_2D(ptList), ptList.Length,
										  bPick, bUndo, strUndo);
			Ez3KernelPrime.E3_UpdateCurLayerAllInfo(m_idEM);
			RefreshAllEnInfo();
			RefreshCurPickEntInfo();
			m_bIsModify = true;
			if (err != E3_ERR.noerr)
				return false;
			return true;
		}

		public bool CreateLines(int nPen, Pt2d[] ptList, bool bPick, bool bUndo, string strUndo,bool bRefresh)
		{
			// bRefresh false leaves both caches stale, for creating many entities in a row; the
			// modified flag is set either way.
			E3_ERR err = Ez3Kernel.E3_CreateLines(m_idEM, nPen, Ez3KernelPrime.Pt2d_To_PT_2D(ptList), ptList.Length,
										  bPick, bUndo, strUndo);
			Ez3KernelPrime.E3_UpdateCurLayerAllInfo(m_idEM);
			if (bRefresh)
			{
				RefreshAllEnInfo();
				RefreshCurPickEntInfo();
			}
			m_bIsModify = true;
			if (err != E3_ERR.noerr)
				return false;
			return true;
		}

		public bool CreateRect(int nPen, Pt2d pt1, Pt2d pt2, bool bPick, bool bUndo, string strUndo)
		{
			// The create methods from here share one pattern: create through the kernel with the
			// given pen, pick and undo options, reload both caches, set the modified flag, and
			// return false on a kernel error.
			E3_ERR err = Ez3Kernel.E3_CreateRect(m_idEM, nPen, Ez3KernelPrime.Pt2d_To_PT_2D(pt1), Ez3KernelPrime.Pt2d_To_PT_2D(pt2),
										  bPick, bUndo, strUndo);
			RefreshAllEnInfo();
			RefreshCurPickEntInfo();
			m_bIsModify = true;
			if (err != E3_ERR.noerr)
				return false;
			return true;
		}

		public bool CreateCircle(int nPen, Pt2d pt1, Pt2d pt2, bool bPick, bool bUndo, string strUndo)
		{
			E3_ERR err = Ez3Kernel.E3_CreateCircle(m_idEM, nPen, Ez3KernelPrime.Pt2d_To_PT_2D(pt1), Ez3KernelPrime.Pt2d_To_PT_2D(pt2),
										  bPick, bUndo, strUndo);
			RefreshAllEnInfo();
			RefreshCurPickEntInfo();
			m_bIsModify = true;
			if (err != E3_ERR.noerr)
				return false;
			return true;
		}

		public bool CreatePoints(int nPen, Pt2d[] ptList, int nPointCount,bool bPick, bool bUndo, string strUndo)
		{
			// nPointCount is sent apart from the array, so it should not exceed ptList.Length.
			E3_ERR err = Ez3Kernel.E3_CreatePoints(m_idEM, nPen, Ez3KernelPrime.Pt2d_To_PT_2D(ptList), nPointCount, bPick, bUndo, strUndo);
			RefreshAllEnInfo();
			RefreshCurPickEntInfo();
			m_bIsModify = true;
			if (err != E3_ERR.noerr)
				return false;
			return true;
		}

		public bool CreatePoints(int nPen, Pt2d[] ptList, int nPointCount,bool bPick, bool bUndo, string strUndo, bool bRefresh)
		{
			E3_ERR err = Ez3Kernel.E3_CreatePoints(m_idEM, nPen, Ez3KernelPrime.Pt2d_To_PT_2D(ptList), nPointCount,bPick, bUndo, strUndo);
			if (bRefresh)
			{
				RefreshAllEnInfo();
				RefreshCurPickEntInfo();
			}
			m_bIsModify = true;
			if (err != E3_ERR.noerr)
				return false;
			return true;
		}

		public bool CreateSpiral(int nPen, Pt2d pt1, Pt2d pt2, bool bPick, bool bUndo, string strUndo)
		{
			E3_ERR err = Ez3Kernel.E3_CreateSpiral(m_idEM, nPen, Ez3KernelPrime.Pt2d_To_PT_2D(pt1), Ez3KernelPrime.Pt2d_To_PT_2D(pt2),
										  bPick, bUndo, strUndo);
			RefreshAllEnInfo();
			RefreshCurPickEntInfo();
			m_bIsModify = true;
			if (err != E3_ERR.noerr)
				return false;
			return true;
		}

		public bool CreateEllipse(int nPen, Pt2d pt1, Pt2d pt2, bool bPick, bool bUndo, string strUndo)
		{
			E3_ERR err = Ez3Kernel.E3_CreateEllipse(m_idEM, nPen, Ez3KernelPrime.Pt2d_To_PT_2D(pt1), Ez3KernelPrime.Pt2d_To_PT_2D(pt2),
										  bPick, bUndo, strUndo);
			RefreshAllEnInfo();
			RefreshCurPickEntInfo();
			m_bIsModify = true;
			if (err != E3_ERR.noerr)
				return false;
			return true;
		}

		public bool CreatePolygon(int nPen, Pt2d pt1, Pt2d pt2, bool bPick, bool bUndo, string strUndo)
		{
			E3_ERR err = Ez3Kernel.E3_CreatePolygon(m_idEM, nPen, Ez3KernelPrime.Pt2d_To_PT_2D(pt1), Ez3KernelPrime.Pt2d_To_PT_2D(pt2),
										  bPick, bUndo, strUndo);
			RefreshAllEnInfo();
			RefreshCurPickEntInfo();
			m_bIsModify = true;
			if (err != E3_ERR.noerr)
				return false;
			return true;
		}

		public bool CreateBeziers(int nPen, Pt2d[] ptList, bool bPick, bool bUndo, string strUndo)
		{
			E3_ERR err = Ez3Kernel.E3_CreateBeziers(m_idEM, nPen, Ez3KernelPrime.Pt2d_To_PT_2D(ptList), ptList.Length,
										  bPick, bUndo, strUndo);
			RefreshAllEnInfo();
			RefreshCurPickEntInfo();
			m_bIsModify = true;
			if (err != E3_ERR.noerr)
				return false;
			return true;
		}

		public bool CreateBitmap(int nPen, string strBmpFile, int nBmpAttrib, int nScanAttrib, Pt2d ptBase, bool bPick, bool bUndo, string strUndo)
		{
			E3_ERR err = Ez3Kernel.E3_CreateBitmap(m_idEM, nPen, strBmpFile, nBmpAttrib, nScanAttrib, Ez3KernelPrime.Pt2d_To_PT_2D(ptBase), bPick, bUndo, strUndo);
			RefreshAllEnInfo();
			RefreshCurPickEntInfo();
			m_bIsModify = true;
			if (err != E3_ERR.noerr)
				return false;
			return true;
		}

		public bool CreateControl(int nPen, int nControlType, bool bPick, bool bUndo, string strUndo)
		{
			E3_ERR err = Ez3Kernel.E3_CreateControl(m_idEM, nPen, nControlType, bPick, bUndo, strUndo);
			RefreshAllEnInfo();
			RefreshCurPickEntInfo();
			m_bIsModify = true;
			if (err != E3_ERR.noerr)
				return false;
			return true;
		}

		public bool CreateText(int nPen, Pt2d ptBase, string str, int nFontId, double dTextHeight, double dTextWidthRatio,
			int nTextSpaceType, double dTextSpace, double dTextAngle, int nAlignType, double dNullCharWidthRatio, double dLineSpace,
			bool bVerText, bool bBold, bool bItalic, bool bEnableVarText, bool bPick, bool bUndo, string strUndo)
		{
			E3_ERR err = Ez3Kernel.E3_CreateText(m_idEM, nPen, Ez3KernelPrime.Pt2d_To_PT_2D(ptBase), str, nFontId, dTextHeight, dTextWidthRatio,
										  nTextSpaceType, dTextSpace, dTextAngle, nAlignType, dNullCharWidthRatio, dLineSpace,
										  bVerText, bBold, bItalic, bEnableVarText, bPick, bUndo, strUndo);
			RefreshAllEnInfo();
			RefreshCurPickEntInfo();
			m_bIsModify = true;
			if (err != E3_ERR.noerr)
				return false;
			return true;
		}

		public bool SetEntRectInfo(E3_ID idEnt, int nCornerLT, int nCornerRT, int nCornerLB, int nCornerRB, bool bUndo, string strUndo)
		{
			// The shape setters share the create pattern: call the kernel, reload both caches,
			// mark the document modified, and return the status.
			E3_ERR err = Ez3KernelPrime.E3_SetEntRectInfo(m_idEM, idEnt, nCornerLT, nCornerRT, nCornerLB, nCornerRB, bUndo, strUndo);
			RefreshAllEnInfo();
			RefreshCurPickEntInfo();
			m_bIsModify = true;
			if (err != E3_ERR.noerr)
				return false;
			return true;
		}

		public bool SetEntCircleInfo(E3_ID idEnt, double dDiameter, double dStartAng, bool bDirCW, bool bUndo, string strUndo)
		{
			// The diameter and the angle in degrees become a radius and radians, so a diameter of
			// 10 at 90 degrees is sent as 5 and about 1.5708.
			E3_ERR err = Ez3KernelPrime.E3_SetEntCircleInfo(m_idEM, idEnt, dDiameter / 2, JczMath.JMath.ANG_TO_RAD(dStartAng), bDirCW, bUndo, strUndo);
			RefreshAllEnInfo();
			RefreshCurPickEntInfo();
			m_bIsModify = true;
			if (err != E3_ERR.noerr)
				return false;
			return true;
		}

		public bool SetEntSpiralInfo(E3_ID idEnt, int nSpiralMode, int bInsideToOutside, int nOutsideLoop, int nInsideLoop,
			double dSpiralPitchDistMin, double dSpiralPitchDistMax, double dSpiralPitchDistInc, double dMinRadius,
			double dTolError, bool bUndo, string strUndo)
		{
			E3_ERR err = Ez3KernelPrime.E3_SetEntSpiralInfo(m_idEM, idEnt, nSpiralMode, bInsideToOutside, nOutsideLoop, nInsideLoop,
				dSpiralPitchDistMin, dSpiralPitchDistMax, dSpiralPitchDistInc, dMinRadius, dTolError, bUndo, strUndo);
			RefreshAllEnInfo();
			RefreshCurPickEntInfo();
			m_bIsModify = true;
			if (err != E3_ERR.noerr)
				return false;
			return true;
		}

		public bool SetEntPolygonInfo(E3_ID idEnt, int nEdge, bool bStar, bool bUndo, string strUndo)
		{
			E3_ERR err = Ez3KernelPrime.E3_SetEntPolygonInfo(m_idEM, idEnt, nEdge, bStar, bUndo, strUndo);
			RefreshAllEnInfo();
			RefreshCurPickEntInfo();
			m_bIsModify = true;
			if (err != E3_ERR.noerr)
				return false;
			return true;
		}

		public bool SetEntEllipseInfo(E3_ID idEnt, double dStartAng, double dEndAng, bool bDirCW, bool bUndo, string strUndo)
		{
			// Both angles are converted from degrees to radians before the call.
			E3_ERR err = Ez3KernelPrime.E3_SetEntEllipseInfo(m_idEM, idEnt, JczMath.JMath.ANG_TO_RAD(dStartAng), JczMath.JMath.ANG_TO_RAD(dEndAng),
				bDirCW, bUndo, strUndo);
			RefreshAllEnInfo();
			RefreshCurPickEntInfo();
			m_bIsModify = true;
			if (err != E3_ERR.noerr)
				return false;
			return true;
		}

		public bool SetEntTimerInfo(E3_ID idEnt, double dTimeDelay, bool bUndo, string strUndo)
		{
			E3_ERR err = Ez3KernelPrime.E3_SetEntTimerInfo(m_idEM, idEnt, dTimeDelay, bUndo, strUndo);
			RefreshAllEnInfo();
			RefreshCurPickEntInfo();
			m_bIsModify = true;
			if (err != E3_ERR.noerr)
				return false;
			return true;
		}

		public bool SetEntFlyMoveDistInfo(E3_ID idEnt, double dFlyMoveDist, bool bUndo, string strUndo)
		{
			E3_ERR err = Ez3Kernel.E3_SetEntFlyMoveDistInfo(m_idEM, idEnt, dFlyMoveDist, bUndo, strUndo);
			RefreshAllEnInfo();
			RefreshCurPickEntInfo();
			m_bIsModify = true;
			if (err != E3_ERR.noerr)
				return false;
			return true;
		}

		public bool SetEntAxisInfo(E3_ID idEnt, int nUnit, int nAxisId, int nMoveFlag, bool bRelative, double dPulsePerUnit, double dDist,
		   double dMinSpeed, double dMaxSpeed, double dAxisAccTime, bool bUndo, string strUndo)
		{
			E3_ERR err = Ez3KernelPrime.E3_SetEntAxisInfo(m_idEM, idEnt, nUnit, nAxisId, nMoveFlag, bRelative, dPulsePerUnit, dDist,
				dMinSpeed, dMaxSpeed, dAxisAccTime, bUndo, strUndo);
			RefreshAllEnInfo();
			RefreshCurPickEntInfo();
			m_bIsModify = true;
			if (err != E3_ERR.noerr)
				return false;
			return true;
		}

		public bool SetEntCCDInfo(E3_ID idEnt, bool m_bReset, bool m_bMoveToStartPos, bool m_bEnableCalibrate, bool m_bEnableChangeModel, int m_nModelIndex, int m_nFailMode,
			bool m_bRepeatTry, int m_nRepeatCount, int m_nFailJumpIndex, bool bUndo, string strUndo)
		{
			E3_ERR err = Ez3KernelPrime.E3_SetEntCCDInfo(m_idEM, idEnt, m_bReset, m_bMoveToStartPos, m_bEnableCalibrate, m_bEnableChangeModel,
				m_nModelIndex, m_nFailMode,
				m_bRepeatTry, m_nRepeatCount, m_nFailJumpIndex, bUndo, strUndo);
			RefreshAllEnInfo();
			RefreshCurPickEntInfo();
			m_bIsModify = true;
			if (err != E3_ERR.noerr)
				return false;
			return true;
		}

		public bool SetEntJumpIndexInfo(E3_ID idEnt, int nJumpIndex, bool bUndo, string strUndo)
		{
			E3_ERR err = Ez3KernelPrime.E3_SetEntJumpIndexInfo(m_idEM, idEnt, nJumpIndex, bUndo, strUndo);
			RefreshAllEnInfo();
			RefreshCurPickEntInfo();
			m_bIsModify = true;
			if (err != E3_ERR.noerr)
				return false;
			return true;
		}

		public bool SetEntIoInputJumpInfo(E3_ID idEnt, int nJumpIndex, int wIoHigh, int wIoLow, bool bUndo, string strUndo)
		{
			E3_ERR err = Ez3KernelPrime.E3_SetEntIoInputJumpInfo(m_idEM, idEnt, nJumpIndex, wIoHigh, wIoLow, bUndo, strUndo);
			RefreshAllEnInfo();
			RefreshCurPickEntInfo();
			m_bIsModify = true;
			if (err != E3_ERR.noerr)
				return false;
			return true;
		}

		public bool SetEntIoInputInfo(E3_ID idEnt, bool bEnablePrompt, string strPrompt, int wIoHigh, int wIoLow, bool bUndo, string strUndo)
		{
			E3_ERR err = Ez3KernelPrime.E3_SetEntIoInputInfo(m_idEM, idEnt, bEnablePrompt, strPrompt, wIoHigh, wIoLow, bUndo, strUndo);
			RefreshAllEnInfo();
			RefreshCurPickEntInfo();
			m_bIsModify = true;
			if (err != E3_ERR.noerr)
				return false;
			return true;
		}

		public bool SetEntIoOutputInfo(E3_ID idEnt, bool bAllOutMode, int wOutValue, int nOutPutBit, bool bHigh, bool bPulse, double dPulseTimeMs, bool bUndo, string strUndo)
		{
			E3_ERR err = Ez3KernelPrime.E3_SetEntIoOutputInfo(m_idEM, idEnt, bAllOutMode, wOutValue, nOutPutBit, bHigh, bPulse, dPulseTimeMs, bUndo, strUndo);
			RefreshAllEnInfo();
			RefreshCurPickEntInfo();
			m_bIsModify = true;
			if (err != E3_ERR.noerr)
				return false;
			return true;
		}

		public bool SetEntVectorFileInfo(E3_ID idEnt, string strFileName, bool bOptimize, bool bAutoConnect, bool bDynFile, bool bFixedX, bool bFixedY,
			double dSizeX, double dSizeY, bool bFixedCoor, double dFixedCoorX, double dFixedCoorY, int nFixedPos, bool bUndo, string strUndo)
		{
			E3_ERR err = Ez3KernelPrime.E3_SetEntVectorFileInfo(m_idEM, idEnt, strFileName, bOptimize, bAutoConnect, bDynFile, bFixedX, bFixedY,
									  dSizeX, dSizeY, bFixedCoor, dFixedCoorX, dFixedCoorY, nFixedPos, bUndo, strUndo);
			RefreshAllEnInfo();
			RefreshCurPickEntInfo();
			m_bIsModify = true;
			if (err != E3_ERR.noerr)
				return false;
			return true;
		}

		public bool SetEntBmpFileInfo(E3_ID idEnt, string strFileName, bool bBidir, double dBiDirOffset, bool bDrillmode,
										  double dDrillTime, bool bScanY,
										  bool bPixelPower, bool bFixedDPI, int nDpiX, int nDpiY, bool bDynFile, bool bFixedX, bool bFixedY, double dSizeX,
										  double dSizeY, int nFixedPosition, bool bGray, bool bInvert, bool bDither, bool bOptimize, bool bLineOffset,
										  bool bLineIncrement, int nLineIncrement,
											int nMinLowGrayPt,bool bDisableMarkLowGrayPt,
											double dAccDist,double dDecDist,
											int nGrayCurvePt, Point[] ptGrayCurveBuf, byte[] bGrayScaleBuf, bool bUndo, string strUndo)
		{
			E3_ERR err = Ez3KernelPrime.E3_SetEntBmpFileInfo(m_idEM, idEnt, strFileName, bBidir, dBiDirOffset, bDrillmode,
										  dDrillTime, bScanY,
										  bPixelPower, bFixedDPI, nDpiX, nDpiY, bDynFile, bFixedX, bFixedY, dSizeX,
										  dSizeY, nFixedPosition, bGray, bInvert, bDither, bOptimize, bLineOffset,
										  bLineIncrement, nLineIncrement,
											nMinLowGrayPt, bDisableMarkLowGrayPt,
											dAccDist, dDecDist,
											nGrayCurvePt, ptGrayCurveBuf, bGrayScaleBuf, bUndo, strUndo);
			RefreshAllEnInfo();
			RefreshCurPickEntInfo();
			m_bIsModify = true;
			if (err != E3_ERR.noerr)
				return false;
			return true;
		}

		public bool SetTextBarcodeInfo(E3_ID idEnt, Ez3BarcodeParam barcodeParam, string strText, bool bUndo, string strUndo)
		{
			int[] nParam = barcodeParam.GetParamN();
			double[] dParam = barcodeParam.GetParamD();
			// Each parameter array is sent with its own length. The font names and the three hatch
			// parameters come from the same object.
			E3_ERR err = Ez3Kernel.E3_SetTextBarcodeInfo(m_idEM, idEnt, nParam.Length, nParam, dParam.Length, dParam,
									  barcodeParam.m_strBarcodeFontName, barcodeParam.m_strTextFontName,
									  barcodeParam.m_HatchFillParam1, barcodeParam.m_HatchFillParam2, barcodeParam.m_HatchFillParam3, strText,
									  bUndo, strUndo);
			RefreshAllEnInfo();
			RefreshCurPickEntInfo();
			m_bIsModify = true;
			if (err != E3_ERR.noerr)
				return false;
			return true;
		}

		public bool GetTextBarcodeParam(E3_ID idEntText, ref Ez3BarcodeParam barcodeParam)
		{
			// Fixed buffers of 22 ints, 28 doubles and two 256-character names receive the data.
			// The hatch parameters are written straight into barcodeParam, but the arrays and
			// names are copied into it only on success.
			int[] nParam = new int[22];
			double[] dParam = new double[28];
			StringBuilder strbCode = new StringBuilder("", 256);
			StringBuilder strbText = new StringBuilder("", 256);
			E3_ERR ret = Ez3KernelPrime.E3_GetTextBarcodeInfo(idEntText, nParam.Length, nParam, dParam.Length, dParam, strbCode, strbText,
				ref barcodeParam.m_HatchFillParam1, ref barcodeParam.m_HatchFillParam2, ref barcodeParam.m_HatchFillParam3);
			if (ret != E3_ERR.noerr)
				return false;
			barcodeParam.SetParamN(nParam);
			barcodeParam.SetParamD(dParam);
			barcodeParam.m_strBarcodeFontName = strbCode.ToString();
			barcodeParam.m_strTextFontName = strbText.ToString();
			return true;
		}

		public bool HatchCurPickEnt(bool bEnableContour,
			  bool bHatchOneByOne,bool bContourFirst,
			  Ez3HatchParam param1, Ez3HatchParam param2, Ez3HatchParam param3)
		{
			// Hatches the picked entities, always with undo and the localized undo name; param1 to
			// param3 are passed in order.
			E3_ERR err = Ez3KernelPrime.E3_HatchCurPickEnt(m_idEM, bEnableContour,bHatchOneByOne, bContourFirst, param1, param2, param3, true, JLangFile.Str("HATCH","Hatch"));
			RefreshAllEnInfo();
			RefreshCurPickEntInfo();
			m_bIsModify = true;
			if (err != E3_ERR.noerr)
				return false;
			return true;
		}

		public bool NoHatchCurPickEnt()
		{
			// Removes hatching from the picked entities, always with undo.
			E3_ERR err = Ez3KernelPrime.E3_NoHatchCurPickEnt(m_idEM, true, JLangFile.Str("DELHATCH","Delete hatch"));
			RefreshAllEnInfo();
			RefreshCurPickEntInfo();
			m_bIsModify = true;
			if (err != E3_ERR.noerr)
				return false;
			return true;
		}

		public bool SetEntHatchParam(E3_ID idEnt, bool bEnableContour, bool bContourFirst,
		 Ez3HatchParam param1, Ez3HatchParam param2, Ez3HatchParam param3, bool bUndo, string strUndo)
		{
			// The per-entity hatch set and delete calls follow the same reload-and-mark pattern.
			E3_ERR err = Ez3Kernel.E3_SetEntHatchParam(m_idEM, idEnt, bEnableContour, bContourFirst, param1, param2, param3, bUndo, strUndo);
			RefreshAllEnInfo();
			RefreshCurPickEntInfo();
			m_bIsModify = true;
			if (err != E3_ERR.noerr)
				return false;
			return true;
		}

		public bool DelEntHatchParam(E3_ID idEnt, bool bUndo, string strUndo)
		{
			E3_ERR err = Ez3Kernel.E3_DelEntHatchParam(m_idEM, idEnt, bUndo, strUndo);
			RefreshAllEnInfo();
			RefreshCurPickEntInfo();
			m_bIsModify = true;
			if (err != E3_ERR.noerr)
				return false;
			return true;
		}
	}
}
