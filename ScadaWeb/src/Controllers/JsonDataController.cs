/*
 * Serves JSON data documents over HTTP as thin wrappers around JsonDataDocumentService. Each
 * action checks its input, makes one service call, and wraps the outcome in ApiResult.Success or
 * ApiResult.Fail. Reads use GET with an optional query id, while insert, update, delete, paging
 * and the name check use POST routes that take their argument from the JSON body.
 */
using DocumentStorage.Documents;
using DocumentStorage.Page;
using Microsoft.AspNetCore.Mvc;
using Scada.Web.Models;
using Scada.Web.Services;

namespace Scada.Web.Controllers;


[ApiController]
[Route("api/[controller]")]
public class JsonDataController: ControllerBase
{
    private JsonDataDocumentService _service;

    public JsonDataController(JsonDataDocumentService service)
    {
        _service = service;
    }

    [HttpGet]
    public IActionResult GetById([FromQuery] Guid? id)
    {
        if (id.HasValue)
        {
            var item = _service.GetById(id.Value);
            // A found item returns only its DataJson content, not the ApiResult envelope the other
            // responses use, so a read by id gives back the stored JSON itself.
            if (item != null)
                return Ok(item.DataJson);

            return NotFound(ApiResult.Fail("Not found."));
        }

        // 不传 id 则返回全部
        var all = _service.GetAll();
        return Ok(ApiResult.Success(all));
    }
    
    [HttpPost]
    public IActionResult Insert([FromBody] JsonDataDocument? input)
    {
        if (input is null)
            return BadRequest(ApiResult.Fail("Input is null."));

        _service.Insert(input);
        return Ok(ApiResult.Success(input));
    }

    [HttpPost("update")]
    public IActionResult Update([FromBody] JsonDataDocument input)
    {
        // An empty Guid is rejected because it cannot identify a stored document.
        if (input is null || input.Id == Guid.Empty)
            return BadRequest(ApiResult.Fail("Invalid input."));

        _service.Update(input);
        return Ok(ApiResult.Success(input));
    }


    [HttpPost("delete")]
    public IActionResult Delete([FromBody] Guid id)
    {
        // The id is bound from the body, so the body must be a bare JSON string holding the Guid;
        // a false result from the service becomes a 404.
        var ok = _service.Delete(id);
        return ok ? Ok(ApiResult.Success("Deleted")) : NotFound(ApiResult.Fail("Not found."));
    }
    

    [HttpPost("paged")]
    public IActionResult Paged([FromBody] PageQueryParams query)
    {
        var result = _service.GetPaged(query);
        return Ok(ApiResult.Success(result));
    }
    
    [HttpPost("exists")]
    public IActionResult Exists([FromBody] string name)
    {
        if (string.IsNullOrWhiteSpace(name))
            return BadRequest(ApiResult.Fail("Name is required."));

        var exists = _service.ExistsByName(name);
        return Ok(ApiResult.Success(exists));
    }

    [HttpGet("list")]
    public ApiResult<List<KeyValuePair<Guid, string>>> list(Guid? schemaId)
    {
        // ToList materializes the service's sequence before wrapping it; a null schemaId is passed
        // through unchanged.
        var nameList = _service.GetNameList(schemaId).ToList();
        return ApiResult.Success(nameList);
    }
}
