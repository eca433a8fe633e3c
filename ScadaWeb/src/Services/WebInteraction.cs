/*
 * Talks to the server's web interaction service over gRPC through one channel and a code-first
 * service proxy built on it. Before each remote call, it waits up to two seconds for the channel
 * to connect and rebuilds the channel if that fails, then blocks on the call's result. Failures
 * inside the data methods are logged and turned into an empty array, null, or an unsuccessful
 * CommandResult instead of being thrown. Rebuilds are serialized by _sync and limited to one every
 * five seconds.
 */
using Grpc.Net.Client;
using ProtoBuf.Grpc.Client;
using Scada.Client;
using Scada.Consts;
using Scada.Contract;
using Scada.Data.Dto.Commands;
using Scada.Data.Dto;
using Scada.Data.Entities;
using Scada.Log;
using Scada.Protocol;
using Scada.Server.Engine.Core;
using Scada.Data.Models;

namespace Scada.Web.Services;

internal sealed class WebInteraction : IWebInteraction, IDisposable
{
    private readonly ILog _log;
    private readonly string _address;
    private GrpcChannel _channel;
    private IWebInteractionContract _webService;

    private readonly object _sync = new();
    private DateTime _lastReconnectAttempt = DateTime.MinValue;

    private const int ReconnectIntervalSec = 5;

    public WebInteraction(ConnectionOptions conn, ILog log)
    {
        _log = log ?? throw new ArgumentNullException(nameof(log));
        _address = $"http://{conn.Host}:{conn.Port + 1}";

        _log.WriteInfo($"[WebInteraction] Initializing GrpcChannel: {_address}");

        CreateChannel();
    }

    #region Channel 管理

    private void CreateChannel()
    {
        _channel = GrpcChannel.ForAddress(_address, new GrpcChannelOptions
        {
            MaxReceiveMessageSize = ServerConst.MaxMessageSize,
            MaxSendMessageSize = ServerConst.MaxMessageSize,
        });

        _webService = GrpcClientFactory.CreateGrpcService<IWebInteractionContract>(_channel);
        _log.WriteInfo("[WebInteraction] GrpcChannel created.");
    }

    /// <summary>
    /// Channel 断开后的重建策略（简单可靠）
    /// </summary>
    private bool Reconnect()
    {
        lock (_sync)
        {
            // A rebuild at t blocks further rebuilds until t+5 s; inside that window nothing is
            // done and false is returned.
            if ((DateTime.UtcNow - _lastReconnectAttempt).TotalSeconds < ReconnectIntervalSec)
                return false;

            try
            {
                _log.WriteWarning("[WebInteraction] Reconnecting channel...");

                _channel?.Dispose();
                CreateChannel();

                // This is set only after a rebuild succeeds, so a failing CreateChannel can be
                // retried on the very next call.
                _lastReconnectAttempt = DateTime.UtcNow;
                return true;
            }
            catch (Exception ex)
            {
                _log.WriteError(ex, "[WebInteraction] Reconnection failed.");
                return false;
            }
        }
    }

    private void EnsureChannelReady()
    {
        try
        {
            using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(2));
            // The wait is synchronous, and a timeout after two seconds throws just like a
            // connection error, so both lead to Reconnect.
            _channel.ConnectAsync(cts.Token).Wait(cts.Token);
        }
        catch
        {
            // Reconnect's result is ignored, so the caller sends its request either way, and any
            // resulting error lands in the caller's catch.
            Reconnect();
        }
    }

    #endregion
    
    

    public CnlData[]? GetCurrentData(int[] cnlNums, bool useCache, out long cnlListID)
    {
        try
        {
            EnsureChannelReady();

            var request = new ReadCurrentDataRequest
            {
                CnlNums = cnlNums ?? throw new ArgumentNullException(nameof(cnlNums)),
                UseCache = useCache
            };

            var response = _webService.ReadChannelDataAsync(request).Result;

            cnlListID = response.CnlListId;
            return response.CnlDataArray;
        }
        catch (Exception ex)
        {
            _log.WriteError(ex, "[WebInteraction] GetCurrentData failed.");
            cnlListID = 0;
            return Array.Empty<CnlData>();
        }
    }

    public CnlData[]? GetCurrentData(ref long cnlListID)
    {
        try
        {
            EnsureChannelReady();

            var req = new ReadCurrentDataRequest { CnlListID = cnlListID };

            var response = _webService.ReadChannelDataAsync(req).Result;

            cnlListID = response.CnlListId;
            return response.CnlDataArray;
        }
        catch (Exception ex)
        {
            _log.WriteError(ex, "[WebInteraction] GetCurrentData(ref) failed.");
            // Unlike the other overload, cnlListID keeps its previous value on failure.
            return Array.Empty<CnlData>();
        }
    }

    public User? GetUserByID(int userID)
    {
        try
        {
            EnsureChannelReady();

            var request = new GetUserRequest { UserID = userID };
            var res = _webService.GetUserAsync(request).Result;

            return res.User;
        }
        catch (Exception ex)
        {
            _log.WriteError(ex, "[WebInteraction] GetUserByID failed.");
            return null;
        }
    }

    public CommandResult? SendCommand(TeleCommand command, WriteCommandFlags flags)
    {
        try
        {
            EnsureChannelReady();

            var request = new WriteCommandRequest { Command = command, Flags = flags };
            var res = _webService.SendCommandAsync(request).Result;

            var result = new CommandResult
            {
                IsSuccessful = res.IsSuccessful,
                TransmitToClients = res.TransmitToClients,
                ErrorMessage = res.ErrorMessage
            };

            // The server-assigned id is copied into the caller's command only after a successful
            // send with a positive id; otherwise the command is left unchanged.
            if (res.CommandID > 0 && result.IsSuccessful)
                command.CommandID = res.CommandID;

            return result;
        }
        catch (Exception ex)
        {
            _log.WriteError(ex, "[WebInteraction] SendCommand failed.");
            // Transport failures come back as an unsuccessful result, so callers need only check
            // IsSuccessful.
            return new CommandResult
            {
                IsSuccessful = false,
                TransmitToClients = false,
                ErrorMessage = "Connection failed"
            };
        }
    }

    public void Dispose()
    {
        _channel?.Dispose();
    }
}
