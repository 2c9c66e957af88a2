using System;
using System.IO;
using System.Collections.Generic;
using System.Xml.Serialization;

using NLog;
using static WpfGameLib.IdLibrary;

namespace PlopLib
{
    /// ##CLASS {"Type":"data", "TestCoverage":"Complete"}
    /// <summary>
    /// CommodityList is a collection of CommodityItems.
    /// </summary>
    [Serializable()]
    public class CommodityList
    {
        /// ##FIELDGROUP list
        /// ##MULTISTRUCT
        /// ##TESTVECTOR <index>=0..count and count>0
        ///              non-null to empty
        ///              null to not-empty
        ///              member add, exists, get, remove

        // The exposed collection of commodities. Use generic to keep order,
        // and so that this can be serialized / de-serialized.
        private List<CommodityItem>     mTheList;
        /// <summary>
        /// The setter keeps the given list by reference, unlike Set, which copies each item.
        /// XmlSerializer reads and writes the items through this property.
        /// </summary>
        public List<CommodityItem> TheListValue
        {
            get { return mTheList; }
            set { mTheList = value; }
        }

        // Accessor to the current index to return.
        private int                     mCurIdx;
        /// <summary>
        /// Never checked against the list size. -1 after Reset means no current item.
        /// GetCurrentItem is the only reader here, and it checks the bounds.
        /// </summary>
        public int CurIdxValue
        {
            get { return mCurIdx; }
            set { mCurIdx = value; }
        }

        // An array access method for the class.
        /// ##DIRECTIVE <bounds><(0..count) and != null><null>
        [XmlIgnore]
        public CommodityItem this[int index]
        {
            get
            {
                // An out-of-range index returns null instead of throwing, so callers must check
                // for null.
                if (index < 0 || index >= mTheList.Count)
                {
                    return null;
                }
                return mTheList[index];
            }
            set
            {
                // An out-of-range assignment is silently ignored. Unlike AddItem, an in-range one
                // stores the reference as given, not a copy.
                if (index < 0 || index >= mTheList.Count)
                {
                    return;
                }
                mTheList[index] = value;
            }
        }

        /// <summary>
        /// Private helper variables.
        /// </summary>
        public static string CLASS_NAME = typeof(CommodityList).ToString();
        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// XmlSerializer needs this constructor. Because of Reset, a deserialized list always has a
        /// list object, even if the XML has no items.
        /// </summary>
        public CommodityList()
        {
            Reset();
        }

        public CommodityList(List<CommodityItem> aTheList, int aCurIdx)
        {
            Set(aTheList, aCurIdx);
        }

        public CommodityList(CommodityList aItem)
        {
            Set(aItem);
        }

        public void Reset()
        {
            mTheList = new List<CommodityItem>();
            mCurIdx  = -1;
        }

        /// <summary>
        /// Copies each item, so changes to the caller's items do not reach this list. A null list
        /// or a null element throws.
        /// </summary>
        public void Set(List<CommodityItem> aTheList, int aCurIdx)
        {
            mTheList = new List<CommodityItem>();
            foreach (var p in aTheList)
            {
                 mTheList.Add(new CommodityItem(p));
            }
            mCurIdx = aCurIdx;
        }

        public void Set(CommodityList aFrom)
        {
            List<CommodityItem> fromList = aFrom.mTheList;
            mTheList = new List<CommodityItem>();
            foreach (var p in fromList)
            {
                 mTheList.Add(new CommodityItem(p));
            }
            mCurIdx = aFrom.mCurIdx;
        }

        /// <summary>
        /// Stores a copy, so changing item afterwards has no effect on the list. To change the
        /// stored item, use the reference from GetItem or GetName.
        /// </summary>
        public void AddItem(CommodityItem item)
        {
            mTheList.Add(new CommodityItem(item));
        }

        public int GetCount()
        {
            return mTheList.Count;
        }

        public CommodityItem GetItem(int idx)
        {
            if (idx < 0 || idx >= mTheList.Count)
            {
                return null;
            }
            return mTheList[idx];
        }

        /// <summary>
        /// Later items move down one index. CurIdx is not adjusted, so it may then refer to a
        /// different item or lie past the end.
        /// </summary>
        public bool RemoveAt(int aIdx)
        {
            if (aIdx < 0 || aIdx >= mTheList.Count)
            {
                return false;
            }
            mTheList.RemoveAt(aIdx);
            return true;
        }

        /// <summary>
        /// This non-generic enumerator yields object, which is enough for foreach. Adding or
        /// removing items during the loop makes the List enumerator throw
        /// InvalidOperationException.
        /// </summary>
        public System.Collections.IEnumerator GetEnumerator()
        {
            foreach (object p in mTheList)
            {
                yield return p;
            }
        }

        // Find the item with a matching Name.
        public int FindName(string aValue)
        {
            // Returns the index of the first exact, case-sensitive match, or -1. Later items with
            // the same name are never found.
            for (int x = 0; x < mTheList.Count; x++)
            {
                if (mTheList[x].NameValue == aValue)
                {
                    return x;
                }
            }
            return -1;
        }

        // Find the item with a matching Name.
        public CommodityItem GetName(string aValue)
        {
            // Returns the stored item itself, not a copy. PayCosts relies on this to change the
            // amount in place.
            foreach (CommodityItem p in mTheList)
            {
                if (p.NameValue == aValue)
                {
                    return p;
                }
            }
            return null;
        }

        // Find the item with a matching Amount.
        public int FindAmount(int aValue)
        {
            // First match only, or -1. Several commodities can share an amount.
            for (int x = 0; x < mTheList.Count; x++)
            {
                if (mTheList[x].AmountValue == aValue)
                {
                    return x;
                }
            }
            return -1;
        }

        // Find the item with a matching Amount.
        public CommodityItem GetAmount(int aValue)
        {
            foreach (CommodityItem p in mTheList)
            {
                if (p.AmountValue == aValue)
                {
                    return p;
                }
            }
            return null;
        }

        // Find the item with a matching Change.
        public int FindChange(int aValue)
        {
            // First match only, or -1.
            for (int x = 0; x < mTheList.Count; x++)
            {
                if (mTheList[x].ChangeValue == aValue)
                {
                    return x;
                }
            }
            return -1;
        }

        // Find the item with a matching Change.
        public CommodityItem GetChange(int aValue)
        {
            foreach (CommodityItem p in mTheList)
            {
                if (p.ChangeValue == aValue)
                {
                    return p;
                }
            }
            return null;
        }

        // Get the current item.
        /// ##DIRECTIVE <bounds><0..count><null>
        public CommodityItem GetCurrentItem()
        {
            if (mCurIdx < 0 || mCurIdx >= mTheList.Count)
            {
                return null;
            }
            return mTheList[mCurIdx];
        }

        /// <summary>
        /// Return a printable string representation of this object, without newlines, if aValue
        /// is null return "null" otherwise return aValue.ToString().
        /// </summary>
        public static string ToStringP(CommodityList aValue)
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
            // Shows only the item count, not the items. Use LogitDetailToString for their
            // contents.
            return "mTheList= " + ((mTheList == null) ? "null" : ("(Cnt=" + mTheList.Count + ")")) +
                   ", mCurIdx=" + mCurIdx;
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

        public string LogitDetailToString(LogLevel aLevel, string aIndent, string aHeader, LogDocDepth aDepth)
        {
            // An optimization, to avoid composing the string if it won't be logged.
            if (! WithinLoggerLevel(logger, aLevel))
            {
                return "";
            }

            // Each list depth passes a lower depth to its items: NoDetail stays NoDetail,
            // ObjectList goes to ObjectDetail (multi-line), and ObjectDetail goes to TermSubField
            // (one line each).
            var tr              = new System.Text.StringBuilder();

            // If it's depth 3, put everything on one line.
            if (aDepth == LogDocDepth.TermSubField)
            {
                // At TermSubField depth only the header is shown, and no items.
                tr.Append(aIndent + aHeader + " CommodityList. CurIdx=" + mCurIdx +
                          ", item count=" + mTheList.Count + ":");
                return tr.ToString();
            }

            // The leading blank line makes the block start on its own line after the logger's
            // prefix.
            tr.AppendLine();
            tr.AppendLine(aIndent + aHeader + " CommodityList. CurIdx=" + mCurIdx +
                          ", item count=" + mTheList.Count + " (" + aDepth + "):");
            for (int x = 0; x < mTheList.Count; x++)
            {
                string tmp;
                switch (aDepth)
                {
                    case LogDocDepth.NoDetail:
                        tmp = mTheList[x].LogitDetailToString(aLevel, aIndent + "    ",   "[" + x + "]:", aDepth);
                        break;

                    case LogDocDepth.ObjectList:
                        tmp = mTheList[x].LogitDetailToString(aLevel, aIndent + "    ",   "[" + x + "]:", LogDocDepth.ObjectDetail);
                        break;

                    case LogDocDepth.ObjectDetail:
                        tmp = mTheList[x].LogitDetailToString(aLevel, aIndent + "    ",   "[" + x + "]:", LogDocDepth.TermSubField);
                        break;

                    default:
                        tmp = "unknown";
                        break;
                }
                // Multi-line item text already ends in a newline, so at NoDetail and ObjectList
                // depth a blank line follows each item.
                tr.AppendLine(tmp);
            }

            tr.Append(aIndent + "    End of CommodityList");
            return tr.ToString();
        }

        /// <summary>
        /// Given that the current object is the object in question, return its XML representation.
        /// </summary>
        public string ToXML()
        {
            try
            {
                // Writes TheListValue and CurIdxValue. The indexer is left out by XmlIgnore.
                XmlSerializer serializer    = new XmlSerializer(typeof(CommodityList));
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
        public CommodityList FromXML(string xml)
        {
            CommodityList tr = null;
            // Null or empty input returns null without an exception. Malformed XML throws, wrapped
            // as "FromXML".
            if (xml != null && xml.Length > 0)
            {
                try
                {
                    XmlSerializer   serializer  = new XmlSerializer(typeof(CommodityList));
                    StringReader   sr           = new StringReader(xml);
                    tr                          = (CommodityList)serializer.Deserialize(sr);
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
            try
            {
                // If the file is empty, FromXML returns null, so Set throws and this method
                // returns false.
                StreamReader    stm         = new StreamReader(fileName);
                string          xml         = stm.ReadToEnd();
                stm.Close();
                CommodityList   inObj       = FromXML(xml);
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
            // The same file as CommodityItem.Tester uses, so the two tests overwrite each other's
            // output.
            string fileName = "testCommodity.xml";

            // Construct a list with three items using methods in this class.
            CommodityItem fi1;
            CommodityItem fi2;
            CommodityItem fi3;
            CommodityList    list2;
            CommodityList    list3;
            try
            {
                logger.Info("");
                list3   = new CommodityList(new List<CommodityItem>(), 2);
                fi1     = CommodityItem.BuildSample(1);
                list3.AddItem(fi1);
                logger.Info("Tester:2: 1 item list string=[" + list3.ToString() + "]");

                // list2 is a copy of list3, so the two items added next leave list3 with only
                // "aaa".
                list2   = new CommodityList(list3);
                fi2     = CommodityItem.BuildSample(2);
                list2.AddItem(fi2);
                fi3     = CommodityItem.BuildSample(3);
                list2.AddItem(fi3);
                list2.Logit(LogLevel.Info, "", "Tester:3: List2:", LogDocDepth.NoDetail);
            }
            catch (Exception ex)
            {
                logger.Error("Tester: Build list section got ex: " + ex);
                return false;
            }

            try
            {
                list2.Logit(LogLevel.Info, "", "Tester:4: created list:", LogDocDepth.NoDetail);
                // No sample item is named "unused", so finding one means the search is matching
                // wrongly.
                int idx = list2.FindName("unused");
                if (idx >= 0)
                {
                    logger.Info("Tester: FindName(unused) succeeded, returning false");
                    return false;
                }
                idx = list2.FindName(list2[0].NameValue);
                if (idx < 0)
                {
                    logger.Info("Tester:5: FindName(list2[0].NameValue) failed, returning false");
                    return false;
                }
                // list2 holds "aaa", "bbb", "ccc". FindName gives 0, so after removal list2 holds
                // "bbb" and "ccc".
                if (! list2.RemoveAt(idx))
                {
                    logger.Info("Tester:6: list2.RemoveAt(" + idx + ") failed, returning false");
                    return false;
                }
                list2.Logit(LogLevel.Info, "", "Tester: After remove, list2:", LogDocDepth.TermSubField);
            }
            catch (Exception ex)
            {
                logger.Error("Tester: Build list section got ex: " + ex);
                return false;
            }

            try
            {
                if (! list2.WriteFile(fileName))
                {
                    logger.Info("Tester:7: list2 WriteFile(" + fileName + ") failed, returning false");
                    return false;
                }
                // Reading into list3 replaces its single "aaa" with list2's two items, and its
                // CurIdx of 2 with list2's copied value of 2.
                if (! list3.ReadFile(fileName))
                {
                    logger.Info("Tester:8: ReadFile(" + fileName + ") failed, returning false");
                    return false;
                }
                list3.Logit(LogLevel.Info, "", "Tester:9: Read " + fileName + ":", LogDocDepth.NoDetail);
            }
            catch (Exception ex)
            {
                logger.Error("Tester: Read/Write list section got ex: " + ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Create simple sample data, to avoid log statements being truncated.
        /// </summary>
        public static CommodityList BuildSample(int aValue)
        {
            CommodityList tr;
            CommodityItem fi;
            // CurIdx 1 points at the middle of the three items added below.
            tr = new CommodityList(new List<CommodityItem>(), 1);
            if (aValue == 1 || aValue == 2 || aValue == 3)
            {
                // All three items are identical, so FindName and GetName always return the first
                // of them.
                fi = CommodityItem.BuildSample(aValue);
                tr.AddItem(fi);
                fi = CommodityItem.BuildSample(aValue);
                tr.AddItem(fi);
                fi = CommodityItem.BuildSample(aValue);
                tr.AddItem(fi);
            }
            else
            {
                fi = CommodityItem.BuildSample(-1);    // a.k.a. "unused"
                tr.AddItem(fi);
                fi = CommodityItem.BuildSample(-1);    // a.k.a. "unused"
                tr.AddItem(fi);
                fi = CommodityItem.BuildSample(-1);    // a.k.a. "unused"
                tr.AddItem(fi);
            }
            return tr;
        }

        /// <summary>
        /// Update every sample data item in the list, stopping at the first failure.
        /// </summary>
        public bool UpdateSample()
        {
            logger.Trace("UpdateSample:1:");
            // Stops at the first item that returns false.
            foreach (var item in mTheList)
            {
                if (! item.UpdateSample())
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Given with the current object is the caller, return a simple description of the caller.
        /// </summary>
        public string ToDescString()
        {
            var tr              = new System.Text.StringBuilder();
            foreach (var item in mTheList)
            {
                // Puts ", " before every item except the first, so amounts 10 and 3 give "10 Wood,
                // 3 Ore". An empty list gives "".
                if (tr.Length < 1)
                {
                    tr.Append(item.AmountValue +          " " + item.NameValue);
                }
                else
                {
                    tr.Append(", " + item.AmountValue + " " + item.NameValue);
                }
            }
            return tr.ToString();
        }

        /// <summary>
        /// Take aCost of the commod resource from our storage.
        /// </summary>
        public void PayCosts(string aCommod, int aCost)
        {
            // An unknown name is silently ignored. The amount is not checked, so it can go below
            // zero; call HaveEnough first. A negative aCost adds to the amount. ChangeValue is not
            // updated. For example, 10 Wood minus 4 leaves 6.
            CommodityItem       commod          = this.GetName(aCommod);
            if (commod != null)
            {
                commod.AmountValue -= aCost;
            }
        }

        /// <summary>
        /// Determine whether we have enough of a commod.
        /// </summary>
        public bool HaveEnough(string aCommod, int aCost)
        {
            CommodityItem       commod          = this.GetName(aCommod);
            if (commod != null)
            {
                // A zero or negative cost always counts as enough. Otherwise the amount must be at
                // least aCost: amount 5 is enough for cost 5 but not for cost 6.
                return  !(aCost > 0 && commod.AmountValue < aCost);
            }
            // An unknown commodity is never enough, even for a cost of zero.
            return false;
        }

    }
}
