/*
 * Exercises the editing calls of JczEntMgr on small documents built mostly from 10 mm rectangles:
 * pen, Z/A and order changes, transforms with and without a copy, the clipboard, arrays,
 * alignment, shape and control parameters, imported plot files, bitmaps, barcodes and hatching.
 * Most tests build a document with Rects, pick entities by 0/1 flags, run one edit and read back
 * InfoAllEnt, whose order is the entity order. Mins and Id both read that order, so ids must be
 * taken again after any edit that inserts, removes or reorders entities. The last test checks that
 * every pick-based edit fails or changes nothing when no entity is picked.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using JczEz3Base;
using JczMath;
using LanveVio;
using Xunit;
using static JczEz3Base.Ez3Kernel;

namespace LanveVio.Tests
{
    /// <summary>
    /// Each test builds its own JczEntMgr, so no document state passes from one test to the next.
    /// </summary>
    public class EditTests
    {
        /// <summary>n 10 x 10 rectangles of pen 1, 20 mm apart along x; the picks are given as 0/1 flags.</summary>
        static JczEntMgr Rects(int n, params int[] picks)
        {
            JczEntMgr mgr = new JczEntMgr(0);
            // Rectangle i spans x 20i to 20i + 10 and y 0 to 10, so with n = 3 the corners are (0,
            // 0), (20, 0) and (40, 0), with a 10 mm gap between neighbours.
            for (int i = 0; i < n; i++)
                mgr.CreateRect(1, new Pt2d(20 * i, 0), new Pt2d(20 * i + 10, 10), false, false, "");
            // The flags are matched to the entities by index: Rects(3, 0, 1, 0) picks only the
            // middle rectangle.
            mgr.PickEntByIndex(picks);
            return mgr;
        }

        /// <summary>
        /// The id is looked up by the entity's current place in InfoAllEnt, so the same index can
        /// name a different entity after a reorder, paste or replace.
        /// </summary>
        static E3_ID Id(JczEntMgr mgr, int nIndex)
        {
            return mgr.InfoAllEnt[nIndex].GetEntId();
        }

        /// <summary>
        /// Flattens each entity's lower-left corner into minx, miny pairs in list order, so {20, 0,
        /// 0, 0} means the first entity starts at x 20 and the second at the origin; one array
        /// compare checks both positions and order.
        /// </summary>
        static double[] Mins(JczEntMgr mgr)
        {
            return mgr.InfoAllEnt.SelectMany(info => new[] { info.dMinx, info.dMiny }).ToArray();
        }

        static string TempFile(string ext)
        {
            // A fresh GUID in "N" form, 32 hex digits, keeps the paths of different tests and runs
            // apart; the files are left in the temp folder.
            return Path.Combine(Path.GetTempPath(), "lanvevio-" + Guid.NewGuid().ToString("N") + ext);
        }

        [Fact]
        public void EditPick_PenZAOrderAndTransformWithAndWithoutCopy()
        {
            // Only the middle rectangle is picked, so the pen and Z/A edits must leave the other
            // two untouched.
            JczEntMgr mgr = Rects(3, 0, 1, 0);
            mgr.ChangePickEntPenNo(5, false, "", false);
            // Z and A are set together on the picked entity: z = 2, a = 3.
            mgr.ChangePickEntPosZA(2, 3, false, "");
            Assert.Equal(new[] { 1, 5, 1 }, mgr.InfoAllEnt.Select(info => info.penNo));
            Assert.Equal((2.0, 3.0), (mgr.InfoAllEnt[1].z, mgr.InfoAllEnt[1].a));

            // Moving the pick to index 0 reorders the list without moving geometry: the rectangle
            // at x 20 comes first, then those at 0 and 40.
            mgr.MovePickEntToIndex(0);
            Assert.Equal(new double[] { 20, 0, 0, 0, 40, 0 }, Mins(mgr));
            // The picked rectangle, now first, is shifted up by 100, so its miny goes from 0 to
            // 100 while its x stays 20.
            mgr.TransormAllPickEnt(Matrix2d.Move(0, 100), 1, false, "", false);
            Assert.Equal(100, mgr.InfoAllEnt[0].dMiny);
            // Scaling by 2 about (20, 100) with the copy flag set leaves the original in place and
            // appends the copy: the 20..30 by 100..110 rectangle keeps its corner at (20, 100) and
            // grows to 20..40 by 100..120, hence dMaxx 40 at index 3.
            mgr.TransormAllPickEnt(Matrix2d.Scale(20, 100, 2, 2), 0, false, "", true);
            Assert.Equal(new double[] { 20, 100, 0, 0, 40, 0, 20, 100 }, Mins(mgr));
            Assert.Equal(40, mgr.InfoAllEnt[3].dMaxx);
            // After the copy the pick moves from the original to the new entity at index 3.
            Assert.Equal((1, Id(mgr, 3)), (mgr.PickEntCount, mgr.PickEntFirst));

            // With nothing picked the pen change reaches no entity; it only sets PickEntPenNo,
            // which is why 7 shows there and nowhere in the list.
            mgr.PickEnt(JczEntMgr.PCIK_UNALL, 0);
            mgr.ChangePickEntPenNo(7, false, "", false);
            Assert.Equal(7, mgr.PickEntPenNo);
            Assert.DoesNotContain(7, mgr.InfoAllEnt.Select(info => info.penNo));
        }

        [Fact]
        public void Clipboard_CopyCutPasteDeleteAndReplace()
        {
            JczEntMgr mgr = Rects(3, 0, 1, 0);
            // The clipboard starts empty, so nothing can be pasted until a copy succeeds.
            Assert.False(mgr.IsCanPaste());
            Assert.True(mgr.CopyAllPickEnt(false, false, ""));
            Assert.True(mgr.IsCanPaste());
            // Paste appends the copy at the copied position, minx 20, and makes it the only picked
            // entity.
            Assert.True(mgr.Paste(false, ""));
            Assert.Equal(4, mgr.AllEntCount);
            Assert.Equal((1, Id(mgr, 3), 20.0), (mgr.PickEntCount, mgr.PickEntFirst, mgr.InfoAllEnt[3].dMinx));

            // Picks indices 0 and 2, the rectangles at x 0 and x 40; the flags run over the
            // current list, the pasted copy included.
            mgr.PickEntByIndex(new[] { 1, 0, 1, 0 });
            // With its first argument true the copy is a cut: the two picked rectangles leave the
            // document, leaving the two at x 20.
            Assert.True(mgr.CopyAllPickEnt(true, false, ""));
            Assert.Equal(new double[] { 20, 0, 20, 0 }, Mins(mgr));
            // The cut rectangles come back at the end in their order and positions, (0, 0) then
            // (40, 0), and carry the pick, so the delete that follows removes exactly them.
            Assert.True(mgr.Paste(false, ""));
            Assert.Equal(new double[] { 20, 0, 20, 0, 0, 0, 40, 0 }, Mins(mgr));
            Assert.True(mgr.DeleteAllPickEnt(false, ""));
            Assert.Equal(2, mgr.AllEntCount);

            mgr.PickEntByIndex(new[] { 1, 0 });
            // The circle is appended at index 2 while the pick stays on the first rectangle.
            mgr.CreateCircle(1, new Pt2d(50, 50), new Pt2d(55, 50), false, false, "");
            // The circle takes the rectangle's place at index 0 and leaves the end of the list, so
            // two entities remain, circle then the rectangle from x 20, and the circle now holds
            // the pick.
            Assert.True(mgr.ReplacePickEnt(Id(mgr, 0), Id(mgr, 2), false, ""));
            Assert.Equal(new[] { JEntType.CIRCLE2D, JEntType.RECT2D }, mgr.InfoAllEnt.Select(info => (JEntType)info.type).ToArray());
            Assert.True(mgr.InfoAllEnt[0].IsPick());
        }

        [Fact]
        public void Array_BothCallsFillEveryCellAtTheEdgeSpacingAllPicked()
        {
            // Runs the same case through ArrayPickEnt2 and ArrayPickEnt, so both calls must give
            // the same result.
            foreach (bool bManaged in new[] { false, true })
            {
                JczEntMgr mgr = Rects(1, 1);
                // With edge spacing the gap is measured between neighbouring boxes, so the step is
                // the 10 mm size plus the gap.
                int nFlag = JczEntMgr.ARRAY_SPACINGEDGE;
                // 2 columns with a 2 mm gap and 3 rows with a 1 mm gap: steps of 12 and 11 put the
                // far corner at (10 + 12, 10 + 2 x 11) = (22, 32).
                Assert.True(bManaged ? mgr.ArrayPickEnt2(nFlag, 2, 3, 2, 1, false, "") : mgr.ArrayPickEnt(nFlag, 2, 3, 2, 1, false, ""));
                // All six cells, the original included, are picked afterwards.
                Assert.Equal((6, 6), (mgr.AllEntCount, mgr.PickEntCount));
                Assert.Equal((22.0, 32.0), (mgr.AllEntBox.B.X, mgr.AllEntBox.B.Y));
            }
        }

        [Theory]
        [InlineData(JczEntMgr.ARRAY_YFIRST | JczEntMgr.ARRAY_BIDIR, new[] { 1, 1, 2, 0, 0, 1, 1, 0, 2, 1 })]
        [InlineData(JczEntMgr.ARRAY_BIDIR, new[] { 2, 1, 1, 0, 1, 1, 2, 0, 0, 1 })]
        [InlineData(0, new[] { 0, 1, 1, 0, 1, 1, 2, 0, 2, 1 })]
        public void ArrayPickEnt2_WalksTheCellsByTheYFirstAndBidirFlags(int nFlag, int[] cells)
        {
            // Each cells pair is a column and a row; times the 10 mm spacing it gives the corner
            // of one new entity, listed after the original at (0, 0).
            double[] expected = new double[] { 0, 0 }.Concat(cells.Select(c => 10.0 * c)).ToArray();
            // One document per call, so each starts from a single picked rectangle.
            JczEntMgr managed = Rects(1, 1), kernel = Rects(1, 1);
            // Without ARRAY_SPACINGEDGE the spacing of 10 is the step itself, so the 10 mm
            // rectangles touch and every corner is a multiple of 10.
            managed.ArrayPickEnt2(nFlag, 3, 2, 10, 10, false, "");
            kernel.ArrayPickEnt(nFlag, 3, 2, 10, 10, false, "");
            // The list order of the new entities follows the walk the flags choose; with flag 0
            // the copies go up each column before moving right, and both calls must agree on it.
            Assert.Equal(expected, Mins(managed));
            Assert.Equal(expected, Mins(kernel));
        }

        [Fact]
        public void ALineGroupEnt_AlignsBoxesInItsSevenModes()
        {
            // A is (0,0)-(10,10), B (20,30)-(24,34): the whole box is (0,0)-(24,34), centre (12,17).
            int[,] expected = { { 7, 12, 10, 15 }, { 0, 0, 0, 30 }, { 7, 0, 10, 30 }, { 14, 0, 20, 30 }, { 0, 24, 20, 30 }, { 0, 12, 20, 15 }, { 0, 0, 20, 0 } };
            // Modes as the expected rows show: 0 centres each box on the whole box's centre, 1
            // aligns left edges, 2 horizontal centres, 3 right edges, 4 top edges, 5 vertical
            // centres, 6 bottom edges; in mode 3 A moves to 24 - 10 = 14 and B to 24 - 4 = 20.
            for (int nMode = 0; nMode < 7; nMode++)
            {
                // A new document for each mode, since each alignment moves the boxes the next mode
                // would start from.
                JczEntMgr mgr = Rects(1);
                mgr.CreateRect(1, new Pt2d(20, 30), new Pt2d(24, 34), false, false, "");
                string strErr = null;
                Assert.True(mgr.ALineGroupEnt(new[] { Id(mgr, 0), Id(mgr, 1) }, nMode, ref strErr));
                Assert.Equal(Enumerable.Range(0, 4).Select(i => (double)expected[nMode, i]), Mins(mgr));
            }
        }

        [Fact]
        public void Funtion_RefusesEveryNumber()
        {
            JczEntMgr mgr = Rects(1, 1);
            // Negative, zero, small and large numbers are all refused, and the pick is left as it
            // was.
            Assert.All(new[] { -1, 0, 1, 7, 1000 }, nFun => Assert.False(mgr.Funtion(nFun, false, "")));
            Assert.Equal(1, mgr.PickEntCount);
        }

        [Fact]
        public void EntityParameters_ShapesRebuildTheirOutlinesControlsStoreTheirValues()
        {
            // Indices 0 to 4 are rectangle, circle, ellipse, polygon and spiral in creation order,
            // which every Id call below relies on.
            JczEntMgr mgr = Rects(1);
            mgr.CreateCircle(1, new Pt2d(50, 50), new Pt2d(55, 50), false, false, "");
            mgr.CreateEllipse(1, new Pt2d(0, 0), new Pt2d(8, 4), false, false, "");
            mgr.CreatePolygon(1, new Pt2d(0, 0), new Pt2d(8, 4), false, false, "");
            mgr.CreateSpiral(1, new Pt2d(100, 0), new Pt2d(105, 0), false, false, "");
            // Before the edits a point 0.3 mm inside the rectangle's corner finds the rectangle
            // within 0.5, and (100, 0), given when the spiral was created, finds the spiral within
            // 1.
            Assert.Equal(Id(mgr, 0), mgr.GetEntityByPickPoint(false, new Pt2d(0.3, 0.3), 0.5));
            Assert.Equal(Id(mgr, 4), mgr.GetEntityByPickPoint(false, new Pt2d(100, 0), 1));

            // Each setter rebuilds the outline from its new values; the picks and corners below
            // observe the rebuilt outlines.
            Assert.True(mgr.SetEntRectInfo(Id(mgr, 0), 100, 100, 100, 100, false, ""));
            Assert.True(mgr.SetEntCircleInfo(Id(mgr, 1), 20, 90, true, false, ""));
            Assert.True(mgr.SetEntEllipseInfo(Id(mgr, 2), 0, 90, false, false, ""));
            Assert.True(mgr.SetEntPolygonInfo(Id(mgr, 3), 4, false, false, ""));
            Assert.True(mgr.SetEntSpiralInfo(Id(mgr, 4), 0, 1, 0, 0, 0.5, 0.5, 0, 4, 0.01, false, ""));
            // After the rebuild neither point lies on an outline any more, so both picks return 0.
            Assert.Equal((E3_ID)0, mgr.GetEntityByPickPoint(false, new Pt2d(0.3, 0.3), 0.5));
            Assert.Equal((E3_ID)0, mgr.GetEntityByPickPoint(false, new Pt2d(100, 0), 1));
            // Rounded to 6 places the first four corners are rectangle (0, 0), circle (40, 40),
            // ellipse (4, 2) and polygon (0, 0).
            Assert.Equal(new double[] { 0, 0, 40, 40, 4, 2, 0, 0 }, Mins(mgr).Take(8).Select(d => Math.Round(d, 6)));
            // Setters check both the entity's type and its presence: polygon values on the circle,
            // and circle values on an id not in the document, are refused.
            Assert.False(mgr.SetEntPolygonInfo(Id(mgr, 1), 4, false, false, ""));
            Assert.False(mgr.SetEntCircleInfo((E3_ID)999999999, 20, 0, false, false, ""));

            // The eight controls are appended as indices 5 to 12 in this order, which the setters'
            // Id calls below depend on.
            foreach (JEntType type in new[] { JEntType.TIMERDELAY, JEntType.FLYMOVEDIST, JEntType.EXTAXIS, JEntType.CCD, JEntType.JUMPINDEX,
                JEntType.IOINPUT, JEntType.IOINPUTJUMP, JEntType.IOOUTPUT })
                mgr.CreateControl(0, (int)type, false, false, "");
            Assert.True(mgr.SetEntTimerInfo(Id(mgr, 5), 2.5, false, ""));
            Assert.True(mgr.SetEntFlyMoveDistInfo(Id(mgr, 6), 12, false, ""));
            Assert.True(mgr.SetEntAxisInfo(Id(mgr, 7), 0, 1, 0, true, 1000, 5, 1, 10, 0.1, false, ""));
            Assert.True(mgr.SetEntCCDInfo(Id(mgr, 8), true, false, true, false, 3, 1, true, 2, 4, false, ""));
            Assert.True(mgr.SetEntJumpIndexInfo(Id(mgr, 9), 6, false, ""));
            Assert.True(mgr.SetEntIoInputInfo(Id(mgr, 10), true, "wait", 1, 2, false, ""));
            Assert.True(mgr.SetEntIoInputJumpInfo(Id(mgr, 11), 3, 4, 8, false, ""));
            Assert.True(mgr.SetEntIoOutputInfo(Id(mgr, 12), false, 5, 2, true, true, 20, false, ""));
            // Index 6 is the fly-move control, so the timer setter refuses it.
            Assert.False(mgr.SetEntTimerInfo(Id(mgr, 6), 1, false, ""));

            // Saving as text writes each stored value as a tab-separated VAL line with its name, a
            // type letter (d, i or s) and the value, which is how the setters' values are checked
            // here.
            string file = TempFile(".txt");
            mgr.SaveFile(file, false, false, "", "", "");
            string text = File.ReadAllText(file);
            // Each entry is wrapped as VAL, tab, entry, newline, so a value only matches in full,
            // never as the prefix of a longer one.
            Assert.All(new[] { "TimeDelay\td\t2.5", "FlyMoveDist\td\t12", "PulsePerUnit\td\t1000", "FailJumpIndex\ti\t4", "JumpIndex\ti\t6",
                "Prompt\ts\twait", "IoLow\ti\t8", "PulseTimeMs\td\t20" }, val => Assert.Contains("VAL\t" + val + "\n", text));
        }

        [Fact]
        public void VectorFile_ImportAndFileInfoReadThePlotFilesStrokes()
        {
            string square = TempFile(".plt"), other = TempFile(".plt");
            // Plot files use 40 units per mm, so the 400-unit square is 10 mm on each side.
            File.WriteAllText(square, "IN;SP1;PU0,0;PD400,0,400,400,0,400,0,0;PU;");
            // Two strokes: PA120,80 after PD draws (40, 80)-(120, 80), which is (1, 2)-(3, 2) mm,
            // and PD0,40 from the origin draws (0, 0)-(0, 1); together their box is (0, 0)-(3, 2).
            File.WriteAllText(other, "IN;PU40,80;PD;PA120,80;PU;PA0,0;PD0,40;");
            JczEntMgr mgr = new JczEntMgr(0);
            // The import adds one VECTORFILE entity and picks it.
            Assert.True(mgr.ImportFile(square));
            LorroviaEntListInfo info = mgr.InfoAllEnt[0];
            Assert.Equal((JEntType.VECTORFILE, 1, 0.0, 0.0, 10.0, 10.0), ((JEntType)info.type, mgr.PickEntCount, info.dMinx, info.dMiny, info.dMaxx, info.dMaxy));
            // Pointing the entity at another file reloads its strokes, so its box becomes the new
            // drawing's.
            Assert.True(mgr.SetEntVectorFileInfo(Id(mgr, 0), other, true, false, false, false, false, 0, 0, false, 0, 0, 0, false, ""));
            info = mgr.InfoAllEnt[0];
            Assert.Equal((0.0, 0.0, 3.0, 2.0), (info.dMinx, info.dMiny, info.dMaxx, info.dMaxy));
            // A file that does not exist is refused.
            Assert.False(mgr.SetEntVectorFileInfo(Id(mgr, 0), other + ".missing", true, false, false, false, false, 0, 0, false, 0, 0, 0, false, ""));
        }

        [Fact]
        public void Bitmap_FileTypeFileInfoAndPixelData()
        {
            string file = TempFile(".png");
            // A 4 x 2 image with only pixel (1, 0) set, saved as PNG.
            using (Bitmap bmp = new Bitmap(4, 2))
            {
                bmp.SetPixel(1, 0, Color.FromArgb(255, 10, 20, 30));
                bmp.Save(file);
            }
            JczEntMgr mgr = new JczEntMgr(0);
            mgr.CreateBitmap(0, file, 0, 0, new Pt2d(5, 5), true, false, "");
            E3_ID id = (E3_ID)0;
            string strType = null;
            // The id is set to 0 first; the call fills in the bitmap's own id and its file type.
            Assert.True(mgr.GetBmpFileType(ref id, ref strType));
            Assert.Equal((Id(mgr, 0), "png"), (id, strType));

            Point[] curve = { new Point(0, 0), new Point(255, 200) };
            Assert.True(mgr.SetEntBmpFileInfo(id, file, true, 0.1, false, 1, false, false, true, 300, 300, false, true, false, 40, 0, 0,
                true, false, false, false, false, false, 0, 0, false, 0, 0, 2, curve, new byte[256], false, ""));
            // The new parameters resize the bitmap, giving a right edge of 45.
            Assert.Equal(45, mgr.InfoAllEnt[0].dMaxx, 6);
            // A missing file is refused.
            Assert.False(mgr.SetEntBmpFileInfo(id, file + ".none", true, 0.1, false, 1, false, false, true, 300, 300, false, true, false, 40, 0, 0,
                true, false, false, false, false, false, 0, 0, false, 0, 0, 2, curve, new byte[256], false, ""));

            int w = 0, h = 0, scan = 0, bits = 0;
            byte[] data = null;
            // The pixels come back as 32-bit rows: 4 pixels x 4 bytes make a 16-byte scan line,
            // and 2 rows make 32 bytes.
            Assert.True(mgr.GetBmpEntData(ref id, ref w, ref h, ref scan, ref bits, ref data));
            Assert.Equal((4, 2, 16, 32, 32), (w, h, scan, bits, data.Length));
            // Pixel (1, 0) starts at byte 4 and is stored blue, green, red, alpha: 30, 20, 10,
            // 255.
            Assert.Equal(new byte[] { 30, 20, 10, 255 }, data.Skip(4).Take(4));
            // One 24-bit pixel fits the 4-byte scan and buffer; two would need 6 bytes per row,
            // and that call is refused.
            Assert.True(mgr.SetBmpEntData(id, 1, 1, 4, 24, new byte[] { 1, 2, 3, 0 }));
            Assert.False(mgr.SetBmpEntData(id, 2, 1, 4, 24, new byte[] { 1, 2, 3, 0 }));
            Assert.True(mgr.GetBmpEntData(ref id, ref w, ref h, ref scan, ref bits, ref data));
            Assert.Equal((1, 1, 4, 24), (w, h, scan, bits));
            Assert.Equal(new byte[] { 1, 2, 3, 0 }, data);

            // A new file is given back, and its image replaces the pixels set before.
            string bmpFile = Path.ChangeExtension(file, ".bmp");
            // The copy holds PNG content under a .bmp name, and the type reported next is bmp, so
            // the type follows the file name.
            File.Copy(file, bmpFile);
            Assert.True(mgr.SetEntBmpFileInfo(id, bmpFile, true, 0.1, false, 1, false, false, true, 300, 300, false, true, false, 40, 0, 0,
                true, false, false, false, false, false, 0, 0, false, 0, 0, 2, curve, new byte[256], false, ""));
            Assert.True(mgr.GetBmpFileType(ref id, ref strType));
            Assert.Equal("bmp", strType);
            Assert.True(mgr.GetBmpEntData(ref id, ref w, ref h, ref scan, ref bits, ref data));
            Assert.Equal((4, 2, 32), (w, h, bits));
        }

        [Fact]
        public void Barcode_ValuesOfATextAreStoredAndGivenBack()
        {
            JczEntMgr mgr = new JczEntMgr(0);
            // Index 0 is a text, which takes barcode values; the rectangle at index 1 is the
            // refused case.
            mgr.CreateText(1, new Pt2d(0, 0), "A", 0, 4, 0.5, 0, 0, 0, 0, 0, 0, false, false, false, false, false, false, "");
            mgr.CreateRect(1, new Pt2d(0, 0), new Pt2d(1, 1), false, false, "");
            Ez3BarcodeParam param = new Ez3BarcodeParam { m_strBarcodeFontName = "bc", m_strTextFontName = "tx" };
            Ez3BarcodeParam read = new Ez3BarcodeParam();
            // A text with no barcode yet gives nothing back.
            Assert.False(mgr.GetTextBarcodeParam(Id(mgr, 0), ref read));
            // Parameters travel as plain int and double arrays; changing n[21] and d[27] lets the
            // read-back show the arrays are stored, not rebuilt from defaults.
            int[] n = param.GetParamN();
            double[] d = param.GetParamD();
            n[21] = 7;
            d[27] = 1.5;
            param.SetParamN(n);
            param.SetParamD(d);
            Assert.True(mgr.SetTextBarcodeInfo(Id(mgr, 0), param, "12345", false, ""));
            Assert.False(mgr.SetTextBarcodeInfo(Id(mgr, 1), param, "12345", false, ""));
            // After the barcode is set the entity's right edge is at 10.
            Assert.Equal(10, mgr.InfoAllEnt[0].dMaxx, 6);

            Assert.True(mgr.GetTextBarcodeParam(Id(mgr, 0), ref read));
            Assert.Equal(n, read.GetParamN());
            Assert.Equal(d, read.GetParamD());
            Assert.Equal(("bc", "tx"), (read.m_strBarcodeFontName, read.m_strTextFontName));
            // The hatch fill parameter comes back as the very same object, so a change through one
            // is a change through the other.
            Assert.Same(param.m_HatchFillParam3, read.m_HatchFillParam3);
        }

        [Fact]
        public void Hatch_PickAndOneEntityGoIntoHatchGroupsAndBack()
        {
            // The first two rectangles are picked.
            JczEntMgr mgr = Rects(3, 1, 1, 0);
            Ez3HatchParam fill = new Ez3HatchParam();
            // With the second flag false both picked rectangles go into one HATCH_GROUP, placed
            // first, spanning x 0 to 30, and it becomes the only pick.
            Assert.True(mgr.HatchCurPickEnt(true, false, false, fill, fill, fill));
            Assert.Equal(new[] { JEntType.HATCH_GROUP, JEntType.RECT2D }, mgr.InfoAllEnt.Select(info => (JEntType)info.type).ToArray());
            Assert.Equal((1, 30.0), (mgr.PickEntCount, mgr.PickEntBox.B.X));
            // Ungrouping restores both rectangles in their old order and positions, both picked.
            Assert.True(mgr.NoHatchCurPickEnt());
            Assert.Equal(new double[] { 0, 0, 20, 0, 40, 0 }, Mins(mgr));
            Assert.Equal(2, mgr.PickEntCount);
            // With the second flag true each picked rectangle gets its own hatch group, so three
            // entities remain, two of them picked.
            Assert.True(mgr.HatchCurPickEnt(true, true, false, fill, fill, fill));
            Assert.Equal((3, 2), (mgr.AllEntCount, mgr.PickEntCount));
            // Index 2 is the unhatched rectangle at x 40, which has no hatch to delete.
            Assert.False(mgr.DelEntHatchParam(Id(mgr, 2), false, ""));

            E3_ID idRect = Id(mgr, 2);
            // Setting hatch values on the plain rectangle wraps it in a HATCH_GROUP at the same
            // index.
            Assert.True(mgr.SetEntHatchParam(idRect, true, true, fill, fill, fill, false, ""));
            Assert.Equal(JEntType.HATCH_GROUP, (JEntType)mgr.InfoAllEnt[2].type);
            Assert.True(mgr.SetEntHatchParam(idRect, false, true, fill, fill, fill, false, ""));
            // Deleting the hatch gives the rectangle back with its id unchanged.
            Assert.True(mgr.DelEntHatchParam(idRect, false, ""));
            Assert.Equal((JEntType.RECT2D, idRect), ((JEntType)mgr.InfoAllEnt[2].type, Id(mgr, 2)));
        }

        [Fact]
        public void NothingPicked_EditsChangeNothingAndFail()
        {
            // Two rectangles, neither picked: each pick-based edit below must fail or leave the
            // document as it was.
            JczEntMgr mgr = Rects(2, 0, 0);
            mgr.ChangePickEntPosZA(5, 5, false, "");
            mgr.MovePickEntToIndex(1);
            mgr.TransormAllPickEnt(Matrix2d.Move(1, 1), 1, false, "", true);
            Assert.False(mgr.CopyAllPickEnt(true, false, ""));
            // The failed cut put nothing on the clipboard, so paste stays impossible.
            Assert.False(mgr.IsCanPaste());
            Assert.False(mgr.Paste(false, ""));
            Assert.False(mgr.DeleteAllPickEnt(false, ""));
            Assert.False(mgr.ArrayPickEnt(0, 2, 2, 1, 1, false, ""));
            Assert.False(mgr.ArrayPickEnt2(0, 2, 2, 1, 1, false, ""));
            Assert.False(mgr.HatchCurPickEnt(true, false, false, null, null, null));
            Assert.False(mgr.NoHatchCurPickEnt());
            Assert.Equal(new double[] { 0, 0, 20, 0 }, Mins(mgr));
            Assert.Equal(new[] { 0.0, 0.0 }, mgr.InfoAllEnt.Select(info => info.z));
        }
    }
}
