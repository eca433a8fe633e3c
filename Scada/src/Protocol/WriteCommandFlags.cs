namespace Scada.Protocol;

/// <summary>
/// Specifies the flags of a command to write.
/// </summary>
[Flags]
public enum WriteCommandFlags
{
    None = 0,
    SkipValidation = 1,
    SkipStatusUpdate = 2
}
