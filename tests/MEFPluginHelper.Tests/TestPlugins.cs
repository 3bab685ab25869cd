/*
 * Supplies MEF-exported test plug-ins built on a shared base that records the ID, COMM path and
 * child list it is given. Calls through GetPluginData and the three callbacks are appended, with a
 * prefix, to one list in arrival order. Two helper methods let a test raise the plug-in's own
 * events. ParentPlugin and its subclass SecondParentPlugin return a child config, built with test
 * helpers, that names the Child plug-in.
 */
using BRIVERIAPluginInterface;
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace MEFPluginHelper.Tests
{
    /// <summary>
    /// A plug-in that records what the manager hands it
    /// </summary>
    public abstract class RecordingPlugin : IASUSPlugin
    {
        public event EventHandlerLoadingPageShow EventAppLoadingPageShow;
        public event EventHandlerRequestPluginData EventRequestPluginData;

        /// <summary>
        /// -1 means SetPluginID has not run yet.
        /// </summary>
        public int PluginID = -1;
        public string PluginCOMMPath;
        /// <summary>
        /// Entries look like "300:{...}" for GetPluginData, or "language:en-US", "data:x" and
        /// "theme:y" for the callbacks.
        /// </summary>
        public readonly List<string> Received = new List<string>();
        /// <summary>
        /// Holds whatever SetChildPlugin last passed, which the interface allows to be null.
        /// </summary>
        public IEnumerable<IASUSPlugin> ChildPlugins;

        public abstract string GetPluginName();

        public virtual string GetChildPluginPath()
        {
            return "";
        }

        public void Initial()
        {
        }

        public void SetPluginID(int pluginID)
        {
            PluginID = pluginID;
        }

        public void SetPluginCOMMPath(string pluginCOMMPath)
        {
            PluginCOMMPath = pluginCOMMPath;
        }

        public void GetPluginData(int functionType, string jsonData)
        {
            Received.Add(functionType + ":" + jsonData);
        }

        public void SetChildPlugin(IEnumerable<IASUSPlugin> childPlugins)
        {
            ChildPlugins = childPlugins;
        }

        public void LanguageChangeCallback(object sender, string languageCode)
        {
            Received.Add("language:" + languageCode);
        }

        public void ReceivePluginDataCallback(string data)
        {
            Received.Add("data:" + data);
        }

        public void UIThemeChangeCallback(string theme)
        {
            Received.Add("theme:" + theme);
        }

        /// <summary>
        /// Raises the event only when a handler is attached; with none attached, the call does
        /// nothing.
        /// </summary>
        public void ShowLoadingPage(bool isShow)
        {
            EventAppLoadingPageShow?.Invoke(isShow);
        }

        public void RequestPluginData(string data)
        {
            EventRequestPluginData?.Invoke(data);
        }
    }

    [Export(typeof(IASUSPlugin))]
    public class DisplayMainPlugin : RecordingPlugin
    {
        public override string GetPluginName()
        {
            return "DisplayMain";
        }
    }

    [Export(typeof(IASUSPlugin))]
    public class DisplayMenuPlugin : RecordingPlugin
    {
        public override string GetPluginName()
        {
            return "DisplayMenu";
        }
    }

    [Export(typeof(IASUSPlugin))]
    public class ChildPlugin : RecordingPlugin
    {
        public override string GetPluginName()
        {
            return "Child";
        }
    }

    [Export(typeof(IASUSPlugin))]
    public class ParentPlugin : RecordingPlugin
    {
        public override string GetPluginName()
        {
            return "Parent";
        }

        public override string GetChildPluginPath()
        {
            // Points the child config at the assembly that holds ChildPlugin and names "Child" in
            // the one page set it passes.
            return PluginHelperTests.ConfigJson(typeof(ChildPlugin).Assembly.Location, PluginHelperTests.PageSet(110, 1, "Child"));
        }
    }

    [Export(typeof(IASUSPlugin))]
    public class SecondParentPlugin : ParentPlugin
    {
        public override string GetPluginName()
        {
            return "SecondParent";
        }
    }
}
