using System;
using System.Collections.Generic;
using System.Linq;

namespace PlopLib
{
	/// <summary>describes type of industry. </summary>
	public class Industry
	{
		/// <summary>
		/// Priorities work as percentages in the production formulas, so 150 gives 1.5 times the
		/// base output, 50 gives half, and 0 gives nothing.
		/// </summary>
		public const int PRIORITY_OPTIMUM = 150;
		public const int PRIORITY_NORMAL = 100;
		public const int PRIORITY_LOW = 50;
		public const int PRIORITY_BAD = 0;

		/// <summary>Garrison Cross, really just the community </summary>
		public const string TYPE_GCROSS = "gcr";
		/// <summary>Economic Cross, really just the community </summary>
		public const string TYPE_ECROSS = "ecr";
		/// <summary>Radiation Death. Really, the industry type doesn't matter: the display image designates this situation </summary>
		public const string TYPE_SKULL = "sk";
		/// <summary>Carving out land. Really, the industry type doesn't matter: the display image designates this situation  </summary>
		public const string TYPE_BEAM = "b";
		/// <summary>"dot", the indicator that there is no industry in this square </summary>
		public const string TYPE_NONE = ".";
		/// <summary>an agricultural industry: garden, farm, or ag complex</summary>
		public const string TYPE_FARM = "f";
		/// <summary>a mining industry: pit, mine, or mining complex</summary>
		public const string TYPE_MINE = "m";
		/// <summary>a ruined area: level 0, ruin1, ruin2, ruin3</summary>
		public const string TYPE_RUIN = "r";
		/// <summary>human habitation: level 1,2 or 3: or if you prefer, cabin, village, town, or city</summary>
		public const string TYPE_VILLAGE = "v";
		/// <summary>a woodcutting industry: woodcutter, sawmill, or lumberyard</summary>
		public const string TYPE_WOODCUT = "w";
		/// <summary>clear a square of industry or rublle, making it ready to be rebuilt upon</summary>
		public const string TYPE_BULLDOZE = "x";
		/// <summary>a decidedly human structure which interferes with the growth of communities</summary>
		public const string TYPE_ZAPPER = "z";

		/// <summary>idle naval yard, level 1 </summary>
		public const string TYPE_SAIL = "sail";
		/// <summary>command a naval yard to devolve and revert to sailing ships </summary>
		public const string TYPE_SAILDOWN = "saildown";
		/// <summary>idle naval yard, level 2 </summary>
		public const string TYPE_STEAM = "steam";
		/// <summary>command a naval yard to graduate to level 2 </summary>
		public const string TYPE_STEAMUP = "steamup";
		/// <summary>idle submarine yard, level 1 </summary>
		public const string TYPE_SUB = "sub";
		/// <summary>command a submarine yard to graduate to level 2 </summary>
		public const string TYPE_SUBUP = "subup";
		/// <summary>not yet implemented </summary>
		public const string TYPE_RANDOM = "random";

		/// <summary>idle air yard building balloons </summary>
		public const string TYPE_AIRB = "airb";
		/// <summary>command an air yard to revert to balloons </summary>
		public const string TYPE_AIRBDOWN = "airbdown";
		/// <summary>idle air yard building airships </summary>
		public const string TYPE_AIRC = "airc";
		/// <summary>industry designator of a city of airships (communities which produce airships) </summary>
		public const string TYPE_AIRCUP = "aircup";

		/// <summary> A shipyard made out of a valid board indicator, as opposed to a level the player has given permission to build </summary>
		public const string TYPE_SHIP1_1 = "ship1_1";
		/// <summary> A shipyard made out of a valid board indicator, as opposed to a level the player has given permission to build </summary>
		public const string TYPE_SHIP1_2 = "ship1_2";
		/// <summary> A shipyard made out of a valid board indicator, as opposed to a level the player has given permission to build </summary>
		public const string TYPE_SHIP1_3 = "ship1_3";
		/// <summary> A name which identifies which kind of industry a square holds. Used in computer processing, does not appear anywhere as text </summary>
		public const string TYPE_SHIP2_1 = "ship2_1";
		/// <summary> A name which identifies which kind of industry a square holds. Used in computer processing, does not appear anywhere as text </summary>
		public const string TYPE_SHIP2_2 = "ship2_2";
		/// <summary> A name which identifies which kind of industry a square holds. Used in computer processing, does not appear anywhere as text </summary>
		public const string TYPE_SHIP2_3 = "ship2_3";
		/// <summary> A shipyard made out of a valid board indicator, as opposed to a level the player has given permission to build </summary>
		public const string TYPE_SHIP3_1 = "ship3_1";
		/// <summary> A shipyard made out of a valid board indicator, as opposed to a level the player has given permission to build </summary>
		public const string TYPE_SHIP3_2 = "ship3_2";
		/// <summary> A shipyard made out of a valid board indicator, as opposed to a level the player has given permission to build </summary>
		public const string TYPE_SHIP3_3 = "ship3_3";
		/// <summary> A shipyard made out of a valid board indicator, as opposed to a level the player has given permission to build </summary>
		public const string TYPE_SHIP4_1 = "ship4_1";
		/// <summary> A shipyard made out of a valid board indicator, as opposed to a level the player has given permission to build </summary>
		public const string TYPE_SHIP4_2 = "ship4_2";
		/// <summary> A shipyard made out of a valid board indicator, as opposed to a level the player has given permission to build </summary>
		public const string TYPE_SHIP4_3 = "ship4_3";

		/// <summary> A shipyard made out of a valid board indicator, as opposed to a level the player has given permission to build </summary>
		public const string TYPE_SUB1_1 = "sub1_1";
		/// <summary> A shipyard made out of a valid board indicator, as opposed to a level the player has given permission to build </summary>
		public const string TYPE_SUB1_2 = "sub1_2";
		/// <summary> A shipyard made out of a valid board indicator, as opposed to a level the player has given permission to build </summary>
		public const string TYPE_SUB1_3 = "sub1_3";
		/// <summary> A shipyard made out of a valid board indicator, as opposed to a level the player has given permission to build </summary>
		public const string TYPE_SUB1_4 = "sub1_4";
		/// <summary> A shipyard made out of a valid board indicator, as opposed to a level the player has given permission to build </summary>
		public const string TYPE_SUB2_1 = "sub2_1";
		/// <summary> A shipyard made out of a valid board indicator, as opposed to a level the player has given permission to build </summary>
		public const string TYPE_SUB2_2 = "sub2_2";
		/// <summary> A shipyard made out of a valid board indicator, as opposed to a level the player has given permission to build </summary>
		public const string TYPE_SUB2_3 = "sub2_3";
		/// <summary> A shipyard made out of a valid board indicator, as opposed to a level the player has given permission to build </summary>
		public const string TYPE_SUB2_4 = "sub2_4";
		/// <summary> A shipyard made out of a valid board indicator, as opposed to a level the player has given permission to build </summary>
		public const string TYPE_SUB3_1 = "sub3_1";
		/// <summary> A shipyard made out of a valid board indicator, as opposed to a level the player has given permission to build </summary>
		public const string TYPE_SUB3_2 = "sub3_2";
		/// <summary> A shipyard made out of a valid board indicator, as opposed to a level the player has given permission to build </summary>
		public const string TYPE_SUB3_3 = "sub3_3";
		/// <summary> A shipyard made out of a valid board indicator, as opposed to a level the player has given permission to build </summary>
		public const string TYPE_SUB3_4 = "sub3_4";

		/// <summary> An airship shipyard made out of a valid board indicator, as opposed to a level the player has given permission to build </summary>
		public const string TYPE_AIR1_1 = "air1_1";
		/// <summary> An airship shipyard made out of a valid board indicator, as opposed to a level the player has given permission to build </summary>
		public const string TYPE_AIR1_2 = "air1_2";
		/// <summary> An airship shipyard made out of a valid board indicator, as opposed to a level the player has given permission to build </summary>
		public const string TYPE_AIR1_3 = "air1_3";
		/// <summary> An airship shipyard made out of a valid board indicator, as opposed to a level the player has given permission to build </summary>
		public const string TYPE_AIR1_4 = "air1_4";
		/// <summary> An airship shipyard made out of a valid board indicator, as opposed to a level the player has given permission to build </summary>
		public const string TYPE_AIR2_1 = "air2_1";
		/// <summary> An airship shipyard made out of a valid board indicator, as opposed to a level the player has given permission to build </summary>
		public const string TYPE_AIR2_2 = "air2_2";
		/// <summary> An airship shipyard made out of a valid board indicator, as opposed to a level the player has given permission to build </summary>
		public const string TYPE_AIR2_3 = "air2_3";
		/// <summary> An airship shipyard made out of a valid board indicator, as opposed to a level the player has given permission to build </summary>
		public const string TYPE_AIR2_4 = "air2_4";

		/// <summary>The kind of industry in this square.</summary> 
		public string IndType { get; set; }
		/// <summary>a type of shipyard or airyard: Sail, Steam, Sub, Air </summary>
		public string SubType { get; set; }
		/// <summary>which square is this, in the group of four needed to hold a shipyard? </summary>
		public int SquareNumber { get; set; }
		/// <summary>The level of this industry</summary> 
		public int Level { get; set; }

		/// <summary>default constructor </summary>
		public Industry()
		{
			IndType = Industry.TYPE_NONE;
			SubType = Industry.TYPE_NONE;
			// The default constructor sets SquareNumber to 1, while the non-ship constructor below
			// sets -1.
			SquareNumber = 1;
			Level = 0;
		}
		/// <summary>constructor </summary> 
		public Industry(string aIndType, string aSubType, int aSquareNumber, int aLevel)
		{
			this.IndType = aIndType;
			this.SubType = aSubType;
			this.SquareNumber = aSquareNumber;
			this.Level = aLevel;
		}
		/// <summary>constructor, make a non-ship industry </summary>
		public Industry(string aIndType, int aLevel)
		{
			this.IndType = aIndType;
			this.SubType = Industry.TYPE_NONE;
			this.SquareNumber = -1;	// non-ship industry has no shipyard square
			this.Level = aLevel;
		}
		/// <summary>constructor, from a catenation string </summary>
		public Industry(string aIdentity)
		{
			string indType;
			string subType;
			int squareNumber;
			int level;
			Industry.FromIdentityString(aIdentity, out indType, out subType, out squareNumber, out level);
			this.IndType = indType;
			this.SubType = subType;
			this.SquareNumber = squareNumber;
			this.Level = level;
		}
		/// <summary>constructor, copy constructor </summary>
		public Industry(Industry aFrom)
		{
			this.IndType = aFrom.IndType;
			this.SubType = aFrom.SubType;
			this.SquareNumber = aFrom.SquareNumber;
			this.Level = aFrom.Level;
		}
		/// <summary>overrides Object method, returns values making up the structure </summary>
		public override string ToString()
		{
			return "IndType='" + (this.IndType ?? "null") + "', SubType='" + (this.SubType ?? "null") +
				"', SquareNumber=" + this.SquareNumber +
				", Level=" + this.Level;
		}
		/// <summary>the catenation of the components of this industry</summary>
		public string ToIdentityString()
		{
			return Industry.ToIdentityString(this.IndType, this.SubType, this.SquareNumber, this.Level);
		}

		/// <summary>Make a catenation from the arguments given</summary>
		public static string ToIdentityString(string aIndType, string aSubType, int aSquareNumber, int aLevel)
		{
			// The layout is "type;subtype;square;level", for example "f;.;-1;2" for a level 2 farm
			// built with the two-argument constructor.
			return aIndType + ";" + aSubType + ";" + aSquareNumber + ";" + aLevel;
		}
		/// <summary>Take a catenation apart, putting the components into the given variables</summary>
		public static void FromIdentityString(string aIdentity, out string aIndType, out string aSubType, out int aSquareNumber, out int aLevel)
		{
			// A string with fewer than four parts gives null types and -1 numbers instead of
			// throwing. Extra parts are ignored, and a non-integer number field makes int.Parse
			// throw FormatException. A type containing ';' does not survive the round trip.
			string[] parts = aIdentity.Split(';');
			if (parts.Length < 4)
			{
				aIndType = null;
				aSubType = null;
				aSquareNumber = -1;
				aLevel = -1;
				return;
			}
			aIndType = parts[0];
			aSubType = parts[1];
			aSquareNumber = int.Parse(parts[2]);
			aLevel = int.Parse(parts[3]);
		}

		/// <summary>Finds the sprite name (not including file name extention) from industry, subtype, and level.</summary> 
		internal static string GetImageBaseNameFromTypeSubType(string aIndustry, string aSubType, int aLevel)
		{
			string baseName;
			switch (aIndustry)
			{
			case TYPE_SAIL:
				baseName = "ship";
				break;
			case TYPE_STEAM:
				// Steam at level 0 or 1 shares the sailing ship sprite, and only level 2 and above
				// shows the steam sprite.
				if (aLevel < 2)
					baseName = "ship";
				else
					baseName = TYPE_STEAM;
				break;
			case TYPE_SHIP1_1:
			case TYPE_SHIP1_2:
			case TYPE_SHIP1_3:
			case TYPE_SHIP2_1:
			case TYPE_SHIP2_2:
			case TYPE_SHIP2_3:
			case TYPE_SHIP3_1:
			case TYPE_SHIP3_2:
			case TYPE_SHIP3_3:
			case TYPE_SHIP4_1:
			case TYPE_SHIP4_2:
			case TYPE_SHIP4_3:
				// Up and down commands take priority over the built mode. Only level 2 and above
				// shows the advanced sprite; any other SubType, the sail mode included, falls back
				// to the plain ship sprite.
				if (aSubType == TYPE_STEAMUP)
					baseName = Industry.TYPE_STEAMUP;
				else if (aSubType == TYPE_SAILDOWN)
					baseName = "shipdown";
				else if (aSubType == TYPE_STEAM && aLevel > 1)
					baseName = TYPE_STEAM;
				else
					baseName = "ship";
				break;
			case TYPE_SUB1_1:
			case TYPE_SUB1_2:
			case TYPE_SUB1_3:
			case TYPE_SUB1_4:
			case TYPE_SUB2_1:
			case TYPE_SUB2_2:
			case TYPE_SUB2_3:
			case TYPE_SUB2_4:
			case TYPE_SUB3_1:
			case TYPE_SUB3_2:
			case TYPE_SUB3_3:
			case TYPE_SUB3_4:
				// Sub yards use the same "shipdown" sprite as ship yards when the downgrade
				// command is given.
				if (aSubType == TYPE_SUBUP)
					baseName = TYPE_SUBUP;
				else if (aSubType == TYPE_SAILDOWN)
					baseName = "shipdown";
				else if (aSubType == TYPE_SUB && aLevel > 1)
					baseName = TYPE_SUB;
				else
					baseName = "nship";
				break;
			case TYPE_AIR1_1:
			case TYPE_AIR1_2:
			case TYPE_AIR1_3:
			case TYPE_AIR1_4:
			case TYPE_AIR2_1:
			case TYPE_AIR2_2:
			case TYPE_AIR2_3:
			case TYPE_AIR2_4:
				if (aSubType == TYPE_AIRCUP)
					baseName = TYPE_AIRCUP;
				else if (aSubType == TYPE_AIRBDOWN)
					baseName = TYPE_AIRBDOWN;
				else if (aSubType == TYPE_AIRC && aLevel > 1)
					baseName = TYPE_AIRC;
				else
					baseName = TYPE_AIRB;
				break;
			case TYPE_RUIN:
				baseName = "ruin";
				break;
			case TYPE_FARM:
				baseName = "farm";
				break;
			case TYPE_MINE:
				baseName = "mine";
				break;
			case TYPE_WOODCUT:
				baseName = "woodcut";
				break;
			case TYPE_ZAPPER:
				baseName = "zap";
				break;
			case TYPE_VILLAGE:
				baseName = "village";
				break;
			case TYPE_GCROSS:
				baseName = "cross";
				break;
			case TYPE_ECROSS:
				baseName = "cross";
				break;
			case TYPE_BEAM:
				baseName = "beam";
				break;
			case TYPE_SKULL:
				baseName = "skull";
				break;
			default:
				baseName = null;
				break;
			}
			return baseName;
		}

		/// <summary>true when the sprite base name shows a square with no built industry (level 0) </summary>
		public static bool IsBaseNameLevel0(string baseName)
		{
			return baseName == "ruin" || baseName == "empty";
		}

		/// <summary>the wood, ore, food and population this industry costs to build </summary>
		public void GetBuildCost(out int woodCost, out int oreCost, out int foodCost, out int popCost)
		{
			Industry.GetBuildCost(this.IndType, this.SubType, this.Level, out woodCost, out oreCost, out foodCost, out popCost);
		}
		/// <summary>the wood, ore, food and population the given industry costs to build</summary>
		public static void GetBuildCost(string ind, string aSubType, int level, out int woodCost, out int oreCost, out int foodCost, out int popCost)
		{
			woodCost = 0;
			oreCost = 0;
			foodCost = 0;
			popCost = 0;
			switch (ind)
			{
			case TYPE_SHIP1_1:
			case TYPE_SHIP2_1:
			case TYPE_SHIP3_1:
			case TYPE_SHIP4_1:
			case TYPE_SUB1_1:
			case TYPE_SUB2_1:
			case TYPE_SUB3_1:
			case TYPE_AIR1_1:
			case TYPE_AIR2_1:
				GetShipyardBuildCost(ind, aSubType, level, out woodCost, out oreCost, out foodCost, out popCost);
				return;
			case TYPE_VILLAGE:
			case TYPE_FARM:
			case TYPE_MINE:
			case TYPE_WOODCUT:
			case TYPE_ZAPPER:
				// When the cost table has no entry for a buildable industry, the error box is
				// shown and zero costs are returned. Shipyards fall back to zeros without any
				// message.
				if (!GetIndBuildCost(ind, aSubType, level, out woodCost, out oreCost, out foodCost, out popCost))
					CommonLib.ResultBox.ShowError("Unable to find cost for '" + ind + "," + aSubType + "," + level + "' combination");
				return;
			default:
				return;
			}
		}
		static bool GetIndBuildCost(string aIndType, string aSubType, int aLevel, out int woodCost, out int oreCost, out int foodCost, out int popCost)
		{
			woodCost = 0;
			oreCost = 0;
			foodCost = 0;
			popCost = 0;
			IndCostItem indCostItem = Utility.IndCostL.GetCombo(aIndType, aSubType, aLevel);
			if (indCostItem == null)
				return false;
			woodCost = indCostItem.WoodCostValue;
			oreCost = indCostItem.OreCostValue;
			foodCost = indCostItem.FoodCostValue;
			popCost = indCostItem.PopCostValue;
			return true;
		}
		static void GetShipyardBuildCost(string aIndType, string aSubType, int aLevel, out int woodCost, out int oreCost, out int foodCost, out int popCost)
		{
			woodCost = 0;
			oreCost = 0;
			foodCost = 0;
			popCost = 0;
			IndCostItem indCostItem = Utility.IndCostL.GetCombo(aIndType, aSubType, aLevel);
			if (indCostItem != null)
			{
				woodCost = indCostItem.WoodCostValue;
				oreCost = indCostItem.OreCostValue;
				foodCost = indCostItem.FoodCostValue;
				popCost = indCostItem.PopCostValue;
			}
		}
		/// <summary>
		/// The population cost is 2 per level for farm, mine, woodcutter and zapper, so level 3
		/// costs 6. Every other industry costs 0. This is separate from the cost table used by
		/// GetBuildCost.
		/// </summary>
		public static int GetPopCost(string industry, int level)
		{
			switch (industry)
			{
				case "f":
				case "m":
				case "w":
				case "z":
					return 2 * level;
			}
			return 0;
		}

		/// <summary>picks a label for a new industry, which determines the basic look of a square with that industry </summary>
		public static string GetRandomIndustry()
		{
			// Next(100) returns 0 to 99. Values 81 to 99 give a village (19%), 56 to 80 a mine
			// (25%), 31 to 55 a woodcutter (25%) and 0 to 30 a farm (31%).
			int roll = Utility.rnd.Next(100);
			if (roll > 80)
				return "v";
			if (roll > 55)
				return "m";
			if (roll > 30)
				return "w";
			return "f";
		}

		/// <summary>Get the ammount of commodities which this industry can make. </summary>

		public CommodityList GetProduce(Terrain.TerrainType aTerrain)
		{
			return Industry.GetProduce(IndType, Level, aTerrain);
		}
		public static CommodityList GetProduce(string aIndustry, int aLevel, Terrain.TerrainType aTerrain)
		{
			CommodityList cl = new CommodityList();
			CommodityItem ci;
			switch (aIndustry)
			{
			case TYPE_FARM:
				ci = new CommodityItem("Raw Food", GetFarmProductionAmount(aLevel, aTerrain), 0);
				cl.AddItem(ci);
				return cl;
			case TYPE_MINE:
				ci = new CommodityItem("Ore", GetMineProductionAmount(aLevel, aTerrain), 0);
				cl.AddItem(ci);
				return cl;
			case TYPE_WOODCUT:
				ci = new CommodityItem("Wood", GetWoodcutterProductionAmount(aLevel, aTerrain), 0);
				cl.AddItem(ci);
				return cl;
			case TYPE_VILLAGE:
			case TYPE_ZAPPER:
				return cl;
			default:
				return cl;
			}
		}

		/// <summary>
		/// The base output for levels 1, 2 and 3 is 10, 20 and 40, and 0 for any other level. It is
		/// then scaled by the terrain priority as a percentage, where PRIORITY_NORMAL 100 means no
		/// change.
		/// </summary>
		public static int GetWoodcutterProductionAmount(int aLevel, Terrain.TerrainType aTerrain)
		{
			int ret;
			switch (aLevel)
			{
			case 1:
				ret = 10;
				break;
			case 2:
				ret = 20;
				break;
			case 3:
				ret = 40;
				break;
			default:
				ret = 0;
				break;
			}

			double terrainGain = Terrain.GetWoodcutterProductionPriority(aTerrain);
			// The division by 100.0 treats priority as a percentage, and the cast truncates the
			// result. For example level 3 on PRIORITY_OPTIMUM terrain gives 40*150/100 = 60, and
			// level 1 at priority 50 gives 5.
			double effectiveGain = ret * terrainGain / 100.0;
			ret = (int)effectiveGain;

			return ret;
		}
		/// <summary>
		/// This uses the same level table and percentage scaling as the woodcutter, but with the
		/// farm priority for the terrain.
		/// </summary>
		public static int GetFarmProductionAmount(int aLevel, Terrain.TerrainType aTerrain)
		{
			int ret;
			switch (aLevel)
			{
			case 1:
				ret = 10;
				break;
			case 2:
				ret = 20;
				break;
			case 3:
				ret = 40;
				break;
			default:
				ret = 0;
				break;
			}

			double terrainGain = Terrain.GetFarmProductionPriority(aTerrain);
			double effectiveGain = ret * terrainGain / 100.0;
			ret = (int)effectiveGain;

			return ret;
		}
		/// <summary>
		/// This uses the same level table and percentage scaling as the woodcutter, but with the
		/// mine priority for the terrain.
		/// </summary>
		public static int GetMineProductionAmount(int aLevel, Terrain.TerrainType aTerrain)
		{
			int ret;
			switch (aLevel)
			{
			case 1:
				ret = 10;
				break;
			case 2:
				ret = 20;
				break;
			case 3:
				ret = 40;
				break;
			default:
				ret = 0;
				break;
			}

			double terrainGain = Terrain.GetMineProductionPriority(aTerrain);
			double effectiveGain = ret * terrainGain / 100.0;
			ret = (int)effectiveGain;

			return ret;
		}

		public bool IsNavalYard()
		{
			return Industry.IsNavalYard(this.IndType);
		}
		/// <summary>simplify life a bit. bool </summary>
		public static bool IsNavalYard(string aIndustry)
		{
			if (Industry.IsShipYard(aIndustry) || Industry.IsSubYard(aIndustry))
				return true;
			return Industry.IsAirYard(aIndustry);
		}
		public bool IsShipYard()
		{
			return Industry.IsShipYard(this.IndType);
		}
		/// <summary>simplify life a bit </summary>
		public static bool IsShipYard(string aIndustry)
		{
			// Ship, sub and air yards all share shipyard numbers 1 to 4, so the number alone
			// cannot tell the kinds apart. The base yard id does, and squareNumber > 0 holds only
			// for strings IndustryComponents recognises, so any other industry type gives false.
			int shipyardNumber;
			int squareNumber;
			string baseYard;
			Industry.IndustryComponents(aIndustry, out shipyardNumber, out squareNumber, out baseYard);
			// Any square of the yard answers true, not only the base square. For example "ship2_3"
			// maps to base "ship2_1", which IsShipBase accepts.
			return squareNumber > 0 && Industry.IsShipBase(baseYard);
		}
		/// <summary>simplify life a bit </summary>
		public static bool IsShipBase(string aBaseyard)
		{
			return aBaseyard == TYPE_SHIP1_1 || aBaseyard == TYPE_SHIP2_1 || aBaseyard == TYPE_SHIP3_1 || aBaseyard == TYPE_SHIP4_1;
		}
		public bool IsAirYard()
		{
			return Industry.IsAirYard(this.IndType);
		}
		/// <summary>simplify life a bit </summary>
		public static bool IsAirYard(string aIndustry)
		{
			int shipyardNumber;
			int squareNumber;
			string baseYard;
			Industry.IndustryComponents(aIndustry, out shipyardNumber, out squareNumber, out baseYard);
			return squareNumber > 0 && Industry.IsAirBase(baseYard);
		}
		/// <summary>simplify life a bit. bool </summary>
		public static bool IsAirBase(string aBaseyard)
		{
			return aBaseyard == TYPE_AIR1_1 || aBaseyard == TYPE_AIR2_1;
		}
		public bool IsSubYard()
		{
			return Industry.IsSubYard(this.IndType);
		}
		/// <summary>simplify life a bit </summary>
		public static bool IsSubYard(string aIndustry)
		{
			int shipyardNumber;
			int squareNumber;
			string baseYard;
			Industry.IndustryComponents(aIndustry, out shipyardNumber, out squareNumber, out baseYard);
			return squareNumber > 0 && Industry.IsSubBase(baseYard);
		}
		/// <summary>simplify life a bit. bool </summary>
		public static bool IsSubBase(string aBaseyard)
		{
			return aBaseyard == TYPE_SUB1_1 || aBaseyard == TYPE_SUB2_1 || aBaseyard == TYPE_SUB3_1;
		}

		/// <summary>the shipyard id identifies how many yards exist in the game </summary>
		public static string GetShipYardBaseId(string aIndustry)
		{
			int dummy1;
			int dummy2;
			string ydId1;
			Industry.IndustryComponents(aIndustry, out dummy1, out dummy2, out ydId1);
			return ydId1;
		}

		/// <summary>the shipyard base id ignores intracity yards </summary>
		public static string GetShipYardBaseBaseId(string aIndustry)
		{
			int dummy1;
			int dummy2;
			string ydId1;
			IndustryComponents(aIndustry, out dummy1, out dummy2, out ydId1);
			switch (ydId1)
			{
			case TYPE_SHIP1_1:
			case TYPE_SHIP2_1:
			case TYPE_SHIP3_1:
			case TYPE_SHIP4_1:
				return TYPE_SHIP1_1;
			case TYPE_SUB1_1:
			case TYPE_SUB2_1:
			case TYPE_SUB3_1:
				return TYPE_SUB1_1;
			case TYPE_AIR1_1:
			case TYPE_AIR2_1:
				return TYPE_AIR1_1;
			default:
				return ydId1;
			}
		}

		/// <summary>
		/// The ids of squares 2 to 4 follow from the base id. ydId4 stays null for ship yards,
		/// which have only three squares, and ydId5 is never set. This returns false unless aYardId
		/// is a square-1 base id.
		/// </summary>
		public static bool GetYardIds(string aYardId, out string ydId2, out string ydId3, out string ydId4, out string ydId5)
		{
			ydId2 = null;
			ydId3 = null;
			ydId4 = null;
			ydId5 = null;
			switch (aYardId)
			{
			case TYPE_SHIP1_1:
				ydId2 = TYPE_SHIP1_2;
				ydId3 = TYPE_SHIP1_3;
				return true;
			case TYPE_SHIP2_1:
				ydId2 = TYPE_SHIP2_2;
				ydId3 = TYPE_SHIP2_3;
				return true;
			case TYPE_SHIP3_1:
				ydId2 = TYPE_SHIP3_2;
				ydId3 = TYPE_SHIP3_3;
				return true;
			case TYPE_SHIP4_1:
				ydId2 = TYPE_SHIP4_2;
				ydId3 = TYPE_SHIP4_3;
				return true;
			case TYPE_SUB1_1:
				ydId2 = TYPE_SUB1_2;
				ydId3 = TYPE_SUB1_3;
				ydId4 = TYPE_SUB1_4;
				return true;
			case TYPE_SUB2_1:
				ydId2 = TYPE_SUB2_2;
				ydId3 = TYPE_SUB2_3;
				ydId4 = TYPE_SUB2_4;
				return true;
			case TYPE_SUB3_1:
				ydId2 = TYPE_SUB3_2;
				ydId3 = TYPE_SUB3_3;
				ydId4 = TYPE_SUB3_4;
				return true;
			case TYPE_AIR1_1:
				ydId2 = TYPE_AIR1_2;
				ydId3 = TYPE_AIR1_3;
				ydId4 = TYPE_AIR1_4;
				return true;
			case TYPE_AIR2_1:
				ydId2 = TYPE_AIR2_2;
				ydId3 = TYPE_AIR2_3;
				ydId4 = TYPE_AIR2_4;
				return true;
			default:
				return false;
			}
		}

		/// <summary>use industry id of any one shipyard square, to find the shipyard id's of all squares </summary>
		public static List<string> GetYardNamesFromIndustry(string aIndType)
		{
			// fixed yard
			int shipyardNumber;
			int squareNumber;
			string baseYard;
			Industry.IndustryComponents(aIndType, out shipyardNumber, out squareNumber, out baseYard);
			// A non-yard id leaves shipyardNumber at -1, which this check uses to return early.
			if (shipyardNumber < 1)
				return new List<string>();
			if (baseYard == TYPE_SHIP1_1)
				return new List<string> { TYPE_SHIP1_1, TYPE_SHIP1_2, TYPE_SHIP1_3 };
			if (baseYard == TYPE_SHIP2_1)
				return new List<string> { TYPE_SHIP2_1, TYPE_SHIP2_2, TYPE_SHIP2_3 };
			if (baseYard == TYPE_SHIP3_1)
				return new List<string> { TYPE_SHIP3_1, TYPE_SHIP3_2, TYPE_SHIP3_3 };
			if (baseYard == TYPE_SHIP4_1)
				return new List<string> { TYPE_SHIP4_1, TYPE_SHIP4_2, TYPE_SHIP4_3 };
			if (baseYard == TYPE_SUB1_1)
				return new List<string> { TYPE_SUB1_1, TYPE_SUB1_2, TYPE_SUB1_3, TYPE_SUB1_4 };
			if (baseYard == TYPE_SUB2_1)
				return new List<string> { TYPE_SUB2_1, TYPE_SUB2_2, TYPE_SUB2_3, TYPE_SUB2_4 };
			if (baseYard == TYPE_SUB3_1)
				return new List<string> { TYPE_SUB3_1, TYPE_SUB3_2, TYPE_SUB3_3, TYPE_SUB3_4 };
			if (baseYard == TYPE_AIR1_1)
				return new List<string> { TYPE_AIR1_1, TYPE_AIR1_2, TYPE_AIR1_3, TYPE_AIR1_4 };
			if (baseYard == TYPE_AIR2_1)
				return new List<string> { TYPE_AIR2_1, TYPE_AIR2_2, TYPE_AIR2_3, TYPE_AIR2_4 };
			return new List<string>();
		}

		/// <summary>get the printable name of this subtype of shipyard. </summary> 
		public static string TypeToName(string shipType)
		{
			switch (shipType)
			{
			case TYPE_SAIL:
				return "Sailing Ship";
			case TYPE_SAILDOWN:
				return "Downgrade to Sailing Ship";
			case TYPE_STEAM:
				return "Steam Ship";
			case TYPE_STEAMUP:
				return "Upgrade to Steam Ship";
			case TYPE_SUB:
				return "Submarine";
			case TYPE_SUBUP:
				return "Upgrade to Submarine";
			case TYPE_AIRC:
				return "Airship";
			case TYPE_AIRCUP:
				return "Upgrade to Airship";
			case TYPE_AIRB:
				return "Balloon";
			case TYPE_AIRBDOWN:
				return "Downgrade to Balloon";
			default:
				return "Unknown";
			}
		}

		/// <summary>
		/// This is true only for square 1 of a yard, whose base id equals itself. For a non-yard id
		/// ydId1 is null, so the result is true only when aIndType is also null.
		/// </summary>
		public static bool IsShipyardBase(string aIndType)
		{
			int dummy1;
			int dummy2;
			string ydId1;
			Industry.IndustryComponents(aIndType, out dummy1, out dummy2, out ydId1);
			return aIndType == ydId1;
		}
		/// <summary>get the number, square number, and base id, when given a combined industry id </summary>
		public static void IndustryComponents(string industry, out int aShipyardNumber, out int aSquareNumber, out string aBaseYard)
		{
			aShipyardNumber = -1;
			aSquareNumber = -1;
			aBaseYard = null;
			switch (industry)
			{
			// Ship yards span squares 1 to 3, while sub and air yards span squares 1 to 4.
			// GetYardIds, GetYardNamesFromIndustry and AddShipyard rely on the same counts.
			case TYPE_SHIP1_1:
				aShipyardNumber = 1;
				aSquareNumber = 1;
				aBaseYard = TYPE_SHIP1_1;
				break;
			case TYPE_SHIP1_2:
				aShipyardNumber = 1;
				aSquareNumber = 2;
				aBaseYard = TYPE_SHIP1_1;
				break;
			case TYPE_SHIP1_3:
				aShipyardNumber = 1;
				aSquareNumber = 3;
				aBaseYard = TYPE_SHIP1_1;
				break;
			case TYPE_SHIP2_1:
				aShipyardNumber = 2;
				aSquareNumber = 1;
				aBaseYard = TYPE_SHIP2_1;
				break;
			case TYPE_SHIP2_2:
				aShipyardNumber = 2;
				aSquareNumber = 2;
				aBaseYard = TYPE_SHIP2_1;
				break;
			case TYPE_SHIP2_3:
				aShipyardNumber = 2;
				aSquareNumber = 3;
				aBaseYard = TYPE_SHIP2_1;
				break;
			case TYPE_SHIP3_1:
				aShipyardNumber = 3;
				aSquareNumber = 1;
				aBaseYard = TYPE_SHIP3_1;
				break;
			case TYPE_SHIP3_2:
				aShipyardNumber = 3;
				aSquareNumber = 2;
				aBaseYard = TYPE_SHIP3_1;
				break;
			case TYPE_SHIP3_3:
				aShipyardNumber = 3;
				aSquareNumber = 3;
				aBaseYard = TYPE_SHIP3_1;
				break;
			case TYPE_SHIP4_1:
				aShipyardNumber = 4;
				aSquareNumber = 1;
				aBaseYard = TYPE_SHIP4_1;
				break;
			case TYPE_SHIP4_2:
				aShipyardNumber = 4;
				aSquareNumber = 2;
				aBaseYard = TYPE_SHIP4_1;
				break;
			case TYPE_SHIP4_3:
				aShipyardNumber = 4;
				aSquareNumber = 3;
				aBaseYard = TYPE_SHIP4_1;
				break;
			case TYPE_SUB1_1:
				aShipyardNumber = 1;
				aSquareNumber = 1;
				aBaseYard = TYPE_SUB1_1;
				break;
			case TYPE_SUB1_2:
				aShipyardNumber = 1;
				aSquareNumber = 2;
				aBaseYard = TYPE_SUB1_1;
				break;
			case TYPE_SUB1_3:
				aShipyardNumber = 1;
				aSquareNumber = 3;
				aBaseYard = TYPE_SUB1_1;
				break;
			case TYPE_SUB1_4:
				aShipyardNumber = 1;
				aSquareNumber = 4;
				aBaseYard = TYPE_SUB1_1;
				break;
			case TYPE_SUB2_1:
				aShipyardNumber = 2;
				aSquareNumber = 1;
				aBaseYard = TYPE_SUB2_1;
				break;
			case TYPE_SUB2_2:
				aShipyardNumber = 2;
				aSquareNumber = 2;
				aBaseYard = TYPE_SUB2_1;
				break;
			case TYPE_SUB2_3:
				aShipyardNumber = 2;
				aSquareNumber = 3;
				aBaseYard = TYPE_SUB2_1;
				break;
			case TYPE_SUB2_4:
				aShipyardNumber = 2;
				aSquareNumber = 4;
				aBaseYard = TYPE_SUB2_1;
				break;
			case TYPE_SUB3_1:
				aShipyardNumber = 3;
				aSquareNumber = 1;
				aBaseYard = TYPE_SUB3_1;
				break;
			case TYPE_SUB3_2:
				aShipyardNumber = 3;
				aSquareNumber = 2;
				aBaseYard = TYPE_SUB3_1;
				break;
			case TYPE_SUB3_3:
				aShipyardNumber = 3;
				aSquareNumber = 3;
				aBaseYard = TYPE_SUB3_1;
				break;
			case TYPE_SUB3_4:
				aShipyardNumber = 3;
				aSquareNumber = 4;
				aBaseYard = TYPE_SUB3_1;
				break;
			case TYPE_AIR1_1:
				aShipyardNumber = 1;
				aSquareNumber = 1;
				aBaseYard = TYPE_AIR1_1;
				break;
			case TYPE_AIR1_2:
				aShipyardNumber = 1;
				aSquareNumber = 2;
				aBaseYard = TYPE_AIR1_1;
				break;
			case TYPE_AIR1_3:
				aShipyardNumber = 1;
				aSquareNumber = 3;
				aBaseYard = TYPE_AIR1_1;
				break;
			case TYPE_AIR1_4:
				aShipyardNumber = 1;
				aSquareNumber = 4;
				aBaseYard = TYPE_AIR1_1;
				break;
			case TYPE_AIR2_1:
				aShipyardNumber = 2;
				aSquareNumber = 1;
				aBaseYard = TYPE_AIR2_1;
				break;
			case TYPE_AIR2_2:
				aShipyardNumber = 2;
				aSquareNumber = 2;
				aBaseYard = TYPE_AIR2_1;
				break;
			case TYPE_AIR2_3:
				aShipyardNumber = 2;
				aSquareNumber = 3;
				aBaseYard = TYPE_AIR2_1;
				break;
			case TYPE_AIR2_4:
				aShipyardNumber = 2;
				aSquareNumber = 4;
				aBaseYard = TYPE_AIR2_1;
				break;
			}
		}
		/// <summary>Used to find out how many total shipyards exist in the game workspace</summary>
		public static int IndustryToShipYardNumber(string industry)
		{
			// This returns the yard's number, 1 to 4, which is shared across yard kinds, or -1 for
			// a non-yard.
			int shipyardNumber;		// number of this base
			int dummy2;
			string dummy3;
			Industry.IndustryComponents(industry, out shipyardNumber, out dummy2, out dummy3);
			return shipyardNumber;
		}
		/// <summary>used to start shipyard construction</summary>
		public static int IndustryToBuildSquare(string industry)
		{
			// This returns the square's place within its yard, 1 to 4, or -1 for a non-yard.
			int dummy;		// number of this base
			int squareNumber;
			string baseName;
			Industry.IndustryComponents(industry, out dummy, out squareNumber, out baseName);
			return squareNumber;
		}

		/// <summary>
		/// Level 1 is shown as empty without the subtype name. The yard kind is tested sub first,
		/// then air, and everything else is reported as a ship yard.
		/// </summary>
		public static string ShipCondition(string aIndType, string aSubType, int aYdNum, int aLevel)
		{
			string cond;
			string subTypeName = TypeToName(aSubType);
			switch (aLevel)
			{
			case 1:		// idle ship
				cond = "(Empty)";
				break;
			case 2:
				cond = subTypeName + " (Partial)";
				break;
			case 3:
				cond = subTypeName + " (Ready to Launch)";
				break;
			default:
				cond = "Unknown";
				break;
			}
			if (Industry.IsSubYard(aIndType))
				return "Sub Yard #" + aYdNum + " " + cond;
			if (Industry.IsAirYard(aIndType))
				return "Air Yard #" + aYdNum + " " + cond;
			return "Ship Yard #" + aYdNum + " " + cond;
		}

		/// <summary>Sets the squares of a shipyard on the given board. Does not check or add to file </summary>

		public static void AddShipyard(GameBoard aBoard, string aYardId, int aLevel, string aShipType, int x1, int y1, int x2, int y2, int x3, int y3, int x4, int y4)
		{
			Square sq1 = aBoard.GetSquare(y1, x1);
			string yId2;
			string yId3;
			string yId4;
			string yId5;
			// A non-base id such as "ship1_2" fails this lookup and throws before any square has
			// been changed, so the board is never left half written.
			if (!Industry.GetYardIds(aYardId, out yId2, out yId3, out yId4, out yId5))
				throw new Exception("Can't find yardId's for aYardId='" + aYardId + "'");

			sq1.IndType = aYardId;
			sq1.SubType = aShipType;
			sq1.Level = aLevel;
			Square sq2 = aBoard.GetSquare(y2, x2);
			sq2.IndType = yId2;
			sq2.SubType = aShipType;
			sq2.Level = aLevel;
			Square sq3 = aBoard.GetSquare(y3, x3);
			sq3.IndType = yId3;
			sq3.SubType = aShipType;
			sq3.Level = aLevel;
			// Only sub and air yards have a fourth square. Ship yards stop after sq3, which leaves
			// yId4 null.
			if (Industry.IsSubYard(aYardId) || Industry.IsAirYard(aYardId))
			{
				Square sq4 = aBoard.GetSquare(y4, x4);
				sq4.IndType = yId4;
				sq4.SubType = aShipType;
				sq4.Level = aLevel;
			}
		}

		/// <summary>
		/// A null level gives a generic name per industry or yard. With a level, yards take their
		/// wording from ShipCondition, and the other types get their per-level names.
		/// </summary>
		public static string IndustryToString(string industry, string aSubType, int? level)
		{
			if (level == null)
			{
				switch (industry)
				{
				case TYPE_RUIN:
					return "Ruin";
				case TYPE_FARM:
					return "Food Production";
				case TYPE_MINE:
					return "Ore Production";
				case TYPE_VILLAGE:
					return "Community";
				case TYPE_WOODCUT:
					return "Wood Production";
				case TYPE_ZAPPER:
					return "Zapper";
				case TYPE_SHIP1_1:
				case TYPE_SHIP1_2:
				case TYPE_SHIP1_3:
					return "ShipYard #1";
				case TYPE_SHIP2_1:
				case TYPE_SHIP2_2:
				case TYPE_SHIP2_3:
					return "ShipYard #2";
				case TYPE_SHIP3_1:
				case TYPE_SHIP3_2:
				case TYPE_SHIP3_3:
					return "ShipYard #3";
				case TYPE_SHIP4_1:
				case TYPE_SHIP4_2:
				case TYPE_SHIP4_3:
					return "ShipYard #4";
				case TYPE_SUB1_1:
				case TYPE_SUB1_2:
				case TYPE_SUB1_3:
				case TYPE_SUB1_4:
					return "SubYard #1";
				case TYPE_SUB2_1:
				case TYPE_SUB2_2:
				case TYPE_SUB2_3:
				case TYPE_SUB2_4:
					return "SubYard #2";
				case TYPE_SUB3_1:
				case TYPE_SUB3_2:
				case TYPE_SUB3_3:
				case TYPE_SUB3_4:
					return "SubYard #3";
				case TYPE_AIR1_1:
				case TYPE_AIR1_2:
				case TYPE_AIR1_3:
				case TYPE_AIR1_4:
					return "AirYard #1";
				case TYPE_AIR2_1:
				case TYPE_AIR2_2:
				case TYPE_AIR2_3:
				case TYPE_AIR2_4:
					return "AirYard #2";
				default:
					return "Other";
				}
			}
			if (Industry.IsNavalYard(industry))
			{
				return Industry.ShipCondition(industry, aSubType, Industry.IndustryToShipYardNumber(industry), level.Value);
			}
			switch (industry)
			{
			case TYPE_RUIN:
				switch (level)
				{
				case 1:
					return "Ruin1";
				case 2:
					return "Ruin2";
				case 3:
					return "Ruin3";
				}
				return "Ruin";
			case TYPE_FARM:
				switch (level)
				{
				case 1:
					return "Garden";
				case 2:
					return "Farm";
				case 3:
					return "Ag Complex";
				}
				return "Food plot";
			case TYPE_MINE:
				switch (level)
				{
				case 1:
					return "Pit";
				case 2:
					return "Mine";
				case 3:
					return "Mining Complex";
				}
				return "Ore plot";
			case TYPE_VILLAGE:
				switch (level)
				{
				case 1:
					return "Village";
				case 2:
					return "Town";
				case 3:
					return "City";
				}
				return "Habitation";
			case TYPE_WOODCUT:
				switch (level)
				{
				case 1:
					return "Woodcutter";
				case 2:
					return "Sawmill";
				case 3:
					return "Lumberyard";
				}
				// The woodcutter's fallback for a level outside 1 to 3 returns "Habitation", the
				// same text as the village fallback.
				return "Habitation";
			case TYPE_ZAPPER:
				switch (level)
				{
				case 1:
					return "Zapper-1";
				case 2:
					return "Zapper-2";
				case 3:
					return "Zapper-3";
				}
				return "Zapper";
			}
			switch (level)
			{
			case 1:
				return "Other1";
			case 2:
				return "Other2";
			case 3:
				return "Other3";
			default:
				break;
			}
			return "No Industry";
		}

		/// <summary>How hard is it for our population centers to grow on this square</summary>
		public int GetPriority(Terrain.TerrainType aTerType)
		{
			if (IsNavalYard())
				return PRIORITY_NORMAL;
			switch (this.IndType)
			{
			case TYPE_FARM:
				return Terrain.GetFarmProductionPriority(aTerType);
			case TYPE_WOODCUT:
				return Terrain.GetWoodcutterProductionPriority(aTerType);
			case TYPE_MINE:
				return Terrain.GetMineProductionPriority(aTerType);
			}
			return PRIORITY_NORMAL;
		}

		public int GetPopulation()
		{
			return Industry.GetPopulation(IndType, Level);
		}

		/// <summary>
		/// Only villages have a population, 10, 20 or 30 for levels 1 to 3. Any other industry or
		/// level gives 0.
		/// </summary>
		public static int GetPopulation(string aIndustry, int aLevel)
		{
			if (aIndustry != TYPE_VILLAGE)
				return 0;
			switch (aLevel)
			{
			case 1:
				return 10;
			case 2:
				return 20;
			case 3:
				return 30;
			}
			return 0;
		}

		/// <summary>
		/// Evacuation capacity is decided by the yard's current build mode (SubType) before its
		/// kind: an airship mode gives 60, a submarine mode 40 and a steam mode 20. Only when the
		/// mode matches none of these does the yard kind decide: an idle sub yard gives 15, an air
		/// yard 25, and anything else, a sailing ship yard or a non-yard included, 10.
		/// </summary>
		public static int EvacAmount(string aIndType, string aSubType)
		{
			// These checks compare SubType only, so their order matters just where a later check
			// reads the industry type. A sub yard in submarine mode returns 40 here and never
			// reaches the sub yard fallback of 15.
			if (aSubType == Industry.TYPE_AIRC)
				return 60;
			if (aSubType == Industry.TYPE_SUB)
				return 40;
			if (aSubType == Industry.TYPE_STEAM)
				return 20;
			if (Industry.IsSubYard(aIndType))
				return 15;
			if (Industry.IsAirYard(aIndType))
				return 25;
			return 10;
		}
	}

}
