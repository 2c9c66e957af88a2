using System;

namespace PlopLib
{
    /// <summary>
    /// One game of a scenario: the island GameBoard.CreateBoard builds (LocSettingsValue: its
    /// island size and what stands on it), how many random level-1 industries it scatters, and
    /// the number and title shown under "Next Game".
    /// </summary>
    [Serializable()]
    public class AtlantisScenarioItem
    {
        // What CreateBoard puts on the island. IslandSizeValue is the island's width in squares,
        // DescriptionValue says what the game is about.
        private AtlantisLocSettingList mLocSettings;
        public AtlantisLocSettingList LocSettingsValue
        {
            get { return mLocSettings; }
            set { mLocSettings = value; }
        }

        // The game's number, 1 for the first game.
        private int mGameNumber;
        public int GameNumberValue
        {
            get { return mGameNumber; }
            set { mGameNumber = value; }
        }

        // Count of random level-1 industries CreateBoard scatters on the island (0 in the sandbox).
        private int mRandomIndustries;
        public int RandomIndustriesValue
        {
            get { return mRandomIndustries; }
            set { mRandomIndustries = value; }
        }

        private string mTitle;
        public string TitleValue
        {
            get { return mTitle; }
            set { mTitle = value; }
        }

        /// <summary>
        /// XmlSerializer needs this constructor.
        /// </summary>
        public AtlantisScenarioItem()
        {
            mLocSettings      = new AtlantisLocSettingList();
            mGameNumber       = -1;
            mRandomIndustries = 0;
            mTitle            = "unused";
        }

        /// <summary>
        /// Keeps a copy of aLocSettings. A null aLocSettings throws NullReferenceException.
        /// </summary>
        public AtlantisScenarioItem(AtlantisLocSettingList aLocSettings, int aGameNumber
            , int aRandomIndustries, string aTitle)
        {
            mLocSettings      = new AtlantisLocSettingList(aLocSettings);
            mGameNumber       = aGameNumber;
            mRandomIndustries = aRandomIndustries;
            mTitle            = aTitle;
        }

        /// <summary>
        /// Deep copy. A null aItem throws NullReferenceException.
        /// </summary>
        public AtlantisScenarioItem(AtlantisScenarioItem aItem)
            : this(aItem.mLocSettings, aItem.mGameNumber, aItem.mRandomIndustries, aItem.mTitle)
        {
        }
    }
}
