///use JSON.net to load language files
using Newtonsoft.Json;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

///simple object based interface to store intermediate localization state;
namespace Utilities.Localization
{
    //-----------------------------------------------------------------------

    public class Localizer : GenericSingletonBehaviour<Localizer>
    {
        #region data

        /// <summary>
        /// Each entry pairs a language code with a JSON text asset; LoadLanguageJson searches them
        /// in array order and uses the first match.
        /// </summary>
        [SerializeField] private LanguageTextAssets[] Languages;
        [SerializeField] private string DefaultLanguage;

        /// <summary>
        /// Active lookup table from string identifier to translated text. It is null until a
        /// language is loaded or after ClearDictionary, and every reader checks for that.
        /// </summary>
        Dictionary<string, string> _localizedStrings;
        #endregion

        #region LifecycleFunctions

        //---------------------------------------------------------------------------

        protected override void Awake()
        {
            base.Awake();

            // With no default configured, the table stays null, so lookups fall back to returning
            // the identifier itself.
            if (!string.IsNullOrEmpty(DefaultLanguage))
                LoadLanguageJson(DefaultLanguage);
        }

        //---------------------------------------------------------------------------

        public override string GetName()
        {
            return ("Localizer");
        }
        
        public static Localizer Instance
        {
            get
            {
                EnsureInstance();
                return _instance;
            }
        }

        #endregion

        #region PublicFunctions

        /// \brief clears the dictionary out
        public void ClearDictionary()
        {
            _localizedStrings = null;
        }

        //---------------------------------------------------------------------------

        /// \brief loads in a language based on a language name
        /// "en" == enlish
        /// "fr" == french, etc etc
        public void LoadLanguageJson( string language )
        {
            // An unknown language code matches nothing and leaves the current table untouched,
            // whatever was loaded before.
            foreach(LanguageTextAssets assets in Languages)
            {
                if (assets.Language == language)
                {
                    // Loading replaces the whole table rather than merging; use
                    // AddLocalizedStrings to layer entries on top.
                    _localizedStrings = JsonConvert.DeserializeObject<Dictionary<string, string>>(assets.LanguageJson.text);
                    return;
                }
            }
            

        }

        //---------------------------------------------------------------------------

        /// \brief loads a language from a json file;
        public void LoadLanguageJsonFile( string jsonFileName )
        {
            // Exceptions from reading or parsing are not caught here, and they occur before the
            // assignment, so the current table stays as it was.
            var file = File.ReadAllText(jsonFileName);
            
            _localizedStrings = JsonConvert.DeserializeObject<Dictionary<string, string>>(file);
        }

        //---------------------------------------------------------------------------

        /// \brief does a runtime add to the localized strings
        public void AddLocalizedStrings(string jsonContent)
        {
            var newLoc = JsonConvert.DeserializeObject<Dictionary<string, string>>(jsonContent);

            // With no table yet, the parsed dictionary is adopted as is instead of copied.
            if (_localizedStrings == null)
            {
                _localizedStrings = newLoc;
                return;
            }

            foreach( var loc in newLoc)
            {
                // Indexer assignment lets new entries override existing keys: adding {"A":"x"}
                // over {"A":"y","B":"z"} yields A=x, B=z.
                _localizedStrings[loc.Key] = loc.Value;
            }
        }

        //---------------------------------------------------------------------------

        /// \brief index operator returns a read only string
        public string this[string identifier]
        {
            get
            {
                // A null identifier returns a fixed marker text instead of reaching the dictionary
                // lookup, which would throw on a null key.
                if (identifier == null)
                    return ("LocaStringIdentifier is null");

                
                if( _localizedStrings != null)
                {
                    string localized = "";
                    if( _localizedStrings.TryGetValue(identifier ,out localized))
                    {
                        return localized;
                    }
                }
                // Missing keys, or no table at all, log a warning and return the identifier
                // unchanged, so the UI shows the raw key instead of blank text.
                Debug.LogWarning("LOCALIZER: StringID " + identifier + " not found");

                return identifier;
            }
        }


        //---------------------------------------------------------------------------

        /// \brief returns the number of strings in the dictionary
        public int Count
        {
            get {

                // Reports zero when no language is loaded.
                if (_localizedStrings == null)
                    return 0;

                return _localizedStrings.Count;
            }
        }


        /// \brief supports a simple editor function to easily find things in the global config loca
        public void FillListWithFindResults(string search, List<KeyValuePair<string, string>> foundEntries)
        {
            if (_localizedStrings == null)
                return;

            // Both sides are lowercased for a case-insensitive substring match; results are
            // appended to the caller's list, which is not cleared first.
            string searchLower = search.ToLower();

            foreach (var loca in _localizedStrings)
            {
                if (loca.Key.ToLower().Contains(searchLower))
                {
                    foundEntries.Add(loca);
                }
            }
        }

        //---------------------------------------------------------------------------

        #endregion
    }
}
