/*
 * Describes one player by side, name and a CommodityList, with copying constructors, text and log
 * output, and XML persistence. Both Set overloads store a new CommodityList built by the copy
 * constructor, so the source player and this one hold separate list objects. ToXML/FromXML
 * serialize the public properties. ReadFile reads a whole file, deserializes it into a new object
 * and copies that into this instance through Set.
 */
using CommonLib;
using NLog;
using System;
using System.Xml.Serialization;
using System.IO;
using System.Text;
using WpfGameLib;

namespace PlopLib
{

  [Serializable()]
  public class PlayerItem
  {
    public static string CLASS_NAME = (typeof(PlayerItem)).ToString();
   
    private static Logger logger = LogManager.GetCurrentClassLogger();
    //============================
    public Utility.Side SideValue
      //------------------------------
    {
      set { mSide = value; }
      get { return mSide; }
    }
    //================================
    public String NameValue
      //------------------------------
    {
      set { mName = value; }
      get { return mName; }
    }
    //==================================
    public CommodityList CommoditiesValue
      //------------------------------
    {
      // Unlike Set, the setter stores the given list object itself without copying it.
      set; get;
    }
    
    private Utility.Side mSide;
    private string mName;

    //====================
    public PlayerItem()  
      //----------------------------
    {
      Reset();
    }
    //=============================================
    public PlayerItem(Utility.Side aSide, string aName, 
      CommodityList aCommodities) : base()
      //--------------------------------
    {
      Set(aSide, aName, aCommodities);
    }
    //==================================
    public PlayerItem(PlayerItem aItem) : base()
      //-----------------------------------
    {
      Set(aItem);
    }
    //======================
    public void Reset()
      //-------------------------
    {
      // After Reset, a player has an unknown side, an empty name and an empty commodity list.
      mSide = Utility.Side.UNKNOWN;
      mName = "";
      CommoditiesValue = new CommodityList();
    }
    //===========================================================
    public void Set(Utility.Side aSide, string aName,
      CommodityList aCommodities)
      //--------------------------------------------------------
    {
      mSide = aSide;
      mName = aName;
      // Copying through the constructor keeps later changes to aCommodities from reaching this
      // player's list object.
      CommoditiesValue = new CommodityList(aCommodities);
    }
    //==============================
    public void Set(PlayerItem aFrom)
      //--------------------------------
    {
      // A null aFrom throws on this first read, before any field has changed.
      mSide = aFrom.mSide;
      mName = aFrom.mName;
      CommoditiesValue = new CommodityList(aFrom.CommoditiesValue);
    }

    //=================================================
    public static String ToStringP(PlayerItem aValue)
    //-------------------------------------------------
    {
      if (aValue == null)
      {
        return "null";
      }
      return (aValue.ToString());
    }

    //=====================================
    public override String ToString()
    //-------------------------------
    {
      // Shows only the commodity count, under the label SlotsValue.
      return ("mSide=" + mSide + ", mName='" + (mName ?? "null") + "', SlotsValue="
        + (CommoditiesValue == null ? "null" : "[" + CommoditiesValue.GetCount() + "]"));
    }

    //====================================================================================
    public void Logit(LogLevel aLevel, string aIndent, string aHeader,
      IdLibrary.LogDocDepth aDepth)
      //--------------------------------------------------
    {
      string detail = LogitDetailToString(aLevel, aIndent, aHeader, aDepth);
      logger.Log(aLevel, detail);
    }

    //===================================================================================================
    public string LogitDetailToString(LogLevel aLevel, string aIndent, string aHeader, IdLibrary.LogDocDepth aDepth)
      //--------------------------------------------------
    {
      // When aLevel is below the logger's level, this returns an empty string and skips building
      // the text.
      if (!IdLibrary.WithinLoggerLevel(logger, aLevel))
      {
        return ("");
      }
      StringBuilder sb = new StringBuilder();

      // This depth gives a single line made from ToString.
      if (aDepth == IdLibrary.LogDocDepth.VERYMINIMUM)
      {
        sb.Append(aIndent + aHeader + " " +  ToString());
        return sb.ToString();
      }

      sb.AppendLine(aIndent + aHeader + " PlayerItem (" + aDepth + "):");

      sb.AppendLine(aIndent + "    mSide=" + mSide + ", mName='" + (mName ?? "null")
          + "', SlotsValue = "
        + (CommoditiesValue == null ? "null" : "[" + CommoditiesValue.GetCount() + "]"));

      sb.AppendLine(aIndent + "    End of PlayerItem");

      return (sb.ToString());
    }

    //======================
    public string ToXML()
      //-----------------------------
    {
      try
      {
        XmlSerializer serializer =
          new XmlSerializer(typeof(PlayerItem));
        using (StringWriter sw = new IdLibrary.Utf8StringWriter())
        {
          serializer.Serialize(sw, this);
          return sw.ToString();
        }
      }
      catch (Exception ex)
      {
        logger.Error("ToXML: Exception '" + ex + "'");
        throw new Exception("ToXML", ex);
      }
    }
    //=======================================
    public PlayerItem FromXML(string xml)
      //------------------------------------------
    {
      // Returns a new object and leaves this instance untouched. A null or empty xml gives null
      // without throwing.
      PlayerItem obj = null;

      if (xml != null && xml.Length > 0)
      {
        try
        {
          XmlSerializer ser = new XmlSerializer(typeof(PlayerItem));
          obj = (PlayerItem)ser.Deserialize(new StringReader(xml));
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
        // WriteAllText replaces any existing file. Failures are only reported as false.
        File.WriteAllText(fileName, ToXML());
      }
      catch (Exception ex)
      {
        // Every failure is logged at Info level and reported to the caller only as false.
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
        StreamReader sr = new StreamReader(fileName);
        string xmlString = sr.ReadToEnd();
        sr.Close();

        // An empty file makes FromXML return null. Set then throws, the method returns false, and
        // this player stays unchanged.
        PlayerItem read = FromXML(xmlString);
        Set(read);
      }
      catch (Exception ex)
      {
        logger.Info("ReadFile: Got exception '" + ex + "'");
        return false;
      }
      return (true);
    }

  }// END class PlayerItem

}// END namespace PlopLib
