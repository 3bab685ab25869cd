/*
 * Reads the module config file from a folder and turns its JSON into a ConfigJsonObject.
 * ReadConfigJsonFile chains GetConfigJsonString, which builds the path and reads the text, with
 * deserialization. RetrivePluginsFromJson deserializes JSON text the caller already has.
 * Exceptions are caught and logged under TAG rather than passed on, so callers see an empty string
 * or null instead of an error.
 */
using MEFPluginHelper.Helpers.Log;
using Newtonsoft.Json;
using System;
using System.IO;

namespace MEFPluginHelper.Helpers.Config
{
    public static class ConfigModuleHelper
    {
        private static string TAG = "ConfigModuleHelper";
        internal static ConfigJsonObject ReadConfigJsonFile(string nonEmptyCurrentFolderPath)
        {
            ConfigJsonObject configJsonObject = null;
            try
            {
                string configJsonString = GetConfigJsonString(nonEmptyCurrentFolderPath);

                // GetConfigJsonString returns an empty string when the path is empty or the read
                // fails, so this check skips parsing and the method returns null.
                if (configJsonString.Length != 0)
                {
                    configJsonObject = JsonConvert.DeserializeObject<ConfigJsonObject>(configJsonString);
                }
            }
            catch (Exception e)
            {
                LogHelper.Log(TAG, "e: " + e.Message);
            }
            return configJsonObject;
        }

        public static string GetConfigJsonString(string nonEmptyCurrentFolderPath)
        {
            // This starting value is what comes back when the folder path is null or empty, or
            // when opening or reading the file throws.
            string configJsonString = "";

            if (!string.IsNullOrEmpty(nonEmptyCurrentFolderPath))
            {
                // The file name comes from GlobalVariable.ModuleConfigFile and is joined to the
                // given folder.
                string fullJsonFilePath = Path.Combine(nonEmptyCurrentFolderPath, GlobalVariable.ModuleConfigFile);
                LogHelper.Log(TAG, "config filePath: " + fullJsonFilePath);
                try
                {
                    using (StreamReader sr = new StreamReader(fullJsonFilePath))
                    {
                        configJsonString = sr.ReadToEnd();
                    }
                }
                catch (Exception e)
                {
                    LogHelper.Log(TAG, "e: " + e.Message);
                }
            }
            return configJsonString;
        }

        /// <summary>
        /// Takes JSON text directly instead of a folder, and returns null without parsing when that
        /// text is null or empty.
        /// </summary>
        internal static ConfigJsonObject RetrivePluginsFromJson(string jsonString)
        {
            ConfigJsonObject configJsonObject = null;
            try
            {
                if (!string.IsNullOrEmpty(jsonString))
                {
                    configJsonObject = JsonConvert.DeserializeObject<ConfigJsonObject>(jsonString);
                }
            }
            catch (Exception e)
            {
                LogHelper.Log(TAG,"e: " + e.Message);
            }
            return configJsonObject;
        }
    }
}
