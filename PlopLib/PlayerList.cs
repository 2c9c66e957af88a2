using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace PlopLib
{
    /// <summary>
    /// The players of a game; CreatePlayers adds the human first, so [0] is the human. Saved inside
    /// WorkingValues, so XmlSerializer writes and reads TheListValue and CurIdxValue.
    /// </summary>
    [Serializable()]
    public class PlayerList
    {
        private List<PlayerItem> mTheList;
        /// <summary>
        /// The setter keeps the given list by reference.
        /// </summary>
        public List<PlayerItem> TheListValue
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
        /// An out-of-range index gives null on get and is ignored on set. Get returns the stored
        /// item itself, so changes to it change the list.
        /// </summary>
        [XmlIgnore]
        public PlayerItem this[int index]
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
        public PlayerList()
        {
            Reset();
        }

        /// <summary>
        /// Copies each item. A null aFrom throws NullReferenceException.
        /// </summary>
        public PlayerList(PlayerList aFrom)
        {
            mTheList = new List<PlayerItem>();
            foreach (PlayerItem p in aFrom.mTheList)
            {
                mTheList.Add(new PlayerItem(p));
            }
            mCurIdx = aFrom.mCurIdx;
        }

        public void Reset()
        {
            mTheList = new List<PlayerItem>();
            mCurIdx  = -1;
        }

        /// <summary>
        /// Stores a copy of item; use the indexer to reach the stored one.
        /// </summary>
        public void AddItem(PlayerItem item)
        {
            mTheList.Add(new PlayerItem(item));
        }

        public int GetCount()
        {
            return mTheList.Count;
        }
    }
}
