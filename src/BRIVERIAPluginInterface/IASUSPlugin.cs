using System.Collections.Generic;

namespace BRIVERIAPluginInterface
{
    /// <summary>
    /// A plug-in asks the main program to show or hide its loading page
    /// </summary>
    public delegate void EventHandlerLoadingPageShow(bool isShow);

    /// <summary>
    /// A plug-in sends its data to the main program when the main program requests it
    /// </summary>
    public delegate void EventHandlerRequestPluginData(string data);

    /// <summary>
    /// A plug-in receives data that the main program broadcasts
    /// </summary>
    public delegate void EventHandlerReceivePluginData(string data);

    /// <summary>
    /// A plug-in receives the main program's new UI theme
    /// </summary>
    public delegate void EventHandlerUIThemeChange(string theme);

    /// <summary>
    /// The only interface that a plug-in exports through MEF
    /// </summary>
    public interface IASUSPlugin
    {
        /// <summary>
        /// Raised by the plug-in to show or hide the main program's loading page
        /// </summary>
        event EventHandlerLoadingPageShow EventAppLoadingPageShow;

        /// <summary>
        /// Raised by the plug-in to hand its data to the main program
        /// </summary>
        event EventHandlerRequestPluginData EventRequestPluginData;

        /// <summary>
        /// The name that a page set's moduleName in ConfigModule.json must match
        /// </summary>
        string GetPluginName();

        /// <summary>
        /// InitDeviceDlls calls this on the dispatcher, and only for function types from 101 to
        /// 199.
        /// </summary>
        void Initial();

        /// <summary>
        /// Called before SetPluginCOMMPath and GetPluginData. The ID is functionType * 1000 +
        /// parent level * 100 + counter, e.g. 110001.
        /// </summary>
        void SetPluginID(int pluginID);

        /// <summary>
        /// The path runs from the root, e.g. MainWindow:SampleDisplay, and adds one colon-separated
        /// name per child level.
        /// </summary>
        void SetPluginCOMMPath(string pluginCOMMPath);

        /// <summary>
        /// Hands the plug-in a JSON command from the sender's function type, e.g. 300 for the main program
        /// </summary>
        void GetPluginData(int functionType, string jsonData);

        /// <summary>
        /// The plug-in's child config as JSON text in the format of ConfigModule.json, empty when it has none
        /// </summary>
        string GetChildPluginPath();

        /// <summary>
        /// Hands the plug-in the plug-ins loaded from its child config, null when there are none
        /// </summary>
        void SetChildPlugin(IEnumerable<IASUSPlugin> childPlugins);

        /// <summary>
        /// This is chained to the host's language event only when the host set its handler before
        /// loading; the same holds for the two callbacks below.
        /// </summary>
        void LanguageChangeCallback(object sender, string languageCode);

        void ReceivePluginDataCallback(string data);

        void UIThemeChangeCallback(string theme);
    }
}
