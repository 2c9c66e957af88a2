/*
 * Keeps an ordered list of location setting items together with a current index, a description and
 * an island size, and handles lookup, logging, XML and files for the whole set. The list stores
 * its own copies: both Set overloads and AddItem copy each item, while the indexer, GetItem,
 * GetCurrentItem and the Get lookups return the stored instances themselves. Lookups scan in order
 * and report the first match, as an index (-1 when absent) or an item (null when absent). ToXML
 * and FromXML serialize the list and its three header values, and WriteFile and ReadFile wrap them
 * with file I/O that reports failure by a false return. BuildSample and Tester build fixed samples
 * to exercise these paths.
 */
using System;
using System.Text;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;

using CommonLib;
using NLog;
using LogDocDepth = WpfGameLib.IdLibrary.LogDocDepth;
using Utf8StringWriter = WpfGameLib.IdLibrary.Utf8StringWriter;

namespace PlopLib
{
	/// <summary>
	/// XmlSerializer writes the four public read/write properties below. The item list is stored as
	/// a sequence of item elements, each with the item's own properties.
	/// </summary>
	[Serializable()]
	public class AtlantisLocSettingList
	{
        /// <summary>
        /// Each Set and Reset replaces this with a fresh list. Setting TheListValue directly stores
        /// the caller's list without copying.
        /// </summary>
        private List<AtlantisLocSettingItem> mTheList;
        public List<AtlantisLocSettingItem> TheListValue {
            get { return mTheList; }
            set { mTheList = value; }
        }

        /// <summary>
        /// Nothing keeps this within the list's range. Reset stores -1, and GetCurrentItem treats
        /// any out-of-range value as "no current item".
        /// </summary>
        private int mCurIdx;
        public int CurIdxValue {
            get { return mCurIdx; }
            set { mCurIdx = value; }
        }

        private string mDescription;
        public string DescriptionValue {
            get { return mDescription; }
            set { mDescription = value; }
        }

        private int mIslandSize;
        public int IslandSizeValue {
            get { return mIslandSize; }
            set { mIslandSize = value; }
        }

        /// <summary>
        /// Unlike List, an out-of-range get returns null and an out-of-range set is silently
        /// ignored. Because index == Count counts as out of range, this setter cannot append.
        /// XmlIgnore keeps the indexer out of serialization.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public AtlantisLocSettingItem this[int index] {
            get {
                if (index < 0 || index >= mTheList.Count) { return null; }
                return mTheList[index];
            }
            set {
                if (index < 0 || index >= mTheList.Count) { return; }
                // Stores the caller's instance itself, not a copy, so later changes to it show up
                // in the list.
                mTheList[index] = value;
            }
        }

        

        public AtlantisLocSettingList()
        {
            Reset();
        }

        /// <summary>
        /// The list and its items are copied, so changes the caller later makes to aTheList or its
        /// items do not reach this object. A null aTheList throws inside Set.
        /// </summary>
        public AtlantisLocSettingList(List<AtlantisLocSettingItem> aTheList, int aCurIdx, string aDescription, int aIslandSize)
        {
            Set(aTheList, aCurIdx, aDescription, aIslandSize);
        }

        /// <summary>
        /// Deep copy: each item is copied through the item copy constructor, so the two lists share
        /// no item instances.
        /// </summary>
        public AtlantisLocSettingList(AtlantisLocSettingList aItem)
        {
            Set(aItem);
        }
        
	    
        /// <summary>
        /// Empty list, index -1, description "unused", island size -1.
        /// </summary>
        public void Reset()
        {
        	mTheList = new List<AtlantisLocSettingItem>();
            mCurIdx = -1;
            mDescription = "unused";
            mIslandSize = -1;
        }

        /// <summary>
        /// Builds a new list of item copies instead of keeping aTheList. A null entry in aTheList
        /// throws in the item copy constructor.
        /// </summary>
        public void Set(List<AtlantisLocSettingItem> aTheList, int aCurIdx, string aDescription, int aIslandSize)
        {
        	mTheList = new List<AtlantisLocSettingItem>();
            foreach (AtlantisLocSettingItem alsi in aTheList) {
            	mTheList.Add(new AtlantisLocSettingItem(alsi));
            }
            mCurIdx = aCurIdx;
            mDescription = aDescription;
            mIslandSize = aIslandSize;
        }

        public void Set(AtlantisLocSettingList aFrom)
        {
            // Copying from aFrom's private list works even when aFrom is this object, because the
            // old list is read through fromList before mTheList is replaced.
            List<AtlantisLocSettingItem> fromList = aFrom.mTheList;
        	mTheList = new List<AtlantisLocSettingItem>();
            foreach (AtlantisLocSettingItem alsi in fromList) {
            	mTheList.Add(new AtlantisLocSettingItem(alsi));
            }
            mCurIdx = aFrom.mCurIdx;
            mDescription = aFrom.mDescription;
            mIslandSize = aFrom.mIslandSize;
        }
        


        #region LIST


        /// <summary>
        /// Adds a copy, so later changes to item do not change the stored entry.
        /// </summary>
        public void AddItem(AtlantisLocSettingItem item)
        {
            AtlantisLocSettingItem alsi = new AtlantisLocSettingItem(item);
            mTheList.Add(alsi);
        }

        public int GetCount()
        {
            return mTheList.Count;
        }
        
        /// <summary>
        /// Same bounds rule as the indexer getter: null instead of an exception.
        /// </summary>
        public AtlantisLocSettingItem GetItem(int idx)
        {
            if (idx < 0 || idx >= mTheList.Count) {
                return null;
            }
            
            return mTheList[idx];
        }


        /// <summary>
        /// Returns false for an out-of-range index instead of throwing. Later items shift down by
        /// one, and CurIdxValue is not adjusted.
        /// </summary>
        public bool RemoveAt(int aIdx)
        {
            if(aIdx < 0 || aIdx >= mTheList.Count) {
                return false;
            }
            
            mTheList.RemoveAt(aIdx);
            return true;
        }


        /// <summary>
        /// Gives foreach over this object without implementing IEnumerable. Items come out typed as
        /// object, so callers must cast.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            foreach (object item in mTheList)
                yield return item;
        }


        /// <summary>
        /// The Find and Get methods that follow share one pattern: a linear scan that stops at the
        /// first match, returning its index (-1 if none) or the stored item (null if none). String
        /// fields are compared with ==, which is ordinal and case-sensitive.
        /// </summary>
        public int FindQuadrant(Utility.Quadrant aValue)
        {
            for(int i = 0; i < mTheList.Count; i++) {
                if (mTheList[i].QuadrantValue == aValue) { return i; }
            }
            
            return -1;
        }
        

        public AtlantisLocSettingItem GetQuadrant(Utility.Quadrant aValue)
        {
            foreach (AtlantisLocSettingItem alsi in mTheList) {
                if (alsi.QuadrantValue == aValue) { return alsi; }
            }
            
            return null;
        }


        public int FindIndustry(string aValue)
        {
            for(int i = 0; i < mTheList.Count; i++) {
                if (mTheList[i].IndustryValue == aValue) { return i; }
            }
            
            return -1;
        }
        

        public AtlantisLocSettingItem GetIndustry(string aValue)
        {
            foreach (AtlantisLocSettingItem alsi in mTheList) {
                if (alsi.IndustryValue == aValue) { return alsi; }
            }
            
            return null;
        }


        public int FindLevel(int aValue)
        {
            for(int i = 0; i < mTheList.Count; i++) {
                if (mTheList[i].LevelValue == aValue) { return i; }
            }
            
            return -1;
        }
        

        public AtlantisLocSettingItem GetLevel(int aValue)
        {
            foreach (AtlantisLocSettingItem alsi in mTheList) {
                if (alsi.LevelValue == aValue) { return alsi; }
            }
            
            return null;
        }


        public int FindTerrain(Terrain.TerrainType aValue)
        {
            for(int i = 0; i < mTheList.Count; i++) {
                if (mTheList[i].TerrainValue == aValue) { return i; }
            }
            
            return -1;
        }
        

        public AtlantisLocSettingItem GetTerrain(Terrain.TerrainType aValue)
        {
            foreach (AtlantisLocSettingItem alsi in mTheList) {
                if (alsi.TerrainValue == aValue) { return alsi; }
            }
            
            return null;
        }


        public int FindSubType(string aValue)
        {
            for(int i = 0; i < mTheList.Count; i++) {
                if (mTheList[i].SubTypeValue == aValue) { return i; }
            }
            
            return -1;
        }
        

        public AtlantisLocSettingItem GetSubType(string aValue)
        {
            foreach (AtlantisLocSettingItem alsi in mTheList) {
                if (alsi.SubTypeValue == aValue) { return alsi; }
            }
            
            return null;
        }


        /// <summary>
        /// Applies the same bounds test to mCurIdx, so the value -1 from Reset gives null.
        /// </summary>
        public AtlantisLocSettingItem GetCurrentItem()
        {
            if (mCurIdx < 0 || mCurIdx >= mTheList.Count) { return null; }
            
            return mTheList[mCurIdx];
        }
        
        #endregion LIST
        
        
		/// <summary>
		/// Null-safe wrapper: a null list gives the text "null".
		/// </summary>
		public static string ToStringP(AtlantisLocSettingList aValue)
		{
			if (aValue == null) { return "null"; }
			
			return aValue.ToString();
		}
        
        
        public override string ToString()
        {
            // Gives only the item count, not the items themselves, and prints "null" if the list
            // property was set to null.
            return "mTheList= " + (mTheList==null ? "null" : "(Cnt=" + mTheList.Count + ")")
                + ", mCurIdx=" + mCurIdx + ", mDescription='" + mDescription + "'"
                + ", mIslandSize=" + mIslandSize;
        }

        
        public void Logit(LogLevel aLevel, string aIndent, string aHeader, LogDocDepth aDepth)
        {
            string s = LogitDetailToString(aLevel, aIndent, aHeader, aDepth);
            logger.Log(aLevel, s);
        }

        public string LogitDetailToString(LogLevel aLevel, string aIndent, string aHeader, LogDocDepth aDepth)
        {
            // Returns an empty string, without building any text, when WithinLoggerLevel finds
            // aLevel off.
            if (!WpfGameLib.IdLibrary.WithinLoggerLevel(logger, aLevel)) { return ""; }
            
            StringBuilder sb = new StringBuilder();
        
            // SUMMARY_ONLY gives one line with the index and count and leaves out every item and
            // the description.
            if (aDepth == LogDocDepth.SUMMARY_ONLY) {
                sb.Append(aIndent + aHeader + " AtlantisLocSettingList. CurIdx=" + mCurIdx
                    + ", item count=" + mTheList.Count + ":"                );
                return sb.ToString();
            }
            
            sb.AppendLine();
            sb.AppendLine(aIndent + aHeader + " AtlantisLocSettingList. CurIdx=" + mCurIdx + ", item count="
                + mTheList.Count + " (" + aDepth + "):");

            // Each item is logged four spaces deeper with its index as header. The depth passed on
            // changes by case: INVALID is passed unchanged and SUMMARY_PLUS_LEVEL2 becomes
            // DETAILED, and both of these give each item's multi-line form. DETAILED becomes
            // SUMMARY_ONLY and gives one line per item. Any other depth prints "unknown" for each
            // item.
            for (int i = 0; i < mTheList.Count; i++)
            {
                string s;
                switch (aDepth) {
                    case LogDocDepth.INVALID:
                        s = mTheList[i].LogitDetailToString(aLevel, aIndent + "    ", "["+i+"]:", aDepth);
                        break;
                    case LogDocDepth.SUMMARY_PLUS_LEVEL2:
                        s = mTheList[i].LogitDetailToString(aLevel, aIndent + "    ", "["+i+"]:", LogDocDepth.DETAILED);
                        break;
                    case LogDocDepth.DETAILED:
                        s = mTheList[i].LogitDetailToString(aLevel, aIndent + "    ", "["+i+"]:", LogDocDepth.SUMMARY_ONLY);
                        break;
                    default:
                        s = "unknown";
                        break;
                }

                sb.AppendLine(s);
            }
            
            sb.AppendLine(aIndent + "        mDescription='" + mDescription
                + "', mIslandSize=" + mIslandSize);

            sb.Append(aIndent + "    End of AtlantisLocSettingList");

            return sb.ToString();
        }

        
        /// <summary>
        /// Serializes the header values and every item. Failures are logged at Error and rethrown
        /// wrapped with the message "ToXML".
        /// </summary>
        public string ToXML()
        {
            try {
                XmlSerializer xmldat = new XmlSerializer(typeof(AtlantisLocSettingList));
                using (StringWriter sw = new Utf8StringWriter()) {
                    xmldat.Serialize(sw, this);
                    return sw.ToString();
                }
            }
            catch (Exception ex) {
                logger.Error("ToXML: Exception '" + ex + "'");
                throw new Exception("ToXML", ex);
            }
        }

        /// <summary>
        /// Returns a new list and leaves this one unchanged. Null or empty input returns null, and
        /// a parse failure is logged and rethrown wrapped as "FromXML".
        /// </summary>
        public AtlantisLocSettingList FromXML(string xml)
        {
            AtlantisLocSettingList tmp = null;
            if (xml!=null && xml.Length>0)
            {
                try {
                    XmlSerializer xmldat = new XmlSerializer(typeof(AtlantisLocSettingList));
                    tmp = (AtlantisLocSettingList)xmldat.Deserialize(new StringReader(xml));
                }
                catch (Exception ex) {
                    logger.Error("FromXML: Got exception '" + ex + "'");
                    throw new Exception("FromXML", ex);
                }
            }
            
            return tmp;
        }

        
        /// <summary>
        /// Replaces an existing file. Any exception, including one wrapped by ToXML, is logged at
        /// Info and returns false.
        /// </summary>
        public bool WriteFile(string fileName)
        {
            try {
                File.WriteAllText(fileName, ToXML());
            } catch (Exception ex) {
                logger.Info("WriteFile: Got exception '" + ex + "'");
                return false;
            }
            
            return true;
        }


        /// <summary>
        /// Loads the whole file into this object through Set, so the items are copied again from
        /// the deserialized list. An empty file gives a null from FromXML, Set throws on it, and
        /// the catch turns that into false, as it does for a missing file or bad XML.
        /// </summary>
        public bool ReadFile(string fileName)
        {
            try {
                StreamReader sr = new StreamReader(fileName);
                string s = sr.ReadToEnd();
                sr.Close();
                
                AtlantisLocSettingList item = FromXML(s);
                Set(item);
            } catch (Exception ex) {
                logger.Info("ReadFile: Got exception '" + ex + "'");
                return false;
            }
            
            return true;
        }


        public static bool Tester()
        {
            // Same relative file name as AtlantisLocSettingItem.Tester, so running both overwrites
            // the one file.
            string fileName = "testAtlantisLocSetting.xml";

            AtlantisLocSettingItem fi1, fi2, fi3;
            AtlantisLocSettingList fl1, fl2;
            try {
                logger.Info("");
                fl1 = new AtlantisLocSettingList(new List<AtlantisLocSettingItem>(), 2, "bbb", 2);
                fi2 = AtlantisLocSettingItem.BuildSample(1);
                fl1.AddItem(fi2);
                
                logger.Info("Tester:2: 1 item list string=[" + fl1.ToString() + "]");
                // fl2 starts as a deep copy of fl1's header and single item. The two AddItem calls
                // below grow only fl2, leaving it with three items in quadrant order NORTHEAST,
                // SOUTHEAST, SOUTHWEST.
                fl2 = new AtlantisLocSettingList(fl1);
                fi3 = AtlantisLocSettingItem.BuildSample(2);
                fl2.AddItem(fi3);

                fi1 = AtlantisLocSettingItem.BuildSample(3);
                fl2.AddItem(fi1);
                
                fl2.Logit(LogLevel.Info, "", "Tester:3: List2:", LogDocDepth.INVALID);
            } catch (Exception ex) {
                logger.Error("Tester: Build list section got ex: " + ex);
                return false;
            }
            
            try {
                fl2.Logit(LogLevel.Info, "", "Tester:4: created list:", LogDocDepth.INVALID);
                
                int idx = fl2.FindQuadrant(Utility.Quadrant.NORTHEAST);
                if (idx >= 0) {
                    logger.Info("Tester: FindQuadrant(unused) succeeded, returning false");
                    return false;
                }
                
                idx = fl2.FindQuadrant(fl2[0].QuadrantValue);
                if (idx < 0) {
                    logger.Info("Tester:5: FindQuadrant(list2[0].QuadrantValue) failed, returning false");
                    return false;
                }
                
                // Removal runs only after the index came back non-negative from FindQuadrant.
                if (!fl2.RemoveAt(idx)) {
                    logger.Info("Tester:6: list2.RemoveAt(" + idx + ") failed, returning false");
                    return false;
                }
                fl2.Logit(LogLevel.Info, "", "Tester: After remove, list2:", LogDocDepth.SUMMARY_ONLY);
            } catch (Exception ex) {
                logger.Error("Tester: Build list section got ex: " + ex);
                return false;
            }
            
            try {
                if (!fl2.WriteFile(fileName)) {
                    logger.Info("Tester:7: list2 WriteFile(" + fileName + ") failed, returning false");
                    return false;
                }
                
                // Reading into fl1 replaces its original one-item content, and its header values
                // too, with whatever fl2 wrote.
                if (!fl1.ReadFile(fileName)) {
                    logger.Info("Tester:8: ReadFile(" + fileName + ") failed, returning false");
                    return false;
                }
                fl1.Logit(LogLevel.Info, "", "Tester:9: Read " + fileName + ":", LogDocDepth.INVALID);
            } catch (Exception ex) {
                logger.Error("Tester: Read/Write list section got ex: " + ex);
                return false;
            }

            return true;
        }


        /// <summary>
        /// Header is CurIdx 1, description "aaa", island size 1. For aValue 1 to 3 the list gets
        /// three equal but separate copies of that item sample. Any other value gives three default
        /// items, because item BuildSample(-1) returns a Reset item.
        /// </summary>
        public static AtlantisLocSettingList BuildSample(int aValue)
        {
            AtlantisLocSettingItem fi;
            AtlantisLocSettingList answer = new AtlantisLocSettingList(new List<AtlantisLocSettingItem>()
                , 1, "aaa", 1);
            if (aValue == 1 || aValue == 2 || aValue == 3)
            {
                fi = AtlantisLocSettingItem.BuildSample(aValue);
                answer.AddItem(fi);
                fi = AtlantisLocSettingItem.BuildSample(aValue);
                answer.AddItem(fi);
                fi = AtlantisLocSettingItem.BuildSample(aValue);
                answer.AddItem(fi);
            }
            else
            {
                fi = AtlantisLocSettingItem.BuildSample(-1);
                answer.AddItem(fi);
                fi = AtlantisLocSettingItem.BuildSample(-1);
                answer.AddItem(fi);
                fi = AtlantisLocSettingItem.BuildSample(-1);
                answer.AddItem(fi);
            }
            
            return answer;
        }


        public bool UpdateSample()
        {
            logger.Trace("UpdateSample:1:");
            // The item version always returns true, so this loop sets every item's quadrant to
            // EAST and returns true. The early false only applies if the item version can fail.
            foreach (AtlantisLocSettingItem fi in mTheList) {
                if (!fi.UpdateSample()) {
                    return false;
                }
            }
            
            return true;
        }


        /// <summary>
        /// True as soon as Industry.IsSubYard accepts any item's industry name. An empty list gives
        /// false.
        /// </summary>
        public bool HasSubYard()
        {
            foreach (AtlantisLocSettingItem fi in mTheList) {
                if (Industry.IsSubYard(fi.IndustryValue)) {
                    return true;
                }
            }
            
            return false;
        }

        
        /// <summary>
        /// Same scan as HasSubYard, but using Industry.IsAirYard.
        /// </summary>
        public bool HasAirYard()
        {
            foreach (AtlantisLocSettingItem fi in mTheList) {
                if (Industry.IsAirYard(fi.IndustryValue)) {
                    return true;
                }
            }
            
            return false;
        }


        /// <summary>
        /// An item matches only when industry, quadrant and level all match. Industry is compared
        /// with ordinal ==. The first match's index is returned, or -1.
        /// </summary>
        public int FindIndustryQuad(string aIndustry, Utility.Quadrant aQuadrant, int aLevel)
        {
            for(int i = 0; i < mTheList.Count; i++) {
                AtlantisLocSettingItem loc = mTheList[i];
                if (loc.IndustryValue == aIndustry && loc.QuadrantValue == aQuadrant
                    && loc.LevelValue == aLevel) {
                    return i;
                }
            }
            
            return -1;
        }
        
	
		/// <summary>
		/// Public, static and writable. It holds the namespace-qualified name of this type.
		/// </summary>
		public static string CLASS_NAME = typeof(AtlantisLocSettingList).ToString();
		/// <summary>
		/// NLog logger named after this class. Its configured level decides whether Logit output
		/// and the Info-level failure messages from WriteFile and ReadFile appear.
		/// </summary>
		private static Logger logger = LogManager.GetCurrentClassLogger();

		}
}
