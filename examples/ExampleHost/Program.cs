/*
 * Drives the plug-in helper from a console program. It takes the shared PluginHelper instance and
 * registers three handlers that print to the console. It then calls LoadMefDll and, once that
 * returns, broadcasts the language code "en-US".
 */
using MEFPluginHelper.Helpers.Plugin;
using System;
using System.Collections.Generic;

namespace ExampleHost
{
    /// <summary>
    /// Does the host's part: sets the handlers, loads the plug-ins and raises the language broadcast
    /// </summary>
    internal static class Program
    {
        private static void Main()
        {
            PluginHelper helper = PluginHelper.Instance;

            // The dictionary handed here is keyed by the COMM path string, with the plug-in's
            // integer ID as the value; each pair prints as one line.
            helper.SetEventPluginCOMMPathDictionaryInitReady(pluginCOMMPathDic =>
            {
                foreach (KeyValuePair<string, int> pair in pluginCOMMPathDic)
                {
                    Console.WriteLine("COMM path " + pair.Key + ", ID " + pair.Value);
                }
            });
            // Keyed the other way, by integer ID, with a PluginInfo whose function type and page
            // control type are printed.
            helper.SetEventPluginInfoDictionaryInitReady(pluginInfoDic =>
            {
                foreach (KeyValuePair<int, PluginHelper.PluginInfo> pair in pluginInfoDic)
                {
                    Console.WriteLine("ID " + pair.Key + ": function type " + pair.Value.FunctionType + ", page control type " + pair.Value.PageControlType);
                }
            });
            helper.SetEventPluginLanguageChange((sender, languageCode) => Console.WriteLine("Host sends language " + languageCode));

            helper.LoadMefDll();

            helper.InvokeEventPluginLanguageChange("en-US");
        }
    }
}
