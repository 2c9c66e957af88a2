/*
 * Holds one game's working state (board, players, tech list, island gods, turn counters,
 * evacuation count, game-over flag and scenario name) and copies it between instances through Set.
 * State is saved and loaded as XML: ToXML serializes the whole object, FromXML parses a string
 * into a new instance, and WriteFile and ReadFile wrap these with file I/O. Those two log failures
 * and return false instead of throwing. ReadFile parses into a temporary instance and then copies
 * it into this one. The scenario name selects the game end conditions and the settings file name.
 */
using System;
using System.Xml.Serialization;
using System.Xml;
using System.IO;
using static WpfGameLib.IdLibrary;
using System.Collections.Generic;

namespace PlopLib
{
    //*************** Working Storage values  **************
    public class WorkingValues
    {
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        public GameBoard Board;
        public PlayerList Players;
        public TechList CurrentTechL;
        public IslandGodList IslandGodL;
        public int mTurn;
        public int mLastTurn;
        public int mEvacuated;              // Atlantis was evacuated
        public bool mGameOver;
        public string mScenarioName;        //"atlantis" or "upheaval"

        // initial values for GUI
        public WorkingValues( )
        {
            SetInitialValues();
        }
        /// <summary>
        /// Copy constructor; a null source gives the same defaults as the parameterless
        /// constructor.
        /// </summary>
        public WorkingValues( WorkingValues aWv )
        {
            if (aWv == null)
            {
                SetInitialValues();
                return;
            }
            Set( aWv );
        }
        public WorkingValues( int aTurn, int aLastTurn ,PlayerList aPlayers, string aScenarioName
                            ,TechList aCurTechL ,IslandGodList aIgL )
        {
			Board = new GameBoard();
			mTurn = aTurn;
			mLastTurn = aLastTurn;
			Players = aPlayers;
			mGameOver = true;
            mScenarioName = aScenarioName;
            // The tech and god lists are rebuilt from the arguments, but the player list is stored
            // as passed.
            CurrentTechL = new TechList(aCurTechL);
            IslandGodL = new IslandGodList(aIgL);
		}
        private void SetInitialValues( )
        {
            Board = new GameBoard( );
            Players = new PlayerList();
            CurrentTechL = new TechList();
            IslandGodL = new IslandGodList();

			// -1 for both turn counters marks that no game has been set up yet.
			mTurn = -1;
			mLastTurn = -1;
			mEvacuated = 0;
			mGameOver = true;
            mScenarioName = "";
        }
        public void Set( WorkingValues aFrom )
        {
            // Board and CurrentTechL are copied without a null check. Players and IslandGodL fall
            // back to empty lists when the source has none.
            Board = new GameBoard(aFrom.Board);
            CurrentTechL = new TechList(aFrom.CurrentTechL);
            Players = (null != aFrom.Players) ? new PlayerList(aFrom.Players) : new PlayerList();
            IslandGodL = (null != aFrom.IslandGodL) ? new IslandGodList(aFrom.IslandGodL) : new IslandGodList();

            mTurn = aFrom.mTurn;
			mLastTurn = aFrom.mLastTurn;
			mEvacuated = aFrom.mEvacuated;
			mGameOver = aFrom.mGameOver;
            mScenarioName = aFrom.mScenarioName;
        }
        public string ToXML( )
		{
			try
			{
				XmlSerializer serializer = new XmlSerializer( typeof( WorkingValues ) );
				using ( var writer = new Utf8StringWriter() )
				{
					serializer.Serialize( writer, this );
					return writer.ToString( );
				}
			}
			catch ( Exception e )
			{
                logger.Error("ToXML: Exception '" + e + "'"); //throw
				// Rethrows wrapped with the method name so the caller keeps the original exception
				// as the inner one.
				throw new Exception( "ToXML", e );
			}
		}
        public WorkingValues FromXML( string xml )
		{
			// A null or empty string skips parsing and returns null.
			WorkingValues result = null;
			if ( null != xml && xml.Length > 0 )
			{
				try
				{
					var serializer = new XmlSerializer( typeof( WorkingValues ));
					// DTDs are prohibited and no resolver is set, so a document with a DOCTYPE
					// fails with an exception and no external entities are fetched.
					var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
					using ( var xmlReader = XmlReader.Create( new StringReader( xml ), settings ) )
					{
						result = (WorkingValues)serializer.Deserialize( xmlReader );
					}
				}
				catch ( Exception e )
				{
                    logger.Error("FromXML: Got exception '" + e + "'"); //throw
					throw new Exception( "FromXML", e );
				}
			}
			return result;
		}
        //basic file read and write routines
		public bool WriteFile( string fileName ) 
		{
			try
			{
				File.WriteAllText( fileName, ToXML( ) );
			}
			catch (Exception e)
			{
                logger.Info("WriteFile: Got exception '" + e + "'"); //info
				return false;
			}
			return true;
		}
        public bool ReadFile( string fileName, bool aRandomizeGame ) 
		{
			try
			{
				StreamReader reader= new StreamReader( fileName );
				string sText = reader.ReadToEnd( ) ;
				reader.Close( );
                // An empty file makes FromXML return null, so Set throws and ReadFile returns
                // false.
                WorkingValues wp = FromXML( sText );
                Set(wp);
			}
			catch (Exception e)
			{
                logger.Info("ReadFile: Got exception '" + e + "'"); //info
				return false; //READ filed
			}
			return true; //read ok
		}
        public List<Utility.GameEndType> GetGameEndTypes( )
        {
            // Unknown or empty scenario names give an empty list. "upheaval" adds TYRANNUS_DEATH
            // to the three "atlantis" end types.
            switch ( mScenarioName )
            {
                case "atlantis":
                    return new List<Utility.GameEndType>( ) { Utility.GameEndType.AWASH, Utility.GameEndType.VILLAGES, Utility.GameEndType.SHIPYARDS };
                case "upheaval":
                    return new List<Utility.GameEndType>( ) { Utility.GameEndType.AWASH, Utility.GameEndType.VILLAGES, Utility.GameEndType.SHIPYARDS, Utility.GameEndType.TYRANNUS_DEATH };
                default:
                    return new List<Utility.GameEndType>( );
            }
        }
        public string ScenarioToFile( )
        {
            // Any name other than "atlantis", including "", maps to upsettings.xml.
            return mScenarioName == "atlantis" ? "settings.xml" : "upsettings.xml";
        }
    }
}
