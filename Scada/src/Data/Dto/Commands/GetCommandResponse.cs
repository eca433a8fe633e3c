/*
 * Wraps a single TeleCommand as field 1; GetCommandAsync returns it.
 */
using System.Runtime.Serialization;
using Scada.Data.Models;

namespace Scada.Data.Dto.Commands;

[DataContract]
public class GetCommandResponse
{
    [DataMember(Order = 1)]
    public TeleCommand Command { get; set; }
}
