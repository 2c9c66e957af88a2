/*
 * Checks rules kept in PlopLib: the materials test before building, paying and checking
 * commodities, production by terrain, and the two help lines for a square.
 */
using PlopLib;
using Xunit;

namespace PlopTests
{
    public class RulesTests
    {
        [Fact]
        public void HaveEnoughMaterialsDiscountsVillagesAndChecksEachShortfall()
        {
            PlayerItem player = new PlayerItem();
            // The player holds 20 Pop and 10 each of Wood, Ore and Raw Food.
            player.CommoditiesValue.AddItem(new CommodityItem("Pop", 20, 0));
            foreach (string name in new[] { "Wood", "Ore", "Raw Food" })
                player.CommoditiesValue.AddItem(new CommodityItem(name, 10, 0));
            // With 20 Pop held, a village passes a Pop need of 70 and fails at 71, while a garden
            // passes only up to 20. So a village may need up to 50 Pop more than is held.
            Assert.True(Square.HaveEnoughMaterials(player, "v", 10, 10, 10, 70));
            Assert.False(Square.HaveEnoughMaterials(player, "v", 0, 0, 0, 71));
            Assert.True(Square.HaveEnoughMaterials(player, "f", 0, 0, 0, 20));
            Assert.False(Square.HaveEnoughMaterials(player, "f", 0, 0, 0, 21));
            // Each material amount set to 11, one above the 10 held, fails on its own.
            Assert.False(Square.HaveEnoughMaterials(player, "f", 11, 0, 0, 0));
            Assert.False(Square.HaveEnoughMaterials(player, "f", 0, 11, 0, 0));
            Assert.False(Square.HaveEnoughMaterials(player, "f", 0, 0, 11, 0));
        }

        [Fact]
        public void PayCostsAndHaveEnough()
        {
            CommodityList list = new CommodityList();
            list.AddItem(new CommodityItem("Wood", 10, 0));
            // Paying takes the amount off, so 10 − 4 = 6. HaveEnough is true at exactly 6 and
            // false at 7.
            list.PayCosts("Wood", 4);
            Assert.Equal(6, list.GetName("Wood").AmountValue);
            Assert.True(list.HaveEnough("Wood", 6));
            Assert.False(list.HaveEnough("Wood", 7));

            // Paying a commodity that is not in the list adds no entry. HaveEnough for an absent
            // name is false even for 0.
            list.PayCosts("Gold", 4);
            Assert.Equal(1, list.GetCount());
            Assert.False(list.HaveEnough("Gold", 0));
        }

        /// <summary>
        /// Each case gives one entry. A garden on MOUNTAIN still lists Raw Food, only with an
        /// amount of 0.
        /// </summary>
        [Theory]
        [InlineData("f", 1, Terrain.TerrainType.CLEAR, "Raw Food", 15)]
        [InlineData("f", 1, Terrain.TerrainType.MOUNTAIN, "Raw Food", 0)]
        [InlineData("w", 3, Terrain.TerrainType.FOREST, "Wood", 60)]
        [InlineData("m", 2, Terrain.TerrainType.HILLS, "Ore", 30)]
        public void ProduceDependsOnTerrain(string aInd, int aLevel, Terrain.TerrainType aTer, string aCommod, int aAmount)
        {
            CommodityList produce = Industry.GetProduce(aInd, aLevel, aTer);
            Assert.Equal(1, produce.GetCount());
            Assert.Equal(aAmount, produce.GetName(aCommod).AmountValue);
        }

        [Theory]
        [InlineData("v", ".", 2, "Town (Pop 20, consumes 2 Wood, 2 Raw Food)")]
        [InlineData("ship1_2", "sail", 2, "Ship Yard #1 Sailing Ship (Partial)")]
        [InlineData("f", ".", 1, "Garden (Produces 15 Raw Food, consumes 1 Wood)")]
        [InlineData("r", ".", 0, "Ruin")]
        [InlineData(".", ".", 0, "")]
        public void HelpLinesDescribeTheSquare(string aInd, string aSub, int aLevel, string aHelp2)
        {
            // The first help line depends only on row, column, terrain and elevation. The second
            // depends on industry, sub type and level, and is empty for an unbuilt square.
            Square sq = new Square(2, 3, aInd, aSub, aLevel, Terrain.TerrainType.CLEAR, 30, 0);
            string help1;
            string help2;
            sq.SetHelpLines(out help1, out help2);
            Assert.Equal("[2,3] CLEAR- Elevation 30", help1);
            Assert.Equal(aHelp2, help2);
        }
    }
}
