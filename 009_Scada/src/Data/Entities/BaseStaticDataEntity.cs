using System.Runtime.Serialization;

namespace Scada.Data.Entities;

/// <summary>
/// Base for entities identified by ID. IsDeleted has no DataMember, so it is left out of contract
/// serialization.
/// </summary>
public class BaseStaticDataEntity
{
    [DataMember(Order = 1)]
    public int    ID        { get; set; }
    public bool   IsDeleted { get; set; }
}
