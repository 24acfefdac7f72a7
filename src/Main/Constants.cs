/*
 * Holds the game's tuning values in one static class: the target resolution, data folders,
 * physics, scoring, round timing, and each player's colour, name and counter position. Static
 * readonly fields are set once, in declaration order, the first time the class is touched. So a
 * field that reads another field, such as the combined debug flag or the folder paths, must stay
 * below what it reads. Const members are compiled into their callers as literals, and plain public
 * static fields can be changed at run time by any code.
 */
using System.Collections.Generic;
using System.IO;
using SFML.Window;
using SFML.Graphics;

namespace YourBeatingHeart.Main
{
    public static class Constants
    {
        // DEBUG
        #region DEBUG

        /// <summary>
        /// Set to true-ish value for easy debugging (forces DEBUG_FULLSCREEN and DEBUG_START_STATE)
        /// </summary>
        public static readonly bool DEBUG = false;

        public static readonly bool DEBUG_FULLSCREEN = false;
        public static readonly bool DEBUG_FULLSCREEN_WINDOW = false;
        public static readonly bool DEBUG_SOUND_DROPBOX = false;
        /// <summary>
        /// True only when both DEBUG and DEBUG_SOUND_DROPBOX are true; it reads both fields, which
        /// works only because they are declared above it.
        /// </summary>
        public static readonly bool DEBUG_RELOAD_SOUND_EVERY_TIME = (Constants.DEBUG_SOUND_DROPBOX && Constants.DEBUG);
        #endregion

        // Window
        #region Window

        public static string WINDOW_NAME = "Blood Trial";
        /// <summary>
        /// Virtual resolution the game is laid out in; Game builds its views around 1920x1080, and
        /// windowed mode opens at exactly this size.
        /// </summary>
        public const uint TARGET_WIDTH = 1920;
        public const uint TARGET_HEIGHT = 1080;
        public const bool FULLSCREEN_DEFAULT_UPSCALED = true;

        #endregion

        // Folder
        #region Folder

        public const string FOLDER_BASE = "data";

        /// <summary>
        /// Each folder is relative to the working directory, e.g. data joined with images using the
        /// platform's separator.
        /// </summary>
        public static readonly string FOLDER_IMAGES = System.IO.Path.Combine(FOLDER_BASE, "images");
        public static readonly string FOLDER_FONTS = System.IO.Path.Combine(FOLDER_BASE, "fonts");
        public static readonly string FOLDER_SOUNDS = System.IO.Path.Combine(FOLDER_BASE, "sounds");
        public static readonly string FOLDER_LEVELS = System.IO.Path.Combine(FOLDER_BASE, "levels");
        public static readonly string FOLDER_DATA = System.IO.Path.Combine(FOLDER_BASE, "data");

        #endregion

        // Font
        #region Font

        public static readonly Font DEFAULT_FONT = new Font(System.IO.Path.Combine(Constants.FOLDER_FONTS, "feast_of_flesh.ttf"));

        #endregion

        public static float GRAVITY = 1500f;

        public static float PLAYER_WALK_SPEED = 350f;
        public static float PLAYER_JUMP_IMPULSE = -750f;
        public static float PLAYER_STOMP_IMPULSE = 3000f; // affects bird bounciness

        public static float GROUND_FRICTION = 0.7f; //Set to exactly 1f for no change. 

        public static float ITEM_BUMPINESS = 0.4f;
        public static float ITEM_BUMP_THRESHOLD = 5f;

        public static float THROW_IMPULSE = 1000f;

        public static float EXECUTE_RANGE_X = 100f;
        public static int EXECUTE_BUTTON_PRESSES = 8;
        public static float EXECUTE_TIMEOUT = 0.3f; // in seconds

        public static long STUN_DURATION = 3000;

        public static int ANIMATION_FPS = 15;
        public static int SPRITE_SHEET_WIDTH = 2048;

        public static long ROUND_LENGTH = 3 * 60 * 1000; //3 minutes

        // for the heart musik
        public static float HEART_BEAT_SPEED_SCALE = 1; //default 1
        public static float HEART_BEATING_DURATION = 15f;


        /// <summary>
        /// Left 910, top 120, width 100, height 230, so it spans x 910 to 1010 and y 120 to 350,
        /// centred horizontally on the 1920-wide target at 960.
        /// </summary>
        public static FloatRect TOUCHDOWN_AREA = new FloatRect(910f, 120f, 100f, 230f);
        public static int SCORE_PER_TOUCHDOWN = 1;  //add to the score list -> Level State
        public static int SCORE_PER_THROW = 1;      //add to the score list -> Level State

        /// <summary>
        /// Row i holds i+1 evenly spaced X positions across the target width, padded with 0: row 0
        /// is 960; row 1 is 480 and 1440; row 2 is 640, 960 and 1280; row 3 is 384, 768, 1152 and
        /// 1536.
        /// </summary>
        public static float[,] SCORE_X_POS = new float[,]
        { // Hier ist die Startposition X des Zählers
            { TARGET_WIDTH / 2f, 0f, 0f, 0f }, 
            { TARGET_WIDTH / 4f, TARGET_WIDTH / 4f * 3, 0f, 0f }, 
            { TARGET_WIDTH / 3f, TARGET_WIDTH / 2f, TARGET_WIDTH / 3f * 2, 0f }, 
            { TARGET_WIDTH / 5f, TARGET_WIDTH / 5f * 2, TARGET_WIDTH / 5f * 3, TARGET_WIDTH / 5f * 4 }
        };
        // Hier ist die Farbe des Zählers
        public static readonly Dictionary<uint, Color> PLAYER_COLORS = new Dictionary<uint, Color>()
        {
            { 0, Color.Red },
            { 1, Color.Green },
            { 2, Color.Blue },
            { 3, Color.Yellow }
        };

        /// <summary>
        /// Four entries, matching the four keys of PLAYER_COLORS and the four columns of
        /// SCORE_X_POS.
        /// </summary>
        public static readonly string[] PLAYER_NAMES = new string[] { "Genkis", "Mao", "Bruma", "Kappa"};

        // here is when the delays will start, after a win
        public static long RESTART_DELAY_AFTER_SACRIFICE = 5000; //5 seconds
        public static long RESTART_DELAY_AFTER_NO_WINNER = 5000; //5 seconds

        public const float PLAYER_START_HEIGHT = 1024f;
        public const float RESPAWN_BORDER = 10f;
        public const float RESPAWN_HEIGHT = 1020f;
        public const float KILLING_PHASE_BETWEEN_DELAY = 2f;

        public const float REMAINS_COUNT = 5f;
    }
}
