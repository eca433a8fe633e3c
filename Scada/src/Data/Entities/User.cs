using System.Runtime.Serialization;

namespace Scada.Data.Entities;

/// <summary>
/// Represents a user. Password holds the hash of the password, not the password itself.
/// </summary>
[DataContract]
public class User : BaseStaticDataEntity
{
    public int UserID => ID;

    [DataMember(Order = 2)]
    public string Name { get; set; }

    [DataMember(Order = 3)]
    public string Password { get; set; }

    [DataMember(Order = 4)]
    public int RoleID { get; set; }

    [DataMember(Order = 5)]
    public bool Enabled { get; set; }
}
