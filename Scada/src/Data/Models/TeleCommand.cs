/*
 * Holds one telecontrol command aimed at a channel: the sending user, a numeric value, raw bytes
 * and a typed payload, serialized as a data contract in member order 1 to 7.
 */
using System.Runtime.Serialization;

namespace Scada.Data.Models;

/// <summary>
/// Represents a telecontrol command.
/// </summary>
[DataContract]
public partial class TeleCommand
{
    public TeleCommand()
    {
    }

    /// <summary>
    /// Sets only the channel, data and user, so CommandID, CmdCode, CmdVal and Payload keep their
    /// defaults until the caller sets them.
    /// </summary>
    public TeleCommand(int cnlNum, byte[] cmdData, int userID)
    {
        CnlNum = cnlNum;
        CmdData = cmdData;
        UserID = userID;
    }

    [DataMember(Order = 1)]
    public long CommandID { get; set; }

    [DataMember(Order = 2)]
    public int UserID { get; set; }

    [DataMember(Order = 3)]
    public int CnlNum { get; set; }

    [DataMember(Order = 4)]
    public string CmdCode { get; set; }

    [DataMember(Order = 5)]
    public double CmdVal { get; set; }

    [DataMember(Order = 6)]
    public byte[] CmdData { get; set; }

    [DataMember(Order = 7)]
    public Payload Payload { get; set; }
}
