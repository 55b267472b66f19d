/*
 * Holds an entity-list record whose name is a fixed 200-byte buffer for by-value marshalling. Hide
 * and pick helpers read and set the low two status bits, and the other accessors convert fields to
 * kernel types.
 */
using static JczEz3Base.Ez3Kernel;
using JczMath;
using System;
using System.Runtime.InteropServices;

namespace LanveVio
{
    public struct LorroviaEntListInfo
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 200)]
        public byte[] name;
        public uint type, status;
        public double dMinx, dMiny, dMaxx, dMaxy, z, a;
        public int penNo;
        public ulong idEnt;

        public String Name()
        {
            // The bytes are read as UTF-16, so the buffer holds 100 characters, and any text after
            // the first null is dropped.
            String sName = System.Text.Encoding.Unicode.GetString(name);
            int tpos = sName.IndexOf('\0');
            return tpos < 0 ? sName : sName.Substring(0, tpos);
        }

        public bool IsPick()
        {
            // The bit with value 2 is the pick flag, so a status of 3 gives true.
            return 0 == (status & 2) ? false : true;
        }

        public void Pick(bool b)
        {
            if (b)
                status |= 2;
            else
                status &= 0xFFFD;
        }

        public bool IsHide()
        {
            // The bit with value 1 is the hide flag.
            return 1 != (status & 1) ? false : true;
        }

        public void Hide(bool b)
        {
            if (b)
                status |= 1;
            else
                status &= 0xFFFE;
        }

        public uint GetEntType()
        {
            return type;
        }

        public E3_ID GetEntId()
        {
            return (E3_ID)idEnt;
        }

        public Box2df GetBox()
        {
            // The double bounds are narrowed to float here.
            return new Box2df { A = new Pt2df((float)dMinx, (float)dMiny), B = new Pt2df((float)dMaxx, (float)dMaxy) };
        }
    }
}
