using System;

namespace PlopLib
{
    /// <summary>
    /// One technology the player holds, by its abbreviation ("techsteam", "techsub", ...). Saved
    /// inside WorkingValues through TechList.
    /// </summary>
    [Serializable()]
    public class TechItem
    {
        // The abbreviation, e.g. "techsub". TechList finds techs by it.
        private string mName;
        public string NameValue
        {
            get { return mName; }
            set { mName = value; }
        }

        // Where the tech came from: "super" for a god's bequest.
        private string mSource;
        public string SourceValue
        {
            get { return mSource; }
            set { mSource = value; }
        }

        // What the tech is worth in research; a bequest is valued at 2000.
        private int mCost;
        public int CostValue
        {
            get { return mCost; }
            set { mCost = value; }
        }

        /// <summary>
        /// XmlSerializer needs this constructor.
        /// </summary>
        public TechItem()
        {
            Reset();
        }

        public TechItem(string aName, string aSource, int aCost)
        {
            mName   = aName;
            mSource = aSource;
            mCost   = aCost;
        }

        /// <summary>
        /// A null aItem throws NullReferenceException.
        /// </summary>
        public TechItem(TechItem aItem)
        {
            mName   = aItem.mName;
            mSource = aItem.mSource;
            mCost   = aItem.mCost;
        }

        public void Reset()
        {
            mName   = "unused";
            mSource = "unused";
            mCost   = -1;
        }

        /// <summary>
        /// The printable name of a tech abbreviation; an unknown one is returned as it is.
        /// </summary>
        public static string TechToString(string aTech)
        {
            switch (aTech)
            {
                case "techsub":
                    return "Submarines";
                case "techair":
                    return "Airships";
                case "techzapper":
                    return "Zappers";
                case "techsteam":
                    return "Steam Ships";
                default:
                    return aTech;
            }
        }
    }
}
