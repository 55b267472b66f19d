/*
 * Plain holder for one curve entity: a JGeomCurve geometry, a pen number, Z and A as floats, and
 * an entity index, each behind a get/set property. The geometry starts as a new JGeomCurve rather
 * than null, and the numbers start at 0.
 */
using JczMath.JGeom;

namespace LanveVio
{
    public class Ez3EntCurve 
    {
        private JGeomCurve m_geomCurve = new JGeomCurve();
        private int m_EntIndex = 0;
        public JGeomCurve GeomCurve
        {
            get { return m_geomCurve; }
            set { m_geomCurve = value; }
        }
        public int Pen
        {
            get { return m_nPen; }
            set { m_nPen = value; }
        }
        public float Z
        {
            get { return m_fZ; }
            set { m_fZ = value; }
        }
        public float A
        {
            get { return m_fA; }
            set { m_fA = value; }
        }
        private int m_nPen = 0;
        private float m_fZ = 0;
        private float m_fA = 0;
        public int EntIndex
        {
            get { return m_EntIndex; }
            set { m_EntIndex = value; }
        }
    }
}
