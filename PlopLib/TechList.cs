using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace PlopLib
{
    /// <summary>
    /// The techs the player holds. Saved inside WorkingValues, so XmlSerializer writes and reads
    /// TheListValue and CurIdxValue.
    /// </summary>
    [Serializable()]
    public class TechList
    {
        private List<TechItem> mTheList;
        /// <summary>
        /// The setter keeps the given list by reference.
        /// </summary>
        public List<TechItem> TheListValue
        {
            get { return mTheList; }
            set { mTheList = value; }
        }

        // -1 after Reset means no current item.
        private int mCurIdx;
        public int CurIdxValue
        {
            get { return mCurIdx; }
            set { mCurIdx = value; }
        }

        /// <summary>
        /// An out-of-range index gives null on get and is ignored on set.
        /// </summary>
        [XmlIgnore]
        public TechItem this[int index]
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
        /// XmlSerializer needs this constructor.
        /// </summary>
        public TechList()
        {
            Reset();
        }

        /// <summary>
        /// Copies each item. A null aFrom throws NullReferenceException.
        /// </summary>
        public TechList(TechList aFrom)
        {
            mTheList = new List<TechItem>();
            foreach (TechItem p in aFrom.mTheList)
            {
                mTheList.Add(new TechItem(p));
            }
            mCurIdx = aFrom.mCurIdx;
        }

        public void Reset()
        {
            mTheList = new List<TechItem>();
            mCurIdx  = -1;
        }

        /// <summary>
        /// Stores a copy of item.
        /// </summary>
        public void AddItem(TechItem item)
        {
            mTheList.Add(new TechItem(item));
        }

        // Index of the first item with that exact name, or -1.
        public int FindName(string aValue)
        {
            for (int x = 0; x < mTheList.Count; x++)
            {
                if (mTheList[x].NameValue == aValue)
                {
                    return x;
                }
            }
            return -1;
        }

        // The stored item with that exact name, or null.
        public TechItem GetName(string aValue)
        {
            int idx = FindName(aValue);
            return (idx < 0) ? null : mTheList[idx];
        }
    }
}
