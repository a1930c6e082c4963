/*
 * Loads one language's text table at a time and serves text, audio clips and images from a
 * per-language folder tree under the pack location. LoadLanguagePack starts a queued coroutine
 * that waits on _isLoading, so only one load runs at a time. A load first tries the binary cache
 * file for the language, and otherwise parses every CSV under "<packs>/<language>/Text" into
 * _localizedText and writes that cache. Awake must run before any load: it sets the cache
 * directory, deletes its .dat files and sets the pack location, so a cache written in one run is
 * gone at the next Awake. Listeners learn of a finished load through OnLocalizationLoaded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Elrenex.Shared.Utils;
using UnityEngine;
using UnityEngine.Networking;

namespace Elrenex.Core.Localization.Runtime
{
    public class LocalizationManager : MonoBehaviour
    {
        /// <summary>
        /// Returned by GetLocalizedText for unknown keys; while null, the key itself is returned
        /// instead.
        /// </summary>
        private string _missingTextString;
        private string _localizationFilesDirectory;
        private string _cacheDirectory;
        private CultureInfo _currentCulture;
        /// <summary>
        /// Used only to roll back _currentCulture when a CSV load fails.
        /// </summary>
        private CultureInfo _previousCulture;
        /// <summary>
        /// Replaced wholesale by each load rather than merged, so text from an earlier language
        /// never lingers beside the new one.
        /// </summary>
        private Dictionary<string, string> _localizedText = new Dictionary<string, string>();
        /// <summary>
        /// Serializes loads; set by LoadLanguagePackQueued and cleared in its finally or in
        /// OnDisable.
        /// </summary>
        private bool _isLoading;
        
        /// <summary>
        /// Assigned in Awake, so the last component to wake is the one every caller reaches.
        /// </summary>
        public static LocalizationManager Instance;
        
        private LocalizationManager _localizationManager;
        private string _localizationDirectory;

        /// <summary>
        /// Raised only after a successful load from cache or CSV; a failed CSV load raises nothing
        /// and restores the previous culture and text.
        /// </summary>
        public event Action<CultureInfo> OnLocalizationLoaded;

        private void Awake()
        {
            // Set before SetUpLocalizationDirectory, which reads Instance back.
            Instance = this;
            _cacheDirectory = Constant.LocalizationCacheDirectory;
            // The cache directory must exist before ClearCache lists it and before SaveToCache
            // creates files in it.
            if (!Directory.Exists(_cacheDirectory))
            {
                Directory.CreateDirectory(_cacheDirectory);
            }
            
            SetUpLocalizationDirectory();
        }

        private void OnDisable()
        {
            // Disabling stops all coroutines, so no load is running any more.
            _isLoading = false;
        }

        private void SetUpLocalizationDirectory()
        {
            ClearCache();
            _localizationManager = Instance;
            
            _localizationDirectory = Constant.LocalizationDirectory;

            _localizationManager.SetLocalizationPacksLocation(_localizationDirectory);
        }

        public void SetLocalizationPacksLocation(string folderPath)
        {
            _localizationFilesDirectory = folderPath;
        }

        public void LoadLanguagePack(CultureCodes cultureCode)
        {
            // The coroutine runs synchronously only until its first yield, so callers must not
            // assume the new text is in place when this returns; OnLocalizationLoaded marks
            // completion.
            StartCoroutine(LoadLanguagePackQueued(cultureCode));
        }

        private IEnumerator LoadLanguagePackQueued(CultureCodes cultureCode)
        {
            while (_isLoading)
                yield return null;
            // Set before the first yield, so a second request started in the same frame sees the
            // flag and waits.
            _isLoading = true;
            try
            {
                IEnumerator routine = LoadLanguagePackRoutine(cultureCode);
                // The inner routine is stepped by hand so the finally clears _isLoading only after
                // its last step, including early yield breaks and exceptions thrown from MoveNext.
                while (routine.MoveNext())
                    yield return routine.Current;
            }
            finally
            {
                _isLoading = false;
            }
        }

        private IEnumerator LoadLanguagePackRoutine(CultureCodes cultureCode)
        {
            CultureInfo newCulture = CultureHelper.GetCultureInfo(cultureCode);

            // A request for the current culture does nothing and raises no event; the first
            // request always proceeds because _currentCulture starts null.
            if (!HasCultureChanged(newCulture))
                yield break;

            // The culture switches before the text does, so the audio and image getters use the
            // new language while a CSV load is still running.
            UpdateCurrentCulture(newCulture);

            // Cache files are named by two-letter language, e.g. "en" gives
            // "<cache>/en_localization.dat", so cultures sharing a language share one file.
            string cacheFilePath = GetCacheFilePath(_currentCulture.TwoLetterISOLanguageName);

            // Attempt to load from cache first
            if (TryLoadFromCache(cacheFilePath))
            {
                OnLocalizationLoaded?.Invoke(_currentCulture);
                yield break;
            }

            // Load from CSV files if cache is unavailable
            bool success = false;
            // TryLoadFromCSV assigns a new dictionary rather than clearing this one, so this
            // reference still holds the old text for a rollback.
            Dictionary<string, string> previousText = _localizedText;
            yield return StartCoroutine(TryLoadFromCSV(_currentCulture.TwoLetterISOLanguageName, result => success = result));
            if (success)
            {
                // Until the next ClearCache, later loads of this language read this file, and CSV
                // edits are not seen.
                SaveToCache(cacheFilePath);
                Debug.Log("Saved localization to cache: " + cacheFilePath);
                OnLocalizationLoaded?.Invoke(_currentCulture);
            }
            else
            {
                Debug.LogError("Failed to load localization for " + _currentCulture.TwoLetterISOLanguageName);
                _localizedText = previousText;
                // Restoring the culture also keeps HasCultureChanged from skipping a retry of the
                // same language.
                _currentCulture = _previousCulture;
            }
        }

        private bool HasCultureChanged(CultureInfo newCulture)
        {
            return _currentCulture == null || !_currentCulture.Equals(newCulture);
        }

        private void UpdateCurrentCulture(CultureInfo newCulture)
        {
            _previousCulture = _currentCulture;
            _currentCulture = newCulture;
        }

        private bool TryLoadFromCache(string cacheFilePath)
        {
            // Only existence is checked; a truncated file makes BinaryReader throw
            // EndOfStreamException out of the load coroutine.
            if (File.Exists(cacheFilePath))
            {
                LoadFromCache(cacheFilePath);
                Debug.Log("Loaded localization from cache: " + cacheFilePath);
                return true;
            }
            return false;
        }

        private IEnumerator TryLoadFromCSV(string languageCode, Action<bool> onCompleted)
        {
            // Normalize path separators to avoid issues on Windows vs. Mac/Android
            string localizationDirectory = Path
                .Combine(_localizationFilesDirectory, languageCode, "Text")
                .Replace('\\', '/');

            if (!Directory.Exists(localizationDirectory))
            {
                Debug.LogError("Localization directory not found: " + localizationDirectory);
                onCompleted(false);
                yield break;
            }

            // Subfolders are included, and since GetFiles does not promise an order, the file that
            // wins a duplicate key is not fixed.
            string[] csvFiles = Directory.GetFiles(localizationDirectory, "*.csv", SearchOption.AllDirectories);
            if (csvFiles.Length == 0)
            {
                Debug.LogError("No CSV files found in " + localizationDirectory + " for language " + languageCode);
                onCompleted(false);
                yield break;
            }

            // The table is replaced only once files are known to exist, so an error before this
            // keeps the previous language's text.
            _localizedText = new Dictionary<string, string>();
            foreach (string csvFile in csvFiles)
            {
                // The normalized form is what LoadStreamingAssetFile tests for "://" and what the
                // logs show.
                string normalizedCsvFile = csvFile.Replace('\\', '/');
                string csvContent = null;
                
                // An empty or unreadable file is skipped with a warning and does not fail the
                // load.
                yield return StartCoroutine(LoadStreamingAssetFile(normalizedCsvFile, content => csvContent = content));
                
                if (!string.IsNullOrEmpty(csvContent))
                {
                    try
                    {
                        ParseFromCSV(csvContent, normalizedCsvFile);
                    }
                    catch (Exception ex)
                    {
                        Debug.LogError("Error parsing CSV file " + normalizedCsvFile + ": " + ex.Message);
                        // By now the table holds part of the new language; the caller's rollback
                        // puts the previous table back.
                        onCompleted(false);
                        yield break;
                    }
                }
                else
                {
                    Debug.LogWarning("Could not load content for CSV file: " + normalizedCsvFile);
                }
            }

            // Success is reported even when every file was skipped, leaving an empty table.
            onCompleted(true);
        }

        /// <summary>
        /// Line-based parser: the first line is a header, columns split on commas outside double
        /// quotes, and quoted values are unquoted.
        /// </summary>
        private void ParseFromCSV(string csvContent, string filePath)
        {
            // ReadLine splits on both "\n" and "\r\n"; each physical line is one record.
            using (StringReader reader = new StringReader(csvContent))
            {
                string line;
                // The first line is dropped whatever it contains.
                bool skipHeader = true;
                while ((line = reader.ReadLine()) != null)
                {
                    if (skipHeader)
                    {
                        skipHeader = false;
                        continue;
                    }

                    if (!string.IsNullOrWhiteSpace(line))
                    {
                        // Commas inside quotes stay in the value; for example
                        // "greeting,\"Hello {0},welcome\"" yields the value "Hello {0},welcome".
                        string[] parts = SplitCsvLine(line);
                        // A line without an unquoted comma is logged and skipped; any columns
                        // after the second are ignored.
                        if (parts.Length >= 2)
                        {
                            // Trimming runs after unquoting, so `k," a "` stores the value "a".
                            string key = parts[0].Trim();
                            string value = parts[1].Trim();
                            if (!string.IsNullOrEmpty(key))
                            {
                                // Keys repeat across all files of one load, and the later entry
                                // replaces the earlier.
                                if (_localizedText.ContainsKey(key))
                                    Debug.LogWarning("Duplicate key '" + key + "' found in file " + filePath);
                                _localizedText[key] = value;
                            }
                        }
                        else
                        {
                            Debug.LogWarning("Invalid line in CSV file " + filePath + ": " + line);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Example trace: `a,"b ""c"",d"` gives the fields "a" and `b "c",d`.
        /// </summary>
        private static string[] SplitCsvLine(string line)
        {
            List<string> fields = new List<string>();
            StringBuilder field = new StringBuilder();
            bool inQuotes = false;
            for (int i = 0; i < line.Length; i++)
            {
                char c = line[i];
                if (c == '"')
                {
                    // Inside quotes a doubled quote is a literal quote; any other quote toggles
                    // quoting, and an unclosed quote keeps the rest of the line in one field.
                    if (inQuotes && i + 1 < line.Length && line[i + 1] == '"')
                    {
                        field.Append('"');
                        i++;
                    }
                    else
                    {
                        inQuotes = !inQuotes;
                    }
                }
                else if (c == ',' && !inQuotes)
                {
                    fields.Add(field.ToString());
                    field.Clear();
                }
                else
                {
                    field.Append(c);
                }
            }
            // The final field is always added, so "a," gives "a" and "" and an empty line gives
            // one empty field.
            fields.Add(field.ToString());
            return fields.ToArray();
        }

        /// <summary>
        /// Layout: an Int32 count, then each key and value as length-prefixed strings; File.Create
        /// overwrites any older file.
        /// </summary>
        private void SaveToCache(string cacheFilePath)
        {
            using (FileStream stream = File.Create(cacheFilePath))
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                writer.Write(_localizedText.Count);
                foreach (KeyValuePair<string, string> entry in _localizedText)
                {
                    writer.Write(entry.Key);
                    writer.Write(entry.Value ?? "");
                }
            }
        }

        private void LoadFromCache(string cacheFilePath)
        {
            if (!File.Exists(cacheFilePath))
            {
                Debug.LogError("Cache file not found at " + cacheFilePath);
                return;
            }

            // Pairs go into a new dictionary that is swapped in only after all are read, so a read
            // error leaves the old table intact.
            using (FileStream stream = File.Open(cacheFilePath, FileMode.Open))
            using (BinaryReader reader = new BinaryReader(stream))
            {
                int count = reader.ReadInt32();
                Dictionary<string, string> cachedText = new Dictionary<string, string>();
                for (int i = 0; i < count; i++)
                {
                    string key = reader.ReadString();
                    cachedText[key] = reader.ReadString();
                }
                _localizedText = cachedText;
            }
        }

        /// <summary>
        /// Only files ending in .dat at the top of the cache folder are removed; the current
        /// culture is kept, so reloading it is still skipped.
        /// </summary>
        public void ClearCache()
        {
            foreach (var file in Directory.GetFiles(_cacheDirectory, "*.dat"))
            {
                File.Delete(file);
            }
        }

        /// <summary>
        /// Example: with greeting = "Hello {0}", GetLocalizedText("greeting", "Alice") returns
        /// "Hello Alice". With no args the text is returned unformatted, so literal braces survive;
        /// the missing-key fallback is formatted too.
        /// </summary>
        public string GetLocalizedText(string key, params object[] args)
        {
            string text = _localizedText.TryGetValue(key, out string value) 
                ? value 
                : (_missingTextString ?? key);
            return (args != null && args.Length > 0) ? string.Format(text, args) : text;
        }

        /// <summary>
        /// The callback runs once with a clip, or with null when the file is missing or the request
        /// fails.
        /// </summary>
        public IEnumerator GetLocalizedAudio(string audioKey, Action<AudioClip> callback)
        {
            // Construct the path for the audio file
            string audioPath = Path.Combine(
                _localizationFilesDirectory,
                _currentCulture.TwoLetterISOLanguageName,
                "Audios",
                audioKey ?? ""
            );

            // The key must include the file extension, and the file is decoded as WAV whatever its
            // extension; a null key points at the Audios folder itself, which File.Exists rejects.
            if (File.Exists(audioPath))
            {
                string url = "file:///" + audioPath.Replace("\\", "/");
                using (UnityWebRequest www = UnityWebRequestMultimedia.GetAudioClip(url, AudioType.WAV))
                {
                    yield return www.SendWebRequest();
                    if (www.result == UnityWebRequest.Result.ConnectionError ||
                        www.result == UnityWebRequest.Result.ProtocolError)
                    {
                        Debug.LogError("Error loading audio: " + www.error);
                        callback(null);
                    }
                    else
                    {
                        AudioClip audioClip = DownloadHandlerAudioClip.GetContent(www);
                        callback(audioClip);
                    }
                }
            }
            else
            {
                Debug.LogWarning($"Localized audio for key '{audioKey}' not found in path: {audioPath}");
                callback(null);
            }
        }

        /// <summary>
        /// Reads synchronously and returns a new texture on each call, which the caller then owns.
        /// </summary>
        public Texture2D GetLocalizedImage(string imageKey)
        {
            // Construct the path for the image file
            string imagePath = Path.Combine(
                _localizationFilesDirectory,
                _currentCulture.TwoLetterISOLanguageName,
                "Images",
                imageKey ?? ""
            );

            if (File.Exists(imagePath))
            {
                byte[] imageData = File.ReadAllBytes(imagePath);
                Texture2D texture = new Texture2D(2, 2);
                texture.LoadImage(imageData);
                return texture;
            }
            else
            {
                Debug.LogWarning($"Image for key '{imageKey}' not found in path: {imagePath}");
                return null;
            }
        }

        private string GetCacheFilePath(string languageCode)
        {
            return Path.Combine(_cacheDirectory, languageCode + "_localization.dat");
        }

        /// <summary>
        /// Passing null makes missing keys return the key itself again.
        /// </summary>
        public void SetMissingTextString(string defaultText)
        {
            _missingTextString = defaultText;
        }

        /// <summary>
        /// Loads the text content of a file.
        /// Uses UnityWebRequest when the path is a URI,
        /// otherwise reads it from the local file system (such as on PC).
        /// </summary>
        private IEnumerator LoadStreamingAssetFile(string filePath, Action<string> onFileLoaded)
        {
            string fileContent = null;

            // If filePath looks like a URL/URI, use UnityWebRequest.
            if (filePath.Contains("://") || filePath.Contains(":///"))
            {
                using (UnityWebRequest request = UnityWebRequest.Get(filePath))
                {
                    yield return request.SendWebRequest();
                    if (request.result == UnityWebRequest.Result.Success)
                    {
                        fileContent = request.downloadHandler.text;
                    }
                    else
                    {
                        Debug.LogError("Error loading file with UnityWebRequest at path: " + filePath + ". Error: " + request.error);
                    }
                }
            }
            else
            {
                // At this point filePath should be a local file system path (e.g. for PC)
                if (File.Exists(filePath))
                {
                    fileContent = File.ReadAllText(filePath);
                }
                else
                {
                    Debug.LogError("File not found at path: " + filePath);
                }
            }

            // On failure the callback receives null, which TryLoadFromCSV treats as a file to
            // skip.
            onFileLoaded?.Invoke(fileContent);
        }

    }
}
