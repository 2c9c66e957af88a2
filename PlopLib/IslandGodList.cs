/*
 * Holds an ordered list of IslandGodItem copies with a current index and a header, and resolves
 * each turn's god actions against the game board. Set and AddItem store copies, so later edits to
 * the caller's items do not reach the list. ToXML/FromXML and the file wrappers do the XML round
 * trip, and ReadFile copies the deserialized result into this instance through Set. Each turn,
 * DetermineIntentions clears the stored beams and lets every god choose an intention. GodBattle
 * then reads the intentions of "Eranu" and "Tyrannus" and perturbs the island, runs the zapper
 * defence through EvilOnlyAttacks and ZapperBattle, or stages a fight. Beams built by
 * BuildZapLines stay in mZapLines until DrawZapLines animates them and HandleEndBeam removes them
 * from the canvas.
 */
using CommonLib;
using NLog;
using System;
using System.Xml.Serialization;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Windows.Shapes;
using System.Windows;
using WpfGameLib;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace PlopLib
//======================================================
{ // BEGIN namespace PlopLib
//======================================================

  [Serializable()]
  public class IslandGodList
  //=========================
  {// BEGIN class IslandGodList
    public static string CLASS_NAME = (typeof(IslandGodList)).ToString();
   
    private static Logger logger = LogManager.GetCurrentClassLogger();

    /// <summary>
    /// Beam lines for the zappers that fired this turn. The field is private, so it is left out of
    /// the XML form. Reset, both Set overloads, DetermineIntentions and BuildZapLines each start it
    /// afresh.
    /// </summary>
    private List<Line> mZapLines;
    //=================================
    public List<IslandGodItem> TheListValue
      //-------------------------------------
    {
      // Unlike Set, the setter stores the given list itself rather than copies of its items.
      set { mTheList = value; }
      get { return mTheList; }
    }

    /// <summary>
    /// The gods in insertion order. The Find methods return positions into this list.
    /// </summary>
    private List<IslandGodItem> mTheList;
    //======================================
    public int CurIdxValue
      //------------------------------
    {
      // Not range-checked here. Readers such as GetCurrentItem treat any value outside 0..Count-1
      // as "no current item".
      set { mCurIdx = value; }
      get { return mCurIdx; }
    }

    private int mCurIdx;
    //==================
    public string HeaderValue
      //-------------------------------
    {
      set { mHeader = value; }
      get { return mHeader; }
    }
    private string mHeader;

    [XmlIgnore] // This attribute is the fix added to allow serialization of Indexed property, from http://stackoverflow.com/questions/2484388/c-sharp-using-the-xmlserializer-on-a-class-containing-a-list-with-a-custom-inde
    public IslandGodItem this[int index]
    //-------------------------------
    {
      // Out-of-range reads give null instead of throwing; for example, index 3 on a three-item
      // list returns null.
      get
      {
        if (index < 0 || index >= mTheList.Count)
        {
          return null;
        }
        return mTheList[index];
      }
      set
      {
        // Out-of-range writes are dropped without notice and leave the list unchanged.
        if (index < 0 || index >= mTheList.Count)
        {
          return;
        }
        mTheList[index] = value;
      }
    }
    
    //============================
    public IslandGodList()  
      //------------------------------
    {
      Reset();
    }
    //==========================
    public IslandGodList(List<IslandGodItem> aTheList,
      int aCurIdx, string aHeader) : base()
      //-------------------------------------
    {
      Set(aTheList, aCurIdx, aHeader);
    }
    //==========================
    public IslandGodList(IslandGodList aItem) : base()
      //-----------------------------------------------
    {
      Set(aItem);
    }
    //======================
    public void Reset()
      //-------------------------
    {
      // New lists are created rather than cleared, so a list handed out earlier through
      // TheListValue is left as it was. An index of -1 means no current item.
      mTheList = new List<IslandGodItem>();
      mCurIdx = -1;
      mHeader = "unused";
      mZapLines = new List<Line>();
    }
    //===========================================================
    public void Set(List<IslandGodItem> aTheList, int aCurIdx,
      string aHeader)
      //--------------------------------------------------------
    {
      // Each item is copied through the IslandGodItem copy constructor. A null aTheList throws at
      // the foreach, after mTheList has already been replaced by an empty list.
      mTheList = new List<IslandGodItem>();
      foreach (IslandGodItem item in aTheList)
      {
        mTheList.Add(new IslandGodItem(item));
      }
      mCurIdx = aCurIdx;
      mHeader = aHeader;
      mZapLines = new List<Line>();
    }
    //=================================
    public void Set(IslandGodList aFrom)
      //-----------------------------------
    {
      // aFrom is read first, so a null aFrom throws and leaves beams, items, index and header as
      // they were.
      List<IslandGodItem> fromList = aFrom.mTheList;
      // Because fromList was captured before mTheList is replaced, Set(this) still copies the
      // existing items instead of walking the new empty list.
      mZapLines = new List<Line>();
      mTheList = new List<IslandGodItem>();
      foreach (IslandGodItem item in fromList)
      {
        mTheList.Add(new IslandGodItem(item));
      }
      mCurIdx = aFrom.mCurIdx;
      mHeader = aFrom.mHeader;
    }
    //========================================
    public void AddItem(IslandGodItem item)
      //---------------------------------------------
    {
      // The list keeps only its own copy, so later edits to item do not change the stored god.
      mTheList.Add(new IslandGodItem(item));
      return;
    }

    //=============================
    public int GetCount()
    //-----------------------------
    {
      return (mTheList.Count);
    }

    //===============================================
    public IslandGodItem GetItem(int idx)
      //-------------------------------------------------
    {
      // Returns null when idx is Count or beyond.
      if (idx >= mTheList.Count)
      {
        return null;
      }
      return (mTheList[idx]);
    }

    //======================================================
    public bool RemoveAt(int aIdx)
      //-------------------------------------------------
    {
      // Returns false and leaves the list unchanged for an out-of-range index. On success, the
      // items after aIdx shift down by one, which can change which item mCurIdx refers to.
      if (aIdx < 0 || aIdx >= mTheList.Count)
      {
        return false;
      }
      mTheList.RemoveAt(aIdx);
      return true;
    }

    //==============================================
    public System.Collections.IEnumerator GetEnumerator()
      //-------------------------------------------------
    {
      // Yields the stored objects themselves, not copies, so changes made during a foreach affect
      // the list's items.
      foreach (IslandGodItem item in mTheList)
      {
        yield return item;
      }
      yield break;
    }

    //==================================================
    public int FindName(string aValue)
    //--------------------------------------------------
    {
      // Finds the first item whose name matches exactly, with case-sensitive string equality.
      // Returns -1 when nothing matches.
      int retval = -1;
      for (int i = 0; i < mTheList.Count; i++)
      {
        if (mTheList[i].NameValue == aValue)
        {
          retval = i;
          break;
        }
      }
      return (retval);
    }
    //-----------------------------------------------------
    public IslandGodItem GetName(string aValue)
    //-------------------------------------------------------
    {
      // Does the same search as FindName but returns the item itself, or null. GodBattle uses it
      // to find "Eranu" and "Tyrannus".
      IslandGodItem retval = null;
      foreach (IslandGodItem item in mTheList)
      {
        if (item.NameValue == aValue)
        {
          retval = item;
          break;
        }
      }
      return (retval);
    }

    //==================================================
    public int FindLevel(int aValue)
    //--------------------------------------------------
    {
      // Returns the position of the first item with that level, or -1 when none has it.
      int retval = -1;
      for (int i = 0; i < mTheList.Count; i++)
      {
          if (mTheList[i].LevelValue == aValue)
          {
            retval = i;
            break;
          }
      }
      return (retval);
    }
    //-----------------------------------------------------
    public IslandGodItem GetLevel(int aValue)
    //-------------------------------------------------------
    {
      IslandGodItem retval = null;
      foreach (IslandGodItem item in mTheList)
      {
        if (item.LevelValue == aValue)
        {
          retval = item;
          break;
        }
      }
      return (retval);
    }
    //==================================================
    public int FindIntention(IslandGodItem.Intention aValue)
      //--------------------------------------------------
    {
      // Returns the position of the first item with that intention, or -1 when none has it.
      int retval = -1;
      for (int i = 0; i < mTheList.Count; i++)
      {
        if (mTheList[i].IntentionValue == aValue)
        {
          retval = i;
          break;
        }
      }
      return (retval);
    }
    //-----------------------------------------------------
    public IslandGodItem GetIntention(IslandGodItem.Intention aValue)
      //-------------------------------------------------------
    {
      IslandGodItem retval = null;
      foreach (IslandGodItem item in mTheList)
      {
        if (item.IntentionValue == aValue)
        {
          retval = item;
          break;
        }
      }
      return (retval);
    }
    //=========================================
    public IslandGodItem GetCurrentItem()
      //-----------------------------------
    {
      // Uses the same range check as the indexer, so the -1 set by Reset gives null.
      if (mCurIdx < 0 || mCurIdx >= mTheList.Count)
      {
        return null;
      }
      return mTheList[mCurIdx];
    }

    //==================================================
    public static string ToStringP(IslandGodList aValue)
    //--------------------------------------------------
    {
      if (aValue == null)
      {
        return "null";
      }
      return (aValue.ToString());
    }

    //======================================================
    public override string ToString()
    //--------------------------------
    {
      // Shows only the item count, not the items themselves.
      return (
          "mTheList= "
          + (mTheList == null ? "null" : "(Cnt=" + mTheList.Count + ")")
          + ", mCurIdx=" + mCurIdx
          + ", mHeader='" + mHeader + "'");
    }

    //====================================================================================
    public void Logit(LogLevel aLevel, string aIndent, string aHeader,
       IdLibrary.LogDocDepth aDepth)
      //----------------------------------------------------------
    {
      // When aLevel is below the logger's level, the detail string is empty and no item text is
      // built.
      string detail = LogitDetailToString(aLevel, aIndent, aHeader, aDepth);
      logger.Log(aLevel, detail);
    }
    
    //===========================================================================================================
    public string LogitDetailToString(LogLevel aLevel, string aIndent, string aHeader, IdLibrary.LogDocDepth aDepth)
      //--------------------------------------------------
    {
      if (!IdLibrary.WithinLoggerLevel(logger, aLevel))
      {
        return ("");
      }

      StringBuilder sb = new StringBuilder();

      // This depth gives a single summary line with no items and no trailing header line.
      if (aDepth == IdLibrary.LogDocDepth.VERYMINIMUM)
      {
        sb.Append(aIndent + aHeader + " IslandGodList. CurIdx=" + mCurIdx
          + ", item count=" + mTheList.Count + ":");
        return sb.ToString();
      }

      // The leading newline starts the multi-line block on its own line of the log entry.
      sb.AppendLine();

      sb.AppendLine(aIndent + aHeader + " IslandGodList. CurIdx=" + mCurIdx
          + ", item count=" + mTheList.Count + " (" + aDepth + "):");

      for (int i = 0; i < mTheList.Count; i++)
      {
        string itemStr;
        // Each item is logged one step shallower than the list. NORMAL stays NORMAL, REDUCED
        // becomes MINIMUM and MINIMUM becomes VERYMINIMUM; any other depth prints "unknown" for
        // every item.
        switch (aDepth)
        {
          case IdLibrary.LogDocDepth.NORMAL:
          itemStr = mTheList[i].LogitDetailToString(aLevel, aIndent + "    ", "[" + i + "]:",
            aDepth);
          break;
          
          case IdLibrary.LogDocDepth.REDUCED:
          itemStr = mTheList[i].LogitDetailToString(aLevel, aIndent + "    ", "[" + i + "]:",
            IdLibrary.LogDocDepth.MINIMUM);
          break;

          case IdLibrary.LogDocDepth.MINIMUM:
          itemStr = mTheList[i].LogitDetailToString(aLevel, aIndent + "    ", "[" + i + "]:",
            IdLibrary.LogDocDepth.VERYMINIMUM);
          break;

          default:
          itemStr = "unknown";
          break;
        }

        sb.AppendLine(itemStr);
      }
      sb.AppendLine(aIndent + "        mHeader='" + mHeader + "'");
      sb.Append(aIndent + "    End of IslandGodList");
      return (sb.ToString());
    }

    //==============================
    public string ToXML()
      //-----------------------------
    {
      try
      {
        // Serializes the public read/write properties TheListValue, CurIdxValue and HeaderValue.
        XmlSerializer serializer =
          new XmlSerializer(typeof(IslandGodList));
        using (StringWriter sw = new IdLibrary.Utf8StringWriter())
        {
          serializer.Serialize(sw, this);
          return sw.ToString();
        }
      }
      catch (Exception ex)
      {
        // The error is logged and then rethrown wrapped, with the original exception kept as the
        // inner exception.
        logger.Error("ToXML: Exception '" + ex + "'");
        throw new Exception("ToXML", ex);
      }
    }
    //=======================================
    public IslandGodList FromXML(string xml)
      //------------------------------------------
    {
      // Returns a new object and leaves this instance untouched. A null or empty xml gives null
      // without throwing.
      IslandGodList obj = null;

      if (xml != null && xml.Length > 0)
      {
        try
        {
          XmlSerializer ser = new XmlSerializer(typeof(IslandGodList));
          obj = (IslandGodList)ser.Deserialize(new StringReader(xml));
        }
        catch (Exception ex)
        {
          logger.Error("FromXML: Got exception '" + ex + "'");
          throw new Exception("FromXML", ex);
        }
      }

      return obj;
    }

    //==========================================
    public bool WriteFile(string fileName)
      //-------------------------------------------
    {
      try
      {
        // WriteAllText replaces any existing file. Every failure is reported only as a false
        // result.
        File.WriteAllText(fileName, ToXML());
      }
      catch (Exception ex)
      {
        logger.Info("WriteFile: Got exception '" + ex + "'");
        return false;
      }
      return true;
    }

    //=========================================
    public bool ReadFile(string fileName)
      //------------------------------------------
    {
      try
      {
        // Reads the whole file into memory before deserializing it.
        StreamReader sr = new StreamReader(fileName);
        string xmlString = sr.ReadToEnd();
        sr.Close();

        IslandGodList read = FromXML(xmlString);
        // An empty file makes FromXML return null. Set then throws, the catch below returns false,
        // and this list keeps its old contents.
        Set(read);
      }
      catch (Exception ex)
      {
        logger.Info("ReadFile: Got exception '" + ex + "'");
        return false;
      }
      return (true);
    }

    //=========================
    public static bool Tester()
      //------------------------------
    {
      // The self-test writes this file to the current working directory and overwrites any earlier
      // copy.
      string testFileName = "testIslandGod.xml";
      IslandGodItem item, item2, item3;
      IslandGodList list1, list2;
      int testIdx;

      try
      {
        logger.Info("");

        // Builds list1 with no items, index 2 and header "bbb". The copy below carries over that
        // index and header.
        list1 = new IslandGodList(new List<IslandGodItem>(), 2, "bbb");

        item = IslandGodItem.BuildSample(1);
        list1.AddItem(item);

        logger.Info("Tester:2: 1 item list string=[" + list1.ToString() + "]");

        // list2 starts as a copy of list1's single item and ends with three items after the two
        // additions.
        list2 = new IslandGodList(list1);

        item2 = IslandGodItem.BuildSample(2);
        list2.AddItem(item2);

        item3 = IslandGodItem.BuildSample(3);
        list2.AddItem(item3);

        list2.Logit(NLog.LogLevel.Info, "", "Tester:3: List2:", IdLibrary.LogDocDepth.NORMAL);

      }
      catch (Exception ex)
      {
        logger.Error("Tester: Build list section got ex: " + ex);
        return false;
      }

      try
      {

        list2.Logit(NLog.LogLevel.Info, "", "Tester:4: created list:", IdLibrary.LogDocDepth.NORMAL);

        // "unused" is the header that Reset sets, not a god name, so the test expects no match.
        testIdx = list2.FindName("unused");
        if (testIdx >= 0)
        {
          logger.Info("Tester: FindName(unused) succeeded, returning false");
          return false;
        }

        // This removes the first item, leaving list2 with two items.
        testIdx = list2.FindName(list2[0].NameValue);
        if (testIdx < 0)
        {
          logger.Info("Tester:5: FindName(list2[0].NameValue) failed, returning false");
          return false;
        }
        if (!list2.RemoveAt(testIdx))
        {
          logger.Info("Tester:6: list2.RemoveAt(" + testIdx + ") failed, returning false");
          return false;
        }

        list2.Logit(NLog.LogLevel.Info, "", "Tester: After remove, list2:", IdLibrary.LogDocDepth.VERYMINIMUM);

      }
      catch (Exception ex)
      {
        logger.Error("Tester: Build list section got ex: " + ex);
        return false;
      }

      try
      {
        if (!list2.WriteFile(testFileName))
        {
          logger.Info("Tester:7: list2 WriteFile(" + testFileName + ") failed, returning false");
          return false;
        }
        // Reading back replaces list1's single item with list2's two items, plus its index 2 and
        // header "bbb".
        if (!list1.ReadFile(testFileName))
        {
          logger.Info("Tester:8: ReadFile(" + testFileName + ") failed, returning false");
          return false;
        }
        list1.Logit(NLog.LogLevel.Info, "", "Tester:9: Read " + testFileName + ":", IdLibrary.LogDocDepth.NORMAL);
      }
      catch (Exception ex)
      {
        logger.Error("Tester: Read/Write list section got ex: " + ex);
        return false;
      }

      return true;

    }
    //==========================================
    public static IslandGodList BuildSample(
      int aValue)
      //-----------------------------
    {
      IslandGodItem item;
      // The list gets index 1, header "aaa" and three items built from the same sample number. Any
      // number other than 1, 2 or 3 uses sample -1.
      IslandGodList retval = new IslandGodList(new List<IslandGodItem>(),1, "aaa");
      if (aValue == 1 || aValue == 2 || aValue == 3)
      {
        item = IslandGodItem.BuildSample(aValue);
        retval.AddItem(item);
        item = IslandGodItem.BuildSample(aValue);
        retval.AddItem(item);
        item = IslandGodItem.BuildSample(aValue);
        retval.AddItem(item);
      }
      else
      {
        item = IslandGodItem.BuildSample(-1);
        retval.AddItem(item);
        item = IslandGodItem.BuildSample(-1);
        retval.AddItem(item);
        item = IslandGodItem.BuildSample(-1);
        retval.AddItem(item);
      }
      return (retval);
    }

    //=============================
    public bool UpdateSample()
    //------------------------------
    {
      // Stops at the first item whose update fails. Items before it keep their updates.
      logger.Trace("UpdateSample:1:");

      foreach (IslandGodItem item in mTheList)
      {
        if (!item.UpdateSample())
        {
          return false;
        }
      }

      return true;
    }

    //====================================================
    public void CreateByScenario(string aScenarioName)
      //--------------------------------------------------
    {
      // Clears the list and then adds gods for a known scenario name, matched exactly. Any other
      // name leaves the list empty. mCurIdx is not touched.
      mTheList.Clear();

      if (aScenarioName == "atlantis")
      {
        mTheList.Add(new IslandGodItem("Tyrannus", 3, IslandGodItem.Intention.WAIT,
          100, 100));
        return;
      }

      // "upheaval" is the only scenario with both gods, so it is the only one where the two can
      // fight in GodBattle.
      if (aScenarioName == "upheaval")
      {
         mTheList.Add(new IslandGodItem("Tyrannus", 1, IslandGodItem.Intention.WAIT,
          100, 100));
        mTheList.Add(new IslandGodItem("Eranu", 2, IslandGodItem.Intention.WAIT,
          100, 100));

        return;
      }

      if (aScenarioName == "raiseland")
      {
        mTheList.Add(new IslandGodItem("Tyrannus", 2, IslandGodItem.Intention.WAIT,
          100, 100));

        return;
      }
    }

    //===========================================
    public void DetermineIntentions(int aTurn)
      //-----------------------------------
    {
      // Clears the previous turn's beams so DrawZapLines does not replay them. Each god then picks
      // a new intention for this turn.
      mZapLines.Clear();
      foreach (IslandGodItem item in mTheList)
      {
        item.DetermineIntention(aTurn);
      }
    }

    //======================================
    public void GodBattle(RectCanvas aGc, out string aMesg,
      Random aRnd, Action<int,int,int, string> aPerturbIsland, out string aTech1,
      out string aTech2, out bool aDoRedraw,
      Func<int, int, System.Drawing.Point> aBoardToDisplayCoord, int aPixSize)
      //-------------------------------
    {
      // All out values are set first, so every early return leaves them assigned.
      aTech1 = null;
      aTech2 = null;
      aDoRedraw = false;

      // A missing god counts as waiting; for example, in scenarios without Eranu only Tyrannus's
      // intention matters.
      IslandGodItem eranu = GetName("Eranu");
      IslandGodItem.Intention eranuIntent = (eranu == null)
        ? IslandGodItem.Intention.WAIT
        : eranu.IntentionValue;
      IslandGodItem tyrannus = GetName("Tyrannus");
      IslandGodItem.Intention tyrannusIntent = (tyrannus == null)
        ? IslandGodItem.Intention.WAIT
        : tyrannus.IntentionValue;

      aMesg = null;
      
      // When both gods wait, nothing happens and aMesg stays null.
      if (eranuIntent == IslandGodItem.Intention.WAIT &&
        tyrannusIntent == IslandGodItem.Intention.WAIT)
      {
        return;
      }

      Square epicenterSq;
      System.Drawing.Point epicenter;
      int perturbAmount;

      // When only Eranu attacks, there is no message and no zapper defence. The island is
      // perturbed at a random square, tagged "gcr", but only if the rolled amount is non-zero.
      if (eranuIntent == IslandGodItem.Intention.ATTACK 
        && tyrannusIntent == IslandGodItem.Intention.WAIT)
      {
        perturbAmount = eranu.GetPerturbAmount(aRnd);
        if (perturbAmount != 0)
        {
          epicenterSq = Utility.Work.Board.SelectRandomPerturbSquare(10);
          epicenter = new System.Drawing.Point(epicenterSq.Col, epicenterSq.Row);
          Utility.PlaySecondSound("holy3");
          aPerturbIsland(perturbAmount, epicenter.Y, epicenter.X,
            "gcr");
        }
        return;
      }
      if (eranuIntent == IslandGodItem.Intention.WAIT 
        && tyrannusIntent == IslandGodItem.Intention.ATTACK)
      {
        int randEpiMod;
        // Next(100) is below 60 for 60 of its 100 values, so SelectRandomPerturbSquare gets 10
        // with 60% odds and -10 otherwise. This roll uses Utility.rnd, not aRnd.
        if (Utility.rnd.Next(100) < 60)
        {
          randEpiMod = 10;
        }
        else
        {
          randEpiMod = -10;
        }
        epicenterSq = Utility.Work.Board.SelectRandomPerturbSquare(randEpiMod);
        epicenter = new System.Drawing.Point(epicenterSq.Col, epicenterSq.Row);
        // EvilOnlyAttacks fills aMesg and aDoRedraw.
        EvilOnlyAttacks(aGc, epicenter, out aMesg, 
          aRnd, aPerturbIsland,
          tyrannus, out aDoRedraw,
          aBoardToDisplayCoord, aPixSize);
        return;
      }

      // Other Combinations of eranu & tyrannus, involve combat

      eranu.Hp -= 40 + aRnd.Next(15);
      // Eranu has just lost 40 to 54 hp, since aRnd.Next(15) yields 0 to 14, and Tyrannus loses 10
      // per clash. From 100 hp, Eranu survives the first clash, may die on the second, and always
      // dies by the third.
      tyrannus.Hp -= 10;

      epicenterSq = Utility.Work.Board.SelectRandomPerturbSquare(10);
      epicenter = new System.Drawing.Point(epicenterSq.Col, epicenterSq.Row);

      // If Eranu survives, the fight only produces a message and a sound.
      if (eranu.Hp > 0)
      {
        Utility.PlaySecondSound("fight3");
        aMesg = eranu.NameValue + " drives off "
          + tyrannus.NameValue + ", both are injured.";
      }
      else
      {
        aMesg = tyrannus.NameValue + " kills " + eranu.NameValue + "!";
        // The reward depends on the scenario index. Index 0 or below gives techsub, 1 gives
        // techair and anything higher gives techzapper; each falls back to techsteam if the player
        // already owns it.
        int lvl = Utility.ScenarioList.CurIdxValue;
        string techName;

        if (lvl <= 0)
        {
          if (Utility.Work.CurrentTechL.GetName("techsub") == null)
          {
            techName = "techsub";
          }
          else
          {
            techName = "techsteam";
          }
        }
        else if (lvl == 1)
        {
          if (Utility.Work.CurrentTechL.GetName("techair") == null)
          {
            techName = "techair";
          }
          else
          {
             techName = "techsteam";
          }
        }
        else
        {
          if (Utility.Work.CurrentTechL.GetName("techzapper") == null)
          {
            techName = "techzapper";
          }
          else
          {
            techName = "techsteam";
          }
        }
        Utility.Work.CurrentTechL.AddItem(new TechItem(techName, "super", 2000));
        Utility.KillPoint = new System.Drawing.Point(epicenter.X, epicenter.Y);

        aDoRedraw = true;
        Utility.PlaySecondSound("aaaaagh");
        // After removal, GetName("Eranu") returns null, so Eranu counts as waiting from then on.
        mTheList.Remove(eranu);

        string caption = "Death";
        string mesg = eranu.NameValue + " has died, and bequeaths you "
          + TechItem.TechToString(techName);
        ResultBox.Show(caption, mesg, null, false, ResultBox.CenterState.CURMOUSE,
          System.Windows.Forms.MessageBoxButtons.OK);

        // aTech1 tells the caller which tech was granted.
        aTech1 = techName;
      }
    }

    //==================================================
    private void EvilOnlyAttacks(RectCanvas aGc, System.Drawing.Point aEpicenter, out string aMesg,
      Random aRnd, Action<int,int,int,string> aPerturbIsland, IslandGodItem evil, 
      out bool aDoRedraw,
      Func<int, int, System.Drawing.Point> aBoardToDisplayCoord,
      int aPixSize)
      //-----------------------------------------
    {
      // The zappers fire first, and their result decides whether the island is still perturbed.
      aMesg = null;
      aDoRedraw = false;
      ZapResult zapResult;

      ZapperBattle(aGc, aEpicenter, evil, out aMesg, aRnd, out zapResult,
        aBoardToDisplayCoord, aPixSize);
      // EpiCause tags the perturbation made at the end of this method.
      Utility.EpiCause = "ecr";

      int perturbAmount;
      // ZapperBattle has already removed the killed god from the list. Evacuees are 20 per
      // above-water square; for example, 15 squares give 300. There is no perturbation.
      if (zapResult == ZapResult.KILLED)
      {
        List<Square> aboveSqL = Utility.Work.Board.GetAboveWaterSquares();
        Utility.Work.mEvacuated = aboveSqL.Count * 20;
        Utility.KillPoint = new System.Drawing.Point(aEpicenter.X, aEpicenter.Y);
				Utility.SoundManager.StartSound("zzzt");
				Utility.PlaySecondSound("aaaaagh");
        aDoRedraw = true;

				return;
      }
      // A driven-off god does no damage this turn. Only the epicenter is recorded for drawing.
      if (zapResult == ZapResult.WOUND_DRIVEN || zapResult == ZapResult.DRIVEN)
      {
        Utility.Epicenter = new System.Drawing.Point(aEpicenter.X, aEpicenter.Y);
        aDoRedraw = true;
        Utility.PlaySecondSound("zzzt");
        if (zapResult == ZapResult.WOUND_DRIVEN)
        {
          Utility.SoundManager.StartSound("ouch3");
				} else
				{
					Utility.SoundManager.StartSound("yeah");
				}

				return;
			}
			else if (zapResult == ZapResult.NOEFFECT)
			{
				Utility.SoundManager.StartSound("zzzt");
			}

      // A zero amount means no quake this turn.
      perturbAmount = evil.GetPerturbAmount(aRnd);
      if (perturbAmount != 0)
      {
        Utility.PlaySecondSound("Rumble");
        aPerturbIsland(perturbAmount,
          aEpicenter.Y, aEpicenter.X, Utility.EpiCause);
      }
    }

    //=====================================
    public enum ZapResult : int { KILLED,
      /// <summary>
      /// NONE means no zapper reached the epicenter. KILLED means the target was also removed from
      /// this list.
      /// </summary>
      WOUND_DRIVEN, DRIVEN, NOEFFECT, NONE };

    //==============================================
    public void ZapperBattle(RectCanvas aGc, 
      System.Drawing.Point aEpicenter, IslandGodItem aTarget,
      out string aMesg,
      Random aRnd, out ZapResult aZapResult,
      Func<int, int, System.Drawing.Point> aBoardToDisplayCoord, int aPixSize)
      //----------------------------------
    {
      aMesg = null;

      List<Square> zapperSqL = Utility.Work.Board.GetZappers();
      // GetZapperDamage also records each zapper that fired in Utility.BeamFireL, which the
      // beam-building step below relies on.
      int damage = GetZapperDamage(aEpicenter, zapperSqL);
      if (damage <= 0)
      {
        aZapResult = ZapResult.NONE;
        return;
      }

      // Now build line objects for the zappers firing, those GetZapperDamage put in BeamFireL.
      BuildZapLines(aGc, zapperSqL.FindAll(sq => Utility.BeamFireL.Contains(
        new System.Drawing.Point(sq.Col, sq.Row))), aEpicenter, aBoardToDisplayCoord, aPixSize);

      // Two defence rolls of 5 to 34 each, since Next(30) yields 0 to 29. For example, 50
      // firepower with rolls 20 and 25 leaves 5 damage, so the god is wounded by 5 and driven off.
      // Firepower of 5 or less never has an effect, and above 68 always wounds.
      damage -= 5 + aRnd.Next(30);
      if (damage <= 0) {
        aMesg = "Zappers did not affect " + aTarget.NameValue;
        aZapResult = ZapResult.NOEFFECT;
        return;
      }
      damage -= 5 + aRnd.Next(30);
      if (damage <= 0) {
        aMesg = "Zappers drove off " + aTarget.NameValue;
        aZapResult = ZapResult.DRIVEN;
        return;
      }

      aTarget.Hp -= damage;
      if (aTarget.Hp <= 0)
      {
        aMesg = aTarget.NameValue + " was killed";
        // Removing the god here means later turns no longer find it by name.
        mTheList.Remove(aTarget);
        aZapResult = ZapResult.KILLED;
        return;
      }
      aMesg = "Zappers wounded (" + damage + ") and drove off " + aTarget.NameValue;
      aZapResult=ZapResult.WOUND_DRIVEN;
    }
    //-------------------------------

    //=============================================
    public void DrawZapLines(RectCanvas aGc)
      //--------------------------------
    {
      // Each stored beam is wrapped in an animation that fades its opacity from 0 to 1 over 100
      // ms. HandleEndBeam is registered to remove the line when the animation ends. mZapLines is
      // not cleared here, so a second call animates the same beams again.
      string animationName;
      
      foreach (Line line in mZapLines)
      {
        SpriteAnimatedSequenceImage animation 
          = new SpriteAnimatedSequenceImage(line);

        animation.AddAnimationToCanvas(aGc, animation.Name,
          0, 0, 10, out animationName);
        animation.AddDoubleAnimation(0, 1, new TimeSpan(0, 0, 0, 0, 100),  
          true, 10, Line.OpacityProperty,
          System.Windows.Media.Animation.FillBehavior.Stop);

        // The callback receives one object, so the animation name and the canvas travel together
        // in this holder.
        ZapArg zapArg = new ZapArg();
        zapArg.Name = animation.Name;
        zapArg.Gc = aGc;

        animation.SetEnding(this.HandleEndBeam, zapArg);
        animation.BeginDoubleAnimation(aGc.FindLine(animation.Name, true));
      }
    }

    //===============================
    private class ZapArg
    {
      public ZapArg()
      //--------------------
      {
      }
      public String Name
      {
        set; get;
      }
      public RectCanvas Gc
      {
        set; get;
      }
    }

    //================================================
    public void HandleEndBeam(object aArg)
      // Called from Sprite object      
      //------------------------------------
    {
      // Ignores any argument that is not a ZapArg. A line that is already gone is simply skipped.
      ZapArg zapArg = aArg as ZapArg;
      if (zapArg == null)
      {
        return;
      }
      String name = zapArg.Name;
      RectCanvas gc = zapArg.Gc;

      Line line = gc.FindLine(name, true);
      if (line != null)
      {
        gc.RemoveLine(line);
      }
    }

    //===============================================
    private void BuildZapLines(RectCanvas aGc,
      List<Square> zappers, 
      System.Drawing.Point aEpicenter, 
      Func<int, int, System.Drawing.Point> aBoardToDisplayCoord,
      int aPixSize)
      //------------------------------------
    {
      Brush red = Brushes.Red;

      mZapLines.Clear();
      
      // The converter takes row first, then column, which is why Y is passed before X.
      System.Drawing.Point actEpi 
        = aBoardToDisplayCoord(aEpicenter.Y, aEpicenter.X);

      // Aims at the centre of the display cell, at cell times aPixSize plus half a pixel-size. For
      // example, cell 4 with aPixSize 10 gives 45.
      System.Windows.Point epiPt 
        = Utility.ToWindowsPoint(new System.Drawing.Point(
        (int)(actEpi.X * aPixSize + .5 * aPixSize),
				(int)(actEpi.Y * aPixSize + .5 * aPixSize)));

      // Beams are named phaserLine1, phaserLine2 and so on. DrawZapLines and HandleEndBeam find
      // each line by this name.
      int idx = 1;
			foreach (Square zap in zappers)
			{
        System.Drawing.Point sqPt 
          = aBoardToDisplayCoord(zap.Row, zap.Col);
        System.Windows.Point sqPt2
          = Utility.ToWindowsPoint(new System.Drawing.Point(
				  (int)(sqPt.X * aPixSize + .5 * aPixSize),
					(int)(sqPt.Y * aPixSize + .5 * aPixSize)));

        Line line = DrawLineToTarget(aGc, sqPt2, "phaserLine" + idx, 
          epiPt, red);
        idx++;

        mZapLines.Add(line);
			}
			return;
    }
    //------------------------------------------------
    private Line DrawLineToTarget(RectCanvas aGc, Point aFromPt, string aName, Point aToPt, Brush aColor)
      //--------------------------------------------------
    {
      string errMesg;
      Line retval;

      // Draws a 3-wide line. On failure it logs the error and returns null.
      if (!aGc.AddLineAbsolute(aName,
          aFromPt,
          aToPt,
          aColor,
          3,
          null,null,null,
          out errMesg, out retval))
			{
				logger.Error("DrawLineToTarget: got err: " + errMesg);
				return (null);
			}

			return(retval);
    }

    //==================================
    private int GetZapperDamage(System.Drawing.Point aEpicenter, 
      List<Square> aZappers)
      //----------------------------------
    {
      // With no zappers on the board, there is no damage and no beam.
      if (aZappers.Count < 1)
      {
        return (0);
      }

      int firepower = 0;
      foreach (Square sq in aZappers)
      {
        // The zapper and the epicenter are both given as (column, row), so the distance compares
        // like with like.
        double dist = Utility.GetDistance(aEpicenter, new System.Drawing.Point(sq.Col, sq.Row));
        // Power is three times the level minus half the distance, truncated. For example, level 4
        // at distance 5 gives 12 − 2.5 = 9.5, which becomes 9. A level-1 zapper at distance 6 or
        // more adds nothing.
        int power = (int)(sq.Level * 3 - dist / 2);
        // Only zappers with positive power fire and add to the total.
        if (power > 0)
        {
          // BeamFireL is only appended to here; MainWindow.ClearTempMarkers clears it each turn.
          Utility.BeamFireL.Add(new System.Drawing.Point(sq.Col, sq.Row));
          firepower += power;
        }
      }
      return (firepower);
    }

  }// END class IslandGodList

}// END namespace PlopLib
