/*
 * Holds a node index, a pick flag and three entity ids, each starting at zero.
 */
using static JczEz3Base.Ez3Kernel;

namespace LanveVio
{
    public class LorroviaNodePosParam
    {
        public int m_nNodeIndex;
        public E3_ID m_pEntity = (E3_ID)0ul;
        public E3_ID m_pSectChain = (E3_ID)0ul;
        public E3_ID m_pSect = (E3_ID)0ul;
        public bool m_bPick;
    }
}
