/*
 * Holds one location setting (command, quadrant, industry name, sub-type, level, terrain and
 * setting kind) and turns it into log text, XML and files. Values come in through the
 * constructors, Set or the public properties. Reset supplies the defaults for the parameterless
 * constructor, which XmlSerializer also calls before it fills in the elements it reads. ToXML and
 * FromXML carry the XML round trip, and WriteFile and ReadFile wrap them with file I/O, reporting
 * failure by a false return instead of an exception. BuildSample and Tester use fixed sample
 * values to exercise copying, logging and the file round trip.
 */
using System;
using System.Text;
using System.IO;
using System.Xml.Serialization;

using NLog;
using LogDocDepth = WpfGameLib.IdLibrary.LogDocDepth;
using Utf8StringWriter = WpfGameLib.IdLibrary.Utf8StringWriter;
using CommonLib;

namespace PlopLib
{
	/// <summary>
	/// XmlSerializer writes and reads only the public read/write properties below, so the
	/// m-prefixed fields reach XML through them alone. Renaming a property renames its XML element,
	/// and files written under the old name would no longer fill it.
	/// </summary>
	[Serializable]
   public class AtlantisLocSettingItem
   {
        /// <summary>
        /// Auto-property with no backing m-field. Reset and the XML defaults put ADD here.
        /// </summary>
        public CommandType Command {get; set; }

        /// <summary>
        /// Reset and every missing XML element leave this at CENTER.
        /// </summary>
        private Utility.Quadrant mQuadrant;
        public Utility.Quadrant QuadrantValue {
            get { return mQuadrant; }
            set { mQuadrant = value; }
        }

        private string mIndustry;
        public string IndustryValue {
            get { return mIndustry; }
            set { mIndustry = value; }
        }

        private string mSubType;
        public string SubTypeValue {
            get { return mSubType; }
            set { mSubType = value; }
        }

        /// <summary>
        /// Reset stores -1 here, and Set accepts any int without range checks.
        /// </summary>
        private int mLevel;
        public int LevelValue {
            get { return mLevel; }
            set { mLevel = value; }
        }

        private Terrain.TerrainType mTerrain;
        public Terrain.TerrainType TerrainValue {
            get { return mTerrain; }
            set { mTerrain = value; }
        }

        public SettingType Setting { get; set; }
        
        /// <summary>
        /// XmlSerializer stores these by member name rather than by number, so renaming a member
        /// changes how saved files read back.
        /// </summary>
        public enum CommandType
        {
            ADD = 0,
            DELETE,
            UPGRADE,
        }
        
        /// <summary>
        /// Only TECH changes behaviour in this class: ToDescString then treats IndustryValue as a
        /// tech name. INDUSTRY and OTHER both take the industry path.
        /// </summary>
        public enum SettingType
        {
            INDUSTRY = 0,
            TECH,
            OTHER,
        }
        
        
		/// <summary>
		/// Instance constructor creating a prototype item: Not All Zeros.
		/// </summary>
	   public AtlantisLocSettingItem()
	   {
            // Defaults come from Reset rather than field initialisers, so a later Reset call
            // restores exactly this starting state.
            Reset();
        }

		public AtlantisLocSettingItem(CommandType aCommand, Utility.Quadrant aQuadrant, string aIndustry
        	, string aSubType, int aLevel, Terrain.TerrainType aTerrain, SettingType aSetting)
		{
            Set(aCommand, aQuadrant, aIndustry, aSubType, aLevel, aTerrain, aSetting);
        }

        /// <summary>
        /// Copy constructor. The copy shares only the immutable strings, so changing the new item's
        /// quadrant (as Tester does) leaves aItem as it was. A null aItem throws inside Set.
        /// </summary>
        public AtlantisLocSettingItem(AtlantisLocSettingItem aItem)
        {
            Set(aItem);
        }
        
	    
        /// <summary>
        /// Defaults: ADD, CENTER, "unused", level -1, DESERT, sub-type "." and OTHER.
        /// </summary>
        public void Reset()
        {
            Command = CommandType.ADD;
            mQuadrant = Utility.Quadrant.CENTER;
            mIndustry = "unused";
            mLevel = -1;
            mTerrain = Terrain.TerrainType.DESERT;
            mSubType = ".";
			Setting = SettingType.OTHER;
        }

        /// <summary>
        /// Stores every argument as given, including null strings and out-of-range levels.
        /// </summary>
        public void Set(CommandType aCommand, Utility.Quadrant aQuadrant, string aIndustry, string aSubType
            , int aLevel, Terrain.TerrainType aTerrain, SettingType aSetting)
        {
            Command = aCommand;
            mQuadrant = aQuadrant;
            mIndustry = aIndustry;
            mSubType = aSubType;
            mLevel = aLevel;
            mTerrain = aTerrain;
			Setting = aSetting;
        }


        /// <summary>
        /// Reads aFrom's private fields directly. This is also how ReadFile loads a deserialized
        /// item into the current instance.
        /// </summary>
        public void Set(AtlantisLocSettingItem aFrom)
        {
            Command = aFrom.Command;
            mQuadrant = aFrom.mQuadrant;
            mIndustry = aFrom.mIndustry;
            mLevel = aFrom.mLevel;
            mTerrain = aFrom.mTerrain;
            mSubType = aFrom.mSubType;
			Setting = aFrom.Setting;
        }
        
        
		/// <summary>
		/// Null-safe wrapper: a null item gives the text "null" instead of throwing.
		/// </summary>
		public static string ToStringP(AtlantisLocSettingItem aValue)
		{
			if (aValue == null) { return "null"; }
			
			return aValue.ToString();
		}
        
        
        /// <summary>
        /// One-line summary of command, quadrant, industry, level, terrain and setting. The
        /// sub-type appears only in the multi-line form of LogitDetailToString.
        /// </summary>
        public override string ToString()
        {
            return "Cmd=" + Command + ", mQuadrant='" + mQuadrant + "', mIndustry='" + mIndustry
                + "', mLevel=" + mLevel + ", mTerrain='" + mTerrain + "', Setting=" + Setting;
        }

        
        public void Logit(LogLevel aLevel, string aIndent, string aHeader, LogDocDepth aDepth)
        {
            // The text is built before the log call. If LogitDetailToString finds the level off,
            // it returns an empty string, and that is what gets passed to the logger.
            string s = LogitDetailToString(aLevel, aIndent, aHeader, aDepth);
            logger.Log(aLevel, s);
        }

        public string LogitDetailToString(LogLevel aLevel, string aIndent, string aHeader, LogDocDepth aDepth)
        {
            // Checks the level first so no text is built for a level the logger would not write.
            if (!WpfGameLib.IdLibrary.WithinLoggerLevel(logger, aLevel)) { return ""; }
            
            StringBuilder sb = new StringBuilder();
        
            // SUMMARY_ONLY gives one line, the header followed by ToString. Every other depth,
            // INVALID included, falls through to the multi-line form.
            if (aDepth == LogDocDepth.SUMMARY_ONLY) {
                sb.Append(aIndent + aHeader + " " + ToString());
                return sb.ToString();
            }
            
            sb.AppendLine(aIndent + aHeader + " AtlantisLocSettingItem (" + aDepth + "):");
            // Labels the quadrant as mDirection and the sub-type as mTbd. Anything that searches
            // logs for these labels depends on this wording.
            sb.AppendLine(aIndent + "    Cmd=" + Command + ", mDirection='" + mQuadrant + "', mIndustry='" + mIndustry + "', mLevel=" + mLevel);
            sb.AppendLine(aIndent + "    mTerrain='" + mTerrain + "', mTbd=" + mSubType);
            sb.AppendLine(aIndent + "    End of AtlantisLocSettingItem");
            
            return sb.ToString();
        }

        
        /// <summary>
        /// Serializes the public properties into a string. Any failure is logged at Error and
        /// rethrown as a new Exception whose message is "ToXML" and whose inner exception is the
        /// original.
        /// </summary>
        public string ToXML()
        {
            try {
                XmlSerializer xmldat = new XmlSerializer(typeof(AtlantisLocSettingItem));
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
        /// Does not change this instance: it returns a new item built from the XML. A null or empty
        /// string returns null without parsing. A parse error is logged and rethrown wrapped as
        /// "FromXML". Elements missing from the XML keep the Reset defaults, because the serializer
        /// builds the object with the parameterless constructor.
        /// </summary>
        public AtlantisLocSettingItem FromXML(string xml)
        {
            AtlantisLocSettingItem tmp = null;
            if (xml!=null && xml.Length>0)
            {
                try {
                    XmlSerializer xmldat = new XmlSerializer(typeof(AtlantisLocSettingItem));
                    tmp = (AtlantisLocSettingItem)xmldat.Deserialize(new StringReader(xml));
                }
                catch (Exception ex) {
                    logger.Error("FromXML: Got exception '" + ex + "'");
                    throw new Exception("FromXML", ex);
                }
            }
            
            return tmp;
        }

        
        /// <summary>
        /// File.WriteAllText replaces an existing file. Exceptions from ToXML or from writing are
        /// logged at Info, not Error, and become a false return.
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
        /// Reads the whole file, deserializes it, then copies the result into this instance through
        /// Set. An empty file makes FromXML return null, and Set then throws on it. That exception,
        /// like a missing file or bad XML, is caught and returns false.
        /// </summary>
        public bool ReadFile(string fileName)
        {
            try {
                StreamReader sr = new StreamReader(fileName);
                string s = sr.ReadToEnd();
                sr.Close();
                
                AtlantisLocSettingItem item = FromXML(s);
                Set(item);
            } catch (Exception ex) {
                logger.Info("ReadFile: Got exception '" + ex + "'");
                return false;
            }
            
            return true;
        }


        /// <summary>
        /// Each stage has its own catch that logs at Error and returns false. Passing means every
        /// stage finished without an exception and the file round trip reported success.
        /// </summary>
        public static bool Tester()
        {
            // Relative name, so the file lands in the working directory.
            // AtlantisLocSettingList.Tester writes to the same name.
            string fileName = "testAtlantisLocSetting.xml";
            logger.Info("");
            logger.Info("Tester:1:");

            AtlantisLocSettingItem fi1, fi2, fi3;            
            try {
                fi1 = new AtlantisLocSettingItem();
                fi2 = BuildSample(1);
                fi3 = new AtlantisLocSettingItem(fi2);
                fi3.QuadrantValue = Utility.Quadrant.NORTH;
            } catch (Exception ex) {
                logger.Error("Tester: Constructor test got ex: " + ex);
                return false;
            }
            
            try {
                logger.Info("Tester: ToStringP(fi2)=[" + ToStringP(fi2) + "]");
                logger.Info("");
                // INVALID is not SUMMARY_ONLY, so fi2 is logged in the multi-line form.
                fi2.Logit(LogLevel.Info, "", "Tester: Logit without indent:", LogDocDepth.INVALID);
                fi3.Logit(LogLevel.Info, "   ", "Tester: Logit with indent:", LogDocDepth.SUMMARY_ONLY);
            } catch (Exception ex) {
                logger.Error("Tester: Logit test got ex: " + ex);
                return false;
            }
            
            try {
                logger.Info("");
                if (!fi2.WriteFile(fileName)) {
                    logger.Info("Tester: WriteFile(" + fileName + ") failed, returning false");
                    return false;
                }
                
                // fi1 began with Reset defaults. After a successful read it holds fi2's sample-1
                // values.
                if (!fi1.ReadFile(fileName)) {
                    logger.Info("Tester: Read " + fileName + " failed, returning false");
                    return false;
                }
                fi1.Logit(LogLevel.Info, "", "Tester: Read " + fileName + ":", LogDocDepth.INVALID);
            } catch (Exception ex) {
                logger.Error("Tester: Read/Write test got ex: " + ex);
                return false;
            }

            logger.Info("Tester: tests completed successfully");
            return true;
        }


        /// <summary>
        /// Each value 1, 2 or 3 gives its own quadrant, matching three-letter industry and sub-type
        /// strings, level equal to aValue, and terrain, always with ADD and OTHER. For example, 2
        /// gives SOUTHEAST, "bbb", level 2, DEEP_WATER. Any other value gives a Reset default item.
        /// </summary>
        public static AtlantisLocSettingItem BuildSample(int aValue)
        {
            logger.Info("BuildSample: aValue='" + aValue + "'");
        	
        	AtlantisLocSettingItem answer;
            CommandType cmd = CommandType.ADD;
            Utility.Quadrant quad;
            string ind;
            int lvl;
            Terrain.TerrainType terr;
            string subType;
            SettingType sett = SettingType.OTHER;

            if (aValue == 1)
            {
                quad = Utility.Quadrant.NORTHEAST;
                ind = "aaa";
                lvl = 1;
                terr = Terrain.TerrainType.CLEAR;
                subType = "aaa";
                answer = new AtlantisLocSettingItem(cmd, quad, ind, subType, lvl, terr, sett);
            }
            else if (aValue == 2)
            {
                quad = Utility.Quadrant.SOUTHEAST;
                ind = "bbb";
                lvl = 2;
                terr = Terrain.TerrainType.DEEP_WATER;
                subType = "bbb";
                answer = new AtlantisLocSettingItem(cmd, quad, ind, subType, lvl, terr, sett);
            }
            else if (aValue == 3)
            {
                quad = Utility.Quadrant.SOUTHWEST;
                ind = "ccc";
                lvl = 3;
                terr = Terrain.TerrainType.MOUNTAIN;
                subType = "ccc";
                answer = new AtlantisLocSettingItem(cmd, quad, ind, subType, lvl, terr, sett);
            }
            else
            {
                answer = new AtlantisLocSettingItem();
            }
            
            return answer;
        }


        /// <summary>
        /// Sets only the quadrant to EAST and always returns true.
        /// </summary>
        public bool UpdateSample()
        {
            logger.Info("UpdateSample:1: mQuadrant = EAST");
            mQuadrant = Utility.Quadrant.EAST;

            return true;
        }
        
        /// <summary>
        /// With TECH the industry string goes to TechItem.TechToString alone. Every other setting
        /// passes industry, sub-type and level to Industry.IndustryToString.
        /// </summary>
        public string ToDescString()
        {
			string description;
			if (Setting == SettingType.TECH) {
				description = TechItem.TechToString(mIndustry);
			}
			else {
	            description = Industry.IndustryToString(mIndustry, mSubType, mLevel);
			}

            return description;
        }
	
		/// <summary>
		/// Public, static and writable. It holds the namespace-qualified type name that
		/// Type.ToString returns.
		/// </summary>
		public static string CLASS_NAME = typeof(AtlantisLocSettingItem).ToString();
		/// <summary>
		/// GetCurrentClassLogger names this logger after the class, so NLog rules for this class
		/// control what Logit and the error paths write.
		/// </summary>
		private static Logger logger = LogManager.GetCurrentClassLogger();

		}
}
