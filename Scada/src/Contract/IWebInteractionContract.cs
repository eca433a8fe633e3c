/*
 * Declares a second code-first gRPC service whose operations return ValueTask: reading current
 * channel data, sending a command, and fetching a user.
 */
using ProtoBuf.Grpc;
using Scada.Data.Dto;
using Scada.Data.Dto.Commands;
using Scada.Server.Engine.Core;
using System.ServiceModel;

namespace Scada.Contract;

[ServiceContract]
public interface IWebInteractionContract
{
    [OperationContract]
    ValueTask<ReadCurrentDataResponse> ReadChannelDataAsync(ReadCurrentDataRequest request, CallContext context = default);
    /// <summary>
    /// The request pairs a TeleCommand with WriteCommandFlags, serialized as fields 1 and 2.
    /// </summary>
    [OperationContract]
    ValueTask<WriteCommandResponse> SendCommandAsync(WriteCommandRequest request, CallContext context = default);

    [OperationContract]
    ValueTask<GetUserResponse> GetUserAsync(GetUserRequest request, CallContext context = default);
}
