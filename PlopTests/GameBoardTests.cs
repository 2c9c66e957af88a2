/*
 * Exercises GameBoard on small boards of four columns built by NewBoard. The tests cover the
 * grouping of shipyard squares, resource totals over several turns, the game-end check, and
 * copying with an XML save and load. Build changes one square in place through GetSquare. Describe
 * flattens every square's fields into one string, so whole boards can be compared with a single
 * assertion. Each test makes its own board, so nothing is shared between tests.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using PlopLib;
using Xunit;

namespace PlopTests
{
    public class GameBoardTests
    {
        // aRows x 4 squares: aLandRows rows of land at 10, then shallow water at -10.
        private static GameBoard NewBoard(int aRows, int aLandRows)
        {
            // Rows below aLandRows are CLEAR land at elevation 10, and the rest are SHALLOW_WATER
            // at -10. With NewBoard(4, 2), rows 0 and 1 are land.
            return new GameBoard { Squares = Enumerable.Range(0, aRows).Select(r => Enumerable.Range(0, 4)
                .Select(c => new Square(r, c, ".", ".", 0, r < aLandRows ? Terrain.TerrainType.CLEAR
                    : Terrain.TerrainType.SHALLOW_WATER, r < aLandRows ? 10 : -10, 0)).ToList()).ToList() };
        }

        private static void Build(GameBoard aBoard, int aRow, int aCol, string aInd, int aLevel
            , Terrain.TerrainType aTer = Terrain.TerrainType.CLEAR)
        {
            Square sq = aBoard.GetSquare(aRow, aCol);
            sq.IndType = aInd;
            sq.Level = aLevel;
            sq.TerType = aTer;
        }

        private static string Describe(GameBoard aBoard)
        {
            // Squares are joined row by row with ";", each as row, column, industry, sub type,
            // level, terrain, elevation, humidity and protected flag.
            return string.Join(";", aBoard.Squares.SelectMany(r => r).Select(s => string.Join(",", s.Row, s.Col
                , s.IndType, s.SubType, s.Level, s.TerType, s.Elevation, s.Humidity, s.Protected)));
        }

        [Fact]
        public void BuildSquaresAreTheWholeYard()
        {
            GameBoard board = NewBoard(4, 2);
            // The test expects this yard to take three squares named ship1_1 to ship1_3 and to
            // leave (2,3) unbuilt, while the sub yard below takes all four squares of row 3.
            Industry.AddShipyard(board, "ship1_1", 1, "sail", 0, 2, 1, 2, 2, 2, 3, 2);
            Industry.AddShipyard(board, "sub1_1", 1, "sub", 0, 3, 1, 3, 2, 3, 3, 3);

            // Starting from any one square of a yard gives back the whole yard. Names are sorted,
            // so the order of the list does not matter.
            List<Square> ship = board.GetBuildSquares(board.GetSquare(2, 1));
            Assert.Equal(new[] { "ship1_1", "ship1_2", "ship1_3" }, ship.Select(x => x.IndType).OrderBy(x => x));
            Assert.Equal(".", board.GetSquare(2, 3).IndType);
            Assert.Equal(4, board.GetBuildSquares(board.GetSquare(3, 3)).Count);

            // A square with no industry gives a list holding only itself.
            Square plain = board.GetSquare(0, 0);
            Assert.Same(plain, board.GetBuildSquares(plain).Single());
        }

        [Fact]
        public void AmountsAreProduceLessConsumptionTimesTurns()
        {
            GameBoard board = NewBoard(2, 2);
            Build(board, 0, 0, "f", 1);   // +15 food, -1 wood
            Build(board, 0, 1, "w", 2, Terrain.TerrainType.FOREST); // +30 wood, -2 food
            Build(board, 0, 2, "m", 1, Terrain.TerrainType.HILLS);   // +15 ore, -1 wood
            Build(board, 1, 0, "v", 2);   // pop 20, -2 wood, -2 food

            // The inputs are starting amounts, and each result is start + turns × (production −
            // consumption). For wood that is 1 + 2 × (30 − 1 − 1 − 2) = 53, for food 1 + 2 × 11 =
            // 23 and for ore 31. Pop is the village's 20 and is not multiplied by turns.
            int turns = 2, pop = 0, wood = 1, food = 1, ore = 1;
            board.GetAmountsAvailable(ref turns, ref pop, ref wood, ref food, ref ore);
            Assert.Equal(1 + 2 * (30 - 1 - 1 - 2), wood);
            Assert.Equal(1 + 2 * (15 - 2 - 2), food);
            Assert.Equal(1 + 2 * 15, ore);
            Assert.Equal(20, pop);
        }

        /// <summary>
        /// Besides returning the end type, the helper checks that a message is given exactly when
        /// the game is ending.
        /// </summary>
        private static Utility.GameEndType Ending(GameBoard aBoard, params Utility.GameEndType[] aTypes)
        {
            Utility.GameEndType end = Utility.GameEndType.NONE;
            string msg = null;
            bool ending = aBoard.IsGameEnding(aTypes.ToList(), ref end, ref msg);
            Assert.Equal(ending, msg != null);
            return end;
        }

        [Fact]
        public void GameEndsOnFirstTypeThatHolds()
        {
            var awash = Utility.GameEndType.AWASH;
            var villages = Utility.GameEndType.VILLAGES;
            var yards = Utility.GameEndType.SHIPYARDS;
            // Row 0 is land with a village at (0,0), and row 1 is water holding a sub yard, so at
            // first no end type holds.
            GameBoard board = NewBoard(2, 1);
            Build(board, 0, 0, "v", 1);
            Industry.AddShipyard(board, "sub1_1", 1, "sub", 0, 1, 1, 1, 2, 1, 3, 1);
            Assert.Equal(Utility.GameEndType.NONE, Ending(board, awash, villages, yards));

            Build(board, 0, 0, ".", 0);
            // With the village gone, VILLAGES is reported when it is in the list. It is not
            // reported when it is left out, so only the listed types are checked.
            Assert.Equal(villages, Ending(board, awash, villages, yards));
            Assert.Equal(Utility.GameEndType.NONE, Ending(board, awash, yards));

            // Turning every yard square into a ruin removes the yard. Now SHIPYARDS and VILLAGES
            // both hold, and the one listed first wins.
            board.GetBuildSquares(board.GetSquare(1, 0)).ForEach(x => x.IndType = "r");
            Assert.Equal(yards, Ending(board, awash, yards, villages));

            // The land row is sunk to -1 except (0,3), which is left at 0. That one square at
            // elevation 0 keeps AWASH from holding, so VILLAGES is reported until it also goes to
            // -1.
            board.Squares[0].ForEach(x => x.Elevation = -1);
            board.GetSquare(0, 3).Elevation = 0;
            Assert.Equal(villages, Ending(board, awash, villages));
            board.GetSquare(0, 3).Elevation = -1;
            Assert.Equal(awash, Ending(board, awash, villages));
        }

        [Fact]
        public void CopyIsIndependentAndSaveRoundTrips()
        {
            GameBoard board = NewBoard(3, 2);
            Build(board, 0, 1, "w", 2, Terrain.TerrainType.FOREST);
            // Industry, yard, protected flag and humidity are all set so that Describe covers
            // every field.
            Industry.AddShipyard(board, "ship2_1", 3, "steam", 0, 2, 1, 2, 2, 2, 0, 0);
            board.GetSquare(1, 2).Protected = true;
            board.GetSquare(1, 3).Humidity = 7;
            string before = Describe(board);

            // Changing the source after the copy must leave the copy's description as it was, so
            // the two boards share no squares.
            GameBoard copy = new GameBoard(board);
            board.GetSquare(0, 1).Level = 3;
            Assert.Equal(before, Describe(copy));

            // The copy is saved to an XML string and read back, and the loaded board must match
            // the original description.
            XmlSerializer xs = new XmlSerializer(typeof(GameBoard));
            StringWriter sw = new StringWriter();
            xs.Serialize(sw, copy);
            GameBoard loaded = (GameBoard)xs.Deserialize(new StringReader(sw.ToString()));
            Assert.Equal(before, Describe(loaded));
        }
    }
}
