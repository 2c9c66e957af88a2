/*
 * Checks the shipped scenario files and AtlantisScenarioList. The tests cover each game's starting
 * layout, moving on to the next game, resetting a settings file, and refusing an empty file. The
 * files settings.xml and upsettings.xml are read from the test folder. The tests that write work
 * on a temporary copy, so the shipped files are left as they are.
 */
using System.IO;
using System.Linq;
using PlopLib;
using Xunit;

namespace PlopTests
{
    public class ScenarioTests
    {
        // The game ends at once without a village or a yard (AWASH, VILLAGES, SHIPYARDS).
        [Theory]
        [InlineData("settings.xml")]
        [InlineData("upsettings.xml")]
        public void EveryShippedGameStartsWithVillageAndYard(string aFile)
        {
            AtlantisScenarioList list = new AtlantisScenarioList();
            Assert.True(list.ReadFile(aFile));
            // Each shipped file must hold at least three games.
            Assert.True(list.GetCount() >= 3);
            foreach (AtlantisScenarioItem game in list.TheListValue)
            {
                // Only INDUSTRY settings count. Among them there must be a village and a naval
                // yard base.
                var built = game.LocSettingsValue.TheListValue
                    .Where(x => x.Setting == AtlantisLocSettingItem.SettingType.INDUSTRY).ToList();
                Assert.Contains(built, x => x.IndustryValue == Industry.TYPE_VILLAGE);
                Assert.Contains(built, x => Industry.IsNavalYard(x.IndustryValue) && Industry.IsShipyardBase(x.IndustryValue));
            }
        }

        [Fact]
        public void FinishedGameKeepsRecordAndNamesNextGame()
        {
            AtlantisScenarioList list = new AtlantisScenarioList();
            Assert.True(list.ReadFile("settings.xml"));
            // Once the index is moved on by one, the setup lines must name the game at index 1 by
            // title and number, and must mention the island size of 25.
            list.CurIdxValue++;
            AtlantisScenarioItem next = list.TheListValue[1];

            var lines = list.UpdateCurrentSetup(25).Select(x => x.TextValue).ToList();
            Assert.Equal(25, list.IslandSizeValue);
            Assert.Contains(lines, x => x.Contains(next.TitleValue) && x.Contains(next.GameNumberValue.ToString()));
            Assert.Contains(lines, x => x.Contains("25"));

            // A second call with the smaller size of 20 leaves the stored size at 25.
            list.UpdateCurrentSetup(20);
            Assert.Equal(25, list.IslandSizeValue);
        }

        [Fact]
        public void ResetSettingsRewritesFileToFirstGame()
        {
            // A temporary copy is used so that the write and the reset do not change the shipped
            // upsettings.xml.
            string path = Path.GetTempFileName();
            File.Copy("upsettings.xml", path, true);
            AtlantisScenarioList list = new AtlantisScenarioList();
            Assert.True(list.ReadFile(path));
            int games = list.GetCount();
            // The index and size are moved away from 0 and written out. The reset must bring both
            // back to 0 and keep the same number of games.
            list.CurIdxValue = 2;
            list.IslandSizeValue = 40;
            Assert.True(list.WriteFile(path));

            string err;
            Assert.True(AtlantisScenarioList.ResetSettings(path, out err));
            AtlantisScenarioList back = new AtlantisScenarioList();
            Assert.True(back.ReadFile(path));
            Assert.Equal(0, back.CurIdxValue);
            Assert.Equal(0, back.IslandSizeValue);
            Assert.Equal(games, back.GetCount());
            File.Delete(path);

            // A missing file makes the reset return false with an error text that is not empty.
            Assert.False(AtlantisScenarioList.ResetSettings("no_such_settings.xml", out err));
            Assert.False(string.IsNullOrEmpty(err));
        }

        // An empty file is refused and leaves what was read before.
        [Fact]
        public void ReadingEmptyFileKeepsList()
        {
            // Path.GetTempFileName creates the file with no content, which serves as the empty
            // input for both reads.
            string path = Path.GetTempFileName();
            AtlantisScenarioList games = new AtlantisScenarioList();
            Assert.True(games.ReadFile("settings.xml"));
            AtlantisLocSettingList settings = games.TheListValue[0].LocSettingsValue;
            int count = settings.GetCount();
            Assert.False(settings.ReadFile(path));
            Assert.Equal(count, settings.GetCount());

            // The same rule holds for a CommodityList: the failed read leaves its one Wood entry
            // in place.
            CommodityList goods = new CommodityList();
            goods.AddItem(new CommodityItem("Wood", 10, 0));
            Assert.False(goods.ReadFile(path));
            Assert.Equal(1, goods.GetCount());
            File.Delete(path);
        }
    }
}
