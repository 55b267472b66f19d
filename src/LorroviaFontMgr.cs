/*
 * Caches the font records the kernel returns, counts them by kind, and maps between a position
 * within one kind and an index into that cached array. Initial must run first, because it fills
 * the array and resets the five counters that the count properties report. Kinds are numbered 0 to
 * 4 in the order TTF, JSF, DMF, BCF, SHX, and the lookups return -1 when nothing matches.
 */
using JczEz3Base;

namespace LanveVio
{
    public class LorroviaFontMgr
    {
        private Ez3FontRecord[] m_arrayFonts;
        private int m_nTTF;
        private int m_nJSF;
        private int m_nDMF;
        private int m_nBCF;
        private int m_nSHX;

        public int FontCount
        {
            get
            {
                if (m_arrayFonts == null)
                {
                    return 0;
                }
                return m_arrayFonts.Length;
            }
        }
        public int TTFCount
	    {
		    get {return m_nTTF;}
	    }
	    public int JSFCount
	    {
		    get {return m_nJSF;}
	    }
	    public int DMFCount
	    {
		    get {return m_nDMF;}
	    }
	    public int BCFCount
	    {
		    get{return m_nBCF;}
	    }
	    public int SHXCount
	    {
		    get{return m_nSHX;}
	    }
	    /// <summary>
	    /// Returns the length of the whole array, the same as FontCount, not the TTF tally.
	    /// </summary>
	    public int GetCountTTF
	    {
		    get
		    {
			    if(m_arrayFonts == null)
				    return 0;
			    return m_arrayFonts.Length;
		    }
	    }
	
	    /// <summary>
	    /// Negative ids, such as the -1 the lookups return for no match, yield null instead of
	    /// indexing.
	    /// </summary>
	    public Ez3FontRecord GetFont(int id)
	    {
		    if(id < 0)
			    return null;
		    return m_arrayFonts[id];
	    }

	    public void Initial()
	    {
		    m_arrayFonts = Ez3Kernel.E3_GetAllFontRecord();
		    m_nTTF = 0; m_nJSF = 0; m_nDMF = 0; m_nBCF = 0; m_nSHX = 0;
		    if(m_arrayFonts == null)
			    return;
		    // Each record is counted at most once, under the first kind it matches in this order,
		    // so a record flagged as several kinds adds only to the earliest counter.
		    foreach( Ez3FontRecord font in m_arrayFonts)
		    {
                if (font.IsTTF)
                    m_nTTF++;
                else if (font.IsJSF)
                    m_nJSF ++;
                else if (font.IsDMF)
                    m_nDMF ++;
                else if (font.IsBCF)
                    m_nBCF ++;
                else if (font.IsSHX)
                    m_nSHX ++;
            }
	    }
	    /// <summary>
	    /// A type outside 0 to 4 matches nothing and yields -1.
	    /// </summary>
	    public int GetFirstFontId(int nFontType)
	    {
		    for(int i = 0; i < m_arrayFonts.Length; i++)
		    {
			    Ez3FontRecord font = m_arrayFonts[i];
			    if(nFontType == 0 && font.IsTTF)
				    return i;
			    if(nFontType == 1 && font.IsJSF)
				    return i;
			
			    if(nFontType == 2 && font.IsDMF)
				    return i;
			
			    if(nFontType == 3 && font.IsBCF)
				    return i;
			
			    if(nFontType == 4 && font.IsSHX)
				    return i;
		    }
		    return -1;
	    }

	    /// <summary>
	    /// The index is zero-based within the kind; with records TTF, SHX, TTF, calling (0, 1)
	    /// skips the first TTF (nCount becomes 1) and returns 2.
	    /// </summary>
	    public int GetFontId(int nFontType,int index)
	    {
		    int nCount = 0;
		    for(int i = 0; i < m_arrayFonts.Length; i++)
		    {
			    Ez3FontRecord font = m_arrayFonts[i];
			    if(nFontType == 0 && font.IsTTF)
			    {
				    if(index == nCount)
					    return i;
				    nCount++;
			    }
			    else if(nFontType == 1 && font.IsJSF)
			    {
				    if(index == nCount)
					    return i;
				    nCount++;
			    }
			    else if(nFontType == 2 && font.IsDMF)
			    {
				    if(index == nCount)
					    return i;
				    nCount++;
			    }
			    else if(nFontType == 3 && font.IsBCF)
			    {
				    if(index == nCount)
					    return i;
				    nCount++;
			    }
			    else if(nFontType == 4 && font.IsSHX)
			    {
				    if(index == nCount)
					    return i;
				    nCount++;
			    }
		    }
		    return -1;
	    }

	    /// <summary>
	    /// The comparison is exact and case-sensitive, and with duplicate names the lowest index
	    /// wins.
	    /// </summary>
	    public int FindFont(string strFontName)
	    {
		    for(int i = 0; i< m_arrayFonts.Length; i++)
		    {
			    if(m_arrayFonts[i].FontName == strFontName)
				    return i;
		    }
		    return -1;
	    }

    }
}
