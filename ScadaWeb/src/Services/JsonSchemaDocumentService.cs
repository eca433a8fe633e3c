/*
 * Repository for JsonSchemaDocument that adds nothing to GenericDocumentRepository and only passes
 * the DocumentContext to its base.
 */
using DocumentStorage;
using DocumentStorage.Documents;
using DocumentStorage.Repository;

namespace Scada.Web.Services;

public class JsonSchemaDocumentService(DocumentStorage.DocumentContext context)
    : GenericDocumentRepository<JsonSchemaDocument>(context)
{
}
