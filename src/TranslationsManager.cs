/*
 * Wraps the first I2 Localization source in a lazily created singleton.
 * LocalizationManager.Sources must therefore hold a source at the first access to Instance.
 * Lookups take a term in CATEGORY/ID form and return its translation for the current language.
 * Languages can be listed or removed on the same source.
 */
using I2.Loc;
using System.Collections.Generic;
using UnityEngine;

public class TranslationsManager
{
    private static TranslationsManager instance;
    private LanguageSource localizationSource;

    private TranslationsManager()
    {
        localizationSource = LocalizationManager.Sources[0];
    }

    public static TranslationsManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new TranslationsManager();
            }
            return instance;
        }
    }

    /// <summary>
    /// Uses i2Loc asset to return a translation for provided string using the format "CATEGORY/ID"
    /// </summary>
    /// <param name="id">Translation id</param>
    /// <returns>Translation for currently set language</returns>
    public string GetTranslationWithFullId(string id)
    {
        // The term is looked up twice, once for this log line and once for the result.
        Debug.Log(id + "->" + localizationSource.GetTermTranslation(id));
        return localizationSource.GetTermTranslation(id);
    }

    public string GetTranslationWithCategoryAndId(string category, string id)
    {
        // For example, category UI and id Play form the term UI/Play.
        return GetTranslationWithFullId(category + "/" + id);
    }

    public void RemoveLanguage(string languageName)
    {
        localizationSource.RemoveLanguage(languageName);
    }
    
    public List<string> Languages
    {
        get
        {
            return localizationSource.GetLanguages();
        }
    }
}
