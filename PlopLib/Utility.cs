/*
 * Holds the game's shared static state and helpers: the random generator, scenario and
 * working-value objects, kill-zone points, the beam-fire list, the sound table and players, and
 * six preloaded sprite animations. All of these are created in the static constructor the first
 * time the class is used. If anything there throws, the error is shown in a ResultBox and the
 * fields not yet reached keep their initial values, mostly null, so later calls such as
 * PlaySecondSound can fail on them. Alongside the state sit stateless helpers for clamping,
 * shortening strings, triangle hit testing, distance, converting points between System.Drawing and
 * WPF, mapping quadrants to directions, and splitting a commodity list into rows.
 */
using CommonLib;
using NLog;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using WpfGameLib;
using Point = System.Windows.Point;

namespace PlopLib
{
    public static class Utility
    {
        static private Logger logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// A single generator shared across the library, so every random roll, including terrain
        /// generation in Terrain.GetTerrainByElevation, comes from one sequence.
        /// </summary>
        static public System.Random rnd = new System.Random();

        /// <summary>
        /// WPF pack URI prefix that addresses the images folder among the application's resources.
        /// </summary>
        public const String PackImagesPath = "pack://application:,,,/images";

        public const string SETTINGS_FILE = "settings.xml";
        public const string UPSETTINGS_FILE = "upsettings.xml";

        public const string SCEN_ATLANTIS = "atlantis";
        public const string SCEN_UPHEAVAL = "upheaval";
        public const string SCEN_SURVIVOR = "survivor";
        public const string SCEN_RAISELAND = "raiseland";


        #region sounds

        /// <summary>
        /// These are access names, not file paths. Each must match an AccessName in SoundPairL for
        /// PlaySecondSound to find it, and the matching file paths are set in the static
        /// constructor.
        /// </summary>
        public const String SOUND_BEEP = "Beep";
        public const String SOUND_BELL = "ship2bell";
        public const String SOUND_COW = "Cow";
        public const String SOUND_CHOP = "Chop2";
        public const String SOUND_DEFEAT = "defeat";
        public const String SOUND_BUILD = "BUILD";
        public const String SOUND_RUMBLE = "Rumble";
        public const String SOUND_DIE = "aaaaagh";
        public const String SOUND_FIGHT = "fight3";
        public const String SOUND_HOLY = "holy3";
        public const String SOUND_OUCH = "ouch3";
        public const String SOUND_ZZZT = "zzzt";
        public const String SOUND_APPLAUSE = "Applause";
        public const String SOUND_YEAH = "yeah";

        public static SoundManagerList SoundManager = null;
        /// <summary>
        /// A separate player used only by PlaySecondSound. Each call reopens this one player with a
        /// new file.
        /// </summary>
        public static System.Windows.Media.MediaPlayer SecondSound = null;

        public static List<SoundPair> SoundPairL = null;

        #endregion // sounds

        public static IndCostList IndCostL = null;

        public static bool IgnoreEvents = false;

        #region "beam fire" - to show in-flight phasers

        /// <summary>
        /// Created empty in the static constructor, so after initialization it is not null.
        /// </summary>
        public static List<System.Drawing.Point> BeamFireL = null;

        public const string PHASER_LINE = "phaserLine";
        #endregion // beam fire


        #region Phaser & Damage Animations

        #region Eranu

        /// <summary>
        /// The three Eranu fields, like the three Tyrannus fields below, differ only in which sheet
        /// and image files they load; all six share the same timing arguments.
        /// </summary>
        public static SpriteAnimatedSequenceImage mEranu20SequenceImage; 
        public static SpriteAnimatedSequenceImage mEranu40SequenceImage; 
        public static SpriteAnimatedSequenceImage mEranu80SequenceImage; 

        #endregion

        #region Tyrannus

        public static SpriteAnimatedSequenceImage mTyrannus20SequenceImage;

        public static SpriteAnimatedSequenceImage mTyrannus40SequenceImage;

        public static SpriteAnimatedSequenceImage mTyrannus80SequenceImage;

        #endregion

        #endregion // phaser & damage animations


        #region light year zoom

        public static WorkingValues Work = null; // for compound setting of other values

        /// <summary>
        /// Starts at 3.
        /// </summary>
        public static int ZoomLevel = 3;
        #endregion // light year zoom


        #region Atlantis or Upheaval or Survivor; all need ScenarioList

        /// <summary>
        /// Created in the static constructor and shared by all scenarios.
        /// </summary>
        public static AtlantisScenarioList ScenarioList = null;
        #endregion // Atlantis

        #region "KILL ZONE" : EARTHQUAKE / DETONITION

        // single point that really kills
        public static System.Drawing.Point? KillPoint = null;

        /// <summary>
        /// Both this and KillPoint are reset to null in the static constructor.
        /// </summary>
        public static System.Drawing.Point? Epicenter = null;
        public static String EpiCause = null;

        public enum GameEndType { TYRANNUS_DEATH, AWASH, VILLAGES, SHIPYARDS, NONE, WIN };
        #endregion "KILL ZONE"

        /// <summary>
        /// Extension method on any IComparable type. For example, 12.Clamp(0, 10) gives 10, -3
        /// gives 0 and 5 stays 5. The min test runs first, so if min is greater than max, a value
        /// below min still returns min.
        /// </summary>
        public static T Clamp<T>(this T val, T min, T max) where T : IComparable<T>
        {
            if (val.CompareTo(min) < 0) return min;
            else if (val.CompareTo(max) > 0) return max;
            else return val;
        }

        /// <summary>
        /// Converts both spaces and hyphens, so "New-York City" becomes "New_York_City". A null
        /// argument throws.
        /// </summary>
        public static String SpaceToUnderscore(String aVal)
        {
            return aVal.Replace(' ', '_').Replace('-', '_');
        }

        #region "utility" stuff

        /// <summary>
        /// Runs once, before the first use of any Utility member. The order matters: SoundManager
        /// and SoundPairL must both exist before AddSoundPlayerList is called.
        /// </summary>
        static Utility()
        {
            try
            {
                Work = new WorkingValues();

                ScenarioList = new AtlantisScenarioList();

                // earthquakes and weapon detonations
                Epicenter = null;
                KillPoint = null;

                // listing shots taken or occuring
                BeamFireL = new List<System.Drawing.Point>();

                #region sounds
                SoundManager = new SoundManagerList();
                SoundPairL = new List<SoundPair>() {
                    new SoundPair(SOUND_BELL,"Sounds/Ship2Bell.wav"),
                    new SoundPair(SOUND_COW, "Sounds/Cow.wav"),
                    new SoundPair(SOUND_BEEP,"Sounds/BeepPing.wav"),
                    new SoundPair(SOUND_DEFEAT,"Sounds/defeat.wav"),
                    new SoundPair(SOUND_CHOP,"Sounds/Chop2.wav"),
                    new SoundPair(SOUND_BUILD, "Sounds/BUILD.WAV"),
                    new SoundPair(SOUND_RUMBLE, "Sounds/Rumble.wav"),
                    new SoundPair(SOUND_DIE, "Sounds/aaaaagh.wav"),
                    new SoundPair(SOUND_FIGHT, "Sounds/fight3.wav"),
                    new SoundPair(SOUND_HOLY, "Sounds/holy3.wav"),
                    new SoundPair(SOUND_OUCH, "Sounds/ouch3.wav"),
                    new SoundPair(SOUND_ZZZT, "Sounds/zzzt.wav"),
                    new SoundPair(SOUND_YEAH, "Sounds/yeah.wav"),
                    new SoundPair(SOUND_APPLAUSE, "Sounds/Applause.wav")
                };

                List<string> errL = null;
                // On failure, errL holds the messages. After the two inserts at index 0, the list
                // reads: the heading, a blank line, then the errors.
                if (!SoundManager.AddSoundPlayerList(Utility.SoundPairL, out errL))
                {
                    errL.Insert(0, "");
                    errL.Insert(0, "AddSoundPlayerList got errs: ");
                    ResultBox.ShowError(errL);
                }

                SecondSound = new System.Windows.Media.MediaPlayer();
                #endregion sounds


                #region animated sequences

                // Every animation is built with identical numeric arguments; only the sheet path,
                // the image path and the name vary.
                mEranu20SequenceImage = new SpriteAnimatedSequenceImage("Images/eranuSheet_20.png", "Images/eranu20.png", "eranu",
                            2, 8, new TimeSpan(0, 0, 0, 2), 150,
                            -1);
                mEranu40SequenceImage = new SpriteAnimatedSequenceImage("Images/eranuSheet_40.png", "Images/eranu40.png", "eranu",
                            2, 8, new TimeSpan(0, 0, 0, 2), 150,
                            -1);
                mEranu80SequenceImage = new SpriteAnimatedSequenceImage("Images/eranuSheet_80.png", "Images/eranu80.png", "eranu",
                            2, 8, new TimeSpan(0, 0, 0, 2), 150,
                            -1);
                mTyrannus20SequenceImage = new SpriteAnimatedSequenceImage("Images/tyrannusSheet_20.png", "Images/tyrannus20.png", "tyrannus",
                            2, 8, new TimeSpan(0, 0, 0, 2), 150,
                            -1);
                mTyrannus40SequenceImage = new SpriteAnimatedSequenceImage("Images/tyrannusSheet_40.png", "Images/tyrannus40.png", "tyrannus",
                            2, 8, new TimeSpan(0, 0, 0, 2), 150,
                            -1);
                mTyrannus80SequenceImage = new SpriteAnimatedSequenceImage("Images/tyrannusSheet_80.png", "Images/tyrannus80.png", "tyrannus",
                            2, 8, new TimeSpan(0, 0, 0, 2), 150,
                            -1);
                #endregion // animated sequences
            }
            catch (Exception exc)
            {
                // The exception is shown but not rethrown, so type initialization still succeeds
                // with whatever fields were assigned before the failure.
                ResultBox.ShowError("Utility: got ex: " + exc);
            }
        }

        #region SOUNDS

        /// <summary>
        /// Looks up the sound by its access name. An unknown name shows an error and plays nothing.
        /// A known one opens its file on the shared SecondSound player as a relative URI and starts
        /// it.
        /// </summary>
        static public void PlaySecondSound(string aSound)
        {
            SoundPair thePair = SoundPairL.Find(x => x.AccessName == aSound);
            if (thePair == null)
            {
                ResultBox.ShowError("Sound '" + aSound + "' not found");
                return;
            }
            SecondSound.Open(new Uri(thePair.FileName, UriKind.Relative));
            SecondSound.Play();
        }
        #endregion // SOUND



        /// <summary>
        /// Truncates to aLen characters including the "..." suffix. For example, a 60-character
        /// string with aLen 50 becomes its first 47 characters plus "...". Null becomes the text
        /// "&lt;null&gt;".
        /// </summary>
        static public String ShortString(string aValue, int aLen = 50)
        {
            if (aValue == null) return "<null>";
            if (aValue.Length <= aLen) return aValue;
            // When truncation happens, aLen must be at least 3, or Substring gets a negative
            // length and throws.
            return aValue.Substring(0, aLen - 3) + "...";
        }
        /// <summary>
        /// Keeps the end of the string instead of the start. For a 60-character string with aLen
        /// 50, Substring(13, 47) keeps the last 47 characters, prefixed by "...".
        /// </summary>
        static public String ShortEndString(string aValue, int aLen = 50)
        {
            if (aValue == null) return "<null>";
            if (aValue.Length <= aLen) return aValue;
            return "..." + aValue.Substring(aValue.Length - aLen + 3, aLen - 3);
        }

        /// <summary>
        /// Unpacks the WPF points and defers to the coordinate overload.
        /// </summary>
        static public bool IsPointInTriangle(Point aTri1, Point aTri2, Point aTri3, Point aMousePt)
        {
            return IsPointInTriangle(aTri1.X, aTri1.Y, aTri2.X, aTri2.Y, aTri3.X, aTri3.Y, aMousePt.X, aMousePt.Y);
        }

        static public bool IsPointInTriangle(double aTriX1, double aTriY1, double aTriX2, double aTriY2, double aTriX3, double aTriY3,
                 double aPtX, double aPtY)
        {
            // Return True if the point is in the triangle, using barycentric coordinates.
            double denominator = (aTriY2 - aTriY3) * (aTriX1 - aTriX3) + (aTriX3 - aTriX2) * (aTriY1 - aTriY3);
            // For triangle (0,0), (10,0), (0,10) and point (2,2): the denominator is 100, alpha is
            // 60/100 = 0.6 and beta is 20/100 = 0.2, so gamma is 0.2 and the point is inside.
            double alpha = ((aTriY2 - aTriY3) * (aPtX - aTriX3) + (aTriX3 - aTriX2) * (aPtY - aTriY3)) / denominator;
            double beta = ((aTriY3 - aTriY1) * (aPtX - aTriX3) + (aTriX1 - aTriX3) * (aPtY - aTriY3)) / denominator;
            double gamma = 1 - alpha - beta;
            // Bounds are inclusive, so points on an edge or vertex count as inside. For a
            // degenerate triangle the denominator is 0, the weights become NaN or infinite, and
            // every comparison fails, so the result is false.
            return 0 <= alpha && alpha <= 1 && 0 <= beta && beta <= 1 && 0 <= gamma && gamma <= 1;
        }

        /// <summary>
        /// Euclidean distance in double precision. For example, (0,0) to (3,4) gives 5.
        /// </summary>
        static public double GetDistance(System.Drawing.Point point1, System.Drawing.Point point2)
        {
            double xDist = point2.X - point1.X;
            double yDist = point2.Y - point1.Y;
            return Math.Sqrt(xDist * xDist + yDist * yDist);
        }

        #endregion "utility" stuff

        #region conversion

        /// <summary>
        /// Diagonal quadrants collapse to their horizontal direction, so NORTHWEST and SOUTHWEST
        /// give WEST and NORTHEAST and SOUTHEAST give EAST. CENTER gives CHECKERBOARD.
        /// </summary>
        static public Direction QuadrantToDirection(Quadrant aQuadrant)
        {
            switch (aQuadrant)
            {
                case Quadrant.NORTHWEST:
                    return Direction.WEST;
                case Quadrant.NORTH:
                    return Direction.NORTH;
                case Quadrant.NORTHEAST:
                    return Direction.EAST;
                case Quadrant.WEST:
                    return Direction.WEST;
                case Quadrant.EAST:
                    return Direction.EAST;
                case Quadrant.CENTER:
                    return Direction.CHECKERBOARD;
                case Quadrant.SOUTHWEST:
                    return Direction.WEST;
                case Quadrant.SOUTH:
                    return Direction.SOUTH;
                case Quadrant.SOUTHEAST:
                    return Direction.EAST;
                default:
                    // RANDOM has no case and lands here as EAST.
                    return Direction.EAST;
            }
        }

        #endregion // conversion

        #region data

        public enum WaitState { PREGAME, ENDGAMELIST, ENDGAME,
            RESET_MAIN_SCREEN, STARTGAME, END_TURN, START_TURN,
            END_CHECKS, MOVE_SETUP, MOVE_HEX, MOVE_FROM_TO_HEX, LAUNCHWEAPON, DETONATEWEAPONS, DESTROYTARGETS, HDETONATEWEAPONLIST,
            HMOVE_SHIP, HTELEPORT_SHIP,
            UNKNOWN
        };
        public enum Quadrant { NORTHWEST, NORTH, NORTHEAST, WEST, CENTER, EAST, SOUTHWEST, SOUTH, SOUTHEAST, RANDOM };
        public enum Direction { NORTH, SOUTH, EAST, WEST, CHECKERBOARD };

        #endregion // data

        /// <summary>
        /// Splits the list into rows of aCol items, in order. For example, 7 items with aCol 3 give
        /// rows of 3, 3 and 1, and an empty list gives no rows.
        /// </summary>
        public static List<List<CommodityItem>> ComListTo2D(CommodityList aComL, int aCol)
        {
            List<List<CommodityItem>> retval = new List<List<CommodityItem>>();

            int cnt = 0;

            foreach (CommodityItem com in aComL)
            {
                if (cnt == 0) retval.Add(new List<CommodityItem>());
                retval[retval.Count - 1].Add(com);
                cnt++;
                // A new row starts after every aCol items. If aCol is zero or negative, cnt never
                // returns to 0, so all items end up in a single row.
                if (cnt == aCol) cnt = 0;
            }
            return retval;
        }

        /// <summary>
        /// A null input gives System.Drawing.Point.Empty, which is (0,0). The casts truncate toward
        /// zero, so (3.7, -3.7) becomes (3, -3).
        /// </summary>
        public static System.Drawing.Point ToDrawingPoint(Point? winPoint)
        {
            if (!winPoint.HasValue) return System.Drawing.Point.Empty;
            return new System.Drawing.Point((int)winPoint.Value.X, (int)winPoint.Value.Y);
        }

        /// <summary>
        /// A null input gives the WPF origin (0,0), matching the empty point returned by
        /// ToDrawingPoint.
        /// </summary>
        public static Point ToWindowsPoint(System.Drawing.Point? aDrawPt)
        {
            if (!aDrawPt.HasValue) return new System.Windows.Point(0, 0);
            return new Point(aDrawPt.Value.X, aDrawPt.Value.Y);
        }
        public enum Side { WHITE, BLACK, OTHER, UNKNOWN, HUMAN, COMPUTER };

        /// <summary>
        /// The explicit values place FAIL below UNDECIDED and SUCCESS above it, so the sign of the
        /// int value gives the outcome.
        /// </summary>
        public enum TriState { FAIL = -1, UNDECIDED = 0, SUCCESS = 1 };  // for TryValidate
    }
}
