/*
 * Exposes create, read, update, delete, paging, name-check and name-list endpoints for JSON schema
 * documents under api/JsonSchema. Each request goes straight to JsonSchemaDocumentService. Reads
 * answer with ApiResult wrappers, insert and update echo the posted document, and delete maps the
 * service's boolean to 200 or 404.
 */
namespace Scada.Web.Controllers;

using DocumentStorage.Documents;
using DocumentStorage.Page;
using Microsoft.AspNetCore.Mvc;
using Scada.Web.Models;
using Scada.Web.Services;


[ApiController]
[Route("api/[controller]")]
public class JsonSchemaController : ControllerBase
{

    /// <summary>
    /// json schema文档服务
    /// </summary>
    private JsonSchemaDocumentService _service;

    public JsonSchemaController(JsonSchemaDocumentService service)
    {
        _service = service;
    }

    //获取信息
    [HttpGet]
    public IActionResult GetById([FromQuery] Guid? id)
    {
        // Without an id the whole collection is returned. A missing document still gets HTTP 200,
        // with the failure carried inside the ApiResult.
        if (id.HasValue)
        {
            var schema = _service.GetById(id.Value);
            return Ok(schema == null ? ApiResult.Fail("Not found.") : ApiResult.Success(schema));
        }
        else
        {
            var all = _service.GetAll();
            return Ok(ApiResult.Success(all));
        }
    }
    // 添加
    [HttpPost]
    public IActionResult Insert([FromBody] JsonSchemaDocument input)
    {
        _service.Insert(input);
        // Echoes the input object after Insert, so the response shows whatever state it holds once
        // the service returns.
        return Ok(input);
    }

    // 更新
    [HttpPost("update")]
    public IActionResult Update([FromBody] JsonSchemaDocument input)
    {
        // An empty Guid is rejected before the service is called, since it cannot identify a
        // stored document.
        if (input.Id == Guid.Empty)
        {
            return BadRequest("Id is required");
        }
        _service.Update(input);
        return Ok(input);
    }

    // 删除
    [HttpPost("delete")]
    public IActionResult Delete([FromBody] Guid id)
    {
        var result = _service.Delete(id);
        return result ? Ok("Deleted") : NotFound();
    }

    // 分页查询
    [HttpPost("paged")]
    public IActionResult Paged([FromBody] PageQueryParams query)
    {
        var result = _service.GetPaged(query);
        return Ok(result);
    }

    // 检查名称是否已存在
    [HttpPost("exists")]
    public IActionResult Exists([FromBody] string name)
    {
        // The body is a bare JSON string. The service is called with null for its second argument,
        // and its boolean is returned as is.
        var exist = _service.ExistsByName(name, null);
        return Ok(exist);
    }

    // 获取名称列表
    [HttpGet("list")]
    public ApiResult<List<KeyValuePair<Guid, string>>> list(Guid? schemaId)
    {
        // Going through a dictionary keys the pairs by Id. ToDictionary throws if two documents
        // share an Id.
        var data = _service.GetAll()
                .ToDictionary(x => x.Id, x => x.Name)
                .ToList();
        return ApiResult.Success(data);
    }

}
