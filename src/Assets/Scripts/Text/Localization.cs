/*
 * Loads a tab-separated translation table into memory and translates strings by using the source
 * text itself as the lookup key. Initialize reads the table from a file on disk when LQA hotkeys
 * are enabled, and from a Resources text asset otherwise. It then calls SetLanguage, which
 * refreshes every live text block, tooltip and chat window. Localize falls back to the
 * untranslated text on any lookup or formatting failure, and leaves strings made only of digits
 * and simple punctuation unchanged. ReimportLocalizationFile regenerates the table from a
 * spreadsheet with an external exporter and then reloads it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using Assets.Scripts.Config;
using Assets.Scripts.UI.Controls;
using Assets.Scripts.UI.Windows.Chat;
using UnityEngine;
using Process = System.Diagnostics.Process;

namespace Assets.Scripts.Text
{
    public static class Localization
    {
        private static readonly string LocalizationFilePath;

        private static Language _language;

        /// <summary>
        /// Maps source text to a map from language to translated text. Only Initialize fills it.
        /// </summary>
        private static Dictionary<string, Dictionary<Language, string>> _translations;

        static Localization()
        {
            _translations = new Dictionary<string, Dictionary<Language, string>>();
            // The on-disk path sits next to the data folder. The other path is a Resources path,
            // which has no file extension.
            LocalizationFilePath = PlatformSettings.LqaHotkeysEnabled ? IOWrapper.CombinePaths(Application.dataPath + "/../", "Ara Fell Localization.txt") : "Data/Ara Fell Localization";
        }

        /// <summary>
        /// Until this runs, Localize finds an empty table and returns every string unchanged
        /// through its catch.
        /// </summary>
        public static void Initialize()
        {
            _translations.Clear();

            int translationIndex = 1;
            // The lowest language value other than Off and Debug is the first translation column
            // kept.
            int minColumnToLoad = Enum.GetValues(typeof(Language)).Cast<int>().Where(x => x != ((int)Language.Off) && x != ((int)Language.Debug)).Min(x => x);
            int maxColumnToLoad = Enum.GetValues(typeof(Language)).Cast<int>().Max(x => x);
            // The enum maximum computed above is overwritten, so no column beyond 3 is loaded.
            maxColumnToLoad = 3;

            if (PlatformSettings.LqaHotkeysEnabled && !IOWrapper.FileExists(LocalizationFilePath))
            {
                Logging.LogError("Localization file is missing!  Expected location: " + LocalizationFilePath);
                return;
            }

            var localizationData = PlatformSettings.LqaHotkeysEnabled ? IOWrapper.GetFileContents(LocalizationFilePath) : Resources.Load<TextAsset>(LocalizationFilePath).text;
            // Splitting on both CR and LF leaves empty entries between CRLF pairs. Those lines
            // have no characters, so the inner loop skips them.
            var lines = localizationData.Split(new[] { '\r', '\n' });

            foreach (var line in lines)
            {
                var tempList = new StringBuilder();
                int currentColumn = 1;
                string key = string.Empty;
                // Columns are numbered from 1 and closed at each tab or at the last character.
                // Column 1 becomes the key and replaces any earlier entry with the same key.
                // Column n, when in range, is stored under the Language whose value is n. For
                // example, with a minimum of 2, the row Yes<tab>Si gives key Yes, Si for column 2,
                // and an empty string for column 3.
                for (int i = 0; i < line.Length; i++)
                {
                    if (line[i] == '\x9' || i + 1 == line.Length)
                    {
                        // The last character belongs to the final column unless it is itself a
                        // tab.
                        if (i + 1 == line.Length && line[i] != '\x9')
                            tempList.Append(line[i]);
                        if (currentColumn == translationIndex) //This is the first translation column - set the key
                        {
                            key = tempList.ToString();
                            _translations[key] = new Dictionary<Language, string>();
                        }
                        else if (currentColumn >= minColumnToLoad && currentColumn <= maxColumnToLoad)
                            _translations[key][(Language)currentColumn] = tempList.ToString();

                        tempList.Clear();

                        currentColumn++;
                        // Short rows get empty strings for their missing languages. Localize
                        // therefore returns an empty string for those languages instead of failing
                        // and falling back to the source text.
                        if (i + 1 == line.Length && currentColumn <= maxColumnToLoad)
                        {
                            //Some entries won't have the columns at the end and we'll need to generate them
                            for (var j = currentColumn; j <= maxColumnToLoad; j++)
                                _translations[key][(Language)j] = string.Empty;
                        }
                    }
                    else
                        tempList.Append(line[i]);
                }
            }

            SetLanguage(CustomSettings.Language);
        }

        /// <summary>
        /// Changing the language redraws existing UI text immediately, instead of waiting for each
        /// element to be rebuilt.
        /// </summary>
        public static void SetLanguage(Language language)
        {
            _language = language;
            TextBlock.RefreshAllText();
            ButtonTooltip.RefreshAllTooltips();
            ChatWindow.RefreshAllInstances();
        }

        /// <summary>
        /// Returns true only when every character is a digit or one of the listed symbols, as in
        /// "12:30" or "(+5%)", so such text is shown unchanged. An empty string returns false
        /// because the loop never reaches its return.
        /// </summary>
        private static bool TextIsNotLocalizable(string text)
        {
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] != '0'
                    && text[i] != '1'
                    && text[i] != '2'
                    && text[i] != '3'
                    && text[i] != '4'
                    && text[i] != '5'
                    && text[i] != '6'
                    && text[i] != '7'
                    && text[i] != '8'
                    && text[i] != '9'
                    && text[i] != '.'
                    && text[i] != ' '
                    && text[i] != ':'
                    && text[i] != '/'
                    && text[i] != '-'
                    && text[i] != '+'
                    && text[i] != '%'
                    && text[i] != '('
                    && text[i] != ')'
                    && text[i] != '>'
                    && text[i] != '?')
                    break;

                if (i + 1 == text.Length)
                    return true;
            }

            return false;
        }

        public static string Localize(this string originalText, params string[] parameters)
        {
            return Localize(originalText, false, parameters);
        }

        /// <summary>
        /// Passing true for localizeNumbers sends even number-like text through the table lookup.
        /// </summary>
        public static string Localize(string originalText, bool localizeNumbers, params string[] parameters)
        {
            return Localize(originalText, localizeNumbers, _language, parameters);
        }

        /// <summary>
        /// Translates into specificLanguage instead of the current language. When parameters are
        /// given, each one is translated like the main text unless it is number-like. The
        /// translated main text then serves as the format string; for example, Localize("Level
        /// {0}", "5") formats the translation of "Level {0}" with 5.
        /// </summary>
        public static string Localize(string originalText, bool localizeNumbers, Language specificLanguage, params string[] parameters)
        {
            if (originalText == null || originalText.Length == 0)
                return string.Empty;

            try
            {
                // Number-like text returns here before any parameters are applied, so its format
                // placeholders stay as written.
                if (!localizeNumbers && TextIsNotLocalizable(originalText))
                    return originalText;

                if (parameters != null && parameters.Length > 0)
                {
                    var transintoArray = new string[parameters.Length];
                    for (int i = 0; i < parameters.Length; i++)
                    {
                        if (TextIsNotLocalizable(parameters[i]))
                            transintoArray[i] = parameters[i];
                        else
                            transintoArray[i] = _translations[parameters[i].ToString()][specificLanguage];
                    }
                    var format = _translations[originalText][specificLanguage];
                    object[] objectsList = transintoArray;
                    return string.Format(format, objectsList);
                }
                else
                    return _translations[originalText][specificLanguage];

            }
            catch
            {
                // Reached on a missing key, a missing language entry, a null parameter or a bad
                // format string. The error is logged only in beta builds, and the untranslated
                // text is returned below.
                if (PlatformSettings.BetaEnabled)
                    Logging.LogError("Failed to localize string: " + originalText);

                return originalText;
            }
        }

        /// <summary>
        /// Does nothing unless LQA is enabled in player settings. The exporter writes the text
        /// table to the same file name the static constructor uses on disk, and Initialize then
        /// reloads it.
        /// </summary>
        public static void ReimportLocalizationFile()
        {
            if (!PlayerSettings.LqaEnabled)
                return;

            var xlsxFilePath = IOWrapper.CombinePaths(Application.dataPath + "/../", "localization.xlsx");
            var localizationFilePath = IOWrapper.CombinePaths(Application.dataPath + "/../", "Ara Fell Localization.txt");

            try
            {
                //Generate the file using the exporter executable
                var localizationExporterExe = IOWrapper.CombinePaths(Application.dataPath + "/../", "DorretraLocalizationExporter/DorretraLocalizationExporter.exe");
                var arguments = new List<string>();

                arguments.Add("/file");
                // Paths are quoted because they are joined into one argument string and may
                // contain spaces.
                arguments.Add("\"" + xlsxFilePath + "\"");
                arguments.Add("/o");
                arguments.Add("\"" + localizationFilePath + "\"");

                var p = new Process
                {
                    StartInfo = new ProcessStartInfo(localizationExporterExe, string.Join(" ", arguments))
                    {
                        WindowStyle = ProcessWindowStyle.Hidden,
                        Verb = "runas",
                        UseShellExecute = false,
                        CreateNoWindow = true
                    }
                };
                p.Start();
                // Waits for the exporter to finish so that Initialize reads the complete file.
                p.WaitForExit();

                Initialize();
            }
            catch (Exception e)
            {
                // Wraps any failure in a new exception carrying the spreadsheet path and the inner
                // exception text, then rethrows.
                throw new Exception(string.Format("Failed to copy, read, or delete temporary localization file: {0}.  Reason: {1}\r\n Inner: {2}", xlsxFilePath, e, e.InnerException == null ? "" : e.InnerException.ToString()));
            }
        }
    }
}
