/*
 * Declares lookups of one string by dictionary key and entry key, or of a whole dictionary, plus
 * loading of all resources.
 */
namespace QualeNia.Language
{
    public interface ILanguageManager
    {
        string this[string dicKey, string key] { get; }
        void LoadAllResources();
        ILanguageDictionary this[string dicKey] { get; }
    }
}
