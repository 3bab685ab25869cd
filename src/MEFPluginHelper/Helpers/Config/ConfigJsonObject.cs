namespace MEFPluginHelper.Helpers.Config
{
    /// <summary>
    /// specify ProArt Def.json file format
    /// </summary>
    public class ConfigJsonObject
    {
        public Item[] Items { get; set; }
    }

    /// <summary>
    /// specify dll item information in ProArt Def.json file
    /// </summary>
    public class Item
    {
        public string dllPath { get; set; }
        public Info[] pageSets { get; set; }
    }

    /// <summary>
    /// specify moduleName and type in ProArt Def.json file
    /// </summary>
    public class Info
    {
        /// <summary>
        /// specify functionType in ProArt Def.json file
        /// </summary>
        public int functionType { get; set; }
        /// <summary>
        /// specify pageControlType in ProArt Def.json file
        /// </summary>
        public int pageControlType { get; set; }
        /// <summary>
        /// the name in ProArt Def.json file must match the name in each dll
        /// </summary>
        public string moduleName { get; set; }
        /// <summary>
        ///  0 : disable, 1 : enable
        ///  if is disable, this plugin will downloaded for not to launch
        /// </summary>
        public int isEnable { get; set; }
    }
}
