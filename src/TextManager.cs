/*
 * Holds the translated strings for one language as a key-to-text dictionary and answers lookups by
 * key. InitInternal creates the dictionary and fills it through LoadLockit from a TextAsset under
 * Resources/Lockit named after the lowercase language. When that asset is missing, it falls back
 * to the English file. Setting LanguageSettings rebuilds the dictionary for another language.
 * Lookups return the key itself when it has no entry, and the parametrized versions substitute
 * placeholders {1} to {3}.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using System;
using System.Reflection;

public class TextManager : BaseSingletonObject
{  
    /// <summary>
    /// Maps each key to its translated text; it is null between DeinitInternal and the next
    /// InitInternal, so lookups must only run while initialized.
    /// </summary>
    public Dictionary<string, string> _lockitDict;



    //-------------Mono methods-----------------//
    public TextManager()
    {       
    }

    ~TextManager()
    {      
    }
	//-------------Protected Methods------------//
	protected override void InitInternal()
	{
        base.InitInternal();

        _lockitDict = new Dictionary<string, string>();
        
        ELockKitLanguages languageToLoad = LanguageSettings;
        LoadLockit(languageToLoad);
	}

    protected override void DeinitInternal()
	{
        _lockitDict = null;
        base.DeinitInternal();
	}
    //-------------Private Methods------------//  
    private void ReloadLockit(ELockKitLanguages language)
    {
        // A fresh dictionary is needed because LoadLockit uses Add, which throws on a key already
        // present.
        _lockitDict = null;
        _lockitDict = new Dictionary<string, string>();

        LoadLockit(language);
    }

    //-------------Public Methods------------//
    public string GetText(string lockitID)
    {
        // A null key returns an empty string, whereas a missing key returns the key itself.
        if (lockitID == null)
            return string.Empty;

        string translatedString;
        if (_lockitDict.TryGetValue(lockitID, out translatedString))
        {
            // Each value ends just before a newline, so a file with CRLF line endings leaves a
            // trailing carriage return on it, which is stripped here.
            if (translatedString.EndsWith("\r"))
            {
                translatedString = translatedString.Remove(translatedString.Length - 1);
            }
            return translatedString;
        }
        else
        {
            return lockitID;
        }
    }

    public string GetTextParametrized(string lockitID, string parameter)
    {
        string textWithParams;
        // There is no null check here, so a null key makes TryGetValue throw
        // ArgumentNullException; a missing key returns the key with nothing substituted.
        if (_lockitDict.TryGetValue(lockitID, out textWithParams))
        {
            textWithParams = textWithParams.Replace("{1}", parameter);
            return textWithParams;
        }
        return lockitID;
    }

    public string GetTextParametrized(string lockitID, string parameter1, string parameter2)
    {
        string textWithParams;
        if (_lockitDict.TryGetValue(lockitID, out textWithParams))
        {
            // Placeholders are replaced in order, so text inserted for {1} that itself contains
            // {2} is replaced again on the next line.
            textWithParams = textWithParams.Replace("{1}", parameter1);
            textWithParams = textWithParams.Replace("{2}", parameter2);
            return textWithParams;
        }
        return lockitID;
    }

    public string GetTextParametrized(string lockitID, string parameter1, string parameter2, string parameter3)
    {
        string textWithParams;
        if (_lockitDict.TryGetValue(lockitID, out textWithParams))
        {
            textWithParams = textWithParams.Replace("{1}", parameter1);
            textWithParams = textWithParams.Replace("{2}", parameter2);
            textWithParams = textWithParams.Replace("{3}", parameter3);
            return textWithParams;
        }
        return lockitID;
    }

    /// <summary>
    /// Each name, lowercased, is the Resources path suffix: SPANISH loads Lockit/spanish. The
    /// system-language mapping never yields SYSTEM_LANGUAGE, HASH or MAXLENGTH.
    /// </summary>
    public enum ELockKitLanguages
    {
        ENGLISH,
        FRENCH,
        GERMAN,
        ITALIAN,
        PORTUGUESE,
        DUTCH,
        POLISH,
        SPANISH,
        SWEDISH,
        KOREAN,
        CHINESE,
        RUSSIAN,
        SYSTEM_LANGUAGE,
        
        HASH,
        MAXLENGTH
    }
    public ELockKitLanguages LoadedLanguage { get; private set; }
    public ELockKitLanguages LanguageSettings
    {
        get
        {
            var languageString = string.Empty;
            if (string.IsNullOrEmpty(languageString))
            {
                return GetLockKitLanguageFromSystemLanguage();
            }
            else if (languageString.Equals("SYSTEM_LANGUAGE"))
            {
                return GetLockKitLanguageFromSystemLanguage();
            }
            else
            {
                if (Enum.IsDefined(typeof(ELockKitLanguages), languageString))
                    return (ELockKitLanguages)Enum.Parse(typeof(ELockKitLanguages), languageString);
                else
                    return ELockKitLanguages.ENGLISH;
            }
        }
        
        // Assigning reloads the dictionary; the getter does not read the assigned value back,
        // which is recorded only in LoadedLanguage.
        set
        {
            ReloadLockit(value);
        }
    }

    private void LoadLockit(ELockKitLanguages language)
    {      
        var path = GetLockitPath(language);
        var textAsset = Resources.Load<TextAsset>(path);

        // If the English fallback is also missing, textAsset stays null and reading its text
        // throws.
        if(textAsset == null)
        {
            DebugUtils.Log("textAsset is null: " + path + "  Loading default English");
            path = GetFallBackLockitPath();
            textAsset = Resources.Load<TextAsset>(path);
        }

        // Splitting on both newline and tab flattens the file into alternating keys and values:
        // "A\tx\nB\ty" gives A, x, B, y, which the loop reads in pairs.
        char[] sep = new char[2];
        sep[0] = '\n';
        sep[1] = '\t';

        string[] lines = textAsset.text.Split(sep);

       System.Text.StringBuilder replacementText = new System.Text.StringBuilder(150);
       var newlineText = string.Empty;
       newlineText += '\n';
       
        // The condition i + 1 < Length drops a trailing unpaired element, such as the empty string
        // after a final newline.
        for (int i = 0; i + 1 < lines.Length; i += 2)
        {
            replacementText.Length = 0;
            // Turns the two-character escape backslash-n in the file into a real newline.
            if (lines[i + 1].Contains("\\n"))
            {
                replacementText.Append(lines[i + 1]);
                replacementText.Replace("\\n", newlineText);
                lines[i + 1] = replacementText.ToString();
            }
            // A key repeated in the file makes Add throw ArgumentException.
            _lockitDict.Add(lines[i], lines[i + 1]);
        }

        LoadedLanguage = language;
    }

    private string GetLockitPath(ELockKitLanguages language)
    {
        string path = "Lockit/";
        path = path + language.ToString().ToLower();
        return path;
    }

    private string GetFallBackLockitPath()
    {      
        return "Lockit/english";
    }

    /// <summary>
    /// Languages without a case here, Chinese among them, load English.
    /// </summary>
    private ELockKitLanguages GetLockKitLanguageFromSystemLanguage()
    {
        switch (Application .systemLanguage)
        {
            case SystemLanguage.English:
                return ELockKitLanguages.ENGLISH;
            case SystemLanguage.French:
                return ELockKitLanguages.FRENCH;  
            case SystemLanguage.German:
                return ELockKitLanguages.GERMAN;            
            case SystemLanguage.Italian:
                return ELockKitLanguages.ITALIAN;
            case SystemLanguage.Dutch:
                return ELockKitLanguages.DUTCH;           
            case SystemLanguage.Portuguese:
                return ELockKitLanguages.PORTUGUESE;
            case SystemLanguage.Polish:
            	return ELockKitLanguages.POLISH;
            case SystemLanguage.Spanish:
                return ELockKitLanguages.SPANISH;
            case SystemLanguage.Swedish:
                return ELockKitLanguages.SWEDISH;
            case SystemLanguage.Korean:
                return ELockKitLanguages.KOREAN;
            case SystemLanguage.Russian:
                return ELockKitLanguages.RUSSIAN;    
            default:
                return ELockKitLanguages.ENGLISH;
        }
    }
}
