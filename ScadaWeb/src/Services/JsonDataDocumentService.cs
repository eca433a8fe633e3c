/*
 * Provides a repository over JsonDataDocument records that, beyond the inherited base operations,
 * builds an id-to-name lookup of stored documents, queried newest update first and optionally
 * limited to one schema.
 */
using DocumentStorage;
using DocumentStorage.Documents;
using DocumentStorage.Repository;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Scada.Web.Services
{
    /// <summary>
    /// JSON数据存储服务，基于<see cref="JsonDataDocument"/>
    /// </summary>
    public class JsonDataDocumentService : GenericDocumentRepository<JsonDataDocument>
    {
        public JsonDataDocumentService(DocumentContext context) : base(context)
        {
        }

        /// <summary>
        /// 根据Schema类型获取名称清单
        /// </summary>
        /// <param name="schemaId">Schema类型ID。 为<c>null</c>时不过滤</param>
        public Dictionary<Guid, string> GetNameList(Guid? schemaId)
        {
            var result = _collection.Query()
                .OrderByDescending(x => x.UpdateTime);

            // When schemaId is null, documents of every schema are included.
            if (schemaId.HasValue)
            {
                result = result.Where(x => x.SchemaId == schemaId.Value);
            }
            // Projecting to Id and Name before ToList keeps only those two fields, and
            // ToDictionary throws if two documents share an Id.
            return result.Select(x => new { x.Id, x.Name }).ToList().ToDictionary(x => x.Id, x => x.Name);
        }


    }
}
