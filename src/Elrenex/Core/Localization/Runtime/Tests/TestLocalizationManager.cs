using UnityEngine;
using System.IO;

namespace Elrenex.Core.Localization.Runtime.Tests
{
    /// <summary>
    /// In-scene self-test that writes CSV packs under Assets/LocalizationAssets, loads them and
    /// logs actual against expected values.
    /// </summary>
    public class TestLocalizationManager : MonoBehaviour
    {
        private LocalizationManager localizationManager;
        private string localizationDirectory;
        private bool createdDirectory;
        
        private void Start()
        {
            // Runs from Start so LocalizationManager.Instance has been set in its Awake.
            RunAllTests();
        }
        
        private void SetUp()
        {
            localizationManager = LocalizationManager.Instance;
            localizationDirectory = Path.Combine(Application.dataPath, "LocalizationAssets");
            localizationManager.SetLocalizationPacksLocation(localizationDirectory);

            // Ensure we have a clean test environment
            if (!Directory.Exists(localizationDirectory))
            {
                Directory.CreateDirectory(localizationDirectory);
                createdDirectory = true;
            }
        }

        private void TearDown()
        {
            // Cleanup after tests to avoid leftover test data
            if (createdDirectory && Directory.Exists(localizationDirectory))
            {
                // Deletes the LocalizationAssets folder only when these tests created it.
                Directory.Delete(localizationDirectory, true);
            }
        }

        public void RunAllTests()
        {
            SetUp();
            
            // Test Load Pack and Localization
            TestLoadLanguagePack_ValidCSV();
            TestGetLocalizedText_WithArgs();
            TearDown();
        }

        private void TestLoadLanguagePack_ValidCSV()
        {
            // Clear the cache to treat the language pack as new
            LocalizationManager.Instance.ClearCache();
            Debug.Log("Running TestLoadLanguagePack_ValidCSV...");

            // Sample CSV content
            string csvContent = "Key,Value\nstart_game,Start Game\nexit_game,Exit Game";
            
            // Save CSV file for testing
            string csvFilePath = Path.Combine(localizationDirectory, "en", "Text", "localization.csv");
            Directory.CreateDirectory(Path.Combine(localizationDirectory, "en", "Text"));
            File.WriteAllText(csvFilePath, csvContent);

            // Load Language Pack
            localizationManager.LoadLanguagePack(CultureCodes.English_UnitedStates);

            // Check if localized text is loaded
            string startGameText = localizationManager.GetLocalizedText("start_game");
            string exitGameText = localizationManager.GetLocalizedText("exit_game");
            
            Debug.Log($"start_game: {startGameText} (Expected: Start Game)");
            Debug.Log($"exit_game: {exitGameText} (Expected: Exit Game)");
            
            // Removes the pack file while the load may still be running.
            File.Delete(csvFilePath);
        }

        private void TestGetLocalizedText_WithArgs()
        {
            // Clear the cache to treat the language pack as new
            LocalizationManager.Instance.ClearCache();
            Debug.Log("Running TestGetLocalizedText_WithArgs...");

            // Sample CSV content
            string csvContent = "Key,Value\ngreeting,\"Hello {0},welcome to the adventure!\"";

            // Save CSV file for testing
            string csvFilePath = Path.Combine(localizationDirectory, "en", "Text", "localization.csv");
            Debug.Log($"csvFilePath = {csvFilePath}");
            Directory.CreateDirectory(Path.Combine(localizationDirectory, "en", "Text"));
            File.WriteAllText(csvFilePath, csvContent);

            // Load Language Pack
            localizationManager.LoadLanguagePack(CultureCodes.English_UnitedStates);

            // Check if localized text with formatting is loaded correctly
            string greetingText = localizationManager.GetLocalizedText("greeting", "Alice");
            Debug.Log($"greeting: {greetingText} (Expected: Hello Alice, welcome to the adventure!)");
            File.Delete(csvFilePath);
        }

        /// <summary>
        /// Not called by RunAllTests.
        /// </summary>
        private void TestLoadLanguagePack_WithCache()
        {
            Debug.Log("Running TestLoadLanguagePack_WithCache...");

            // Sample CSV content
            string csvContent = "Key,Value\nstart_game,Start Game\nexit_game,Exit Game";
            
            // Save CSV file for testing
            string csvFilePath = Path.Combine(localizationDirectory, "en", "Text", "localization.csv");
            Directory.CreateDirectory(Path.Combine(localizationDirectory, "en", "Text"));
            File.WriteAllText(csvFilePath, csvContent);

            // First load should cache the data
            localizationManager.LoadLanguagePack(CultureCodes.English_UnitedStates);
            
            // Clear cache and reload
            localizationManager.ClearCache();
            localizationManager.LoadLanguagePack(CultureCodes.English_UnitedStates);

            string startGameText = localizationManager.GetLocalizedText("start_game");
            Debug.Log($"start_game (from cache): {startGameText} (Expected: Start Game)");
            Directory.Delete(localizationDirectory, true);
        }

        /// <summary>
        /// Not called by RunAllTests.
        /// </summary>
        private void TestClearCache()
        {
            Debug.Log("Running TestClearCache...");

            // Sample CSV content
            string csvContent = "Key,Value\nstart_game,Start Game\nexit_game,Exit Game";
            
            // Save CSV file for testing
            string csvFilePath = Path.Combine(localizationDirectory, "en", "Text", "localization.csv");
            Directory.CreateDirectory(Path.Combine(localizationDirectory, "en", "Text"));
            File.WriteAllText(csvFilePath, csvContent);
            
            // Load Language Pack and Cache
            localizationManager.LoadLanguagePack(CultureCodes.English_UnitedStates);
            
            // Clear the cache
            localizationManager.ClearCache();
            Debug.Log("Cache cleared.");

        }

        private void TestGetLocalizedAudio()
        {
        }
    }
}
