// Plain stand-in for the marking kernel's file and font calls (JczEz3Base): a document saved in
// the stand-in's own text format and read back, files imported, and the installed fonts listed.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using JczMath;
using LanveVio;
using static JczEz3Base.Ez3Kernel;

namespace JczEz3Base
{
    public static partial class Ez3Kernel
    {
        /// <summary>The first line of a saved document.</summary>
        const string FILE_HEADER = "LANVEVIO-E3DOC 1";
        static readonly CultureInfo s_inv = CultureInfo.InvariantCulture;

        /// <summary>
        /// Writes the document (its layers, entities, pens and current layer) or, with
        /// bOnlySelect, the picked entities of the current layer as a one-layer document. The
        /// stand-in makes no preview image, so bPreImage changes nothing.
        /// </summary>
        public static E3_ERR E3_SaveEntMgrToFile(string strFile, E3_ID idEM, bool bOnlySelect, bool bPreImage, string strAuthor, string strTime, string strNotes)
        {
            E3Doc doc = E3Doc.Find(idEM);
            if (doc == null)
                return E3_ERR.E3_ERR_INVALID_ID;
            StringBuilder sb = new StringBuilder(FILE_HEADER + "\n");
            sb.Append(string.Join("\t", "INFO", Esc(strAuthor), Esc(strTime), Esc(strNotes))).Append('\n');
            sb.Append("UNIT\t" + doc.UnitType + "\nCURLAYER\t" + (bOnlySelect ? 0 : doc.CurLayerIndex) + "\n");
            for (int i = -1; i < doc.Pens.Length; i++)
                sb.Append("PEN\t" + i + "\t" + WriteFields(doc.GetPen(i))).Append('\n');
            if (bOnlySelect)
                WriteEnt(sb, doc.CurLayer, doc.Picked());
            else
                foreach (E3Ent layer in doc.Layers)
                    WriteEnt(sb, layer, layer.Children);
            try
            {
                File.WriteAllText(strFile, sb.ToString());
                return E3_ERR.noerr;
            }
            catch (Exception)
            {
                return E3_ERR.E3_ERR_FILE;
            }
        }

        /// <summary>
        /// Reads a saved document: it replaces the document's layers, pens and current layer, or
        /// with bAddMode its entities are added to the current layer. A missing or unreadable
        /// file leaves the document as it was.
        /// </summary>
        public static E3_ERR E3_OpenFileToEntMgr(string strFile, E3_ID idEM, bool bAddMode, bool bUndo)
        {
            E3Doc doc = E3Doc.Find(idEM);
            if (doc == null)
                return E3_ERR.E3_ERR_INVALID_ID;
            E3Doc read = ReadDoc(strFile);
            if (read == null)
                return E3_ERR.E3_ERR_FILE;
            if (bAddMode)
                MoveEnts(read, doc, false);
            else
            {
                foreach (E3Ent layer in doc.Layers)
                    layer.Delete();
                doc.Layers = read.Layers;
                doc.CurLayerIndex = read.CurLayerIndex;
                doc.UnitType = read.UnitType;
                for (int i = -1; i < doc.Pens.Length; i++)
                    CopyPen(read.GetPen(i), doc.GetPen(i));
                read.Layers = new List<E3Ent>();
            }
            read.Free();
            return E3_ERR.noerr;
        }

        /// <summary>
        /// Adds a saved document's entities, a plot file (.plt) as a vector-file entity named by
        /// the file, or an image file as a bitmap entity at the origin, both with pen 0, to the
        /// current layer; what it adds becomes the pick.
        /// </summary>
        public static E3_ERR E3_ImportFileToEntMgr(string strFile, E3_ID idEM, bool bUndo, string strUndo)
        {
            E3Doc doc = E3Doc.Find(idEM);
            if (doc == null)
                return E3_ERR.E3_ERR_INVALID_ID;
            E3Doc read = ReadDoc(strFile);
            if (read == null && string.Equals(Path.GetExtension(strFile), ".plt", StringComparison.OrdinalIgnoreCase))
            {
                Pt2d[][] lines = ReadPlt(strFile);
                return lines == null ? E3_ERR.E3_ERR_FILE : AddShape(idEM, 0, JEntType.VECTORFILE, true, e =>
                {
                    e.Name = Path.GetFileName(strFile);
                    e.Values["File"] = strFile;
                }, lines);
            }
            if (read == null)
                return ImportImage(strFile, doc);
            MoveEnts(read, doc, true);
            read.Free();
            return E3_ERR.noerr;
        }

        static E3_ERR ImportImage(string strFile, E3Doc doc)
        {
            double w, h;
            if (!ImageSizeMm(strFile, out w, out h))
                return E3_ERR.E3_ERR_FILE;
            return E3_CreateBitmap(doc.Id, 0, strFile, 0, 0, new PT_2D(0, 0), true, false, "");
        }

        /// <summary>
        /// A plot file's pen-down strokes as polylines in mm: HPGL commands IN, SP, PU, PD and PA
        /// separated by ';', absolute x,y pairs, 40 plotter units a mm. Null when the file is
        /// missing, unreadable or holds another command.
        /// </summary>
        internal static Pt2d[][] ReadPlt(string strFile)
        {
            List<Pt2d[]> lines = new List<Pt2d[]>();
            List<Pt2d> stroke = new List<Pt2d> { new Pt2d(0, 0) };
            bool bDown = false;
            try
            {
                foreach (string cmd in (File.ReadAllText(strFile) + ";PU").Split(';'))
                {
                    string op = cmd.Trim().ToUpperInvariant();
                    if (op == "" || op == "IN" || op.StartsWith("SP"))
                        continue;
                    if (op.StartsWith("PU") || op.StartsWith("PD"))
                        bDown = op[1] == 'D';
                    else if (!op.StartsWith("PA"))
                        return null;
                    if (!bDown && stroke.Count > 1)
                    {
                        lines.Add(stroke.ToArray());
                        stroke.RemoveRange(0, stroke.Count - 1);
                    }
                    string[] xy = op.Length > 2 ? op.Substring(2).Split(',') : new string[0];
                    if (xy.Length % 2 != 0)
                        return null;
                    for (int i = 0; i < xy.Length; i += 2)
                    {
                        if (!bDown)
                            stroke.Clear();
                        stroke.Add(new Pt2d(P(xy[i]) / 40, P(xy[i + 1]) / 40));
                    }
                }
            }
            catch (Exception)
            {
                return null;
            }
            return lines.ToArray();
        }

        /// <summary>Moves the entities of every layer of one document to the current layer of another.</summary>
        static void MoveEnts(E3Doc from, E3Doc to, bool bPick)
        {
            if (bPick)
                foreach (E3Ent ent in to.Ents)
                    ent.IsPick = false;
            foreach (E3Ent layer in from.Layers)
                foreach (E3Ent ent in layer.Children.ToArray())
                {
                    to.CurLayer.AddChild(ent);
                    if (bPick)
                        ent.IsPick = ent.CanPick;
                }
        }

        // ---- the text format: one record a line, tab-separated, strings escaped
        static void WriteEnt(StringBuilder sb, E3Ent ent, IEnumerable<E3Ent> children)
        {
            sb.Append(string.Join("\t", "BEGIN", ((int)ent.Type).ToString(), Esc(ent.Name), ent.Pen.ToString(), ent.Status.ToString(),
                ent.Lock.ToString(), D(ent.Z), D(ent.A), ent.IoHigh.ToString(), ent.IoLow.ToString())).Append('\n');
            if (ent.LayerParam != null)
            {
                sb.Append("PARAM\t" + WriteFields(ent.LayerParam)).Append('\n');
                foreach (GuideLine g in ent.LayerParam.GuideLines)
                    sb.Append("GUIDE\t" + g.bHori + "\t" + D(g.dPos)).Append('\n');
            }
            foreach (KeyValuePair<string, object> kv in ent.Values)
            {
                string val = ValueToString(kv.Value);
                if (val != null)
                    sb.Append("VAL\t" + Esc(kv.Key) + "\t" + val).Append('\n');
            }
            foreach (Pt2d[] line in ent.Lines)
            {
                sb.Append("LINE");
                foreach (Pt2d pt in line)
                    sb.Append('\t').Append(D(pt.X)).Append('\t').Append(D(pt.Y));
                sb.Append('\n');
            }
            foreach (E3Ent child in children)
                WriteEnt(sb, child, child.Children);
            sb.Append("END\n");
        }

        /// <summary>A saved document read into a new document; null when the file is missing or not one.</summary>
        static E3Doc ReadDoc(string strFile)
        {
            string[] lines;
            try
            {
                lines = File.ReadAllLines(strFile);
            }
            catch (Exception)
            {
                return null;
            }
            if (lines.Length == 0 || lines[0] != FILE_HEADER)
                return null;
            E3Doc doc = new E3Doc();
            doc.Layers[0].Delete();
            doc.Layers.Clear();
            try
            {
                Stack<E3Ent> stack = new Stack<E3Ent>();
                for (int n = 1; n < lines.Length; n++)
                {
                    string[] t = lines[n].Split('\t');
                    E3Ent cur = stack.Count > 0 ? stack.Peek() : null;
                    switch (t[0])
                    {
                        case "UNIT": doc.UnitType = int.Parse(t[1]); break;
                        case "CURLAYER": doc.CurLayerIndex = int.Parse(t[1]); break;
                        case "PEN": ReadFields(doc.GetPen(int.Parse(t[1])), t, 2); break;
                        case "PARAM": ReadFields(cur.LayerParam, t, 1); break;
                        case "GUIDE": cur.LayerParam.GuideLines.Add(new GuideLine { bHori = bool.Parse(t[1]), dPos = P(t[2]) }); break;
                        case "VAL": cur.Values[Unesc(t[1])] = StringToValue(t[2], t[3]); break;
                        case "LINE":
                            Pt2d[] pts = new Pt2d[(t.Length - 1) / 2];
                            for (int i = 0; i < pts.Length; i++)
                                pts[i] = new Pt2d(P(t[1 + 2 * i]), P(t[2 + 2 * i]));
                            cur.Lines.Add(pts);
                            break;
                        case "BEGIN":
                            E3Ent ent = new E3Ent((JEntType)uint.Parse(t[1]))
                            {
                                Name = Unesc(t[2]), Pen = int.Parse(t[3]), Status = uint.Parse(t[4]), Lock = bool.Parse(t[5]),
                                Z = P(t[6]), A = P(t[7]), IoHigh = ushort.Parse(t[8]), IoLow = ushort.Parse(t[9]),
                            };
                            if (cur != null)
                                cur.AddChild(ent);
                            else if (ent.Type == JEntType.LAYER)
                                doc.Layers.Add(ent);
                            else
                                throw new FormatException("an entity outside a layer");
                            stack.Push(ent);
                            break;
                        case "END": stack.Pop(); break;
                    }
                }
                if (stack.Count != 0 || doc.Layers.Count == 0 || doc.CurLayerIndex < 0 || doc.CurLayerIndex >= doc.Layers.Count)
                    throw new FormatException("an incomplete document");
                return doc;
            }
            catch (Exception)
            {
                doc.Free();
                return null;
            }
        }

        static string D(double d) { return d.ToString("R", s_inv); }
        static double P(string s) { return double.Parse(s, s_inv); }
        static string Esc(string s) { return Uri.EscapeDataString(s ?? ""); }
        static string Unesc(string s) { return Uri.UnescapeDataString(s); }

        /// <summary>"tag\tvalue" for the value types the file keeps (strings, numbers, flags and their arrays); null for others.</summary>
        static string ValueToString(object v)
        {
            if (v is string) return "s\t" + Esc((string)v);
            if (v is int) return "i\t" + v;
            if (v is double) return "d\t" + D((double)v);
            if (v is bool) return "b\t" + v;
            if (v is byte[]) return "B\t" + Convert.ToBase64String((byte[])v);
            if (v is int[]) return "I\t" + string.Join(",", (int[])v);
            if (v is double[]) return "D\t" + string.Join(",", Array.ConvertAll((double[])v, D));
            return null;
        }

        static object StringToValue(string tag, string s)
        {
            switch (tag)
            {
                case "s": return Unesc(s);
                case "i": return int.Parse(s);
                case "d": return P(s);
                case "b": return bool.Parse(s);
                case "B": return Convert.FromBase64String(s);
                case "I": return s.Length == 0 ? new int[0] : Array.ConvertAll(s.Split(','), int.Parse);
                case "D": return s.Length == 0 ? new double[0] : Array.ConvertAll(s.Split(','), P);
                default: throw new FormatException("an unknown value tag " + tag);
            }
        }

        /// <summary>name=value for each number, flag, string and colour field of a record.</summary>
        static string WriteFields(object obj)
        {
            List<string> parts = new List<string>();
            foreach (FieldInfo f in obj.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                object v = f.GetValue(obj);
                if (v is Color)
                    v = ((Color)v).ToArgb();
                string s = ValueToString(v);
                if (s != null)
                    parts.Add(f.Name + "=" + s.Replace('\t', ':'));
            }
            return string.Join("\t", parts);
        }

        static void ReadFields(object obj, string[] t, int nStart)
        {
            for (int i = nStart; i < t.Length; i++)
            {
                int eq = t[i].IndexOf('='), colon = t[i].IndexOf(':', eq);
                FieldInfo f = obj.GetType().GetField(t[i].Substring(0, eq), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                object v = StringToValue(t[i].Substring(eq + 1, colon - eq - 1), t[i].Substring(colon + 1));
                f.SetValue(obj, f.FieldType == typeof(Color) ? Color.FromArgb((int)v) : v);
            }
        }

        // ---- fonts
        /// <summary>
        /// The installed TrueType families as TTF records, each once (Mono gives a family once per
        /// font file), then the .jsf, .dmf, .bcf and .shx files of the Fonts folder beside the
        /// program, by file name, as those types.
        /// </summary>
        public static Ez3FontRecord[] E3_GetAllFontRecord()
        {
            List<Ez3FontRecord> fonts = new List<Ez3FontRecord>();
            using (InstalledFontCollection installed = new InstalledFontCollection())
                foreach (FontFamily family in installed.Families)
                    if (!fonts.Exists(f => f.FontName == family.Name))
                        fonts.Add(new Ez3FontRecord { FontName = family.Name, FontType = Ez3FontRecord.FONT_TTF });
            string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Fonts");
            string[] exts = { ".jsf", ".dmf", ".bcf", ".shx" };
            if (Directory.Exists(dir))
            {
                string[] files = Directory.GetFiles(dir);
                Array.Sort(files, StringComparer.Ordinal);
                foreach (string file in files)
                {
                    int nType = Array.IndexOf(exts, Path.GetExtension(file).ToLowerInvariant());
                    if (nType >= 0)
                        fonts.Add(new Ez3FontRecord { FontName = Path.GetFileNameWithoutExtension(file), FontType = nType + 1 });
                }
            }
            return fonts.ToArray();
        }
    }
}
