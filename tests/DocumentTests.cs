/*
 * Runs xUnit tests against JczEntMgr: creating entities, picking, locking, layers, mark modes,
 * names, guide lines, fonts, pens, and saving and reopening files. Each test builds its own
 * manager, most through Rects and Name, then checks counts, indexes, bounding boxes, flags and
 * raised events. SetEveryField and AssertSamePen use reflection to fill in and compare every field
 * of a LorroviaMarkPen. TempFile and ImageFile write files under the system temp folder, and the
 * font test writes empty font files into a Fonts folder beside the test assembly. The Refresh test
 * shows that two managers given the same ID reach the same pick state.
 */
using System;
using System.Drawing;
using System.Drawing.Text;
using System.IO;
using System.Linq;
using System.Reflection;
using JczEz3Base;
using JczMath;
using LanveVio;
using Xunit;
using static JczEz3Base.Ez3Kernel;

namespace LanveVio.Tests
{
    public class DocumentTests
    {
        /// <summary>
        /// Builds a manager with one 10 x 10 rectangle per pen, spaced 20 mm apart along x, so
        /// entity i spans x 20i to 20i+10 and y 0 to 10. For example, Rects(1, 2, 1) gives boxes at
        /// 0-10, 20-30 and 40-50. The index into pens becomes the entity index.
        /// </summary>
        static JczEntMgr Rects(params int[] pens)
        {
            JczEntMgr mgr = new JczEntMgr(0);
            for (int i = 0; i < pens.Length; i++)
                mgr.CreateRect(pens[i], new Pt2d(20 * i, 0), new Pt2d(20 * i + 10, 10), false, false, "");
            return mgr;
        }

        /// <summary>
        /// Renames entities 0 to n-1 in order, passing each entity's current status back unchanged
        /// so its pick and hide flags survive the rename. The last argument is true only on the
        /// final name.
        /// </summary>
        static void Name(JczEntMgr mgr, params string[] names)
        {
            for (int i = 0; i < names.Length; i++)
                mgr.ChangeEntProp(i, names[i], mgr.InfoAllEnt[i].status, i == names.Length - 1);
        }

        /// <summary>
        /// The GUID in "N" format has no separators, so paths from concurrent tests never collide.
        /// Nothing here deletes the files.
        /// </summary>
        static string TempFile(string ext)
        {
            return Path.Combine(Path.GetTempPath(), "lanvevio-" + Guid.NewGuid().ToString("N") + ext);
        }

        /// <summary>A 96 x 48 pixel image at the default 96 dpi: 25.4 x 12.7 mm.</summary>
        static string ImageFile()
        {
            // The using block disposes the bitmap before the path is returned, so the file is
            // closed when a manager later opens it.
            string file = TempFile(".png");
            using (Bitmap bmp = new Bitmap(96, 48))
                bmp.Save(file);
            return file;
        }

        [Fact]
        public void Create_EveryKind_ListsEntitiesBoxesAndRaisesEvents()
        {
            // Both counters start at zero. Each of the eleven Create calls below must raise each
            // event exactly once, as the last two assertions show.
            JczEntMgr mgr = new JczEntMgr(0);
            int nEntEvents = 0, nPickEvents = 0;
            mgr.OnEntMgrChanged += () => nEntEvents++;
            mgr.OnSelectEntChanged += () => nPickEvents++;
            Pt2d[] pts = { new Pt2d(0, 0), new Pt2d(10, 0), new Pt2d(10, 5), new Pt2d(20, 5) };

            Assert.True(mgr.CreateLines(1, pts, false, false, ""));
            Assert.True(mgr.CreateBeziers(1, pts, false, false, ""));
            Assert.True(mgr.CreatePoints(2, pts, 3, false, false, ""));
            // The corners are given in reverse order. The test expects them normalised:
            // AllEntBox.A.Y is -20 and the range starts at (-10, -20).
            Assert.True(mgr.CreateRect(1, new Pt2d(0, 0), new Pt2d(-10, -20), false, false, ""));
            // Centre (50, 50) through (55, 50) makes radius 5, so the circle's dMaxx is 55.
            Assert.True(mgr.CreateCircle(1, new Pt2d(50, 50), new Pt2d(55, 50), false, false, ""));
            Assert.True(mgr.CreateEllipse(1, new Pt2d(0, 0), new Pt2d(8, 4), false, false, ""));
            Assert.True(mgr.CreatePolygon(1, new Pt2d(0, 0), new Pt2d(8, 4), false, false, ""));
            Assert.True(mgr.CreateSpiral(1, new Pt2d(0, 0), new Pt2d(3, 4), false, false, ""));
            // The expected box runs from (1, 2) to (11, 7). Its width of 10 equals 4 characters
            // times the 5 and 0.5 arguments, and its height equals the 5. The other text tests
            // follow the same pattern: "hi" at 4 and 1 gives 8, and "xyz" at 2 and 1 gives 6.
            Assert.True(mgr.CreateText(1, new Pt2d(1, 2), "ABCD", 0, 5, 0.5, 0, 0, 0, 0, 0, 0, false, false, false, true, false, false, ""));
            // The 25.4 x 12.7 mm image placed at (100, 100) reaches 125.4 in x and 112.7 in y.
            // Those are the upper bounds the box assertions below expect.
            Assert.True(mgr.CreateBitmap(3, ImageFile(), 0, 0, new Pt2d(100, 100), true, false, ""));
            Assert.True(mgr.CreateControl(0, (int)JEntType.TIMERDELAY, false, false, ""));

            // InfoAllEnt keeps creation order, and both the polyline and the Bezier are listed as
            // CURVE2D.
            Assert.Equal(11, mgr.AllEntCount);
            Assert.Equal(new[] { JEntType.CURVE2D, JEntType.CURVE2D, JEntType.POINT2D, JEntType.RECT2D, JEntType.CIRCLE2D, JEntType.ELLIPSE2D,
                JEntType.POLYGON2D, JEntType.SPIRAL2D, JEntType.SUPERTEXT, JEntType.BITMAP, JEntType.TIMERDELAY },
                Array.ConvertAll(mgr.InfoAllEnt, info => (JEntType)info.type));
            Assert.Equal(1, mgr.PickEntCount);
            // Exactly one entity stays picked, and its box tops out at 100 + 12.7 = 112.7, the top
            // of the bitmap.
            Assert.Equal(112.7, mgr.PickEntBox.B.Y, 6);
            Assert.Equal(-20, mgr.AllEntBox.A.Y, 6);
            Assert.Equal(125.4, mgr.AllEntBox.B.X, 6);
            LorroviaEntListInfo text = mgr.InfoAllEnt[8];
            // The casts to int truncate the double bounds, so small rounding in the text box does
            // not fail the check.
            Assert.Equal(new[] { 1, 2, 11, 7 }, new[] { (int)text.dMinx, (int)text.dMiny, (int)text.dMaxx, (int)text.dMaxy });
            Assert.Equal(55, mgr.InfoAllEnt[4].dMaxx, 6);

            // A cast of zero serves as the empty id before the lookups fill these in.
            E3_ID idText = (E3_ID)0, idByIndex = (E3_ID)0;
            // Giving the text pen 4 and the name "label" lets the name lookup and the index lookup
            // (index 8) be checked against each other.
            Assert.True(mgr.SetEntBaseInfo(text.GetEntId(), 4, "label"));
            Assert.True(mgr.GetEntidByName("label", ref idText));
            Assert.True(mgr.GetEntidByIndex(8, ref idByIndex));
            Assert.Equal(idText, idByIndex);
            Assert.Equal(8, mgr.FindEntIndex(idText));
            int nPen = 0; string strName = null; JEntType type = 0;
            mgr.GetEntBaseInfo(idText, ref nPen, ref strName, ref type);
            Assert.Equal((4, "label", JEntType.SUPERTEXT), (nPen, strName, type));
            double x1 = 0, y1 = 0, x2 = 0, y2 = 0, z1 = 0, z2 = 0;
            Assert.True(mgr.GetEntBaseInfoExtend(idText, ref x1, ref y1, ref x2, ref y2, ref z1, ref z2));
            Assert.Equal((1.0, 11.0), (x1, x2));
            // Starting at true proves that GetAllEntityRange itself clears the flag when entities
            // exist.
            bool bEmpty = true;
            mgr.GetAllEntityRange(ref x1, ref y1, ref x2, ref y2, ref bEmpty);
            Assert.False(bEmpty);
            Assert.Equal((-10.0, -20.0, 125.4), (x1, y1, Math.Round(x2, 6)));
            Pt2d[] ptList = mgr.GetPointEntPtList(mgr.InfoAllEnt[2].GetEntId());
            Assert.Equal(new[] { 0.0, 10, 10 }, Array.ConvertAll(ptList, p => p.X));
            // Asking for a point list on a non-point entity yields null rather than an empty
            // array.
            Assert.Null(mgr.GetPointEntPtList(idText));
            Assert.Equal(11, nEntEvents);
            Assert.Equal(11, nPickEvents);
        }

        [Fact]
        public void Files_SaveOpenAddAndImport_ReopenTheSameEntities()
        {
            // The file gets two rectangles and a text named a, b and t in layer 0. It also gets an
            // empty second layer, made current by AddLayer, with a guide line at 7, and pen 2
            // renamed "saved" with 3 loops.
            JczEntMgr mgr = Rects(1, 2);
            mgr.CreateText(3, new Pt2d(0, 20), "hi", 0, 4, 1, 0, 0, 0, 0, 0, 0, false, false, false, false, false, false, "");
            Name(mgr, "a", "b", "t");
            mgr.AddLayer(false);
            mgr.CreateGuildLine(true, 7);
            mgr.SetMarkerPenBaseParam(2, "saved", Color.Red, true, false, 3);
            string file = TempFile(".lvd");
            mgr.IsModify = true;
            // Saving into a directory that does not exist fails and leaves the file name empty and
            // the modified flag set.
            Assert.False(mgr.SaveFile(Path.Combine(file + ".missing", "x.lvd"), false, false, "", "", ""));
            Assert.Equal(("", true), (mgr.StrCurFileName, mgr.IsModify));
            Assert.True(mgr.SaveFile(file, false, false, "me", "now", "notes"));

            // The target already holds one rectangle. Opening replaces it: the saved current layer
            // 1 comes back empty, and layer 0 holds a, b and t.
            JczEntMgr other = Rects(5);
            Assert.True(other.OpenFile(file));
            Assert.Equal(1, other.CurLayerIndex);
            Assert.Equal(0, other.AllEntCount);
            Assert.Equal(7, other.GuildLines[0].dPos);
            Assert.Equal(("saved", 3), (other.GetMarkerPen(2, false).PenName, other.GetMarkerPen(2, false).nMarkLoop));
            other.SetCurLayer(0);
            Assert.Equal(new[] { "a", "b", "t" }, Array.ConvertAll(other.InfoAllEnt, i => i.Name()));
            // The rectangles end at 10 and 30 and the text "hi" ends at 8, so the layer box ends
            // at 30.
            Assert.Equal(30, other.AllEntBox.B.X, 6);
            Assert.Equal(8, other.InfoAllEnt[2].dMaxx, 6);
            int nCur = 0;
            Assert.True(other.OpenFile(file, true));
            Assert.Equal((2, 1), (other.GetCurLayerCount(ref nCur), nCur));

            // AddModeOpenFile appends the file's three layer-0 entities to the existing rectangle
            // (1 + 3 = 4). ImportFile appends three more (7) and leaves only those three picked.
            JczEntMgr adding = Rects(5);
            Assert.True(adding.AddModeOpenFile(file));
            Assert.Equal(4, adding.AllEntCount);
            Assert.True(adding.ImportFile(file));
            Assert.Equal(7, adding.AllEntCount);
            Assert.Equal(3, adding.PickEntCount);
            // Importing an image adds a bitmap at index 7 and makes it the only picked entity.
            Assert.True(adding.ImportFile(ImageFile()));
            Assert.Equal((JEntType.BITMAP, 1), ((JEntType)adding.InfoAllEnt[7].type, adding.PickEntCount));
            // A failed open keeps all 8 entities and resets the file name to empty with the
            // modified flag set.
            Assert.False(adding.OpenFile(file + ".missing"));
            Assert.Equal(("", true), (adding.StrCurFileName, adding.IsModify));
            Assert.Equal(8, adding.AllEntCount);
            // After this save, reopening gives back only the bitmap, the one entity picked at the
            // time.
            adding.SaveFile(file, true, false, "", "", "");
            Assert.True(other.OpenFile(file));
            Assert.Equal((JEntType.BITMAP, 1), ((JEntType)other.InfoAllEnt[0].type, other.AllEntCount));
        }

        [Fact]
        public void Pick_ByBoxIndexNamesAndFlags()
        {
            JczEntMgr mgr = Rects(1, 2, 1);
            // The box from (-1, -1) to (31, 11) encloses the rectangles at 0-10 and 20-30 but not
            // 40-50. So two are picked, and the pick box ends at x 30.
            mgr.PickByBox(-1, -1, 31, 11, 0.1, false, false);
            int nCount = 0, nPen = 0;
            Box2d box = mgr.GetPickParam(ref nCount, ref nPen);
            Assert.Equal((2, 1, 30.0), (nCount, nPen, box.B.X));
            // Traced from the pick flags {1, 1, 0}: the box around entity 0 with the sixth flag
            // set drops it, and the box around entity 2 with the seventh flag set adds it, giving
            // {0, 1, 1}.
            mgr.PickByBox(-1, -1, 11, 11, 0.1, true, false);
            mgr.PickByBox(39, -1, 51, 11, 0.1, false, true);
            Assert.Equal(new[] { 0, 1, 1 }, mgr.GetAllPickEntIndexList());
            Assert.Equal(1, mgr.GetFirstPickEntIndex());
            // A zero-size box at (0.1, 5) with tolerance 0.5 hits only the left edge of entity 0
            // and replaces the whole selection.
            mgr.PickByBox(0.1, 5, 0.1, 5, 0.5, false, false);
            Assert.Equal(new[] { 1, 0, 0 }, mgr.GetAllPickEntIndexList());

            // PickEntByIndex takes one flag per entity, not a list of indexes, so {0, 0, 1} picks
            // entity 2.
            mgr.PickEntByIndex(new[] { 0, 0, 1 });
            Assert.Equal(2, mgr.GetFirstPickEntIndex());
            Name(mgr, "a", "b", "c");
            mgr.PickEntByEntNameList(new[] { "b", "c" });
            Assert.Equal(2, mgr.PickEntCount);
            mgr.PickEnt(JczEntMgr.PCIK_INVERT, 0);
            Assert.Equal(new[] { 1, 0, 0 }, mgr.GetAllPickEntIndexList());
            mgr.PickEnt(JczEntMgr.PCIK_ALL, 0);
            Assert.Equal(3, mgr.PickEntCount);
            mgr.PickEnt(JczEntMgr.PCIK_UNALL, 0);
            // With nothing picked, the index list is null rather than an empty array.
            Assert.Null(mgr.GetAllPickEntIndexList());
            // Picking by pen 1 selects entities 0 and 2, the two rectangles drawn with pen 1.
            mgr.PickEnt(JczEntMgr.PCIK_PEN, 1);
            int n = 0; E3_ID[] ids = null; int[] indexes = null; string[] names = null;
            mgr.GetPickEntList(ref n, ref ids, ref indexes, ref names);
            Assert.Equal(new[] { 0, 2 }, indexes);
            Assert.Equal(new[] { "a", "c" }, names);
            Assert.Equal(ids[0], mgr.PickEntFirst);
        }

        [Fact]
        public void Pick_QueriesByNamePointNodeAndSnap()
        {
            JczEntMgr mgr = Rects(1, 1, 1);
            Name(mgr, "pre_x", "pre_y", "y");
            // Only "pre_y" is picked, which lets the queries below tell picked and unpicked
            // matches apart.
            mgr.PickEntByIndex(new[] { 0, 1, 0 });
            bool bOnlyOne = false, bPicked = false;
            // Only one entity is named exactly "y", and it is not picked.
            mgr.GetEntIsOnlyOnePickedByName("y", ref bOnlyOne, ref bPicked);
            Assert.Equal((true, false), (bOnlyOne, bPicked));
            E3_ID[] ids = null;
            // The four queries expect: one match for "pre_x"; two for "pre" with the last flag
            // set; two for "y" with no flags; and only the picked "pre_y" once the first flag is
            // set.
            mgr.GetEntListByName("pre_x", false, true, false, ref ids);
            Assert.Single(ids);
            mgr.GetEntListByName("pre", false, false, true, ref ids);
            Assert.Equal(2, ids.Length);
            mgr.GetEntListByName("y", false, false, false, ref ids);
            Assert.Equal(2, ids.Length);
            mgr.GetEntListByName("y", true, false, false, ref ids);
            Assert.Equal(new[] { mgr.InfoAllEnt[1].GetEntId() }, ids);

            E3_ID idSecond = mgr.InfoAllEnt[1].GetEntId();
            // (20.2, 5) lies 0.2 from the left edge x = 20 of entity 1, inside the 0.5 tolerance.
            Assert.Equal(idSecond, mgr.GetEntityByPickPoint(false, new Pt2d(20.2, 5), 0.5));
            // With the first flag set, the unpicked entity 2, whose left edge is at x = 40, is not
            // returned even though the point is within tolerance.
            Assert.Equal((E3_ID)0, mgr.GetEntityByPickPoint(true, new Pt2d(40.2, 5), 0.5));
            // Locking the picked entity 1 makes the same hit test return the empty id.
            mgr.PickLock();
            Assert.Equal((E3_ID)0, mgr.GetEntityByPickPoint(false, new Pt2d(20.2, 5), 0.5));
            // (30.1, 10.1) is within 0.5 of corner (30, 10) of entity 1, which the test expects as
            // node index 2. The centre point (25, 5) is near no node, so that call yields null.
            LorroviaNodePosParam node = mgr.GetPickPtNodeParamOnEnt(new Pt2d(30.1, 10.1), idSecond, 0.5);
            Assert.Equal((idSecond, 2), (node.m_pEntity, node.m_nNodeIndex));
            Assert.Null(mgr.GetPickPtNodeParamOnEnt(new Pt2d(25, 5), idSecond, 0.5));
            // The pick point is near (25, 0), the middle of entity 1's bottom edge, which runs
            // from x 20 to 30.
            JczSnapPointParam snap = new JczSnapPointParam { m_ptPick = new Pt2d(25.1, 0.2), m_dTol = 0.5 };
            Assert.True(mgr.GetSnapPoint(ref snap));
            Assert.Equal((25.0, 0.0, 2), (snap.m_ptSnap.X, snap.m_ptSnap.Y, snap.m_nSnapType)); // 2: a midpoint
        }

        [Fact]
        public void Lock_PickedEntitiesAreLockedCountedAndUnlocked()
        {
            JczEntMgr mgr = Rects(1, 1, 1);
            // Entities 0 and 1 are picked and then locked, so both the picked-locked count and the
            // total lock count are 2.
            mgr.PickEntByIndex(new[] { 1, 1, 0 });
            mgr.PickLock();
            Assert.Equal((2, 2), (mgr.GetPickLockCount(), mgr.GetLockCount()));
            mgr.PickEntByIndex(new[] { 0, 1, 1 });
            // After repicking {0, 1, 1}, only entity 1 is both picked and locked.
            Assert.Equal(1, mgr.GetPickLockCount());
            // Picking all skips the locked entity 0, so the flags stay {0, 1, 1}.
            mgr.PickEnt(JczEntMgr.PCIK_ALL, 0);
            Assert.Equal(new[] { 0, 1, 1 }, mgr.GetAllPickEntIndexList());
            // PickUnLock frees only the picked locked entity 1, leaving entity 0 locked until
            // PickUnLockAll.
            mgr.PickUnLock();
            Assert.Equal(1, mgr.GetLockCount());
            mgr.PickUnLockAll();
            Assert.Equal(0, mgr.GetLockCount());
        }

        [Fact]
        public void Layers_AddCopySelectDeleteAndTheirParameters()
        {
            JczEntMgr mgr = Rects(1, 2);
            int nCur = -1;
            Assert.Equal((1, 0), (mgr.GetCurLayerCount(ref nCur), nCur));
            // AddLayer appends "Layer2" and makes it current. Selecting "Layer1" by name then
            // switches back to its two rectangles.
            mgr.AddLayer(false);
            Assert.Equal((2, 1, "Layer2"), (mgr.GetCurLayerCount(ref nCur), mgr.CurLayerIndex, mgr.CurLayerName));
            int nIndex = -1;
            Assert.True(mgr.SelectLayerByName("Layer1", ref nIndex));
            Assert.Equal((0, 2), (nIndex, mgr.AllEntCount));
            // CopyLayer appends a copy of the current layer named "Layer1+" and makes it current
            // with its two entities.
            mgr.CopyLayer(false);
            Assert.Equal(new[] { "Layer1", "Layer2", "Layer1+" }, mgr.GetAllLayerName());
            E3_ID[] layers = mgr.GetAllLayerId();
            Assert.Equal(2, mgr.GetSelectLayerIndex(layers[2]));
            Assert.Equal((2, layers[2], 2), (mgr.CurLayerIndex, mgr.CurLayerId, mgr.AllEntCount));
            // Deleting Layer2 leaves the ids captured in layers valid, so layers[2] still names
            // the copy.
            mgr.DeleteLayer(1, false);
            mgr.SetCurLayer(0);
            E3_ID idLayer = (E3_ID)0;
            Assert.True(mgr.GetCurLayer(ref nCur, ref idLayer));
            Assert.Equal((0, layers[0]), (nCur, idLayer));
            int nEnt = 0; E3_ID[] ents = null; string strErr = null;
            Assert.True(mgr.GetAllEntListInLayer(layers[2], ref nEnt, ref ents, ref strErr));
            Assert.Equal(2, ents.Length);
            // The copy's entities get new ids, distinct from the originals in layer 0.
            Assert.NotEqual(mgr.InfoAllEnt[0].GetEntId(), ents[0]);
            mgr.ClearLayerAllChild(layers[2], true);
            Assert.True(mgr.GetAllEntListInLayer(layers[2], ref nEnt, ref ents, ref strErr));
            Assert.Equal(0, nEnt);

            int nFlag = -1, nX = 0, nY = 0, nSplitType = -1, nMode = -1;
            double dX = -1, dY = -1, dDiam = -1, dSplit = -1, dz = -1;
            bool bSplit = true;
            // A fresh layer reports flag 0, 1 x 1, and no splitting.
            mgr.GetLayerBaseParam(0, ref nFlag, ref nX, ref nY, ref dX, ref dY, ref dDiam, ref bSplit, ref nSplitType, ref dSplit);
            Assert.Equal((0, 1, 1, false), (nFlag, nX, nY, bSplit));
            // SetMarkMode2(true, true) shows up in the extended read as the two ARRAY flags
            // combined.
            mgr.SetMarkMode2(true, true);
            mgr.GetLayerBaseParam_Extend(0, ref nFlag, ref nX, ref nY, ref dX, ref dY, ref dDiam, ref bSplit, ref nSplitType, ref dSplit);
            Assert.Equal(JczEntMgr.ARRAY_NEEDFINDPOS | JczEntMgr.ARRAY_MATCHALLTHENMARK, nFlag);
            // Only the current layer 0 receives the z value. The copy, now at index 1, keeps 0.
            mgr.SetBaseZ(2.5);
            mgr.GetLayerBaseParam2(0, ref nMode, ref dz);
            Assert.Equal((0, 2.5), (nMode, dz));
            double dBaseZ = 0, dBaseZ1 = -1;
            mgr.GetLayerBaseZ(ref dBaseZ);
            mgr.GetLayerBaseZ(1, ref dBaseZ1);
            Assert.Equal((2.5, 0.0), (dBaseZ, dBaseZ1));
        }

        [Fact]
        public void MarkModes_AllOverloadsAndTheInputLock()
        {
            JczEntMgr mgr = Rects(1);
            bool bAuto = false, bSpeed = true, bPens = true, bNoSel = true, bBad = true, bCode = true;
            mgr.GetMarkMode(ref bAuto, ref bSpeed, ref bPens);
            // A fresh manager reports automatic true, with the speed and pen flags false.
            Assert.Equal((true, false, false), (bAuto, bSpeed, bPens));
            mgr.SetMarkMode(false, true, false);
            mgr.GetMarkMode(ref bAuto, ref bSpeed, ref bPens, ref bNoSel);
            Assert.Equal((false, true, false, false), (bAuto, bSpeed, bPens, bNoSel));
            // The four-argument overload leaves the fifth flag, read back below, false.
            mgr.SetMarkMode(true, false, true, true);
            mgr.GetMarkMode(ref bAuto, ref bSpeed, ref bPens, ref bNoSel, ref bBad);
            Assert.Equal((true, false, true, true, false), (bAuto, bSpeed, bPens, bNoSel, bBad));
            mgr.SetMarkMode(true, false, false, false, true);
            mgr.SetMarkMode(false, false, false, false, true, true);
            mgr.GetMarkMode(ref bAuto, ref bSpeed, ref bPens, ref bNoSel, ref bBad, ref bCode);
            Assert.Equal((false, false, true, true), (bAuto, bPens, bBad, bCode));
            int nMode = 0; double dz = 0;
            mgr.GetLayerBaseParam2(0, ref nMode, ref dz);
            // The same settings read back as layer 0's mode word through GetLayerBaseParam2.
            Assert.Equal(JczEntMgr.MARK_AUTOSCALE | JczEntMgr.MARK_BADMARKLAYER | JczEntMgr.MARK_BARCODELAYER, nMode);

            // The high value 0x1FFFF comes back as 0xFFFF, the value cut to 16 bits.
            mgr.SetLayerMarkMode3(true, 0x1FFFF, 5);
            bool bLock = false; int nHigh = 0, nLow = 0;
            mgr.GetLayerMarkMode3(0, ref bLock, ref nHigh, ref nLow);
            Assert.Equal((true, 0xFFFF, 5), (bLock, nHigh, nLow));
            E3_ID idEnt = mgr.InfoAllEnt[0].GetEntId();
            // 0x10004 comes back as 4, its low 16 bits, while 3 is kept as given.
            mgr.SetEntInputLockValue(idEnt, 3, 0x10004);
            mgr.GetEntInputLockValue(idEnt, ref nHigh, ref nLow);
            Assert.Equal((3, 4), (nHigh, nLow));
        }

        [Fact]
        public void Names_PropertiesStatesHidingAndTexts()
        {
            JczEntMgr mgr = Rects(1, 2, 2);
            // Status 2 leaves entity 0 as the one picked entity.
            mgr.ChangeEntProp(0, "first", 2);
            Assert.Equal(("first", 1), (mgr.InfoAllEnt[0].Name(), mgr.PickEntCount));
            mgr.ChangeEntPropNoRefreshAll(1, "second", 0, true);
            // Status 1 with the last flag set hides entity 2.
            mgr.ChangeEntProp(2, "third", 1, true);
            Assert.True(mgr.InfoAllEnt[2].IsHide());
            // Renaming keeps "first" and numbers the other two entities p_0 and p_1.
            Assert.True(mgr.ReNameAllEnt("p", true, 2));
            int n = 0; string[] names = null; bool[] hide = null, pick = null;
            Assert.True(mgr.GetAllEntNameAndState(ref n, ref names, ref hide, ref pick));
            Assert.Equal(new[] { "first", "p_0", "p_1" }, names);
            Assert.Equal(new[] { false, false, true }, hide);
            // Entity 0 becomes hidden, entity 2 is shown again, and entities 1 and 2 are picked.
            Assert.True(mgr.SetAllEntNameAndState(3, new[] { true, false, false }, new[] { false, true, true }));
            Assert.Equal((true, false, 2), (mgr.InfoAllEnt[0].IsHide(), mgr.InfoAllEnt[2].IsHide(), mgr.PickEntCount));
            // Hiding pen 2 hides both pen-2 rectangles, entities 1 and 2.
            mgr.HidePenEnt(2, true);
            Assert.True(mgr.InfoAllEnt[1].IsHide() && mgr.InfoAllEnt[2].IsHide());

            // The two texts differ only in the one flag that is true here.
            // GetSelectTextEntList(true) later returns just this one.
            mgr.CreateText(1, new Pt2d(0, 0), "ab", 0, 2, 1, 0, 0, 0, 0, 0, 0, false, false, false, true, true, false, "");
            mgr.CreateText(1, new Pt2d(0, 0), "x", 0, 2, 1, 0, 0, 0, 0, 0, 0, false, false, false, true, false, false, "");
            Name(mgr, "first", "p_0", "p_1", "var", "other");
            // Replacing "x" with "xyz" widens the text to 3 x 2 x 1 = 6. A rectangle named "first"
            // is refused.
            Assert.True(mgr.SetTextEntDataByName("other", "xyz"));
            Assert.Equal(6, mgr.InfoAllEnt[4].dMaxx, 6);
            Assert.False(mgr.SetTextEntDataByName("first", "no"));
            // strErr starts as an empty string, so the null checked afterwards shows that the call
            // wrote it.
            string strErr = "";
            Assert.True(mgr.UpDataLayerAllSuperText(false, ref strErr));
            Assert.Null(strErr);
            E3_ID[] texts = null;
            Assert.True(mgr.GetSelectTextEntList(true, ref texts));
            Assert.Equal(new[] { mgr.InfoAllEnt[3].GetEntId() }, texts);
            Assert.True(mgr.GetSelectTextEntList(false, ref texts));
            Assert.Equal(new[] { mgr.InfoAllEnt[3].GetEntId(), mgr.InfoAllEnt[4].GetEntId() }, texts);
        }

        [Fact]
        public void GuideLines_CreateChangeDeleteAndSplitBoxes()
        {
            JczEntMgr mgr = Rects(1, 2, 1);
            Name(mgr, "a", "b", "a");
            // This creates lines false at 6, true at 5 and false at 9. SetGuideLineParam then
            // moves the third line to 2, so deleting at 9 and at -1 finds nothing and three lines
            // remain.
            mgr.CreateGuildLine(false, 6);
            mgr.CreateGuildLine(true, 5);
            mgr.CreateGuildLine(false, 9);
            mgr.RefreshCurLayerGuideLine();
            Assert.Equal(3, mgr.GuildLines.Length);
            mgr.SetGuideLineParam(2, false, 2);
            mgr.DeleteGuideLine(9);
            mgr.DeleteGuideLine(-1);
            Assert.Equal(2, mgr.GuildLines[2].dPos);
            Assert.Equal(3, mgr.GuildLines.Length);

            // The false lines at 2 and 6 and the true line at 5 cut the 10 x 10 box into six
            // boxes. The lower row runs left to right and the upper row right to left, and the
            // box's own edge comes back as 10.0001.
            Box2d[] boxes = mgr.GetGuildLineSplitBoxes(mgr.CurLayerId, 0, new Box2d(0, 0, 10, 10));
            Assert.Equal(new[] { 2.0, 6, 10.0001, 10.0001, 6, 2 }, Array.ConvertAll(boxes, b => Math.Round(b.B.X, 4)));
            Assert.Equal(new[] { 5.0, 5, 5, 10.0001, 10.0001, 10.0001 }, Array.ConvertAll(boxes, b => Math.Round(b.B.Y, 4)));
            // The other two modes give three and two boxes from the same lines.
            Assert.Equal(3, mgr.GetGuildLineSplitBoxes(mgr.CurLayerId, 1, new Box2d(0, 0, 10, 10)).Length);
            Assert.Equal(2, mgr.GetGuildLineSplitBoxes(mgr.CurLayerId, 2, new Box2d(0, 0, 10, 10)).Length);
            mgr.DeleteGuideLine(1);
            Assert.Equal(2, mgr.GuildLines.Length);

            // Pen 1 is used by entities 0 and 2, whose boxes start at x 0 and 40. The two entities
            // named "a" have centres at x 5 and 45.
            Box2d[] penBoxes = mgr.GetEntBoxSplitBoxes(1);
            Assert.Equal(new[] { 0.0, 40 }, Array.ConvertAll(penBoxes, b => b.A.X));
            Pt2d[] cens = mgr.GetEntBoxCen("a");
            Assert.Equal(new[] { 5.0, 45 }, Array.ConvertAll(cens, p => p.X));
        }

        [Fact]
        public void Fonts_ListInstalledFamiliesAndTheFontsFolder()
        {
            string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Fonts");
            Directory.CreateDirectory(dir);
            // Empty files are enough for the manager to register them: two .shx files and one each
            // of .jsf, .dmf and .bcf. The .txt file is not counted.
            foreach (string name in new[] { "roman.shx", "line.jsf", "dot.dmf", "bar.bcf", "seal.shx", "note.txt" })
                File.WriteAllText(Path.Combine(dir, name), "");
            LorroviaFontMgr fonts = new JczEntMgr(0).FontMgr;
            fonts.Initial();
            int nTtf = fonts.TTFCount;
            using (InstalledFontCollection installed = new InstalledFontCollection())
                Assert.Equal(installed.Families.Select(f => f.Name).Distinct(), Enumerable.Range(0, nTtf).Select(i => fonts.GetFont(i).FontName));
            // FontCount is the TrueType count plus the five font files, with roman and seal both
            // counted as SHX.
            Assert.Equal((nTtf + 5, 1, 1, 1, 2), (fonts.FontCount, fonts.JSFCount, fonts.DMFCount, fonts.BCFCount, fonts.SHXCount));
            Assert.Equal(nTtf, fonts.GetFirstFontId(2) - 1);
            Assert.Equal("roman", fonts.GetFont(fonts.GetFirstFontId(4)).FontName);
            Assert.Equal("seal", fonts.GetFont(fonts.GetFontId(4, 1)).FontName);
            Assert.Equal(fonts.GetFontId(1, 0), fonts.FindFont("line"));
            // FindFont matches names case-sensitively, so "Line" is not found.
            Assert.Equal(-1, fonts.FindFont("Line"));
            Assert.True(fonts.GetFont(fonts.FindFont("bar")).IsBCF);
        }

        static void SetEveryField(LorroviaMarkPen pen, int nSeed)
        {
            // The counter goes up for every public instance field. With seed 100, an int field in
            // first place gets 101, and a double field in third place gets 103.25. Fields of other
            // types are left as they are, and the name and colour are then set explicitly.
            int k = nSeed;
            foreach (FieldInfo f in typeof(LorroviaMarkPen).GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                k++;
                if (f.FieldType == typeof(int)) f.SetValue(pen, k);
                else if (f.FieldType == typeof(double)) f.SetValue(pen, k + 0.25);
                else if (f.FieldType == typeof(bool)) f.SetValue(pen, k % 2 == 0);
            }
            pen.PenName = "pen" + nSeed;
            pen.PenColor = Color.FromArgb(255, 10, 20, 30);
        }

        static void AssertSamePen(LorroviaMarkPen expected, LorroviaMarkPen actual)
        {
            // Non-public fields are compared too. Colours are compared through ToArgb because
            // Color equality also compares how the colour was made, so Color.Red differs from an
            // identical colour built with FromArgb.
            foreach (FieldInfo f in typeof(LorroviaMarkPen).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                object a = f.GetValue(expected), b = f.GetValue(actual);
                Assert.True(a is Color ? ((Color)a).ToArgb() == ((Color)b).ToArgb() : Equals(a, b), f.Name);
            }
        }

        [Fact]
        public void Pens_ParametersRoundTripLoadFromLibAndSplitPen()
        {
            JczEntMgr mgr = new JczEntMgr(0);
            // On a fresh manager, pen 3 equals a default pen except for its number.
            LorroviaMarkPen pen = mgr.GetMarkerPen(3, true);
            AssertSamePen(new LorroviaMarkPen { PenNo = 3 }, pen);
            SetEveryField(pen, 100);
            Assert.True(mgr.SetMarkerPenParam(3, true, pen));
            AssertSamePen(pen, mgr.GetMarkerPen(3, true));
            // The pen's nProMode_CoolDelay value also shows up as nParamExpand0 in
            // PenParamExpandList for pen 3.
            Assert.Equal(pen.nProMode_CoolDelay, mgr.PenParamExpandList[3].nParamExpand0);

            LorroviaMarkPen noExt = mgr.GetMarkerPen(4, true);
            SetEveryField(noExt, 200);
            // Saved with the flag false, the pen comes back with dFocusDelta 0 and bOptimize
            // false, while speed and step are stored.
            Assert.True(mgr.SetMarkerPenParam(4, false, noExt));
            LorroviaMarkPen back = mgr.GetMarkerPen(4, true);
            Assert.Equal((0.0, false, noExt.dMarkSpeed, noExt.dMarkStep), (back.dFocusDelta, back.bOptimize, back.dMarkSpeed, back.dMarkStep));

            // Changing the base parameters leaves the pen's speed as SetMarkerPenParam left it.
            Assert.True(mgr.SetMarkerPenBaseParam(3, "base", Color.Red, true, false, 7));
            string strName = null; Color clr = Color.Empty; bool bDisable = false, bUseDef = true; int nLoop = 0;
            Assert.True(mgr.GetMarkerPenBaseParam(3, ref strName, ref clr, ref bDisable, ref bUseDef, ref nLoop));
            Assert.Equal(("base", Color.Red.ToArgb(), true, false, 7), (strName, clr.ToArgb(), bDisable, bUseDef, nLoop));
            Assert.Equal(pen.dMarkSpeed, mgr.GetMarkerPen(3, false).dMarkSpeed);

            // Loading "Default" resets pen 3's speed to a new pen's default. Index -1 is accepted,
            // and an unknown library name fails.
            Assert.True(mgr.LoadParamFromLib(3, "Default"));
            Assert.Equal(new LorroviaMarkPen().dMarkSpeed, mgr.GetMarkerPen(3, false).dMarkSpeed);
            Assert.True(mgr.LoadParamFromLib(-1, "Default"));
            Assert.False(mgr.LoadParamFromLib(3, "Unknown"));

            string strErr = null;
            Assert.True(mgr.SetSplitPen(5, true, ref strErr));
            Assert.True(mgr.GetMarkerPen(5, false).DisableMark);
            Assert.True(mgr.SetSplitPen(5, false, ref strErr));
            Assert.False(mgr.GetMarkerPen(5, false).DisableMark);
        }

        [Fact]
        public void Refresh_PickFlagsReachTheCacheOnlyOnRefresh()
        {
            JczEntMgr mgr = Rects(1, 1);
            // The second manager shares mgr's ID, so its pick reaches mgr's entities. mgr's cached
            // counts and flags change only after RefreshCurPickEntInfo.
            JczEntMgr view = new JczEntMgr(0) { ID = mgr.ID };
            view.PickEntByIndex(new[] { 0, 1 });
            Assert.Equal((-1, 0), (mgr.GetFirstPickEntIndex(), mgr.PickEntCount));
            Assert.False(mgr.InfoAllEnt[1].IsPick());
            mgr.RefreshCurPickEntInfo();
            Assert.Equal((1, 1), (mgr.GetFirstPickEntIndex(), mgr.PickEntCount));
            Assert.True(mgr.InfoAllEnt[1].IsPick());
        }

        [Fact]
        public void GuideLineSplit_FallsBackToTheLinesThereAreOrNone()
        {
            JczEntMgr mgr = Rects(1);
            Box2d all = new Box2d(0, 0, 10, 10);
            // With no guide lines, the layer cannot be split, so the call yields null. One false
            // line at 4 gives two boxes, ending at x 4 and 10.0001.
            Assert.Null(mgr.GetGuildLineSplitBoxes(mgr.CurLayerId, 0, all));
            mgr.CreateGuildLine(false, 4);
            Assert.Equal(new[] { 4.0, 10.0001 }, Array.ConvertAll(mgr.GetGuildLineSplitBoxes(mgr.CurLayerId, 0, all), b => Math.Round(b.B.X, 4)));
            // A null box, a zero layer id, or mode 2 with only that line each yield null.
            Assert.Null(mgr.GetGuildLineSplitBoxes(mgr.CurLayerId, 2, all));
            Assert.Null(mgr.GetGuildLineSplitBoxes(mgr.CurLayerId, 0, null));
            Assert.Null(mgr.GetGuildLineSplitBoxes((E3_ID)0, 0, all));
            // A true line at 30 lies outside the 0-10 box, so it adds no split.
            mgr.CreateGuildLine(true, 30);
            Assert.Equal(2, mgr.GetGuildLineSplitBoxes(mgr.CurLayerId, 0, all).Length);
        }

        [Fact]
        public void MarkMode_WritesKeepTheBitsAndZTheyDoNotSet()
        {
            JczEntMgr mgr = Rects(1);
            // The later SetMarkMode calls must not clear what SetLayerMarkMode3 and SetBaseZ
            // wrote. The three-argument call clears only its own flags, so the expected word keeps
            // the remaining bits and z stays at -3.
            mgr.SetLayerMarkMode3(true, 1, 2);
            mgr.SetBaseZ(-3);
            mgr.SetMarkMode(true, true, true, true, true, true);
            mgr.SetMarkMode(false, false, false);
            int nMode = 0; double dz = 0;
            mgr.GetLayerBaseParam2(0, ref nMode, ref dz);
            Assert.Equal((1 | 8 | 16 | 32 | 64, -3.0), (nMode, dz));
        }

        [Fact]
        public void HarmlessMistakes_EmptyNameZeroLayerEmptyLayerAndPenRange()
        {
            JczEntMgr mgr = Rects(1);
            E3_ID id = (E3_ID)0;
            // An empty name resolves to the current layer's id rather than failing.
            Assert.True(mgr.GetEntidByName("", ref id));
            Assert.Equal(mgr.CurLayerId, id);
            Assert.False(mgr.GetEntidByName("none", ref id));
            int nCount = -1; E3_ID[] ents = null; string strErr = null;
            Assert.False(mgr.GetAllEntListInLayer((E3_ID)0, ref nCount, ref ents, ref strErr));
            Assert.Equal("AimLayerID Null", strErr);
            mgr.AddLayer(false);
            // A new, empty layer reports count 0 and a non-null empty array.
            Assert.True(mgr.GetAllEntListInLayer(mgr.CurLayerId, ref nCount, ref ents, ref strErr));
            Assert.Equal((0, 0), (nCount, ents.Length));

            LorroviaMarkPen pen = new LorroviaMarkPen();
            // Pen numbers 256 and -2 are rejected. Changing the picked entities to pen 300 leaves
            // PickEntPenNo at -1.
            Assert.False(mgr.GetMarkerPenParam(256, false, ref pen));
            Assert.False(mgr.SetMarkerPenParam(-2, false, pen));
            mgr.ChangePickEntPenNo(300, false, "", false);
            Assert.Equal(-1, mgr.PickEntPenNo);
        }

        [Fact]
        public void PenColour_KeepsItsRedGreenBlueOrder()
        {
            JczEntMgr mgr = new JczEntMgr(0);
            // Distinct values in each channel show that red, green and blue come back in place,
            // not swapped.
            Color clr = Color.FromArgb(255, 0x12, 0x34, 0x56);
            mgr.SetMarkerPenBaseParam(9, "c", clr, false, false, 1);
            Assert.Equal(clr.ToArgb(), mgr.GetMarkerPen(9, false).PenColor.ToArgb());
        }

        [Fact]
        public void SplitPen_OffRestoresTheStateSavedByTheLastOn()
        {
            JczEntMgr mgr = new JczEntMgr(0);
            mgr.SetMarkerPenBaseParam(1, "p1", Color.Blue, true, false, 1);
            string strErr = null;
            // Split on pen 1 saves its disabled state, which SetMarkerPenBaseParam set to true.
            // Each later split-off call copies that saved state, so both pen 2 and pen 1 end up
            // disabled.
            mgr.SetSplitPen(1, true, ref strErr);
            mgr.SetSplitPen(2, false, ref strErr);
            Assert.True(mgr.GetMarkerPen(2, false).DisableMark);
            mgr.SetSplitPen(1, false, ref strErr);
            Assert.True(mgr.GetMarkerPen(1, false).DisableMark);
            // Pen 400 fails at the pen lookup, and the error names that step.
            Assert.False(mgr.SetSplitPen(400, true, ref strErr));
            Assert.StartsWith("SetSplitPen->GetMarkerPenParam->Fail", strErr);
        }

        [Fact]
        public void CurWorkPenParamData_IsThePickedPensDataString()
        {
            JczEntMgr mgr = Rects(3);
            LorroviaMarkPen pen = mgr.GetMarkerPen(3, true);
            pen.dMarkSpeed = 2500;
            mgr.SetMarkerPenParam(3, true, pen);
            string s = "none";
            // With nothing picked, the call fails and leaves s as it was.
            Assert.False(mgr.GetCurWorkPenParamData(ref s));
            Assert.Equal("none", s);
            // Picking entity 0, drawn with pen 3, makes the result pen 3's data string.
            mgr.PickEntByIndex(new[] { 1 });
            Assert.True(mgr.GetCurWorkPenParamData(ref s));
            Assert.Equal(mgr.GetMarkerPen(3, true).GetDataString(), s);
        }
    }
}
