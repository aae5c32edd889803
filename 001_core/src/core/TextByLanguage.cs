using System.Collections.Generic;
using System.Text.RegularExpressions;
using shared;
using ui;
using UnityEngine;

namespace core
{
    /*
     * Call TextByLanguage.Get(key) EVERYWHERE to get text that is specific to the language that the user has chosen.
     *  To add a new language:
     *   - Add a column in Language/AllText.csv for that language, and make sure text for that language is added
     *     in each key's row. IF A LANGUAGE'S TEXT MATCHES ANOTHER LANGUAGE ALREADY IN THE FILE, ADD TEXT TO THAT LANGUAGE 
     *     ANYWAY (e.g. copy and paste the text that matches the other language). THIS WILL SIGNIFICANTLY REDUCE TECH
     *     DEBT IN THE FUTURE (I'll know exactly where to look to update the string for that specific language).
     *   - Add an entry to the Language enum.
     *   - Add a button to the language menu. Use one of the existing buttons as a template for setting the language
     *     to use the same font size.
     *  To add a new section to the "encyclopedia" (the PRESS ENTER TO ACCESS ENCYCLOPEDIA section in the pause menu):
     *   - Add a new key to the csv and all the corresponding translations. Match empty values by assigning them a
     *     space character (" ") instead, otherwise it's possible that the TextByLanguage init will read the column
     *     incorrectly and break the encyclopedia page change.
     *   - Add a GameObject to the encyclopedia prefab as a child of EncyclopediaPage and name it whatever you need.
     *   - Inside that GameObject, add a single GameObject child named TextAsset with Text Component you can set in inspector
     *   - Ensure you set the key of the TextAsset to the same key in the .csv file. This will put text inside the
     *     encyclopedia page that changes with language selection if you use the 'Get' function.
     *  To add or modify gender tagging:
     *   - Use the "|mas|", "|fem|", or "|neu|" tag in front of nouns and pronouns.
     *   - Use the "[[|M/F|]]" tag in adjectives to divide which parts show depending on gender.
     *   - Adjectives that conform to its noun's gender are all CAPITALIZED. (solo->sola->soles)
     *   - See examples in the .csv for more help.
     */

    public static class TextByLanguage
    {
        /// <summary>
        /// None is the result when a noun carries no tag, or when its last |...| tag is not one of
        /// the three gender tags below.
        /// </summary>
        public enum Gender
        {
            None,
            Feminine,
            Masculine,
            Neuter
        }

        /// <summary>
        /// Rows kept in csv order so Get can replace substrings in a stable order. Each row's value
        /// list is the same List instance stored in the dictionary, so edits to one show up in the
        /// other.
        /// </summary>
        private static List<KeyValuePair<string, List<string>>> textForAllLanguages_s;
        /// <summary>
        /// Exact-key lookup. Keys added later by ForceAddKey go only into the list above, never
        /// into this dictionary.
        /// </summary>
        private static Dictionary<string, List<string>> textForAllLanguagesDic_s;
        /// <summary>
        /// Maps a value-column index (csv column minus one, after the key is removed) to the
        /// language name from the first row. Header cells that are empty get no entry.
        /// </summary>
        private static Dictionary<int, string> languageIndices_s;
        /// <summary>
        /// Indexes every row's value list. It starts at 0, the first language column, until
        /// ChangeLanguage is called.
        /// </summary>
        public static int currentLanguageIndex_s { get; private set; }
        /// <summary>
        /// The current language, as determined by originally exported text file.
        /// </summary>
        public static string CurrentLanguage => languageIndices_s[currentLanguageIndex_s];
        /// <summary>
        /// Tags are compared as whole strings, pipes included.
        /// </summary>
        public const string genderTagFeminine_c = "|fem|";
        public const string genderTagMasculine_c = "|mas|";
        public const string genderTagNeuter_c = "|neu|";

        /// <summary>
        /// Initialize text with text from a csv at languageCsvAssetPath.
        /// </summary>
        /// <param name="languageCsvAssetPath">The path to the csv file.</param>
        public static void Initialize(string languageCsvAssetPath)
        {
            // Re-initializing throws away the old tables. languageIndices_s is rebuilt from
            // scratch below.
            if (textForAllLanguages_s != null)
            { 	//shouldn't happen, but just in case
                textForAllLanguages_s.Clear();
                textForAllLanguages_s = null;
                textForAllLanguagesDic_s.Clear();
                textForAllLanguagesDic_s = null;
            }

            textForAllLanguages_s = new List<KeyValuePair<string, List<string>>>();
            textForAllLanguagesDic_s = new Dictionary<string, List<string>>();
            var csvLoader = new CSVLoader();
            foreach (var entry in csvLoader.Load(languageCsvAssetPath))
            {
                // Rows with an empty key cell are skipped. A duplicate key makes Dictionary.Add
                // throw, so keys must be unique.
                if (!string.IsNullOrEmpty(entry.contents[0]))
                {
                    var value = new List<string>(entry.contents);
                    // After this removal, value[i] holds csv column i + 1.
                    value.RemoveAt(0);  //take off the key for the value
                    textForAllLanguages_s.Add(new KeyValuePair<string, List<string>>(entry.contents[0], value));
                    textForAllLanguagesDic_s.Add(entry.contents[0], value);
                }
            }
            languageIndices_s = new Dictionary<int, string>();
            // The first kept row is read as the header of language names. An empty csv throws
            // here.
            var languageRow = textForAllLanguages_s[0].Value;
            for (int i = 0; i < languageRow.Count; i++)
            {
                if (!string.IsNullOrEmpty(languageRow[i]))
                {
                    languageIndices_s.Add(i, languageRow[i]);
                }
            }
        }

        /// <summary>
        /// Get language-specific text for inputText.
        /// </summary>
        /// <param name="inputText">Text at a specific language.</param>
        /// <returns>The text in the language of textForAllLanguages_s.</returns>
        public static string Get(string inputText)
        {
            if (textForAllLanguages_s == null || textForAllLanguages_s.Count == 0)
            { 	//shouldn't ever happen in final game...
                throw new System.InvalidOperationException("TextByLanguage has not yet been Initialized.");
            }

            if (inputText == null)
            {
                return null;
            }

            //first try the inputText as a dictionary lookup
            if (textForAllLanguagesDic_s.ContainsKey(inputText))
            {
                return textForAllLanguagesDic_s[inputText][currentLanguageIndex_s];
            }

            //else try to parse basic text lookup
            for (int j = 0; j < textForAllLanguages_s.Count; j++)
            {
                if (inputText.Contains(textForAllLanguages_s[j].Key))
                {   //slow but whatever, unless we have long sentences that need some translations
                    string itemKey = textForAllLanguages_s[j].Key;
                    string itemValue = textForAllLanguages_s[j].Value[currentLanguageIndex_s];
                    inputText = inputText.Replace(itemKey, itemValue);
                }
            }
            return inputText;
        }

        /// <summary>
        /// Switch to the language at languageKey and refresh all text on screen.
        /// </summary>
        /// <param name="languageKey">The index of the language column.</param>
        public static void ChangeLanguage(int languageKey)
        {
            // An out-of-range index keeps the current language, but the refresh below still runs.
            if (languageKey >= 0 && languageKey < languageIndices_s.Count)
            {
                currentLanguageIndex_s = languageKey;
            }

            // FindObjectsOfType skips inactive objects, so hidden TextPlus components are not
            // marked here.
            TextPlus[] texts = Object.FindObjectsOfType<TextPlus>();
            for (int i = 0; i < texts.Length; i++)
            {
                // Marks the text for a mesh rebuild on the next UI update.
                texts[i].SetVerticesDirty();
            }
        }

        /// <summary>
        /// Set text as the value of key for every language, adding the key if it doesn't exist yet.
        /// </summary>
        /// <param name="key">The key to set.</param>
        /// <param name="text">The text to use for every language.</param>
        public static void ForceAddKey(string key, string text)
        {
            // Linear search. keyIndex ends at -1 when the key is absent.
            int keyIndex = textForAllLanguages_s.Count - 1;
            for (; keyIndex >= 0; keyIndex--)
            {
                if (key.Equals(textForAllLanguages_s[keyIndex].Key))
                {
                    break;
                }
            }

            if (keyIndex < 0)
            {
                var value = new List<string>();
                // The new row gets one empty cell per named language, which can be fewer than the
                // csv's columns if the header had blanks.
                for (int i = 0; i < languageIndices_s.Keys.Count; i++)
                {
                    value.Add(string.Empty);
                }
                textForAllLanguages_s.Add(new KeyValuePair<string, List<string>>(key, value));
                keyIndex = textForAllLanguages_s.Count - 1;
            }

            // Overwrites every cell, so all languages show the same text.
            for (int i = 0; i < textForAllLanguages_s[keyIndex].Value.Count; i++)
            {
                textForAllLanguages_s[keyIndex].Value[i] = text;
            }
        }

        /// <summary>
        /// Returns the object with both the noun and adjective in the language's grammatical format.
        /// </summary>
        /// <param name="noun"></param>
        /// <param name="adjective"></param>
        /// <returns>The combined noun and adjective.</returns>
        public static string CombineNounAndAdjective(string noun, string adjective)
        {
            // Get the languaged strings.
            noun = Get(noun);
            adjective = Get(adjective);;

            // Regular expression for a language tag.
            var languageTag = new Regex("\\|(.+?)\\|");

            // Determine the gender of the noun. Remove the gender tag since we don't need it anymore.
            Gender gender = Gender.None;
            // The last tag seen decides the gender. Any other |...| tag also resets the gender to
            // None. Each tag is cut out of the noun.
            foreach (Match match in languageTag.Matches(noun))
            {
                gender = match.Value.Equals(genderTagFeminine_c) ? Gender.Feminine :
                    match.Value.Equals(genderTagMasculine_c) ? Gender.Masculine :
                    match.Value.Equals(genderTagNeuter_c) ? Gender.Neuter : Gender.None;
                noun = noun.Replace(match.Value, string.Empty);
            }

            // Different languages combine the noun and adjective differently.
            switch (currentLanguageIndex_s)
            {
                // Spanish and English put the adjective before the noun and return before the
                // [[|M/F|]] split, so their adjectives are used whole.
                case (int)Language.Spanish:
                case (int)Language.English:
                    return $"{adjective} {noun}";
                case (int)Language.German:
                    // Masculine gets "er", Feminine gets "e", and Neuter or None gets "es". For
                    // example, "klein" with a masculine noun becomes "kleiner " followed by the
                    // noun.
                    string generizedEnding = gender == Gender.Masculine ? "er " :
                        gender == Gender.Feminine ? "e " : "es ";
                    return $"{adjective}{generizedEnding}{noun}";
                default:
                    break;
            }

            // Regular expression for the male/female tag used in some languages.
            var genderTag = new Regex("\\[\\[\\|M/F\\|\\]\\]");

            // Just for French, the parts of the adjective string that pertain to a feminine gender are used.
            // If there isn't a gender tag, the whole adjective is used.
            foreach (Match match in genderTag.Matches(adjective))
            {
                // Masculine keeps the text before the tag, and every other gender, including None,
                // keeps the text after it. For example, "beau[[|M/F|]]belle" gives "beau" or
                // "belle".
                adjective = gender == Gender.Masculine ? adjective.Substring(0, match.Index) :
                    adjective.Substring(match.Index + match.Length);
            }

            // French puts the adjective after the noun.
            return $"{noun} {adjective}";
        }
    }
}
