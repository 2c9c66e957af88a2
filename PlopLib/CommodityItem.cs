using System;
using System.IO;
using System.Xml.Serialization;

using NLog;
using static WpfGameLib.IdLibrary;

namespace PlopLib
{
    /// ##CLASS {"Type":"data", "TestCoverage":"Complete"}
    /// <summary>
    /// CommodityItem is one item in the list of commodities.
    /// </summary>
    [Serializable()]
    public class CommodityItem
    {
        /// <summary>
        /// Matched by exact, case-sensitive equality in ToAmtString and ToExplanation, so a stored
        /// name must use this exact spelling to get the amount-only format.
        /// </summary>
        public const string COMMOD_POP          = "Pop";
        public const string COMMOD_RAW_FOOD     = "Raw Food";
        public const string COMMOD_WOOD         = "Wood";
        public const string COMMOD_ORE          = "Ore";
        public const string COMMOD_YARD         = "Repl Yard";

        /// <summary>
        /// Member variables and accessors.
        /// </summary>
        private string mName;
        public string NameValue
        {
            get { return mName; }
            set { mName = value; }
        }

        // The total amount of this commodity.
        private int mAmount;
        public int AmountValue
        {
            get { return mAmount; }
            set { mAmount = value; }
        }

        // This is the amount of this commodity that was changed during this turn.
        private int mChange;
        public int ChangeValue
        {
            get { return mChange; }
            set { mChange = value; }
        }

        /// <summary>
        /// Private helper variables.
        /// </summary>
        public static string CLASS_NAME = typeof(CommodityItem).ToString();
        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// XmlSerializer needs this public parameterless constructor, so every deserialized item
        /// starts from the Reset values before its properties are filled in.
        /// </summary>
        public CommodityItem()
        {
            Reset();
        }

        public CommodityItem(string aName, int aAmount, int aChange)
        {
            Set(aName, aAmount, aChange);
        }

        /// <summary>
        /// Copies the three values, so later changes to aItem do not show up here. A null aItem
        /// throws NullReferenceException.
        /// </summary>
        public CommodityItem(CommodityItem aItem)
        {
            Set(aItem);
        }

        /// <summary>
        /// "unused" with -1 and -1 marks an item that was never set. BuildSample returns the same
        /// values for an unknown sample number.
        /// </summary>
        public void Reset()
        {
            mName       = "unused";
            mAmount     = -1;
            mChange     = -1;
        }

        public void Set(string aName, int aAmount, int aChange)
        {
            mName       = aName;
            mAmount     = aAmount;
            mChange     = aChange;
        }

        /// <summary>
        /// A null aFrom throws on the first read, before any field is assigned. ReadFile depends on
        /// this to return false when the file held no XML.
        /// </summary>
        public void Set(CommodityItem aFrom)
        {
            mName       = aFrom.mName;
            mAmount     = aFrom.mAmount;
            mChange     = aFrom.mChange;
        }

        /// <summary>
        /// Return a printable string representation of this object, without newlines.
        /// </summary>
        public static string ToStringP(CommodityItem aValue)
        {
            if (aValue == null)
            {
                return "null";
            }
            else
            {
                return aValue.ToString();
            }
        }

        /// <summary>
        /// Return a printable string representation of this object, without newlines.
        /// </summary>
        public override string ToString()
        {
            string tmp;
            // Only a positive change gets a "+". Zero and negative values print as they are, so
            // Wood with amount 10 gives "Wood=10 (+5)", "Wood=10 (0)" or "Wood=10 (-3)".
            if (mChange > 0)                     { tmp = "+" + mChange; }
            else                                { tmp =       "" + mChange; }
            return mName + "=" + mAmount + " (" + tmp + ")";
        }

        /// <summary>
        /// Return a string that's just the amount followed by the change/delta in parens.
        /// </summary>
        public string ToAmtString()
        {
            string tmp;
            // Unlike ToString, a zero change is left out here: 10 with change 0 gives "10", and 10
            // with change -2 gives "10 (-2)".
            if (mChange > 0)                    { tmp = " (+" + mChange + ")"; }
            else if (mChange < 0)               { tmp = " (" + mChange + ")"; }
            else                                { tmp = ""; }

            // Yard and Pop always show only the amount, whatever their change is.
            if (mName == COMMOD_YARD || mName == COMMOD_POP)
            {
                return mAmount.ToString();
            }
            else
            {
                return mAmount + tmp;
            }
        }

        /// <summary>
        /// Log the contents of this object at the passed level.
        /// aIndent is the fixed level of indenting (4 spaces) for this object
        /// aHeader is the string to output before this object.
        /// Output is only output for certain levels of aDepth.
        /// </summary>
        public void Logit(LogLevel aLevel, string aIndent, string aHeader, LogDocDepth aDepth)
        {
            string tmp = LogitDetailToString(aLevel, aIndent, aHeader, aDepth);
            logger.Log(aLevel, tmp);
        }

        /// <summary>
        /// Returns an empty string when aLevel is filtered out, so callers that add this to their
        /// own output get nothing for this item.
        /// </summary>
        public string LogitDetailToString(LogLevel aLevel, string aIndent, string aHeader, LogDocDepth aDepth)
        {
            // An optimization, to avoid composing the string if it won't be logged.
            if (! WithinLoggerLevel(logger, aLevel))
            {
                return "";
            }

            var tr              = new System.Text.StringBuilder();

            // If it's depth 3, put everything on one line.
            if (aDepth == LogDocDepth.TermSubField)
            {
                // No trailing newline in this case. The multi-line form below ends in a newline,
                // and CommodityList relies on that when it puts items together.
                tr.Append(aIndent + aHeader + " " + ToString());
                return tr.ToString();
            }

            // Every depth other than TermSubField produces this same block. The depth only appears
            // in the header.
            tr.AppendLine(aIndent + aHeader + " CommodityItem (" + aDepth + "):");
            tr.AppendLine(aIndent + "    mName='" + mName + "', mAmount=" + mAmount + ", mChange=" + mChange);

            tr.AppendLine(aIndent + "    End of CommodityItem");
            return tr.ToString();
        }

        /// <summary>
        /// Given that the current object is the object in question, return its XML representation.
        /// </summary>
        public string ToXML()
        {
            // XmlSerializer writes only the public read/write properties (NameValue, AmountValue,
            // ChangeValue). Static members such as CLASS_NAME are left out. Any failure is logged
            // and rethrown wrapped as "ToXML".
            try
            {
                XmlSerializer serializer    = new XmlSerializer(typeof(CommodityItem));
                StringWriter writer         = new Utf8StringWriter();
                serializer.Serialize(writer, this);
                String tr                   = writer.ToString();
                writer.Close();
                return tr;
            }
            catch (Exception ex)
            {
                logger.Error("ToXML: Exception '" + ex + "'");
                throw new Exception("ToXML", ex);
            }
        }

        /// <summary>
        /// Given the passed string, which is an XML representation of the given
        /// type of object, build the corresponding object and return it.
        /// </summary>
        public CommodityItem FromXML(string xml)
        {
            // Does not change this object; it returns a new one. Null or empty input returns null
            // without an exception. Malformed XML throws, wrapped as "FromXML".
            CommodityItem    tr = null;
            if (xml != null && xml.Length > 0)
            {
                try
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(CommodityItem));
                    StringReader   sr   = new StringReader(xml);
                    tr                  = (CommodityItem)serializer.Deserialize(sr);
                    sr.Close();
                }
                catch (Exception ex)
                {
                    logger.Error("FromXML: Got exception '" + ex + "'");
                    throw new Exception("FromXML", ex);
                }
            }

            return tr;
        }

        /// <summary>
        /// Given the ToXML representation of this object, write it to the passed filename.
        /// </summary>
        public bool WriteFile(string fileName)
        {
            // Overwrites fileName if it exists. Errors are logged at Info and reported as false,
            // not thrown.
            try
            {
                File.WriteAllText(fileName, ToXML());
                return true;
            }
            catch (Exception ex)
            {
                logger.Info("WriteFile: Got exception '" + ex + "'");
            }
            return false;
        }

        /// <summary>
        /// Read the given filename, replacing the current object with it's contents if successful.
        /// </summary>
        public bool ReadFile(string fileName)
        {
            // If the file is empty, FromXML returns null, so Set throws and this method returns
            // false. All exceptions end here as false.
            try
            {
                StreamReader stm        = new StreamReader(fileName);
                string      xml         = stm.ReadToEnd();
                stm.Close();
                CommodityItem  inObj     = FromXML(xml);
                Set(inObj);
                return true;
            }
            catch (Exception ex)
            {
                logger.Info("ReadFile: Got exception '" + ex + "'");
            }
            return false;
        }

        /// <summary>
        /// Test Read/Write and logging methods.
        /// </summary>
        public static bool Tester()
        {
            // The same relative file name as CommodityList.Tester, so running both overwrites one
            // file in the current directory.
            string fileName     = "testCommodity.xml";

            logger.Info("");

            logger.Info("Tester:1:");
            CommodityItem fi1;
            CommodityItem fi2;
            CommodityItem fi3;
            try
            {
                fi1             = new CommodityItem();
                fi2             = BuildSample(1);
                // fi3 is a copy, so renaming it leaves fi2 as "aaa".
                fi3             = new CommodityItem(fi2);
                fi3.NameValue   = "bbb";
            }
            catch (Exception ex)
            {
                logger.Error("Tester: Constructor test got ex: " + ex);
                return false;
            }

            try
            {
                logger.Info("Tester: ToStringP(fi2)=[" + ToStringP(fi2) + "]");
                logger.Info("");
                fi2.Logit(LogLevel.Info,       "",  "Tester: Logit without indent:", LogDocDepth.NoDetail);
                fi3.Logit(LogLevel.Info,   "   ",  "Tester: Logit with indent:", LogDocDepth.TermSubField);
            }
            catch (Exception ex)
            {
                logger.Error("Tester: Logit test got ex: " + ex);
                return false;
            }

            try
            {
                logger.Info("");
                if (! fi2.WriteFile(fileName))
                {
                    logger.Info("Tester: WriteFile(" + fileName + ") failed, returning false");
                    return false;
                }
                // fi1 starts from the Reset values, so the log below shows whether the read
                // actually replaced them with fi2's "aaa", 1, 1.
                if (! fi1.ReadFile(fileName))
                {
                    logger.Info("Tester: Read " + fileName + " failed, returning false");
                    return false;
                }
                fi1.Logit(LogLevel.Info, "", "Tester: Read " + fileName + ":", LogDocDepth.NoDetail);
            }
            catch (Exception ex)
            {
                logger.Error("Tester: Read/Write test got ex: " + ex);
                return false;
            }

            logger.Info("Tester: tests completed successfully");
            return true;
        }

        /// <summary>
        /// Create simple sample data, to avoid log statements being truncated.
        /// </summary>
        public static CommodityItem BuildSample(int aValue)
        {
            logger.Info("BuildSample: aValue='" + aValue + "'");
            CommodityItem tr;
            // Samples 1 to 3 give names "aaa", "bbb" and "ccc", with amount and change both equal
            // to the sample number. Any other value gives the Reset values.
            if (aValue == 1)
            {
                string  name    = "aaa";
                int     amount  = 1;
                int     change  = 1;
                tr = new CommodityItem(name, amount, change);
            }
            else if (aValue == 2)
            {
                string  name    = "bbb";
                int     amount  = 2;
                int     change  = 2;
                tr = new CommodityItem(name, amount, change);
            }
            else if (aValue == 3)
            {
                string  name    = "ccc";
                int     amount  = 3;
                int     change  = 3;
                tr = new CommodityItem(name, amount, change);
            }
            else
            {
                tr = new CommodityItem("unused", -1, -1);
            }
            return tr;
        }

        /// <summary>
        /// Update the sample data item, setting its name to "bbb".
        /// fi2 = BuildSample(2);
        /// fi2.UpdateSample();
        /// </summary>
        public bool UpdateSample()
        {
            // Always returns true. CommodityList.UpdateSample stops only on false.
            logger.Info("UpdateSample:1: mName = bbb");
            mName = "bbb";
            return true;
        }

        /// <summary>
        /// Given with the current object is the caller, return a simple description of the caller.
        /// </summary>
        public string ToExplanation()
        {
            // Yard and Pop leave out the change. Others give, for example, "Wood: 10 available, 2
            // produced". A negative change prints as "-3 produced".
            if (mName == COMMOD_YARD || mName == COMMOD_POP)
            {
                return mName + ": " + mAmount + " available";
            }
            else
            {
                return mName + ": " + mAmount + " available, " + mChange + " produced";
            }
        }

    }
}
