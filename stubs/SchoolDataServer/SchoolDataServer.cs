// Stand-in for the backend record server: the site list, a learner's records, a record's track
// and each site's model file, computed from the request over the data files in data/.
// Start: dotnet run --project stubs/SchoolDataServer -- --urls http://127.0.0.1:PORT
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

public static class SchoolDataServer
{
    static readonly string dataPath = Path.Combine(AppContext.BaseDirectory, "data");

    static void Main(string[] args) => create(args).Run();

    public static WebApplication create(string[] args)
    {
        var app = WebApplication.Create(args);
        app.MapPost("/api/school_site_list.php", () =>
            answer(new JsonArray(load("sites.json"))));
        app.MapPost("/api/ecoach/exam/list", (HttpRequest request) =>
        {
            int page = int.Parse(request.Form["page"]);
            var records = load("records.json").AsArray().Where(r => (string)r["phone"] == request.Form["phone"]);
            return answer(records.Skip((page - 1) * 10).Take(10));
        });
        app.MapPost("/api/ecoach/info", (HttpRequest request) =>
        {
            var form = request.Form;
            string file = Path.Combine(dataPath, "tracks", Path.GetFileName(form["phone"] + "_" + form["school_index"] + ".txt"));
            long begin = long.Parse(form["begin"]), end = long.Parse(form["end"]);
            var lines = File.Exists(file) ? File.ReadAllLines(file) : new string[0];
            return answer(lines.Where(l => long.Parse(l.Split(',')[1]) is long t && t >= begin && t <= end)
                .Select(l => new JsonObject { ["content"] = l }));
        });
        app.MapGet("/models/{file}", (string file) =>
        {
            string path = Path.Combine(dataPath, "models", Path.GetFileName(file));
            return File.Exists(path) ? Results.File(path) : Results.NotFound();
        });
        return app;
    }

    static JsonNode load(string file) => JsonNode.Parse(File.ReadAllText(Path.Combine(dataPath, file)));

    static IResult answer(System.Collections.Generic.IEnumerable<JsonNode> data) =>
        Results.Text(new JsonObject { ["data"] = new JsonArray(data.Select(d => d?.DeepClone()).ToArray()) }.ToJsonString(), "application/json");
}
