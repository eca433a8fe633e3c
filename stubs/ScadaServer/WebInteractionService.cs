// Stand-in for the SCADA Server's web interaction service: channel data, commands and users held
// in memory.

using System.Collections.Concurrent;
using ProtoBuf.Grpc;
using Scada.Contract;
using Scada.Data.Dto;
using Scada.Data.Dto.Commands;
using Scada.Data.Entities;
using Scada.Data.Models;
using Scada.Data.Tables;
using Scada.Extension;
using Scada.Server.Engine.Core;
using Scada.Transport;

namespace Scada.Server;

/// <summary>
/// Serves IWebInteractionContract. A command gets the next command ID and sets the current data
/// of its channel; a read by channel numbers is remembered under a new list ID, so that a read by
/// that ID returns the same channels; the users are the static user data of the common library.
/// </summary>
public class WebInteractionService : IWebInteractionContract
{
    private readonly ConcurrentDictionary<int, CnlData> _currentData = new();
    private readonly ConcurrentDictionary<long, int[]> _cnlLists = new();
    private readonly List<User> _users;
    private long _lastCommandID;
    private long _lastCnlListID;

    public WebInteractionService()
    {
        BaseTable<User> userTable = new("User", "Users");
        StaticDataExt.TryLoadTableWithStaticData(userTable);
        _users = userTable.Items;
    }

    public ValueTask<ReadCurrentDataResponse> ReadChannelDataAsync(ReadCurrentDataRequest request, CallContext context = default)
    {
        long cnlListID = request.CnlListID;
        int[]? cnlNums;

        if (cnlListID > 0)
        {
            // An unknown list gives no data and list ID 0
            if (!_cnlLists.TryGetValue(cnlListID, out cnlNums))
                return ValueTask.FromResult(new ReadCurrentDataResponse());
        }
        else
        {
            cnlNums = request.CnlNums;
            cnlListID = Interlocked.Increment(ref _lastCnlListID);
            _cnlLists[cnlListID] = cnlNums;
        }

        return ValueTask.FromResult(new ReadCurrentDataResponse
        {
            CnlListId = cnlListID,
            CnlDataArray = cnlNums.Select(cnlNum => _currentData.GetValueOrDefault(cnlNum) ?? new CnlData { CnlNum = cnlNum }).ToArray()
        });
    }

    public ValueTask<WriteCommandResponse> SendCommandAsync(WriteCommandRequest request, CallContext context = default)
    {
        TeleCommand command = request.Command;
        Payload payload = command.Payload ?? new Payload { Type = PayloadType.FloatingPoint, Double = command.CmdVal };
        _currentData[command.CnlNum] = new CnlData { CnlNum = command.CnlNum, PayloadType = payload.Type, Payload = payload };

        return ValueTask.FromResult(new WriteCommandResponse
        {
            CommandID = Interlocked.Increment(ref _lastCommandID),
            IsSuccessful = true
        });
    }

    public ValueTask<GetUserResponse> GetUserAsync(GetUserRequest request, CallContext context = default)
    {
        return ValueTask.FromResult(new GetUserResponse { User = _users.FirstOrDefault(user => user.ID == request.UserID)! });
    }
}
