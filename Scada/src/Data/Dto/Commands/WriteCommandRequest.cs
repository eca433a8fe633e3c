/*
 * Request for SendCommandAsync: a TeleCommand as field 1 and its WriteCommandFlags as field 2.
 */
using System.Runtime.Serialization;
using Scada.Data.Models;
using Scada.Protocol;

namespace Scada.Data.Dto.Commands;

[DataContract]
public class WriteCommandRequest
{
    [DataMember(Order = 1)]
    public TeleCommand Command { get; set; }

    [DataMember(Order = 2)]
    public WriteCommandFlags Flags { get; set; }
}
