/*
 * Declares a code-first gRPC service contract through protobuf-net.Grpc's CallContext and the
 * ServiceModel attributes. Each of its four operations takes one request object from
 * Scada.Data.Dto.DataQuery and asynchronously returns the matching response type.
 */
using ProtoBuf.Grpc;
using Scada.Data.Dto.DataQuery;
using System.ServiceModel;

namespace Scada.Contract
{
    [ServiceContract]
    public interface IQueryContract
    {
        [OperationContract]
        Task<QueryTrendResponse> QueryTrend(QueryTrendRequest request, CallContext context = default);

        [OperationContract]
        Task<QuerySeriesResponse> QuerySeries(QuerySeriesRequest request, CallContext context = default);

        [OperationContract]
        Task<QueryStatisticsResponse> QueryStats(QueryStatisticsRequest request, CallContext context = default);

        /// <summary>
        /// Unlike the other three operations, QueryCalc answers with a single double per ResultSet
        /// key rather than value lists.
        /// </summary>
        [OperationContract]
        Task<QueryCalculateResponse> QueryCalc(QueryCalculateRequest request, CallContext context = default);
    }
}
