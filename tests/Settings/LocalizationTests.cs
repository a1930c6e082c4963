/*
 * Tests LocalizationManager on a bare engine host, with packs written as CSV and asset files under
 * Constant.LocalizationDirectory, one folder per language code. Start creates the manager and
 * records each culture name that OnLocalizationLoaded reports. Tests wait on the length of that
 * list and read the order of loads from it. The cases cover loading and caching, a missing pack,
 * text lookup with its fallbacks, components that refresh on load, and the in-scene self test.
 */
using System.Collections.Generic;
using System.IO;
using Elrenex.Core.Localization.Runtime;
using Elrenex.Core.Localization.Runtime.Tests;
using Elrenex.Shared.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;

namespace Elrenex.Tests.Settings
{
    public class LocalizationTests
    {
        static LocalizationManager Start(List<string> loaded)
        {
            UnityHost.Boot();
            LocalizationManager manager = null;
            UnityHost.Load(() => manager = new GameObject("Localization").AddComponent<LocalizationManager>());
            manager.OnLocalizationLoaded += culture => loaded.Add(culture.Name);
            return manager;
        }

        /// <summary>
        /// Creates language/folder under the pack directory and writes the CSV when one is given.
        /// The path is returned either way, so binary assets such as logo.png can be written to it.
        /// </summary>
        static string Pack(string language, string folder, string file, string csv = null)
        {
            string dir = Path.Combine(Constant.LocalizationDirectory, language, folder);
            Directory.CreateDirectory(dir);
            string path = Path.Combine(dir, file);
            if (csv != null) File.WriteAllText(path, csv);
            return path;
        }

        /// <summary>
        /// The en-US pack comes from two CSVs, one in a subfolder, and lookups find keys from both.
        /// Its cache file is named after the language code: en_localization.dat. After a French
        /// load, the English ui.csv is deleted and en-GB is requested twice. en-GB is reported
        /// once, and start_game still reads "Start Game", which can only come from the cache, as
        /// the log line confirms.
        /// </summary>
        [Fact]
        public void LoadLanguagePack_reads_the_csv_files_writes_the_cache_and_reads_it_back()
        {
            var loaded = new List<string>();
            var manager = Start(loaded);
            string csv = Pack("en", "Text", "ui.csv", "Key,Value\nstart_game,Start Game");
            // The quoted value keeps both its comma and its {0} placeholder.
            Pack("en", "Text/menus", "more.csv", "Key,Value\nexit_game,Exit Game\ngreeting,\"Hello {0}, welcome\"");
            Pack("fr", "Text", "ui.csv", "Key,Value\nstart_game,Commencer");

            manager.LoadLanguagePack(CultureCodes.English_UnitedStates);
            Assert.True(UnityHost.RunUntil(() => loaded.Count == 1, 5));
            Assert.Equal("Exit Game", manager.GetLocalizedText("exit_game"));
            Assert.Equal("Hello Alice, welcome", manager.GetLocalizedText("greeting", "Alice"));
            Assert.True(File.Exists(Path.Combine(Constant.LocalizationCacheDirectory, "en_localization.dat")));

            manager.LoadLanguagePack(CultureCodes.French_France);
            Assert.True(UnityHost.RunUntil(() => loaded.Count == 2, 5));
            File.Delete(csv);
            manager.LoadLanguagePack(CultureCodes.English_UnitedKingdom);
            // The repeated request adds no second en-GB entry to the list.
            manager.LoadLanguagePack(CultureCodes.English_UnitedKingdom);
            UnityHost.RunFrames(2);

            Assert.Equal(new[] { "en-US", "fr-FR", "en-GB" }, loaded);
            Assert.Equal("Start Game", manager.GetLocalizedText("start_game"));
            Assert.Contains(UnityHost.Logs, log => log.Message.StartsWith("Loaded localization from cache: "));
        }

        /// <summary>
        /// German has no pack folder. The load logs an error naming the missing directory and a
        /// failure for the language code de, raises no event, and keeps the English text.
        /// </summary>
        [Fact]
        public void A_missing_pack_folder_logs_its_error_and_keeps_the_loaded_text()
        {
            var loaded = new List<string>();
            var manager = Start(loaded);
            Pack("en", "Text", "ui.csv", "Key,Value\nstart_game,Start Game");
            manager.LoadLanguagePack(CultureCodes.English_UnitedStates);
            Assert.True(UnityHost.RunUntil(() => loaded.Count == 1, 5));

            manager.LoadLanguagePack(CultureCodes.German_Germany);
            UnityHost.RunFrames(2);

            Assert.Single(loaded);
            Assert.Contains(UnityHost.Logs, log => log.Type == LogType.Error && log.Message.StartsWith("Localization directory not found: "));
            Assert.Contains(UnityHost.Logs, log => log.Message == "Failed to load localization for de");
            Assert.Equal("Start Game", manager.GetLocalizedText("start_game"));

            Pack("de", "Text", "ui.csv", "Key,Value\nstart_game,Spiel starten"); // the pack arrives and the user tries again
            manager.LoadLanguagePack(CultureCodes.German_Germany);
            Assert.True(UnityHost.RunUntil(() => loaded.Count == 2, 5));
            Assert.Equal("Spiel starten", manager.GetLocalizedText("start_game"));
        }

        /// <summary>
        /// Lookup order: a formatted value when arguments are given, or the raw value with {0} left
        /// in when they are not. For an unknown key it returns the key itself, until
        /// SetMissingTextString supplies a replacement.
        /// </summary>
        [Fact]
        public void GetLocalizedText_gives_the_value_else_the_missing_text_else_the_key()
        {
            var loaded = new List<string>();
            var manager = Start(loaded);
            Pack("en", "Text", "ui.csv", "Key,Value\ngreeting,Hello {0}");
            manager.LoadLanguagePack(CultureCodes.English_UnitedStates);
            Assert.True(UnityHost.RunUntil(() => loaded.Count == 1, 5));

            Assert.Equal("Hello Ann", manager.GetLocalizedText("greeting", "Ann"));
            Assert.Equal("Hello {0}", manager.GetLocalizedText("greeting"));
            Assert.Equal("quit", manager.GetLocalizedText("quit"));
            manager.SetMissingTextString("???");
            Assert.Equal("???", manager.GetLocalizedText("quit"));
        }

        /// <summary>
        /// A label whose text is the key start_game, an image keyed logo.png and an audio source
        /// keyed hello.wav are all created before the pack loads. The load replaces the text, sets
        /// the font registered as a resource, builds a 4 by 2 sprite from the PNG and plays an
        /// 800-sample clip from the WAV.
        /// </summary>
        [Fact]
        public void Localized_components_refresh_when_a_pack_loads()
        {
            var loaded = new List<string>();
            var manager = Start(loaded);
            Pack("en", "Text", "ui.csv", "Key,Value\nstart_game,Start Game");
            File.WriteAllBytes(Pack("en", "Images", "logo.png"), new Texture2D(4, 2).EncodeToPNG());
            File.WriteAllBytes(Pack("en", "Audios", "hello.wav"), Wav(800));
            var font = ScriptableObject.CreateInstance<TMP_FontAsset>();
            UnityHost.AddResource("Fonts/EnglishFont SDF", font);
            TMP_Text text = null;
            Image image = null;
            AudioSource audio = null;
            UnityHost.Load(() =>
            {
                var label = new GameObject("Label");
                text = label.AddComponent<TextMeshProUGUI>();
                text.text = "start_game";
                label.AddComponent<LocalizedTextMeshPro>();
                label.AddComponent<LocalizedFontTextMeshPro>();
                var logo = new GameObject("Logo");
                image = logo.AddComponent<Image>();
                logo.AddComponent<LocalizedImage>().LocalizedImageKey = "logo.png";
                var voice = new GameObject("Voice");
                audio = voice.AddComponent<AudioSource>();
                voice.AddComponent<LocalizedAudio>().LocalizedAudioKey = "hello.wav";
            });
            // One frame runs so the new components are live before the pack loads.
            UnityHost.Frame();

            manager.LoadLanguagePack(CultureCodes.English_UnitedStates);

            Assert.True(UnityHost.RunUntil(() => audio.isPlaying, 5));
            Assert.Equal("Start Game", text.text);
            Assert.Same(font, text.font);
            Assert.Equal(4, image.sprite.texture.width);
            Assert.Equal(2, image.sprite.rect.height);
            Assert.Equal(800, audio.clip.samples);
        }

        /// <summary>
        /// Runs the self test twice. On a project without packs it logs each key with its expected
        /// text and creates no LocalizationAssets folder under Application.dataPath. A pack already
        /// in that folder survives a second run.
        /// </summary>
        [Fact]
        public void The_in_scene_self_test_logs_each_result()
        {
            UnityHost.Boot();
            UnityHost.Load(() =>
            {
                new GameObject("Localization").AddComponent<LocalizationManager>();
                new GameObject("SelfTest").AddComponent<TestLocalizationManager>();
            });
            UnityHost.RunFrames(3);

            // the steps read the table before their load has run, as they do in Unity
            Assert.Contains(UnityHost.Logs, log => log.Message == "start_game: start_game (Expected: Start Game)");
            Assert.Contains(UnityHost.Logs, log => log.Message == "greeting: greeting (Expected: Hello Alice, welcome to the adventure!)");
            Assert.False(Directory.Exists(Path.Combine(Application.dataPath, "LocalizationAssets")));

            // a project that already has packs there keeps them
            string ownPack = Path.Combine(Application.dataPath, "LocalizationAssets", "fr", "Text", "ui.csv");
            Directory.CreateDirectory(Path.GetDirectoryName(ownPack));
            File.WriteAllText(ownPack, "Key,Value\nstart_game,Commencer");
            UnityHost.Load(() =>
            {
                new GameObject("Localization").AddComponent<LocalizationManager>();
                new GameObject("SelfTest").AddComponent<TestLocalizationManager>();
            });
            UnityHost.RunFrames(3);
            Assert.True(File.Exists(ownPack));
        }

        /// <summary>
        /// Builds a silent 16-bit mono PCM WAV at 8000 Hz: a 44-byte header followed by samples × 2
        /// bytes of zeros. The byte rate is 8000 × 2 = 16000 and the block align is 2. For 800
        /// samples the data chunk holds 1600 bytes, the RIFF size field is 36 + 1600 = 1636, and
        /// the file is 1644 bytes long.
        /// </summary>
        static byte[] Wav(int samples)
        {
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            // The chunk tags are ASCII, so each char is written as one byte. BinaryWriter writes
            // the size fields little-endian, as the WAV format expects.
            writer.Write("RIFF".ToCharArray()); writer.Write(36 + samples * 2); writer.Write("WAVEfmt ".ToCharArray());
            writer.Write(16); writer.Write((short)1); writer.Write((short)1); writer.Write(8000); writer.Write(16000);
            writer.Write((short)2); writer.Write((short)16); writer.Write("data".ToCharArray()); writer.Write(samples * 2);
            writer.Write(new byte[samples * 2]);
            return stream.ToArray();
        }
    }
}
