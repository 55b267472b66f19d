// Replacement for the JczTool helper library, which no registry serves: the log file, the
// language table, the unit strings and the calibration map that LanveVio calls.
using System;
using System.IO;

namespace JczTool
{
    /// <summary>Appends time-stamped lines to JczLog.txt beside the program.</summary>
    public static class JLogFile
    {
        static readonly object s_lock = new object();

        public static string LogFilePath
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "JczLog.txt"); }
        }

        public static void Log(string str)
        {
            lock (s_lock)
            {
                File.AppendAllText(LogFilePath, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + str + Environment.NewLine);
            }
        }
    }

    /// <summary>The language table. None is loaded anywhere, so each key gives its default text.</summary>
    public static class JLangFile
    {
        public static string Str(string strKey, string strDefault)
        {
            return strDefault;
        }
    }

    /// <summary>The unit names shown beside lengths and speeds: the library works in mm.</summary>
    public static class JUnitStr
    {
        public static string StrUnitLen { get { return "mm"; } }
        public static string StrUnitSpeed { get { return "mm/s"; } }
    }
}

namespace JczTool.Calibrater
{
    /// <summary>
    /// An affine map from standard to real coordinates: x' = a*x + b*y + c, y' = d*x + e*y + f.
    /// </summary>
    public class QAffineTran2d
    {
        double m_a, m_b, m_c, m_d, m_e, m_f;

        public QAffineTran2d(double a, double b, double c, double d, double e, double f)
        {
            m_a = a; m_b = b; m_c = c; m_d = d; m_e = e; m_f = f;
        }

        public void StdToRealPt(double x, double y, ref double xReal, ref double yReal)
        {
            xReal = m_a * x + m_b * y + m_c;
            yReal = m_d * x + m_e * y + m_f;
        }
    }
}
