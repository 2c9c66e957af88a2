using System;
using System.IO;
using System.Collections.Generic;
using System.Xml.Serialization;

using NLog;

namespace PlopLib
{
    /// <summary>
    /// The build cost table, read from IndCost.xml at start. XmlSerializer reads TheListValue.
    /// </summary>
    [Serializable()]
    public class IndCostList
    {
        private List<IndCostItem> mTheList;
        public List<IndCostItem> TheListValue
        {
            get { return mTheList; }
            set { mTheList = value; }
        }

        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// XmlSerializer needs this constructor.
        /// </summary>
        public IndCostList()
        {
            Reset();
        }

        public void Reset()
        {
            mTheList = new List<IndCostItem>();
        }

        /// <summary>
        /// The first row whose industry, sub type and level all match exactly, or null.
        /// </summary>
        public IndCostItem GetCombo(string aIndType, string aSubType, int aLevel)
        {
            foreach (IndCostItem p in mTheList)
            {
                if (p.IndTypeValue == aIndType && p.SubTypeValue == aSubType && p.LevelValue == aLevel)
                {
                    return p;
                }
            }
            return null;
        }

        /// <summary>
        /// A new list from xml, or null when xml is null or empty; malformed XML throws.
        /// </summary>
        public IndCostList FromXML(string xml)
        {
            IndCostList tmp = null;
            if (xml != null && xml.Length > 0)
            {
                try
                {
                    XmlSerializer xmldat = new XmlSerializer(typeof(IndCostList));
                    tmp = (IndCostList)xmldat.Deserialize(new StringReader(xml));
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
        /// On success the rows are those of the file. On any failure, an empty file included,
        /// false is returned and the list is unchanged.
        /// </summary>
        public bool ReadFile(string fileName)
        {
            try
            {
                StreamReader sr = new StreamReader(fileName);
                string s = sr.ReadToEnd();
                sr.Close();

                IndCostList item = FromXML(s);
                mTheList = item.mTheList;
            }
            catch (Exception ex)
            {
                logger.Info("ReadFile: Got exception '" + ex + "'");
                return false;
            }
            return true;
        }
    }
}
