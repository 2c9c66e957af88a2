using System;
using System.Collections.Generic;

using NLog;

namespace PlopLib
{
    /// <summary>
    /// The island and the sea round it: Squares[row][col]. Saved whole inside WorkingValues, so
    /// XmlSerializer reads and writes Squares through the public property.
    /// </summary>
    [Serializable()]
    public class GameBoard
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        public List<List<Square>> Squares { get; set; }

        public GameBoard()
        {
            Squares = new List<List<Square>>();
        }

        /// <summary>
        /// Deep copy: every square is a new object, so changes to aFrom do not show here.
        /// </summary>
        public GameBoard(GameBoard aFrom)
        {
            Squares = new List<List<Square>>();
            foreach (List<Square> row in aFrom.Squares)
            {
                List<Square> newRow = new List<Square>();
                foreach (Square sq in row)
                {
                    newRow.Add(new Square(sq.Row, sq.Col, sq.IndType, sq.SubType, sq.Level
                        , sq.TerType, sq.Elevation, sq.Humidity) { Protected = sq.Protected });
                }
                Squares.Add(newRow);
            }
        }

        #region CREATE

        /// <summary>
        /// Builds an island of aSetup's width in the middle of the sea: elevation highest (mountain)
        /// at the centre, falling to the shore at half the width, then shallow water and, about
        /// three squares out, deep water. Then the setup's settings and random industries go on it.
        /// </summary>
        public void CreateBoard(int aNumRows, int aNumCols, AtlantisScenarioItem aSetup)
        {
            AtlantisLocSettingList settings = aSetup.LocSettingsValue;
            int islandSize = settings.IslandSizeValue;
            double radius = islandSize / 2.0;
            // Noise below is at most 10, so the centre stays at 220 or more: mountain.
            int peak = 230 + Utility.rnd.Next(40);

            Squares = new List<List<Square>>();
            for (int r = 0; r < aNumRows; r++)
            {
                List<Square> row = new List<Square>();
                for (int c = 0; c < aNumCols; c++)
                {
                    double dist = Math.Sqrt((r - aNumRows / 2) * (r - aNumRows / 2)
                        + (c - aNumCols / 2) * (c - aNumCols / 2));
                    int elevation = (dist <= radius)
                        ? (int)(peak * (1 - dist / radius))
                        : -(int)((dist - radius) * 25);
                    elevation += Utility.rnd.Next(-10, 11);
                    row.Add(new Square(r, c, Industry.TYPE_NONE, Industry.TYPE_NONE, 0
                        , Terrain.GetTerrainByElevation(elevation), elevation, 0));
                }
                Squares.Add(row);
            }

            foreach (AtlantisLocSettingItem setting in settings.TheListValue)
            {
                PlaceSetting(setting, islandSize);
            }

            for (int i = 0; i < aSetup.RandomIndustriesValue; i++)
            {
                Square sq = PickFreeLand(Utility.Quadrant.RANDOM, islandSize);
                if (sq != null)
                {
                    sq.IndType = Industry.GetRandomIndustry();
                    sq.Level = 1;
                }
            }
        }

        /// <summary>
        /// A tech is added to the current techs and placed; a yard goes on the shore on the
        /// quadrant's side (RANDOM: any side); an industry on free land in its quadrant.
        /// </summary>
        private void PlaceSetting(AtlantisLocSettingItem aSetting, int aIslandSize)
        {
            string ind = aSetting.IndustryValue;
            if (aSetting.Setting == AtlantisLocSettingItem.SettingType.TECH)
            {
                Utility.Work.CurrentTechL.AddItem(new TechItem(ind, aSetting.SubTypeValue, 0));
                PlaceNewTech(ind);
                return;
            }

            if (Industry.IsNavalYard(ind))
            {
                Utility.Direction side = (aSetting.QuadrantValue == Utility.Quadrant.RANDOM)
                    ? Utility.Direction.CHECKERBOARD
                    : Utility.QuadrantToDirection(aSetting.QuadrantValue);
                AddYardOnShore(ind, aSetting.LevelValue, aSetting.SubTypeValue, side);
                return;
            }

            if (ind == Industry.TYPE_RANDOM)
            {
                logger.Info("PlaceSetting: industry '" + ind + "' is not yet implemented, skipped");
                return;
            }

            Square sq = PickFreeLand(aSetting.QuadrantValue, aIslandSize);
            if (sq == null)
            {
                logger.Warn("PlaceSetting: no free land for " + aSetting);
                return;
            }
            sq.IndType = ind;
            sq.SubType = aSetting.SubTypeValue;
            sq.Level = aSetting.LevelValue;
            if (aSetting.TerrainValue == Terrain.TerrainType.APPROPRIATE)
            {
                sq.TerType = Terrain.GetAppropriateTerrain(ind);
            }
            else if (aSetting.TerrainValue != Terrain.TerrainType.DONTCARE)
            {
                sq.TerType = aSetting.TerrainValue;
            }
        }

        /// <summary>
        /// A random unbuilt land square in that ninth of the island's square (rows and columns
        /// split in three, in Utility.Quadrant's order), or anywhere on the island for RANDOM or
        /// when that ninth has none. Null when the island has none.
        /// </summary>
        private Square PickFreeLand(Utility.Quadrant aQuadrant, int aIslandSize)
        {
            int top = Squares.Count / 2 - aIslandSize / 2;
            int left = Squares[0].Count / 2 - aIslandSize / 2;
            List<Square> island = FindSquares(x => x.Elevation >= 0 && x.IndType == Industry.TYPE_NONE
                && x.Row >= top && x.Row < top + aIslandSize && x.Col >= left && x.Col < left + aIslandSize);
            List<Square> there = island.FindAll(x => aQuadrant == Utility.Quadrant.RANDOM
                || (int)aQuadrant == (x.Row - top) * 3 / aIslandSize * 3 + (x.Col - left) * 3 / aIslandSize);
            if (there.Count == 0)
            {
                there = island;
            }
            return (there.Count == 0) ? null : there[Utility.rnd.Next(there.Count)];
        }

        #endregion

        #region QUERIES

        /// <summary>
        /// Null off the board.
        /// </summary>
        public Square GetSquare(int aRow, int aCol)
        {
            if (aRow < 0 || aRow >= Squares.Count || aCol < 0 || aCol >= Squares[aRow].Count)
            {
                return null;
            }
            return Squares[aRow][aCol];
        }

        /// <summary>
        /// Every square of the same yard for a yard square, else the square alone.
        /// </summary>
        public List<Square> GetBuildSquares(Square aSq)
        {
            List<string> yardIds = Industry.GetYardNamesFromIndustry(aSq.IndType);
            if (yardIds.Count == 0)
            {
                return new List<Square> { aSq };
            }
            return FindSquares(x => yardIds.Contains(x.IndType));
        }

        public List<Square> GetAllByIndustry(string aIndType)
        {
            return FindSquares(x => x.IndType == aIndType);
        }

        /// <summary>
        /// Built zappers (level above 0).
        /// </summary>
        public List<Square> GetZappers()
        {
            return FindSquares(x => x.IsZapper() && x.Level > 0);
        }

        public List<Square> GetAboveWaterSquares()
        {
            return FindSquares(x => x.Elevation >= 0);
        }

        /// <summary>
        /// Adds each square's produce less its consumption, times aTurns, to wood, food and ore,
        /// and each square's population to aPopulation.
        /// </summary>
        public void GetAmountsAvailable(ref int aTurns, ref int aPopulation, ref int aWood, ref int aFood, ref int aOre)
        {
            foreach (List<Square> row in Squares)
            {
                foreach (Square sq in row)
                {
                    CommodityList produce = sq.GetProduce();
                    CommodityList consume = sq.GetConsume();
                    aWood += (GetAmount(produce, CommodityItem.COMMOD_WOOD) - GetAmount(consume, CommodityItem.COMMOD_WOOD)) * aTurns;
                    aFood += (GetAmount(produce, CommodityItem.COMMOD_RAW_FOOD) - GetAmount(consume, CommodityItem.COMMOD_RAW_FOOD)) * aTurns;
                    aOre += (GetAmount(produce, CommodityItem.COMMOD_ORE) - GetAmount(consume, CommodityItem.COMMOD_ORE)) * aTurns;
                    aPopulation += sq.GetPopulation();
                }
            }
        }

        /// <summary>
        /// Checks aTypes in order; for the first that holds, sets aEndType and a one-line reason in
        /// aMsg and returns true. Tyrannus' death ends the game won.
        /// </summary>
        public bool IsGameEnding(List<Utility.GameEndType> aTypes, ref Utility.GameEndType aEndType, ref string aMsg)
        {
            foreach (Utility.GameEndType type in aTypes)
            {
                string reason = null;
                switch (type)
                {
                    case Utility.GameEndType.AWASH:
                        if (GetAboveWaterSquares().Count == 0)
                            reason = "The island has sunk beneath the waves.";
                        break;
                    case Utility.GameEndType.VILLAGES:
                        if (GetAllByIndustry(Industry.TYPE_VILLAGE).Count == 0)
                            reason = "No village is left on the island.";
                        break;
                    case Utility.GameEndType.SHIPYARDS:
                        if (FindSquares(x => x.IsNavalYard()).Count == 0)
                            reason = "No yard is left to build ships.";
                        break;
                    case Utility.GameEndType.TYRANNUS_DEATH:
                        if (IsTyrannusDead())
                            reason = "Tyrannus is dead!";
                        break;
                }

                if (reason != null)
                {
                    aEndType = (type == Utility.GameEndType.TYRANNUS_DEATH) ? Utility.GameEndType.WIN : type;
                    aMsg = reason;
                    return true;
                }
            }
            return false;
        }

        // Kept apart so that IsGameEnding itself names no Utility static.
        private static bool IsTyrannusDead()
        {
            return Utility.Work.IslandGodL.GetName("Tyrannus") == null;
        }

        #endregion

        #region CHANGES

        /// <summary>
        /// Raises (aAmount above 0) or lowers the squares within aRadius of (aRow, aCol): the full
        /// amount at the centre, less with distance, each up to aVariance more or less at random. A
        /// square that leaves its elevation band takes that band's terrain. A built square that can
        /// no longer stand becomes a ruin (a yard with all its squares), and a lost yard is
        /// replaced while the human holds a Repl Yard. The outs count that area: land after the
        /// change, new forest, land sunk, and land gained less land lost.
        /// </summary>
        public void AdjustElevation(int aCol, int aRow, int aRadius, int aAmount, int aVariance
            , out int aLocalIslandSize, out int aWoodGains, out int aEarthquakeLandloss, out int aLandChange
            , List<string> aMessages)
        {
            aLocalIslandSize = 0;
            aWoodGains = 0;
            aEarthquakeLandloss = 0;
            aLandChange = 0;
            List<Square> lost = new List<Square>();

            for (int r = aRow - aRadius; r <= aRow + aRadius; r++)
            {
                for (int c = aCol - aRadius; c <= aCol + aRadius; c++)
                {
                    Square sq = GetSquare(r, c);
                    double dist = Math.Sqrt((r - aRow) * (r - aRow) + (c - aCol) * (c - aCol));
                    if (sq == null || dist > aRadius)
                    {
                        continue;
                    }

                    bool wasLand = sq.Elevation >= 0;
                    int oldBand = ElevationBand(sq.Elevation);
                    sq.Elevation += (int)(aAmount * (aRadius + 1 - dist) / (aRadius + 1))
                        + Utility.rnd.Next(-aVariance, aVariance + 1);
                    if (ElevationBand(sq.Elevation) != oldBand)
                    {
                        bool wasForest = sq.TerType == Terrain.TerrainType.FOREST;
                        sq.TerType = Terrain.GetTerrainByElevation(sq.Elevation);
                        if (!wasForest && sq.TerType == Terrain.TerrainType.FOREST)
                        {
                            aWoodGains++;
                        }
                    }

                    bool isLand = sq.Elevation >= 0;
                    if (isLand)
                    {
                        aLocalIslandSize++;
                    }
                    if (wasLand && !isLand)
                    {
                        aEarthquakeLandloss++;
                        aLandChange--;
                    }
                    else if (!wasLand && isLand)
                    {
                        aLandChange++;
                    }

                    if (sq.Level > 0 && sq.IsWaterTooDeep())
                    {
                        lost.Add(sq);
                    }
                }
            }

            foreach (Square sq in lost)
            {
                // Already a ruin when another square of its yard was lost first.
                if (sq.Level <= 0)
                {
                    continue;
                }
                string what = sq.IndustryToString();
                bool wasYard = sq.IsNavalYard();
                foreach (Square part in GetBuildSquares(sq))
                {
                    part.IndType = Industry.TYPE_RUIN;
                    part.SubType = Industry.TYPE_NONE;
                    part.Level = 0;
                }
                aMessages.Add(what + " at " + sq.CoordStr() + " was lost to the sea.");
                if (wasYard)
                {
                    ReplaceLostYard(aMessages);
                }
            }

            aMessages.Add("Land in the area: " + aLocalIslandSize + " squares (change " + aLandChange
                + ", sunk " + aEarthquakeLandloss + "), new forest " + aWoodGains + ".");
        }

        /// <summary>
        /// Spends one of the human's Repl Yard to put a new ship yard on the shore, if one is held
        /// and a free ship yard id and a place are found.
        /// </summary>
        private void ReplaceLostYard(List<string> aMessages)
        {
            CommodityList commods = Utility.Work.Players[0].CommoditiesValue;
            CommodityItem repl = commods.GetName(CommodityItem.COMMOD_YARD);
            if (repl == null || repl.AmountValue < 1)
            {
                return;
            }

            string yardId = GetFreeYardId(Industry.TYPE_SHIP1_1, Industry.TYPE_SHIP2_1, Industry.TYPE_SHIP3_1, Industry.TYPE_SHIP4_1);
            Square baseSq = (yardId == null) ? null : AddYardOnShore(yardId, 1, Industry.TYPE_NONE, Utility.Direction.CHECKERBOARD);
            if (baseSq == null)
            {
                return;
            }
            commods.PayCosts(CommodityItem.COMMOD_YARD, 1);
            aMessages.Add("A replacement ship yard was built at " + baseSq.CoordStr() + " ("
                + repl.AmountValue + " replacements left).");
        }

        /// <summary>
        /// Where a god strikes: a random above-water square for aAmt above 0, else a random shallow
        /// square touching land; any square when there is none such; null only for an empty board.
        /// </summary>
        public Square SelectRandomPerturbSquare(int aAmt)
        {
            List<Square> candidates = (aAmt > 0)
                ? GetAboveWaterSquares()
                : FindSquares(x => IsShallow(x) && TouchesLand(x));
            if (candidates.Count == 0)
            {
                candidates = FindSquares(x => true);
            }
            return (candidates.Count == 0) ? null : candidates[Utility.rnd.Next(candidates.Count)];
        }

        /// <summary>
        /// techsub puts a sub yard and techair an air yard (the first free id of that kind, level
        /// 1) on the shore; other techs place nothing.
        /// </summary>
        public void PlaceNewTech(string aTech)
        {
            string yardId;
            switch (aTech)
            {
                case "techsub":
                    yardId = GetFreeYardId(Industry.TYPE_SUB1_1, Industry.TYPE_SUB2_1, Industry.TYPE_SUB3_1);
                    break;
                case "techair":
                    yardId = GetFreeYardId(Industry.TYPE_AIR1_1, Industry.TYPE_AIR2_1);
                    break;
                default:
                    return;
            }

            if (yardId == null)
            {
                logger.Info("PlaceNewTech: no free yard id for '" + aTech + "'");
                return;
            }
            AddYardOnShore(yardId, 1, Industry.TYPE_NONE, Utility.Direction.CHECKERBOARD);
        }

        #endregion

        #region HELPERS

        private List<Square> FindSquares(Predicate<Square> aMatch)
        {
            List<Square> found = new List<Square>();
            foreach (List<Square> row in Squares)
            {
                found.AddRange(row.FindAll(aMatch));
            }
            return found;
        }

        private static int GetAmount(CommodityList aList, string aName)
        {
            CommodityItem item = aList.GetName(aName);
            return (item == null) ? 0 : item.AmountValue;
        }

        /// <summary>
        /// The first of the given yard base ids that no square holds, or null.
        /// </summary>
        private string GetFreeYardId(params string[] aBaseIds)
        {
            foreach (string id in aBaseIds)
            {
                if (GetAllByIndustry(id).Count == 0)
                {
                    return id;
                }
            }
            return null;
        }

        /// <summary>
        /// Puts yard aYardId (3 squares for a ship yard, else 4) at a shore spot on aSide, and
        /// returns its first square, or null when there is no spot.
        /// </summary>
        private Square AddYardOnShore(string aYardId, int aLevel, string aSubType, Utility.Direction aSide)
        {
            List<Square> spot = FindYardSpot(Industry.IsShipYard(aYardId) ? 3 : 4, aSide);
            if (spot == null)
            {
                logger.Warn("AddYardOnShore: no shore spot for '" + aYardId + "'");
                return null;
            }
            Square last = spot[spot.Count - 1];
            Industry.AddShipyard(this, aYardId, aLevel, aSubType, spot[0].Col, spot[0].Row
                , spot[1].Col, spot[1].Row, spot[2].Col, spot[2].Row, last.Col, last.Row);
            return spot[0];
        }

        /// <summary>
        /// A random line (row or column) of aLength free shallow-water squares, on the island's
        /// aSide (CHECKERBOARD: any side; when aSide has none, any side too), among the lines with
        /// the most squares touching land and at least one. Null when there is none.
        /// </summary>
        private List<Square> FindYardSpot(int aLength, Utility.Direction aSide)
        {
            List<List<Square>> best = new List<List<Square>>();
            int bestTouching = 1;
            foreach (List<Square> row in Squares)
            {
                foreach (Square start in row)
                {
                    for (int down = 0; down < 2; down++)
                    {
                        List<Square> line = new List<Square>();
                        int touching = 0;
                        for (int i = 0; i < aLength; i++)
                        {
                            Square sq = GetSquare(start.Row + i * down, start.Col + i * (1 - down));
                            if (sq == null || !IsShallow(sq) || sq.IndType != Industry.TYPE_NONE)
                            {
                                break;
                            }
                            line.Add(sq);
                            if (TouchesLand(sq))
                            {
                                touching++;
                            }
                        }
                        if (line.Count < aLength || touching < bestTouching || !IsOnSide(line[aLength / 2], aSide))
                        {
                            continue;
                        }
                        if (touching > bestTouching)
                        {
                            best.Clear();
                            bestTouching = touching;
                        }
                        best.Add(line);
                    }
                }
            }

            if (best.Count == 0)
            {
                return (aSide == Utility.Direction.CHECKERBOARD) ? null : FindYardSpot(aLength, Utility.Direction.CHECKERBOARD);
            }
            return best[Utility.rnd.Next(best.Count)];
        }

        /// <summary>
        /// Whether the square lies in the quarter of the board, seen from its centre, facing aSide.
        /// </summary>
        private bool IsOnSide(Square aSq, Utility.Direction aSide)
        {
            int dr = aSq.Row - Squares.Count / 2;
            int dc = aSq.Col - Squares[0].Count / 2;
            switch (aSide)
            {
                case Utility.Direction.NORTH:
                    return -dr > Math.Abs(dc);
                case Utility.Direction.SOUTH:
                    return dr > Math.Abs(dc);
                case Utility.Direction.EAST:
                    return dc > Math.Abs(dr);
                case Utility.Direction.WEST:
                    return -dc > Math.Abs(dr);
                default:
                    return true;
            }
        }

        private bool TouchesLand(Square aSq)
        {
            for (int r = aSq.Row - 1; r <= aSq.Row + 1; r++)
            {
                for (int c = aSq.Col - 1; c <= aSq.Col + 1; c++)
                {
                    Square sq = GetSquare(r, c);
                    if (sq != null && sq.Elevation >= 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private static bool IsShallow(Square aSq)
        {
            return ElevationBand(aSq.Elevation) == 1;
        }

        /// <summary>
        /// The elevation bands of Terrain.GetTerrainByElevation: deep, shallow, swamp, lowland,
        /// highland, mountain.
        /// </summary>
        private static int ElevationBand(int aElevation)
        {
            if (aElevation < -50) return 0;
            if (aElevation < 0) return 1;
            if (aElevation < 20) return 2;
            if (aElevation < 120) return 3;
            if (aElevation < 220) return 4;
            return 5;
        }

        #endregion
    }
}
