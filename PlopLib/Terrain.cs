/*
 * Maps terrain kinds to industry production priorities, generates a terrain kind from an elevation
 * with random variation, and supplies the brush and image base name used to draw each kind. Every
 * method is static and depends only on its argument, except GetTerrainByElevation, which draws
 * from the shared Utility.rnd generator. Kinds without an explicit case, such as RIVERBEND,
 * DONTCARE and APPROPRIATE, fall through to each method's default branch.
 */
using System.Windows.Media;

namespace PlopLib
{
    public class Terrain
    {
        /// <summary>
        /// Values are numbered in declaration order, from CLEAR as 0 to APPROPRIATE as 10, so
        /// inserting or reordering members changes their int values.
        /// </summary>
        public enum TerrainType : int { CLEAR, RIVERBEND, MOUNTAIN, HILLS, DESERT, FOREST, SWAMP, SHALLOW_WATER, DEEP_WATER, DONTCARE, APPROPRIATE };

        #region Production Priorities

        /// <summary>
        /// Ranks terrain for a woodcutter using the Industry priority constants. RIVERBEND,
        /// DONTCARE and APPROPRIATE reach the default and rate as normal, the same as CLEAR.
        /// </summary>
        public static int GetWoodcutterProductionPriority(TerrainType aTerrain)
        {
            switch (aTerrain)
            {
                case TerrainType.FOREST:
                    return Industry.PRIORITY_OPTIMUM;
                case TerrainType.CLEAR:
                    return Industry.PRIORITY_NORMAL;
                case TerrainType.HILLS:
                case TerrainType.DESERT:
                case TerrainType.SWAMP:
                    return Industry.PRIORITY_LOW;
                case TerrainType.MOUNTAIN:
                case TerrainType.SHALLOW_WATER:
                case TerrainType.DEEP_WATER:
                    return Industry.PRIORITY_BAD;
                default:
                    return Industry.PRIORITY_NORMAL;
            }
        }
        /// <summary>
        /// Follows the same scheme as the woodcutter ranking, with CLEAR and FOREST swapped between
        /// optimum and normal.
        /// </summary>
        public static int GetFarmProductionPriority(TerrainType aTerrain)
        {
            switch (aTerrain)
            {
                case TerrainType.CLEAR:
                    return Industry.PRIORITY_OPTIMUM;
                case TerrainType.FOREST:
                    return Industry.PRIORITY_NORMAL;
                case TerrainType.HILLS:
                case TerrainType.DESERT:
                case TerrainType.SWAMP:
                    return Industry.PRIORITY_LOW;
                case TerrainType.MOUNTAIN:
                case TerrainType.SHALLOW_WATER:
                case TerrainType.DEEP_WATER:
                    return Industry.PRIORITY_BAD;
                default:
                    return Industry.PRIORITY_NORMAL;
            }
        }
        /// <summary>
        /// MOUNTAIN and FOREST have no case here, so they get NORMAL from the default and rank
        /// above CLEAR and DESERT, which get LOW.
        /// </summary>
        public static int GetMineProductionPriority(TerrainType aTerrain)
        {
            switch (aTerrain)
            {
                case TerrainType.HILLS:
                    return Industry.PRIORITY_OPTIMUM;
                case TerrainType.CLEAR:
                case TerrainType.DESERT:
                    return Industry.PRIORITY_LOW;
                case TerrainType.SWAMP:
                case TerrainType.SHALLOW_WATER:
                case TerrainType.DEEP_WATER:
                    return Industry.PRIORITY_BAD;
                default:
                    return Industry.PRIORITY_NORMAL;
            }
        }

        #endregion

        /// <summary>
        /// Maps a one-letter industry code to the terrain it prefers. Only "w" and "m" give
        /// something other than CLEAR, and an unknown code or a null string goes to the default.
        /// </summary>
        public static TerrainType GetAppropriateTerrain(string aIndustry)
        {
            switch (aIndustry)
            {
                case "f":
                    return TerrainType.CLEAR;
                case "w":
                    return TerrainType.FOREST;
                case "m":
                    return TerrainType.HILLS;
                case "v":
                    return TerrainType.CLEAR;
                case "z":
                    return TerrainType.CLEAR;
                default:
                    return TerrainType.CLEAR;
            }
        }
        /// <summary>
        /// SWAMP is not counted as underwater; only the two water kinds are.
        /// </summary>
        public static bool IsUnderWater(TerrainType aTerrain)
        {
            return aTerrain == TerrainType.DEEP_WATER || aTerrain == TerrainType.SHALLOW_WATER;
        }

        /// <summary>
        /// Elevation bands are: below -50 is deep water, -50 to -1 is shallow water, 0 to 19 is
        /// swamp, 20 to 119 is a random lowland, 120 to 219 is a random upland, and 220 and up is
        /// mountain. Each boundary value belongs to the higher band, so exactly 0 gives SWAMP and
        /// exactly 220 gives MOUNTAIN.
        /// </summary>
        public static TerrainType GetTerrainByElevation(int aElevation)
        {
            if (aElevation < -50)
                return TerrainType.DEEP_WATER;
            else if (aElevation < 0)
                return TerrainType.SHALLOW_WATER;
            else if (aElevation < 20)
                return TerrainType.SWAMP;
            else if (aElevation < 120)
            {
                // Next(100) yields 0 to 99, so 81 to 99 (19 values) give FOREST, 61 to 80 (20
                // values) give DESERT and 0 to 60 (61 values) give CLEAR. For example, elevation
                // 100 with roll 70 gives DESERT.
                int roll = Utility.rnd.Next(100);
                if (roll > 80)
                    return TerrainType.FOREST;
                else if (roll > 60)
                    return TerrainType.DESERT;
                return TerrainType.CLEAR;
            }
            else if (aElevation < 220)
            {
                // Uses the same 19/20/61 split as the lowland band, but the outcomes are CLEAR,
                // DESERT and HILLS. For example, elevation 150 with roll 30 gives HILLS.
                int roll = Utility.rnd.Next(100);
                if (roll > 80)
                    return TerrainType.CLEAR;
                else if (roll > 60)
                    return TerrainType.DESERT;
                return TerrainType.HILLS;
            }
            else
                return TerrainType.MOUNTAIN;
        }
        /// <summary>
        /// SWAMP has no case here, so it is drawn Gray along with RIVERBEND, DONTCARE, APPROPRIATE
        /// and SHALLOW_WATER's neighbour kinds that lack a case.
        /// </summary>
        public static System.Windows.Media.Brush GetTerrainColor(TerrainType aTerType)
        {
            switch (aTerType)
            {
                case TerrainType.CLEAR:
                    return System.Windows.Media.Brushes.LightGoldenrodYellow;
                case TerrainType.DESERT:
                    return System.Windows.Media.Brushes.Yellow;
                case TerrainType.FOREST:
                    return System.Windows.Media.Brushes.Green;
                case TerrainType.HILLS:
                    return System.Windows.Media.Brushes.Brown;
                case TerrainType.MOUNTAIN:
                    return System.Windows.Media.Brushes.White;
                case TerrainType.SHALLOW_WATER:
                    return System.Windows.Media.Brushes.Aqua;
                case TerrainType.DEEP_WATER:
                    return System.Windows.Media.Brushes.DarkBlue;
                default:
                    return System.Windows.Media.Brushes.Gray;
            }
        }

        #region IMAGES

        /// <summary>
        /// Returns the base name of an overlay image and, through aOpacity, how strongly to draw
        /// it. Only SWAMP, FOREST, HILLS, DESERT and MOUNTAIN have an image, and FOREST is drawn
        /// more opaque (0.33) than the rest (0.25).
        /// </summary>
        public static string GetImageBaseNameFromTerrain(TerrainType aType, out double aOpacity)
        {
            switch (aType)
            {
                case TerrainType.SWAMP:
                    aOpacity = 0.25;
                    return "swp";
                case TerrainType.FOREST:
                    aOpacity = 0.33;
                    return "wod";
                case TerrainType.HILLS:
                    aOpacity = 0.25;
                    return "hill";
                case TerrainType.DESERT:
                    aOpacity = 0.25;
                    return "des";
                case TerrainType.MOUNTAIN:
                    aOpacity = 0.25;
                    return "mtn";
            }
            // Every other kind, including CLEAR and both waters, ends here with null and opacity
            // 1, so a caller that builds a file name from the result needs a null check. The out
            // parameter must be set on this path too.
            aOpacity = 1;
            return null;
        }
        #endregion

    }
}
