/*
 * Declares callback signatures for plugin loading: one reports success per function type, and two
 * hand over lookup dictionaries once they are built.
 */
using PluginInfo = MEFPluginHelper.Helpers.Plugin.PluginHelper.PluginInfo;
using System.Collections.Generic;

namespace MEFPluginHelper.Helpers.Plugin
{

    public delegate void EventHandlerSinglePluginLoadCompleted(int functionType, bool isSuccess);

    public delegate void EventHandlerPluginCOMMPathDictionaryInitReady(Dictionary<string, int> pluginCOMMPathDic);

    public delegate void EventHandlerPluginInfoDictionaryInitReady(Dictionary<int, PluginInfo> pluginInfoDic);
}
