/*
 * Declares a string lookup by key that carries its own settable DictionaryKey.
 */
namespace QualeNia.Language
{
    public interface ILanguageDictionary
    {
        string DictionaryKey { get; set; }
        string this[string key] { get; }
    }
}
