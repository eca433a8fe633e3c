/*
 * Exposes shared log and error phrases as static strings that only Init can set. The static
 * constructor calls Init before any phrase is first read. Each property then holds either the
 * entry under its own name in the class's dictionary or the built-in English text. Calling Init
 * again re-reads the dictionary, so a language loaded later replaces the current phrases.
 */
namespace Scada.Lang;

/// <summary>
/// The phrases used by the applications. English by default; Init takes the phrases of the
/// "Scada.Lang.CommonPhrases" dictionary when it is loaded.
/// <para>Фразы, используемые приложениями.</para>
/// </summary>
public static class CommonPhrases
{
    /// <summary>
    /// Without this call the properties would still hold the null they are declared with, despite
    /// their non-nullable type.
    /// </summary>
    static CommonPhrases()
    {
        Init();
    }

    public static string LoadConfigError { get; private set; } = null!;
    public static string SaveConfigError { get; private set; } = null!;
    public static string UnhandledException { get; private set; } = null!;
    public static string ExecutionImpossible { get; private set; } = null!;
    public static string StartLogic { get; private set; } = null!;
    public static string LogicAlreadyStarted { get; private set; } = null!;
    public static string StartLogicError { get; private set; } = null!;
    public static string LogicStopped { get; private set; } = null!;
    public static string UnableToStopLogic { get; private set; } = null!;
    public static string StopLogicError { get; private set; } = null!;
    public static string LogicLoopError { get; private set; } = null!;
    public static string UndefinedTable { get; private set; } = null!;

    /// <summary>
    /// Initializes the phrases from the loaded dictionary or with the English defaults.
    /// </summary>
    public static void Init()
    {
        // The lookup key is the full type name, "Scada.Lang.CommonPhrases". When no such
        // dictionary is loaded, dict stays null and every phrase falls back to English.
        Locale.Dictionaries.TryGetValue(typeof(CommonPhrases).FullName!, out Dictionary<string, string>? dict);
        // The fallback works per key, so a partial dictionary yields a mix of translated and
        // English phrases.
        string Get(string key, string defaultText) =>
            dict != null && dict.TryGetValue(key, out string? text) ? text : defaultText;

        LoadConfigError = Get(nameof(LoadConfigError), "Error loading configuration");
        SaveConfigError = Get(nameof(SaveConfigError), "Error saving configuration");
        UnhandledException = Get(nameof(UnhandledException), "Unhandled exception");
        ExecutionImpossible = Get(nameof(ExecutionImpossible), "Normal program execution is impossible");
        StartLogic = Get(nameof(StartLogic), "Start processing logic");
        LogicAlreadyStarted = Get(nameof(LogicAlreadyStarted), "Processing logic is already started");
        StartLogicError = Get(nameof(StartLogicError), "Error starting processing logic");
        LogicStopped = Get(nameof(LogicStopped), "Processing logic is stopped");
        UnableToStopLogic = Get(nameof(UnableToStopLogic), "Unable to stop processing logic");
        StopLogicError = Get(nameof(StopLogicError), "Error stopping processing logic");
        LogicLoopError = Get(nameof(LogicLoopError), "Error in the processing logic loop");
        UndefinedTable = Get(nameof(UndefinedTable), "undefined");
    }
}
