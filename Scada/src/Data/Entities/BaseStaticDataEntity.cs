using System.Runtime.Serialization;
using ProtoBuf;

namespace Scada.Data.Entities;

/// <summary>
/// Base for entities identified by ID. IsDeleted has no DataMember, so it is left out of contract
/// serialization. Derived entities travel over gRPC as sub-messages of this contract.
/// </summary>
[DataContract]
[ProtoInclude(100, typeof(User))]
[ProtoInclude(101, typeof(Role))]
public class BaseStaticDataEntity
{
    [DataMember(Order = 1)]
    public int    ID        { get; set; }
    public bool   IsDeleted { get; set; }
}
