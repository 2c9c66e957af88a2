/*
 * Represents one map cell: its grid position, an industry (a code string, a subtype and a level)
 * and terrain data (terrain type, elevation, humidity, a protected flag). Production, population,
 * names and yard checks are handed to Industry, and terrain colours and names to Terrain, while
 * consumption is worked out here from the industry code. Images are found in a chain:
 * GetImageRelPath builds an "Images/…" path, GetSquareBitmap loads it through a pack URI, and
 * GetSquareImage wraps the bitmap in a Rectangle, with a null result passed along at each step.
 * The static members let callers check a player's stock, build a cost list or load an image
 * without a Square instance.
 */
using WpfGameLib;
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Media.Imaging;

namespace PlopLib
{
    public class Square
    {
        // General properties
        public int Row;
        public int Col;
        /// <summary>
        /// Industry code that the methods below compare against "f", "w", "m", "v", "r" and "z";
        /// the default constructor sets it and SubType to ".".
        /// </summary>
        public string IndType;
        public string SubType;
        public int Level;

        //********************************************
        //
        // Terrain Attributes
        //

        // Terrain attributes
        public Terrain.TerrainType TerType;
        /// <summary>
        /// Terrain is also derived from this value in GetTerrainByElevation, separately from
        /// TerType, so the two can disagree; IsWaterTooDeep goes by elevation, not TerType.
        /// </summary>
        public int Elevation;
        public int Humidity;
        public bool Protected;

        //********************************************
        public Square()
        {
            // The default cell sits at [0,0] on clear terrain at elevation and humidity 0, with
            // "." as its industry.
            IndType = ".";
            SubType = ".";
            Level = 0;
            Row = 0;
            Col = 0;

            TerType = Terrain.TerrainType.CLEAR;
            Elevation = 0;
            Humidity = 0;

            Protected = false;
        }

        //********************************************
        public Square(int aRow, int aCol,
            string aIndustry, string aSubType, int aLevel,
            Terrain.TerrainType aType,
            int aElevation,
            int aHumidity)
        {
            IndType = aIndustry;
            SubType = aSubType;
            Level = aLevel;
            Row = aRow;
            Col = aCol;

            TerType = aType;
            Elevation = aElevation;
            Humidity = aHumidity;

            // Neither constructor takes Protected as a parameter, so a caller that needs it set
            // must assign it after construction.
            Protected = false;
        }

        //********************************************
        public override string ToString()
        {
            return "[R" + Row + ",C" + Col + "] Ele=" + Elevation + ", Terrain=" + TerType + " - " + IndustryToString() + ", Prot=" + Protected;
        }

        //********************************************
        public string ToCenterString()
        {
            // Returns four spaces whatever the cell's state.
            return "    ";
        }

        /// <summary>
        /// Each consumed amount equals Level: a "v" cell at level 2 gives Wood 2 and Raw Food 2,
        /// and "f" or "m" at level 3 gives Wood 3. Any other code, "." included, returns an empty
        /// list.
        /// </summary>
        public CommodityList GetConsume()
        {
            var list = new CommodityList();
            switch (IndType)
            {
                case "f":
                    {
                        var item = new CommodityItem("Wood", Level, 0);
                        list.AddItem(item);
                        break;
                    }

                case "w":
                    {
                        var item = new CommodityItem("Raw Food", Level, 0);
                        list.AddItem(item);
                        break;
                    }

                case "m":
                    {
                        var item = new CommodityItem("Wood", Level, 0);
                        list.AddItem(item);
                        break;
                    }

                case "v":
                    {
                        var item = new CommodityItem("Wood", Level, 0);
                        list.AddItem(item);
                        item = new CommodityItem("Raw Food", Level, 0);
                        list.AddItem(item);
                        break;
                    }
            }
            return list;
        }

        public int GetPriority(Industry aInd)
        {
            // Hands this cell's terrain type to the given industry, so the same industry can rank
            // differently on different cells.
            return aInd.GetPriority(TerType);
        }

        /// <summary>
        /// Checks Pop first, then Wood, Ore and Raw Food, and returns false at the first shortfall.
        /// For "v" the population requirement is cut by 50, so a popCost of 120 only needs 70 Pop.
        /// </summary>
        public static bool HaveEnoughMaterials(PlayerItem aPlayer, string ind, int woodCost, int oreCost, int foodCost, int popCost)
        {
            var aList = aPlayer.CommoditiesValue;
            if (ind == "v")
            {
                if (!aList.HaveEnough("Pop", popCost - 50))
                    return false;
            }
            else
            {
                if (!aList.HaveEnough("Pop", popCost))
                    return false;
            }

            if (!aList.HaveEnough("Wood", woodCost))
                return false;

            if (!aList.HaveEnough("Ore", oreCost))
                return false;

            if (!aList.HaveEnough("Raw Food", foodCost))
                return false;

            return true;
        }

        //********************************************
        public static CommodityList BuildCostList(int woodCost, int oreCost, int foodCost, int popCost)
        {
            // Only costs above zero become entries, so (10, 0, 5, 0) gives Wood 10 and Raw Food 5,
            // and all zeros give an empty list.
            var aList = new CommodityList();
            if (woodCost > 0)
            {
                var item = new CommodityItem("Wood", woodCost, 0);
                aList.AddItem(item);
            }

            if (oreCost > 0)
            {
                var item = new CommodityItem("Ore", oreCost, 0);
                aList.AddItem(item);
            }

            if (foodCost > 0)
            {
                var item = new CommodityItem("Raw Food", foodCost, 0);
                aList.AddItem(item);
            }

            if (popCost > 0)
            {
                var item = new CommodityItem("Pop", popCost, 0);
                aList.AddItem(item);
            }

            return aList;
        }

        //********************************************
        public CommodityList GetProduce()
        {
            // A new Industry is built from the code and level on every call, and the result also
            // depends on this cell's terrain.
            var aInd = new Industry(IndType, Level);
            return aInd.GetProduce(TerType);
        }

        //********************************************
        //
        // This is a utility function - should have everything in one place

        public void SetHelpLines(out string aHelp1, out string aHelp2)
        {
            // The first line always carries position, terrain and elevation. The second depends on
            // the industry: "v" shows population and consumption, a naval yard shows only its
            // name, and other industries show production and consumption. Below level 1 the second
            // line is "Ruin" for "r" and empty otherwise.
            aHelp1 = "[" + Row + "," + Col + "] " + TerType + "- Elevation " + Elevation;
            
            if (Level > 0)
            {
                var aIndName = Industry.IndustryToString(IndType, SubType, Level);
                // Produce and consume strings are built for every industry above level 0, even in
                // the branches that leave them out.
                var aProduceStr = GetProduce().ToDescString();
                var aConsumeStr = GetConsume().ToDescString();

                if (IndType == "v")
                    aHelp2 = aIndName + " (Pop " + GetPopulation() + ", consumes " + aConsumeStr +")";
                else
                {
                    if (IsNavalYard())
                        aHelp2 = aIndName;
                    else
                        aHelp2 = aIndName + " (Produces " + aProduceStr + ", consumes " + aConsumeStr + ")";
                }
            }
            else
            {
                if (IndType == "r")
                    aHelp2 = "Ruin";
                else
                    aHelp2 = "";
            }
        }

        //********************************************
        public int GetPopulation()
        {
            var aInd = new Industry(IndType, Level);
            return aInd.GetPopulation();
        }

        //********************************************
        public string IndustryToString()
        {
            return Industry.IndustryToString(IndType, SubType, Level);
        }

        //********************************************
        public string CoordStr()
        {
            return "R" + Row + ",C" + Col;
        }

        //********************************************
        public Terrain.TerrainType GetTerrainByElevation()
        {
            return Terrain.GetTerrainByElevation(Elevation);
        }

        /// <summary>
        /// Deep water counts as too deep every time. Shallow water counts as too deep unless this
        /// cell holds a naval yard. Every other terrain returns false.
        /// </summary>
        internal bool IsWaterTooDeep()
        {
            var aType = GetTerrainByElevation();
            if (aType == Terrain.TerrainType.DEEP_WATER)
                return true;

            if (aType == Terrain.TerrainType.SHALLOW_WATER && !IsNavalYard())
                return true;

            return false;
        }

        //********************************************
        public Brush GetTerrainColor()
        {
            return Terrain.GetTerrainColor(TerType);
        }

        //********************************************
        public string GetImageRelPath(
            int aSize,
            out double aOpacity)
        {
            return GetImageRelPath(TerType, IndType, SubType, Level, aSize, out aOpacity);
        }

        //********************************************
        public static string GetImageRelPath(
            Terrain.TerrainType aType,
            string aIndustry,
            string aSubType,
            int aLevel,
            int aSize,
            out double aOpacity)
        {
            // Opacity stays 1.0 unless the terrain image is chosen, in which case Terrain supplies
            // it.
            aOpacity = 1.0;

            // Only levels 1 to 4 keep their number in the file name, and any other level becomes
            // 0: level 7 or -1 gives 0.
            int aAdjLevel = 0;
            switch (aLevel)
            {
                case 1:
                case 2:
                case 3:
                case 4:
                    aAdjLevel = aLevel;
                    break;
            }

            // Get base name of image, but don't show Level too low, that level 0
            string aBaseName = Industry.GetImageBaseNameFromTypeSubType(aIndustry, aSubType, aLevel);
            // An industry image takes precedence. The terrain image is only a fallback for sizes
            // above 10, so a cell with no industry image at size 10 or below returns null.
            if (aBaseName == null)
            {
                if (aSize > 10)
                    aBaseName = Terrain.GetImageBaseNameFromTerrain(aType, out aOpacity);
            }

            // Base name not found
            if (aBaseName == null)
                return null;

            // No level number for level-0 base names
            if (Industry.IsBaseNameLevel0(aBaseName))
                aAdjLevel = 0;

            // Special case for bitblock
            if (aSize == 10)
                return "Images/" + "gen_10.png";

            // For a made-up base name "abc" at level 3 and size 32, this gives
            // "Images/abc3_32.png". At size 10 the shared "Images/gen_10.png" is returned before
            // this line is reached, but only once some base name has been found.
            return "Images/" + aBaseName + aAdjLevel + "_" + aSize + ".png";
        }

        //********************************************
        public bool IsNavalYard()
        {
            return Industry.IsNavalYard(IndType);
        }

        //********************************************
        public bool IsShipYard()
        {
            return Industry.IsShipYard(IndType);
        }

        //********************************************
        public bool IsSubYard()
        {
            return Industry.IsSubYard(IndType);
        }

        //********************************************
        public bool IsAirYard()
        {
            return Industry.IsAirYard(IndType);
        }

        //********************************************
        public bool IsZapper()
        {
            // Unlike the yard checks, which go through Industry, this one compares the code
            // directly.
            return (IndType == "z");
        }

        //********************************************
        // Build image on fly, for collection
        public Rectangle GetSquareImage(int pixSize, string aTypeImgName,
            out double aOpacity
            )
        {
            // Forwards this cell's terrain and industry fields to the static overload.
            return GetSquareImage(TerType, IndType, SubType, Level, pixSize, aTypeImgName,
                out aOpacity
                );
        }

        //********************************************
        public BitmapImage GetSquareBitmap(int pixSize, string aTypeImgName,
            out double aOpacity)
        {
            // Forwards this cell's fields to the static loader below.
            return GetSquareBitmap(TerType, IndType, SubType, Level, pixSize, aTypeImgName, out aOpacity);
        }

        //********************************************
        public static BitmapImage GetSquareBitmap(Terrain.TerrainType aType,
            string aIndustry, string aSubType, int aLevel,
            int pixSize, string aTypeImgName,
            out double aOpacity
            )
        {
            // Regular colored square (sea, hills, etc)
            string aImagePath = GetImageRelPath(aType, aIndustry, aSubType, aLevel, pixSize,
                out aOpacity
                );

            // No image
            if (aImagePath == null)
                return null;

            // Image relative to the application's resources
            Uri aUri = new Uri("pack://application:,,,/" + aImagePath);
            return new BitmapImage(aUri);
        }

        //********************************************
        public static Rectangle GetSquareImage(Terrain.TerrainType aType, 
            string aIndustry, string aSubType, int aLevel,
            int pixSize, string aTypeImgName, 
            out double aOpacity
            )
        {
            var aBitmap = GetSquareBitmap(aType, aIndustry, aSubType, aLevel, pixSize, aTypeImgName, out aOpacity);
            // If no image path was found, the caller gets null and no Rectangle is created.
            if (aBitmap == null)
                return null;

            return WpfGameLib.RectCanvas.CreateImageRectangle(aBitmap, aTypeImgName, aTypeImgName);
        }
    }
}
