// Plain stand-in for the marking kernel's layer calls (JczEz3Base): a document's ordered layers,
// the current one, entities in a layer, layer base parameters and guide lines.
using System.Collections.Generic;
using LanveVio;
using static JczEz3Base.Ez3Kernel;

namespace JczEz3Base
{
    public static partial class Ez3Kernel
    {
        public static E3_ERR E3_GetLayerCount(E3_ID idEM, ref int nCount, ref int nCurLayerIndex)
        {
            E3Doc doc = E3Doc.Find(idEM);
            if (doc == null)
                return E3_ERR.E3_ERR_INVALID_ID;
            nCount = doc.Layers.Count;
            nCurLayerIndex = doc.CurLayerIndex;
            return E3_ERR.noerr;
        }

        public static E3_ERR E3_GetLayerId(E3_ID idEM, int nIndex, ref E3_ID idLayer)
        {
            E3Doc doc = E3Doc.Find(idEM);
            if (doc == null)
                return E3_ERR.E3_ERR_INVALID_ID;
            if (nIndex < 0 || nIndex >= doc.Layers.Count)
                return E3_ERR.E3_ERR_PARAM;
            idLayer = doc.Layers[nIndex].Id;
            return E3_ERR.noerr;
        }

        public static E3_ERR E3_SetCurLayer(E3_ID idEM, int nIndex)
        {
            E3Doc doc = E3Doc.Find(idEM);
            if (doc == null)
                return E3_ERR.E3_ERR_INVALID_ID;
            if (nIndex < 0 || nIndex >= doc.Layers.Count)
                return E3_ERR.E3_ERR_PARAM;
            doc.CurLayerIndex = nIndex;
            return E3_ERR.noerr;
        }

        public static E3_ERR E3_GetCurLayerId(E3_ID idEM, ref E3_ID idLayer, ref int nCurLayerIndex)
        {
            E3Doc doc = E3Doc.Find(idEM);
            if (doc == null)
                return E3_ERR.E3_ERR_INVALID_ID;
            idLayer = doc.CurLayer.Id;
            nCurLayerIndex = doc.CurLayerIndex;
            return E3_ERR.noerr;
        }

        public static E3_ERR E3_GetEntCountInLayer(E3_ID idLayer, ref int nCount)
        {
            E3Ent layer;
            E3_ERR err = FindLayer(idLayer, out layer);
            if (err == E3_ERR.noerr)
                nCount = layer.Children.Count;
            return err;
        }

        public static E3_ERR E3_FindEntInLayerByIndex(E3_ID idLayer, int nIndex, ref E3_ID idEnt)
        {
            E3Ent layer;
            E3_ERR err = FindLayer(idLayer, out layer);
            if (err != E3_ERR.noerr)
                return err;
            if (nIndex < 0 || nIndex >= layer.Children.Count)
                return E3_ERR.E3_ERR_PARAM;
            idEnt = layer.Children[nIndex].Id;
            return E3_ERR.noerr;
        }

        /// <summary>The first entity of the layer with that name.</summary>
        public static E3_ERR E3_FindEntInLayerByName(E3_ID idLayer, string strName, ref E3_ID idEnt)
        {
            E3Ent layer;
            E3_ERR err = FindLayer(idLayer, out layer);
            if (err != E3_ERR.noerr)
                return err;
            E3Ent ent = layer.Children.Find(e => e.Name == strName);
            if (ent == null)
                return E3_ERR.E3_ERR_NOTFOUND;
            idEnt = ent.Id;
            return E3_ERR.noerr;
        }

        /// <summary>
        /// Deletes every entity of the layer. The model derives a parent's box from its children,
        /// so there is no parent information to update whichever bUpdateParentInfo says.
        /// </summary>
        public static E3_ERR E3_ClearLayerAllChild(E3_ID idLayer, bool bUpdateParentInfo)
        {
            E3Ent layer;
            E3_ERR err = FindLayer(idLayer, out layer);
            if (err != E3_ERR.noerr)
                return err;
            foreach (E3Ent ent in layer.Children.ToArray())
                ent.Delete();
            return E3_ERR.noerr;
        }

        /// <summary>Sets the text of the layer's first text entity of that name and rebuilds its box.</summary>
        public static E3_ERR E3_ChangeTextByName(E3_ID idLayer, string strName, string strText)
        {
            E3_ID idEnt = (E3_ID)0;
            E3_ERR err = E3_FindEntInLayerByName(idLayer, strName, ref idEnt);
            if (err != E3_ERR.noerr)
                return err;
            E3Ent ent = E3Ent.Find(idEnt);
            if (!ent.IsText)
                return E3_ERR.E3_ERR_ENTTYPE;
            if (strText == null)
                return E3_ERR.E3_ERR_PARAM;
            ent.Values["Text"] = strText;
            TextOutline(ent);
            return E3_ERR.noerr;
        }

        static E3_ERR FindLayer(E3_ID idLayer, out E3Ent layer)
        {
            layer = E3Ent.Find(idLayer);
            if (layer == null)
                return E3_ERR.E3_ERR_INVALID_ID;
            return layer.Type == JEntType.LAYER ? E3_ERR.noerr : E3_ERR.E3_ERR_ENTTYPE;
        }
    }

    public static partial class Ez3KernelPrime
    {
        /// <summary>Adds an empty layer at the end and makes it the current one.</summary>
        public static E3_ERR E3_AddLayer(E3_ID idEM, bool bUndo, string strUndo)
        {
            E3Doc doc = E3Doc.Find(idEM);
            if (doc == null)
                return E3_ERR.E3_ERR_INVALID_ID;
            doc.AddLayer();
            doc.CurLayerIndex = doc.Layers.Count - 1;
            return E3_ERR.noerr;
        }

        /// <summary>A deep copy (new ids, no parent) of an entity or a layer; 0 for an unknown id.</summary>
        public static E3_ID E3_CopyEntity(E3_ID idEnt)
        {
            E3Ent ent = E3Ent.Find(idEnt);
            return ent == null ? (E3_ID)0 : ent.Clone().Id;
        }

        /// <summary>
        /// Adds the given entity as a new last layer and makes it current: a layer as it is, any
        /// other entity as the one child of a new layer. It must belong to no parent yet.
        /// </summary>
        public static E3_ERR E3_AddLayer2(E3_ID idEM, E3_ID idLayer, bool bUndo, string strUndo)
        {
            E3Doc doc = E3Doc.Find(idEM);
            E3Ent ent = E3Ent.Find(idLayer);
            if (doc == null || ent == null)
                return E3_ERR.E3_ERR_INVALID_ID;
            if (ent.Parent != null || doc.Layers.Contains(ent))
                return E3_ERR.E3_ERR_PARAM;
            if (ent.Type == JEntType.LAYER)
                doc.Layers.Add(ent);
            else
                doc.AddLayer().AddChild(ent);
            doc.CurLayerIndex = doc.Layers.Count - 1;
            return E3_ERR.noerr;
        }

        /// <summary>Deletes a layer and its entities; the last layer always stays.</summary>
        public static E3_ERR E3_DeleteLayer(E3_ID idEM, int nLayerIndex, bool bUndo, string strUndo)
        {
            E3Doc doc = E3Doc.Find(idEM);
            if (doc == null)
                return E3_ERR.E3_ERR_INVALID_ID;
            if (nLayerIndex < 0 || nLayerIndex >= doc.Layers.Count || doc.Layers.Count == 1)
                return E3_ERR.E3_ERR_PARAM;
            doc.Layers[nLayerIndex].Delete();
            doc.Layers.RemoveAt(nLayerIndex);
            if (doc.CurLayerIndex > nLayerIndex || doc.CurLayerIndex == doc.Layers.Count)
                doc.CurLayerIndex--;
            return E3_ERR.noerr;
        }

        public static E3_ERR E3_GetLayerBaseParam(E3_ID idEM, int nLayerIndex, ref int nArrayFlag, ref int nArrayX, ref int nArrayY,
            ref double dArraySpacingX, ref double dArraySpacingY, ref double dDiameter, ref bool bEnableSplit, ref int nSplitType, ref double dSplitSize)
        {
            E3LayerParam p;
            E3_ERR err = LayerParam(idEM, nLayerIndex, out p);
            if (err != E3_ERR.noerr)
                return err;
            nArrayFlag = p.ArrayFlag; nArrayX = p.ArrayX; nArrayY = p.ArrayY;
            dArraySpacingX = p.ArraySpacingX; dArraySpacingY = p.ArraySpacingY; dDiameter = p.Diameter;
            bEnableSplit = p.EnableSplit; nSplitType = p.SplitType; dSplitSize = p.SplitSize;
            return E3_ERR.noerr;
        }

        public static E3_ERR E3_SetLayerBaseParam(E3_ID idEM, int nLayerIndex, int nArrayFlag, int nArrayX, int nArrayY,
            double dArraySpacingX, double dArraySpacingY, double dDiameter, bool bEnableSplit, int nSplitType, double dSplitSize, bool bUndo, string strUndo)
        {
            E3LayerParam p;
            E3_ERR err = LayerParam(idEM, nLayerIndex, out p);
            if (err != E3_ERR.noerr)
                return err;
            if (nArrayX < 1 || nArrayY < 1)
                return E3_ERR.E3_ERR_PARAM;
            p.ArrayFlag = nArrayFlag; p.ArrayX = nArrayX; p.ArrayY = nArrayY;
            p.ArraySpacingX = dArraySpacingX; p.ArraySpacingY = dArraySpacingY; p.Diameter = dDiameter;
            p.EnableSplit = bEnableSplit; p.SplitType = nSplitType; p.SplitSize = dSplitSize;
            return E3_ERR.noerr;
        }

        /// <summary>A layer's mark mode bits and base z.</summary>
        public static E3_ERR E3_GetLayerBaseParam2(E3_ID idEM, int nLayerIndex, ref int nMarkMode, ref double dz)
        {
            E3LayerParam p;
            E3_ERR err = LayerParam(idEM, nLayerIndex, out p);
            if (err != E3_ERR.noerr)
                return err;
            nMarkMode = p.MarkMode;
            dz = p.BaseZ;
            return E3_ERR.noerr;
        }

        public static E3_ERR E3_SetLayerBaseParam2(E3_ID idEM, int nLayerIndex, int nMarkMode, double dz, bool bUndo, string strUndo)
        {
            E3LayerParam p;
            E3_ERR err = LayerParam(idEM, nLayerIndex, out p);
            if (err != E3_ERR.noerr)
                return err;
            p.MarkMode = nMarkMode;
            p.BaseZ = dz;
            return E3_ERR.noerr;
        }

        static E3_ERR LayerParam(E3_ID idEM, int nLayerIndex, out E3LayerParam param)
        {
            param = null;
            E3Doc doc = E3Doc.Find(idEM);
            if (doc == null)
                return E3_ERR.E3_ERR_INVALID_ID;
            if (nLayerIndex < 0 || nLayerIndex >= doc.Layers.Count)
                return E3_ERR.E3_ERR_PARAM;
            param = doc.Layers[nLayerIndex].LayerParam;
            return E3_ERR.noerr;
        }

        // ---- guide lines
        /// <summary>Adds a guide line to the current layer.</summary>
        public static E3_ERR E3_CreateGuildLine(E3_ID idEM, bool bHori, double dPos)
        {
            E3Doc doc = E3Doc.Find(idEM);
            if (doc == null)
                return E3_ERR.E3_ERR_INVALID_ID;
            doc.CurLayer.LayerParam.GuideLines.Add(new GuideLine { bHori = bHori, dPos = dPos });
            return E3_ERR.noerr;
        }

        public static E3_ERR E3_GetLayerGuildLineCount(E3_ID idEM, E3_ID idLayer, ref int nCount)
        {
            List<GuideLine> lines;
            E3_ERR err = GuideLines(idEM, idLayer, NO_INDEX, out lines);
            if (err == E3_ERR.noerr)
                nCount = lines.Count;
            return err;
        }

        public static E3_ERR E3_GetLayerGuildLineParam(E3_ID idEM, E3_ID idLayer, int nIndex, ref bool bHori, ref double dPos)
        {
            List<GuideLine> lines;
            E3_ERR err = GuideLines(idEM, idLayer, nIndex, out lines);
            if (err != E3_ERR.noerr)
                return err;
            bHori = lines[nIndex].bHori;
            dPos = lines[nIndex].dPos;
            return E3_ERR.noerr;
        }

        public static E3_ERR E3_SetLayerGuildLineParam(E3_ID idEM, E3_ID idLayer, int nIndex, bool bHori, double dPos)
        {
            List<GuideLine> lines;
            E3_ERR err = GuideLines(idEM, idLayer, nIndex, out lines);
            if (err == E3_ERR.noerr)
                lines[nIndex] = new GuideLine { bHori = bHori, dPos = dPos };
            return err;
        }

        public static E3_ERR E3_DeleteGuideLine(E3_ID idEM, E3_ID idLayer, int nIndex)
        {
            List<GuideLine> lines;
            E3_ERR err = GuideLines(idEM, idLayer, nIndex, out lines);
            if (err == E3_ERR.noerr)
                lines.RemoveAt(nIndex);
            return err;
        }

        const int NO_INDEX = int.MinValue;

        /// <summary>The guide lines of a layer of the document; nIndex must be one of them (NO_INDEX: no index).</summary>
        static E3_ERR GuideLines(E3_ID idEM, E3_ID idLayer, int nIndex, out List<GuideLine> lines)
        {
            lines = null;
            E3Doc doc = E3Doc.Find(idEM);
            E3Ent layer = E3Ent.Find(idLayer);
            if (doc == null || layer == null || !doc.Layers.Contains(layer))
                return E3_ERR.E3_ERR_INVALID_ID;
            lines = layer.LayerParam.GuideLines;
            return nIndex != NO_INDEX && (nIndex < 0 || nIndex >= lines.Count) ? E3_ERR.E3_ERR_PARAM : E3_ERR.noerr;
        }
    }
}
