using System;
using System.IO;
using System.Collections.Generic;
using System.Xml.Serialization;

using CommonLib;
using NLog;
using Utf8StringWriter = WpfGameLib.IdLibrary.Utf8StringWriter;

namespace PlopLib
{
    /// <summary>
    /// The games of one scenario, as held in settings.xml (Atlantis) or upsettings.xml
    /// (Upheaval): the games in order, the game now current and the evacuation record.
    /// XmlSerializer persists TheListValue, CurIdxValue and IslandSizeValue.
    /// </summary>
    [Serializable()]
    public class AtlantisScenarioList
    {
        private List<AtlantisScenarioItem> mTheList;
        /// <summary>
        /// The setter keeps the given list by reference.
        /// </summary>
        public List<AtlantisScenarioItem> TheListValue
        {
            get { return mTheList; }
            set { mTheList = value; }
        }

        // The game now current; 0 is the first game. The game end moves it on, stopping at the last.
        private int mCurIdx;
        public int CurIdxValue
        {
            get { return mCurIdx; }
            set { mCurIdx = value; }
        }

        // The evacuation record of this scenario: the most people evacuated in one game.
        private int mIslandSize;
        public int IslandSizeValue
        {
            get { return mIslandSize; }
            set { mIslandSize = value; }
        }

        /// <summary>
        /// An out-of-range index gives null on get and is ignored on set.
        /// </summary>
        [XmlIgnore]
        public AtlantisScenarioItem this[int index]
        {
            get
            {
                if (index < 0 || index >= mTheList.Count)
                {
                    return null;
                }
                return mTheList[index];
            }
            set
            {
                if (index < 0 || index >= mTheList.Count)
                {
                    return;
                }
                mTheList[index] = value;
            }
        }

        /// <summary>
        /// The game at CurIdxValue, or null when the index is out of range. Not written to the
        /// file, which already holds it in TheListValue.
        /// </summary>
        [XmlIgnore]
        public AtlantisScenarioItem CurrentSetup
        {
            get { return this[mCurIdx]; }
        }

        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// XmlSerializer needs this constructor: no games, first game current, no record.
        /// </summary>
        public AtlantisScenarioList()
        {
            mTheList = new List<AtlantisScenarioItem>();
            Reset();
        }

        /// <summary>
        /// Back to the first game with no record; the games are kept. Only in memory.
        /// </summary>
        public void Reset()
        {
            mCurIdx     = 0;
            mIslandSize = 0;
        }

        /// <summary>
        /// Deep copy of aFrom. A null aFrom throws before anything changes.
        /// </summary>
        public void Set(AtlantisScenarioList aFrom)
        {
            List<AtlantisScenarioItem> list = new List<AtlantisScenarioItem>();
            foreach (AtlantisScenarioItem p in aFrom.mTheList)
            {
                list.Add(new AtlantisScenarioItem(p));
            }
            mTheList    = list;
            mCurIdx     = aFrom.mCurIdx;
            mIslandSize = aFrom.mIslandSize;
        }

        public int GetCount()
        {
            return mTheList.Count;
        }

        /// <summary>
        /// Called at a game's end, after the index has moved on to the next game. Raises the record
        /// when aEvacuated beats it, and returns the lines shown under "Next Game": the current
        /// game's number and title, its description and settings, then the record.
        /// </summary>
        public List<ResultLine> UpdateCurrentSetup(int aEvacuated)
        {
            List<ResultLine> lines = new List<ResultLine>();
            AtlantisScenarioItem setup = CurrentSetup;
            if (setup != null)
            {
                lines.Add(new ResultLine("Game " + setup.GameNumberValue + ": " + setup.TitleValue
                    , System.Drawing.Brushes.Black, ResultBox.CenterState.Center));
                lines.Add(new ResultLine(setup.LocSettingsValue.DescriptionValue
                    , System.Drawing.Brushes.Black, ResultBox.CenterState.Center));
                foreach (AtlantisLocSettingItem loc in setup.LocSettingsValue.TheListValue)
                {
                    lines.Add(new ResultLine(loc.ToDescString(), System.Drawing.Brushes.Black));
                }
                lines.Add(new ResultLine());
            }

            if (aEvacuated > mIslandSize)
            {
                mIslandSize = aEvacuated;
                lines.Add(new ResultLine("New record: " + mIslandSize + " evacuated"
                    , System.Drawing.Brushes.Green, ResultBox.CenterState.Center));
            }
            else
            {
                lines.Add(new ResultLine("Record: " + mIslandSize + " evacuated"
                    , System.Drawing.Brushes.DarkBlue, ResultBox.CenterState.Center));
            }
            return lines;
        }

        public string ToXML()
        {
            try
            {
                XmlSerializer xmldat = new XmlSerializer(typeof(AtlantisScenarioList));
                using (StringWriter sw = new Utf8StringWriter())
                {
                    xmldat.Serialize(sw, this);
                    return sw.ToString();
                }
            }
            catch (Exception ex)
            {
                logger.Error("ToXML: Exception '" + ex + "'");
                throw new Exception("ToXML", ex);
            }
        }

        /// <summary>
        /// A new list from xml, or null when xml is null or empty; malformed XML throws.
        /// </summary>
        public AtlantisScenarioList FromXML(string xml)
        {
            AtlantisScenarioList tmp = null;
            if (xml != null && xml.Length > 0)
            {
                try
                {
                    XmlSerializer xmldat = new XmlSerializer(typeof(AtlantisScenarioList));
                    tmp = (AtlantisScenarioList)xmldat.Deserialize(new StringReader(xml));
                }
                catch (Exception ex)
                {
                    logger.Error("FromXML: Got exception '" + ex + "'");
                    throw new Exception("FromXML", ex);
                }
            }
            return tmp;
        }

        /// <summary>
        /// Overwrites fileName; false on any failure.
        /// </summary>
        public bool WriteFile(string fileName)
        {
            try
            {
                File.WriteAllText(fileName, ToXML());
            }
            catch (Exception ex)
            {
                logger.Info("WriteFile: Got exception '" + ex + "'");
                return false;
            }
            return true;
        }

        /// <summary>
        /// On success everything is replaced by the file's contents. On any failure, an empty file
        /// included, false is returned and the list is unchanged.
        /// </summary>
        public bool ReadFile(string fileName)
        {
            try
            {
                StreamReader sr = new StreamReader(fileName);
                string s = sr.ReadToEnd();
                sr.Close();

                Set(FromXML(s));
            }
            catch (Exception ex)
            {
                logger.Info("ReadFile: Got exception '" + ex + "'");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reads fileName, resets it to the first game with no record, and writes it back. False
        /// with the reason in aErrMsg when it can't be read or written.
        /// </summary>
        public static bool ResetSettings(string aFileName, out string aErrMsg)
        {
            AtlantisScenarioList list = new AtlantisScenarioList();
            if (!list.ReadFile(aFileName))
            {
                aErrMsg = "Unable to read '" + aFileName + "' settings file.";
                return false;
            }

            list.Reset();
            if (!list.WriteFile(aFileName))
            {
                aErrMsg = "Unable to update '" + aFileName + "' file.";
                return false;
            }

            aErrMsg = null;
            return true;
        }
    }
}
