/*
 * Keeps the game's local data behind one singleton. It holds build-time config read from a bundled
 * XML asset, the player profile, and a small temporary record, with the last two saved as XML
 * under the persistent data folder. It also holds resource paths, rarity colours, prefab loading
 * and the text of support e-mails. Init loads config first and then the profile, which is read
 * from the main file, then its backup copy, then the bundled default, and is upgraded by filling
 * in any missing sections. Callers read through Viewer objects and change data through Writer
 * objects that share the live record; reading the profile Writer bumps a change counter, and
 * LateUpdate saves whenever that counter is above zero, copying the previous file aside first.
 * Temporary data is saved when the app pauses, on request, or after a short timer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using System.Xml.Serialization;
using System.Reflection;
using UnityEngine;
using DebugToolbar;

using Debug = UnityEngine.Debug;


//! \class DataManager.
public class DataManager : BaseSingletonObject {
    #region paths
    /// <summary>
    /// Holds every file, folder and resource path used by the managers, computed once by the static
    /// constructor on first access to any member. Paths built on Application.persistentDataPath are
    /// real folders on the device. The others are relative names handed to resource-loading calls,
    /// such as Resources.Load in PrefabsLoader, and carry no file extension. Setters are private,
    /// so nothing outside the static constructor can change a path at run time.
    /// </summary>
    public class PathData {
        /// <summary>
        /// Prefab Data Paths.
        /// </summary>
        static PathData() {
            // Application.persistentDataPath is read here, so the first touch of PathData has to
            // happen where Unity allows that call; the DataManager constructor is the first such
            // touch through CreateDataDirectories.
            LogsPathName = Application.persistentDataPath + "/Logs";

            // ProfilePath and TemporaryPath resolve to the same folder, so profile and temporary
            // files and their copies sit side by side, and creating ProfilePath in
            // CreateDataDirectories covers both.
            ProfilePath = Application.persistentDataPath + "/Profile";

            // Each saved record has a plain .xml name and an encrypted .ecr name.
            // GetProfileFilePath picks .ecr whenever profile encryption is on, while
            // LazyLoadProfileData still looks for the .xml name so a plain profile found on disk
            // can be read once and moved to the encrypted form.
            ProfileDataFilePath = ProfilePath + "/profileData.xml";
            ProfileDataFilePathEcr = ProfilePath + "/profileData.ecr";

            // The copy is overwritten with the previous main file just before each save; loaders
            // fall back to it when the main file is missing or cannot be converted.
            ProfileDataCopyFilePath = ProfilePath + "/profileDataCopy.xml";
            ProfileDataCopyFilePathEcr = ProfilePath + "/profileDataCopy.ecr";

            // Resource name of the bundled default profile, used only when neither the main file
            // nor the copy loads.
            ProfileDataBuildInFilePath = "XML/Profile/profileData";

            // A persistent-data folder path; CreateDataDirectories does not create it.
            VoteHeadLocalPath = Application.persistentDataPath + "/Local";

            TemporaryPath = Application.persistentDataPath + "/Profile";

            TemporaryDataFilePath = TemporaryPath + "/temporaryData.xml";
            TemporaryDataFilePathEcr = TemporaryPath + "/temporaryData.ecr";

            TemporaryDataCopyFilePath = TemporaryPath + "/temporaryDataCopy.xml";
            TemporaryDataCopyFilePathEcr = TemporaryPath + "/temporaryDataCopy.ecr";

            // Resource name of the bundled default temporary record, the last fallback in
            // LazyLoadTemporaryData.
            TemporaryDataBuildInFilePath = "XML/Profile/temporaryData";

            // The settings folder and file sit on persistent data, while the default settings file
            // is a resource name; CreateDataDirectories creates neither folder.
            ApplicationSettingsPath = Application.persistentDataPath + "/Settings";
            ApplicationSettingsFilePath = ApplicationSettingsPath + "/applicationSettings.xml";
            ApplicationSettingsDefaultFilePath = "XML/ApplicationSettings/applicationSettings";

            // Resource name passed to XMLSerializer.DeserializeFromXMLTextAsset by
            // ConfigDataManager.LoadConfigBuildInData; config is never read from the persistent
            // folder.
            ConfigBuildInFilePath = "XML/Config/config";

            // Created at startup by CreateDataDirectories together with the profile folder.
            NotificationCachePath = Application.persistentDataPath + "/Notification";

            // Prefab folders are relative to the resources root. PrefabsLoader appends a bare id
            // to these strings, so each one must end with a slash: with a character id of
            // "knight", Resources.Load receives "Prefabs/Characters/knight".
            PrefabPath = "Prefabs/";
            PrefabDataCharacterPath = PrefabPath + "Characters/";
            PrefabDataWeaponsPath = PrefabPath + "Weapons/";
            // Unlike the other character paths this one starts at the sprites root rather than
            // under PrefabPath.
            CharacterPartsPath = "Sprites/Characters/Cut/";
            PrefabDataUICharacter = PrefabPath + "UI/Characters/";

            // Sprite folders nest: UISpritesPath extends SpritesPath, and the avatar and item
            // folders extend UISpritesPath, so changing SpritesPath moves all of them at once.
            SpritesPath = "Sprites/";
            UISpritesPath = SpritesPath + "UI/";
            BoosterIconsPath = SpritesPath + "Gettables/Boosters/";
            HeroAvatarsPath = UISpritesPath + "HeroAvatars/";
            MapAvatarsPath = UISpritesPath + "MapAvatars/";
            CharacterItemsPath = UISpritesPath + "CharacterItems/";

            // Remote address for vote information; the only entry here that is a web address
            // rather than a local or resource path.
            VoteDataPath = "https://vote-api.example/prod/getVoteInfo";
        }

        /// <summary>
        /// Setters are private, so these values can only come from the static constructor above.
        /// </summary>
        public static string PrefabPath { get; private set; }
        public static string PrefabDataCharacterPath { get; private set; }
        public static string PrefabDataWeaponsPath { get; private set; }
        public static string CharacterPartsPath { get; private set; }
        public static string PrefabDataUICharacter { get; private set; }

        public static string LogsPathName { get; private set; }

        public static string ProfilePath { get; private set; }
        public static string ProfileDataFilePath { get; private set; }
        public static string ProfileDataFilePathEcr { get; private set; }
        public static string ProfileDataCopyFilePath { get; private set; }
        public static string ProfileDataCopyFilePathEcr { get; private set; }
        public static string ProfileDataBuildInFilePath { get; private set; }

        public static string TemporaryPath { get; private set; }
        public static string TemporaryDataFilePath { get; private set; }
        public static string TemporaryDataFilePathEcr { get; private set; }
        public static string TemporaryDataCopyFilePath { get; private set; }
        public static string TemporaryDataCopyFilePathEcr { get; private set; }
        public static string TemporaryDataBuildInFilePath { get; private set; }

        public static string ApplicationSettingsPath { get; private set; }
        public static string ApplicationSettingsFilePath { get; private set; }
        public static string ApplicationSettingsDefaultFilePath { get; private set; }

        public static string SpritesPath { get; private set; }
        public static string BoosterIconsPath { get; private set; }
        public static string UISpritesPath { get; private set; }
        public static string HeroAvatarsPath { get; private set; }
        public static string MapAvatarsPath { get; private set; }
        public static string CharacterItemsPath { get; private set; }

        public static string ConfigBuildInFilePath { get; private set; }

        public static string NotificationCachePath { get; private set; }

        public static string VoteDataPath { get; private set; }
        public static string VoteHeadLocalPath { get; private set; }
    }
    #endregion

    #region configData

    #region colorData
    /// <summary>
    /// Fixed display colours for the three item rarities, set once from integer RGB triples in the
    /// static constructor. It is a different type from ConfigDataManager.ColorData, the XML colour
    /// record that shares the name.
    /// </summary>
    public class ColorData {
        static ColorData() {
            // Color256 receives the components as integers, so each triple is written in
            // whole-number form rather than Unity's 0 to 1 floats.
            CommonItemColor = Usefull.Color.Color256(80, 220, 165);
            RareItemColor = Usefull.Color.Color256(205, 95, 250);
            LegendaryItemColor = Usefull.Color.Color256(250, 135, 65);
        }

        public static Color CommonItemColor { get; private set; }
        public static Color RareItemColor { get; private set; }
        public static Color LegendaryItemColor { get; private set; }
    }
    #endregion

    #region components
    /// <summary>
    /// Created on first access of ConfigManager. The built-in config itself loads separately, on
    /// InitializeConfigDataManager or on the first read of ConfigDataManager.Data.
    /// </summary>
    private ConfigDataManager _configManager;
    public ConfigDataManager ConfigManager {
        get {
            if (this._configManager == null) {
                this._configManager = new ConfigDataManager();
            }

            return this._configManager;
        }
    }
    //=========
    private ProfileDataManager _profileDataManager;
    /// <summary>
    /// First access creates the manager and runs LazyLoadProfileData right away, so any reader gets
    /// a loaded profile. ProfileDataManager.Initialize later repeats the lazy load as a no-op and
    /// only performs the application version check.
    /// </summary>
    public ProfileDataManager ProfileManager {
        get {
            if (_profileDataManager == null) {
                _profileDataManager = new DataManager.ProfileDataManager();
                _profileDataManager.LazyLoadProfileData();
            }
            return _profileDataManager;
        }
    }

    /// <summary>
    /// Reads the backing field instead of the ProfileManager property, so it never creates or loads
    /// anything; it is true only after something has accessed ProfileManager and a profile was
    /// assigned.
    /// </summary>
    public bool IsProfileManagerValid() {
        if (_profileDataManager != null && _profileDataManager.Data != null) {
            return true;
        }
        return false;
    }

    //=========
    private TemporaryDataManager _temporaryDataManager;
    /// <summary>
    /// Same lazy pattern as ProfileManager. First access creates the manager and loads the
    /// temporary record, and that load also writes the record back to disk at once.
    /// </summary>
    public TemporaryDataManager TemporaryManager {
        get {
            if (_temporaryDataManager == null) {
                _temporaryDataManager = new DataManager.TemporaryDataManager();
                _temporaryDataManager.LazyLoadTemporaryData();
            }
            return _temporaryDataManager;
        }
    }



    /// <summary>
    /// Created with the DataManager. PrefabsLoader keeps no state, so one shared instance serves
    /// every caller.
    /// </summary>
    private PrefabsLoader _prefabLoader = new PrefabsLoader();
    public PrefabsLoader PrefabLoader {
        get {
            return _prefabLoader;
        }
    }
    #endregion


    //! Constructor.
    public DataManager() {
        // Runs before InitInternal, so the profile folder and the media marker files exist before
        // any manager tries to read or write there.
        CreateDataDirectories();
    }

    ~DataManager() {
    }


    //! Init subobject
    protected override void InitInternal() {
        // Config is loaded before ProfileManager.Initialize runs. That call compares the profile's
        // stored app version with ConfigDataManager.APPLICATION_VERSION and may raise
        // OnApplicationUpdate, so handlers of that event already find the config loaded. Touching
        // ProfileManager here is also what creates and loads the profile that LateUpdate later
        // relies on.
        base.InitInternal();

        //first initialize config manager
        ConfigManager.InitializeConfigDataManager();

        //secondly initialize profile
        ProfileManager.Initialize();

    }


    //! DeInit subobject
    protected override void DeinitInternal() {
        // ProfileDataManager.Deinitialize has an empty body, so nothing is written here. Profile
        // changes reach disk only through SaveProfileDataInternal, which LateUpdate calls whenever
        // changes are pending.
        ProfileManager.Deinitialize();

        base.DeinitInternal();
    }

    /// <summary>
    /// Creates only ProfilePath and NotificationCachePath. TemporaryPath is the same folder as
    /// ProfilePath, and both save methods create their folder again if it has gone missing.
    /// </summary>
    private void CreateDataDirectories() {
        //create dir for profile
        if (!Directory.Exists(PathData.ProfilePath)) {
            Usefull.Directory.CreateDirectory(PathData.ProfilePath);
        }

        //create dir for notification
        if (!Directory.Exists(PathData.NotificationCachePath)) {
            Usefull.Directory.CreateDirectory(PathData.NotificationCachePath);
        }

        // Mark as no media (android disables indexing there and hides from gallery)
        string path = Application.temporaryCachePath;
        string noMedia = Path.Combine(path, ".nomedia");
        if (!File.Exists(noMedia)) {
            // File.Create opens a stream. Disposing it at once leaves an empty marker file and
            // releases the handle, so the file is not held open.
            File.Create(noMedia).Dispose();
        }

        // Mark as no media (android disables indexing there and hides from gallery)
        path = Application.persistentDataPath;
        // The same marker is placed in the persistent data folder, which holds the profile,
        // temporary and notification folders.
        noMedia = Path.Combine(path, ".nomedia");
        if (!File.Exists(noMedia)) {
            File.Create(noMedia).Dispose();
        }
    }

    /// <summary>
    /// Only a pause (true) triggers a save; resuming does nothing. Profile data is not written
    /// here, because LateUpdate saves it in any frame where changes are pending.
    /// </summary>
    public void OnApplicationPause(bool pause) {
        if (pause) {
            SaveData();
        }
    }

    /// <summary>
    /// Uses the immediate save rather than the delayed SaveTemporaryData timer, so the file is
    /// written before this call returns. Reading TemporaryManager here can also create and load the
    /// manager if nothing has touched it yet.
    /// </summary>
    private void SaveData() {
        //write all TemporaryManager data
        TemporaryManager.SaveImmediatelyTemporaryData();
    }

    /// <summary>
    /// Must be driven every frame by the owner. It reads the backing field, so ProfileManager has
    /// to have been accessed before the first call; InitInternal does so.
    /// </summary>
    public void LateUpdate() {
        _profileDataManager.LateUpdate();
    }


    //! Email //------------
    public EmailDescription GetEmailDescriptionFromOptions() {
        string recipient = "support@studio.example";
        string subject = "Help and support!";
        StringWriter body = new StringWriter();
        // The body starts with a blank line and then the device model, with no build or log
        // details, unlike the error reports below.
        body.WriteLine("\nDevice: " + SystemInfo.deviceModel);

        return new EmailDescription(recipient, subject, body.ToString(), false);
    }

    /// <summary>
    /// Report for a logged error. The subject embeds the LogType value, and the body holds the
    /// message, the stack trace and the GetBuildDescription block, with a blank line after the
    /// message and after the trace.
    /// </summary>
    public EmailDescription GetEmailDescriptionForFirstException(string logString, string stackTrace, LogType type) {
        string recipient = "programmers@studio.example";
        string subject = "CastleRevenge[" + type + "]";
        StringWriter body = new StringWriter();

        body.WriteLine("Error message:");
        body.WriteLine(logString + "\n");
        body.WriteLine(stackTrace + "\n");
        body.WriteLine(GetBuildDescription());

        return new EmailDescription(recipient, subject, body.ToString(), false);
    }

    /// <summary>
    /// Carries no recipient and no subject, only a fixed request to restart the application; isHTML
    /// is false like every other description built here.
    /// </summary>
    public EmailDescription GetEmailDescriptionForSecondException() {
        string recipient = string.Empty;
        string subject = string.Empty;
        string body = "There was bug before, please restart application!";

        return new EmailDescription(recipient, subject, body, false);
    }

    /// <summary>
    /// Builds a call trace without an exception by walking StackFrame objects from depth 1, which
    /// is the caller of this method, up to iCallStackDepth. Frames that resolve to no method are
    /// skipped, so once the walk passes the top of the real stack nothing more is added. With five
    /// real callers and the default depth of 100, the trace holds five method names, one per line,
    /// innermost first.
    /// </summary>
    public EmailDescription GetEmailDescriptionForSoftAssert(object msg = null, int iCallStackDepth = 100) {
        string recipient = "programmers@studio.example";
        string subject = "CastleRevenge[SoftAssert]";
        StringWriter body = new StringWriter();

        body.WriteLine("Soft Assert message:");
        // msg may be null; string concatenation turns null into empty text, so the line is just
        // the blank separator.
        body.WriteLine(msg + "\n");

        string sStackTrace = string.Empty;
        for (int i = 1; i <= iCallStackDepth; ++i) {
            StackFrame sf = new StackFrame(i, true);
            if (sf == null)
                continue;
            if (sf.GetMethod() == null)
                continue;

            // The separator is inserted only between names, so the trace neither starts nor ends
            // with a newline.
            if (!string.IsNullOrEmpty(sStackTrace)) {
                sStackTrace += "\n";
            }
            // Only the method name is kept; file and line details requested by the StackFrame
            // constructor are not written into the body.
            sStackTrace += sf.GetMethod().Name;
        }

        body.WriteLine(sStackTrace + "\n");
        body.WriteLine(GetBuildDescription());


        return new EmailDescription(recipient, subject, body.ToString(), false);
    }

    public EmailDescription GetEmailDescriptionForHackedScene(string obfuscatedHackCode) {
        string recipient = "support@studio.example";
        string subject = "Corrupted Profile";
        StringWriter body = new StringWriter();

        // The code is placed in the body exactly as received, between parentheses, after two blank
        // lines and before the operating system line.
        body.WriteLine("\n" + "\n" + "An error (" + obfuscatedHackCode + ") occurred.");
        body.WriteLine("OperatingSystem: " + SystemInfo.operatingSystem);

        return new EmailDescription(recipient, subject, body.ToString(), false);
    }

    /// <summary>
    /// The body holds only the operating system string.
    /// </summary>
    public EmailDescription GetEmailDescriptionForBannedAccount() {
        string recipient = "support@studio.example";
        string subject = "Banned Account";
        StringWriter body = new StringWriter();
        body.WriteLine("OperatingSystem: " + SystemInfo.operatingSystem);

        return new EmailDescription(recipient, subject, body.ToString(), false);
    }

    /// <summary>
    /// Gathers three sections for error reports: device and system data with the error log file
    /// name from the error handler, the build date and version read from the executing assembly,
    /// and the current scene type from the scenes manager. Every call reads these values live, so
    /// the scene reflects the moment the report is built.
    /// </summary>
    public string GetBuildDescription() {
        StringWriter body = new StringWriter();

        body.WriteLine("-- System/Device info --");
        // Depends on Singleton.ErrorHandler and Singleton.ScenesManager being available whenever a
        // report is built.
        body.WriteLine("Logfile: " + Singleton.ErrorHandler.GetUniqueErrorFilename());
        body.WriteLine("Unity version: " + Application.unityVersion);
        body.WriteLine("DeviceModel: " + SystemInfo.deviceModel);
        body.WriteLine("DeviceName: " + SystemInfo.deviceName);
        body.WriteLine("OperatingSystem: " + SystemInfo.operatingSystem);

        body.WriteLine("\n-- Build info --");
        body.WriteLine("Build date: " + GetCompilationDateString());
        body.WriteLine("ApplicationVersion: " + GetApplicationVersion());

        body.WriteLine("\n-- Current level info --");
        body.WriteLine("Scene name: " + Singleton.ScenesManager.GetSceneType().ToString());

        return body.ToString();
    }

    /// <summary>
    /// Retrieves the build date encoded in the assembly version.
    /// </summary>
    /// <returns></returns>
    public DateTime GetCompilationDate() {
        // Decodes the automatic assembly version: Build counts days since the base date below and
        // Revision counts seconds since midnight divided by two, hence the doubling. With Build 3
        // and Revision 100 the result is three days after the base date at 00:03:20. A hand-set
        // version with small numbers gives a date near the base date.
        int ver_build = Assembly.GetExecutingAssembly().GetName().Version.Build;
        int ver_seconds = 2 * Assembly.GetExecutingAssembly().GetName().Version.Revision;

        // All offsets are added to this fixed base date; it is built with
        // DateTimeKind.Unspecified, so no time-zone shift is applied.
        var versionDateTime = new DateTime(2000, 1, 1, 0, 0, 0);

        versionDateTime = versionDateTime.AddDays(ver_build);
        versionDateTime = versionDateTime.AddSeconds(ver_seconds);

        return versionDateTime;
    }

    public String GetCompilationDateString() {
        DateTime date = GetCompilationDate();
        // Day-month-year, then two spaces, then a 24-hour time; the date separators are the
        // literal dashes in the pattern.
        return date.ToString("dd-MM-yyyy  HH:mm:ss");
    }

    public String GetApplicationVersion() {
        // Full four-part version of the executing assembly, the same one GetCompilationDate
        // decodes.
        return Assembly.GetExecutingAssembly().GetName().Version.ToString();
    }

    /// <summary>
    /// Plain holder for an e-mail's recipient, subject, body and HTML flag; every builder in this
    /// class passes false for the flag.
    /// </summary>
    public class EmailDescription {
        public string recipient;
        public string subject;
        public string body;
        public bool isHTML;

        public EmailDescription(string recipient, string subject, string body, bool isHTML = false) {
            this.recipient = recipient;
            this.subject = subject;
            this.body = body;
            this.isHTML = isHTML;
        }
    }
    #endregion

    #region profileData
    /// <summary>
    /// Data manager for Profile
    /// </summary>
    public class ProfileDataManager {
        /// <summary>
        /// Stamped into every profile that is loaded or created. ConvertProfileToNewestVersion
        /// refuses a stored profile whose version is higher than this, which makes loading fall
        /// back to the copy and then to the bundled default.
        /// </summary>
        public const float PROFILE_DATA_VERSION = 1.07f; //!< \note Upgrade   it after profile changes.

        /// <summary>
        /// Root of the saved profile XML. Attribute and element names here are the file format:
        /// renaming one makes existing files load with that member left at its default.
        /// ConvertProfileToNewestVersion restores a null section only where it has a block for it.
        /// </summary>
        [XmlRoot(ElementName = "profile", Namespace = "")]
        public class ProfileData {
            /// <summary>
            /// Profile format version as text; it is read back with float.Parse and compared
            /// against PROFILE_DATA_VERSION.
            /// </summary>
            [XmlAttribute("version")]
            public string version = "0.0";

            /// <summary>
            /// Application version the profile was last initialised under; Initialize compares it
            /// with ConfigDataManager.APPLICATION_VERSION to detect an update.
            /// </summary>
            [XmlAttribute("appVersion")]
            public string appVersion = "0.0";


            /// <summary>
            /// CanMakeFreeLotterySpin reads this as milliseconds on the same scale as
            /// DateTime.Ticks, counted from the start of year one, so a value of 0 always counts as
            /// more than a day ago.
            /// </summary>
            [XmlAttribute("freeSpinTimestamp")]
            public long freeSpinTimestamp;

            /// <summary>
            /// Stored as the string form of a UTC time and read back with DateTime.Parse in
            /// GetTimeSinceLastAdvert; an empty value is replaced with the current time during
            /// conversion.
            /// </summary>
            [XmlAttribute("lastAdvertTimeStamp")]
            public string lastAdvertTimeStamp;


            [XmlElement("credentials")]
            public CredentialsData CredentialsData;

            [XmlElement("init")]
            public InitializationData InitData;

            [XmlElement("settings")]
            public SettingsnData Settings;

            [XmlElement("fileSync")]
            public SyncData FileSyncData;

            [XmlElement("progress")]
            public ProgressData ProgressData;


            [XmlElement("currency")]
            public CurrencyData CurrencyData;

            [XmlElement("shopData")]
            public ShopData ShopData;

            [XmlElement("missionData")]
            public MissionData MissionData;

            [XmlElement("dailyMissionData")]
            public DailyMissionData DailyMissionData;

            [XmlElement("playerStats")]
            public PlayerStats PlayerStats;

            [XmlElement("sessionData")]
            public SessionData SessionData;

            [XmlElement("rateUsData")]
            public RateUsData RateUsData;

            [XmlElement("voteData")]
            public VoteData VoteData;
        }

        /// <summary>
        /// Data marks a profile that has been through InitNewProfileAfterLoad, which
        /// IsProfileFullyInitialized reports. Created and TimeZoneOffset are rewritten on every
        /// load, not only for new profiles.
        /// </summary>
        public class InitializationData {
            [XmlAttribute("data")]
            public bool Data;

            [XmlAttribute("created")]
            public string Created;

            [XmlAttribute("timeZoneOffset")]
            public int TimeZoneOffset;

            /// <summary>
            /// Set to PROFILE_DATA_VERSION only in CreateTemplateProfileDataXML; the load path does
            /// not change it.
            /// </summary>
            [XmlAttribute("baseVersion")]
            public float BaseVersion;
        }

        public class SettingsnData {
            [XmlAttribute("musicMuted")]
            public bool musicMuted;

            [XmlAttribute("sfxMuted")]
            public bool sfxMuted;
        }

        /// <summary>
        /// Save bookkeeping: changeSet counts dirty marks since the last save and drives
        /// LateUpdate, revision counts completed saves, change adds up every changeSet that was
        /// saved, and date holds the time of the last save as text.
        /// </summary>
        public class SyncData {
            [XmlAttribute("date")]
            public string date;

            [XmlAttribute("revision")]
            public int revision;

            [XmlAttribute("change")]
            public int change;

            [XmlAttribute("changeSet")]
            public int changeSet;
        }

        public class ProgressData {
            [XmlAttribute("tutorialStatus")]
            public int tutorialStatus;
        }

        /// <summary>
        /// Hash must equal Usefull.Hash.GetHashCode(Soft, Mats). ChangeMoney keeps it in step, and
        /// GetProfileHackCode flags the profile when it does not match. Editing Soft or Mats any
        /// other way without recomputing Hash makes the profile report HACKED_CURRENCY_HASH.
        /// </summary>
        public class CurrencyData {
            [XmlAttribute("soft")]
            public int Soft;

            /// <summary>
            /// The Spent totals only grow: ChangeMoney adds the size of each negative change to
            /// them. None of these extra counters are part of the hash.
            /// </summary>
            [XmlAttribute("softSpent")]
            public int SoftSpent;

            [XmlAttribute("softBonus")]
            public int SoftBonus;

            [XmlAttribute("softBought")]
            public int SoftBought;


            [XmlAttribute("mats")]
            public int Mats;

            [XmlAttribute("matsSpent")]
            public int MatsSpent;

            [XmlAttribute("matsBonus")]
            public int MatsBonus;

            [XmlAttribute("matsBought")]
            public int MatsBought;

            [XmlAttribute("hash")]
            public int Hash;
        }

        /// <summary>
        /// Owned items grouped by category name, plus a single pending item id to claim.
        /// </summary>
        public class ShopData {
            [XmlElement("unlockCategories")]
            public List<UnlockCategory> UnlocksCategories;

            [XmlElement("itemToClaim")]
            public string itemToClaimID;
        }

        public class CredentialsData {
            [XmlAttribute("id")]
            public string id;

            [XmlAttribute("name")]
            public string name;
        }

        /// <summary>
        /// Holds only the serialized list; UnlockDataContainer adds the lookup helpers and creates
        /// the list when built in code.
        /// </summary>
        public class UnlockDataContainerBase {
            [XmlElement("unlocked")]
            public List<UnlockDataEntry> UnlockList;
        }

        /// <summary>
        /// The constructor creates an empty list so the helpers work on containers made in code;
        /// ContainsEntry is a linear scan by exact id.
        /// </summary>
        public class UnlockDataContainer : UnlockDataContainerBase {
            public UnlockDataContainer() {
                UnlockList = new List<UnlockDataEntry>();
            }

            //=====================
            public bool ContainsEntry(string uid) {
                foreach (UnlockDataEntry entry in UnlockList) {
                    if (entry.UID == uid) {
                        return true;
                    }
                }

                return false;
            }

            /// <summary>
            /// Duplicate ids are ignored, so the list behaves as a set as long as entries are only
            /// added through this method.
            /// </summary>
            public void AddUniqueEntry(string uid) {
                if (ContainsEntry(uid)) {
                    return;
                }

                UnlockList.Add(new UnlockDataEntry(uid));
            }

            /// <summary>
            /// Removes only the first matching entry and does nothing when the id is absent.
            /// </summary>
            public void RemoveUniqueEntry(string uid) {
                for (int i = 0; i < UnlockList.Count; i++) {
                    if (UnlockList[i].UID.Equals(uid)) {
                        UnlockList.RemoveAt(i);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// The parameterless constructor is what XmlSerializer uses when reading; the other one is
        /// for code that adds entries.
        /// </summary>
        public class UnlockDataEntry {
            [XmlAttribute("uid")]
            public string UID;

            public UnlockDataEntry() {
            }

            public UnlockDataEntry(string uid) {
                UID = uid;
            }
        }


        /// <summary>
        /// categoryName is matched exactly, including case, by the viewer and writer lookups.
        /// </summary>
        public class UnlockCategory {
            [XmlAttribute("categoryName")]
            public string categoryName;

            [XmlElement("unlocks")]
            public UnlockDataContainer unlocks;
        }

        /// <summary>
        /// Per-category mission progress. A mission appears here only after SetMissionStatus writes
        /// it, so a mission with no entry reads as LOCKED.
        /// </summary>
        public class MissionData {
            [XmlElement("missionCategory")]
            public List<MissionCategoryData> missionCategoryList;
        }

        public class MissionCategoryData {
            [XmlAttribute("categoryName")]
            public string categoryName;

            [XmlElement("unlockedMission")]
            public List<UnlockedMissionData> unlockedMissions;
        }

        public class UnlockedMissionData {
            [XmlAttribute("id")]
            public string id;

            [XmlAttribute("missionStatus")]
            public int missionStatus;
        }

        /// <summary>
        /// refreshMissionDate holds the last refresh anchor in milliseconds on the DateTime tick
        /// scale. A converted profile starts at zero, so the first RefreshDailyMissions always
        /// rebuilds the list.
        /// </summary>
        public class DailyMissionData {
            [XmlElement("refreshMissionDate")]
            public long refreshMissionDate;

            [XmlElement("missions")]
            public List<DailyMissionDescription> dailyMissionList;
        }

        /// <summary>
        /// lastVotedDate is compared for equality with DateTime.Today, so it should only ever hold
        /// a date at midnight. Conversion defaults it to a fixed past date, so voting is allowed at
        /// once.
        /// </summary>
        public class VoteData {
            [XmlElement("lastVotedDate")]
            public DateTime lastVotedDate;

            [XmlElement("lastVotedHeroName")]
            public string lastVotedHeroName;
        }

        /// <summary>
        /// One generated daily mission. It reuses the config MissionDescription type for its data
        /// and stores its status as a MissionStatusEnum int.
        /// </summary>
        public class DailyMissionDescription {
            [XmlElement("missionDescription")]
            public ConfigDataManager.MissionDescription missionDescription;

            [XmlAttribute("missionStatus")]
            public int missionStatus;
        }

        /// <summary>
        /// kingOfTheHillStats keeps best values; simpleStatList is an open list keyed by statType
        /// and is created during conversion when missing.
        /// </summary>
        public class PlayerStats {
            [XmlElement("kingOfTheHillStats")]
            public KingOfTheHillStats kingOfTheHillStats;

            [XmlElement("simpleStatList")]
            public SimpleStatList simpleStatList;
        }

        public class KingOfTheHillStats {
            [XmlAttribute("enemiesKilled")]
            public int enemiesKilled;

            [XmlAttribute("timeSurvived")]
            public float timeSurvived;
        }

        public class SimpleStatList {
            [XmlElement("simpleStat")]
            public List<SimpleStat> simpleStats;
        }

        public class SimpleStat {
            [XmlAttribute("statType")]
            public string statType;

            [XmlAttribute("statValue")]
            public float statValue;
        }

        /// <summary>
        /// Created during conversion with a count of one and the current real UTC time when a
        /// profile lacks it.
        /// </summary>
        public class SessionData {
            [XmlAttribute("sessionCount")]
            public int sessionCount;

            [XmlAttribute("lastSession")]
            public DateTime lastSession;
        }

        /// <summary>
        /// Tracks when the rate prompt was last shown and which of the three scenarios have already
        /// happened; all flags start false.
        /// </summary>
        public class RateUsData {
            [XmlAttribute("lastTimeShowed")]
            public DateTime lastTimeShowed;

            [XmlAttribute("firstScenarioOccured")]
            public bool firstScenarioOccured;

            [XmlAttribute("secondScenarioOccured")]
            public bool secondScenarioOccured;

            [XmlAttribute("thirdScenarioOccured")]
            public bool thirdScenarioOccured;
        }

        /// <summary>
        /// Saved in profiles as its int value, so the order of members is part of the file format,
        /// and reordering it would change the meaning of existing files. LOCKED is 0, the value an
        /// unset status takes.
        /// </summary>
        public enum MissionStatusEnum {
            LOCKED = 0,
            UNLOCKED,
            SKIPPED,
            COMPLETED
        }

        /// <summary>
        /// Also saved as an int, in ProgressData.tutorialStatus. Conversion of a profile that lacks
        /// progress data sets TUTORIAL_DONE, so such a profile skips the tutorial.
        /// </summary>
        public enum TutorialStatusEnum {
            NOT_STARTED,
            AFTER_FIGHT,
            IN_LOTTERY,
            TUTORIAL_DONE,
            KNOW_HOW_DONE
        }

        /// <summary>
        /// Result of GetProfileHackCode. The checks run in the order mats limit, soft limit, hash,
        /// so only the first failure is reported.
        /// </summary>
        public enum ProfileHackCode {
            NOT_HACKED,
            HACKED_SOFT_LIMIT,
            HACKED_MATS_LIMIT,
            HACKED_CURRENCY_HASH
        }

        /// <summary>
        /// DEBUG_REQUEST makes SaveProfileDataInternal write even when changeSet is zero.
        /// </summary>
        public enum ProfileDataSaveSourceRequest {
            DEBUG_REQUEST,
            OTHER
        }

        /// <summary>
        /// Events to handle outside
        /// </summary>
        public delegate void OnApplicationUpdateHandler(float previousVersion);

        /// <summary>
        /// The events below start with an empty handler, so they can be invoked without a null
        /// check even when nobody has subscribed.
        /// </summary>
        public delegate void OnProfileDataRefreshHandler(ProfileData profileData);
        public delegate void OnProfileDataToSaveHandler(ProfileData profileData);

        #region events
        /// <summary>
        /// Invoked when Profile manager detect application is updated,
        ///	and give a chanse for correcting profile.
        /// </summary>
        public event OnApplicationUpdateHandler OnApplicationUpdate = delegate(float previousVersion) { return; };

        /// <summary>
        /// Data manager call this method to modify profile
        ///  after loaded profile,
        /// </summary>
        public event OnProfileDataRefreshHandler OnProfileDataRefresh = delegate(ProfileData profileData) { return; };

        /// <summary>
        /// Data manager call this method before Profile Data will be saved.
        /// </summary>
        public event OnProfileDataToSaveHandler OnCollectProfileDataToSave = delegate(ProfileData profileData) { return; };
        #endregion

        /// <summary>
        /// Live profile, shared by reference with the Viewer and the Writer; replace it only
        /// through the Data setter so both are pointed at the new record.
        /// </summary>
        private ProfileData _profileData;

        public ProfileData Data {
            get {
                return _profileData;
            }
            // The setter keeps the viewer and writer in step; assigning _profileData directly
            // would leave them reading and writing the old record.
            private set {
                _profileData = value;
                _profileDataViewer.RefreshReferences(_profileData);
                _profileDataWriter.RefreshReferences(_profileData);
            }
        }

        /// <summary>
        /// The single route for swapping the record used by InstallProfile, so the setter's refresh
        /// of viewer and writer always runs.
        /// </summary>
        private void ReplaceProfileData(ProfileData newProfileData) {
            Data = newProfileData;
        }

        /// <summary>
        /// Starts with no profile; the Data setter supplies one during LazyLoadProfileData.
        /// </summary>
        private ProfileDataViewer _profileDataViewer = new ProfileDataViewer(null);
        public ProfileDataViewer Viewer {
            get {
                return _profileDataViewer;
            }
        }

        private ProfileDataWriter _profileDataWriter = new ProfileDataWriter(null);
        /// <summary>
        /// Every Writer access counts as a change: MarkProfileAsDirty bumps changeSet even if the
        /// caller writes nothing, and the next LateUpdate saves the file. Data must already be
        /// loaded, since the mark dereferences it. Reading through Viewer never triggers a save.
        /// </summary>
        public ProfileDataWriter Writer {
            get {
                MarkProfileAsDirty();
                return _profileDataWriter;
            }
        }

        //==================
        #region daily missions
        private const int MAX_DAILY_MISSIONS = 3;
        /// <summary>
        /// Regenerates the daily missions at most once per day, around a fixed local refresh time
        /// of 14:00. Times are kept as milliseconds on the DateTime tick scale. When at least 24
        /// hours have passed since the stored anchor, the latest 14:00 not in the future becomes
        /// the new anchor. A Random seeded from that anchor then picks the missions, and the list
        /// is replaced. Setting the date goes through Writer, so the profile is marked dirty and
        /// saved by LateUpdate.
        /// </summary>
        public void RefreshDailyMissions() {
            DateTime date = System.DateTime.Now;
            TimeSpan dateNowMS = TimeSpan.FromTicks(date.Ticks);
            TimeSpan lastRefreshDateMS = TimeSpan.FromMilliseconds(Singleton.DataManager.ProfileManager.Viewer.GetLastDailyMissionsRefreshDate());

            //check if the time has passed
            if (dateNowMS.Subtract(lastRefreshDateMS).TotalHours < 24) {
                return;
            }

            //check if today's refresh hour has passed
            if (date.Hour >= 14) {
                //use today's refresh hour
                date = new DateTime(date.Year, date.Month, date.Day, 14, 0, 0);
                dateNowMS = TimeSpan.FromTicks(date.Ticks);
                Writer.SetLastDailyMissionsRefreshDate((long)dateNowMS.TotalMilliseconds);
            } else {
                //use yesterday's refresh hour
                date = date.AddDays(-1);
                date = new DateTime(date.Year, date.Month, date.Day, 14, 0, 0);
                dateNowMS = TimeSpan.FromTicks(date.Ticks);
                Writer.SetLastDailyMissionsRefreshDate((long)dateNowMS.TotalMilliseconds);
            }


            // The count bounds the category index drawn below; GetDailyMissionsInCategory would
            // map any out-of-range index to 0.
            int categoryCount = Singleton.DataManager.ConfigManager.Viewer.GetDailyMissionsCategoryCount();

            // The seed is the anchor in whole hours since year one, which fits in an int, so every
            // call for the same anchor and the same config reproduces the same sequence of picks.
            System.Random rnd = new System.Random((int)dateNowMS.TotalHours);

            List<DailyMissionDescription> newMissionList = new List<DailyMissionDescription>();

            List<int> usedNumbers = new List<int>();

            // Each mission comes from a different config category, so the config needs at least
            // MAX_DAILY_MISSIONS daily categories for the redraw loop to find distinct indices.
            for (int j = 0; j < MAX_DAILY_MISSIONS; j++) {
                int tempCatNumber = rnd.Next(categoryCount);
                while (usedNumbers.Contains(tempCatNumber)) {
                    tempCatNumber = rnd.Next(categoryCount);
                }
                usedNumbers.Add(tempCatNumber);

                List<DataManager.ConfigDataManager.DailyMissionDescription> randomCat = Singleton.DataManager.ConfigManager.Viewer.GetDailyMissionsInCategory(tempCatNumber);
                // One template is drawn from the chosen category and its fields are copied into a
                // fresh description, so later status changes never touch the config data;
                // playReward and playRewardWithAd become the first-play rewards.
                DataManager.ConfigDataManager.DailyMissionDescription randMission = randomCat[rnd.Next(randomCat.Count)];

                DailyMissionDescription newDmission = new DailyMissionDescription();
                newDmission.missionStatus = (int)ProfileDataManager.MissionStatusEnum.UNLOCKED;
                newDmission.missionDescription = new ConfigDataManager.MissionDescription();
                newDmission.missionDescription.missionId = randMission.missionId;
                newDmission.missionDescription.missionParameter = randMission.missionParameter;
                newDmission.missionDescription.missionTime = randMission.missionTime;
                newDmission.missionDescription.missionType = randMission.missionType;
                newDmission.missionDescription.firstPlayReward = randMission.playReward;
                newDmission.missionDescription.firstPlayRewardWithAd = randMission.playRewardWithAd;
                newDmission.missionDescription.enemySpawnInterval = randMission.enemySpawnInterval;
                newDmission.missionDescription.enemyDifficulty = randMission.enemyDifficulty;

                //maps
                newDmission.missionDescription.availableLevels = new ConfigDataManager.MissionUnlocks();
                // These id lists are built explicitly here rather than taken from the player's
                // collection.
                newDmission.missionDescription.availableLevels.useUserItemsCollection = false;
                newDmission.missionDescription.availableLevels.idsList = new List<ConfigDataManager.MissionUnlockId>();

                // Map ids are drawn without repeats by redrawing on a duplicate until mapsCount
                // distinct maps are chosen, so mapsCount has to be at most the number of
                // configured maps.
                List<DataManager.ConfigDataManager.CollectibleItem> mapList = Singleton.DataManager.ConfigManager.Viewer.GetItemListFromCategoryByName("maps");
                while (newDmission.missionDescription.availableLevels.idsList.Count < randMission.mapsCount) {
                    string uniqueMap = mapList[rnd.Next(mapList.Count)].collectibleId;
                    while (newDmission.missionDescription.availableLevels.idsList.Exists(x => x.UnlockId == uniqueMap)) {
                        uniqueMap = mapList[rnd.Next(mapList.Count)].collectibleId;
                    }

                    ConfigDataManager.MissionUnlockId mapToAdd = new ConfigDataManager.MissionUnlockId();
                    mapToAdd.UnlockId = uniqueMap;
                    newDmission.missionDescription.availableLevels.idsList.Add(mapToAdd);
                }

                //enemy
                List<DataManager.ConfigDataManager.CollectibleItem> characterList = Singleton.DataManager.ConfigManager.Viewer.GetItemListFromCategoryByName("characters");
                // Enemy and player lists are each filled independently from the same characters
                // list, so one character may appear on both sides but never twice on one side;
                // each count has to be at most the number of configured characters.
                newDmission.missionDescription.enemyCharacters = new ConfigDataManager.MissionUnlocks();
                newDmission.missionDescription.enemyCharacters.useUserItemsCollection = false;
                newDmission.missionDescription.enemyCharacters.idsList = new List<ConfigDataManager.MissionUnlockId>();
                while (newDmission.missionDescription.enemyCharacters.idsList.Count < randMission.enemyCharactersCount) {
                    string usableenemy = characterList[rnd.Next(characterList.Count)].collectibleId;
                    while (newDmission.missionDescription.enemyCharacters.idsList.Exists(x => x.UnlockId == usableenemy)) {
                        usableenemy = characterList[rnd.Next(characterList.Count)].collectibleId;
                    }

                    ConfigDataManager.MissionUnlockId chraracterToAdd = new ConfigDataManager.MissionUnlockId();
                    chraracterToAdd.UnlockId = usableenemy;
                    newDmission.missionDescription.enemyCharacters.idsList.Add(chraracterToAdd);
                }

                //player
                newDmission.missionDescription.playerCharacters = new ConfigDataManager.MissionUnlocks();
                newDmission.missionDescription.playerCharacters.useUserItemsCollection = false;
                newDmission.missionDescription.playerCharacters.idsList = new List<ConfigDataManager.MissionUnlockId>();

                while (newDmission.missionDescription.playerCharacters.idsList.Count < randMission.playerCharactersCount) {
                    string usableplayer = characterList[rnd.Next(characterList.Count)].collectibleId;
                    while (newDmission.missionDescription.playerCharacters.idsList.Exists(x => x.UnlockId == usableplayer)) {
                        usableplayer = characterList[rnd.Next(characterList.Count)].collectibleId;
                    }

                    ConfigDataManager.MissionUnlockId charToAdd = new ConfigDataManager.MissionUnlockId();
                    charToAdd.UnlockId = usableplayer;
                    newDmission.missionDescription.playerCharacters.idsList.Add(charToAdd);
                }


                // The mission is added before missionMod is set; it is the same object, so the mod
                // still ends up in the saved list.
                newMissionList.Add(newDmission);

                //0-no time, 1-small time, 2-medium, 3-shrinking, 4-expanding,5-invisible
                newDmission.missionDescription.missionMod = rnd.Next(6);
                // Redraws while the value is 0, so the mod always falls between 1 and 5.
                while (newDmission.missionDescription.missionMod == 0) {
                    newDmission.missionDescription.missionMod = rnd.Next(6);
                }
            }

            //save the list
            Writer.SetNewDailyMissionList(newMissionList);
        }
        #endregion //daily missions

        #region profiles debug
        /// <summary>
        /// ConditionalAttribute removes every call to this method unless DEBUG_PROFILE is defined,
        /// so in other builds no scene hook is installed.
        /// </summary>
        [Conditional("DEBUG_PROFILE")]
        public void InitProfileDataDebug() {
            Singleton.ScenesManager.OnSceneLoad += OnSceneLoad;
        }
        [Conditional("DEBUG_PROFILE")]
        public void DeinitProfileDataDebug() {
            // Skips the unsubscribe when Singleton is no longer valid, so nothing touches the
            // scenes manager during teardown.
            if (Singleton.IsValid) {
                Singleton.ScenesManager.OnSceneLoad -= OnSceneLoad;
            }
        }

        private void OnSceneLoad(ScenesManager.ESceneType scene, ScenesManager.LevelStatePhase phase) {
            // Adds the toolbar listener at the BEGIN phase of every scene load; other phases are
            // ignored.
            if (phase == ScenesManager.LevelStatePhase.BEGIN) {
                Singleton.EventManager.AddListener<DebugToolbar.Events.EventPlusMinus>(DebugToolbarPlusMinus);
            }
        }
        /// <summary>
        /// PLUS adds 5000 CURRENCY_LIKES and 1000 CURRENCY_SUBS through the shop manager. MINUS
        /// removes the same amounts, capped at the current Soft and Mats: with 1200 soft it removes
        /// 1200, so the balance stops at zero rather than going negative.
        /// </summary>
        private void DebugToolbarPlusMinus(DebugToolbar.Events.EventPlusMinus eventPlusMinus) {
            if (eventPlusMinus == DebugToolbar.Events.EventPlusMinus.PLUS) {
                Singleton.ShopManager.AddCurrency(ShopManager.CurrencyType.CURRENCY_LIKES, 5000, 0f);
                Singleton.ShopManager.AddCurrency(ShopManager.CurrencyType.CURRENCY_SUBS, 1000, 0f);
            } else if (eventPlusMinus == DebugToolbar.Events.EventPlusMinus.MINUS) {
                int currentLIKES = Mathf.Min(Data.CurrencyData.Soft, 5000);
                int currentSUBS = Mathf.Min(Data.CurrencyData.Mats, 1000);
                Singleton.ShopManager.AddCurrency(ShopManager.CurrencyType.CURRENCY_LIKES, -currentLIKES, 0f);
                Singleton.ShopManager.AddCurrency(ShopManager.CurrencyType.CURRENCY_SUBS, -currentSUBS, 0f);
            }
        }
        #endregion //profiles debug

        /// <summary>
        /// Builds a minimal profile in memory and returns it as XML text without touching disk. The
        /// hash is computed for zero soft and zero mats, matching the zero balances of a new
        /// CurrencyData, so the template passes the currency hash check.
        /// </summary>
        public string CreateTemplateProfileDataXML() {
            ProfileData profileDataForSerialize = new ProfileData();

            profileDataForSerialize.appVersion = ConfigDataManager.APPLICATION_VERSION.ToString();
            profileDataForSerialize.version = (PROFILE_DATA_VERSION).ToString();


            profileDataForSerialize.CredentialsData = new CredentialsData();
            profileDataForSerialize.CredentialsData.id = "007";
            profileDataForSerialize.CredentialsData.name = "JohnDoe";

            profileDataForSerialize.CurrencyData = new CurrencyData();
            profileDataForSerialize.CurrencyData.Hash = Usefull.Hash.GetHashCode(0, 0);

            profileDataForSerialize.FileSyncData = new SyncData();


            profileDataForSerialize.InitData = new InitializationData();
            profileDataForSerialize.InitData.BaseVersion = DataManager.ProfileDataManager.PROFILE_DATA_VERSION;

            XmlSerializer formatter = new XmlSerializer(typeof(ProfileData));
            StringWriter writer = new StringWriter();
            formatter.Serialize(writer, profileDataForSerialize);
            return writer.ToString();
        }

        #region profile data controll
        #region profile hack check
        /// <summary>
        /// Runs the full check on the loaded profile.
        /// </summary>
        public bool IsBuiltInProfileHacked() {
            return IsProfileHacked(Data);
        }

        private bool IsProfileHacked(ProfileData profileData) {
            ProfileHackCode profileHackCode = GetProfileHackCode(profileData);
            if (profileHackCode != ProfileHackCode.NOT_HACKED) {
                return true;
            }

            return false;
        }


        /// <summary>
        /// Returns the first failed check: mats above one million, soft above ten million, then a
        /// currency hash mismatch. A fresh viewer is built around the given profile, so any record
        /// can be checked, not only the live one.
        /// </summary>
        public ProfileHackCode GetProfileHackCode(ProfileData profileData) {
            int matsLimit = 1000000;
            if (profileData.CurrencyData.Mats > matsLimit) {
                return ProfileHackCode.HACKED_MATS_LIMIT;
            }

            int softLimit = 10000000;
            if (profileData.CurrencyData.Soft > softLimit) {
                return ProfileHackCode.HACKED_SOFT_LIMIT;
            }

            ProfileDataViewer profileViewer = new ProfileDataViewer(profileData);
            if (!profileViewer.IsCurrencyHashCodeValid()) {
                return ProfileHackCode.HACKED_CURRENCY_HASH;
            }

            return ProfileHackCode.NOT_HACKED;
        }


        //! returns the application version stored in the profile
        private float GetApplicationVersionFromProfile(ProfileData profileData) {
            // A missing profile or an empty appVersion counts as version 0, which is below any
            // application version, so Initialize treats it as an update.
            if (profileData == null) {
                return 0;
            }

            if (string.IsNullOrEmpty(profileData.appVersion)) {
                return 0;
            }

            return float.Parse(profileData.appVersion);
        }

        /// <summary>
        /// Runs after each save and only acts when encryption is off, deleting the encrypted
        /// profile file; File.Delete does nothing when the file is absent.
        /// </summary>
        private void CleanupOtherProfileFiles() {
            if (CRYPTO_KEY != Usefull.Crypto.ECryptoKey.NO_ENCRYPTION)
                return;

            File.Delete(PathData.ProfileDataFilePathEcr);
        }

        /// <summary>
        /// Picks the .ecr or .xml name from CRYPTO_KEY, so reads and writes always use the same
        /// format; the copy path below follows the same rule.
        /// </summary>
        private string GetProfileFilePath() {
            if (CRYPTO_KEY != Usefull.Crypto.ECryptoKey.NO_ENCRYPTION)
                return (PathData.ProfileDataFilePathEcr);
            return (PathData.ProfileDataFilePath);
        }
        private string GetProfileFileCopyPath() {
            if (CRYPTO_KEY != Usefull.Crypto.ECryptoKey.NO_ENCRYPTION)
                return (PathData.ProfileDataCopyFilePathEcr);
            return (PathData.ProfileDataCopyFilePath);
        }

        /// <summary>
        /// Profile encryption is fixed to DEFAULT_KEY, so CRYPTO_KEY is never NO_ENCRYPTION here
        /// and every profile save goes to an .ecr file.
        /// </summary>
        private static Usefull.Crypto.ECryptoKey GetEncryption() {
            return Usefull.Crypto.ECryptoKey.DEFAULT_KEY;
        }
        #endregion

        #region profile init
        /// <summary>
        /// Stamps a profile as freshly prepared: current version, UTC creation text, the hour part
        /// of the local UTC offset, and the Data flag. It also marks Data dirty, so every lazy load
        /// leads to a save on the next LateUpdate even when nothing else changed. It must run after
        /// Data is set, because the dirty mark works on Data rather than on the argument.
        /// </summary>
        public void InitNewProfileAfterLoad(ProfileData profileData) {
            profileData.version = PROFILE_DATA_VERSION.ToString();

            profileData.InitData.Created = DateTime.UtcNow.ToString();
            // Only whole hours are kept: an offset of +5:30 is stored as 5.
            profileData.InitData.TimeZoneOffset = TimeZone.CurrentTimeZone.GetUtcOffset(System.DateTime.Now).Hours;
            profileData.InitData.Data = true;

            MarkProfileAsDirty();
        }

        /// <summary>
        /// Relies on LazyLoadProfileData having set Data. When the ProfileManager property created
        /// this manager, that load has already run and this call returns at once.
        /// </summary>
        public void Initialize() {
            // Update internal cached consts
            LazyLoadProfileData();

            //////
            float profileVersion = GetApplicationVersionFromProfile(Data);
            // When the stored app version is lower, subscribers get the old value through
            // OnApplicationUpdate before appVersion is overwritten and the profile is marked for
            // saving. With a stored 0.5 and APPLICATION_VERSION 1.00, the event receives 0.5 and
            // the profile then records "1".
            if (profileVersion < ConfigDataManager.APPLICATION_VERSION) {
                OnApplicationUpdate(profileVersion);

                // Assign new application version
                Data.appVersion = ConfigDataManager.APPLICATION_VERSION.ToString();
                MarkProfileAsDirty();
            }
        }

        public void Deinitialize() {
        }

        /// <summary>
        /// Order matters: InstallProfile swaps Data and raises OnProfileDataRefresh first, and only
        /// then does InitNewProfileAfterLoad stamp the new record, because its dirty mark goes to
        /// Data.
        /// </summary>
        public void InstallDefaultProfile() {
            ProfileData defaultProfile = LoadProfileDefaultData();

            InstallProfile(defaultProfile);

            InitNewProfileAfterLoad(defaultProfile);
        }

        /// <summary>
        /// Ignores null and the profile already installed, so repeated calls with the same object
        /// do not raise OnProfileDataRefresh again.
        /// </summary>
        public void InstallProfile(ProfileData profileToInstall) {
            if (profileToInstall == null) {
                return;
            }

            if (profileToInstall == Data) {
                return;
            }

            ReplaceProfileData(profileToInstall);
            OnProfileDataRefresh.Invoke(Data);

            MarkProfileAsDirty();
        }

        /// <summary>
        /// Raises OnProfileDataRefresh again for the current Data without marking it dirty.
        /// </summary>
        public void ForceRefreshProfile() {

            OnProfileDataRefresh.Invoke(Data);
        }
        #endregion

        #region Decrypt/Load/Deserialize Profile
        /// <summary>
        /// Reads the whole file as text and, unless NO_ENCRYPTION is passed, treats it as base64
        /// ciphertext.
        /// </summary>
        private string LoadProfileCachedDataXMLString(string path, Usefull.Crypto.ECryptoKey cryptoKey) {
            string profileDataDecryptedXMLString = File.ReadAllText(path);

            if (cryptoKey != Usefull.Crypto.ECryptoKey.NO_ENCRYPTION) {
                profileDataDecryptedXMLString = DecryptProfileString(profileDataDecryptedXMLString);
            }

            return profileDataDecryptedXMLString;
        }

        /// <summary>
        /// Always decrypts with DEFAULT_KEY, whatever key the caller chose, and returns whatever
        /// text TryDecryptFromBase64String leaves in its out value.
        /// </summary>
        public string DecryptProfileString(string profileToDecrypt) {
            string profileDataDecryptedXMLString = string.Empty;
            Usefull.Crypto.TryDecryptFromBase64String(profileToDecrypt, Usefull.Crypto.ECryptoKey.DEFAULT_KEY, out profileDataDecryptedXMLString);

            return profileDataDecryptedXMLString;
        }

        /// <summary>
        /// The text is already decrypted by this point, so the serializer is told NO_ENCRYPTION.
        /// </summary>
        private T DeserializeFromXMLString<T>(string xmlStringToDeserialize) where T : class {
            return XMLSerializer.DeserializeFromXMLString<T>(xmlStringToDeserialize, Usefull.Crypto.ECryptoKey.NO_ENCRYPTION);
        }

        /// <summary>
        /// Returns null for a missing file. A file that exists but fails conversion, because it
        /// does not deserialize or carries a newer version, is deleted so that loading falls
        /// through to the copy or the default.
        /// </summary>
        private ProfileData LoadProfileCachedData(string path, Usefull.Crypto.ECryptoKey cryptoKey) {
            string profileDataDecryptedXMLString = null;
            ProfileData profileData = null;
            if (File.Exists(path) == true) {
                profileDataDecryptedXMLString = LoadProfileCachedDataXMLString(path, cryptoKey);

                profileData = ConvertProfileToNewestVersion(profileDataDecryptedXMLString);
                if (profileData == null) {
                    File.Delete(path);
                }
            }

            return profileData;
        }

        /// <summary>
        /// Loads the bundled profile asset unencrypted. It is not run through
        /// ConvertProfileToNewestVersion, so the asset has to contain every section itself.
        /// </summary>
        private ProfileData LoadProfileDefaultData() {
            string path = PathData.ProfileDataBuildInFilePath;
            ProfileData deserializedProfileData = XMLSerializer.DeserializeFromXMLTextAsset<ProfileData>(path, Usefull.Crypto.ECryptoKey.NO_ENCRYPTION);

            float profileVersion = float.Parse(deserializedProfileData.version);
            float applicationVersion = float.Parse(deserializedProfileData.appVersion);

            return deserializedProfileData;
        }

        /// <summary>
        /// Read once per instance from GetEncryption and used for every path and save choice below.
        /// </summary>
        private readonly Usefull.Crypto.ECryptoKey CRYPTO_KEY = ProfileDataManager.GetEncryption();
        /// <summary>
        /// Loads the profile once per manager; later calls do nothing while Data is set.
        /// </summary>
        public void LazyLoadProfileData() {
            if (Data == null) {
                ProfileData profileData = new ProfileData();

                // With encryption on, a plain .xml profile that is still present is read without
                // decryption, and then both plain files are deleted; the dirty mark set at the end
                // makes the next save write it back encrypted. If that plain file fails to load,
                // the encrypted copy is tried next.
                if (File.Exists(PathData.ProfileDataFilePath) && CRYPTO_KEY != Usefull.Crypto.ECryptoKey.NO_ENCRYPTION) {
                    profileData = LoadProfileCachedData(PathData.ProfileDataFilePath, Usefull.Crypto.ECryptoKey.NO_ENCRYPTION);

                    File.Delete(PathData.ProfileDataFilePath);
                    File.Delete(PathData.ProfileDataCopyFilePath);
                } else {
                    profileData = LoadProfileCachedData(GetProfileFilePath(), CRYPTO_KEY);
                }

                // Fallback order is main file, copy file, bundled default, so a damaged main file
                // loses at most the changes made since the previous save.
                if (profileData == null) {
                    profileData = LoadProfileCachedData(GetProfileFileCopyPath(), CRYPTO_KEY);
                }

                if (profileData == null) {
                    profileData = LoadProfileDefaultData();
                }

                // Assigned through the setter, so the viewer and writer see the new record before
                // InitNewProfileAfterLoad marks it dirty.
                Data = profileData;

                //set the dirty date after load
                InitNewProfileAfterLoad(Data);
            }
        }
        #endregion

        #region Data sync & auto sync
        /// <summary>
        /// Each mark adds one to changeSet. The count only matters as above zero, to trigger a
        /// save, and is added to change when saved. Data and its FileSyncData must be non-null.
        /// </summary>
        private void MarkProfileAsDirty() {
            Data.FileSyncData.changeSet++;
        }

        #region save main function
        /// <summary>
        /// This method writes profile data to disc,
        ///  keeping a copy of the previous file.
        /// </summary>
        private void SaveProfileDataInternal(ProfileData profileDataToSave, bool collectData = true, bool waitForAutoSync = true, bool saveInPlay = true, ProfileDataSaveSourceRequest source = ProfileDataSaveSourceRequest.OTHER) {
            // A DEBUG_REQUEST writes even with nothing marked; revision still rises, while change
            // gains nothing.
            if (profileDataToSave.FileSyncData.changeSet == 0 && source != ProfileDataSaveSourceRequest.DEBUG_REQUEST) {// only if data have changes, will save it
                return;
            }
            //////
            if (!Directory.Exists(PathData.ProfilePath)) {
                Usefull.Directory.CreateDirectory(PathData.ProfilePath);
            }

            // Make a copy of working profile - make a copy only if original exists, first run
            string pathProfile = GetProfileFilePath();
            string pathProfileCopy = GetProfileFileCopyPath();
            // The previous file is copied over the backup before being overwritten, so
            // LazyLoadProfileData can fall back to the last save if the new file later fails to
            // load. On the very first save there is no file yet and no copy is made.
            if (File.Exists(pathProfile)) {
                File.Copy(pathProfile, pathProfileCopy, true);
            }

            // Handlers may write through Writer, which bumps changeSet again. Since change is
            // summed after this call and changeSet is reset only at the end, those increments are
            // folded into this save instead of causing another one.
            if (collectData) {
                OnCollectProfileDataToSave(profileDataToSave); // call this handler to collect all data that must to be saved
            }

            profileDataToSave.FileSyncData.date = Singleton.TimeMachine.GetRealUtcTime().ToString();
            // With changeSet 3, change 10 and revision 4 beforehand, the file records change 13
            // and revision 5; it still shows changeSet 3, because the reset comes after
            // serializing.
            profileDataToSave.FileSyncData.revision++;
            profileDataToSave.FileSyncData.change += profileDataToSave.FileSyncData.changeSet;

            XMLSerializer.SerializeToXML(profileDataToSave, pathProfile, CRYPTO_KEY);

            CleanupOtherProfileFiles();

            profileDataToSave.FileSyncData.changeSet = 0;
        }
        #endregion

        /// <summary>
        /// Saves the live profile at once with data collection; called with DEBUG_REQUEST it writes
        /// even with no pending changes.
        /// </summary>
        public void DebugSaveImmediatelyProfileDataWithoutAutoSync(ProfileDataSaveSourceRequest source = ProfileDataSaveSourceRequest.OTHER) {
            SaveProfileDataInternal(/*profileDataToSave: */Data, /*collectData: */true, /*waitForAutoSync: */false, /*saveInPlay: */true, source);
        }
        /// <summary>
        /// Writes any given profile record to the live profile's file path without raising
        /// OnCollectProfileDataToSave. This replaces the file on disk but not Data, and it updates
        /// the given record's sync fields.
        /// </summary>
        public void DebugSaveExternalProfile(ProfileData profileData, ProfileDataSaveSourceRequest source = ProfileDataSaveSourceRequest.OTHER) {
            SaveProfileDataInternal(/*profileDataToSave: */profileData, /*collectData: */false, /*waitForAutoSync: */false, /*saveInPlay: */true, source);
        }

        /// <summary>
        /// Data Manager should call this method after post update.
        /// </summary>
        public void LateUpdate() {
            // Runs in any frame where changes are pending, so a Writer access is written out in
            // that same frame's late update.
            if (Data.FileSyncData.changeSet > 0) {
                //save data immediately, if changes are detected
                SaveProfileDataInternal(/*profileDataToSave: */Data, /*collectData: */true, /*waitForAutoSync: */true, /*saveInPlay: */true);
            }
        }
        #endregion //Data sync & auto sync
        #endregion //profile data controll

        #region helper methods
        /// <summary>
        /// Deserializes a profile string, refuses it when its version is above
        /// PROFILE_DATA_VERSION, stamps the current version, then fills each missing section with
        /// defaults. Each block checks for a null section rather than comparing versions, so a
        /// section lost from any file is restored the same way. A new profile section needs its own
        /// block here, or files without it will load with it null.
        /// </summary>
        public ProfileData ConvertProfileToNewestVersion(string profileDataDecryptedXMLString) {
            ProfileData deserializedProfileData = DeserializeFromXMLString<ProfileData>(profileDataDecryptedXMLString);

            if (deserializedProfileData == null) {// Profile is crash and cannot be deserialized
                return null;
            }

            ProfileDataManager.ProfileDataWriter profileDataWriter = new ProfileDataManager.ProfileDataWriter(deserializedProfileData);
            ProfileDataManager.ProfileDataViewer profileDataViewer = new ProfileDataManager.ProfileDataViewer(deserializedProfileData);

            // The stored text goes through float.Parse; a profile written as 1.08 would be refused
            // here.
            float profileVersion = float.Parse(deserializedProfileData.version);
            if (profileVersion > DataManager.ProfileDataManager.PROFILE_DATA_VERSION) {
                return null;
            }
            float finalVersion = profileVersion;

            deserializedProfileData.version = PROFILE_DATA_VERSION.ToString();


            #region Session Data
            //converting form previous version into new version
            if (deserializedProfileData.SessionData == null) {
                // A profile without session data starts at one session, stamped with the current
                // real UTC time from the TimeMachine.
                deserializedProfileData.SessionData = new SessionData();

                deserializedProfileData.SessionData.sessionCount = 1;
                deserializedProfileData.SessionData.lastSession = Singleton.TimeMachine.GetRealUtcTime();

                if (finalVersion < 1.01f) {
                    finalVersion = 1.01f;
                }
            }
            #endregion //Session Data

            #region RateUs Data
            if (deserializedProfileData.RateUsData == null) {
                deserializedProfileData.RateUsData = new RateUsData();

                // A default DateTime is the earliest possible value, so any time-since-last-shown
                // check sees a very long gap.
                deserializedProfileData.RateUsData.lastTimeShowed = new DateTime();
                deserializedProfileData.RateUsData.firstScenarioOccured = false;
                deserializedProfileData.RateUsData.secondScenarioOccured = false;
                deserializedProfileData.RateUsData.thirdScenarioOccured = false;

                if (finalVersion < 1.02f) {
                    finalVersion = 1.02f;
                }
            }
            #endregion //RateUs Data

            #region Daily Mission Data
            if (deserializedProfileData.DailyMissionData == null) {
                deserializedProfileData.DailyMissionData = new DailyMissionData();

                // A refresh date of zero makes the next RefreshDailyMissions rebuild the list at
                // once.
                deserializedProfileData.DailyMissionData.refreshMissionDate = 0;
                deserializedProfileData.DailyMissionData.dailyMissionList = new List<DailyMissionDescription>();

                if (finalVersion < 1.03f) {
                    finalVersion = 1.03f;
                }
            }
            #endregion //Daily Mission Data

            #region Progress data
            if (deserializedProfileData.ProgressData == null) {
                deserializedProfileData.ProgressData = new ProgressData();

                // A profile that lacks progress data gets TUTORIAL_DONE rather than NOT_STARTED.
                deserializedProfileData.ProgressData.tutorialStatus = (int)TutorialStatusEnum.TUTORIAL_DONE;

                if (finalVersion < 1.04f) {
                    finalVersion = 1.04f;
                }
            }
            #endregion //Progress data

            #region Simple Stats Data
            // Expects PlayerStats itself to exist; only the inner stat list is created here.
            if (deserializedProfileData.PlayerStats.simpleStatList == null) {
                deserializedProfileData.PlayerStats.simpleStatList = new SimpleStatList();
                deserializedProfileData.PlayerStats.simpleStatList.simpleStats = new List<SimpleStat>();

                if (finalVersion < 1.05f) {
                    finalVersion = 1.05f;
                }
            }
            #endregion //Simple Stats Data

            #region Ad Timestamp data
            if (string.IsNullOrEmpty(deserializedProfileData.lastAdvertTimeStamp)) {
                // A missing advert time is set to now, so the gap measured by
                // GetTimeSinceLastAdvert starts from this load.
                deserializedProfileData.lastAdvertTimeStamp = Singleton.TimeMachine.GetRealUtcTime().ToString();

                if (finalVersion < 1.06f) {
                    finalVersion = 1.06f;
                }
            }
            #endregion //Ad Timestamp data


            #region Vote Data
            if (deserializedProfileData.VoteData == null) {
                deserializedProfileData.VoteData = new VoteData();
                // A fixed past date that is never equal to DateTime.Today, so CanVoteToday returns
                // true.
                deserializedProfileData.VoteData.lastVotedDate = new DateTime(2000, 01, 01);
                deserializedProfileData.VoteData.lastVotedHeroName = string.Empty;

                if (finalVersion < 1.07f) {
                    finalVersion = 1.07f;
                }
            }
            #endregion //Vote Data

            return deserializedProfileData;
        }
        #endregion //helper methods

        #region ProfileData managers
        #region viewers
        /// <summary>
        /// Read-only queries over whichever ProfileData it was last pointed at. It keeps no copy,
        /// so results follow later writes at once. Most methods dereference sections without null
        /// checks and depend on conversion or the default asset having filled them.
        /// </summary>
        public class ProfileDataViewer {
            private ProfileData _profileRawData;

            public ProfileDataViewer(ProfileData profileRawData) {
                RefreshReferences(profileRawData);
            }

            public void RefreshReferences(ProfileData profileRawData) {
                _profileRawData = profileRawData;
            }

            /// <summary>
            /// True once InitNewProfileAfterLoad has set the flag, which every lazy load does.
            /// </summary>
            public bool IsProfileFullyInitialized() {
                return _profileRawData.InitData.Data;
            }

            //==== currency
            public int CalculateCurrencyHashCode() {
                // The hash covers only Soft and Mats; the Spent, Bonus and Bought counters change
                // without affecting it.
                return Usefull.Hash.GetHashCode(_profileRawData.CurrencyData.Soft, _profileRawData.CurrencyData.Mats);
            }

            public bool IsCurrencyHashCodeValid() {
                return _profileRawData.CurrencyData.Hash == CalculateCurrencyHashCode();
            }

            public int GetSoftCurrencyCount() {
                return _profileRawData.CurrencyData.Soft;
            }

            public int GetMatsCurrencyCount() {
                return _profileRawData.CurrencyData.Mats;
            }

            //==== collection
            public string GetItemToClaim() {
                return _profileRawData.ShopData.itemToClaimID;
            }

            /// <summary>
            /// An unknown category reads as not owned instead of failing.
            /// </summary>
            public bool IsItemAlreadyInPlayersCollection(string itemId, string categoryName) {
                UnlockDataContainer collection = GetPlayerCollectionFromCategory(categoryName);
                if (collection == null) {
                    return false;
                }

                return collection.ContainsEntry(itemId);
            }

            /// <summary>
            /// Returns the live container, so changes made through it edit the profile directly
            /// without marking it dirty; null when the category has no entries yet.
            /// </summary>
            public UnlockDataContainer GetPlayerCollectionFromCategory(string categoryName) {
                foreach (UnlockCategory category in _profileRawData.ShopData.UnlocksCategories) {
                    if (category.categoryName == categoryName) {
                        return category.unlocks;
                    }
                }

                return null;
            }

            //==== missions
            public MissionStatusEnum GetMissionStatus(string missionId) {
                // Each missing level, from MissionData down to the mission itself, reads as
                // LOCKED; the first category holding the id decides the status.
                if (_profileRawData.MissionData == null) {
                    return MissionStatusEnum.LOCKED;
                }

                List<MissionCategoryData> categories = _profileRawData.MissionData.missionCategoryList;
                if (categories == null || categories.Count == 0) {
                    return MissionStatusEnum.LOCKED;
                }

                foreach (MissionCategoryData category in categories) {
                    foreach (UnlockedMissionData mission in category.unlockedMissions) {
                        if (mission.id == missionId) {
                            return (MissionStatusEnum)mission.missionStatus;
                        }
                    }
                }

                return MissionStatusEnum.LOCKED;
            }

            public bool IsMissionCategoryUnlocked(string categoryID) {
                foreach (MissionCategoryData category in _profileRawData.MissionData.missionCategoryList) {
                    if (category.categoryName == categoryID) {
                        return true;
                    }
                }

                return false;
            }

            /// <summary>
            /// Treats category 0 as always open and scans from index 1, returning the index just
            /// before the first locked category. With four categories where 1 and 2 are unlocked
            /// and 3 is not, the result is 2; with all unlocked it is 3. It asks the global
            /// ProfileManager rather than this viewer's own record.
            /// </summary>
            public int GetHighestMussionCategoryNumberUnlocked() {
                List<ConfigDataManager.MissionCategory> categories = Singleton.DataManager.ConfigManager.Viewer.GetMissionCategoryList();
                for (int categoryNumber = 1; categoryNumber < categories.Count; categoryNumber++) {
                    if (!Singleton.DataManager.ProfileManager.Viewer.IsMissionCategoryUnlocked(categories[categoryNumber].missionCategoryName)) {
                        return categoryNumber - 1;
                    }
                }

                return categories.Count - 1;
            }

            /// <summary>
            /// Counts COMPLETED entries in the first category with that name and stops there; 0
            /// when the category is absent.
            /// </summary>
            public int GetCompletedMissionsCountFromCategory(string categoryID) {
                int completedCount = 0;
                foreach (MissionCategoryData category in _profileRawData.MissionData.missionCategoryList) {
                    if (category.categoryName != categoryID) {
                        continue;
                    }

                    foreach (UnlockedMissionData mission in category.unlockedMissions) {
                        if (mission.missionStatus == (int)MissionStatusEnum.COMPLETED) {
                            completedCount++;
                        }
                    }
                    break;
                }

                return completedCount;
            }

            public int GetCompletedMissionsCount() {
                int completedCount = 0;
                foreach (MissionCategoryData category in _profileRawData.MissionData.missionCategoryList) {
                    foreach (UnlockedMissionData mission in category.unlockedMissions) {
                        if (mission.missionStatus == (int)MissionStatusEnum.COMPLETED) {
                            completedCount++;
                        }
                    }
                }

                return completedCount;
            }

            //==== stats
            public bool IsKingOfHillNewRecord(int enemiesKilled, float timeSurvived) {
                // Only the kill count decides; a longer survival time alone is not treated as a
                // new record.
                return _profileRawData.PlayerStats.kingOfTheHillStats.enemiesKilled < enemiesKilled;
            }

            public float GetBestTimeInKOTH() {
                return _profileRawData.PlayerStats.kingOfTheHillStats.timeSurvived;
            }

            public float GetBestKillsInKOTH() {
                return _profileRawData.PlayerStats.kingOfTheHillStats.enemiesKilled;
            }

            public List<SimpleStat> GetStatList() {
                return _profileRawData.PlayerStats.simpleStatList.simpleStats;
            }

            //==== settings
            public bool IsMusicMuted() {
                return _profileRawData.Settings.musicMuted;
            }

            public bool IsSFXMuted() {
                return _profileRawData.Settings.sfxMuted;
            }

            //==== credentials
            public string GetCredentialsID() {
                return _profileRawData.CredentialsData.id;
            }

            /// <summary>
            /// True only after SetCredentials, which stores the literal name checked here.
            /// </summary>
            public bool IsVerifiedUser() {
                return _profileRawData.CredentialsData.name == "verified";
            }

            //==== sessions & rate us
            public DateTime GetRateUsLastDate() {
                return _profileRawData.RateUsData.lastTimeShowed;
            }

            public int GetSessionsCount() {
                return _profileRawData.SessionData.sessionCount;
            }

            public DateTime GetLastSessionDate() {
                return _profileRawData.SessionData.lastSession;
            }

            /// <summary>
            /// Unknown scenarios read as not yet shown.
            /// </summary>
            public bool RateUsScenarioState(RateThisAppManager.RateUsScenarios scenario) {
                switch (scenario) {
                    case RateThisAppManager.RateUsScenarios.FIRST:
                        return _profileRawData.RateUsData.firstScenarioOccured;
                    case RateThisAppManager.RateUsScenarios.SECOND:
                        return _profileRawData.RateUsData.secondScenarioOccured;
                    case RateThisAppManager.RateUsScenarios.THIRD:
                        return _profileRawData.RateUsData.thirdScenarioOccured;
                    default:
                        return false;
                }
            }

            //==== daily missions
            public long GetLastDailyMissionsRefreshDate() {
                return _profileRawData.DailyMissionData.refreshMissionDate;
            }

            public List<DailyMissionDescription> GetDailyMissions() {
                return _profileRawData.DailyMissionData.dailyMissionList;
            }

            /// <summary>
            /// A mission id not in the current daily list reads as COMPLETED, so missions from an
            /// earlier list count as finished.
            /// </summary>
            public MissionStatusEnum GetDailyMissionStatus(string missionId) {
                foreach (DailyMissionDescription mission in _profileRawData.DailyMissionData.dailyMissionList) {
                    if (mission.missionDescription.missionId == missionId) {
                        return (MissionStatusEnum)mission.missionStatus;
                    }
                }

                return MissionStatusEnum.COMPLETED;
            }

            public ConfigDataManager.MissionDescription GetDailyMissionDescriptionByID(string missionId) {
                foreach (DailyMissionDescription mission in _profileRawData.DailyMissionData.dailyMissionList) {
                    if (mission.missionDescription.missionId == missionId) {
                        return mission.missionDescription;
                    }
                }

                return null;
            }

            /// <summary>
            /// Returns 0 when the id is not in the current daily list; otherwise the first-play
            /// reward, with or without the ad bonus.
            /// </summary>
            public int GetDailyMissionRewardBonusHard(string missionId, bool withVideoAd) {
                ConfigDataManager.MissionDescription mission = GetDailyMissionDescriptionByID(missionId);
                if (mission == null) {
                    return 0;
                }

                return withVideoAd ? mission.firstPlayRewardWithAd : mission.firstPlayReward;
            }

            /// <summary>
            /// True when more than 24 hours have passed since the last refresh anchor, so
            /// RefreshDailyMissions would build a new list, or when any current mission is not
            /// COMPLETED. The anchor comes from the global ProfileManager, while the list comes
            /// from this viewer's record.
            /// </summary>
            public bool IsAnyDailyMissionToPlay() {
                TimeSpan dateNowMS = TimeSpan.FromTicks(DateTime.Now.Ticks);
                TimeSpan lastRefreshDateMS = TimeSpan.FromMilliseconds(Singleton.DataManager.ProfileManager.Viewer.GetLastDailyMissionsRefreshDate());

                //new missions are waiting
                if (dateNowMS.Subtract(lastRefreshDateMS).TotalHours > 24) {
                    return true;
                }

                foreach (DailyMissionDescription mission in GetDailyMissions()) {
                    if (mission.missionStatus != (int)MissionStatusEnum.COMPLETED) {
                        return true;
                    }
                }

                return false;
            }

            /// <summary>
            /// Time until the next 14:00 local time: at 09:00 that is 5 hours, at 15:00 it is 23
            /// hours, and at exactly 14:00 it is a full day.
            /// </summary>
            public TimeSpan GetTimeToRefreshDailyMission() {
                DateTime now = DateTime.Now;
                DateTime refreshDay = now;
                if (now.Hour >= 14) {
                    refreshDay = now.AddDays(1);
                }

                DateTime refreshDate = new DateTime(refreshDay.Year, refreshDay.Month, refreshDay.Day, 14, 0, 0);
                return TimeSpan.FromTicks(refreshDate.Ticks).Subtract(TimeSpan.FromTicks(now.Ticks));
            }

            //==== lottery
            public long GetFreeSpinTimestamp() {
                return _profileRawData.freeSpinTimestamp;
            }

            /// <summary>
            /// True once more than 24 hours have passed since the stored spin time, both measured
            /// in milliseconds on the tick scale.
            /// </summary>
            public bool CanMakeFreeLotterySpin() {
                TimeSpan dateNowMS = TimeSpan.FromTicks(DateTime.Now.Ticks);
                TimeSpan lastSpinMS = TimeSpan.FromMilliseconds(GetFreeSpinTimestamp());

                return dateNowMS.Subtract(lastSpinMS).TotalHours > 24;
            }

            /// <summary>
            /// Countdown to the next 10:00 local time by the same rule as
            /// GetTimeToRefreshDailyMission: at 09:00 one hour, at 10:30 twenty-three and a half
            /// hours. It does not look at the stored spin time.
            /// </summary>
            public TimeSpan GetTimeToFreeSpin() {
                DateTime now = DateTime.Now;
                DateTime spinDay = now;
                if (now.Hour >= 10) {
                    spinDay = now.AddDays(1);
                }

                DateTime spinDate = new DateTime(spinDay.Year, spinDay.Month, spinDay.Day, 10, 0, 0);
                return TimeSpan.FromTicks(spinDate.Ticks).Subtract(TimeSpan.FromTicks(now.Ticks));
            }

            //==== tutorial & adverts
            public TutorialStatusEnum GetTutorialStatus() {
                return (TutorialStatusEnum)_profileRawData.ProgressData.tutorialStatus;
            }

            /// <summary>
            /// Parses the stored UTC text and returns the seconds between it and the current UTC
            /// time; empty text gives 0.
            /// </summary>
            public double GetTimeSinceLastAdvert() {
                if (string.IsNullOrEmpty(_profileRawData.lastAdvertTimeStamp)) {
                    return 0;
                }

                DateTime lastAdvert = DateTime.Parse(_profileRawData.lastAdvertTimeStamp);
                return DateTime.UtcNow.Subtract(lastAdvert).TotalSeconds;
            }

            //==== vote
            public bool CanVoteToday() {
                // Compares whole dates, so voting opens again at local midnight.
                return _profileRawData.VoteData.lastVotedDate != DateTime.Today;
            }

            public string GetWhatPlayerVotedFor() {
                return _profileRawData.VoteData.lastVotedHeroName;
            }
        }
        #endregion //viewers

        #region writers
        /// <summary>
        /// Mutations on the record it was last pointed at. It keeps a private viewer on the same
        /// record to recompute the currency hash. It does not mark the profile dirty itself; that
        /// happens when ProfileDataManager.Writer is read.
        /// </summary>
        public class ProfileDataWriter {
            private ProfileData _profileRawData;
            private ProfileDataViewer _profileRawDataViewer;

            public ProfileDataWriter(ProfileData profileRawData) {
                RefreshReferences(profileRawData);
            }

            /// <summary>
            /// Builds a new viewer on every refresh, so the hash is always calculated from the
            /// record being written.
            /// </summary>
            public void RefreshReferences(ProfileData profileRawData) {
                _profileRawData = profileRawData;
                _profileRawDataViewer = new ProfileDataViewer(_profileRawData);
            }

            //==== currency
            public void ChangeMoney(int soft, int mats) {
                // Positive amounts add to a balance; negative ones also raise the matching Spent
                // counter by their size. With soft -50, Soft drops by 50 and SoftSpent rises by
                // 50. The hash is recomputed last, so a profile changed here passes the hash
                // check. Balances are not checked against zero.
                CurrencyData currency = _profileRawData.CurrencyData;

                currency.Soft += soft;
                if (soft < 0) {
                    currency.SoftSpent -= soft;
                }

                currency.Mats += mats;
                if (mats < 0) {
                    currency.MatsSpent -= mats;
                }

                currency.Hash = _profileRawDataViewer.CalculateCurrencyHashCode();
            }

            //==== collection
            public void AddItemToCollection(string itemId, string itemCategory) {
                // Adds to an existing category, ignoring duplicates; otherwise creates the
                // category holding this single item.
                foreach (UnlockCategory category in _profileRawData.ShopData.UnlocksCategories) {
                    if (category.categoryName == itemCategory) {
                        category.unlocks.AddUniqueEntry(itemId);
                        return;
                    }
                }

                UnlockCategory newCategory = new UnlockCategory();
                newCategory.categoryName = itemCategory;
                newCategory.unlocks = new UnlockDataContainer();
                newCategory.unlocks.AddUniqueEntry(itemId);
                _profileRawData.ShopData.UnlocksCategories.Add(newCategory);
            }

            public void AddItemToClaim(string itemId) {
                _profileRawData.ShopData.itemToClaimID = itemId;
            }

            /// <summary>
            /// Adds every configured character and map to the matching collections; items already
            /// owned are skipped by AddUniqueEntry.
            /// </summary>
            public void DebugUnlockAllItems() {
                List<ConfigDataManager.CollectibleItem> characters = Singleton.DataManager.ConfigManager.Viewer.GetItemListFromCategoryByName("characters");
                List<ConfigDataManager.CollectibleItem> maps = Singleton.DataManager.ConfigManager.Viewer.GetItemListFromCategoryByName("maps");

                foreach (ConfigDataManager.CollectibleItem character in characters) {
                    AddItemToCollection(character.collectibleId, "characters");
                }

                foreach (ConfigDataManager.CollectibleItem map in maps) {
                    AddItemToCollection(map.collectibleId, "maps");
                }
            }

            //==== missions
            public void SetMissionStatus(string missionId, string missionCategory, MissionStatusEnum newStatus) {
                // Creates MissionData and its list when missing. It updates the mission if present
                // in the named category, adds it if not, and creates the category when absent.
                // Setting mission "m2" in a new category "c" leaves a category "c" holding the
                // single entry "m2".
                if (_profileRawData.MissionData == null) {
                    _profileRawData.MissionData = new MissionData();
                }

                if (_profileRawData.MissionData.missionCategoryList == null) {
                    _profileRawData.MissionData.missionCategoryList = new List<MissionCategoryData>();
                } else {
                    foreach (MissionCategoryData category in _profileRawData.MissionData.missionCategoryList) {
                        if (category.categoryName != missionCategory) {
                            continue;
                        }

                        foreach (UnlockedMissionData mission in category.unlockedMissions) {
                            if (mission.id == missionId) {
                                mission.missionStatus = (int)newStatus;
                                return;
                            }
                        }

                        UnlockedMissionData newMission = new UnlockedMissionData();
                        newMission.id = missionId;
                        newMission.missionStatus = (int)newStatus;
                        category.unlockedMissions.Add(newMission);
                        return;
                    }
                }

                //category not found - create it
                MissionCategoryData newCategory = new MissionCategoryData();
                newCategory.categoryName = missionCategory;
                newCategory.unlockedMissions = new List<UnlockedMissionData>();
                _profileRawData.MissionData.missionCategoryList.Add(newCategory);

                UnlockedMissionData firstMission = new UnlockedMissionData();
                firstMission.id = missionId;
                firstMission.missionStatus = (int)newStatus;
                newCategory.unlockedMissions.Add(firstMission);
            }

            //==== stats
            public void SetKingOfTheHillsNewRecord(int enemiesKilled, float timeSurvived) {
                // Each best value is kept separately: with a stored 10 kills and 30 seconds, a run
                // with 8 kills and 45 seconds leaves 10 kills and 45 seconds.
                KingOfTheHillStats stats = _profileRawData.PlayerStats.kingOfTheHillStats;

                if (stats.enemiesKilled < enemiesKilled) {
                    stats.enemiesKilled = enemiesKilled;
                }

                if (stats.timeSurvived < timeSurvived) {
                    stats.timeSurvived = timeSurvived;
                }
            }

            /// <summary>
            /// Updates the first stat of that type or appends a new one; the list must already
            /// exist, which conversion ensures.
            /// </summary>
            public void SetStatValue(string statID, float statValue) {
                foreach (SimpleStat stat in _profileRawData.PlayerStats.simpleStatList.simpleStats) {
                    if (stat.statType == statID) {
                        stat.statValue = statValue;
                        return;
                    }
                }

                SimpleStat newStat = new SimpleStat();
                newStat.statType = statID;
                newStat.statValue = statValue;
                _profileRawData.PlayerStats.simpleStatList.simpleStats.Add(newStat);
            }

            //==== settings
            public void SetMusicMuted(bool muted) {
                _profileRawData.Settings.musicMuted = muted;
            }

            public void SetSFXMuted(bool muted) {
                _profileRawData.Settings.sfxMuted = muted;
            }

            //==== credentials
            public void SetCredentials(string id) {
                // Stores the literal name that IsVerifiedUser checks for.
                _profileRawData.CredentialsData.id = id;
                _profileRawData.CredentialsData.name = "verified";
            }

            //==== sessions & rate us
            public void IncrementSessionCount() {
                // Counts a session and stamps its UTC time.
                _profileRawData.SessionData.sessionCount++;
                _profileRawData.SessionData.lastSession = DateTime.UtcNow;
            }

            /// <summary>
            /// Stamps the show time for every scenario value, but sets a flag only for the three
            /// known ones.
            /// </summary>
            public void RateUsPopupShowed(RateThisAppManager.RateUsScenarios scenario) {
                _profileRawData.RateUsData.lastTimeShowed = DateTime.UtcNow;

                switch (scenario) {
                    case RateThisAppManager.RateUsScenarios.FIRST:
                        _profileRawData.RateUsData.firstScenarioOccured = true;
                        break;
                    case RateThisAppManager.RateUsScenarios.SECOND:
                        _profileRawData.RateUsData.secondScenarioOccured = true;
                        break;
                    case RateThisAppManager.RateUsScenarios.THIRD:
                        _profileRawData.RateUsData.thirdScenarioOccured = true;
                        break;
                }
            }

            //==== daily missions
            public void SetLastDailyMissionsRefreshDate(long timestamp) {
                _profileRawData.DailyMissionData.refreshMissionDate = timestamp;
            }

            public void ClearDailyMissionList() {
                _profileRawData.DailyMissionData.dailyMissionList.Clear();
            }

            /// <summary>
            /// Replaces the list by reference, so the caller's list becomes the stored one.
            /// </summary>
            public void SetNewDailyMissionList(List<DailyMissionDescription> dailyMissions) {
                _profileRawData.DailyMissionData.dailyMissionList = dailyMissions;
            }

            /// <summary>
            /// Looks up through the global ProfileManager rather than this writer's own record; an
            /// unknown id changes nothing.
            /// </summary>
            public void SetDailyMissionStatus(string missionId, MissionStatusEnum newStatus) {
                List<DailyMissionDescription> dailyMissions = Singleton.DataManager.ProfileManager.Viewer.GetDailyMissions();
                DailyMissionDescription mission = dailyMissions.Find(x => x.missionDescription.missionId == missionId);
                if (mission != null) {
                    mission.missionStatus = (int)newStatus;
                }
            }

            //==== lottery, tutorial & adverts
            public void SetFreeSpinTimestamp(long timestamp) {
                _profileRawData.freeSpinTimestamp = timestamp;
            }

            public void SetTutorialStatus(TutorialStatusEnum state) {
                _profileRawData.ProgressData.tutorialStatus = (int)state;
            }

            public void SetAdvertWatchTimestamp() {
                _profileRawData.lastAdvertTimeStamp = Singleton.TimeMachine.GetRealUtcTime().ToString();
            }

            //==== vote
            public void SetVoteData(string heroName) {
                // Stores today's local date, which CanVoteToday compares against.
                _profileRawData.VoteData.lastVotedDate = DateTime.Today;
                _profileRawData.VoteData.lastVotedHeroName = heroName;
            }
        }
        #endregion //writers
        #endregion //ProfileData managers
    }
    #endregion //profileData

    #region temporaryData
    /// <summary>
    /// Same load and save pattern as the profile manager, for a record that only carries a version.
    /// There is no encryption and no change counter, so every save request writes. Saves happen on
    /// load, on install, on an immediate request, or after the short timer started by
    /// SaveTemporaryData.
    /// </summary>
    public class TemporaryDataManager {
        public const float TEMPORARY_DATA_VERSION = 1.00f;  //!< \note Upgrade   it after Temporary changes.

        [XmlRoot(ElementName = "temporary", Namespace = "")]
        public class TemporaryData {
            [XmlAttribute("version")]
            public string version = "0.0";
        }


        /// <summary>
        /// Events to handle outside
        /// </summary>
        public delegate void OnTemporaryDataRefreshHandler(TemporaryData temporaryData);
        public delegate void OnTemporaryDataToSaveHandler(TemporaryData temporaryData);

        #region events
        /// <summary>
        /// Data manager call this method to modify Temporary
        ///  after loaded Temporary,
        /// </summary>
        public event OnTemporaryDataRefreshHandler OnTemporaryDataRefresh = delegate(TemporaryData temporaryData) { return; };

        /// <summary>
        /// Data manager call this method before Temporary Data will be saved.
        /// </summary>
        public event OnTemporaryDataToSaveHandler OnCollectTemporaryDataToSave = delegate(TemporaryData temporaryData) { return; };
        #endregion

        #region save properties
        /// <summary>
        /// Passed to the timer's Start in SaveTemporaryData.
        /// </summary>
        private const int SAVE_DELAY = 1;   //with ssd 1 seconds should be OK when saving Temporary data
        #endregion

        #region private members
        private TemporaryData _temporaryData;

        public TemporaryData Data {
            get {
                return _temporaryData;
            }
            // The setter goes through the Viewer and Writer properties, which return the instances
            // created with the manager, so both follow the new record.
            private set {
                _temporaryData = value;
                Viewer.RefreshReferences(_temporaryData);
                Writer.RefreshReferences(_temporaryData);
            }
        }

        private void ReplaceTemporaryData(TemporaryData newTemporaryData) {
            Data = newTemporaryData;
        }


        //! Saving delay timer.
        private Timer _saveDelayTimer = new Timer();

        /// <summary>
        /// Both start with no record; the Data setter points them at the loaded one.
        /// </summary>
        private TemporaryDataViewer _temporaryDataViewer = new TemporaryDataViewer(null);
        public TemporaryDataViewer Viewer {
            get {
                return _temporaryDataViewer;
            }
        }

        private TemporaryDataWriter _temporaryDataWriter = new TemporaryDataWriter(null);
        public TemporaryDataWriter Writer {
            get {
                return _temporaryDataWriter;
            }
        }
        #endregion

        //! Constructor.
        public TemporaryDataManager() {
            // Hooks the timer before any save can be requested; the finalizer removes the same
            // handler.
            _saveDelayTimer.OnTimeElapsed += OnSaveTimeElapsed;
        }


        #region Decrypt/Load/Save Temporary
        /// <summary>
        /// With CRYPTO_KEY fixed to NO_ENCRYPTION this always runs, so each save deletes any
        /// encrypted temporary file.
        /// </summary>
        private void CleanupOtherTemporaryFiles() {
            if (CRYPTO_KEY != Usefull.Crypto.ECryptoKey.NO_ENCRYPTION)
                return;

            File.Delete(PathData.TemporaryDataFilePathEcr);
        }

        private string GetTemporaryFilePath() {
            if (CRYPTO_KEY != Usefull.Crypto.ECryptoKey.NO_ENCRYPTION)
                return (PathData.TemporaryDataFilePathEcr);
            return (PathData.TemporaryDataFilePath);
        }
        private string GetTemporaryFileCopyPath() {
            if (CRYPTO_KEY != Usefull.Crypto.ECryptoKey.NO_ENCRYPTION)
                return (PathData.TemporaryDataCopyFilePathEcr);
            return (PathData.TemporaryDataCopyFilePath);
        }

        private readonly Usefull.Crypto.ECryptoKey CRYPTO_KEY = GetCryptoKey();
        /// <summary>
        /// Temporary data is stored as plain XML; returning a key here would switch every path to
        /// the .ecr names.
        /// </summary>
        private static Usefull.Crypto.ECryptoKey GetCryptoKey() {
            return Usefull.Crypto.ECryptoKey.NO_ENCRYPTION;
        }

        /// <summary>
        /// Writes the bundled default to disk at once without raising OnCollectTemporaryDataToSave
        /// or OnTemporaryDataRefresh.
        /// </summary>
        public void InstallDefaultTemporary() {
            TemporaryData temporaryData = LoadTemporaryDefaultData();

            ReplaceTemporaryData(temporaryData);
            SaveTemporaryDataInternal(temporaryData, false);
        }

        /// <summary>
        /// Ignores null and the current record. Otherwise it swaps the record in, notifies
        /// listeners, and saves with data collection.
        /// </summary>
        public void InstallTemporary(TemporaryData temporaryToInstall) {
            if (temporaryToInstall == null) {
                return;
            }

            if (temporaryToInstall == Data) {
                return;
            }

            ReplaceTemporaryData(temporaryToInstall);
            OnTemporaryDataRefresh(Data);

            SaveTemporaryDataInternal(temporaryToInstall);
        }

        private string LoadTemporaryCachedDataXMLString(string path, Usefull.Crypto.ECryptoKey cryptoKey) {
            string temporaryDataDecryptedXMLString = File.ReadAllText(path);

            if (cryptoKey != Usefull.Crypto.ECryptoKey.NO_ENCRYPTION) {
                temporaryDataDecryptedXMLString = DecryptTemporaryString(temporaryDataDecryptedXMLString);
            }

            return temporaryDataDecryptedXMLString;
        }

        /// <summary>
        /// Uses this manager's CRYPTO_KEY, unlike the profile version, which always uses
        /// DEFAULT_KEY.
        /// </summary>
        private string DecryptTemporaryString(string temporaryToDecrypt) {
            string temporaryDataDecryptedXMLString = string.Empty;
            Usefull.Crypto.TryDecryptFromBase64String(temporaryToDecrypt, CRYPTO_KEY, out temporaryDataDecryptedXMLString);

            return temporaryDataDecryptedXMLString;
        }

        private T DeserializeFromXMLString<T>(string xmlStringToDeserialize) where T : class {
            return XMLSerializer.DeserializeFromXMLString<T>(xmlStringToDeserialize, Usefull.Crypto.ECryptoKey.NO_ENCRYPTION);
        }

        /// <summary>
        /// A missing file gives null; a file that fails conversion is deleted.
        /// </summary>
        private TemporaryData LoadTemporaryCachedData(string path, Usefull.Crypto.ECryptoKey cryptoKey) {
            string temporaryDataDecryptedXMLString = null;
            TemporaryData temporaryData = null;
            if (File.Exists(path) == true) {
                temporaryDataDecryptedXMLString = LoadTemporaryCachedDataXMLString(path, cryptoKey);

                temporaryData = ConvertTemporaryToNewestVersion(temporaryDataDecryptedXMLString);
                if (temporaryData == null) {
                    File.Delete(path);
                }
            }

            return temporaryData;
        }

        private TemporaryData LoadTemporaryDefaultData() {
            string path = PathData.TemporaryDataBuildInFilePath;
            TemporaryData deserializedTemporaryData = XMLSerializer.DeserializeFromXMLTextAsset<TemporaryData>(path, Usefull.Crypto.ECryptoKey.NO_ENCRYPTION);

            // Parsing checks that the bundled version is numeric; the value itself is not
            // compared.
            float temporaryVersion = float.Parse(deserializedTemporaryData.version);

            return deserializedTemporaryData;
        }

        /// <summary>
        /// Fallback order is main file, copy, bundled default. The chosen record is written
        /// straight back, which first copies the existing main file over the copy.
        /// </summary>
        public void LazyLoadTemporaryData() {
            if (Data == null) {
                TemporaryData temporaryData = LoadTemporaryCachedData(GetTemporaryFilePath(), CRYPTO_KEY);

                if (temporaryData == null) {
                    temporaryData = LoadTemporaryCachedData(GetTemporaryFileCopyPath(), CRYPTO_KEY);
                }

                if (temporaryData == null) {
                    temporaryData = LoadTemporaryDefaultData();
                }

                Data = temporaryData;

                SaveTemporaryDataInternal(Data);
            }
        }
        #endregion


        //! Destructor.
        ~TemporaryDataManager() {
            // Removes the handler added in the constructor.
            _saveDelayTimer.OnTimeElapsed -= OnSaveTimeElapsed;
        }


        #region Data sync & auto sync
        #region save main function
        /// <summary>
        /// This method writes Temporary data to disc,
        ///  keeping a copy of the previous file.
        /// </summary>
        private void SaveTemporaryDataInternal(TemporaryData temporaryDataToSave, bool collectData = true) {
            // Same backup-then-write order as the profile save, but with no change check, so every
            // call writes.
            if (!Directory.Exists(PathData.TemporaryPath)) {
                Usefull.Directory.CreateDirectory(PathData.TemporaryPath);
            }

            // Make a copy of working Temporary - make a copy only if original exists, first run
            string pathTemporary = GetTemporaryFilePath();
            string pathTemporaryCopy = GetTemporaryFileCopyPath();
            if (File.Exists(pathTemporary)) {
                File.Copy(pathTemporary, pathTemporaryCopy, true);
            }

            if (collectData) {
                OnCollectTemporaryDataToSave(temporaryDataToSave); // call this handler to collect all data that must to be saved
            }

            XMLSerializer.SerializeToXML(temporaryDataToSave, pathTemporary, CRYPTO_KEY);

            CleanupOtherTemporaryFiles();
        }

        public void SaveImmediatelyTemporaryData() {
            SaveTemporaryDataInternal(Data);
        }

        /// <summary>
        /// Requests made while the timer runs are dropped, so a burst of calls leads to a single
        /// write SAVE_DELAY after the first of them.
        /// </summary>
        public void SaveTemporaryData() {
            if (_saveDelayTimer.IsTimerRunning) {
                return;
            }

            _saveDelayTimer.Start(SAVE_DELAY);
        }

        private void OnSaveTimeElapsed() {
            SaveTemporaryDataInternal(Data);
        }
        #endregion //save main function
        #endregion //Data sync & auto sync

        #region helper methods
        /// <summary>
        /// Refuses unreadable text and versions above TEMPORARY_DATA_VERSION, then stamps the
        /// current version; there are no sections to fill in.
        /// </summary>
        private TemporaryData ConvertTemporaryToNewestVersion(string temporaryDataDecryptedXMLString) {
            TemporaryData deserializedTemporaryData = DeserializeFromXMLString<TemporaryData>(temporaryDataDecryptedXMLString);

            if (deserializedTemporaryData == null) {// Temporary is crash and cannot be deserialized
                return null;
            }

            float temporaryVersion = float.Parse(deserializedTemporaryData.version);
            if (temporaryVersion > TEMPORARY_DATA_VERSION) {
                return null;
            }

            deserializedTemporaryData.version = TEMPORARY_DATA_VERSION.ToString();

            return deserializedTemporaryData;
        }
        #endregion //helper methods

        #region TemporaryData mangers
        #region viewers
        /// <summary>
        /// Holds the reference only and offers no queries.
        /// </summary>
        public class TemporaryDataViewer {
            private TemporaryData _temporaryRawData;

            public TemporaryDataViewer(TemporaryData temporaryRawData) {
                RefreshReferences(temporaryRawData);
            }

            public void RefreshReferences(TemporaryData temporaryRawData) {
                _temporaryRawData = temporaryRawData;
            }
        }
        #endregion //viewers

        #region writers
        public class TemporaryDataWriter {
            private TemporaryData _temporaryRawData;

            public TemporaryDataWriter(TemporaryData temporaryRawData) {
                RefreshReferences(temporaryRawData);
            }

            public void RefreshReferences(TemporaryData temporaryRawData) {
                _temporaryRawData = temporaryRawData;
            }
        }
        #endregion //writers
        #endregion //TemporaryData mangers
    }
    #endregion //temporaryData
    //! configData
    public class ConfigDataManager {
        #region public static properties
        /// <summary>
        /// ProfileDataManager.Initialize compares each profile's appVersion with this value and
        /// raises OnApplicationUpdate when the profile's is lower.
        /// </summary>
        public const float APPLICATION_VERSION = 1.00f; //!< \note Upgrade it after config changes.
        #endregion

        /// <summary>
        /// _configRawData is the active config and _configRawDataBuildIn the cached bundled one;
        /// with no other source, both point to the same object after loading.
        /// </summary>
        private ConfigData _configRawData;
        private ConfigData _configRawDataBuildIn;

        /// <summary>
        /// Reading Data loads the config on first use. Viewer works only after that load or
        /// InitializeConfigDataManager has run, since it starts with no config.
        /// </summary>
        public ConfigData Data {
            get {
                LazyLoadConfigData();
                return _configRawData;
            }
            private set {
                _configRawData = value;
                _configDataViewer.RefreshReferences(_configRawData);
            }
        }

        #region constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public ConfigDataManager() {

        }
        #endregion //constructor


        public void InitializeConfigDataManager() {
            LazyLoadConfigData();
        }

        #region Config Load
        /// <summary>
        /// Loads once. GetLocalConfigData returns the cached bundled config, and the viewer is
        /// pointed at it here because the private Data setter is bypassed.
        /// </summary>
        private void LazyLoadConfigData() {
            if (_configRawData != null) {
                return;
            }

            _configRawData = GetLocalConfigData();

            _configDataViewer.RefreshReferences(_configRawData);
        }

        private ConfigData GetLocalConfigData() {
            if (_configRawDataBuildIn == null) {
                _configRawDataBuildIn = LoadConfigBuildInData();
            }

            return _configRawDataBuildIn;
        }

        private string GetBuildInConfigFilePath() {
            return PathData.ConfigBuildInFilePath;
        }

        /// <summary>
        /// Read unencrypted from the bundled asset; no version conversion is applied to config.
        /// </summary>
        private ConfigData LoadConfigBuildInData() {
            ConfigData deserializedConfigData = XMLSerializer.DeserializeFromXMLTextAsset<ConfigData>(GetBuildInConfigFilePath(), Usefull.Crypto.ECryptoKey.NO_ENCRYPTION);

            return deserializedConfigData;
        }

        //! returns current Config version
        public string GetCurrentConfigVersion() {
            // Reads the field directly and does not trigger the lazy load, so the config has to be
            // loaded first.
            return _configRawData.version;
        }
        #endregion
        #region Config template
        /// <summary>
        /// Produces an XML skeleton of the config format with placeholder entries: two tiers, two
        /// collection categories of two items each, mission categories "first" and "second" with
        /// three missions each, and daily categories "0", "1" and "2" with two missions each. It
        /// returns text and writes nothing.
        /// </summary>
        public string CreateTemplateConfigDataXML() {
            ConfigData configDataForSerialize = new ConfigData();

            configDataForSerialize.economyData = new EconomyData();
            configDataForSerialize.economyData.lotteryPrice = new LotteryPrice();

            configDataForSerialize.collectibleData = new CollectibleData();
            configDataForSerialize.collectibleData.tiers = new CollectibleTierList();
            configDataForSerialize.collectibleData.tiers.collectibleTiers = new List<CollectibleTier>();
            configDataForSerialize.collectibleData.tiers.collectibleTiers.Add(new CollectibleTier());
            configDataForSerialize.collectibleData.tiers.collectibleTiers.Add(new CollectibleTier());


            configDataForSerialize.collectibleData.collections = new Collections();
            configDataForSerialize.collectibleData.collections.collectionCategoryList = new List<CollectibleCategory>();
            CollectibleCategory collectionCategory = new CollectibleCategory();
            collectionCategory.categoryItemsList = new List<CollectibleItem>();
            collectionCategory.categoryItemsList.Add(new CollectibleItem());
            collectionCategory.categoryItemsList.Add(new CollectibleItem());
            configDataForSerialize.collectibleData.collections.collectionCategoryList.Add(collectionCategory);

            CollectibleCategory collectionCategory2 = new CollectibleCategory();
            collectionCategory2.categoryItemsList = new List<CollectibleItem>();
            collectionCategory2.categoryItemsList.Add(new CollectibleItem());
            collectionCategory2.categoryItemsList.Add(new CollectibleItem());
            configDataForSerialize.collectibleData.collections.collectionCategoryList.Add(collectionCategory2);

            configDataForSerialize.missionData = new MissionData();
            configDataForSerialize.missionData.missions = new MissionCategories();
            configDataForSerialize.missionData.missions.missionCategoriesList = new List<MissionCategory>();
            MissionCategory missionCategory = new MissionCategory();
            missionCategory.missionCategoryName = "first";
            missionCategory.missionsList = new List<MissionDescription>();
            missionCategory.missionsList.Add(new MissionDescription());
            missionCategory.missionsList.Add(new MissionDescription());
            missionCategory.missionsList.Add(new MissionDescription());

            MissionCategory missionCategory2 = new MissionCategory();
            missionCategory2.missionCategoryName = "second";
            missionCategory2.missionsList = new List<MissionDescription>();
            missionCategory2.missionsList.Add(new MissionDescription());
            missionCategory2.missionsList.Add(new MissionDescription());
            missionCategory2.missionsList.Add(new MissionDescription());

            configDataForSerialize.missionData.missions.missionCategoriesList.Add(missionCategory);
            configDataForSerialize.missionData.missions.missionCategoriesList.Add(missionCategory2);

            configDataForSerialize.dailyMissionData = new DailyMissionData();
            configDataForSerialize.dailyMissionData.dailyMissionCategoriesList = new List<DailyMissionCategory>();
            configDataForSerialize.dailyMissionData.dailyMissionCategoriesList.Add(new DailyMissionCategory());
            configDataForSerialize.dailyMissionData.dailyMissionCategoriesList.Add(new DailyMissionCategory());
            configDataForSerialize.dailyMissionData.dailyMissionCategoriesList.Add(new DailyMissionCategory());

            configDataForSerialize.dailyMissionData.dailyMissionCategoriesList[0].missionCategoryName = "0";
            configDataForSerialize.dailyMissionData.dailyMissionCategoriesList[0].missionsList = new List<DailyMissionDescription>();
            configDataForSerialize.dailyMissionData.dailyMissionCategoriesList[0].missionsList.Add(new DailyMissionDescription());
            configDataForSerialize.dailyMissionData.dailyMissionCategoriesList[0].missionsList.Add(new DailyMissionDescription());
            configDataForSerialize.dailyMissionData.dailyMissionCategoriesList[1].missionCategoryName = "1";
            configDataForSerialize.dailyMissionData.dailyMissionCategoriesList[1].missionsList = new List<DailyMissionDescription>();
            configDataForSerialize.dailyMissionData.dailyMissionCategoriesList[1].missionsList.Add(new DailyMissionDescription());
            configDataForSerialize.dailyMissionData.dailyMissionCategoriesList[1].missionsList.Add(new DailyMissionDescription());
            configDataForSerialize.dailyMissionData.dailyMissionCategoriesList[2].missionCategoryName = "2";
            configDataForSerialize.dailyMissionData.dailyMissionCategoriesList[2].missionsList = new List<DailyMissionDescription>();
            configDataForSerialize.dailyMissionData.dailyMissionCategoriesList[2].missionsList.Add(new DailyMissionDescription());
            configDataForSerialize.dailyMissionData.dailyMissionCategoriesList[2].missionsList.Add(new DailyMissionDescription());

            XmlSerializer formatter = new XmlSerializer(typeof(ConfigData));
            StringWriter writer = new StringWriter();
            formatter.Serialize(writer, configDataForSerialize);
            return writer.ToString();
        }
        #endregion
        #region config managers
        #region classes

        #region collectiblesModels
        /// <summary>
        /// Tiers describe crafting costs and colours; collections group the items by category.
        /// </summary>
        public class CollectibleData {
            [XmlElement("collectibleTiers")]
            public CollectibleTierList tiers;

            [XmlElement("collections")]
            public Collections collections;
        }

        public class CollectibleTierList {
            [XmlElement("tier")]
            public List<CollectibleTier> collectibleTiers;
        }

        /// <summary>
        /// Tiers are matched by the tier number, not by list position. The constructor creates both
        /// colours, so a tier read from XML without colour elements still has colour records, with
        /// every component at zero.
        /// </summary>
        public class CollectibleTier {
            [XmlAttribute("tier")]
            public int tier;

            [XmlAttribute("tierSelectChance")]
            public int tierSelectChance;

            [XmlAttribute("matsToCreate")]
            public int matsToCreate;

            [XmlAttribute("matsToReclaim")]
            public int matsToReclaim;

            [XmlAttribute("tierName")]
            public string tierName = string.Empty;

            [XmlElement("tierPrimaryColor")]
            public ColorData tierPrimaryColor;

            [XmlElement("tierSecondaryColor")]
            public ColorData tierSecondaryColor;

            public CollectibleTier() {
                tierPrimaryColor = new ColorData();
                tierSecondaryColor = new ColorData();
            }
        }


        public class Collections {
            [XmlElement("collectionsCategory")]
            public List<CollectibleCategory> collectionCategoryList;
        }


        /// <summary>
        /// Looked up by name in GetItemListFromCategoryByName; daily missions draw from the
        /// categories named "maps" and "characters".
        /// </summary>
        public class CollectibleCategory {
            [XmlAttribute("categorySelectChance")]
            public int categorySelectChance;

            [XmlAttribute("categoryName")]
            public string name = string.Empty;

            [XmlElement("categoryItem")]
            public List<CollectibleItem> categoryItemsList;
        }


        public class CollectibleItem {
            [XmlAttribute("collectibleTier")]
            public int collectibleTier;

            [XmlAttribute("collectibleId")]
            public string collectibleId = string.Empty;

            [XmlAttribute("collectibleOffsetX")]
            public int collectibleOffsetX;

            [XmlAttribute("collectibleOffsetY")]
            public int collectibleOffsetY;

            [XmlAttribute("collectibleName")]
            public string collectibleName = string.Empty;

            [XmlAttribute("collectibleDescription")]
            public string collectibleDesc = string.Empty;
        }
        #endregion //collectiblesModels

        #region config model
        /// <summary>
        /// Root of the bundled config XML. The viewer dereferences these sections directly, so the
        /// asset must contain each section that gets queried.
        /// </summary>
        [XmlRoot(ElementName = "config", Namespace = "")]
        public class ConfigData {
            [XmlAttribute("version")]
            public string version = string.Empty;

            [XmlElement("economyData")]
            public EconomyData economyData;

            [XmlElement("collectibleData")]
            public CollectibleData collectibleData;

            [XmlElement("missionData")]
            public MissionData missionData;

            [XmlElement("dailyMissionData")]
            public DailyMissionData dailyMissionData;

            [XmlElement("weaponData")]
            public Weapons weaponData;

            [XmlElement("iapData")]
            public Iap iapData;

            [XmlElement("difficultyData")]
            public Difficulty difficultyData;

            [XmlElement("playerStatsData")]
            public SimpleStatList playerStatsData;
        }

        public class EconomyData {
            [XmlElement("lotteryPrice")]
            public LotteryPrice lotteryPrice;

            [XmlElement("viewAdBonus")]
            public ViewAddBonus viewAdBonus;

            [XmlElement("objectivePointsBonus")]
            public ObjectivePointsBonus objectivePointsBonus;

            [XmlElement("tutorialPrize")]
            public TutorialPrize tutorialPrize;

            [XmlElement("minTimeBeetwenAds")]
            public MinTimeBeetwenAds minTimeBeetwenAds;
        }
        public class LotteryPrice {
            [XmlAttribute("lotterySoftPrice")]
            public int lotterySoftPrice;
        }
        public class ViewAddBonus {
            [XmlAttribute("viewAddBonusSoft")]
            public int viewAddBonusSoft;
        }
        public class MinTimeBeetwenAds {
            [XmlAttribute("minimalTimeBeetwenAds")]
            public int minimalTimeBeetwenAds;
        }
        public class ObjectivePointsBonus {
            [XmlAttribute("objectivePointsBonusSoft")]
            public int objectivePointsBonusSoft;
        }
        public class TutorialPrize {
            [XmlAttribute("itemID")]
            public string itemID;
        }

        /// <summary>
        /// A colour as four integer components, fed to Usefull.Color.Color256 by the tier colour
        /// getters; a different type from DataManager.ColorData.
        /// </summary>
        public class ColorData {
            [XmlAttribute("R")]
            public int R;

            [XmlAttribute("G")]
            public int G;

            [XmlAttribute("B")]
            public int B;

            [XmlAttribute("A")]
            public int A;
        }

        /// <summary>
        /// The config stat list describes stats by type, name and description, while the profile's
        /// SimpleStatList of the same name holds their values.
        /// </summary>
        public class SimpleStatList {
            [XmlElement("simpleStat")]
            public List<SimpleStat> simpleStats;
        }

        public class SimpleStat {
            [XmlAttribute("statType")]
            public string statType;

            [XmlAttribute("statName")]
            public string statName;

            [XmlAttribute("statDesc")]
            public string statDesc;
        }


        //===== mission data
        public class DailyMissionData {
            [XmlElement("missions")]
            public List<DailyMissionCategory> dailyMissionCategoriesList;
        }
        public class DailyMissionCategory {
            [XmlAttribute("missionCategoryName")]
            public string missionCategoryName;

            [XmlElement("mission")]
            public List<DailyMissionDescription> missionsList;
        }
        /// <summary>
        /// Template for one daily mission. The three count fields say how many distinct maps,
        /// enemies and player characters RefreshDailyMissions draws, and the play rewards become
        /// first-play rewards.
        /// </summary>
        public class DailyMissionDescription {
            [XmlAttribute("missionId")]
            public string missionId = string.Empty;

            [XmlAttribute("missionParameter")]
            public int missionParameter;

            [XmlAttribute("missionTime")]
            public int missionTime;

            [XmlAttribute("missionType")]
            public string missionType = string.Empty;

            [XmlAttribute("enemySpawnInterval")]
            public int enemySpawnInterval;

            [XmlAttribute("mapsCount")]
            public int mapsCount;

            [XmlAttribute("enemyCharactersCount")]
            public int enemyCharactersCount;

            [XmlAttribute("playerCharactersCount")]
            public int playerCharactersCount;

            [XmlAttribute("playReward")]
            public int playReward;

            [XmlAttribute("playRewardWithAd")]
            public int playRewardWithAd;

            [XmlAttribute("enemyDifficulty")]
            public int enemyDifficulty;
        }


        //===== difficulty
        public class Difficulty {
            [XmlElement("difficultyAI")]
            public AIDifficultyGameType AIDifficulty;
        }
        /// <summary>
        /// The two game-type fields are indexes into difficultySettingsList, resolved through
        /// GetAIDifficultySettings.
        /// </summary>
        public class AIDifficultyGameType {
            [XmlAttribute("kingOfTheHillDifficulty")]
            public int kingOfTheHillDifficulty;

            [XmlAttribute("quickMatchDifficulty")]
            public int quickMatchDifficulty;

            [XmlElement("difficultySettings")]
            public List<AIDifficultySettings> difficultySettingsList;
        }
        /// <summary>
        /// Field defaults apply when an attribute is missing from the XML, because the serializer
        /// only overwrites what it finds.
        /// </summary>
        public class AIDifficultySettings {
            [XmlAttribute("difficultyLvl")]
            public int difficultyLvl;

            [XmlAttribute("seeDistanceMultiplier")]
            public float seeDistanceMultiplier = 1f;

            [XmlAttribute("accuracyDeviation")]
            public float accuracyDev;

            [XmlAttribute("targetDeviation")]
            public float targetDev;

            [XmlAttribute("decisionPeriod")]
            public float decisionPeriod;

            [XmlAttribute("useSpeedBoost")]
            public bool useBoost = true;
        }


        //===== iap
        public class Iap {
            [XmlElement("iapList")]
            public IapDestriptionList iapList;
        }
        public class IapDestriptionList {
            [XmlElement("iapItem")]
            public List<IapDescription> iap;
        }
        /// <summary>
        /// All three values are kept as text.
        /// </summary>
        public class IapDescription {
            [XmlAttribute("shopId")]
            public string shopId = string.Empty;

            [XmlAttribute("likeValue")]
            public string likeValue = string.Empty;

            [XmlAttribute("purchased")]
            public string purchased = string.Empty;
        }


        //===== missions
        public class MissionData {
            [XmlElement("missions")]
            public MissionCategories missions;
        }
        public class MissionCategories {
            [XmlElement("missionCategory")]
            public List<MissionCategory> missionCategoriesList;
        }
        /// <summary>
        /// missionCategoryUnlockCount is the completed-mission count needed to open this category;
        /// CheckIfNextCategoryCanBeUnlocked checks it against the count passed in for the category
        /// before it.
        /// </summary>
        public class MissionCategory {
            [XmlAttribute("missionCategoryName")]
            public string missionCategoryName;

            [XmlAttribute("missionCategoryUnlockCount")]
            public int missionCategoryUnlockCount;

            [XmlElement("mission")]
            public List<MissionDescription> missionsList;
        }
        /// <summary>
        /// Shared by regular missions from config and by daily missions stored in the profile.
        /// First-play rewards apply to UNLOCKED and SKIPPED missions, replay rewards to COMPLETED
        /// ones.
        /// </summary>
        public class MissionDescription {
            [XmlAttribute("missionId")]
            public string missionId = string.Empty;

            [XmlAttribute("missionName")]
            public string missionName = string.Empty;

            [XmlAttribute("missionParameter")]
            public int missionParameter;

            [XmlAttribute("missionTime")]
            public int missionTime;

            [XmlAttribute("missionType")]
            public string missionType = string.Empty;

            [XmlAttribute("enemySpawnInterval")]
            public int enemySpawnInterval;

            [XmlAttribute("firstPlayReward")]
            public int firstPlayReward;

            [XmlAttribute("firstPlayRewardWithAd")]
            public int firstPlayRewardWithAd;

            [XmlAttribute("replayReward")]
            public int replayReward;

            [XmlAttribute("replayRewardWithAd")]
            public int replayRewardWithAd;

            [XmlAttribute("missionMod")]
            public int missionMod;

            [XmlElement("playerCharacters")]
            public MissionUnlocks playerCharacters;

            [XmlElement("enemyCharacters")]
            public MissionUnlocks enemyCharacters;

            [XmlElement("availableLevels")]
            public MissionUnlocks availableLevels;

            [XmlAttribute("enemyDifficulty")]
            public int enemyDifficulty;
        }

        /// <summary>
        /// When useUserItemsCollection is false the idsList gives the allowed ids;
        /// RefreshDailyMissions always fills it that way.
        /// </summary>
        public class MissionUnlocks {
            [XmlAttribute("useUserItemsCollection")]
            public bool useUserItemsCollection;

            [XmlElement("missionUnlock")]
            public List<MissionUnlockId> idsList;
        }
        public class MissionUnlockId {
            [XmlAttribute("id")]
            public string UnlockId;
        }

        //==== weapon
        public class Weapons {
            [XmlElement("weaponsList")]
            public WeaponDescriptionList weaponsList;
        }
        public class WeaponDescriptionList {
            [XmlElement("weapon")]
            public List<WeaponDescription> weapon;
        }
        /// <summary>
        /// weaponId must name an ItemManager.Weapon member, ignoring case; RANDOM_UNLOCKED makes
        /// GetCharacterWeapon pick another entry.
        /// </summary>
        public class WeaponDescription {
            [XmlAttribute("characterId")]
            public string characterId = string.Empty;

            [XmlAttribute("weaponId")]
            public string weaponId = string.Empty;
        }
        #endregion //config model
        #endregion //classes

        #region viewer
        /// <summary>
        /// Starts with no config; LazyLoadConfigData points it at the loaded record.
        /// </summary>
        private ConfigDataViewer _configDataViewer = new ConfigDataViewer(null);
        public ConfigDataViewer Viewer {
            get {
                return _configDataViewer;
            }
        }

        /// <summary>
        /// Queries over the loaded config. Searches are linear scans in list order, so the first
        /// match wins when ids repeat. A miss returns a neutral value such as null, empty text, 0
        /// or cyan instead of throwing.
        /// </summary>
        public class ConfigDataViewer {
            #region References
            private ConfigData _configRawData;
            #endregion //References

            #region Setup
            public ConfigDataViewer(ConfigData configRawData) {
                RefreshReferences(configRawData);
            }

            public void RefreshReferences(ConfigData configRawData) {
                _configRawData = configRawData;
            }

            public bool IsInitialized() {
                if (_configRawData == null) {
                    return false;
                }
                return true;
            }
            #endregion //Setup


            public int GetLotterySoftPrice() {
                return _configRawData.economyData.lotteryPrice.lotterySoftPrice;
            }

            public int GetObjectivePointsBonusSoft() {
                return _configRawData.economyData.objectivePointsBonus.objectivePointsBonusSoft;
            }

            public int GetVideoAdBonusSoft() {
                return _configRawData.economyData.viewAdBonus.viewAddBonusSoft;
            }

            /// <summary>
            /// The reward depends on the player's status for the mission: none when locked, replay
            /// rewards when completed, first-play rewards when unlocked or skipped. An id missing
            /// from config also gives 0.
            /// </summary>
            public int GetMissionRewardBonusSoft(string missionId, bool withVideoAd) {
                MissionDescription tempMission = GetMissionDescriptionByID(missionId);
                if (tempMission == null) {
                    return 0;
                }

                switch (Singleton.DataManager.ProfileManager.Viewer.GetMissionStatus(missionId)) {
                    case ProfileDataManager.MissionStatusEnum.LOCKED:
                        return 0;
                    case ProfileDataManager.MissionStatusEnum.COMPLETED:
                        if (withVideoAd) {
                            return tempMission.replayRewardWithAd;
                        } else {
                            return tempMission.replayReward;
                        }
                    case ProfileDataManager.MissionStatusEnum.SKIPPED:
                    case ProfileDataManager.MissionStatusEnum.UNLOCKED:
                        if (withVideoAd) {
                            return tempMission.firstPlayRewardWithAd;
                        } else {
                            return tempMission.firstPlayReward;
                        }
                }

                return 0;
            }

            /// <summary>
            /// Returns the config's own list, not a copy; null for an unknown name.
            /// </summary>
            public List<CollectibleItem> GetItemListFromCategoryByName(string categoryName) {
                foreach (CollectibleCategory category in _configRawData.collectibleData.collections.collectionCategoryList) {
                    if (category.name == categoryName) {
                        return category.categoryItemsList;
                    }
                }

                return null;
            }

            /// <summary>
            /// Returns empty text when no category holds the item.
            /// </summary>
            public string GetItemCategoryName(string itemID) {
                foreach (CollectibleCategory category in _configRawData.collectibleData.collections.collectionCategoryList) {
                    foreach (CollectibleItem item in category.categoryItemsList) {
                        if (item.collectibleId == itemID) {
                            return category.name;
                        }
                    }
                }

                return string.Empty;
            }
            //==== dlc
            public CollectibleItem GetItemDescAndCollectionNameById(string itemId, out string collectionName) {
                // Sets collectionName to "undefined" when nothing is found, so the out value is
                // always assigned.
                foreach (CollectibleCategory category in _configRawData.collectibleData.collections.collectionCategoryList) {
                    foreach (CollectibleItem item in category.categoryItemsList) {
                        if (item.collectibleId == itemId) {
                            collectionName = category.name;
                            return item;
                        }
                    }
                }
                collectionName = "undefined";
                return null;
            }
            //==== dlc

            public CollectibleItem GetItemDescFromCollectionById(string itemId, string collectionName) {
                // Searches only inside the named collection.
                foreach (CollectibleCategory collection in _configRawData.collectibleData.collections.collectionCategoryList) {
                    if (collection.name == collectionName) {
                        foreach (CollectibleItem item in collection.categoryItemsList) {
                            if (item.collectibleId == itemId) {
                                collectionName = collection.name;
                                return item;
                            }
                        }
                    }
                }
                return null;
            }

            /// <summary>
            /// Both outputs are 0 for an unknown tier.
            /// </summary>
            public void GetItemCraftingStatsByTier(int tier, out int matsToCraft, out int matsToReclaim) {
                foreach (CollectibleTier tiers in _configRawData.collectibleData.tiers.collectibleTiers) {
                    if (tiers.tier == tier) {
                        matsToCraft = tiers.matsToCreate;
                        matsToReclaim = tiers.matsToReclaim;
                        return;
                    }
                }

                matsToCraft = 0;
                matsToReclaim = 0;
                return;
            }

            /// <summary>
            /// Returns cyan for an unknown tier; the secondary getter below follows the same rule.
            /// </summary>
            public Color GetPrimaryColorFromTier(int tier) {
                foreach (CollectibleTier tiers in _configRawData.collectibleData.tiers.collectibleTiers) {
                    if (tiers.tier == tier) {
                        return Usefull.Color.Color256(tiers.tierPrimaryColor.R, tiers.tierPrimaryColor.G, tiers.tierPrimaryColor.B, tiers.tierPrimaryColor.A);
                    }
                }

                return Color.cyan;
            }

            public Color GetSecondaryColorFromTier(int tier) {
                foreach (CollectibleTier tiers in _configRawData.collectibleData.tiers.collectibleTiers) {
                    if (tiers.tier == tier) {
                        return Usefull.Color.Color256(tiers.tierSecondaryColor.R, tiers.tierSecondaryColor.G, tiers.tierSecondaryColor.B, tiers.tierSecondaryColor.A);
                    }
                }

                return Color.cyan;
            }

            public CollectibleTier GetTierDataById(int tier) {
                foreach (CollectibleTier tiers in _configRawData.collectibleData.tiers.collectibleTiers) {
                    if (tiers.tier == tier) {
                        return tiers;
                    }
                }

                return null;
            }

            /// <summary>
            /// Index into the config order; null once the index reaches the category count.
            /// </summary>
            public List<MissionDescription> GetMissionListByCategoryNumber(int categoryNumber) {
                if (_configRawData.missionData.missions.missionCategoriesList.Count > categoryNumber) {
                    return _configRawData.missionData.missions.missionCategoriesList[categoryNumber].missionsList;
                }

                return null;
            }

            public List<MissionCategory> GetMissionCategoryList() {
                return this._configRawData.missionData.missions.missionCategoriesList;
            }

            public MissionDescription GetMissionDescriptionByID(string missionID) {
                foreach (MissionCategory category in _configRawData.missionData.missions.missionCategoriesList) {
                    foreach (MissionDescription mission in category.missionsList) {
                        if (mission.missionId == missionID) {
                            return mission;
                        }
                    }
                }

                return null;
            }

            public string GetMissionCategoryByMissionID(string missionID) {
                foreach (MissionCategory category in _configRawData.missionData.missions.missionCategoriesList) {
                    foreach (MissionDescription mission in category.missionsList) {
                        if (mission.missionId == missionID) {
                            return category.missionCategoryName;
                        }
                    }
                }

                return null;
            }

            /// <summary>
            /// Returns the category index; an unknown mission also gives 0, the same as one in the
            /// first category.
            /// </summary>
            public int GetMissionCategoryNumberByMissionID(string missionID) {
                for (int i = 0; i < _configRawData.missionData.missions.missionCategoriesList.Count; i++) {
                    MissionCategory category = _configRawData.missionData.missions.missionCategoriesList[i];
                    foreach (MissionDescription mission in category.missionsList) {
                        if (mission.missionId == missionID) {
                            return i;
                        }
                    }
                }

                return 0;
            }

            /// <summary>
            /// Next mission in the same category, or empty text when the current one is last or not
            /// found; it never moves on to the next category.
            /// </summary>
            public string GetNextMissionId(string currentMissionID, string currentMissionCategoryId) {
                foreach (MissionCategory category in _configRawData.missionData.missions.missionCategoriesList) {
                    if (category.missionCategoryName == currentMissionCategoryId) {
                        for (int missionNumber = 0; missionNumber < category.missionsList.Count; missionNumber++) {
                            if (category.missionsList[missionNumber].missionId == currentMissionID) {
                                if (missionNumber + 1 < category.missionsList.Count) {
                                    return category.missionsList[missionNumber + 1].missionId;
                                } else {
                                    return string.Empty;
                                }
                            }
                        }
                    }
                }

                return string.Empty;
            }

            /// <summary>
            /// True when the completed count reaches the unlock count of the category after the
            /// named one. With categories A then B, where B requires 5, passing A with 5 gives true
            /// and with 4 false; the last category or an unknown name gives false.
            /// </summary>
            public bool CheckIfNextCategoryCanBeUnlocked(string currentMissionCategory, int missionCompletedCount) {
                for (int categoryNumber = 0; categoryNumber < _configRawData.missionData.missions.missionCategoriesList.Count; categoryNumber++) {
                    if (_configRawData.missionData.missions.missionCategoriesList[categoryNumber].missionCategoryName == currentMissionCategory) {
                        if (categoryNumber + 1 < _configRawData.missionData.missions.missionCategoriesList.Count) {
                            if (missionCompletedCount >= _configRawData.missionData.missions.missionCategoriesList[categoryNumber + 1].missionCategoryUnlockCount) {
                                return true;
                            } else {
                                return false;
                            }
                        } else {
                            return false;
                        }
                    }
                }

                return false;
            }


            /// <summary>
            /// Finds the first entry for the character and parses its weaponId, ignoring case. For
            /// RANDOM_UNLOCKED it draws entries from the whole list with UnityEngine.Random until
            /// one is not RANDOM_UNLOCKED, so the list must hold at least one fixed weapon. A
            /// character without an entry gets __NONE.
            /// </summary>
            public ItemManager.Weapon GetCharacterWeapon(string characterId) {
                foreach (WeaponDescription weaponInfo in _configRawData.weaponData.weaponsList.weapon) {
                    if (weaponInfo.characterId == characterId) {
                        ItemManager.Weapon weaponEnum = (ItemManager.Weapon)Enum.Parse(typeof(ItemManager.Weapon), weaponInfo.weaponId, true);
                        if (weaponEnum == ItemManager.Weapon.RANDOM_UNLOCKED) {
                            //pick any weapon that is not itself a random entry
                            WeaponDescription randomWeaponInfo;
                            do {
                                randomWeaponInfo = _configRawData.weaponData.weaponsList.weapon[UnityEngine.Random.Range(0, _configRawData.weaponData.weaponsList.weapon.Count)];
                            } while ((ItemManager.Weapon)Enum.Parse(typeof(ItemManager.Weapon), randomWeaponInfo.weaponId, true) == ItemManager.Weapon.RANDOM_UNLOCKED);

                            return (ItemManager.Weapon)Enum.Parse(typeof(ItemManager.Weapon), randomWeaponInfo.weaponId, true);
                        } else {
                            return weaponEnum;
                        }
                    }
                }

                return ItemManager.Weapon.__NONE;
            }

            //============================================ Shop list ====
            public List<IapDescription> GetShopList() {
                return _configRawData.iapData.iapList.iap;
            }

            /// <summary>
            /// Every shop id except the internal advert entry, in config order.
            /// </summary>
            public List<string> GetPurchaseIds() {
                List<string> purchaseIds = new List<string>();
                foreach (IapDescription iap in _configRawData.iapData.iapList.iap) {
                    if (iap.shopId != "SPECIAL_INTERNAL_AD") {  //advert is not listed as shop item
                        purchaseIds.Add(iap.shopId);
                    }
                }

                return purchaseIds;
            }

            /// <summary>
            /// Returns the purchased attribute as text, or "0" for an unknown id.
            /// </summary>
            public string GetPurchaseQuantity(string shopId) {
                foreach (IapDescription iap in _configRawData.iapData.iapList.iap) {
                    if (iap.shopId == shopId) {
                        return iap.purchased;
                    }
                }

                return "0";
            }

            //============================================ daily missions ====

            public int GetDailyMissionsCategoryCount() {
                return _configRawData.dailyMissionData.dailyMissionCategoriesList.Count;
            }

            /// <summary>
            /// Out-of-range numbers fall back to category 0 rather than throwing.
            /// </summary>
            public List<DailyMissionDescription> GetDailyMissionsInCategory(int categoryNumber) {
                if (categoryNumber < 0 || categoryNumber >= _configRawData.dailyMissionData.dailyMissionCategoriesList.Count) {
                    categoryNumber = 0;
                }

                return _configRawData.dailyMissionData.dailyMissionCategoriesList[categoryNumber].missionsList;
            }

            public string GetTutorialLotteryPrize() {
                return _configRawData.economyData.tutorialPrize.itemID;
            }

            /// <summary>
            /// An out-of-range level logs a warning and uses level 0.
            /// </summary>
            public AIDifficultySettings GetAIDifficultySettings(int iDifficultyLvl) {
                if (iDifficultyLvl < 0 || iDifficultyLvl >= _configRawData.difficultyData.AIDifficulty.difficultySettingsList.Count) {
                    DebugUtils.LogWarning("Difficulty lvl out of range = " + iDifficultyLvl);
                    iDifficultyLvl = 0;
                }

                return _configRawData.difficultyData.AIDifficulty.difficultySettingsList[iDifficultyLvl];
            }

            public AIDifficultySettings GetAIDifficultySettingsForKOTH() {
                int kothDifficultyLvl = _configRawData.difficultyData.AIDifficulty.kingOfTheHillDifficulty;
                AIDifficultySettings settings = GetAIDifficultySettings(kothDifficultyLvl);
                return settings;
            }

            public AIDifficultySettings GetAIDifficultySettingsForQuickMatch() {
                int quickMatchDifficultyLvl = _configRawData.difficultyData.AIDifficulty.quickMatchDifficulty;
                AIDifficultySettings settings = GetAIDifficultySettings(quickMatchDifficultyLvl);
                return settings;
            }

            #region DLC stuff
            /// <summary>
            /// Parses each configured statType as a StatsManager.EStatType, ignoring case, and
            /// returns the first match. Every configured type must name a member, since Enum.Parse
            /// throws on unknown names.
            /// </summary>
            public SimpleStat GetStatDataFromConfig(StatsManager.EStatType type) {
                foreach (SimpleStat statData in _configRawData.playerStatsData.simpleStats) {
                    StatsManager.EStatType dataType = (StatsManager.EStatType)Enum.Parse(typeof(StatsManager.EStatType), statData.statType, true);

                    if (dataType == type)
                        return statData;
                }

                return null;
            }
            #endregion

            public int GetMinTimeBetweenAds() {
                return _configRawData.economyData.minTimeBeetwenAds.minimalTimeBeetwenAds;
            }
        }
        #endregion //viewer
        #endregion //config managers
    }

    #region prefabs loader
    /// <summary>
    /// Loads prefabs by id from the resource folders in PathData; Resources.Load returns null when
    /// nothing exists at that path.
    /// </summary>
    public class PrefabsLoader {
        public UnityEngine.Object LoadCharacterPrefab(string characterId) {
            UnityEngine.Object characterPrefab = Resources.Load(PathData.PrefabDataCharacterPath + characterId);
            return characterPrefab;
        }

        public UnityEngine.Object LoadWeaponPrefab(string weaponId) {
            UnityEngine.Object weaponPrefab = Resources.Load(PathData.PrefabDataWeaponsPath + weaponId);
            return weaponPrefab;
        }
    }
    #endregion
}
