using System;

namespace PlopLib
{
    /// <summary>
    /// What it costs to build one industry at one level: one row of IndCost.xml. The key is the
    /// industry type ("f", "ship1_1", ...), the sub type ("." or a yard's vessel, e.g. "sail") and
    /// the level being built.
    /// </summary>
    [Serializable()]
    public class IndCostItem
    {
        private string mIndType;
        public string IndTypeValue
        {
            get { return mIndType; }
            set { mIndType = value; }
        }

        private string mSubType;
        public string SubTypeValue
        {
            get { return mSubType; }
            set { mSubType = value; }
        }

        private int mLevel;
        public int LevelValue
        {
            get { return mLevel; }
            set { mLevel = value; }
        }

        private int mWoodCost;
        public int WoodCostValue
        {
            get { return mWoodCost; }
            set { mWoodCost = value; }
        }

        private int mOreCost;
        public int OreCostValue
        {
            get { return mOreCost; }
            set { mOreCost = value; }
        }

        private int mFoodCost;
        public int FoodCostValue
        {
            get { return mFoodCost; }
            set { mFoodCost = value; }
        }

        // Labour needed: checked against the player's Pop, never paid (a village gets 50 off).
        private int mPopCost;
        public int PopCostValue
        {
            get { return mPopCost; }
            set { mPopCost = value; }
        }

        /// <summary>
        /// XmlSerializer needs this constructor; every value starts unset.
        /// </summary>
        public IndCostItem()
        {
            mIndType  = "unused";
            mSubType  = ".";
            mLevel    = -1;
        }
    }
}
