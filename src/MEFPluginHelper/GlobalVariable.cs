/*
 * Holds shared static constants, type codes and mutable process-wide state for the plugin helper,
 * all initialized when the class is first used. Several paths are computed once at type
 * initialization from the running process, the executing assembly and special folders.
 * GetAppIconFromLogoPath loads an image file into a fully read BitmapImage and reports a missing
 * file or folder through a flag instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using MEFPluginHelper.Helpers.Log;

namespace MEFPluginHelper
{
    static class GlobalVariable
    {
        /// <summary>
        /// The aumid for ProArt Creator Hub.
        /// </summary>
        public const string ProArtAumid = "B9ECED6F.ProArtCreatorCenter_qmba6cd70vzyy!ProArtCreatorCenter";

        public const int NumOfDeviceSupport = 4;
        public const int NumOfFunctionSupport = 4;
        public const int NumOfCommonFuncSupport = 3;
        public const int EnclosureTypeNB = 10;
        public const int EnclosureTypeDT = 3;
        public const int EnclosureTypeConvertible = 31;

        /// <summary>
        /// Both fragments start with a backslash so they can be appended straight onto a folder
        /// path, e.g. "C:\Data" + PrivateFolder gives "C:\Data\Private".
        /// </summary>
        public static string PrivateFolder = @"\Private";
        public static string InfoFilePrefix = @"\AsusProArtInfo";
        
        #region Public Class
        /// <summary>
        /// Groups a page's function type code (a ProArtFunctionType value), page id, URI, info text
        /// and UserControl instance. Fields are public and mutable and have no validation.
        /// </summary>
        internal class PageInfo
        {
            //Indicate where pageID belongs to
            public int proArtFunctionType;

            //The root of page
            public int pageId;
            public string pageUri;
            public string pageInfo;
            public UserControl pageInstance;
        }

        /// <summary>
        /// These are static fields rather than constants, so the values 0, 1 and 2 can be
        /// reassigned at runtime.
        /// </summary>
        internal static class PageControlType
        {
            public static int Undefined = 0;
            public static int Main = 1;
            public static int Menu = 2;
        }

        /// <summary>
        /// The result type of GetAppIconFromLogoPath. AppIcon stays null whenever IsChange is true.
        /// </summary>
        internal class AppIconStruct
        {
            /// <summary>
            /// indicates whether loading the logo failed, default is false
            /// </summary>
            public bool IsChange { get; set; }

            public ImageSource AppIcon { get; set; }
        }

        #endregion

        #region Public Enum
        /// <summary>
        /// These are int constants rather than an enum, so they can be stored in plain int fields
        /// such as PageInfo.proArtFunctionType. Device types fall in the 100s, common functions in
        /// the 200s, and 999 means none.
        /// </summary>
        internal static class ProArtFunctionType
        {
           public const int Display = 110;
           public const int Laptop = 120;
           public const int Desktop = 130;
           public const int MotherBoard = 140;
           public const int Prototype = 150;
            //Common Function
           public const int UpdateCenter = 210;
           public const int Notification = 220;
           public const int Setting = 230;
           public const int Mobile = 240;
           public const int ProArtCreatorHub = 300;
            //None
           public const int None = 999;
        }
    
        /// <summary>
        /// Members after the explicit 0 auto-increment to 5. None is pinned to 999 so it stays
        /// apart from that range.
        /// </summary>
        enum ProArtPageType
        {
            CommonFunctionSetting = 0,
            CommonFunctionNotification,
            CommonFunctionUserInformation,
            CommonFunctionRegisterProduct,
            CommonFunctionUserAccountLogin,
            CommonFunctionUserAccountSignup,
            None = 999,
        }
        #endregion

        /// <summary>
        /// Opens logoPath read-only and decodes it. Only the two not-found exceptions are caught;
        /// any other failure, such as a bad image format or denied access, propagates to the
        /// caller. The aumid and packageFullName arguments are not read here.
        /// </summary>
        public static GlobalVariable.AppIconStruct GetAppIconFromLogoPath(string logoPath, string aumid, string packageFullName)
        {
            var appIconGetter = new GlobalVariable.AppIconStruct();
            // Only the two catch blocks below set this flag to true.
            appIconGetter.IsChange = false;

            try
            {
                using (var fileStream = new FileStream(logoPath, FileMode.Open, FileAccess.Read))
                {
                    var bi = new BitmapImage();
                    bi.BeginInit();
                    // OnLoad makes EndInit read the whole stream at once. This is required because
                    // the using block disposes the FileStream right after the bitmap is assigned.
                    bi.CacheOption = BitmapCacheOption.OnLoad;
                    bi.StreamSource = fileStream;
                    bi.EndInit();

                    appIconGetter.AppIcon = bi;
                }
            }
            catch (FileNotFoundException ex)
            {
                // Log entries are prefixed with TAG.
                LogHelper.Log(TAG, ex.Message, memberName: "GetAppIconFromLogoPath");
                appIconGetter.IsChange = true;
            }
            catch (DirectoryNotFoundException ex)
            {
                LogHelper.Log(TAG, ex.Message, memberName: "GetAppIconFromLogoPath");
                appIconGetter.IsChange = true;
            }

            return appIconGetter;
        }


        public static bool IsDetectingRendering = false;
        public static int availableUpdate = 0;
        public static bool IsW590Device = false;


        // Culture code used where a fixed English format is required.
        public static readonly CultureInfo EngCulture = CultureInfo.CreateSpecificCulture("en-US");

        // For comparing if the language changes during runtime or comparing if the website id changes during runtime
        public static string PreviousLanguageCode = "";
        private static string currentLanguageCode = "";

        /// <summary>
        /// The website id defaults to "1" until it is reassigned.
        /// </summary>
        public static string CurrentWebsiteID = "1";

        public static bool IsLanguageCN = false;

        /// <summary>
        /// Both maps start empty, so indexer lookups throw KeyNotFoundException until entries are
        /// added.
        /// </summary>
        public static Dictionary<string, string> LanguageMapping = new Dictionary<string, string>();
        public static Dictionary<string, string> WebsiteIDMapping = new Dictionary<string, string>();

        /// <summary>
        /// Evaluated once during type initialization; the value reflects the host process, not this
        /// assembly.
        /// </summary>
        private static readonly string processname = System.Diagnostics.Process.GetCurrentProcess().ProcessName;
        private static readonly string fullpath = System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName;


        /// <summary>
        /// Keeps everything up to and including the last separator. For example, "C:\App\host.exe"
        /// gives "C:\App\". If there is no separator, -1 + 1 = 0 and the result is an empty string.
        /// </summary>
        public static string ProArtExePath = fullpath.Substring(0, (fullpath.LastIndexOf(Path.DirectorySeparatorChar) + 1));
        public static string ProgramDataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        public static readonly string LocalAppDataPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        /// <summary>
        /// Starts with a backslash so it can be appended directly to ProgramDataPath or
        /// LocalAppDataPath.
        /// </summary>
        public static readonly string DataSubFolder = @"\ASUS\ProArt Creator Hub";
     
        ///your module place start
        internal static string CurrentExePath = new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath;
        /// <summary>
        /// CodeBase is a URI, so it is converted through Uri.LocalPath before taking its parent
        /// directory. This folder belongs to the plugin assembly and can differ from ProArtExePath.
        /// </summary>
        internal static string CurrentFolderPath = Directory.GetParent(CurrentExePath).FullName;
        /// <summary>
        /// Both counters start at zero and are shared across the whole process.
        /// </summary>
        public static int PluginInitCount = 0;
        public static int PluginInitFeedbackCount = 0;


         ///set your module config file name
        internal static string ModuleConfigFile = "ConfigModule.json";
        
        public static string ProArtAppName = "ProArt Creator Hub";

        public static string TAG = "BriveriaProArt.";

        ///temporale solution to switch TEST or Release
        public static bool IsFormalRelease = true;

        #region MobileEnable
        ///temporale solution to force enable mobile bit
        public static bool IsForceShowMobileOnInitial = false;

        #endregion
        ///temporale solution to force skip pre-login page
        public static bool IsForceSkipPreCheckingPage = false;
        ///temporale solution to disable showing the product web page and initializing the update center
        public static bool IsDisableShowProductWebPageAndInitUpdateCenter = false;
    }
}
