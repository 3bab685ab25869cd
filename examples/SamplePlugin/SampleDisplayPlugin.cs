/*
 * Exports one IASUSPlugin through MEF that keeps the COMM path it is given and prints that path
 * with each language code the host broadcasts. Its name is fixed as "SampleDisplay", it reports no
 * child config, and its other callbacks have empty bodies.
 */
using BRIVERIAPluginInterface;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace SamplePlugin
{
    /// <summary>
    /// A sample plug-in that prints what the main program sends it
    /// </summary>
    [Export(typeof(IASUSPlugin))]
    public class SampleDisplayPlugin : IASUSPlugin
    {
        public event EventHandlerLoadingPageShow EventAppLoadingPageShow;
        public event EventHandlerRequestPluginData EventRequestPluginData;

        /// <summary>
        /// Null until SetPluginCOMMPath runs; string concatenation treats null as empty, so an
        /// earlier language change prints the line with no path in front.
        /// </summary>
        private string pluginCOMMPath;

        public string GetPluginName()
        {
            return "SampleDisplay";
        }

        public void Initial()
        {
        }

        public void SetPluginID(int pluginID)
        {
        }

        public void SetPluginCOMMPath(string pluginCOMMPath)
        {
            this.pluginCOMMPath = pluginCOMMPath;
        }

        public void GetPluginData(int functionType, string jsonData)
        {
        }

        /// <summary>
        /// An empty string, which the interface defines as having no child config.
        /// </summary>
        public string GetChildPluginPath()
        {
            return "";
        }

        public void SetChildPlugin(IEnumerable<IASUSPlugin> childPlugins)
        {
        }

        public void LanguageChangeCallback(object sender, string languageCode)
        {
            Console.WriteLine(pluginCOMMPath + " received language " + languageCode);
        }

        public void ReceivePluginDataCallback(string data)
        {
        }

        public void UIThemeChangeCallback(string theme)
        {
        }
    }
}
