using BRIVERIAPluginInterface;
using MEFPluginHelper.Helpers.Config;
using MEFPluginHelper.Helpers.Plugin;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

// PluginHelper.Instance is one per process and ConfigModule.json has one place
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MEFPluginHelper.Tests
{
    public class PluginHelperTests
    {
        private static readonly string TestDll = typeof(RecordingPlugin).Assembly.Location;
        private static readonly string HelperFolder = Path.GetDirectoryName(new Uri(typeof(PluginHelper).Assembly.CodeBase).LocalPath);
        /// <summary>
        /// Written beside the PluginHelper assembly; the last test reads the config back from that
        /// folder.
        /// </summary>
        private static readonly string ConfigPath = Path.Combine(HelperFolder, "ConfigModule.json");

        /// <summary>
        /// xUnit builds a new class instance for each test, so these stay null unless LoadMefDll
        /// passes dictionaries to the handlers.
        /// </summary>
        private Dictionary<string, int> commPaths;
        private Dictionary<int, PluginHelper.PluginInfo> infos;

        /// <summary>
        /// isEnable 1 enables the page set and 0 disables it, as the skip test uses. This is public
        /// because ParentPlugin builds its child config with it.
        /// </summary>
        public static Info PageSet(int functionType, int pageControlType, string moduleName, int isEnable = 1)
        {
            return new Info { functionType = functionType, pageControlType = pageControlType, moduleName = moduleName, isEnable = isEnable };
        }

        public static string ConfigJson(string dllPath, params Info[] pageSets)
        {
            return ConfigJson(new Item { dllPath = dllPath, pageSets = pageSets });
        }

        private static string ConfigJson(params Item[] items)
        {
            return JsonConvert.SerializeObject(new ConfigJsonObject { Items = items });
        }

        /// <summary>
        /// A PluginHelper with empty dictionaries, made as the private constructor makes Instance
        /// </summary>
        private static PluginHelper NewPluginHelper()
        {
            // Passing true lets Activator reach the non-public constructor, so handlers and
            // dictionaries set by other tests don't carry over.
            return (PluginHelper)Activator.CreateInstance(typeof(PluginHelper), true);
        }

        /// <summary>
        /// Writes ConfigModule.json (deletes it for null) and loads the plug-ins, keeping both dictionaries
        /// </summary>
        private void Load(PluginHelper helper, string configJson)
        {
            if (configJson == null)
            {
                File.Delete(ConfigPath);
            }
            else
            {
                File.WriteAllText(ConfigPath, configJson);
            }
            // Both handlers are set before LoadMefDll because the dictionaries are only handed out
            // through them.
            helper.SetEventPluginCOMMPathDictionaryInitReady(dic => commPaths = dic);
            helper.SetEventPluginInfoDictionaryInitReady(dic => infos = dic);
            helper.LoadMefDll();
        }

        [Fact]
        public void LoadMefDll_GivesEnabledPluginsIdsAndCommPathsAndLoadsTheirChildren()
        {
            PluginHelper helper = PluginHelper.Instance;
            var loadCompleted = new List<string>();
            helper.SetEventSinglePluginLoadCompleted((functionType, isSuccess) => loadCompleted.Add(functionType + ":" + isSuccess));

            // same-type page sets apart from each other, and same-type children under two parents
            Load(helper, ConfigJson(TestDll, PageSet(110, 1, "DisplayMain"), PageSet(230, 1, "Parent"), PageSet(110, 2, "DisplayMenu"), PageSet(230, 1, "SecondParent")));

            var expected = new Dictionary<string, int>
            {
                ["MainWindow:DisplayMain"] = 110000,
                ["MainWindow:Parent"] = 230000,
                ["MainWindow:Parent:Child"] = 110100,
                ["MainWindow:DisplayMenu"] = 110001,
                ["MainWindow:SecondParent"] = 230001,
                ["MainWindow:SecondParent:Child"] = 110101,
            };
            Assert.Equal(expected, commPaths);
            // Keys come in load order, with each parent followed by its child before the next page
            // set.
            Assert.Equal(new[] { 110000, 230000, 110100, 110001, 230001, 110101 }, infos.Keys);
            Assert.Equal(2, infos[110001].PageControlType);
            // There is one completion event, for type 110 only, even though the 230 page sets load
            // too.
            Assert.Equal(new[] { "110:True" }, loadCompleted);
            foreach (KeyValuePair<string, int> pair in expected)
            {
                var plugin = (RecordingPlugin)infos[pair.Value].Plugin;
                Assert.Equal(pair.Key, plugin.PluginCOMMPath);
                Assert.Equal(pair.Value, plugin.PluginID);
                string received = Assert.Single(plugin.Received);
                // Each plugin, children included, gets exactly one message at load: type 300
                // carrying SetProArtFunctionType with its own function type.
                Assert.StartsWith("300:", received);
                JObject command = JObject.Parse(received.Substring("300:".Length));
                Assert.Equal("SetProArtFunctionType", (string)command["Command"]);
                Assert.Equal(infos[pair.Value].FunctionType, (int)command["Parameters"][0]["ProArtFunctionType"]);
            }
            // Each parent gets its own Child, since one shared instance could not hold both ids.
            Assert.Contains(infos[110100].Plugin, ((RecordingPlugin)infos[230000].Plugin).ChildPlugins);
            Assert.Contains(infos[110101].Plugin, ((RecordingPlugin)infos[230001].Plugin).ChildPlugins);
        }

        [Fact]
        public void PluginEvents_ReachTheHandlersThatTheHostSet()
        {
            PluginHelper helper = NewPluginHelper();
            var raised = new List<string>();
            helper.SetEventAppLoadingPageShow(isShow => raised.Add("loading:" + isShow));
            helper.SetEventRequestPluginData(data => raised.Add("request:" + data));

            Load(helper, ConfigJson(TestDll, PageSet(110, 1, "DisplayMain")));
            var plugin = (RecordingPlugin)infos[110000].Plugin;
            // Raising the plug-in's events shows the helper subscribed to them and forwards them
            // to the host handlers.
            plugin.ShowLoadingPage(true);
            plugin.RequestPluginData("{}");

            Assert.Equal(new[] { "loading:True", "request:{}" }, raised);
        }

        [Fact]
        public void Broadcasts_ReachTheHostHandlersAndEveryPlugin()
        {
            PluginHelper helper = NewPluginHelper();
            var host = new List<string>();
            helper.SetEventPluginLanguageChange((sender, languageCode) => host.Add("language:" + languageCode));
            helper.SetEventBroadcastDataToPlugin(data => host.Add("data:" + data));
            helper.SetEventPluginUIThemeChange(theme => host.Add("theme:" + theme));
            Load(helper, ConfigJson(TestDll, PageSet(110, 1, "DisplayMain"), PageSet(110, 2, "DisplayMenu")));

            helper.InvokeEventPluginLanguageChange("fr-FR");
            helper.InvokeEventBroadcastDataToPlugin("{}");
            helper.InvokeEventPluginUIThemeChange("Dark");

            var expected = new[] { "language:fr-FR", "data:{}", "theme:Dark" };
            Assert.Equal(expected, host);
            Assert.Equal(2, infos.Count);
            foreach (PluginHelper.PluginInfo info in infos.Values)
            {
                // Skip(1) passes over the load-time SetProArtFunctionType message, and the
                // broadcasts follow in call order.
                Assert.Equal(expected, ((RecordingPlugin)info.Plugin).Received.Skip(1));
            }
        }

        [Fact]
        public void LoadMefDll_SkipsDisabledPageSetsMissingDllsAndDllsWithoutPlugins()
        {
            // Three skip cases: isEnable 0, a dll path that does not exist, and an assembly listed
            // with no page sets.
            Load(NewPluginHelper(), ConfigJson(
                new Item { dllPath = TestDll, pageSets = new[] { PageSet(110, 1, "DisplayMain", 0) } },
                new Item { dllPath = Path.Combine(HelperFolder, "Missing.dll"), pageSets = new[] { PageSet(120, 1, "Missing") } },
                new Item { dllPath = typeof(IASUSPlugin).Assembly.Location, pageSets = new Info[0] }));

            Assert.Empty(commPaths);
            Assert.Empty(infos);
        }

        [Fact]
        public void LoadMefDll_WithoutConfigFile_HandsOverEmptyDictionaries()
        {
            Load(NewPluginHelper(), null);

            Assert.Empty(commPaths);
            Assert.Empty(infos);
            // With no file the config string is empty, yet both handlers are still called with
            // empty dictionaries.
            Assert.Equal("", ConfigModuleHelper.GetConfigJsonString(HelperFolder));
        }
    }
}
