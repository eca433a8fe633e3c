namespace Scada;

/// <summary>
/// Represents an expected error of the system whose message is enough to log.
/// <para>Представляет ожидаемую ошибку системы.</para>
/// </summary>
public class ScadaException : Exception
{
    /// <summary>
    /// Initializes a new instance of the class with a message formatted with the arguments.
    /// </summary>
    public ScadaException(string message, params object[] args)
        : base(args == null || args.Length == 0 ? message : string.Format(message, args))
    {
    }
}
