/*
 * Data contracts for reading and writing current channel data and for reading and writing command
 * results, each giving its members an explicit DataMember Order. A contract serializer arranges
 * members by these Order values rather than by declaration order, so changing a value changes the
 * serialized shape of that message.
 */
using System.Runtime.Serialization;

namespace Scada.Data.Dto;

[DataContract]
public class ReadCurrentDataRequest
{
    [DataMember(Order = 1)]
    public long     CnlListID { get; set; }
    [DataMember(Order = 2)]
    public int[]    CnlNums   { get; set; } = [];
    [DataMember(Order = 3)]
    public bool     UseCache  { get; set; }
}

[DataContract]
public class ReadCurrentDataResponse
{
    /// <summary>
    /// CnlDataArray has Order 1 and CnlListId has Order 2, so the array is serialized first even
    /// though it is declared second.
    /// </summary>
    [DataMember(Order = 2)]
    public long           CnlListId    { get; set; }
    [DataMember(Order = 1)]
    public Models.CnlData[] CnlDataArray { get; set; } = [];
}

[DataContract]
public class WriteCurrentDataRequest
{
    [DataMember(Order = 1)]
    public Models.Slice[] Slices { get; set; } = [];
}

[DataContract]
public class WriteCurrentDataResponse
{
    [DataMember(Order = 1)]
    public ushort TransactionID { get; set; }
    [DataMember(Order = 2)]
    public long   SessionID     { get; set; }
    [DataMember(Order = 3)]
    public ushort FunctionID    { get; set; }
    [DataMember(Order = 4)]
    public byte   ErrorCode     { get; set; }
}

[DataContract]
public class ReadCommandRequest
{
    [DataMember(Order = 1)]
    public long   LastCommandID { get; set; }
}

[DataContract]
public class ReadCommandResponse
{
    [DataMember(Order = 1)]
    public long   CommandID          { get; set; }
    [DataMember(Order = 2)]
    public bool   IsSuccessful       { get; set; }
    [DataMember(Order = 3)]
    public bool   TransmitToClients  { get; set; }
    [DataMember(Order = 4)]
    public string ErrorMessage       { get; set; }
}

[DataContract]
public class WriteCommandResponse
{
    [DataMember(Order = 1)]
    public long   CommandID          { get; set; }
    [DataMember(Order = 2)]
    public bool   IsSuccessful       { get; set; }
    [DataMember(Order = 3)]
    public bool   TransmitToClients  { get; set; }
    [DataMember(Order = 4)]
    public string ErrorMessage       { get; set; }
}
