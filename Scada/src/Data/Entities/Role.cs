/*
 * Carries one user role's name, enabled flag and default page as data-contract members serialized
 * in the order 2 to 4.
 */
using System.Runtime.Serialization;

namespace Scada.Data.Entities;

/// <summary>
/// Represents a user role.
/// </summary>
[DataContract]
public class Role : BaseStaticDataEntity
{
    [DataMember(Order = 2)]
    public string Name { get; set; }

    [DataMember(Order = 3)]
    public bool Enabled { get; set; }

    [DataMember(Order = 4)]
    public string DefaultPage { get; set; }
}
