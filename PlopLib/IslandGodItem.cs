using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

using NLog;

using WpfGameLib;

namespace PlopLib {
  /// <summary>
  /// This component represents 'God' in Plop.  This is the item/single guy that is
  ///  changed each round.  It has an hp that can be changed.
  /// </summary>
  [Serializable()]
  public class IslandGodItem {
    /// <summary>
    /// This is the base name for the class that can be used to program against
    ///   complementary to the ToString method.
    /// </summary>
    public static string CLASS_NAME = typeof(IslandGodItem).ToString();
    private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

    /// <summary>
    /// Represents possible intentions for the island's god.  Attack or wait.
    /// </summary>
    public enum Intention { ATTACK, WAIT };

    public const string EVIL_GOD = "Tyrannus";
    public const string GOOD_GOD = "Eranu";

    private string mName;
    private int mLevel;
    private Intention mIntention;

    /// <summary>
    /// Name of God.  Used to determine good/evil.
    /// </summary>
    public string NameValue {
      get {
        return mName;
      }
      set {
        mName = value;
      }
    }

    /// <summary>
    /// How dangerous is this being.   Higher values are more dangerous.
    /// </summary>
    public int LevelValue {
      get {
        return mLevel;
      }
      set {
        mLevel = value;
      }
    }

    /// <summary>
    /// Next action for the god.  Usually attack/wait combinations.   Chance to attack can increase
    ///  over time.
    /// </summary>
    public Intention IntentionValue {
      get {
        return mIntention;
      }
      set {
        mIntention = value;
      }
    }

    /// <summary>
    /// Current hp of the god.  Defaults to 10.
    /// </summary>
    public int Hp { get; set; }
    /// <summary>
    /// See Hp property for more information.  This will equal max allowed value for the Hp.
    /// </summary>
    public int MaxHp { get; set; }

    /// <summary>
    /// Default constructor, also used for XML serialization.
    /// </summary>
    public IslandGodItem() {
      // The parameterless constructor is required by XmlSerializer; removing it breaks ToXML and
      // FromXML.
      Reset();
    }

    /// <summary>
    /// Create a quick instance of the class with the given values.
    /// </summary>
    /// <param name="aName">name of the god</param>
    /// <param name="aLevel">level of the god</param>
    /// <param name="aIntention">next action of the god</param>
    /// <param name="aHp">current hp</param>
    /// <param name="aMaxHp">maximum hp</param>
    public IslandGodItem(string aName, int aLevel, Intention aIntention, int aHp, int aMaxHp) {
      Set(aName, aLevel, aIntention, aHp, aMaxHp);
    }

    /// <summary>
    /// Use to copy values from one instance to a new instance
    /// </summary>
    /// <param name="aItem">item to get values from</param>
    public IslandGodItem(IslandGodItem aItem) {
      Set(aItem);
    }

    /// <summary>
    /// Reset method to default values of all values
    ///4/16/2017 made settings typical game default values
    /// </summary>
    public void Reset() {
      mName = "unused";
      // A level of -1 lowers the upheaval attack roll by 20 and makes GetPerturbAmount work from
      // -15.
      mLevel = -1;
      mIntention = Intention.WAIT;
      Hp = 10;
      MaxHp = 10;
    }

    /// <summary>
    /// Set method instead of replacing whole item
    /// </summary>
    /// <param name="aName">name of the god</param>
    /// <param name="aLevel">level of the god</param>
    /// <param name="aIntention">next action of the god</param>
    /// <param name="aHp">current hp</param>
    /// <param name="aMaxHp">maximum hp</param>
    public void Set(string aName, int aLevel, Intention aIntention, int aHp, int aMaxHp) {
      mName = aName;
      mLevel = aLevel;
      mIntention = aIntention;
      Hp = aHp;
      MaxHp = aMaxHp;
    }

    /// <summary>
    /// Set method overloaded to take one instance and set values from it
    /// </summary>
    /// <param name="aFrom">get values from this instance</param>
    public void Set(IslandGodItem aFrom) {
      // aFrom must not be null; private fields are read directly.
      mName = aFrom.mName;
      mLevel = aFrom.mLevel;
      mIntention = aFrom.mIntention;
      Hp = aFrom.Hp;
      MaxHp = aFrom.MaxHp;
    }

    /// <summary>
    /// Static method used for conversion, typically to show values in a list box.  Allows null
    /// </summary>
    /// <param name="aValue">convert this and return its ToString value, or null</param>
    /// <returns>aValue.ToString, or null</returns>
    public static string ToStringP(IslandGodItem aValue) {
      if (aValue == null) {
        // Returns the text "null", not a null reference, so callers can concatenate it safely.
        return "null";
      }
      return aValue.ToString();
    }

    /// <summary>
    /// Good old ToString method.
    /// </summary>
    /// <returns>This object as a string.</returns>
    public override string ToString() {
      return "mName='" + mName + "', mLevel=" + mLevel + ", mIntention=" + mIntention + ", Hp=" + Hp + "/" + MaxHp;
    }

    /// <summary>
    /// Calls LogitDetailToString and outputs to global logger.
    /// </summary>
    /// <param name="aLevel">Log level to output at.</param>
    /// <param name="aIndent">String to show on each line as indent.  Could simply be empty string.</param>
    /// <param name="aHeader">string preceeding the toString value.  Could be empty.</param>
    /// <param name="aDepth">Amount of detail to show: SHORT, MEDIUM, or LONG.</param>
    public void Logit(LogLevel aLevel, string aIndent, string aHeader, IdLibrary.LogDocDepth aDepth) {
      string detail = LogitDetailToString(aLevel, aIndent, aHeader, aDepth);
      logger.Log(aLevel, detail);
    }

    /// <summary>
    /// Builds a printable version of this object.  Returns empty string if the level is not logged.
    /// </summary>
    /// <param name="aLevel">Log level that is checked against the logger.</param>
    /// <param name="aIndent">Indents each line with this value, which could be empty.</param>
    /// <param name="aHeader">String to show before ToString value, on first line.  Could be empty string.</param>
    /// <param name="aDepth">Amount of detail to show: SHORT, MEDIUM, or LONG.</param>
    public string LogitDetailToString(LogLevel aLevel, string aIndent, string aHeader, IdLibrary.LogDocDepth aDepth) {
      // When the level is not enabled this returns "", and Logit then logs that empty text.
      if (!IdLibrary.WithinLoggerLevel(logger, aLevel)) {
        return "";
      }
      StringBuilder result = new StringBuilder();
      // SHORT gives a single line with no newline; other depths give three lines, each ending in a
      // newline.
      if (aDepth == IdLibrary.LogDocDepth.SHORT) {
        result.Append(aIndent + aHeader + " " + ToString());
        return result.ToString();
      }
      result.AppendLine(aIndent + aHeader + " IslandGodItem (" + aDepth + "):");
      result.AppendLine(aIndent + "    mName='" + mName + "', mLevel=" + mLevel + ", mIntention=" + mIntention + ", Hp=" + Hp + "/" + MaxHp);
      result.AppendLine(aIndent + "    End of IslandGodItem");
      return result.ToString();
    }

    /// <summary>
    /// Uses Xml serializer to create an xml string that matches this instance.
    /// </summary>
    /// <returns>the serialized xml string</returns>
    public string ToXML() {
      try {
        // Only the public read/write properties are written: NameValue, LevelValue,
        // IntentionValue, Hp and MaxHp. Renaming them changes the element names and stops older
        // files from loading back.
        XmlSerializer serializer = new XmlSerializer(typeof(IslandGodItem));
        using (StringWriter textWriter = new IdLibrary.Utf8StringWriter()) {
          serializer.Serialize(textWriter, this);
          return textWriter.ToString();
        }
      }
      catch (Exception ex) {
        logger.Error("ToXML: Exception '" + ex + "'");
        throw new Exception("ToXML", ex);
      }
    }

    /// <summary>
    /// Creates an object with data from an xml string.  This is called by ReadFile, as data in files are stored in xml format.
    /// </summary>
    /// <param name="xml">The string, which should be xml formatted for this class.</param>
    /// <returns>A new instance, or null if the string is empty.</returns>
    public IslandGodItem FromXML(string xml) {
      IslandGodItem fi = null;
      // Null or empty input returns null without error; malformed XML is logged and rethrown
      // wrapped.
      if (xml != null && xml.Length > 0) {
        try {
          XmlSerializer ser = new XmlSerializer(typeof(IslandGodItem));
          // XmlSerializer uses the parameterless constructor, which calls Reset, so elements
          // missing from the XML keep the Reset defaults.
          fi = (IslandGodItem)ser.Deserialize(new StringReader(xml));
        }
        catch (Exception ex) {
          logger.Error("FromXML: Got exception '" + ex + "'");
          throw new Exception("FromXML", ex);
        }
      }
      return fi;
    }

    /// <summary>
    /// Writes out the xml serialized version of this item to disk.  Creates a new file if none were previously existing.
    /// </summary>
    /// <param name="fileName">The path to the file to output to.</param>
    /// <returns>True if successfully executed.</returns>
    public bool WriteFile(string fileName) {
      try {
        // WriteAllText overwrites an existing file rather than appending to it.
        File.WriteAllText(fileName, ToXML());
      } catch (Exception ex) {
        // Failures are logged at Info and reported only through the return value.
        logger.Info("WriteFile: Got exception '" + ex + "'");
        return false;
      }
      return true;
    }

    /// <summary>
    /// Reads in the xml serialized version of this object and loads it into this object.
    /// </summary>
    /// <param name="fileName">The path to the file to read in.</param>
    /// <returns>True if successfully executed.</returns>
    public bool ReadFile(string fileName) {
      try {
        StreamReader reader = new StreamReader(fileName);
        string xmlString = reader.ReadToEnd();
        reader.Close();
        // FromXML builds a separate instance and does not touch this one.
        IslandGodItem fi = FromXML(xmlString);
        // Copies into this instance rather than replacing it, so other holders of this object see
        // the loaded values. An empty file makes FromXML return null, Set then throws, and the
        // result is false.
        Set(fi);
      } catch (Exception ex) {
        logger.Info("ReadFile: Got exception '" + ex + "'");
        return false;
      }
      return true;
    }

    /// <summary>
    /// Basic test for this class
    /// </summary>
    public static bool Tester() {
      // This is a relative path, so the file is written to the current directory and left there
      // afterwards.
      string testFileName = "testIslandGod.xml";

      // test class constructors
      logger.Info("");
      logger.Info("Tester:1:");
      IslandGodItem fi1;
      IslandGodItem fi2;
      // fi3 gets a new name after copying so that its log output differs from fi2's, showing the
      // copy does not share state.
      IslandGodItem fi3;
      try {
        // one that shows normal items
        fi1 = new IslandGodItem();
        // a second one with all fields showing
        fi2 = BuildSample(1);
        // test copy constructor
        fi3 = new IslandGodItem(fi2);
        // change ID field so it shows is not a copy
        fi3.NameValue = "bbb";
      } catch (Exception ex) {
        logger.Error("Tester: Constructor test got ex: " + ex);
        return false;
      }

      // test logging
      try {
        logger.Info("Tester: ToStringP(fi2)=[" + ToStringP(fi2) + "]");
        logger.Info("");
        fi2.Logit(LogLevel.Info, "", "Tester: Logit without indent:", IdLibrary.LogDocDepth.NoDetail);
        fi3.Logit(LogLevel.Info, "   ", "Tester: Logit with indent:", IdLibrary.LogDocDepth.SHORT);
      } catch (Exception ex) {
        logger.Error("Tester: Logit test got ex: " + ex);
        return false;
      }

      // test read/write to/from file
      try {
        logger.Info("");

        // write out test
        if (!fi2.WriteFile(testFileName)) {
          logger.Info("Tester: WriteFile(" + testFileName + ") failed, returning false");
          return false;
        }

        // read back in test
        if (!fi1.ReadFile(testFileName)) {
          logger.Info("Tester: Read " + testFileName + " failed, returning false");
          return false;
        }
        fi1.Logit(LogLevel.Info, "", "Tester: Read " + testFileName + ":", IdLibrary.LogDocDepth.NoDetail);

      } catch (Exception ex) {
        logger.Error("Tester: Read/Write test got ex: " + ex);
        return false;

      }

      logger.Info("Tester: tests completed successfully");
      return true;
    }

    /// <summary>
    /// Builds a list of samples of this instance.  Plop uses this for test sample data.  Useful for quick unit tests and use to put builds in to fill in a list.
    /// </summary>
    /// <param name="aValue">
    /// 1, 2 and 3 produce instances with all values set; any other value produces a default instance.
    /// Different values can be added to this method as needed.
    /// </param>
    /// <returns>the sample instance</returns>
    public static IslandGodItem BuildSample(int aValue) {
      logger.Info("BuildSample: aValue='" + aValue + "'");
      IslandGodItem result;
      // for the test environment
      // 1/21/2016 converted one more time to working on Plop
      if (aValue == 1) {
        // this one has all fields with values
        string nameValue = "aaa";
        int levelValue = 1;
        Intention intentionValue = Intention.ATTACK;
        // making this different for this and new object to show a difference in test
        int hp = 1;
        int maxHp = 2;
        // Samples 2 and 3 differ from this one only in name, level and intention; Hp and MaxHp are
        // the same in all three.
        result = new IslandGodItem(nameValue, levelValue, intentionValue, hp, maxHp);
      } else if (aValue == 2) {
        string nameValue = "bbb";
        int levelValue = 2;
        Intention intentionValue = Intention.WAIT;
        // making this different for this and new object to show a difference in test
        int hp = 1;
        int maxHp = 2;
        result = new IslandGodItem(nameValue, levelValue, intentionValue, hp, maxHp);
      } else if (aValue == 3) {
        string nameValue = "ccc";
        int levelValue = 3;
        Intention intentionValue = Intention.WAIT;
        // making this different for this and new object to show a difference in test
        int hp = 1;
        int maxHp = 2;
        result = new IslandGodItem(nameValue, levelValue, intentionValue, hp, maxHp);
      } else {
        result = new IslandGodItem();
      }
      return result;
    }

    /// <summary>
    /// This method is useful for tests.  Call this after using buildsample.  The ToXML() method call should then show
    /// a different value and you know your method is working.
    /// </summary>
    public bool UpdateSample() {
      logger.Info("UpdateSample:1: mName = bbb");
      mName = "bbb";
      return true;
    }

    // determine intention for what will be done this turn
    // 1/21/2017 Note: ClipCards games have a 'Tan Step' method that is specific to each game.  This one is more general purpose for the Plop Island Cards games.
    public void DetermineIntention(int aTurn) {
      // rol is 0 to 99, so "rol < n" passes on n of the 100 values.
      int rol = Utility.rnd.Next(100);
      // Reset to WAIT on every call so that an ATTACK from an earlier turn never carries over; an
      // unknown or null scenario name matches no case and leaves WAIT.
      mIntention = Intention.WAIT;
      switch (Utility.Work.mScenarioName) {
        case "atlantis":
          // do this one separately, because there will be fewer attacks.
          if (rol < 95 && rol < (aTurn * 5)) {
            mIntention = Intention.ATTACK;
          }
          break;

        case "upheaval":
          // normal chance to attack, which builds
          if (rol <= 94) {
            rol = Utility.rnd.Next(100);
            // The second roll is pushed up by turn and level. For example, level 1 at turn 10 adds
            // 20 + 20, so it attacks when the new roll is above 55 (44 values), about 42% overall
            // after the first gate. The default level of -1 subtracts 20.
            rol += (aTurn * 2) + (mLevel * 20);
            // Once turn * 2 + level * 20 reaches 95, every value passes, and only the first gate
            // can still give WAIT.
            if (rol > 95) {
              mIntention = Intention.ATTACK;
            }
          }
          break;

        case "raiseland":
          // always attacks, does not matter what the level or turns is
          mIntention = Intention.ATTACK;
          break;
      }
    }

    /// <summary>
    /// Figures out how much this god will change the amount by when the current event for this turn occurs.
    /// </summary>
    /// <param name="aRoller">Object to generate random values</param>
    /// <returns>the amount of change, negative for the evil god</returns>
    public int GetPerturbAmount(Random aRoller) {
      // The amount depends only on the intention already set, so DetermineIntention must run first
      // in the turn or the previous turn's intention is used.
      if (mIntention == Intention.WAIT) {
        return 0;
      } else if (mName == GOOD_GOD) {
        // Next(0, 10) yields 0 to 9, so level 2 gives 30 to 39, or -39 to -30 when evil.
        return (mLevel * 15) + aRoller.Next(0, 10);
      } else {
        // has got to be bad
        return -((mLevel * 15) + aRoller.Next(0, 10));
      }
    }

  } // end of class IslandGodItem

} // end of namespace
