/*
 * Loads a key=value string table for the device language from a Resources text asset on first use
 * and returns strings by key. The language is read once, in the constructor reached through
 * Instance, and unmatched languages or missing files fall back to English.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

    public class LocalizationManager
    {
        private string _LoadedFileName = string.Empty;
        private Dictionary<string, string> _Strings = new Dictionary<string, string>();

        public LocalizationManager ()
        {
            LoadLocalization();
            
	    }
        

		#region Singleton
		private static LocalizationManager _Instance = null;
		public static LocalizationManager Instance
		{
			get
			{
				if ( _Instance == null )
				{
					_Instance = new LocalizationManager();
				}
				return _Instance;
			}
		}
		#endregion
        void LoadLocalization()
        {
            _Strings.Clear();
            SystemLanguage currentSystemLanguage = Application.systemLanguage;
            // Traditional Chinese maps to the TraditionalChinese asset; simplified Chinese and any
            // other unlisted language take English.
            switch (currentSystemLanguage)
            {
                case SystemLanguage.English:
                    _LoadedFileName = "English";
                    break;

                case SystemLanguage.Spanish:
                    _LoadedFileName = "Spanish";
                    break;

                case SystemLanguage.French:
                    _LoadedFileName = "French";
                    break;

                case SystemLanguage.ChineseTraditional:
                    _LoadedFileName = "TraditionalChinese";
                    break;

                case SystemLanguage.Italian:
                    _LoadedFileName = "Italian";
                    break;

                case SystemLanguage.Korean:
                    _LoadedFileName = "Korean";
                    break;

                case SystemLanguage.Japanese:
                    _LoadedFileName = "Japanese";
                    break;

                case SystemLanguage.German:
                    _LoadedFileName = "German";
                    break;

                case SystemLanguage.Russian:
                    _LoadedFileName = "Russian";
                    break;

                default:
                    _LoadedFileName = "English";
                    break;
            }

            // A missing localized asset is replaced by the English one.
            TextAsset textAsset = Resources.Load(_LoadedFileName) as TextAsset;
            if (textAsset == null)
            {
                _LoadedFileName = "English";
                textAsset = Resources.Load(_LoadedFileName) as TextAsset;
            }
            string fileText = textAsset.text;
            // Splitting "\r\n" on the single-character alternatives yields an empty entry between
            // them, which the empty-line check skips.
            string[] lines = Regex.Split(fileText, "\n|\r|\r\n");

            for (int i = 0; i < lines.Length; ++i)
            {
                string l = lines[i];

                if (l == string.Empty)
                {
                    continue;
                }

                // The key ends at the first '='; the value keeps any later one. A line without '='
                // is logged and skipped.
                string[] currentline = l.Split(new char[] { '=' }, 2);
                if (currentline.Length != 2)
                {
                    Debug.LogError("Formatting issue in line " + l);
                    continue;
                }
                // Keys and values are not trimmed, so "title = Hi" stores key "title " and value "
                // Hi"; a repeated key makes Dictionary.Add throw.
                _Strings.Add(currentline[0], currentline[1]);
            }
        }

        public string Get(string inKey)
        {
            // An empty key logs a warning with a stack trace and returns an empty string; a null
            // key goes on to TryGetValue, which throws ArgumentNullException.
            if (inKey == string.Empty)
            {
                Debug.LogWarning("Empty Key! " + UnityEngine.StackTraceUtility.ExtractStackTrace());
                return string.Empty;
            }

            string returnValue;
            if (!_Strings.TryGetValue(inKey, out returnValue))
            {
                // On a miss TryGetValue leaves returnValue null, so null is returned after the
                // error is logged.
                Debug.LogError("String with key " + inKey + " is missing from " + _LoadedFileName);
            }

            return returnValue;
        }
    }
