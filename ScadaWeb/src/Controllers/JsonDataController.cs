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
    private JsonDataDocumentService bg;

    public JsonDataController(JsonDataDocumentService service)
    {
        bg = service;
    }

    [HttpGet]
    public IActionResult GetById([FromQuery] Guid? id)
    {
        if (id.HasValue)
        {
            var item = bg.GetById(id.Value);
            if (item != null)
                return Ok(item.DataJson);

            return NotFound(ApiResult.Fail("Not found."));
        }

        // 不传 id 则返回全部
        var all = bg.GetAll();
        return Ok(ApiResult.Success(all));
    }
    
    [HttpPost]
    public IActionResult Insert([FromBody] JsonDataDocument? input)
    {
        if (input is null)
            return BadRequest(ApiResult.Fail("Input is null."));

        bg.Insert(input);
        return Ok(ApiResult.Success(input));
    }

    [HttpPost("update")]
    public IActionResult Update([FromBody] JsonDataDocument input)
    {
        if (input is null || input.Id == Guid.Empty)
            return BadRequest(ApiResult.Fail("Invalid input."));

        bg.Update(input);
        return Ok(ApiResult.Success(input));
    }


    [HttpPost("delete")]
    public IActionResult Delete([FromBody] Guid id)
    {
        var ok = bg.Delete(id);
        return ok ? Ok(ApiResult.Success("Deleted")) : NotFound(ApiResult.Fail("Not found."));
    }
    

    [HttpPost("paged")]
    public IActionResult Paged([FromBody] PageQueryParams query)
    {
        var result = bg.GetPaged(query);
        return Ok(ApiResult.Success(result));
    }
    
    [HttpPost("exists")]
    public IActionResult Exists([FromBody] string name)
    {
        if (string.IsNullOrWhiteSpace(name))
            return BadRequest(ApiResult.Fail("Name is required."));

        var exists = bg.ExistsByName(name);
        return Ok(ApiResult.Success(exists));
    }

    [HttpGet("list")]
    public ApiResult<List<KeyValuePair<Guid, string>>> list(Guid? schemaId)
    {
        var nameList = bg.GetNameList(schemaId).ToList();
        return ApiResult.Success(nameList);
    }
}
