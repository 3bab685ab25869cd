/*
 * Discovers MEF plugins from the config file, gives each enabled module a numeric ID and a
 * colon-separated path, and wires host events to plugin callbacks. A caller registers handlers
 * through the Set* methods, then calls LoadMefDll, which walks the top-level config and,
 * recursively, each plugin's own child config through LoadChildPlugins, filling the path-to-ID and
 * ID-to-info dictionaries before raising the two ready events. InitDeviceDlls later initializes
 * the loaded plugins on the UI dispatcher. The Set* calls must come first: a plugin is only
 * attached to a host event that already has a handler, and the setters assign rather than add, so
 * calling one after loading removes every plugin callback from that event. All state lives on the
 * single Instance.
 */
using BRIVERIAPluginInterface;
using MEFPluginHelper.Helpers.Config;
using MEFPluginHelper.Helpers.Log;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;

namespace MEFPluginHelper.Helpers.Plugin
{
    /// <summary>
    /// 此程式目前用於負責「讀取與呼叫外掛(plugins)」
    /// </summary>
    public sealed class PluginHelper
    {
        #region --- EventHandler Setting ---

        public EventHandlerSinglePluginLoadCompleted EventSinglePluginLoadCompleted;

        /// <summary>
        /// Replaces any previously set handler; it is raised during loading for each top-level page
        /// whose functionType lies in 101 to 199 and whose pageControlType is Main.
        /// </summary>
        public void SetEventSinglePluginLoadCompleted(EventHandlerSinglePluginLoadCompleted pluginLoadCompleted)
        {
            EventSinglePluginLoadCompleted = pluginLoadCompleted;
        }

        /// <summary>
        /// define pluginCOMMPathDic dictionary is initialized and ready
        /// </summary>
        public EventHandlerPluginCOMMPathDictionaryInitReady EventPluginCOMMPathReady;

        /// <summary>
        /// Raised at the end of each LoadMefDll call with the path-to-ID dictionary, even when
        /// nothing was loaded.
        /// </summary>
        public void SetEventPluginCOMMPathDictionaryInitReady(EventHandlerPluginCOMMPathDictionaryInitReady pluginCOMMPathDictionaryInitReady)
        {
            EventPluginCOMMPathReady = pluginCOMMPathDictionaryInitReady;
        }

        /// <summary>
        /// define pluginInfoDic dictionary is initialized and ready
        /// </summary>
        public EventHandlerPluginInfoDictionaryInitReady EventPluginInfoReady;

        public void SetEventPluginInfoDictionaryInitReady(EventHandlerPluginInfoDictionaryInitReady pluginInfoDictionaryInitReady)
        {
            EventPluginInfoReady = pluginInfoDictionaryInitReady;
        }

        /// <summary>
        /// 語系改變事件, 將發送訊息給所有外掛
        /// </summary>
        private event EventHandler<string> EventPluginLanguageChange;

        /// <summary>
        /// 廣播資訊給外掛事件, 當資訊來自主程式, 則發送資訊給所有外掛
        /// </summary>
        private event BRIVERIAPluginInterface.EventHandlerReceivePluginData EventBroadcastDataToPlugin;

        /// <summary>
        /// Theme改變事件, 將發送訊息給所有外掛以改變各自的Theme顏色
        /// </summary>
        private event BRIVERIAPluginInterface.EventHandlerUIThemeChange EventPluginUIThemeChange;

        /// <summary>
        /// 請求外掛傳遞資訊事件, 當主程式請求外掛資訊時, 將發送訊息給外掛要求回應
        /// </summary>
        private event BRIVERIAPluginInterface.EventHandlerRequestPluginData EventRequestPluginData;

        /// <summary>
        /// 外掛顯示Loading頁面
        /// </summary>
        private event BRIVERIAPluginInterface.EventHandlerLoadingPageShow EventAppLoadingPageShow;

        public void SetEventAppLoadingPageShow(BRIVERIAPluginInterface.EventHandlerLoadingPageShow appLoadingPageShow)
        {
            EventAppLoadingPageShow = appLoadingPageShow;
        }

        public void SetEventRequestPluginData(BRIVERIAPluginInterface.EventHandlerRequestPluginData requestPluginData)
        {
            EventRequestPluginData = requestPluginData;
        }

        public void SetEventPluginLanguageChange(EventHandler<string> pluginLanguageChange)
        {
            EventPluginLanguageChange = pluginLanguageChange;
        }

        /// <summary>
        /// Send the language change to all plugins
        /// </summary>
        public void InvokeEventPluginLanguageChange(string languageCode)
        {
            // Reaches the handler given to SetEventPluginLanguageChange plus the
            // LanguageChangeCallback of every plugin attached during loading; does nothing if no
            // handler was ever set.
            EventPluginLanguageChange?.Invoke(this, languageCode);
        }

        public void SetEventBroadcastDataToPlugin(BRIVERIAPluginInterface.EventHandlerReceivePluginData broadcastDataToPlugin)
        {
            EventBroadcastDataToPlugin = broadcastDataToPlugin;
        }

        /// <summary>
        /// Broadcast the main program's data to all plugins
        /// </summary>
        public void InvokeEventBroadcastDataToPlugin(string data)
        {
            // Like the language change, reaches each attached plugin's ReceivePluginDataCallback
            // plus the handler that was set.
            EventBroadcastDataToPlugin?.Invoke(data);
        }

        public void SetEventPluginUIThemeChange(BRIVERIAPluginInterface.EventHandlerUIThemeChange pluginUIThemeChange)
        {
            EventPluginUIThemeChange = pluginUIThemeChange;
        }

        /// <summary>
        /// Send the theme change to all plugins
        /// </summary>
        public void InvokeEventPluginUIThemeChange(string theme)
        {
            EventPluginUIThemeChange?.Invoke(theme);
        }
        #endregion

        private static readonly string TAG = GlobalVariable.TAG + "PluginHelper";

        /// <summary>
        /// Maps a plugin's path such as MainWindow:A:B to its ID; pluginInfoDic maps that same ID
        /// back to the function type, page control type and instance. Both are filled together and
        /// only by LoadChildPlugins.
        /// </summary>
        private readonly Dictionary<string, int> pluginCOMMPathDic = new Dictionary<string, int>();
        private readonly Dictionary<int, PluginInfo> pluginInfoDic = new Dictionary<int, PluginInfo>();

        /// <summary>
        /// Next device counter of each functionType and parent level, kept across all parents
        /// </summary>
        private readonly Dictionary<int, int> deviceCounterDic = new Dictionary<int, int>();

        /// <summary>
        /// Immutable record of one registered module: the config's function and page control types
        /// and the plugin instance that matched it.
        /// </summary>
        public class PluginInfo
        {
            public int FunctionType
            {
                get;
            }
            public int PageControlType
            {
                get;
            }
            public IASUSPlugin Plugin
            {
                get;
            }
            public PluginInfo(int functionType, int pageControlType, IASUSPlugin plugin)
            {
                FunctionType = functionType;
                PageControlType = pageControlType;
                Plugin = plugin;
            }
        }

        private static PluginHelper pluginManager = new PluginHelper();

        private PluginHelper()
        {

        }

        /// <summary>
        /// Static initializers run in textual order, so pluginManager is already set here and
        /// Instance refers to that same object; the null branch is not taken.
        /// </summary>
        public static PluginHelper Instance = pluginManager ?? (pluginManager = new PluginHelper());

        /// <summary>
        /// Load mef plugins from config and execute EventPluginCOMMPathReady
        /// </summary>
        public void LoadMefDll()
        {
            LogHelper.Log(TAG, "Start");

            // If the config comes back null, the logging loop is skipped, LoadChildPlugins returns
            // at once and both ready events still fire with empty dictionaries.
            ConfigJsonObject config = ConfigModuleHelper.ReadConfigJsonFile(GlobalVariable.CurrentFolderPath);

            if (config != null)
            {
                // Only logs each module's settings; loading itself happens below.
                foreach (var item in config.Items)
                {
                    foreach (var pageSet in item.pageSets)
                    {
                        LogHelper.Log(TAG, "module moduleName: " + pageSet.moduleName);
                        LogHelper.Log(TAG, "module deviceType: " + pageSet.functionType);
                        LogHelper.Log(TAG, "module isEnable: " + pageSet.isEnable);
                    }
                }
            }

            // MainWindow is the root path: it contains no colon, so its direct children get parent
            // level 0.
            LoadChildPlugins("MainWindow", config);

            EventPluginCOMMPathReady?.Invoke(pluginCOMMPathDic);

            EventPluginInfoReady?.Invoke(pluginInfoDic);

            LogHelper.Log(TAG, "End Successfully got plugin count: " + pluginInfoDic.Count);
        }
        /// <summary>
        /// Initial all mef plugins
        /// </summary>
        public void InitDeviceDlls()
        {
            // Queued at Loaded priority and returns immediately, so initialization runs later on
            // the UI thread after higher-priority dispatcher work, and it sees whatever
            // pluginInfoDic holds at that time.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() =>
            {
                foreach (KeyValuePair<int, PluginInfo> pluginInfo in pluginInfoDic)
                {
                    try
                    {
                        // Only function types 101 through 199 are initialized; others are loaded
                        // and registered but never get Initial() here. A throwing plugin is logged
                        // and the loop moves on to the next.
                        if (pluginInfo.Value.FunctionType > 100 && pluginInfo.Value.FunctionType < 200)
                        {
                            LogHelper.Log(TAG, "Initial " + pluginInfo.Value.Plugin.GetPluginName());
                            pluginInfo.Value.Plugin.Initial();

                            // Display plugins are initialized but not counted in PluginInitCount.
                            if (pluginInfo.Value.FunctionType != GlobalVariable.ProArtFunctionType.Display)
                            {
                                GlobalVariable.PluginInitCount++;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        LogHelper.Log(TAG, "e: " + e.Message);
                    }

                }
            }));
        }

        /// <summary>
        /// Returns every plugin exported by the listed dlls, or null when the config is null or no
        /// dll exported any; the returned plugins include ones that were disabled or matched no
        /// module name. parentName is the colon-separated path of the caller, used both for the
        /// child paths and for the level in the ID.
        /// </summary>
        private IEnumerable<IASUSPlugin> LoadChildPlugins(string parentName, ConfigJsonObject configJsonObject)
        {
            LogHelper.Log(TAG, "start");

            if (configJsonObject == null)
            {
                return null;
            }

            LogHelper.Log(TAG, "configJsonObject.Length: " + configJsonObject.Items.Length);

            List<IASUSPlugin> plugins = new List<IASUSPlugin>();

            foreach (Item item in configJsonObject.Items)
            {

                try
                {
                    string dllPath = item.dllPath;

                    LogHelper.Log(TAG, "Loading dllPath: " + dllPath);

                    // A missing path starting with .\ is retried relative to the host executable
                    // folder; any other missing path, or one still missing after that, skips this
                    // item.
                    if (!File.Exists(dllPath))
                    {
                        LogHelper.Log(TAG, " ===Fail== " + dllPath + " File not found. =====");
                        //Use ProArt Center main exe relative
                        if (dllPath.IndexOf(".\\") == 0)
                        {
                            dllPath = Path.Combine(GlobalVariable.ProArtExePath, dllPath);
                            dllPath = Path.GetFullPath(dllPath);
                        }

                        if (!File.Exists(dllPath))
                        {
                            LogHelper.Log(TAG, " ===Fail== " + dllPath + " File still not found. Skip. =====");
                            continue;
                        }
                        LogHelper.Log(TAG, " ===Pass== " + dllPath + " File found. =====");
                    }

                    try
                    {
                        // A dll that fails to load or exports no matching type returns false and
                        // is skipped; exceptions from it are logged inside that method, not here.
                        if (!IsExportBRIVERIAPluginInterface(dllPath, out var exportedPlugins))
                        {
                            continue;
                        }
                        if (exportedPlugins != null)
                        {
                            plugins.AddRange(exportedPlugins);
                        }

                    }
                    catch (Exception e)
                    {
                        LogHelper.Log(TAG, "e: " + e.Message);
                    }
                }
                catch (Exception e)
                {
                    LogHelper.Log(TAG, e.Message);
                    LogHelper.Log(TAG, e.StackTrace);
                }

            }

            // Nothing to match against, so the child plugin list later passed to SetChildPlugin
            // becomes null rather than empty.
            if (plugins.Count == 0)
            {
                return null;
            }


            // Second pass: each enabled pageSet is compared by name with every plugin loaded from
            // any dll of this config, not only the dll of its own item, and every plugin whose
            // GetPluginName equals moduleName is registered.
            foreach (Item item in configJsonObject.Items)
            {
                foreach (Info pageSet in item.pageSets)
                {
                    // isEnable 0 is the only disabled value; any other number counts as enabled.
                    if (pageSet.isEnable == 0)
                    {
                        LogHelper.Log(TAG, "moduleName: " + pageSet.moduleName + ", is disable for not to launch.");
                        continue;
                    }

                    foreach (IASUSPlugin plugin in plugins)
                    {
                        try
                        {
                            if (pageSet.moduleName == plugin.GetPluginName())
                            {
                                LogHelper.Log(TAG, "moduleName: " + pageSet.moduleName + ", matched.");
                                LogHelper.Log(TAG, "Start initial child plugin event, plugin name = " + plugin.GetPluginName());
                                // Level is the number of colons in the parent path: MainWindow
                                // gives 0, MainWindow:A gives 1, MainWindow:A:B gives 2.
                                int parentLevel = parentName.Count(c => c == ':');

                                //Set DeviceTypeID
                                //Use ProArt functionType, counted per functionType and parent level
                                int deviceTypeKey = (pageSet.functionType * 1000) + (parentLevel * 100);
                                // TryGetValue leaves deviceCounter at 0 for an unseen key, so the
                                // first module of a key gets counter 0 and the key's next slot
                                // becomes 1. Nothing resets the dictionary, so repeated LoadMefDll
                                // calls continue from the last counter.
                                deviceCounterDic.TryGetValue(deviceTypeKey, out int deviceCounter);
                                deviceCounterDic[deviceTypeKey] = deviceCounter + 1;

                                string path = parentName + ":" + pageSet.moduleName;

                                //value = functionType * 1000 + parentLevel * 100 + flatDeviceId;
                                //Example:
                                //value = (15 * 1000) + (0 * 100) + 0 = (MainWindow -> moduleName 1)
                                //value = (15 * 1000) + (1 * 100) + 0 = (moduleName 1 -> moduleName 2)
                                //value = (15 * 1000) + (0 * 100) + 1 = (MainWindow -> moduleName 3)
                                //value = (15 * 1000) + (1 * 100) + 1 = (moduleName 3 -> moduleName 4)

                                int deviceTypeID = deviceTypeKey + deviceCounter;

                                plugin.SetPluginID(deviceTypeID);
                                //Generation of COMM path
                                plugin.SetPluginCOMMPath(path);

                                // Sends the plugin its configured functionType as a JSON command
                                // holding Version, Command and a one-element Parameters array
                                // whose single property carries pageSet.functionType.
                                JObject jsonCommand = new JObject()
                                {
                                    ["Version"] = "1.0.0.0",
                                    ["Command"] = "SetProArtFunctionType"
                                };

                                JArray jsonParamsArray = new JArray();
                                jsonCommand["Parameters"] = jsonParamsArray;
                                JObject jsonParams = new JObject(new JProperty("ProArtFunctionType", pageSet.functionType));
                                jsonParamsArray.Add(jsonParams);

                                plugin.GetPluginData(GlobalVariable.ProArtFunctionType.ProArtCreatorHub, jsonCommand.ToString());

                                // These two hook host handlers onto the plugin's own events so the
                                // plugin can raise them; they are skipped when the matching Set*
                                // call has not happened yet.
                                if (EventAppLoadingPageShow != null)
                                {
                                    plugin.EventAppLoadingPageShow += EventAppLoadingPageShow;
                                }

                                if (EventRequestPluginData != null)
                                {
                                    plugin.EventRequestPluginData += EventRequestPluginData;
                                }

                                // Reverse direction: the plugin's callbacks join the host's
                                // multicast events so the Invoke* methods reach it.
                                if (EventPluginLanguageChange != null) EventPluginLanguageChange += plugin.LanguageChangeCallback;
                                if (EventBroadcastDataToPlugin != null) EventBroadcastDataToPlugin += plugin.ReceivePluginDataCallback;
                                if (EventPluginUIThemeChange != null) EventPluginUIThemeChange += plugin.UIThemeChangeCallback;

                                // Add throws on a repeated ID or path; the catch below logs the
                                // message and this module's child loading is skipped.
                                pluginInfoDic.Add(deviceTypeID, new PluginInfo(pageSet.functionType, pageSet.pageControlType, plugin));
                                pluginCOMMPathDic.Add(path, deviceTypeID);

                                // Only direct children of MainWindow can raise the single-load
                                // event.
                                if (parentLevel == 0)
                                {
                                    if ((pageSet.functionType > 100 && pageSet.functionType < 200) && pageSet.pageControlType == GlobalVariable.PageControlType.Main)
                                    {
                                        EventSinglePluginLoadCompleted?.Invoke(pageSet.functionType, true);
                                    }
                                }

                                //Start initial child plugin event
                                //Get plugin's self ChildPlugins.json file path
                                ConfigJsonObject subConfig = ConfigModuleHelper.RetrivePluginsFromJson(plugin.GetChildPluginPath());
                                // Recurses with this module's path as parent, so its children get
                                // level 1 and paths like MainWindow:A:B; the result, possibly
                                // null, becomes the plugin's child list.
                                var subPlugins = LoadChildPlugins(path, subConfig);
                                plugin.SetChildPlugin(subPlugins);

                            }
                        }
                        catch (Exception e)
                        {
                            LogHelper.Log(TAG, "e: " + e.Message);
                        }
                    }
                }

            }

            LogHelper.Log(TAG, "end");
            return plugins.AsEnumerable();
        }
        #region --- Obselete / Unique Used Part ---
        /// <summary>
        /// Diagnostic dump: logs the contract name, export definition type and ExportTypeIdentity
        /// metadata of every export in the catalog; a definition lacking that metadata key logs a
        /// not-implemented line instead of stopping the scan.
        /// </summary>
        private static void GetExportTypes(ComposablePartCatalog catalog, string contractName, string dllPath)
        {
            int count = 0;
            int count2 = 0;

            LogHelper.Log(TAG, " - ");
            LogHelper.Log(TAG, " - ");
            LogHelper.Log(TAG, " - ");
            LogHelper.Log(TAG, " - ");


            LogHelper.Log(TAG, " - start -" + count++ + " >> " + dllPath);
            try
            {
                foreach (ComposablePartDefinition ed in catalog)
                {
                    LogHelper.Log(TAG, " - inner start " + count2++ + "");
                    foreach (ExportDefinition ep in ed.ExportDefinitions)
                    {
                        LogHelper.Log(TAG, " - ");

                        try
                        {

                            LogHelper.Log(TAG, " ep.ContractName: " + ep.ContractName);
                            LogHelper.Log(TAG, " ep.GetType().FullName: " + ep.GetType().FullName);
                            LogHelper.Log(TAG, " ep.Metadata[\"ExportTypeIdentity\"]: " + ep.Metadata["ExportTypeIdentity"]);
                        }
                        catch (Exception e)
                        {

                            LogHelper.Log(TAG, "ep.ContractName: (not implemented)");
                            LogHelper.Log(TAG, e.Message);
                            LogHelper.Log(TAG, e.StackTrace);
                        }
                        LogHelper.Log(TAG, " - ");
                    }
                    LogHelper.Log(TAG, " - inner end ");
                }
            }
            catch(Exception e)
            {
                LogHelper.Log(TAG, e.Message);
                LogHelper.Log(TAG, e.StackTrace);
            }

            LogHelper.Log(TAG, " - end -");
            LogHelper.Log(TAG, " - ");
            LogHelper.Log(TAG, " - ");
            LogHelper.Log(TAG, " - ");
            LogHelper.Log(TAG, " - ");
        }
        /// <summary>
        /// Loads the assembly and looks for any export whose contract name and ExportTypeIdentity
        /// metadata both contain IASUSPlugin; at the first such export it composes the whole
        /// assembly catalog and returns every IASUSPlugin export, not just that one. Returns false
        /// with plugins null when loading fails or no export matches.
        /// </summary>
        private static bool IsExportBRIVERIAPluginInterface(string dllPath, out IEnumerable<IASUSPlugin> plugins)
        {
            try
            {
                //The only Interface in the plug-in is IASUSPlugin 
                LogHelper.Log(TAG, " nameof(IASUSPlugin): " + nameof(IASUSPlugin));

                AssemblyCatalog assemblyCatalog = new AssemblyCatalog(Assembly.LoadFrom(dllPath));
                foreach (ComposablePartDefinition ed in assemblyCatalog)
                {
                    foreach (ExportDefinition ep in ed.ExportDefinitions)
                    {
                        try
                        {
                            // The metadata lookup throws for an export without ExportTypeIdentity;
                            // the inner catch logs it and continues with the next export.
                            if (ep.ContractName.Contains(nameof(IASUSPlugin)) && ep.Metadata["ExportTypeIdentity"].ToString().Contains(nameof(IASUSPlugin)))
                            {
                                LogHelper.Log(TAG, " Matched: " + ep.ContractName);
                                CompositionContainer container = new CompositionContainer(new AggregateCatalog(assemblyCatalog));
                                plugins = container.GetExportedValues<IASUSPlugin>();
                                return true;
                            }
                        }
                        catch (Exception e)
                        {
                            LogHelper.Log(TAG, "Dll path: " + dllPath);
                            LogHelper.Log(TAG, "e: " + e.Message);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogHelper.Log(TAG, "Dll path: " + dllPath);
                LogHelper.Log(TAG, "e: " + e.Message);
            }
            plugins = null;
            return false;
        }

        #endregion
    }
}
