/*
 * Runs a WPF island game on a square board. Menu handlers start a raiseland, atlantis or upheaval
 * game, or load a save, and fill the shared Utility.Work board, players and scenario settings that
 * the other methods read. A board click is turned into a board square, which then either raises
 * land or goes through choosing an industry, checking its cost and applying it across the site's
 * build squares. Each accepted click, or Pass, then runs EndTurnActions for island gods, game-end
 * checks, the turn counter and production. Redraws are either a full ReloadSquares or a
 * single-square DrawSquare, and mIgnoreEvents stops mouse handlers from acting while a click or
 * redraw is under way.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

using PlopLib;

using CommonLib;
using WpfGameLib;

using NLog;
using System.Windows.Media.Imaging;

using Point = System.Drawing.Point;
using Brush = System.Windows.Media.Brush;
using Brushes = System.Windows.Media.Brushes;
using Rectangle = System.Windows.Shapes.Rectangle;

namespace PlopCiv
{
  /// <summary>
  /// Interaction logic for MainWindow.xaml
  /// </summary>
  public partial class MainWindow : Window
  {
    #region Class Variables
    //Logging Variables
    private static Logger logger = LogManager.GetCurrentClassLogger();

    /// <summary>
    /// AddRollingMessage trims only when the list already holds more than this many entries, so
    /// with 11 the message list settles at 12 lines.
    /// </summary>
    private int mMaxMessages = 11;
    /// <summary>
    /// A relative path, so it resolves against the process working directory; loading and saving
    /// both use it.
    /// </summary>
    private const string SaveFileName = @"Scenarios\save.xml";

    // Information
    private PlayerItem mHumanPlayer;
    /// <summary>
    /// The human player's commodities laid out by Utility.ComListTo2D with 3 as its second
    /// argument; raiseland games set it to an empty list.
    /// </summary>
    private List<List<CommodityItem>> mHumanCommodities;
    /// <summary>
    /// Text for the two help labels, taken from the square under the mouse and pushed to the labels
    /// by UpdateHelpLines.
    /// </summary>
    private string mHelpLine1;
    private string mHelpLine2;

    // Internal
    private bool mIgnoreEvents;

    #endregion

    #region Constructors
    public MainWindow()
    {
      // InitializeComponent has to run first because map1 and the other named controls exist only
      // after it.
      InitializeComponent();

      mHelpLine1 = "";
      mHelpLine2 = "";
      mIgnoreEvents = false;
      // The starting square size follows Utility.ZoomLevel; for example, level 2 gives 20 pixels.
      int pixSize = ZoomLevelToPixSize();

      // map1 gets the scroll bounds check as a callback, with square width and height both equal
      // to pixSize; the handlers below route its mouse, scroll and resize events back into this
      // window.
      map1.Init(OutofBoundsCheckHandler, 10, 10, 10, 7, pixSize, pixSize);
      map1.BackgroundBrush = Brushes.DarkBlue;
      map1.OnSizeChanged += Map1_OnSizeChanged;
      map1.OnSdMouseMove += Map1_OnSdMouseMove;
      map1.OnLeftButtonUp += Map1_OnLeftButtonUp;
      map1.OnSdMouseLeave += Map1_OnSdMouseLeave;
      map1.OnScrollButton += Map1_OnScrollButton;
      map1.OnSdMouseWheel += Map1_OnSdMouseWheel;
    }
    #endregion

    #region Building Methods
    /// <summary>
    /// Runs the three build stages in order and stops at the first that fails: choose an identity,
    /// check placement and cost, then apply. Returning false tells LeftButtonUpAction not to end
    /// the turn.
    /// </summary>
    private bool BuildSequence(bool isShiftDown, Square sq, int displayRow, int displayCol, int boardRow, int boardCol)
    {
      string identity;
      string indType;
      string subType;
      int woodCost;
      int oreCost;
      int foodCost;
      int popCost;

      // Null means the player cancelled the popup, so nothing is built or paid.
      identity = GetBuildChoice(isShiftDown, sq);
      if (identity == null)
      {
        return false;
      }

      // BuildChecks validates the choice and also returns the parsed industry type, the normalised
      // subtype and the costs that DoBuild needs.
      if (!BuildChecks(sq, identity, out indType, out subType
                     , out woodCost, out oreCost, out foodCost, out popCost))
      {
        return false;
      }

      // The cost arguments are passed as wood, food, ore, pop to match DoBuild's parameter order,
      // which differs from BuildChecks.
      return DoBuild(boardRow, boardCol, displayRow, displayCol, sq, indType, subType
              , woodCost, foodCost, oreCost, popCost);
    }
    /// <summary>
    /// Picks the identity automatically when LoadSpu finds exactly one affordable option at optimum
    /// priority. Otherwise, or when Shift is held, it shows the PopSelect dialog with both the
    /// valid and the invalid choices.
    /// </summary>
    private string GetBuildChoice(bool isShiftDown, Square sq)
    {
      string identity = null;
      List<SelectPopUc> validObjs;
      List<SelectPopUc> invalidObjs;
      // LoadSpu runs even with Shift held, because its two lists are needed to fill the dialog.
      if (!LoadSpu(mHumanPlayer, sq, out validObjs, out invalidObjs, out identity)
          || isShiftDown)
      {
        PopSelect ps = new PopSelect();
        ps.Load(mHumanPlayer, sq, validObjs, invalidObjs);
        bool? result = ps.ShowDialog();
        // Anything other than an explicit OK, false or null, counts as cancel.
        if (result != true)
        {
          return null;
        }

        identity = ps.mIdentity;
        string indType;
        string subType;
        int sqNumber;
        int newLvl;
        // Only the parsed type, subtype and square number are used here; the level the dialog
        // chose is replaced below for bulldozing.
        Industry.FromIdentityString(ps.mIdentity, out indType, out subType, out sqNumber, out newLvl);
        // A bulldoze choice ("x") is rewritten to carry the square's current level, so CheckBuild
        // sees a level above 0 and allows it. For example, a level 2 site gives an "x" identity
        // with level 2.
        if (indType == "x" && sq.Level > 0)
        {
          identity = Industry.ToIdentityString(indType, subType, sqNumber, sq.Level);
        }
      }

      return identity;
    }
    /// <summary>
    /// Lists every identity that can be built next on aSq and scores each with aSq.GetPriority. It
    /// then splits them into affordable entries (spuL) and unaffordable or unusable ones
    /// (invalidSpuL). aIdentity is set to an optimum choice, and the result is true only when
    /// exactly one affordable entry has optimum priority.
    /// </summary>
    public bool LoadSpu(PlayerItem aPlayer, Square aSq
                      , out List<SelectPopUc> spuL, out List<SelectPopUc> invalidSpuL
                      , out string aIdentity)
    {
      spuL = new List<SelectPopUc>();
      invalidSpuL = new List<SelectPopUc>();
      aIdentity = null;

      int priority;
      List<string> possibleL = new List<string>();
      string upgradePriority = null;
      string steamIdent = null;
      string subIdent = null;
      string airbIdent = null;
      string steamupIdent = null;
      string aircIdent = null;
      string aircupIdent = null;
      string sailIdent = null;
      string launchIdent = null;

      // Each identity asks for level aSq.Level + 1, so a bare level 0 square offers level 1 of
      // "f", "w", "m" and "v", plus "z" when the techzapper tech is present.
      if (aSq.Level < 1)  // Nothing or ruins or partially built
      {
        possibleL = new List<string>
        {
          Industry.ToIdentityString("f", ".", 1, aSq.Level+1),
          Industry.ToIdentityString("w", ".", 1, aSq.Level + 1),
          Industry.ToIdentityString("m", ".", 1, aSq.Level + 1),
          Industry.ToIdentityString("v", ".", 1, aSq.Level + 1),
        };
        if (Utility.Work.CurrentTechL.FindName("techzapper") >= 0)
        {
          possibleL.Add(Industry.ToIdentityString("z", ".", 1, aSq.Level + 1));
        }
      }
      else if(aSq.IsNavalYard() && aSq.Level < 4)
      {
        // Naval yards below level 4 get their list from GetNavalPossibles, which also reports each
        // vessel identity so that the priority override below can favour it.
        possibleL = GetNavalPossibles(aSq, out sailIdent, out steamIdent, out steamupIdent
                                    , out subIdent, out airbIdent, out aircIdent, out aircupIdent
                                    , out launchIdent);
      }
      else if (aSq.Level < 3) // Partially built industry
      {
        // A non-naval site at level 1 or 2 can only continue with the same type and subtype; at
        // level 3 or above possibleL stays empty and nothing is offered.
        possibleL = new List<string>
        {
          Industry.ToIdentityString(aSq.IndType,aSq.SubType,1,aSq.Level+1)
        };
      }

      // A candidate is kept unless it is a shipyard steam or steamup identity while techsteam is
      // missing.
      foreach (string item in possibleL)
      {
        Industry indPl = new Industry(item);
        if (!indPl.IsShipYard()
            || (item != steamIdent && item != steamupIdent)
            || Utility.Work.CurrentTechL.GetName("techsteam") != null)
        {
          // Each later optimum item overwrites aIdentity, so the last optimum candidate wins until
          // the upgrade override below.
          priority = aSq.GetPriority(indPl);
          if (priority == Industry.PRIORITY_OPTIMUM)
          {
            aIdentity = item;
          }

          // AddItemToListbox decides which of the two lists the entry lands in, based on
          // materials, terrain and production.
          AddItemToListbox(spuL, invalidSpuL, indPl, priority, aSq.TerType, aPlayer);
        }
      }

      // What is built in this spot can not be changed
      if (launchIdent != null)
      {
        upgradePriority = launchIdent;
      }
      else if (aircIdent != null)
      {
        upgradePriority = aircIdent;
      }
      else if (steamIdent != null)
      {
        upgradePriority = steamIdent;
      }
      else if (subIdent != null)
      {
        upgradePriority = subIdent;
      }
      else if (sailIdent != null)
      {
        upgradePriority = sailIdent;
      }

      // The first non-null of launchIdent, aircIdent, steamIdent, subIdent and sailIdent wins. It
      // is forced to 150 only if it landed in spuL, since Find does not search the invalid list.
      SelectPopUc upgradeSpu = spuL.Find(x => x.mIdentity == upgradePriority);
      if (upgradeSpu != null)
      {
        upgradeSpu.SetPriority(Industry.PRIORITY_OPTIMUM);
        aIdentity = upgradePriority;
      }

      // Both lists are sorted by descending priority, so the best choices come first in the popup.
      spuL.Sort((SelectPopUc a, SelectPopUc b) =>
      {
        return b.mPriority.CompareTo(a.mPriority);
      });

      invalidSpuL.Sort((SelectPopUc a, SelectPopUc b) =>
      {
        return b.mPriority.CompareTo(a.mPriority);
      });

      // Zero or several optimum entries both give false, which makes GetBuildChoice show the
      // dialog.
      return spuL.FindAll(x => x.mPriority == Industry.PRIORITY_OPTIMUM).Count == 1;
    }
    /// <summary>
    /// Builds the identity strings for each vessel subtype on this yard at level aSq.Level + 1,
    /// then picks the candidates for the yard's current level and subtype. The out values let
    /// LoadSpu recognise vessel identities, and launchPriority is set only at level 3.
    /// </summary>
    private List<string> GetNavalPossibles(Square aSq
                                         , out string sailIdent, out string steamIdent, out string steamupIdent
                                         , out string subIdent, out string airbIdent
                                         , out string aircIdent, out string aircupIdent
                                         , out string launchPriority)
    {
      List<string> possibleL = null;
      string subUpIdent = null;
      string airbDownIdent = null;
      string sailDownIdent = null;
      // Every identity uses this base id and its build square number, so all vessel options refer
      // to the same site.
      string shipyardBaseId = Industry.GetShipYardBaseBaseId(aSq.IndType);
      // Steam options are offered only once techsteam has been researched.
      bool isSteamAvail = Utility.Work.CurrentTechL.GetName("techsteam") != null;
      sailIdent = null;
      steamIdent = null;
      steamupIdent = null;
      subIdent = null;
      airbIdent = null;
      aircupIdent = null;
      aircIdent = null;
      launchPriority = null;

      // The sub, airc and steam identities stay null unless the yard kind, or the steam tech,
      // allows them.
      if (aSq.IsSubYard())
      {
        subIdent = Industry.ToIdentityString(shipyardBaseId, "sub"
           , Industry.IndustryToBuildSquare(shipyardBaseId), aSq.Level + 1);
        subUpIdent = Industry.ToIdentityString(shipyardBaseId, "subup"
           , Industry.IndustryToBuildSquare(shipyardBaseId), aSq.Level + 1);
      }

      if (aSq.IsAirYard())
      {
        aircIdent = Industry.ToIdentityString(shipyardBaseId, "airc"
           , Industry.IndustryToBuildSquare(shipyardBaseId), aSq.Level + 1);
        aircupIdent = Industry.ToIdentityString(shipyardBaseId, "aircup"
           , Industry.IndustryToBuildSquare(shipyardBaseId), aSq.Level +1);
      }

      if (aSq.IsShipYard() && isSteamAvail)
      {
        steamIdent = Industry.ToIdentityString(shipyardBaseId, "steam"
           , Industry.IndustryToBuildSquare(shipyardBaseId), aSq.Level +1);
        steamupIdent = Industry.ToIdentityString(shipyardBaseId, "steamup"
           , Industry.IndustryToBuildSquare(shipyardBaseId), aSq.Level +1);
      }

      // The airb and sail identities and their "down" variants are built for every yard.
      airbIdent = Industry.ToIdentityString(shipyardBaseId, "airb"
         ,Industry.IndustryToBuildSquare(shipyardBaseId), aSq.Level + 1);
      airbDownIdent = Industry.ToIdentityString(shipyardBaseId, "airbdown"
        , Industry.IndustryToBuildSquare(shipyardBaseId), aSq.Level+1);
      sailIdent = Industry.ToIdentityString(shipyardBaseId, "sail"
        , Industry.IndustryToBuildSquare(shipyardBaseId), aSq.Level + 1);
      sailDownIdent = Industry.ToIdentityString(shipyardBaseId, "saildown"
        , Industry.IndustryToBuildSquare(shipyardBaseId), aSq.Level + 1);

      // At level 3 the only option continues the current vessel subtype, and launchPriority marks
      // it so LoadSpu forces it to optimum.
      if (aSq.Level == 3)
      {
        if (aSq.SubType == "steam")
        {
          possibleL = new List<string> { steamIdent };
        }
        else if (aSq.SubType == "sub")
        {
          possibleL = new List<string> { subIdent };
        }
        else if (aSq.SubType == "airb")
        {
          possibleL = new List<string> { airbIdent };
        }
        else if (aSq.SubType == "airc")
        {
          possibleL = new List<string> { aircIdent };
        }
        else
        {
          possibleL = new List<string> { sailIdent };
        }

        launchPriority = possibleL[0];
      }
      else if (aSq.Level == 2)  // Addtional ship levels
      {
        // At level 2 with a vessel already chosen, the choice is to continue it or switch down:
        // sub to saildown, airc to airbdown, steam to saildown.
        if (aSq.SubType == "sub")
        {
          possibleL = new List<string> { subIdent, sailDownIdent };
        }
        else if (aSq.SubType == "airc" )
        {
          possibleL = new List<string> { aircIdent, airbDownIdent };
        }
        else if (aSq.SubType == "steam")
        {
          if (isSteamAvail)
          {
            possibleL = new List<string> { steamIdent, sailDownIdent };
          }
          else
          {
            possibleL = new List<string> { sailDownIdent };
          }
        }
        else
        {
          // At level 2 without one of those subtypes, the yard kind offers its up variant or the
          // base vessel; for example, a sub yard offers subup and sail.
          if (aSq.IsSubYard())
          {
            possibleL = new List<string> { subUpIdent, sailIdent };
          }
          else if (aSq.IsAirYard())
          {
            possibleL = new List<string> { aircupIdent, airbIdent };
          }
          else if (isSteamAvail)
          {
            possibleL = new List<string> { steamupIdent, sailIdent };
          }
          else
          {
            possibleL = new List<string> { sailIdent };
          }
        }
      }
      else  // Beginning
      {
        // At level 0 or 1 the yard kind offers its advanced vessel first and sail (airb for air
        // yards) second, or sail alone when there is no steam tech.
        if (aSq.IsSubYard())
        {
          possibleL = new List<string> { subIdent, sailIdent };
        }
        else if (aSq.IsAirYard())
        {
          possibleL = new List<string> { aircIdent, airbIdent };
        }
        else if (isSteamAvail)
        {
          possibleL = new List<string> { steamIdent, sailIdent };
        }
        else
        {
          possibleL = new List<string> { sailIdent };
        }
      }

      return possibleL;
    }

    /// <summary>
    /// Rejects land industries placed on water and parses the identity. It lets CheckBuild price
    /// and validate the build, then maps up and down subtype variants to their base names for
    /// storing on the square.
    /// </summary>
    private bool BuildChecks(Square sq, string identity
                           , out string indType, out string subType
                           , out int woodCost, out int oreCost, out int foodCost, out int popCost)
    {
      indType = null;
      subType = null;
      woodCost = 0;
      oreCost = 0;
      foodCost = 0;
      popCost = 0;

      // Negative elevation means water here, and naval yards are the one exception.
      if (sq.Elevation < 0 && !sq.IsNavalYard())
      {
        Utility.SoundManager.StartSound("Beep");
        ResultBox.ShowError("Only ships can be built in water!");
        return false;
      }

      int sqNumber;
      int newLvl;
      Industry.FromIdentityString(identity, out indType, out subType, out sqNumber, out newLvl);
      // Costs are looked up with the variant subtype from the identity, before it is normalised
      // below.
      string ind = CheckBuild(indType, subType, newLvl
                            , out woodCost, out oreCost, out foodCost, out popCost);
      if (ind == null)
      {
        return false;
      }

      // The square stores only base subtypes; for example, "steamup" is saved as "steam" and
      // "saildown" as "sail".
      if (subType == "steamup")
      {
        subType = "steam";
      }
      else if (subType == "subup")
      {
        subType = "sub";
      }
      else if (subType == "aircup")
      {
        subType = "airc";
      }
      else if (subType == "airbdown")
      {
        subType = "airb";
      }
      else if (subType == "saildown")
      {
        subType = "sail";
      }

      return true;
    }

    /// <summary>
    /// Returns aIndType when the build may go ahead, and null after showing an error. For a
    /// bulldoze all out costs stay 0.
    /// </summary>
    private string CheckBuild(string aIndType, string aSubType, int aLevel
                            , out int woodCost, out int oreCost, out int foodCost
                            , out int popCost)
    {
      woodCost = 0;
      foodCost = 0;
      popCost = 0;
      oreCost = 0;
      string errMsg;
      // Bulldozing is allowed only on a built level, and the identity's level comes from
      // GetBuildChoice.
      if (aIndType == "x")
      {
        if (aLevel > 0)
        {
          return aIndType;
        }

        Utility.SoundManager.StartSound("Beep");
        ResultBox.ShowError("Nothing to Bulldoze");
        return null;
      }

      Industry.GetBuildCost(aIndType, aSubType, aLevel
                                , out woodCost, out oreCost, out foodCost, out popCost);
      // Materials are checked against mHumanPlayer, and the message lists all four costs so the
      // player sees the whole bill.
      if (!Square.HaveEnoughMaterials(mHumanPlayer, aIndType, woodCost, oreCost, foodCost, popCost))
      {
        Utility.SoundManager.StartSound("Beep");
        errMsg = $"Not enough materials to build: {popCost} pop, {foodCost} food, {oreCost} ore, {woodCost} wood needed.";
        ResultBox.ShowError(errMsg);

        return null;
      }

      return aIndType;
    }
    /// <summary>
    /// Applies a checked build in one of three ways: bulldoze, launch a vessel from a complete
    /// naval yard, or raise every build square of the site by one level. The last two pay their
    /// costs, and every changed square is redrawn.
    /// </summary>
    private bool DoBuild(int aBoardRow, int aBoardCol, int aDisplayRow, int aDisplayCol
                       , Square sq, string ind, string aSubType
                       , int woodCost, int foodCost, int oreCost, int popCost)
    {
      RectCanvas gc = map1.GetRectCanvas();

      if (ind == "x")
      {
        // Bulldozing clears only the clicked square, resetting its type to "." and its level to 0.
        sq.IndType = ".";
        sq.Level = 0;
        Utility.SoundManager.StartSound("Rumble");
        AddRollingMessage("Bulldozed structure at R" + sq.Row + ", C" + sq.Col);
        DrawSquare(gc, aBoardRow, aBoardCol, aDisplayRow, aDisplayCol, true);
      }
      else
      {
        // A site already at level 3 cannot rise further; only naval yards go on from there, to a
        // launch.
        if (sq.Level > 2)
        {
          if (sq.IsNavalYard())
          {
            PayCosts(woodCost, foodCost, oreCost, popCost);
            Utility.SoundManager.StartSound("ship2bell");
            // Evacuation is credited from the yard's type and subtype before the level reset
            // below, and UpdateEvacuation shows the new total.
            int evacAmount = Industry.EvacAmount(sq.IndType, sq.SubType);
            Utility.Work.mEvacuated += evacAmount;
            UpdateEvacuation();
            // SetSquareLevel ignores the type and subtype arguments, so each build square of the
            // yard drops to level 1 but keeps its type and subtype.
            SetBuildSquaresWithDisplay(gc, sq, null, ".", 1, SetSquareLevel);
            return true;
          }
          else
          {
            Utility.SoundManager.StartSound("Beep");
            ResultBox.ShowError("Site already built to maximum.");
            return false;
          }
        }

        PayCosts(woodCost, foodCost, oreCost, popCost);
        // UpgradeSquareIndustry raises each build square by one level; the sound is chosen after
        // the update, so it follows the square's new type.
        SetBuildSquaresWithDisplay(gc, sq, ind, aSubType, 1, UpgradeSquareIndustry);
        MakeIndustrySound(sq);
        // The message uses the square's description after the upgrade.
        AddRollingMessage("Built " + sq.IndustryToString() + " at R" + sq.Row + ", C" +sq.Col);
      }

      return true;
    }
    /// <summary>
    /// "w" and "m" share one sound, while "z" and every other type play the same build sound.
    /// </summary>
    private void MakeIndustrySound(Square sq)
    {
      switch (sq.IndType)
      {
        case "f":
          Utility.SoundManager.StartSound("Cow");
          break;

        case "w":
        case "m":
          Utility.SoundManager.StartSound("Chop2");
          break;

        case "z":
          Utility.SoundManager.StartSound("BUILD");
          break;

        default:
          Utility.SoundManager.StartSound("BUILD");
          break;
      }
    }
    /// <summary>
    /// A bare level 0 square takes the new type and subtype at level 1. A built square keeps its
    /// type, gains one level and takes aSubType, which lets a naval yard change vessel. The level
    /// argument is not used.
    /// </summary>
    private void UpgradeSquareIndustry(Square sq, string ind, string aSubType, int aUnusedLevel)
    {
      if (sq == null)
      {
        return;
      }

      if (sq.Level > 0)
      {
        sq.Level++;
        sq.SubType = aSubType;
      }
      else
      {
        sq.IndType = ind;
        sq.SubType = aSubType;
        sq.Level = 1;
      }
    }
    /// <summary>
    /// Sets only the level; it is used for the reset after a launch.
    /// </summary>
    private void SetSquareLevel(Square sq, string aUnusedInd, string aUnusedSubType, int aLvl)
    {
      sq.Level = aLvl;
    }
    /// <summary>
    /// Applies aFunc to each square that GetBuildSquares returns for sq, then redraws that square
    /// at its display position, clearing its old label and image first.
    /// </summary>
    private void SetBuildSquaresWithDisplay(RectCanvas gc, Square sq, string aInd, string aSubType
                                          , int aLvl, Action<Square, string, string, int> aFunc)
    {
      foreach (Square buildSq in Utility.Work.Board.GetBuildSquares(sq))
      {
        aFunc(buildSq, aInd, aSubType, aLvl);

        // BoardToDisplayCoord returns X as the column and Y as the row, hence the swapped order in
        // the DrawSquare call.
        Point displayPt = map1.BoardToDisplayCoord(buildSq.Row, buildSq.Col);
        DrawSquare(gc, buildSq.Row, buildSq.Col, displayPt.Y, displayPt.X, true);
      }
    }
    /// <summary>
    /// The same walk over the build squares, but with a three-argument action and no redraw.
    /// </summary>
    private void SetBuildSquaresWithDisplay(Square sq, string aInd, int aLvl, Action<Square, string, int> aFunc)
    {
      foreach (Square buildSq in Utility.Work.Board.GetBuildSquares(sq))
      {
        aFunc(buildSq, aInd, aLvl);
      }
    }
    /// <summary>
    /// Deducts wood, raw food and ore from the human player's commodity list through
    /// CommodityList.PayCosts.
    /// </summary>
    private void PayCosts(int woodCost, int foodCost, int oreCost, int popCost)
    {
      CommodityList clPay = mHumanPlayer.CommoditiesValue;
      clPay.PayCosts("Wood", woodCost);
      clPay.PayCosts("Raw Food", foodCost);
      clPay.PayCosts("Ore", oreCost);
    }
    #endregion

    #region Menu Methods
    /// <summary>
    /// Tech, markers and island gods are reset before the scenario builds its board. An unknown
    /// name is refused before anything changes.
    /// </summary>
    public void NewGame(string aScenario)
    {
      if (aScenario != "raiseland" && aScenario != "upheaval" && aScenario != "atlantis")
      {
        ResultBox.ShowError("Unknown scenario '" + aScenario + "'");
        return;
      }
      // The scenario name is stored first because LeftButtonUpAction, EndTurnActions and
      // SaveSettings all branch on it.
      Utility.Work.mScenarioName = aScenario;
      Utility.Work.CurrentTechL.Reset();
      // Clears the previous game's epicenter, kill point, beam and raise markers before the new
      // board is built.
      ClearTempMarkers();
      Utility.Work.IslandGodL.CreateByScenario(aScenario);

      // Stops sounds, empties the message list and hides the cover, so nothing from the previous
      // game carries over.
      Utility.SoundManager.StopAllSounds();
      Utility.SecondSound.Close();
      msgL.Items.Clear();
      cover.Visibility = Visibility.Hidden;
      // Clearing mGameOver lets board clicks act again.
      Utility.Work.mGameOver = false;

      switch(aScenario)
      {
        case "raiseland":
          StartRaiselandGame();
          break;

        case "upheaval":
          // Upheaval uses its own settings file and an 80 by 80 board viewed from column and row
          // 20; atlantis uses settings.xml, the same size, and starts the view at 15.
          StartAtlUpGame("upsettings.xml", 80, 80, 20, 20);
          break;
        case "atlantis":
          StartAtlUpGame("settings.xml", 80, 80, 15, 15);
          break;
        default:
          ResultBox.ShowError("Unknown scenario '" + aScenario + "'");
          return;
      }

      // The command panel is shown only after a case has run; the unknown-name path returns before
      // this line.
      cmdPanel.Visibility = Visibility.Visible;
    }
    /// <summary>
    /// Board size is random from 80 to 89 in each direction, since Random.Next(10) returns 0 to 9.
    /// </summary>
    private void StartRaiselandGame()
    {
      int rows = 80 + Utility.rnd.Next(10);
      int cols = 80 + Utility.rnd.Next(10);
      map1.UpperLeftPosition = new Point(15, 15);
      SetCommandEnable(false, false, Visibility.Hidden);
      // Pass is enabled directly here.
      passBtn.IsEnabled = true;
      InitializeRaiseLandData(rows, cols);
      // The grid then shows the fresh human player's starting amounts, such as 10 wood.
      UpdateCommodGrid(Utility.Work.Players[0]);

      SetLargeLine("Click on any square to raise it.", Brushes.Black);
    }
    /// <summary>
    /// The settings file is read before InitializeAtlUpData, so CreatePlayers and CreateBoard see
    /// the current scenario index and setup. If the read fails, an error is shown and no board is
    /// built.
    /// </summary>
    private void StartAtlUpGame(string aSettingsFile
                               , int aNumRows, int aNumCols
                               , int aStartX, int aStartY)
    {
      map1.UpperLeftPosition = new Point(aStartX, aStartY);
      SetCommandEnable(true, true, Visibility.Visible);
      if (!Utility.ScenarioList.ReadFile(aSettingsFile))
      {
        ResultBox.ShowError("Unable to read '" + aSettingsFile + "' settings file.");
        return;
      }

      InitializeAtlUpData(aNumRows, aNumCols);
      // Production runs once before the first turn, so the player starts with the first turn's
      // output already added.
      DoProduction(Utility.Work.Players[0]);
      UpdateCommodGrid(Utility.Work.Players[0]);
      UpdateEvacuation();
    }
    /// <summary>
    /// Creates the players and the board, sizes the map, resets the turn to 1 and the evacuated
    /// count to 0, then draws everything.
    /// </summary>
    private void InitializeAtlUpData(int aNumRows, int aNumCols)
    {
      CreatePlayers();
      Utility.Work.Board.CreateBoard(aNumRows, aNumCols
           , Utility.ScenarioList.CurrentSetup);
      map1.SetBoardSize(aNumRows, aNumCols);
      UpdateHelpLines();
      Utility.Work.mTurn = 1;
      Utility.Work.mEvacuated = 0;
      ReloadSquares();

      // Built after CreatePlayers, so it reflects the new human commodity list.
      mHumanCommodities = Utility.ComListTo2D(Utility.Work.Players[0].CommoditiesValue,3);
    }
    /// <summary>
    /// Uses a settings object with an empty location list and fixed values in place of a scenario
    /// file.
    /// </summary>
    private void InitializeRaiseLandData(int aNumRows, int aNumCols)
    {
      CreatePlayers();
      AtlantisLocSettingList aList = new AtlantisLocSettingList(new List<AtlantisLocSettingItem>()
                                                               , 0
                                                               , "Sandbox game"
                                                               , 40);
      AtlantisScenarioItem aSettings = new AtlantisScenarioItem(aList, 1, 0, "");

      Utility.Work.Board.CreateBoard(aNumRows, aNumCols, aSettings);
      map1.SetBoardSize(aNumRows, aNumCols);
      UpdateHelpLines();
      Utility.Work.mTurn = 1;
      Utility.Work.mEvacuated = 0;
      ReloadSquares();

      // Raiseland keeps an empty commodity layout.
      mHumanCommodities = new List<List<CommodityItem>>();
    }
    /// <summary>
    /// Reuses the existing PlayerList when there is one, resetting it rather than replacing it. It
    /// then adds the human player, followed by the computer player.
    /// </summary>
    private void CreatePlayers()
    {
      if (Utility.Work.Players == null)
      {
        Utility.Work.Players = new PlayerList();
      }
      else
      {
        Utility.Work.Players.Reset();
      }

      // human player
      CommodityList clHuman = new CommodityList();
      // Both players start with 0 Pop and 10 each of Raw Food, Wood and Ore; DoProduction later
      // overwrites Pop.
      clHuman.AddItem(new CommodityItem("Pop", 0, 0));
      clHuman.AddItem(new CommodityItem("Raw Food", 10, 0));
      clHuman.AddItem(new CommodityItem("Wood", 10, 0));
      clHuman.AddItem(new CommodityItem("Ore", 10, 0));
      // Only the human player gets replacement yards: CurIdxValue / 2 + 3 with integer division,
      // so scenario index 5 gives 2 + 3 = 5.
      clHuman.AddItem(new CommodityItem("Repl Yard", ((Utility.ScenarioList.CurIdxValue/2)+3), 0));
      PlayerItem pHuman = new PlayerItem(Utility.Side.HUMAN, "Human", clHuman);
      Utility.Work.Players.AddItem(pHuman);
      // The human player is read back as the last entry immediately after it was added.
      mHumanPlayer = Utility.Work.Players[Utility.Work.Players.GetCount()-1];

      // Computer player
      CommodityList clC = new CommodityList();
      clC.AddItem(new CommodityItem("Pop", 0, 0));
      clC.AddItem(new CommodityItem("Raw Food", 10, 0));
      clC.AddItem(new CommodityItem("Wood", 10, 0));
      clC.AddItem(new CommodityItem("Ore", 10, 0));
      PlayerItem pCom = new PlayerItem(Utility.Side.COMPUTER, "Computer", clC);
      Utility.Work.Players.AddItem(pCom);
    }

    #endregion

    #region Window Methods
    /// <summary>
    /// Window events go through WglUtility's logging wrappers, which take the action, the handler
    /// name and a description.
    /// </summary>
    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
      WglUtility.ButtonActionExceptionLogging(LoadedAction, "Window_Loaded", "Window loading");
    }
    private void LoadedAction()
    {
      // The cover stays visible and the command panel hidden until a game is started or loaded.
      cover.Visibility = Visibility.Visible;
      msgL.Items.Clear();
      cmdPanel.Visibility = Visibility.Hidden;
      // Industry costs come from IndCost.xml, and every later cost lookup depends on them.
      Utility.IndCostL = new IndCostList();
      if (!Utility.IndCostL.ReadFile("IndCost.xml"))
      {
        ResultBox.ShowError("Unable to read IndCost.xml");
        this.Close();
      }

      // Each resource tile gets its icon and a zero amount with its description until
      // UpdateCommodGrid fills in real values.
      woodUc.SetIcon("Images/woodIcon.png");
      woodUc.SetAmount("0", "Wood - Used in construction");
      oreUc.SetIcon("Images/oreIcon.png");
      oreUc.SetAmount("0", "Ore - Used in ship construction");
      foodUc.SetIcon("Images/breadIcon.png");
      foodUc.SetAmount("0", "Food - Feeds your laborers");
      laborUc.SetIcon("Images/laborIcon.png");
      laborUc.SetAmount("0", "Labor - Used to run everything");
      craneUc.SetIcon("Images/craneIcon.png");
      craneUc.SetAmount("0", "Replacement Shipyard");
    }
    #endregion

    #region Menu Actions
    /// <summary>
    /// Menu clicks pass the scenario name as the argument, and MenuGameAction receives it as an
    /// object.
    /// </summary>
    private void atlantis_Click(object sender, RoutedEventArgs e)
    {
      WglUtility.Arg1ExceptionLogging(MenuGameAction, "atlantis", "atlantis_Click", "menu game start");
    }
    private void resetatlantis_Click(object sender, RoutedEventArgs e)
    {
      WglUtility.ButtonActionExceptionLogging(ResetAtlantisAction, "resetatlantis_Click", "reset Atlantis counts");
    }

    /// <summary>
    /// Both settings files are reset, stopping at the first failure, so the in-memory lists are
    /// reset only when both succeeded. Marking the game over makes board clicks do nothing, and
    /// Pass is disabled, until a new game starts.
    /// </summary>
    private void ResetAtlantisAction()
    {
      string errMsg;
      if (!AtlantisScenarioList.ResetSettings("settings.xml", out errMsg))
      {
        Utility.SoundManager.StartSound("Beep");
        ResultBox.ShowError(errMsg);
        return;
      }

      if (!AtlantisScenarioList.ResetSettings("upsettings.xml", out errMsg))
      {
        Utility.SoundManager.StartSound("Beep");
        ResultBox.ShowError(errMsg);
        return;
      }

      Utility.ScenarioList.Reset();
      Utility.Work.CurrentTechL.Reset();
      Utility.Work.mGameOver = true;
      SetCommandEnable(false, true, Visibility.Visible);
      cover.Visibility = Visibility.Visible;
    }
    private void upheaval_Click(object sender, RoutedEventArgs e)
    {
      WglUtility.Arg1ExceptionLogging(MenuGameAction, "upheaval", "upheaval_Click", "menu game start");
    }
    private void survivor_Click(object sender, RoutedEventArgs e)
    {
      WglUtility.Arg1ExceptionLogging(MenuGameAction, "survivor", "survivor_Click", "menu game start");
    }
    private void raiseland_Click(object sender, RoutedEventArgs e)
    {
      WglUtility.Arg1ExceptionLogging(MenuGameAction, "raiseland", "raiseland_Click", "menu game start");

    }
    /// <summary>
    /// An argument that is not a string is reported and no game starts; otherwise NewGame validates
    /// the name.
    /// </summary>
    private void MenuGameAction(object arg1)
    {
      string scenario = arg1 as string;
      if(scenario == null)
      {
        ResultBox.ShowError("Unidentified scenario");
        return;
      }

      NewGame(scenario);
    }

    private void loadGame_Click(object sender, RoutedEventArgs e)
    {
      // The argument 1 is ignored by LoadGameAction.
      WglUtility.Arg1ExceptionLogging(LoadGameAction, 1, "loadGame_Click", "menu game load");
    }
    /// <summary>
    /// Reads the saved game, then rebuilds the scenario list from the file that matches the saved
    /// scenario. It then restores the display and the player references from the loaded state.
    /// </summary>
    private void LoadGameAction(object arg1)
    {
      string inpath = SaveFileName;

      if (!File.Exists(inpath))
      {
        Utility.SoundManager.StartSound("Beep");
        ResultBox.ShowError(@"No 'Scenarios\save.xml' file to read in");
        return;
      }

      // The second argument to Utility.Work.ReadFile is passed as false.
      if (!Utility.Work.ReadFile(inpath, false))
      {
        Utility.SoundManager.StartSound("Beep");
        ResultBox.ShowError("LoadGameAction: Read Scenarios\\save.xml failed");
        return;
      }

      // A fresh AtlantisScenarioList replaces the old one before reading, and ScenarioToFile picks
      // the settings file for the loaded scenario.
      Utility.ScenarioList = new AtlantisScenarioList();
      string scenarioFilename = Utility.Work.ScenarioToFile();
      if (!Utility.ScenarioList.ReadFile(scenarioFilename))
      {
        ResultBox.ShowError("Unable to read '" + scenarioFilename + "' settings file.");
        return;
      }

      msgL.Items.Clear();
      cover.Visibility = Visibility.Hidden;
      // Pass stays disabled when the saved game had already ended.
      SetCommandEnable(!Utility.Work.mGameOver, true, Visibility.Visible);
      map1.UpperLeftPosition = new Point(15, 15);
      // Rows come from Squares.Count and columns from the first row's count, so the loaded board
      // needs at least one row.
      map1.SetBoardSize(Utility.Work.Board.Squares.Count, Utility.Work.Board.Squares[0].Count);
      UpdateHelpLines();
      ReloadSquares();
      // mHumanPlayer is pointed at Players[0], so builds, costs and production act on the loaded
      // player.
      mHumanPlayer = Utility.Work.Players[0];
      mHumanCommodities = Utility.ComListTo2D(mHumanPlayer.CommoditiesValue, 3);
      UpdateCommodGrid(Utility.Work.Players[0]);
      UpdateEvacuation();

      cmdPanel.Visibility = Visibility.Visible;
    }
    private void saveGame_Click(object sender, RoutedEventArgs e)
    {
      WglUtility.Arg1ExceptionLogging(SaveGameAction, 1, "saveGame_Click", "menu game save");
    }
    private void SaveGameAction(object arg1)
    {
      // Writes the whole Utility.Work state to SaveFileName; a failed write shows an error in
      // place of the success box.
      if (!Utility.Work.WriteFile(SaveFileName))
      {
        Utility.SoundManager.StartSound("Beep");
        ResultBox.ShowError("saveGame_Click: Write save.xml failed");
        return;
      }
      ResultBox.Show("Success", "Game saved successfully");
    }
    #endregion

    #region Help Menu Actions
    private void mnuInstructions_Click(object sender, RoutedEventArgs e)
    {
      WglUtility.ButtonActionExceptionLogging(InstructionsAction, "mnuInstructions_Click", "Instructions Menu");
    }
    private void InstructionsAction()
    {
      // Starts the local instructions page by its relative path.
      Process.Start(@"Web\instructions.htm");
    }
    private void about_Click(object sender, RoutedEventArgs e)
    {
      WglUtility.ButtonActionExceptionLogging(AboutAction, "about_Click", "About Menu");
    }
    private void AboutAction()
    {
      AboutWindow aw = new AboutWindow();
      aw.ShowDialog();
    }
    #endregion

    #region Square Display Actions
    private void Map1_OnSdMouseWheel(object sender, SelectEventArgs e)
    {
      WglUtility.Arg1ExceptionLogging(MouseWheelAction, e.SelectedObject, "Map1_OnSdMouseWheel", "mouse wheel event");
    }
    private void MouseWheelAction(object arg1)
    {
      // The wheel delta arrives as an object; a missing value compares false both ways and falls
      // into the early return below.
      int? wheelDelta = arg1 as int?;
      int pixSize = ZoomLevelToPixSize(); // current pix size

      // The board point under the mouse is captured before the square size changes, so the view
      // can be recentred on the same square.
      Point? mousePos = map1.GetBoardPtFromMousePosition();

      // Zoom levels run from 1 to 4; at either end the wheel does nothing and no redraw happens.
      if (wheelDelta > 0 && Utility.ZoomLevel < 4)
      {
        Utility.ZoomLevel++;
      }
      else if (wheelDelta < 0 && Utility.ZoomLevel > 1)
      {
        Utility.ZoomLevel--;
      }
      else
      {
        return;
      }

      pixSize = ZoomLevelToPixSize();  // changed pix size
      map1.SetSquareSize(pixSize);
      // The visible row and column counts are recomputed at the new size before they are used for
      // centring.
      map1.SetNumberVisibleRowsCols();

      if (mousePos.HasValue)
      {
        // Centres the new view on the cursor square: with the mouse on column 50 and 20 visible
        // columns, the view starts at column 40. Starts below 0 are clamped to 0.
        int colDiff = map1.NumVisibleCols / 2;
        int rowDiff = map1.NumVisibleRows / 2;
        int boardStartCol = mousePos.Value.X - colDiff;
        if (boardStartCol < 0)
        {
          boardStartCol = 0;
        }
        int boardStartRow = mousePos.Value.Y - rowDiff;
        if (boardStartRow < 0)
        {
          boardStartRow = 0;
        }
        map1.UpperLeftPosition = new Point(boardStartCol, boardStartRow);
      }
      // Redraws the board under a wait cursor.
      WaitCursorReloadSquares();
    }
    private void Map1_OnSizeChanged(object sender, SelectEventArgs e)
    {
      // Logs a size change that arrives during another redraw; the action still runs.
      if (mIgnoreEvents)
      {
        logger.Info("Map1_OnSizeChanged: Ignoring event");
      }
      WglUtility.ButtonActionExceptionLogging(OnSizeChangedAction, "Map1_OnSizeChanged", "Size Changed");
    }
    /// <summary>
    /// mIgnoreEvents is set for the redraw, so mouse handlers fired meanwhile return early.
    /// </summary>
    private void OnSizeChangedAction()
    {
      mIgnoreEvents = true;   // prevent recursion
      WaitCursorReloadSquares();
      mIgnoreEvents = false;
    }
    private void Map1_OnScrollButton(object sender, SelectEventArgs e)
    {
      WglUtility.Arg1ExceptionLogging(OnScrollButtonAction, e.SelectedObject, "Map1_OnScrollButton", "scroll button event");
    }
    private void OnScrollButtonAction(object arg1)
    {
      // Arguments that are not a ScrollType are ignored.
      SquareDisplayBoardUc.ScrollType? sType = arg1 as SquareDisplayBoardUc.ScrollType?;
      if (!sType.HasValue)
      {
        return;
      }

      int xdir = 0;
      int ydir = 0;
      // The bounds check both computes the step and refuses scrolls that would pass the board
      // edge; a refusal beeps and leaves the view where it was.
      if (!OutofBoundsCheckHandler(sType.Value, out xdir, out ydir))
      {
        Console.Beep();
        return;
      }

      mIgnoreEvents = true;
      // UpperLeftPosition is in board squares, with X as the column and Y as the row.
      map1.UpperLeftPosition = new Point(map1.UpperLeftPosition.X + xdir
                                       , map1.UpperLeftPosition.Y + ydir);
      WaitCursorReloadSquares();
      mIgnoreEvents = false;
    }
    #endregion

    #region Player Board Actions
    private void Map1_OnSdMouseMove(object sender, SelectEventArgs e)
    {
      WglUtility.Arg1ExceptionLogging(SdMouseMoveAction, e.SelectedObject, "Map1_OnSdMouseMove", "Mouse Move");
    }

    /// <summary>
    /// Updates the help lines from the square under the mouse. The flag check stops re-entry while
    /// a click or redraw is running, and every return path clears the flag again.
    /// </summary>
    private void SdMouseMoveAction(object arg1)
    {
      if (mIgnoreEvents)
      {
        return;
      }
      mIgnoreEvents = true;

      int aDisplayRow;
      int aDisplayCol;
      int aBoardRow;
      int aBoardCol;
      Square sq;

      bool res = SetFromDisplayPos(arg1 as Point?, out aDisplayRow, out aDisplayCol
                              , out aBoardRow, out aBoardCol, out sq);
      // Off the board, both help lines are cleared.
      if (!res)
      {
        logger.Info("SdMouseMoveAction:1: SetFromBoardPos failed, setting help1 to ''");
        mHelpLine1 = "";
        mHelpLine2 = "";
        UpdateHelpLines();
        mIgnoreEvents = false;
        return;
      }

      string helper1;
      string helper2;
      // The square builds both help texts itself.
      sq.SetHelpLines(out helper1, out helper2);
      mHelpLine1 = helper1;
      mHelpLine2 = helper2;
      UpdateHelpLines();
      mIgnoreEvents = false;
    }
    /// <summary>
    /// Skipped while the flag is set, so a leave raised during a click or redraw keeps the current
    /// help text.
    /// </summary>
    private void Map1_OnSdMouseLeave(object sender, SelectEventArgs e)
    {
      if (mIgnoreEvents)
      {
        return;
      }

      mHelpLine1 = "";
      mHelpLine2 = "";
      UpdateHelpLines();
    }
    private void Map1_OnLeftButtonUp(object sender, SelectEventArgs e)
    {
      WglUtility.Arg1ExceptionLogging(LeftButtonUpAction, e.SelectedObject, "Map1_OnLeftButtonUp", "Mouse Click");
    }
    /// <summary>
    /// Ignores clicks after game over, maps the click to a board square and dispatches on the
    /// scenario; only a successful action reaches EndTurnActions at the end.
    /// </summary>
    private void LeftButtonUpAction(object arg1)
    {
      if (Utility.Work.mGameOver)
      {
        return;
      }

      // Either Shift key forces the selection dialog in BuildSequence.
      bool isShiftDown = (Keyboard.GetKeyStates(Key.LeftShift) & KeyStates.Down) > 0
                       || (Keyboard.GetKeyStates(Key.RightShift) & KeyStates.Down) > 0;

      int aDisplayRow;
      int aDisplayCol;
      int aBoardRow;
      int aBoardCol;
      Square sq;

      // Don't enable messages outside of controlled area
      mIgnoreEvents = true;

      bool res = SetFromDisplayPos(arg1 as Point?, out aDisplayRow, out aDisplayCol
                              , out aBoardRow, out aBoardCol, out sq);
      // Clicks outside the board do nothing.
      if(!res)
      {
        mIgnoreEvents = false;
        return;
      }

      switch (Utility.Work.mScenarioName)
      {
        case "raiseland":
          // LeftButtonRaiseLand ends the turn itself before it raises, so that the raise's
          // epicenter stays shown until the next turn.
          if(LeftButtonRaiseLand(sq, aDisplayRow, aDisplayCol, aBoardRow, aBoardCol))
          {
            mIgnoreEvents = false;
            return;
          }
          break;

        case "atlantis":
          // Atlantis and upheaval share the same build path.
          if (!BuildSequence(isShiftDown, sq, aDisplayRow, aDisplayCol, aBoardRow, aBoardCol))
          {
            mIgnoreEvents = false;
            return;
          }
          break;

        case "upheaval":
          if (!BuildSequence(isShiftDown, sq, aDisplayRow, aDisplayCol, aBoardRow, aBoardCol))
          {
            mIgnoreEvents = false;
            return;
          }
          break;
        default:
          // The flag is cleared before the modal error, so mouse handlers work again.
          mIgnoreEvents = false;
          ResultBox.ShowError("LeftButtonUpAction: Unknown scenario '" + Utility.Work.mScenarioName + "'");
          return;
      }

      // If BuildSequence failed player does not get a end of turn
      EndTurnActions();
      mIgnoreEvents = false;
    }
    private void passBtn_Click(object sender, RoutedEventArgs e)
    {
      WglUtility.ButtonActionExceptionLogging(PassBtnAction, "passBtn_Click", "Pass Button");
    }
    /// <summary>
    /// Passing ends the turn without any build.
    /// </summary>
    private void PassBtnAction()
    {
      AddRollingMessage("Player passed.");
      EndTurnActions();
    }
    private void winBtn_Click(object sender, RoutedEventArgs e)
    {
      // Ends the game as a win directly, without the sound that GameEnd plays.
      GameEndCommon(Utility.GameEndType.WIN, "Win Button");
    }
    /// <summary>
    /// Runs the end-of-turn steps in order: gods choose intentions for the current turn, last
    /// turn's markers are cleared, god battles resolve, new techs are placed, zap lines are drawn
    /// and the game-end check runs. Only when the game continues does the turn counter advance and,
    /// outside raiseland, production run.
    /// </summary>
    private void EndTurnActions()
    {
      Utility.Work.IslandGodL.DetermineIntentions(Utility.Work.mTurn);

      // A full redraw is needed only when some marker was removed.
      if (ClearTempMarkers())
      {
        ReloadSquares();
      }

      // This is to find island gods and god battles and add to players wood
      string msg;
      string newTechAbbrev;
      string newIndSubTypeAbbrev;
      bool wasSunkApproximately;

      int size = ZoomLevelToPixSize();
      // GodBattle draws on map1.gc and may perturb the island through the PerturbIsland callback.
      // It reports a message, a new tech, a new industry subtype and whether land sank.
      Utility.Work.IslandGodL.GodBattle(map1.gc, out msg, Utility.rnd, PerturbIsland
                                      , out newTechAbbrev, out newIndSubTypeAbbrev
                                      , out wasSunkApproximately, map1.BoardToDisplayCoord, size);

      if (msg != null)
      {
        Run msgRun = new Run(msg);
        msgRun.Foreground = Brushes.DarkRed;
        AddRollingMessage(msgRun);
      }
      // Both reported abbreviations are handed to PlaceNewTech.
      if (newTechAbbrev != null)
      {
        Utility.Work.Board.PlaceNewTech(newTechAbbrev);
      }
      if (newIndSubTypeAbbrev != null)
      {
        Utility.Work.Board.PlaceNewTech(newIndSubTypeAbbrev);
      }
      if (wasSunkApproximately)
      {
        ReloadSquares();
      }

      // Zap lines are drawn after any redraw above, so the redraw does not come after them.
      Utility.Work.IslandGodL.DrawZapLines(map1.gc);
      List<Utility.GameEndType> endTypes = Utility.Work.GetGameEndTypes();
      // msg is passed by ref and may be replaced by the end reason.
      Utility.GameEndType aEndtype = default(Utility.GameEndType);
      if (Utility.Work.Board.IsGameEnding(endTypes, ref aEndtype, ref msg))
      {
        // Ending returns before the turn counter and production, leaving mTurn at the final turn.
        GameEnd(aEndtype, msg);
        mIgnoreEvents = false;
        return;
      }

      // end of turn setup
      Utility.Work.mTurn++;
      if(Utility.Work.mScenarioName != "raiseland")
      {
        DoProduction(mHumanPlayer);
      }
    }
    /// <summary>
    /// Removes one-turn markers and reports whether any of them needs a redraw. Clearing BeamFireL
    /// on its own does not count.
    /// </summary>
    private bool ClearTempMarkers()
    {
      bool res = false;

      // Reset firing island gods colors.
      Utility.BeamFireL.Clear();

      // Remove killing lighting after the effect is complete
      if (Utility.KillPoint.HasValue)
      {
        Utility.KillPoint = null;
        res = true;
      }

      // Remove epic center after the effect is complete
      if (Utility.Epicenter.HasValue)
      {
        res = true;
        Utility.Epicenter = null;
        Utility.EpiCause = null;
      }

      // remove raise land indicators
      List<Square> raList = Utility.Work.Board.GetAllByIndustry("r");
      foreach (Square item in raList)
      {
        res = true;
        item.IndType = ".";
      }

      return res;
    }
    /// <summary>
    /// The raise amount is 40 to 69. The method always returns true.
    /// </summary>
    private bool LeftButtonRaiseLand(Square sq, int displayRow, int displayCol, int boardRow, int boardCol)
    {
      int amt = 40 + Utility.rnd.Next(30);
      Utility.SoundManager.StartSound("holy3");
      EndTurnActions();
      PerturbIsland(amt, boardRow, boardCol, "gcr");
      return true;
    }
    #endregion

    #region Build Helper Methods
    /// <summary>
    /// Builds one popup entry with its costs, its production and whether it can be chosen. Entries
    /// that cannot be built go to aInvalidList with a red background, and the rest go to aList with
    /// the priority colour. The entry is returned either way.
    /// </summary>
    private SelectPopUc AddItemToListbox(List<SelectPopUc> aList, List<SelectPopUc> aInvalidList
                       , Industry aIndSec, int aPriority, Terrain.TerrainType aTerrain
                       , PlayerItem aPlayer)
    {
      string identity = aIndSec.ToIdentityString();
      int woodCost;
      int oreCost;
      int foodCost;
      int popCost;
      string indType;
      bool haveMaterials;
      string reasonMsg = "";

      indType = aIndSec.IndType;
      aIndSec.GetBuildCost(out woodCost, out oreCost, out foodCost, out popCost);
      haveMaterials = Square.HaveEnoughMaterials(aPlayer, indType, woodCost, oreCost, foodCost, popCost);
      // A shortage of materials takes precedence over the water check as the shown reason.
      if (!haveMaterials)
      {
        reasonMsg = "Insufficient materials";
      }
      else if (Terrain.IsUnderWater(aTerrain) && !aIndSec.IsNavalYard())
      {
        // Land industries on underwater terrain are invalid even when the player can afford them.
        reasonMsg = "Location is under water";
        haveMaterials = false;
      }
      string costStr = Square.BuildCostList(woodCost, oreCost, foodCost, popCost).ToDescString();

      CommodityList prodCl = aIndSec.GetProduce(aTerrain);
      string prodStr;

      if (haveMaterials)
      {
        // An empty produce list, or a single entry with an amount below 1, means the produce line
        // has to come from the industry kind.
        if (prodCl.GetCount() < 1
           || (prodCl.GetCount() == 1 && prodCl[0].AmountValue < 1))
        {
          if (indType == "v")
          {
            // "v" shows the labor from Industry.GetPopulation at the entry's level.
            prodStr = "Produces: " + Industry.GetPopulation(indType, aIndSec.Level) + " Labor";
          }
          else if (aIndSec.IsNavalYard())
          {
            string vesselType = Industry.TypeToName(aIndSec.SubType);
            // The entry's level is the level being built, so 2 is a partial vessel, 3 a full one
            // and 4 its launch.
            switch (aIndSec.Level)
            {
              case 2:
                prodStr = "Produces: Partial " + vesselType;
                break;
              case 3:
                prodStr = "Produces: " + vesselType;
                break;
              case 4:
                prodStr = "Launches " + vesselType;
                break;
              default:
                prodStr = "Produces: Unknown ship";
                break;
            }
          }
          else if (indType == "z")
          {
            prodStr = "Produces Defense";
          }
          else
          {
            // Any other industry that produces nothing is moved to the invalid list.
            prodStr = "Produces nothing";
            haveMaterials = false;
          }
        }
        else
        {
          prodStr = "Produces: " + prodCl.ToDescString();
        }
      }
      else
      {
        // Invalid entries show their reason in place of production.
        prodStr = reasonMsg; 
      }

      SelectPopUc spu = new SelectPopUc(identity, aPriority, "Costs: " + costStr, prodStr);
      Brush backgroundBrush = SelectPopUc.GetPriorityBrush(aPriority);
      if (!haveMaterials)
      {
        backgroundBrush = Brushes.PaleVioletRed;
      }
      spu.Background = backgroundBrush;
      // Invalid entries stay enabled; their list and colour mark them.
      spu.IsEnabled = true;

      if (haveMaterials)
      {
        aList.Add(spu);
      }
      else
      {
        aInvalidList.Add(spu);
      }

      return spu;
    }
    #endregion

    #region Misc Helper Methods

    /// <summary>
    /// Plays the win or the defeat sound on the second sound channel, then runs the shared ending.
    /// </summary>
    private void GameEnd(Utility.GameEndType aEndType, string reason)
    {
      if (aEndType == Utility.GameEndType.WIN)
      {
        Utility.PlaySecondSound("Applause");
      }
      else
      {
        Utility.PlaySecondSound("defeat");
      }

      GameEndCommon(aEndType, reason);
    }
    /// <summary>
    /// Shows the final grid, advances to the next scenario unless already at the last, and records
    /// the evacuation result in the scenario setup. It then shows the summary, saves the settings
    /// and disables Pass.
    /// </summary>
    private void GameEndCommon(Utility.GameEndType aEndType, string reason)
    {
      UpdateCommodGrid(Utility.Work.Players[0]);
      // For example, with 5 scenarios index 3 moves to 4, while index 4 stays.
      if (Utility.ScenarioList.CurIdxValue < Utility.ScenarioList.GetCount() - 1)
      {
        Utility.ScenarioList.CurIdxValue++;
      }
      // mGameOver is set before UpdateEvacuation, so the status line gets its game-over suffix,
      // and it also blocks further board clicks.
      Utility.Work.mGameOver = true;
      // UpdateCurrentSetup takes the evacuated count and returns the lines describing the next
      // game's setup, which are shown under the header.
      List<ResultLine> clist = Utility.ScenarioList.UpdateCurrentSetup(Utility.Work.mEvacuated);
      List<ResultLine> headerLines = EndGameHeaderLines(aEndType, reason);
      headerLines.Add(new ResultLine("Next Game", System.Drawing.Brushes.Blue, ResultBox.CenterState.Center));
      headerLines.Add(new ResultLine());
      headerLines.AddRange(clist);

      UpdateEvacuation();
      ResultBox.Show("Game over", headerLines, null, true
                   , System.Windows.Forms.MessageBoxButtons.OK, new Font("Arial", 24));
      // Only atlantis and upheaval have a settings file; any other name gets an error from
      // SaveSettings.
      SaveSettings(Utility.Work.mScenarioName);
      SetCommandEnable(false, true, Visibility.Visible);
    }
    /// <summary>
    /// Writes the scenario list back to the scenario's own settings file, so progress carries over
    /// to the next game.
    /// </summary>
    private void SaveSettings(string aScenarioName)
    {
      string outpath;
      switch (aScenarioName)
      {
        case "atlantis":
          outpath = "settings.xml";
          break;

        case "upheaval":
          outpath = "upsettings.xml";
          break;

        default:
          ResultBox.ShowError("SaveSettings: '" + aScenarioName + "' unknown.");
          return;
      }


      if (!Utility.ScenarioList.WriteFile(outpath))
      {
        ResultBox.ShowError("Unable to update '" + outpath + "' file.");
      }
    }
    /// <summary>
    /// A win gets five header lines and a loss seven, including the evacuated count; both start
    /// with the reason in dark red.
    /// </summary>
    private List<ResultLine> EndGameHeaderLines(Utility.GameEndType aEndType, string reason)
    {
      List<ResultLine> headerLines;
      if (aEndType == Utility.GameEndType.WIN)
      {
        headerLines = new List<ResultLine>
        { new ResultLine(reason, System.Drawing.Brushes.DarkRed)
        , new ResultLine()
        , new ResultLine("The island stablizes and you build a thriving civilization.", System.Drawing.Brushes.Black)
        , new ResultLine()
        , new ResultLine()
        };
      }
      else
      {
        headerLines = new List<ResultLine>
        { new ResultLine(reason, System.Drawing.Brushes.DarkRed)
        , new ResultLine()
        , new ResultLine("The island collapes into the sea.", System.Drawing.Brushes.Black)
        , new ResultLine()
        , new ResultLine(Utility.Work.mEvacuated + " people were evacuated before the end.", System.Drawing.Brushes.DarkBlue)
        , new ResultLine()
        , new ResultLine()
        };
      }

      return headerLines;
    }
    /// <summary>
    /// Centres a seismic change on the given square. It records the epicenter and its cause for
    /// drawing, adjusts elevation around it, prints the board's messages and redraws.
    /// </summary>
    private void PerturbIsland(int aAmt, int boardRow, int boardCol, string aEpiCause)
    {
      int localIslandSize;
      int woodGains;
      int earthquakeLandloss;
      int landChange;

      List<string> printMsgL = new List<string>();

      // Off-board coordinates show an error and change nothing.
      Square aSelectedSq = Utility.Work.Board.GetSquare(boardRow, boardCol);
      if (aSelectedSq == null)
      {
        ResultBox.ShowError("Selection is not on the board!");
        return;
      }

      // Stored with X as the column and Y as the row, which is how DrawIfOnScreen reads it.
      Utility.Epicenter = new Point(boardCol, boardRow);
      Utility.EpiCause = aEpiCause;

      // Negative amounts are reported as lowering, and zero or more as raising.
      string msg = "Seismic disturbance at " + aSelectedSq.Row + "," + aSelectedSq.Col
                 + ". Island "
                 + (aAmt<0 ? "lowered" : "raised" )
                 + ".";
      printMsgL.Add(msg);

      // The other arguments come from aAmt by integer division: 60 gives 15, 60 and 7, while -50
      // gives 12, -50 and 6. The out totals are not used here.
      Utility.Work.Board.AdjustElevation(aSelectedSq.Col, aSelectedSq.Row
                                       , Math.Abs(aAmt / 4), aAmt, Math.Abs(aAmt / 8)
                                       , out localIslandSize, out woodGains
                                       , out earthquakeLandloss, out landChange, printMsgL);

      foreach (string item in printMsgL)
      {
        Run printRun = new Run() { Text = item, Foreground = Brushes.DarkRed };
        AddRollingMessage(printRun);
      }

      ReloadSquares();
    }
    /// <summary>
    /// Perturbs a square that the board picks for this amount; if no square comes back, nothing
    /// changes.
    /// </summary>
    private void PerturbIsland(int aAmt)
    {
      Square sq = Utility.Work.Board.SelectRandomPerturbSquare(aAmt);
      if (sq != null)
      {
        PerturbIsland(aAmt, sq.Row, sq.Col, "gcr");
      }
    }
    /// <summary>
    /// Fills the player's commodities from the board. Pop is replaced by the board's population,
    /// with the difference as its change. Food, wood and ore have this turn's production added and
    /// shown as their change. For example, Pop 5 with a population of 8 becomes 8 with a change of
    /// 3.
    /// </summary>
    public void DoProduction(PlayerItem aPl)
    {
      // These seeds are passed by ref, and GetAmountsAvailable supplies the values used below.
      int locTurn = 1;
      int population = 0;
      int woodProd = 1;
      int oreProd = 1;
      int foodProd = 1;

      Utility.Work.Board.GetAmountsAvailable(ref locTurn, ref population
                                           , ref woodProd, ref foodProd, ref oreProd);

      CommodityList cl = aPl.CommoditiesValue;
      CommodityItem pop = cl.GetName("Pop");
      if (pop != null)
      {
        pop.ChangeValue = population - pop.AmountValue;
        pop.AmountValue = population;
      }

      CommodityItem food = cl.GetName("Raw Food");
      if (food != null)
      {
        food.ChangeValue = foodProd;
        food.AmountValue += foodProd;
      }

      CommodityItem wood = cl.GetName("Wood");
      if (wood != null)
      {
        wood.ChangeValue = woodProd;
        wood.AmountValue += woodProd;
      }

      CommodityItem ore = cl.GetName("Ore");
      if (ore != null)
      {
        ore.ChangeValue = oreProd;
        ore.AmountValue += oreProd;
      }

      // Only the human player's tiles are shown on screen.
      if (aPl == mHumanPlayer)
      {
        UpdateCommodGrid(aPl);
      }
    }
    /// <summary>
    /// Copies five commodities to their tiles; a commodity missing from the list leaves its tile
    /// unchanged.
    /// </summary>
    private void UpdateCommodGrid(PlayerItem aPl)
    {
      CommodityItem woodPl = aPl.CommoditiesValue.GetName("Wood");
      if(woodPl != null)
      {
        woodUc.SetAmount(woodPl.ToAmtString(), woodPl.ToExplanation());
      }
      CommodityItem orePl = aPl.CommoditiesValue.GetName("Ore");
      if (orePl != null)
      {
        oreUc.SetAmount(orePl.ToAmtString(), orePl.ToExplanation());
      }
      CommodityItem foodPl = aPl.CommoditiesValue.GetName("Raw Food");
      if (foodPl != null)
      {
        foodUc.SetAmount(foodPl.ToAmtString(), foodPl.ToExplanation());
      }
      CommodityItem laborPl = aPl.CommoditiesValue.GetName("Pop");
      if (laborPl != null)
      {
        laborUc.SetAmount(laborPl.ToAmtString(), laborPl.ToExplanation());
      }
      CommodityItem cranePl = aPl.CommoditiesValue.GetName("Repl Yard");
      if (cranePl != null)
      {
        craneUc.SetAmount(cranePl.ToAmtString(), cranePl.ToExplanation());
      }
    }

    /// <summary>
    /// Overload for callers that need only the yes or no answer.
    /// </summary>
    private bool OutofBoundsCheckHandler(SquareDisplayBoardUc.ScrollType aStype)
    {
      int xdir = 0;
      int ydir = 0;
      return OutofBoundsCheckHandler(aStype,out xdir,out ydir);
    }
    /// <summary>
    /// Single steps move a fifth of the visible span and double steps half: 30 visible columns give
    /// 6 and 15. Diagonal types set both axes. The edge test uses the upper-left position after
    /// the step is added, and false means the scroll is refused.
    /// </summary>
    private bool OutofBoundsCheckHandler(SquareDisplayBoardUc.ScrollType aStype
                                       , out int xdir, out int ydir)
    {
      xdir = 0;
      ydir = 0;
      // Uses integer division: 12 visible rows give a single step of 2 and a double step of 6, and
      // fewer than 5 visible columns make the single step 0.
      int singleXstep = map1.NumVisibleCols / 5;
      int doubleXstep = map1.NumVisibleCols / 2;
      int singleYstep = map1.NumVisibleRows / 5;
      int doubleYstep = map1.NumVisibleRows / 2;

      if (aStype == SquareDisplayBoardUc.ScrollType.UP_RIGHT_DOUBLE
         || aStype == SquareDisplayBoardUc.ScrollType.DOWN_RIGHT_DOUBLE)
      {
        xdir = doubleXstep;
      }
      else if (aStype == SquareDisplayBoardUc.ScrollType.UP_LEFT_DOUBLE
            || aStype == SquareDisplayBoardUc.ScrollType.DOWN_LEFT_DOUBLE)
      {
        xdir = -doubleXstep;
      }
      else if (aStype == SquareDisplayBoardUc.ScrollType.RIGHT
            || aStype == SquareDisplayBoardUc.ScrollType.UP_RIGHT1
            || aStype == SquareDisplayBoardUc.ScrollType.UP_RIGHT2
            || aStype == SquareDisplayBoardUc.ScrollType.DOWN_RIGHT1
            || aStype == SquareDisplayBoardUc.ScrollType.DOWN_RIGHT2)
      {
        xdir = singleXstep;
      }
      else if (aStype == SquareDisplayBoardUc.ScrollType.LEFT
            || aStype == SquareDisplayBoardUc.ScrollType.UP_LEFT1
            || aStype == SquareDisplayBoardUc.ScrollType.UP_LEFT2
            || aStype == SquareDisplayBoardUc.ScrollType.DOWN_LEFT1
            || aStype == SquareDisplayBoardUc.ScrollType.DOWN_LEFT2)
      {
        xdir = -singleXstep;
      }

      if (aStype == SquareDisplayBoardUc.ScrollType.UP_RIGHT_DOUBLE
         || aStype == SquareDisplayBoardUc.ScrollType.UP_LEFT_DOUBLE)
      {
        ydir = -doubleYstep;
      }
      else if (aStype == SquareDisplayBoardUc.ScrollType.DOWN_LEFT_DOUBLE
            || aStype == SquareDisplayBoardUc.ScrollType.DOWN_RIGHT_DOUBLE)
      {
        ydir = doubleYstep;
      }
      else if (aStype == SquareDisplayBoardUc.ScrollType.DOWN
            || aStype == SquareDisplayBoardUc.ScrollType.DOWN_LEFT1
            || aStype == SquareDisplayBoardUc.ScrollType.DOWN_LEFT2
            || aStype == SquareDisplayBoardUc.ScrollType.DOWN_RIGHT1
            || aStype == SquareDisplayBoardUc.ScrollType.DOWN_RIGHT2)
      {
        ydir = singleYstep;
      }
      else if (aStype == SquareDisplayBoardUc.ScrollType.UP
            || aStype == SquareDisplayBoardUc.ScrollType.UP_LEFT1
            || aStype == SquareDisplayBoardUc.ScrollType.UP_LEFT2
            || aStype == SquareDisplayBoardUc.ScrollType.UP_RIGHT1
            || aStype == SquareDisplayBoardUc.ScrollType.UP_RIGHT2)
      {
        ydir = -singleYstep;
      }

      // The view may start at most at NumCols - NumVisibleCols, so the last column stays on
      // screen; for example, 80 columns with 20 visible allow X up to 60.
      if ((xdir > 0 && (map1.UpperLeftPosition.X + xdir > (map1.NumCols - map1.NumVisibleCols)))
          || (xdir < 0 && map1.UpperLeftPosition.X + xdir < 0)
          || (ydir > 0 && (map1.UpperLeftPosition.Y + ydir > (map1.NumRows - map1.NumVisibleRows)))
          || (ydir < 0 && map1.UpperLeftPosition.Y + ydir < 0))
      {
        return false;
      }

      return true;
    }
    private void WaitCursorReloadSquares()
    {
      // The finally block restores the cursor even if the redraw throws.
      Mouse.OverrideCursor = Cursors.Wait;
      try
      {
        ReloadSquares();
      }
      finally
      {
        Mouse.OverrideCursor = null;
      }
    }
    public void AddRollingMessage(string aMsg)
    {
      // The oldest message is dropped first.
      if (msgL.Items.Count > mMaxMessages)
      {
        msgL.Items.RemoveAt(0);
      }
      msgL.Items.Add(aMsg);
    }
    public void AddRollingMessage(Run aMsg)
    {
      if (msgL.Items.Count > mMaxMessages)
      {
        msgL.Items.RemoveAt(0);
      }
      msgL.Items.Add(aMsg);
    }
    #endregion

    #region Display Helper Methods
    #region Coordinate Changers
    /// <summary>
    /// Converts a display cell (X column, Y row) to board coordinates and fetches the square. The
    /// outputs default to -1 and null, and the result is true only when the board has a square
    /// there.
    /// </summary>
    private bool SetFromDisplayPos(Point? aDisplayPos
                                 , out int aDisplayRow, out int aDisplayCol
                                 , out int aBoardRow, out int aBoardCol
                                 , out Square sq)
    {
      aDisplayRow = aBoardRow = -1;
      aDisplayCol = aBoardCol = -1;
      sq = null;

      if (!aDisplayPos.HasValue)
      {
        return false;
      }

      aDisplayRow = aDisplayPos.Value.Y;
      aDisplayCol = aDisplayPos.Value.X;

      Point boardPt = map1.DisplayToBoardCoord(aDisplayRow, aDisplayCol);
      aBoardCol = boardPt.X;
      aBoardRow = boardPt.Y;
      sq = Utility.Work.Board.GetSquare(aBoardRow, aBoardCol);
      return sq != null;
    }
    #endregion

    #region Helper Methods
    /// <summary>
    /// Compares with the label text first, so unchanged lines are not reassigned on every mouse
    /// move.
    /// </summary>
    private void UpdateHelpLines()
    {
      if (mHelpLine1 != help1Lbl.Content.ToString())
      {
        help1Lbl.Content = mHelpLine1;
      }
      if (mHelpLine2 != help2Lbl.Content.ToString())
      {
        help2Lbl.Content = mHelpLine2;
      }
    }
    /// <summary>
    /// Names like "Lbl12_34" tie a square's label to its board position, so DrawSquare can find and
    /// remove it later.
    /// </summary>
    private string GetSquareLabelName(int aRow, int aCol)
    {
      return "Lbl" + aRow + "_" + aCol;
    }
    private string GetSquareTypeImageName(int aRow, int aCol)
    {
      return "TypeImage" + aRow + "_" + aCol;
    }
    /// <summary>
    /// Zoom levels 1 to 4 give 10, 20, 40 or 80 pixels per square; any other level falls back to
    /// 20.
    /// </summary>
    private int ZoomLevelToPixSize()
    {
      switch (Utility.ZoomLevel)
      {
        case 1:
          return 10;

        case 2:
          return 20;

        case 3:
          return 40;

        case 4:
          return 80;

        default:
          return 20;
      }
    }
    /// <summary>
    /// The record is the scenario's IslandSizeValue. The line turns green only when the evacuated
    /// count is strictly above it, so 120 against a record of 120 stays black.
    /// </summary>
    private void UpdateEvacuation()
    {
      int islandRecord = Utility.ScenarioList.IslandSizeValue;
      string evacMsg = "Population Evacuated: "
                + Utility.Work.mEvacuated.ToString()
                + ",  Record: "
                + islandRecord.ToString();
      if (Utility.Work.mGameOver)
      {
        evacMsg += " --- GAME OVER";
      }
      Brush lineBrush = Utility.Work.mEvacuated > islandRecord ? Brushes.Green : Brushes.Black;
      SetLargeLine(evacMsg, lineBrush);
    }
    private void SetLargeLine(string aText, Brush aBrush)
    {
      largeLbl.Content = aText;
      largeLbl.Foreground = aBrush;
    }
    /// <summary>
    /// Only the Pass button is affected, and only when aIncludePass is true.
    /// </summary>
    private void SetCommandEnable(bool aIsEnabled, bool aIncludePass, Visibility aVisibility)
    {
      if (aIncludePass)
      {
        passBtn.IsEnabled = aIsEnabled;
        passBtn.Visibility = aVisibility;
      }
    }
    #endregion

    #region Draw Helper Methods
    /// <summary>
    /// Draws every square into one Grid and turns it into a VisualBrush, which is painted on a
    /// single background rectangle for map1. It then adds the epicenter and kill-point marks to the
    /// grid when they are set.
    /// </summary>
    private void ReloadSquares()
    {
      Grid gr;
      map1.RedrawAllSquares(out gr, DrawSquareGr);

      // This image will be used in the background of the display board
      VisualBrush vb = RectCanvas.CreateVisualBrush(gr);
      vb.Stretch = Stretch.None;
      // An absolute viewport the size of the grid, with no stretching or tiling, keeps one grid
      // cell per pixSize square.
      vb.Viewport = new Rect(0, 0, gr.Width, gr.Height);
      vb.ViewportUnits = BrushMappingMode.Absolute;
      vb.TileMode = TileMode.None;

      Rectangle bgImage = RectCanvas.CreateImageRectangle(vb, (int)gr.Width, (int)gr.Height
                                                         , "bmaptag", "bmapname");

      int pixSize = ZoomLevelToPixSize();  // current pix size
      map1.RedrawAllSquares(bgImage);

      if (Utility.Epicenter.HasValue)
      {
        // The epicenter mark uses its cause as the industry type, which is how "gcr" and "ecr"
        // causes get their animation.
        DrawIfOnScreen(gr, pixSize, Utility.Epicenter.Value, Terrain.TerrainType.DONTCARE
                     , Utility.EpiCause, ".", "cross", 10);
      }
      if (Utility.KillPoint.HasValue)
      {
        // The kill point gets a skull at z-index 12, above the epicenter's 10.
        DrawIfOnScreen(gr, pixSize, Utility.KillPoint.Value, Terrain.TerrainType.DONTCARE
                     , "sk", ".", "skull", 12);
      }
    }
    /// <summary>
    /// Adds a marker image at a board point, and does nothing when the point is off the board or
    /// off the visible area. "gcr" and "ecr" also get an animation on map1.gc.
    /// </summary>
    private void DrawIfOnScreen(Grid aGr, int aPixSize, Point aEpicenter
                              , Terrain.TerrainType aType
                              , string aIndType, string aSubType
                              , string aImgName, int aZIndex)
    {
      int sqCol = aEpicenter.X;
      int sqRow = aEpicenter.Y;
      Point displayPoint;

      if (Utility.Work.Board.GetSquare(sqRow, sqCol) == null)
      {
        return;
      }

      displayPoint = map1.BoardToDisplayCoord(sqRow, sqCol);
      if (map1.DrawCoordIsOffScreen(displayPoint.Y, displayPoint.X))
      {
        return;
      }

      string name = "sec" + sqRow + "_" + sqCol;

      // Have to do Eranu and Tyrannus differently, bigger pictures and animated
      if (aIndType == "gcr" || aIndType == "ecr")
      {
        SpriteAnimatedSequenceImage sasi = null;
        if (aIndType == "gcr")
        {
          // Animations exist for 20, 40 and 80 pixel squares only; at 10 pixels sasi stays null
          // and only the static image is added.
          switch (aPixSize)
          {
            case 20:
              sasi = Utility.mEranu20SequenceImage;
              break;
            case 40:
              sasi = Utility.mEranu40SequenceImage;
              break;
            case 80:
              sasi = Utility.mEranu80SequenceImage;
              break;
          }
        }
        else
        {
          switch (aPixSize)
          {
            case 20:
              sasi = Utility.mTyrannus20SequenceImage;
              break;
            case 40:
              sasi = Utility.mTyrannus40SequenceImage;
              break;
            case 80:
              sasi = Utility.mTyrannus80SequenceImage;
              break;
          }
        }
        if (sasi != null)
        {
          string errMsg;
          // The canvas position is the display cell times the pixel size, so cell (3,2) at 40
          // pixels lands at (120,80). The error message is not read.
          sasi.AddAnimationToCanvas(map1.gc, name, displayPoint.X * aPixSize, displayPoint.Y * aPixSize, null, out errMsg);
        }

        double imgOpacity;
        Rectangle img = Square.GetSquareImage(aType, aIndType, aSubType, 1, aPixSize, aImgName
                                                , out imgOpacity);
        if (img != null)
        {
          img.Opacity = imgOpacity;
          aGr.Children.Add(img);
          Grid.SetColumn(img, displayPoint.X);
          Grid.SetRow(img, displayPoint.Y);
          Panel.SetZIndex(img, aZIndex);
        }
      }
      else
      {
        double imgOpacity;
        Rectangle img = Square.GetSquareImage(aType, aIndType, aSubType, 1, aPixSize, aImgName
                                                , out imgOpacity);
        if (img != null)
        {
          img.Opacity = imgOpacity;
          aGr.Children.Add(img);
          Grid.SetColumn(img, displayPoint.X);
          Grid.SetRow(img, displayPoint.Y);
          Panel.SetZIndex(img, aZIndex);
        }
      }
    }
    /// <summary>
    /// Fills one grid cell. Off-screen and off-board cells get empty placeholder labels, so each
    /// cell is occupied. Real squares get a terrain-coloured label, bold when built, plus the
    /// square's image.
    /// </summary>
    public void DrawSquareGr(Grid aGr, int aRow, int aCol, int aDrawRow, int aDrawCol
                           , bool aClearExisting)
    {
      int pixSize = ZoomLevelToPixSize();

      if (map1.DrawCoordIsOffScreen(aDrawRow, aDrawCol))
      {
        // Off-screen placeholders are dark slate blue.
        Label holderL = CreateSquareLabel("hold_" + aDrawRow + "_" + aDrawCol
                                         , pixSize, FontWeights.Normal, Brushes.DarkSlateBlue, 1.0);
        aGr.Children.Add(holderL);
        Grid.SetColumn(holderL, aDrawCol);
        Grid.SetRow(holderL, aDrawRow);
        return;
      }

      Square sq = Utility.Work.Board.GetSquare(aRow, aCol);
      if (sq == null)
      {
        // Cells with no board square use dark blue, the same as the map's background brush.
        Label holderL = CreateSquareLabel("hold_" + aDrawRow + "_" + aDrawCol
                                         , pixSize, FontWeights.Normal, Brushes.DarkBlue, 1.0);
        aGr.Children.Add(holderL);
        Grid.SetColumn(holderL, aDrawCol);
        Grid.SetRow(holderL, aDrawRow);
        return;
      }

      Label l = CreateSquareLabel(GetSquareLabelName(aRow, aCol)
                                 , pixSize, (sq.Level > 0 ? FontWeights.Bold : FontWeights.Normal)
                                 , sq.GetTerrainColor(), 1.0);
      aGr.Children.Add(l);
      Grid.SetColumn(l, aDrawCol);
      Grid.SetRow(l, aDrawRow);

      // Terrain not to be drawn
      double imgOpacity;
      Rectangle indTypeImage = sq.GetSquareImage(pixSize, GetSquareTypeImageName(aRow, aCol)
                                                , out imgOpacity);
      if (indTypeImage != null)
      {
        indTypeImage.Opacity = imgOpacity;
        aGr.Children.Add(indTypeImage);
        Grid.SetColumn(indTypeImage, aDrawCol);
        Grid.SetRow(indTypeImage, aDrawRow);
      }
    }

    /// <summary>
    /// A fixed pixSize square label with no padding and no text.
    /// </summary>
    private Label CreateSquareLabel(string aName, int pixSize, FontWeight aFontWeight
                                    , Brush aBackground, double aOpacity)
    {
      return new Label
      {
        Name = aName,
        Content = "",
        FontSize = 8,
        Width = pixSize,
        Height = pixSize,
        FontWeight = aFontWeight,
        Padding = new Thickness(0, 0, 0, 0),
        Background = aBackground,
        Opacity = aOpacity
      };
    }
    /// <summary>
    /// Redraws one square straight onto the RectCanvas after a change, without a full
    /// ReloadSquares. Off-screen and off-board squares are skipped.
    /// </summary>
    public void DrawSquare(RectCanvas aGc, int aRow, int aCol, int aDrawRow, int aDrawCol
                         , Boolean aClearExisting)
    {
      if (map1.DrawCoordIsOffScreen(aDrawRow, aDrawCol))
      {
        return;
      }

      Square sq = Utility.Work.Board.GetSquare(aRow, aCol);
      if (sq == null)
      {
        return;
      }

      string errMsg;
      int pixSize = ZoomLevelToPixSize();

      // Clear existing label and shape.
      if (aClearExisting)
      {
        string name;
        // The old label and image are removed by the names from GetSquareLabelName and
        // GetSquareTypeImageName, the same names the new ones are given below.
        name = GetSquareLabelName(aRow, aCol);
        aGc.RemoveLabelByName(name);
        name = GetSquareTypeImageName(aRow, aCol);
        aGc.RemoveShapeByName(name);
      }

      // OK to change label color even if terrain shape we are not keeping
      Label l = new Label
      {
        Name = GetSquareLabelName(aRow, aCol),
        Content = sq.ToCenterString(),
        FontSize = 24,
        Width = pixSize,
        Height = pixSize,
        FontWeight = sq.Level > 0 ? FontWeights.Bold : FontWeights.Normal,
        Background = sq.GetTerrainColor()
      };

      // The pixel position is the display cell times the square size; for example, column 3 at 40
      // pixels gives x = 120.
      int x = aDrawCol * pixSize;
      int y = aDrawRow * pixSize;
      // Failures are logged, not shown to the player.
      if (!aGc.AddLabelToCanvas(l, x, y, 0, out errMsg))
      {
        logger.Error("DrawSquare: Failed to add lbl='" + l.Name + " to gc at x=" + x + ",y=" + y + ", errmsg=" + errMsg);
      }

      // Terrain shape
      double imgOpacity;
      Rectangle indTypeImage = sq.GetSquareImage(pixSize, GetSquareTypeImageName(aRow, aCol)
                                                , out imgOpacity);
      if (indTypeImage != null)
      {
        indTypeImage.Opacity = imgOpacity;
        if (!aGc.AddShapeToCanvas(indTypeImage, x, y, 1, out errMsg))
        {
          logger.Error("DrawSquare: Failed to add rect='" + indTypeImage.Name + " to gc at x=" + x + ",y=" + y + ", errmsg=" + errMsg);
        }
      }
    }
    #endregion
    #region Map Drawing Helper Methods
    /// <summary>
    /// Makes a bitmap the size of map1 with a two-by-two block of red pixels, returned as a WPF
    /// BitmapImage.
    /// </summary>
    private BitmapImage CreateBoardBitmap()
    {
      Bitmap bitmap = new Bitmap((int)map1.ActualWidth, (int)map1.ActualHeight);

      bitmap.SetPixel(110, 110, System.Drawing.Color.Red);
      bitmap.SetPixel(110, 111, System.Drawing.Color.Red);
      bitmap.SetPixel(111, 110, System.Drawing.Color.Red);
      bitmap.SetPixel(111, 111, System.Drawing.Color.Red);

      return ToBitmapImage(bitmap);
    }
    /// <summary>
    /// Encodes the image as BMP into a memory stream and copies the decoded bitmap, so the returned
    /// Bitmap no longer needs the stream that is disposed at the end of the using block.
    /// </summary>
    private Bitmap BitmapImage2Bitmap(BitmapImage bitmapImage)
    {
      using (System.IO.MemoryStream memoryStream = new System.IO.MemoryStream())
      {
        BmpBitmapEncoder encoder = new BmpBitmapEncoder();
        encoder.Frames.Add(BitmapFrame.Create(bitmapImage));
        encoder.Save(memoryStream);

        return new Bitmap(new Bitmap(memoryStream));
      }
    }
    /// <summary>
    /// Converts a GDI+ bitmap to a WPF BitmapImage through a PNG round trip in memory.
    /// </summary>
    public static BitmapImage ToBitmapImage(Bitmap bitmap)
    {
      using (MemoryStream memory = new MemoryStream())
      {
        // Convert the Bitmap to PNG format and save it to the MemoryStream
        bitmap.Save(memory, System.Drawing.Imaging.ImageFormat.Png);
        memory.Position = 0; // Reset the stream position to the beginning

        // Create a new BitmapImage and load the image from the MemoryStream
        BitmapImage bitmapImage = new BitmapImage();
        bitmapImage.BeginInit();
        // OnLoad caching matters here because the MemoryStream is disposed when the using block
        // ends, so the image has to be read in full during EndInit.
        bitmapImage.StreamSource = memory;
        bitmapImage.CacheOption = BitmapCacheOption.OnLoad; // Loads the image immediately
        bitmapImage.EndInit();
        bitmapImage.Freeze(); // Optional: Freezes the BitmapImage for better performance

        return bitmapImage;
      }
    }
    #endregion
    #endregion
  }
}
