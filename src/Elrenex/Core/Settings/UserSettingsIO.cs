/*
 * Saves and loads each user's settings as one JSON file per user id in the Settings folder under
 * the persistent data path. Saving maps each settings object's runtime type name to the object and
 * serializes the map with SettingsContractResolver and MaterialJsonConverter. Loading parses the
 * file and fills each settings object found in Resources, in place, from the entry under its type
 * name. The other methods check, list and delete these files by user id.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Elrenex.Core.Settings
{
    public static class UserSettingsIO
    {
        private const string SETTINGS_FOLDER = "Settings";

        public static void SaveSettings(string userId)
        {
            var settingsSO = GetAllBaseSettings();
            ConvertToJsonAndSave(userId, settingsSO);
        }

        /// <summary>
        /// Only the given objects are written, and the whole file is replaced, so any settings type
        /// left out of the list disappears from that user's file.
        /// </summary>
        public static void SaveSettingsForConfigs(string userId, List<ScriptableObject> settings)
        {
            ConvertToJsonAndSave(userId, new List<ScriptableObject>(settings));
        }

        #region Private Methods

        private static void ConvertToJsonAndSave(string userId, List<ScriptableObject> settings)
        {
            var settingsMap = new Dictionary<string, object>();
            foreach (var setting in settings)
            {
                // Keys are runtime type names, so two assets of the same settings type share a
                // key, and the later one in the list overwrites the earlier.
                string key = setting.GetType().Name;
                settingsMap[key] = setting;
            }

            var messageEvent = new
            {
                type = "SAVE_SETTINGS",
                data = settingsMap
            };

            // The map's values are declared as object, so TypeNameHandling.Auto writes a $type
            // entry into each settings object. The error handler marks every error handled, so a
            // member that fails is skipped without a log and the file is still written.
            Formatting formatting = Formatting.Indented;
            JsonSerializerSettings serializerSettings = new JsonSerializerSettings
            {
                // Tetap gunakan ini sebagai pertahanan terakhir untuk circular lainnya (seperti Image <-> Canvas)
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore,

                // Agar JSON tetap memuat informasi tipe data
                TypeNameHandling = TypeNameHandling.Auto,

                // Menggunakan Resolver yang sudah kita perbaiki
                ContractResolver = new SettingsContractResolver(),

                // Daftarkan converter material json
                Converters = new JsonConverter[] { new MaterialJsonConverter() },

                Error = (sender, args) =>
                {
                    args.ErrorContext.Handled = true;
                }
            };
            string json = JsonConvert.SerializeObject(messageEvent.data, formatting, serializerSettings);
            string folderPath = Path.Combine(Application.persistentDataPath, SETTINGS_FOLDER);
            if (!Directory.Exists(folderPath)) Directory.CreateDirectory(folderPath);
            
            Debug.Log("Saved settings to: " + folderPath);
            // The user id is used unchanged as the file name, and any existing file for that id is
            // overwritten.
            File.WriteAllText(Path.Combine(folderPath, userId + ".json"), json);
        }

        public static void LoadSettings(string userId)
        {
            string filePath = Path.Combine(Application.persistentDataPath, SETTINGS_FOLDER, userId + ".json");
            // When the file is missing, every settings object keeps its current values.
            if(File.Exists(filePath))
            {
                string json = File.ReadAllText(filePath);
                LoadSettingsFromJson(json);
            }
        }
        
        public static bool CheckNewUserId(string userId)
        {
            string filePath = Path.Combine(Application.persistentDataPath, SETTINGS_FOLDER, userId + ".json");
            return !File.Exists(filePath);
        }

        /// <summary>
        /// JObject.Parse throws on malformed JSON or on a root that is not an object, and this
        /// method does not catch that. IsValidJson accepts any JSON value, including an array, so
        /// passing it does not mean this call will succeed.
        /// </summary>
        public static void LoadSettingsFromJson(string json)
        {
            var jObject = JObject.Parse(json);

            var settingsList = GetAllBaseSettings();

            foreach (var setting in settingsList)
            {
                string key = setting.GetType().Name;

                // Entries whose key matches no loaded settings type are ignored, and a settings
                // object without an entry is left unchanged. PopulateObject writes into the
                // existing asset instances through their public setters, so each property set from
                // the JSON also runs that setter's ApplySettings call.
                if (jObject.TryGetValue(key, out JToken settingToken))
                {
                    string settingJson = settingToken.ToString();

                    JsonConvert.PopulateObject(
                        settingJson,
                        setting,
                        new JsonSerializerSettings
                        {
                            // Jangan buat objek baru untuk mencegah Properti yang hilang/null
                            ObjectCreationHandling = ObjectCreationHandling.Reuse,
                
                            // Tetap gunakan ini agar ScriptableObject tidak rusak (null)
                            ContractResolver = new SettingsContractResolver(),
                            
                            // Kita perlu handle path untuk sprite/texture
                            Converters = new JsonConverter[] { new MaterialJsonConverter() },

                            Error = (sender, args) => {
                                Debug.LogWarning("JSON Deserialization Error: " + args.ErrorContext.Error.Message);
                                args.ErrorContext.Handled = true;
                            }
                        }
                    );
                }
            }
        }

        public static bool IsValidJson(string json, out string error)
        {
            try
            {
                // This attempts to parse the string into a generic JToken
                // It will throw a JsonReaderException if the syntax is wrong
                JToken.Parse(json);
                error = null;
                return true;
            }
            catch (JsonReaderException ex)
            {
                error = ex.Message;
                return false;
            }
        }

        // Mengambil daftar nama user yang sudah pernah menyimpan settings (berdasarkan file yang ada di folder)
        public static List<string> GetAllSavedUserFiles()
        {
            string folderPath = Path.Combine(Application.persistentDataPath, SETTINGS_FOLDER);
            // A missing folder gives an empty list; otherwise the names come back without the
            // .json extension, matching the ids used when saving.
            if (!Directory.Exists(folderPath)) return new List<string>();

            return Directory.GetFiles(folderPath, "*.json")
                            .Select(Path.GetFileNameWithoutExtension)
                            .ToList();
        }

        // Menghapus file settings user tertentu
        public static void DeleteUserSettingsFile(string userId)
        {
            string filePath = Path.Combine(Application.persistentDataPath, SETTINGS_FOLDER, userId + ".json");
            if (File.Exists(filePath)) File.Delete(filePath);
        }

        /// <summary>
        /// LoadAll with an empty path loads every ScriptableObject under any Resources folder, so a
        /// settings asset has to live there to be saved or loaded. The filter keeps only types
        /// whose direct base is a BaseSettings&lt;&gt; instantiation: GraphicSettings passes, but a
        /// class derived from GraphicSettings would not.
        /// </summary>
        static List<ScriptableObject> GetAllBaseSettings()
        {
            // Get all SO and find SO that equal to BaseSettings
            var all = Resources.LoadAll<ScriptableObject>("");
            var settingsList = all.Where(obj =>
            {
                var type = obj.GetType();
                return type.IsSubclassOf(typeof(ScriptableObject)) &&
                       type.BaseType?.IsGenericType == true &&
                       type.BaseType.GetGenericTypeDefinition() == typeof(BaseSettings<>);
            }).ToList();

            return settingsList;
        }
        #endregion
    }
}
