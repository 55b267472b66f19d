// Plain stand-in for the marking kernel's document model (JczEz3Base): documents, layers and
// entities kept in memory, each with its own non-zero E3_ID. The kernel calls in the other files
// of this folder work on it.
using System;
using System.Collections.Generic;
using JczMath;
using LanveVio;
using static JczEz3Base.Ez3Kernel;

namespace JczEz3Base
{
    /// <summary>The kinds of entity the kernel knows.</summary>
    public enum JEntType : uint
    {
        CURVE2D = 1,
        POINT2D,
        RECT2D,
        CIRCLE2D,
        ELLIPSE2D,
        POLYGON2D,
        SPIRAL2D,
        TEXT,
        SUPERTEXT,
        PATHTEXT,
        CIRCLETEXT,
        BITMAP,
        VECTORFILE,
        GROUP,
        COMBINE,
        HATCH_GROUP,
        TIMERDELAY,
        IOINPUT,
        IOINPUTJUMP,
        IOOUTPUT,
        FLYMOVEDIST,
        EXTAXIS,
        CCD,
        JUMPINDEX,
        LAYER,
    }

    /// <summary>One entity: its outline as polylines in mm, its values and its children.</summary>
    internal class E3Ent
    {
        public const uint STATUS_HIDE = 1;
        public const uint STATUS_PICK = 2;

        public E3_ID Id;
        public JEntType Type;
        public string Name = "";
        public int Pen;
        public uint Status;
        public bool Lock;
        public double Z, A;
        public ushort IoHigh, IoLow;
        public List<Pt2d[]> Lines = new List<Pt2d[]>();
        /// <summary>The type's own values (radius, edges, text, file name …) by name.</summary>
        public Dictionary<string, object> Values = new Dictionary<string, object>();
        public List<E3Ent> Children = new List<E3Ent>();
        public E3Ent Parent;

        /// <summary>A layer's own values (null for every other type).</summary>
        public E3LayerParam LayerParam;

        public E3Ent(JEntType type)
        {
            Type = type;
            Id = E3Store.Add(this);
            if (type == JEntType.LAYER)
                LayerParam = new E3LayerParam();
        }

        /// <summary>The live entity (or layer) with that id; null when there is none.</summary>
        public static E3Ent Find(E3_ID id)
        {
            return E3Store.Find<E3Ent>(id);
        }

        public bool IsHide { get { return (Status & STATUS_HIDE) != 0; } }

        /// <summary>Hidden and locked entities are not picked.</summary>
        public bool CanPick { get { return !IsHide && !Lock; } }

        public bool IsText
        {
            get { return Type == JEntType.TEXT || Type == JEntType.SUPERTEXT || Type == JEntType.PATHTEXT || Type == JEntType.CIRCLETEXT; }
        }

        /// <summary>Takes it and its children out of the id registry and off its parent.</summary>
        public void Delete()
        {
            if (Parent != null)
                Parent.Children.Remove(this);
            Parent = null;
            Release();
        }

        void Release()
        {
            E3Store.Remove(Id);
            foreach (E3Ent child in Children)
                child.Release();
        }

        public bool IsPick
        {
            get { return (Status & STATUS_PICK) != 0; }
            set { Status = value ? Status | STATUS_PICK : Status & ~STATUS_PICK; }
        }

        public void AddChild(E3Ent ent)
        {
            if (ent.Parent != null)
                ent.Parent.Children.Remove(ent);
            ent.Parent = this;
            Children.Add(ent);
        }

        /// <summary>Its own polylines and those of all its children.</summary>
        public IEnumerable<Pt2d[]> AllLines()
        {
            foreach (Pt2d[] line in Lines)
                yield return line;
            foreach (E3Ent child in Children)
                foreach (Pt2d[] line in child.AllLines())
                    yield return line;
        }

        /// <summary>The box of all its lines; an empty Box2d when it has none.</summary>
        public Box2d GetBox()
        {
            Box2d box = new Box2d();
            foreach (Pt2d[] line in AllLines())
                foreach (Pt2d pt in line)
                    box.AddPoint(pt);
            return box;
        }

        public bool HasOutline
        {
            get
            {
                foreach (Pt2d[] line in AllLines())
                    if (line.Length > 0)
                        return true;
                return false;
            }
        }

        /// <summary>Moves every point of it and its children by the matrix.</summary>
        public void Transform(Matrix2d mtx)
        {
            for (int i = 0; i < Lines.Count; i++)
            {
                Pt2d[] line = Lines[i];
                for (int k = 0; k < line.Length; k++)
                    line[k] = line[k] * mtx;
            }
            foreach (E3Ent child in Children)
                child.Transform(mtx);
        }

        /// <summary>A deep copy with new ids and no parent.</summary>
        public E3Ent Clone()
        {
            E3Ent ent = new E3Ent(Type)
            {
                Name = Name, Pen = Pen, Status = Status, Lock = Lock, Z = Z, A = A, IoHigh = IoHigh, IoLow = IoLow,
                LayerParam = LayerParam?.Clone(),
            };
            foreach (Pt2d[] line in Lines)
                ent.Lines.Add((Pt2d[])line.Clone());
            foreach (KeyValuePair<string, object> kv in Values)
                ent.Values[kv.Key] = kv.Value is Array arr ? arr.Clone() : kv.Value;
            foreach (E3Ent child in Children)
                ent.AddChild(child.Clone());
            return ent;
        }
    }

    /// <summary>A layer's base parameters, base parameters 2 (mark mode bits, z) and guide lines.</summary>
    internal class E3LayerParam
    {
        public int ArrayFlag, ArrayX = 1, ArrayY = 1;
        public double ArraySpacingX, ArraySpacingY, Diameter;
        public bool EnableSplit;
        public int SplitType;
        public double SplitSize;
        public int MarkMode;
        public double BaseZ;
        public List<GuideLine> GuideLines = new List<GuideLine>();

        public E3LayerParam Clone()
        {
            E3LayerParam param = (E3LayerParam)MemberwiseClone();
            param.GuideLines = new List<GuideLine>(GuideLines);
            return param;
        }
    }

    /// <summary>A document: ordered layers (LAYER entities), the current one, pens and a clipboard.</summary>
    internal class E3Doc
    {
        public E3_ID Id;
        public List<E3Ent> Layers = new List<E3Ent>();
        public int CurLayerIndex;
        /// <summary>Pens 0..255; pen -1 is DefaultPen.</summary>
        public LorroviaMarkPen[] Pens = new LorroviaMarkPen[256];
        public LorroviaMarkPen DefaultPen = new LorroviaMarkPen { PenNo = -1 };
        public List<E3Ent> Clipboard = new List<E3Ent>();

        public E3Doc()
        {
            Id = E3Store.Add(this);
            for (int i = 0; i < Pens.Length; i++)
                Pens[i] = new LorroviaMarkPen { PenNo = i };
            AddLayer();
        }

        public int UnitType;

        /// <summary>The live document with that id; null when there is none.</summary>
        public static E3Doc Find(E3_ID id)
        {
            return E3Store.Find<E3Doc>(id);
        }

        public E3Ent CurLayer { get { return Layers[CurLayerIndex]; } }

        /// <summary>The current layer's entities in order: what the index calls work on.</summary>
        public List<E3Ent> Ents { get { return CurLayer.Children; } }

        /// <summary>The picked entities of the current layer, in order.</summary>
        public List<E3Ent> Picked()
        {
            return Ents.FindAll(e => e.IsPick);
        }

        /// <summary>Adds the entity to the current layer; with bPick it becomes the only pick.</summary>
        public void AddEnt(E3Ent ent, bool bPick)
        {
            if (bPick)
                foreach (E3Ent other in Ents)
                    other.IsPick = false;
            CurLayer.AddChild(ent);
            ent.IsPick = bPick;
        }

        /// <summary>The entity of this document (any layer, any depth) with that id, or null.</summary>
        public E3Ent FindEnt(E3_ID id)
        {
            E3Ent ent = E3Ent.Find(id);
            return ent != null && LayerOf(ent) != null ? ent : null;
        }

        /// <summary>Takes the document, its layers and entities out of the id registry.</summary>
        public void Free()
        {
            foreach (E3Ent layer in Layers)
                layer.Delete();
            Layers.Clear();
            E3Store.Remove(Id);
        }

        public E3Ent AddLayer()
        {
            E3Ent layer = new E3Ent(JEntType.LAYER) { Name = "Layer" + (Layers.Count + 1) };
            Layers.Add(layer);
            return layer;
        }

        /// <summary>Pen nPen, or the default pen for -1; null when out of range.</summary>
        public LorroviaMarkPen GetPen(int nPen)
        {
            if (nPen == -1)
                return DefaultPen;
            return nPen >= 0 && nPen < Pens.Length ? Pens[nPen] : null;
        }

        /// <summary>The layer that holds the entity, walking up its parents; null if none here.</summary>
        public E3Ent LayerOf(E3Ent ent)
        {
            while (ent != null && ent.Type != JEntType.LAYER)
                ent = ent.Parent;
            return ent != null && Layers.Contains(ent) ? ent : null;
        }
    }

    /// <summary>Every live document, layer and entity by its id.</summary>
    internal static class E3Store
    {
        static readonly Dictionary<ulong, object> s_objects = new Dictionary<ulong, object>();
        static ulong s_nextId = 1;

        public static E3_ID Add(object obj)
        {
            lock (s_objects)
            {
                ulong id = s_nextId++;
                s_objects[id] = obj;
                return (E3_ID)id;
            }
        }

        public static T Find<T>(E3_ID id) where T : class
        {
            lock (s_objects)
            {
                object obj;
                return s_objects.TryGetValue((ulong)id, out obj) ? obj as T : null;
            }
        }

        public static void Remove(E3_ID id)
        {
            lock (s_objects)
                s_objects.Remove((ulong)id);
        }

        /// <summary>Every live object of type T.</summary>
        public static List<T> All<T>() where T : class
        {
            lock (s_objects)
            {
                List<T> list = new List<T>();
                foreach (object obj in s_objects.Values)
                    if (obj is T t)
                        list.Add(t);
                return list;
            }
        }
    }
}
