/*
 * Data-contract request and response types for fetching one user by UserID.
 */
using System.Runtime.Serialization;

namespace Scada.Server.Engine.Core;



[DataContract]
public class GetUserRequest
{
    [DataMember(Order = 1)] public int UserID { get; set; }
}


[DataContract]
public class GetUserResponse
{
    [DataMember(Order = 1)] public Data.Entities.User User { get; set; }
}
