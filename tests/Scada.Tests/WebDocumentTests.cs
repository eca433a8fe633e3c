/*
 * Exercises the JSON data and JSON schema document endpoints over HTTP, plus the name check of the
 * schema service, all against a document database file. Each CRUD test first deletes every
 * document through the service so that counts and orderings start from an empty store. The data
 * API wraps its results in ApiResult, while several schema endpoints return bare documents,
 * booleans or plain text, and the tests deserialize each one accordingly. A restart test builds
 * two hosts one after the other to show that documents live on in the file.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text;
using DocumentStorage;
using DocumentStorage.Documents;
using DocumentStorage.Page;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Scada.Web.Models;
using Scada.Web.Services;

namespace Scada.Tests;

/// <summary>
/// The JSON data and JSON schema document APIs of the web application, run through its Program.
/// The tests share the document database file, so they stay in one class and run one after another.
/// </summary>
public class WebDocumentTests
{
    /// <summary>
    /// Posts the body as JSON and deserializes the reply into T, whatever the status code; a body
    /// that comes back as null is passed on unchecked.
    /// </summary>
    private static async Task<T> PostAsync<T>(HttpClient client, string url, object body) =>
        (await (await client.PostAsJsonAsync(url, body)).Content.ReadFromJsonAsync<T>())!;

    [Fact]
    public async Task JsonData_InsertGetListPagedExistsUpdateDelete()
    {
        using WebApplicationFactory<Scada.Web.Program> factory = new();
        JsonDataDocumentService service = factory.Services.GetRequiredService<JsonDataDocumentService>();
        // Stored documents persist across hosts, as Documents_SurviveRestart shows, so the store
        // is emptied first for the counts and orderings below.
        service.GetAll().ForEach(doc => service.Delete(doc.Id));
        HttpClient client = factory.CreateClient();
        Guid schemaId = Guid.NewGuid();
        List<JsonDataDocument> docs = [];

        // "a" and "b" share one schema and "c" has its own, so filtering by schemaId must return
        // exactly two names.
        foreach ((string name, Guid id) in new[] { ("a", schemaId), ("b", schemaId), ("c", Guid.NewGuid()) })
        {
            docs.Add((await PostAsync<ApiResult<JsonDataDocument>>(client, "api/JsonData",
                new JsonDataDocument { Name = name, DataJson = $"[\"{name}\"]", SchemaId = id })).Data!);
            await Task.Delay(10); // distinct update times
        }

        async Task<IEnumerable<string>> ListAsync(string query) => (await client.GetFromJsonAsync<
            ApiResult<List<KeyValuePair<Guid, string>>>>("api/JsonData/list" + query))!.Data!.Select(pair => pair.Value);

        // Getting a single document returns its raw DataJson, not an ApiResult envelope.
        Assert.Equal("[\"a\"]", await client.GetStringAsync($"api/JsonData?id={docs[0].Id}"));
        Assert.Equal(3, (await client.GetFromJsonAsync<ApiResult<List<JsonDataDocument>>>("api/JsonData"))!.Data!.Count);
        // Lists are ordered newest first, so b, which was inserted after a, comes first.
        Assert.Equal(["b", "a"], await ListAsync("?schemaId=" + schemaId));
        Assert.Equal(["c", "b", "a"], await ListAsync(""));

        // Page 1 of size 2 gives the two newest of the three, while Total still counts all 3.
        PageResult<JsonDataDocument> page = (await PostAsync<ApiResult<PageResult<JsonDataDocument>>>(client,
            "api/JsonData/paged", new PageQueryParams { PageNumber = 1, PageSize = 2 })).Data!;
        Assert.Equal(["c", "b"], page.Items.Select(doc => doc.Name));
        Assert.Equal(3, page.Total);
        // The name is posted as a bare JSON string.
        Assert.True((await PostAsync<ApiResult<bool>>(client, "api/JsonData/exists", "a")).Data);
        Assert.False((await PostAsync<ApiResult<bool>>(client, "api/JsonData/exists", "z")).Data);

        docs[0].Name = "a2";
        JsonDataDocument updated = (await PostAsync<ApiResult<JsonDataDocument>>(client, "api/JsonData/update", docs[0])).Data!;
        // An update refreshes UpdateTime, which moves the document to the front of the
        // newest-first list.
        Assert.True(updated.UpdateTime > docs[0].UpdateTime);
        Assert.Equal(["a2", "b"], await ListAsync("?schemaId=" + schemaId));

        Assert.Equal(HttpStatusCode.OK, (await client.PostAsJsonAsync("api/JsonData/delete", docs[0].Id)).StatusCode);
        HttpResponseMessage response = await client.GetAsync($"api/JsonData?id={docs[0].Id}");
        Assert.Equal(HttpStatusCode.NotFound, response.StatusCode);
        Assert.Equal("Not found.", (await response.Content.ReadFromJsonAsync<ApiResult>())!.Message);
        // Deleting an ID that is already gone gives 404, not 200.
        Assert.Equal(HttpStatusCode.NotFound, (await client.PostAsJsonAsync("api/JsonData/delete", docs[0].Id)).StatusCode);
    }

    /// <summary>
    /// An empty body and the literal null both fail as null input; an update without an ID and an
    /// empty name fail with their own messages.
    /// </summary>
    [Theory]
    [InlineData("api/JsonData", "", "Input is null.")]
    [InlineData("api/JsonData", "null", "Input is null.")]
    [InlineData("api/JsonData/update", "{\"name\":\"x\"}", "Invalid input.")]
    [InlineData("api/JsonData/exists", "\"\"", "Name is required.")]
    public async Task JsonData_BadInput_Is400WithMessage(string url, string body, string message)
    {
        using WebApplicationFactory<Scada.Web.Program> factory = new();
        HttpResponseMessage response = await factory.CreateClient().PostAsync(url,
            new StringContent(body, Encoding.UTF8, "application/json"));

        Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
        Assert.Equal(message, (await response.Content.ReadFromJsonAsync<ApiResult>())!.Message);
    }

    [Fact]
    public async Task JsonSchema_InsertGetUpdatePagedExistsListDelete()
    {
        using WebApplicationFactory<Scada.Web.Program> factory = new();
        JsonSchemaDocumentService service = factory.Services.GetRequiredService<JsonSchemaDocumentService>();
        service.GetAll().ForEach(doc => service.Delete(doc.Id));
        HttpClient client = factory.CreateClient();

        // Unlike the data API, schema insert, update, paged and exists return bare values without
        // an ApiResult envelope.
        JsonSchemaDocument pump = await PostAsync<JsonSchemaDocument>(client, "api/JsonSchema",
            new JsonSchemaDocument { Name = "pump", SchemaJson = "{\"type\":\"object\"}" });
        await PostAsync<JsonSchemaDocument>(client, "api/JsonSchema", new JsonSchemaDocument { Name = "valve" });
        Assert.Equal(pump.SchemaJson, (await client.GetFromJsonAsync<ApiResult<JsonSchemaDocument>>(
            $"api/JsonSchema?id={pump.Id}"))!.Data!.SchemaJson);
        // GetFromJsonAsync throws on an error status, so an unknown ID must come back with a
        // success status and a "Not found." message.
        Assert.Equal("Not found.", (await client.GetFromJsonAsync<ApiResult>($"api/JsonSchema?id={Guid.NewGuid()}"))!.Message);
        Assert.Equal(2, (await client.GetFromJsonAsync<ApiResult<List<JsonSchemaDocument>>>("api/JsonSchema"))!.Data!.Count);

        pump.Name = "pump2";
        Assert.Equal("pump2", (await PostAsync<JsonSchemaDocument>(client, "api/JsonSchema/update", pump)).Name);
        // An update of a document with no ID fails with 400 and a plain-text message instead of
        // JSON.
        HttpResponseMessage response = await client.PostAsJsonAsync("api/JsonSchema/update", new JsonSchemaDocument());
        Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
        Assert.Equal("Id is required", await response.Content.ReadAsStringAsync());

        // Page 2 of size 1 holds exactly one of the two schemas.
        PageResult<JsonSchemaDocument> page = await PostAsync<PageResult<JsonSchemaDocument>>(client,
            "api/JsonSchema/paged", new PageQueryParams { PageNumber = 2, PageSize = 1 });
        Assert.Single(page.Items);
        Assert.Equal(2, page.Total);
        Assert.True(await PostAsync<bool>(client, "api/JsonSchema/exists", "pump2"));
        // The names are sorted before comparing, so this assertion does not depend on the order
        // the list comes back in.
        Assert.Equal(["pump2", "valve"], (await client.GetFromJsonAsync<ApiResult<List<KeyValuePair<Guid, string>>>>(
            "api/JsonSchema/list"))!.Data!.Select(pair => pair.Value).Order());

        Assert.Equal("Deleted", await (await client.PostAsJsonAsync("api/JsonSchema/delete", pump.Id)).Content.ReadAsStringAsync());
        // A second delete of the same ID gives 404.
        Assert.Equal(HttpStatusCode.NotFound, (await client.PostAsJsonAsync("api/JsonSchema/delete", pump.Id)).StatusCode);
    }

    [Fact]
    public async Task Documents_SurviveRestart()
    {
        JsonDataDocument doc;

        // The first host is disposed before the second is built, so the second can only find the
        // document through the database file.
        using (WebApplicationFactory<Scada.Web.Program> factory = new())
        {
            doc = (await PostAsync<ApiResult<JsonDataDocument>>(factory.CreateClient(), "api/JsonData",
                new JsonDataDocument { Name = "kept", DataJson = "[1,2]" })).Data!;
        }

        using (WebApplicationFactory<Scada.Web.Program> factory = new())
        {
            Assert.Equal("[1,2]", await factory.CreateClient().GetStringAsync($"api/JsonData?id={doc.Id}"));
        }
    }

    [Theory]
    [InlineData("pump", false, true)]
    [InlineData("pump", true, false)]
    [InlineData("valve", false, false)]
    public void ExistsByName_FindsOtherDocumentsWithTheName(string name, bool excludeSelf, bool expected)
    {
        // Its own temporary file keeps this test apart from the database shared by the endpoint
        // tests.
        string fileName = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");

        using (DocumentContext context = new(fileName))
        {
            JsonSchemaDocumentService service = new(context);
            JsonSchemaDocument pump = new() { Name = "pump" };
            service.Insert(pump);
            // The second argument is an ID to leave out, so excluding pump's own ID finds no other
            // document named "pump", while a random ID does find pump.
            Assert.Equal(expected, service.ExistsByName(name, excludeSelf ? pump.Id : Guid.NewGuid()));
        }

        // Runs after the using block has disposed the context, so the file is no longer held open
        // when it is deleted.
        File.Delete(fileName);
    }
}
