/*
 * Serialized field numbers follow Order, so CommandToRemove is field 1 and DeviceNums is field 2.
 */
using System.Runtime.Serialization;

namespace Scada.Data.Dto.Commands;

[DataContract]
public class GetCommandRequest
{
    [DataMember(Order = 2)]
    public List<int> DeviceNums { get; set; } = [];

    [DataMember(Order = 1)]
    public long CommandToRemove { get; set; }
}
