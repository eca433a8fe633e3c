/*
 * Declares a code-first gRPC service with two ValueTask operations: writing current channel data,
 * and fetching a TeleCommand for the listed device numbers while naming a command to remove.
 */
using ProtoBuf.Grpc;
using Scada.Data.Dto;
using Scada.Data.Dto.Commands;
using System.ServiceModel;

namespace Scada.Data.Services;

[ServiceContract]
public interface ICollectorIngestionContract
{
    [OperationContract]
    ValueTask<WriteCurrentDataResponse> WriteChannelDataAsync(WriteCurrentDataRequest request, CallContext context = default);

    [OperationContract]
    ValueTask<GetCommandResponse> GetCommandAsync(GetCommandRequest request, CallContext context = default);
}
