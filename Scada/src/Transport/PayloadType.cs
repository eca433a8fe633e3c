/*
 * Flags enum tagging payload kinds. Bit 31 (Array, which is int.MinValue) marks an array of the
 * base kind, e.g. StringArray is 2 | 1 << 31.
 */
namespace Scada.Transport;

[Flags]
public enum PayloadType
{
    Default = 0,
    Boolean = 1,
    BooleanArray = Array | Boolean,
    String = 2,
    StringArray = Array | String,
    Struct = 3,
    DateTime = 4,
    DateTimeArray = Array | DateTime,
    /// <summary>
    /// The numeric kinds share the base 5 &lt;&lt; 3 = 40, and add 1 for unsigned and 2 for
    /// floating point.
    /// </summary>
    SignedInteger = 5 << 3,
    SignedIntegerArray = Array | SignedInteger,
    UnsignedInteger = 5 << 3 | 1,
    UnsignedIntegerArray = Array | UnsignedInteger,
    FloatingPoint = 5 << 3 | 2,
    FloatingPointArray = Array | FloatingPoint,
    Array = 1 << 31
}
