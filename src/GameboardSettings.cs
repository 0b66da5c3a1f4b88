/*
 * Keeps the puzzle board's shape, size and rotation choices and the current board configuration in
 * static state, persisted under SharedData settings keys. The static constructor loads a
 * SettingsConfig, then builds the default GameboardConfig from it; each shape, size or rotation a
 * GameboardConfig is given is passed back to that SettingsConfig, which stores it only while the
 * setting is user-controlled. UpdateSettingsConfig lets server values override settings marked
 * Server. Static helpers map shapes and sizes to collection names, grid dimensions, piece counts
 * and sprite name formats.
 */
using UnityEngine;
using System.Collections.Generic;
using UPJ.Internal.Utils;

public class GameboardSettings  {

    /// <summary>
    /// Stored as ints under PREF_SHAPE, so renumbering would make stored values map to other
    /// shapes; Classic, the default, is 1.
    /// </summary>
    public enum GameShape
    {
        Classic = 1,
        Rectangle,
        Wave
    }

    /// <summary>
    /// Values run 1 to 10 in order and are stored as ints under PREF_SIZE, so _7x9, the default, is
    /// 3; renumbering would remap sizes already stored.
    /// </summary>
    public enum GameSize
    {
        _3x4 = 1,
        _6x7,
        _7x9,
        _9x11,
        _10x12,
        _12x14,
        _14x16,
        _16x18,
        _18x20,
        _20x22,     
    }

    public enum SettingType
    {
        User, // def 
        Server,
    }

    public enum PictureType
    {
        Except,
        Pack,
        OwnCamera,
        OwnLibrary,
        Facebook,
        Daily
    }

    const string PREF_THEME_INDEX = "s_theme_index";
    const string PREF_SHAPE = "s_gb_shape";
    const string PREF_SHAPE_TYPE = "s_gb_shape_type";
    const string PREF_SIZE = "s_gb_size";
    const string PREF_SIZE_TYPE = "s_gb_size_type";
    const string PREF_ROTATION = "s_gb_rotation";
    const string PREF_ROTATION_TYPE = "s_gb_rotation_type";

    const string classicJson = "classic";
    const string rectJson = "rect";
    const string waveJson = "wave";

    const string size3x4 = "_3x4";
    const string size6x7 = "_6x7";
    const string size7x9 = "_7x9";
    const string size9x11 = "_9x11";
    const string size10x12 = "_10x12";
    const string size12x14 = "_12x14";
    const string size14x16 = "_14x16";
    const string size16x18 = "_16x18";
    const string size18x20 = "_18x20";
    const string size20x22 = "_20x22";
   
    /// <summary>
    /// settingConfig must be assigned before config is built, since GameboardConfig constructors
    /// and setters read and update it.
    /// </summary>
    private static SettingsConfig settingConfig;
    private static GameboardConfig config;
    private static List<Color> themeColors;

    /// <summary>
    /// Order matters: new GameboardConfig() reads settingConfig.shape, size and rotation and calls
    /// its Update methods, so building it first would fail on a null settingConfig.
    /// </summary>
    static GameboardSettings()
    {
        settingConfig = SettingsConfig.Load();
        config = new GameboardConfig();
        themeColors = new List<Color>
        {
            new Color(1f, 1f, 1f),
            new Color(0.5f, 0.5f, 0.5f),
            new Color(0f, 0.5411765f, 0.5647059f),
            new Color(0.43529412f, 0.7882353f, 0.4862745f),
            new Color(0f, 1f, 1f),
            new Color(0f, 0.7529412f, 1f),
            new Color(0.11372549f, 0.45490196f, 0.59607846f),
            new Color(1f, 0.45490196f, 0.59607846f),
            new Color(0.59607846f, 0.2627451f, 0.11372549f),
            new Color(1f, 0.43137255f, 0.50196075f),
            new Color(0.7647059f, 0.5411765f, 1f)
        };
    }

    /// <summary>
    /// The current board configuration; the Set methods replace the object, so a reference taken
    /// earlier keeps the old values.
    /// </summary>
    public static GameboardConfig Config{
        get{
            return config;
        }
    }
    public static bool ThemeColorIndexWasChanged { get; set; }
    public static int ThemeColorIndex {
        get{
            return SharedData.SettingsGetInt(PREF_THEME_INDEX, 0u);
        }
        set{
            SharedData.SettingsSetInt(PREF_THEME_INDEX, value);
        }
    }
    /// <summary>
    /// Clamps the index into the colour list, stores the clamped value and returns its colour; with
    /// 11 colours, 15 becomes 10 and -2 becomes 0.
    /// </summary>
    public static Color SyncThemeColor(int index)
    {
        index = Mathf.Clamp(index, 0, themeColors.Count-1);
        ThemeColorIndex = index;
        return themeColors[index];  
    }
    /// <summary>
    /// Merges server-supplied settings into the stored SettingsConfig only; the current Config
    /// keeps its active shape, size and rotation until a new one is built.
    /// </summary>
    public static void UpdateSettingsConfig(SettingsConfig config) {
        settingConfig.UpdateSettingConfig(config);
    }

    /// <summary>
    /// Joins the shape prefix and size suffix, e.g. Classic with _7x9 gives "classic_7x9"; an
    /// unlisted value adds nothing, so two unlisted values give an empty string.
    /// </summary>
    public static string GetCollectionName(GameShape activeGameShape, GameSize activeGameSize){
        var cName = string.Empty;
        switch (activeGameShape)
        {
            case GameShape.Classic:
                cName += classicJson;
                break;
            case GameShape.Rectangle:
                cName += rectJson;
                break;
            case GameShape.Wave:
                cName += waveJson;
                break;
        }
        switch (activeGameSize)
        {
            case GameSize._3x4:
                cName += size3x4;
                break;
            case GameSize._6x7:
                cName += size6x7;
                break;
            case GameSize._7x9:
                cName += size7x9;
                break;
            case GameSize._9x11:
                cName += size9x11;
                break;
            case GameSize._10x12:
                cName += size10x12;
                break;
            case GameSize._12x14:
                cName += size12x14;
                break;
            case GameSize._14x16:
                cName += size14x16;
                break;
            case GameSize._16x18:
                cName += size16x18;
                break;
            case GameSize._18x20:
                cName += size18x20;
                break;
            case GameSize._20x22:
                cName += size20x22;
                break;
        }
        UnityEngine.Debug.Log("cn: " + cName);
        return cName;
    }

    /// <summary>
    /// Returns the suffix pattern for piece sprite names, its width set by the capacity from
    /// GameSizeValues. For Rectangle the suffix is literal, such as "_01" for capacity 2; other
    /// shapes get a zero-padded placeholder, so "_{0:000}" formatted with 7 gives "_007". Capacity
    /// outside 1 to 3 returns an empty string.
    /// </summary>
    public static string GetSpriteFormatNames(int capacity, GameShape activeGameShape)
    {
        var spriteFormat = string.Empty;
        if (activeGameShape == GameShape.Rectangle)
        {
            switch (capacity)
            {
                case 1:
                    spriteFormat = "_1";
                    break;
                case 2:
                    spriteFormat = "_01";
                    break;
                case 3:
                    spriteFormat = "_001";
                    break;
            }
        }
        else
        {
            switch (capacity)
            {
                case 1:
                    spriteFormat = "_{0:0}";
                    break;
                case 2:
                     spriteFormat = "_{0:00}";
                    break;
                case 3:
                    spriteFormat = "_{0:000}";
                    break;
            }
        }
        return spriteFormat;
    }
    /// <summary>
    /// Sets columns, rows and digit capacity; capacity is 2 up to 9x11 (at most 99 pieces) and 3
    /// from 10x12 (120 pieces and more). An unlisted size leaves all three ref arguments unchanged.
    /// </summary>
    public static void GameSizeValues(GameSize gameSize, ref int xGrid, ref int yGrid, ref int capacity)
    {
        switch (gameSize)
        {
            case GameSize._3x4:
                xGrid = 3;
                yGrid = 4;
                capacity = 2;
                break;
            case GameSize._6x7:
                xGrid = 6;
                yGrid = 7;
                capacity = 2;
                break;
            case GameSize._7x9:
                xGrid = 7;
                yGrid = 9;
                capacity = 2;
                break;
            case GameSize._9x11:
                xGrid = 9;
                yGrid = 11;
                capacity = 2;
                break;
            case GameSize._10x12:
                xGrid = 10;
                yGrid = 12;
                capacity = 3;
                break;
            case GameSize._12x14:
                xGrid = 12;
                yGrid = 14;
                capacity = 3;
                break;
            case GameSize._14x16:
                xGrid = 14;
                yGrid = 16;
                capacity = 3;
                break;
            case GameSize._16x18:
                xGrid = 16;
                yGrid = 18;
                capacity = 3;
                break;
            case GameSize._18x20:
                xGrid = 18;
                yGrid = 20;
                capacity = 3;
                break;
            case GameSize._20x22:
                xGrid = 20;
                yGrid = 22;
                capacity = 3;
                break;
        }
    }
    /// <summary>
    /// Multiplies columns by rows, e.g. _6x7 gives 42; an unlisted size keeps the zero starting
    /// values and returns 0.
    /// </summary>
    public static int GameSizeToPieceCount(GameSize gameSize)
    {
        int xGrid = 0;
        int yGrid = 0;
        int capacity = 0;
        GameSizeValues(gameSize,ref xGrid,ref yGrid,ref capacity);
        return xGrid * yGrid;
    }

	/// <summary>
	/// The board being played: picture source, pack, save and picture ids, and the active shape,
	/// size and rotation, whose private setters also pass each value to settingConfig.
	/// </summary>
	public class GameboardConfig
    {
        /// <summary>
        /// Starts from the stored settings with pack picture 1 and pack and save ids of -1, the
        /// save id ClearSaveId and the next-picture methods also reset to.
        /// </summary>
        public GameboardConfig()
        {
            ActiveGameShape = settingConfig.shape;
            ActiveGameSize = settingConfig.size;
            PictureType = PictureType.Pack;
            ActivePackId = -1;
            ActivePictureId = 1;
            ActiveSaveId = -1;
            ActiveRotation = settingConfig.rotation;
        }
        public GameboardConfig(int packId, int pictureId, PictureType pictureType, string path)
        {
            ActiveGameShape = settingConfig.shape;
            ActiveGameSize = settingConfig.size;
            PictureType = pictureType;
            ActivePackId = packId;
            ActivePictureId = pictureId;
            ActiveSaveId = -1;
            ActiveRotation = settingConfig.rotation;
            PicturePath = path;
        }
        /// <summary>
        /// Restores a saved board: shape, size and rotation come from the save and, through the
        /// setters, replace stored settings marked User; the type is fixed to Pack with pack id -1.
        /// </summary>
        public GameboardConfig(int saveId, int pictureId, string path, GameShape shape, GameSize size, bool rotation)
        {
            ActiveGameShape = shape;
            ActiveGameSize = size;
            PictureType = PictureType.Pack;
            ActivePackId = -1;
            ActivePictureId = pictureId;
            ActiveSaveId = saveId;
            ActiveRotation = rotation;
            PicturePath = path;
        }
        public GameboardConfig(int packId, int saveId, int pictureId, string path, GameShape shape, GameSize size, PictureType type, bool rotation)
        {
            ActiveGameShape = shape;
            ActiveGameSize = size;
            PictureType = type;
            ActivePackId = packId;
            ActivePictureId = pictureId;
            ActiveSaveId = saveId;
            ActiveRotation = rotation;
            PicturePath = path;
        }

        public GameboardConfig(int packId, int saveId, int pictureId, string path, GameShape shape, GameSize size, PictureType type, bool rotation, int dailyId)
        {
            ActiveGameShape = shape;
            ActiveGameSize = size;
            PictureType = type;
            ActivePackId = packId;
            ActivePictureId = pictureId;
            ActiveSaveId = saveId;
            ActiveRotation = rotation;
            PicturePath = path;
            DailyId = dailyId;
        }

        GameShape activeGameShape;
        /// <summary>
        /// Every assignment, including those in constructors, calls settingConfig.UpdateShape,
        /// which stores the shape only when shapeType is User.
        /// </summary>
        public GameShape ActiveGameShape {
            get{
                return activeGameShape;
            }
            private set
            {
                activeGameShape = value;
                settingConfig.UpdateShape(activeGameShape);
            }
        }
        /// <summary>
        /// activeGameSize and activeRotation are public fields, so writing them directly skips the
        /// settings update their properties make.
        /// </summary>
        public GameSize activeGameSize;
        public GameSize ActiveGameSize {
            get
            {
                return activeGameSize;
            }
            private set
            {
                activeGameSize = value;
                settingConfig.UpdateSize(activeGameSize);
            }
        }
        public bool activeRotation;
        public bool ActiveRotation {
            get
            {
                return activeRotation;
            }
            private set
            {
                activeRotation = value;
                settingConfig.UpdateRotation(activeRotation);
            }
        }
        public PictureType PictureType { get; private set;}
        public int ActivePackId { get; private set; }
        public int ActiveSaveId { get; private set; }
        public int ActivePictureId { get; private set; }
        /// <summary>
        /// Not set by any constructor, so each new configuration starts with them null and values
        /// assigned earlier are lost when a Set method replaces Config.
        /// </summary>
        public string ActivePackIdForAnalytics { get; set; }
        public string ActivePictureIdForAnalytics { get; set; }
        public string PicturePath { get; private set; }
        public int DailyId { get; private set; }
        public void UpdateShape(GameShape shape) {
            ActiveGameShape = shape;
        }
        public void UpdateSize(GameSize size){
            ActiveGameSize = size;
        }
        public void UpdateRotation(bool isOn){
            ActiveRotation = isOn;
        }
        public void ClearSaveId() {
            ActiveSaveId = -1;
        }
        /// <summary>
        /// Moves to another picture and clears the save id, keeping the picture type, pack, shape,
        /// size and rotation.
        /// </summary>
        public void NextPicture(int pictureId, string path) {
            ActiveSaveId = -1;
            ActivePictureId = pictureId;
            PicturePath = path;
        }
        public void NextPackPickture(int packId, int pictureId, string path)
        {
            ActiveSaveId = -1;
            PictureType = PictureType.Pack;
            ActivePackId = packId;
            ActivePictureId = pictureId;
            PicturePath = path;
        }
        public void UpdateDailyPackInfo(int pictureId, string filePath) {
            PicturePath = filePath;
            ActivePictureId = pictureId;
        }
    }

    /// <summary>
    /// Persisted board settings plus, for each, whether the user or the server controls it; static
    /// properties wrap the SharedData keys and the instance fields mirror them in memory.
    /// </summary>
    public class SettingsConfig
    {
        public GameShape shape;
        public SettingType shapeType;
        public GameSize size;
        public SettingType sizeType;
        public bool rotation;
        public SettingType rotationType;

        /// <summary>
        /// Defaults passed to the settings reads. The type defaults cast to SettingType: 1 is
        /// Server for shape and size, 0 is User for rotation.
        /// </summary>
        const GameShape DEFAULT_SHAPE = GameShape.Classic;
        const GameSize DEFAULT_SIZE = GameSize._7x9;
        const bool DEFAULT_ROTATION_ON = false;
        const uint DEFAULT_SHAPE_TYPE = 1;
        const uint DEFAULT_SIZE_TYPE = 1;
        const uint DEFAULT_ROTATION_TYPE = 0;

        /// <summary>
        /// Shape and Size store enum ints; the defaults passed are 1 for Classic and 3 for _7x9.
        /// </summary>
        static int Shape
        {
            get{
                return SharedData.SettingsGetInt(PREF_SHAPE, (uint)DEFAULT_SHAPE);
            }
            set{
                SharedData.SettingsSetInt(PREF_SHAPE, value);
            }
        }

        static int ShapeType
        {
            get{
                return SharedData.SettingsGetInt(PREF_SHAPE_TYPE, DEFAULT_SHAPE_TYPE);
            }
            set{
                SharedData.SettingsSetInt(PREF_SHAPE_TYPE, value);
            }
        }

        static int Size
        {
            get{
                return SharedData.SettingsGetInt(PREF_SIZE, (uint)DEFAULT_SIZE);
            }
            set{
                SharedData.SettingsSetInt(PREF_SIZE, value);
            }
        }
        static int SizeType
        {
            get{
                return SharedData.SettingsGetInt(PREF_SIZE_TYPE, DEFAULT_SIZE_TYPE);
            }
            set{
                SharedData.SettingsSetInt(PREF_SIZE_TYPE, value);
            }
        }

        static bool Rotation
        {
            get{
                return SharedData.SettingsGetBool(PREF_ROTATION, DEFAULT_ROTATION_ON);
            }
            set{
                SharedData.SettingsSetBool(PREF_ROTATION, value);
            }
        }
        static int RotationType
        {
            get{
                return SharedData.SettingsGetInt(PREF_ROTATION_TYPE, DEFAULT_ROTATION_TYPE);
            }
            set{
                SharedData.SettingsSetInt(PREF_ROTATION_TYPE, value);
            }
        }

        /// <summary>
        /// Sets only the values; the three type fields keep their default, User, which is 0. Load's
        /// initializer overwrites all six after this runs.
        /// </summary>
        public SettingsConfig() {
            shape = DEFAULT_SHAPE;
            size = DEFAULT_SIZE;
            rotation = DEFAULT_ROTATION_ON;
        }

        /// <summary>
        /// Reads each stored value and type and casts the ints back to enums; when every read
        /// yields its default, shape and size come back Server-controlled and rotation
        /// User-controlled.
        /// </summary>
        public static SettingsConfig Load() {
            Debug.Log("loading game settings");
            var config = new SettingsConfig {
                shape = (GameShape)Shape,
                shapeType = (SettingType)ShapeType,
                size = (GameSize)Size,
                sizeType = (SettingType)SizeType,
                rotation = Rotation,
                rotationType = (SettingType)RotationType
            };
            return config;
        }

        /// <summary>
        /// For size, shape and rotation alike, takes the incoming value only if its type is Server,
        /// and always takes and stores the incoming type. E.g. sizeType Server with _10x12 sets
        /// size and stores 5; sizeType User keeps the local size but records User, so later
        /// UpdateSize calls store again.
        /// </summary>
        public void UpdateSettingConfig(SettingsConfig newConfig) {
            if(newConfig.sizeType == SettingType.Server) {
                 size = newConfig.size;
                Size = (int)newConfig.size;
            }
            sizeType = newConfig.sizeType;
            SizeType = (int)newConfig.sizeType;

            if(newConfig.shapeType == SettingType.Server) {
                shape = newConfig.shape;
                Shape = (int)newConfig.shape;
            }
            shapeType = newConfig.shapeType;
            ShapeType = (int)newConfig.shapeType;

            if(newConfig.rotationType == SettingType.Server) {
                Rotation = rotation = newConfig.rotation;
            }
            RotationType = (int)newConfig.rotationType;
            rotationType = newConfig.rotationType;
        }

        /// <summary>
        /// Called from GameboardConfig setters, as UpdateShape and UpdateSize below also are; a
        /// change is stored only when the user controls the setting, so a Server-controlled value
        /// stays stored even while a board uses another.
        /// </summary>
        internal void UpdateRotation(bool activeRotation)
        {
            if (rotationType == SettingType.User)
            {
                Rotation = rotation = activeRotation;
            }
        }

        internal void UpdateShape(GameShape activeShape)
        {
            if (shapeType == SettingType.User)
            {
                Shape = (int)activeShape;
                shape = activeShape;
            }
        }

        internal void UpdateSize(GameSize activeSize)
        {
            if(sizeType == SettingType.User)
            {
                Size = (int)activeSize;
                size = activeSize;
            }
        }
    }
    /// <summary>
    /// Inverse of GameSizeToPieceCount: 12, 42, 63, 99, 120, 168, 224, 288, 360 and 440 map to
    /// their sizes; any other count, e.g. 100, falls back to the stored size.
    /// </summary>
    public static GameSize PieceCountToGameSize(int slicing)
    {
        GameSize gameSize = settingConfig.size ;

        switch (slicing)
        {
            case 12:
                gameSize = GameSize._3x4;
                break;
            case 42:
                gameSize = GameSize._6x7;
                break;
            case 63:
                gameSize = GameSize._7x9;
                break;
            case 99:
                gameSize = GameSize._9x11;
                break;
            case 120:
                gameSize = GameSize._10x12;
                break;
            case 168:
                gameSize = GameSize._12x14;
                break;
            case 224:
                gameSize = GameSize._14x16;
                break;
            case 288:
                gameSize = GameSize._16x18;
                break;
            case 360:
                gameSize = GameSize._18x20;
                break;
            case 440:
                gameSize = GameSize._20x22;
                break;
        }
        return gameSize;
    }

    /// <summary>
    /// An id above 0 gives the plugin's picture key as path; otherwise the URL itself is the path
    /// and the id is still passed as picture id. The Daily config has no pack or save and uses the
    /// stored shape, size and rotation.
    /// </summary>
    public static void SetDailyItemConfig(string url, int dailyId)
    {        
        int id = SharedData.FindDailyPicIdByUrl(url);
        string keyname = id > 0 ? UPJPlugin.upjPictureKey(id) : url;

        config = new GameboardConfig(-1, -1,  id, keyname
                                   , settingConfig.shape, settingConfig.size, PictureType.Daily, settingConfig.rotation,dailyId);
    }

    public static void SetPackItemConfig(int packId, int pictureId, PictureType pictureType, string path)
    {
        config = new GameboardConfig(packId, pictureId, pictureType, path);
    }

    /// <summary>
    /// Resumes saved progress; the saved shape, size and rotation also replace stored settings that
    /// are User-controlled.
    /// </summary>
    public static void SetProgressConfig(int packId, ProgressItem.ProgressInfo info) {
        config = new GameboardConfig(packId, info.save_id, info.pictureId, info.keyname, info.shape, info.size, info.picture_type, info.rotation);
    }
    public static void SetPackItemConfig(int packId, int saveId, int pictureId, PictureType pictureType, string path, GameShape shape, GameSize size, bool rotation){
        config = new GameboardConfig(packId, saveId, pictureId, path, shape, size, pictureType, rotation);
    }
}
