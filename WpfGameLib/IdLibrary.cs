using System.IO;
using System.Text;
using NLog;

namespace WpfGameLib
{
    /// <summary>
    /// Shared logging helpers. Nothing here names a WPF type.
    /// </summary>
    public static class IdLibrary
    {
        /// <summary>
        /// How much a Logit call writes. NoDetail is first, so the literal 0 is NoDetail.
        /// </summary>
        public enum LogDocDepth
        {
            NoDetail,
            ObjectList,
            ObjectDetail,
            TermSubField,
            NORMAL,
            REDUCED,
            MINIMUM,
            VERYMINIMUM,
            SHORT,
            INVALID,
            SUMMARY_ONLY,
            SUMMARY_PLUS_LEVEL2,
            DETAILED
        }

        /// <summary>
        /// True when aLogger writes messages of aLevel.
        /// </summary>
        public static bool WithinLoggerLevel(Logger aLogger, LogLevel aLevel)
        {
            return aLogger.IsEnabled(aLevel);
        }

        /// <summary>
        /// A StringWriter that reports UTF-8, so XmlSerializer writes encoding="utf-8" in the
        /// declaration, matching the UTF-8 files written.
        /// </summary>
        public class Utf8StringWriter : StringWriter
        {
            public override Encoding Encoding
            {
                get { return Encoding.UTF8; }
            }
        }
    }
}
