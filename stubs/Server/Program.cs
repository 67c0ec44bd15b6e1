// Stand-in for the chart web service, the sign-in server, the update server and the licence server that the app calls.
//
// One small program on 127.0.0.1:PORT answering every path those servers have:
//   chart service  POST /chart/upload, /chart/get-charts, /chart/get-chart, /chart/remove-chart, /area/upload
//   sign-in        POST /login
//   update server  POST /app/public/mobile/api/tv/upgrade, and GET /update/FILE for the file it offers
//   licence server POST /verifyStarmateAuth (always refuses)
// Data lives in memory while it runs. Every answer is JSON for the client's result classes
// (succeed, code, msg as "title|body", data ...). Kestrel is used rather than HttpListener because
// the app names other hosts (starchart.example, 203.0.113.6, license-server.example) and the
// requests mapped here keep those Host headers, which HttpListener would turn away.

using System.Net;
using System.Text.Encodings.Web;
using System.Text.Json;
using Microsoft.AspNetCore.Http.Features;

var opt = Options.Parse(args);
if (opt == null) return 2;

var store = new Store();
var builder = WebApplication.CreateSlimBuilder();
builder.Logging.ClearProviders();
builder.WebHost.ConfigureKestrel(k =>
{
    k.Listen(IPAddress.Loopback, opt.Port);
    k.Limits.MaxRequestBodySize = null;
});
var app = builder.Build();
var formOptions = new FormOptions { ValueLengthLimit = int.MaxValue, MultipartBodyLengthLimit = long.MaxValue, KeyLengthLimit = int.MaxValue };
var json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

app.Run(async ctx =>
{
    var path = ctx.Request.Path.Value ?? "/";
    if (opt.UpdateFile != null && path == opt.UpdatePath)
    {
        ctx.Response.ContentType = "application/vnd.android.package-archive";
        ctx.Response.ContentLength = new FileInfo(opt.UpdateFile).Length;
        await ctx.Response.SendFileAsync(opt.UpdateFile);
        Console.WriteLine($"{ctx.Request.Method} {path} -> file {opt.UpdateFile}");
        return;
    }
    var form = new Dictionary<string, string>();
    if (ctx.Request.HasFormContentType)
        foreach (var kv in await ctx.Request.ReadFormAsync(formOptions))
            form[kv.Key] = kv.Value.ToString();
    string F(string key) => form.TryGetValue(key, out var v) ? v : "";

    Dictionary<string, object?>? answer = path switch
    {
        "/chart/upload" => store.UploadChart(form),
        "/chart/get-charts" => store.GetCharts(F("userId"), F("currentPage"), F("pageSize")),
        "/chart/get-chart" => store.GetChart(F("chartId")),
        "/chart/remove-chart" => store.RemoveChart(F("chartId")),
        "/area/upload" => store.UploadArea(form),
        "/login" => Login(F("name"), F("password")),
        "/app/public/mobile/api/tv/upgrade" => Upgrade(F("version")),
        "/verifyStarmateAuth" => R.Fail(403, "授权验证失败", "本机未获得使用授权（pid " + F("pid") + "）"),
        _ => null,
    };
    if (answer == null)
    {
        ctx.Response.StatusCode = 404;
        answer = R.Fail(404, "请求失败", "未知接口 " + path);
    }
    ctx.Response.ContentType = "application/json; charset=utf-8";
    await ctx.Response.WriteAsync(JsonSerializer.Serialize(answer, json));
    Console.WriteLine($"{ctx.Request.Method} {path} -> {answer["succeed"]} {answer["msg"]}");
});

Dictionary<string, object?> Login(string name, string password)
{
    if (opt.User == null || name != opt.User || password != opt.Password)
        return R.Fail(401, "登录失败", "用户名或密码错误");
    var r = R.Ok("登录成功", "欢迎，" + name);
    r["userId"] = opt.UserId;
    return r;
}

Dictionary<string, object?> Upgrade(string version)
{
    var current = Options.ParseVersion(version);
    if (current == null)
        return R.Fail(400, "检查更新失败", "版本号无效：“" + version + "”", new Dictionary<string, string>());
    if (opt.Latest == null || Options.Compare(current, opt.Latest) >= 0)
        return R.Ok("已是最新版本", "当前版本 " + version + " 无需更新", new Dictionary<string, string>());
    var data = new Dictionary<string, string>
    {
        ["upgrade_code"] = "1",
        ["upgrade_url"] = $"http://127.0.0.1:{opt.Port}{opt.UpdatePath}",
    };
    return R.Ok("发现新版本", "最新版本 " + opt.LatestText + "，当前版本 " + version, data);
}

try { await app.StartAsync(); }
catch (IOException e) { Console.Error.WriteLine($"cannot listen on 127.0.0.1:{opt.Port}: {e.Message}"); return 1; }
if (opt.User != null) Console.WriteLine($"sign-in account: {opt.User} -> userId {opt.UserId}");
if (opt.Latest != null) Console.WriteLine($"update offer: version {opt.LatestText} at http://127.0.0.1:{opt.Port}{opt.UpdatePath}");
Console.WriteLine($"listening on http://127.0.0.1:{opt.Port}/");
Console.Out.Flush();
await app.WaitForShutdownAsync();
return 0;

/// <summary>Answers shaped like ServiceResult: succeed, code, msg ("title|body") and optional data.</summary>
static class R
{
    public static Dictionary<string, object?> Ok(string title, string body, object? data = null)
    {
        var r = new Dictionary<string, object?> { ["succeed"] = true, ["code"] = 0, ["msg"] = title + "|" + body };
        if (data != null) r["data"] = data;
        return r;
    }

    public static Dictionary<string, object?> Fail(int code, string title, string reason, object? data = null)
    {
        var r = new Dictionary<string, object?> { ["succeed"] = false, ["code"] = code, ["msg"] = title + "|操作失败，" + reason };
        if (data != null) r["data"] = data;
        return r;
    }
}

/// <summary>The charts and area records received, kept in memory; every method locks.</summary>
class Store
{
    static readonly string[] Counts = { "ladderCnt", "bedRoomCnt", "studyRoomCnt", "livingRoomCnt", "diningRoomCnt",
        "tolietCnt", "balconyCnt", "kitchenCnt", "gardenCnt", "specialAreaCnt" };
    static readonly string[] Kept = new[] { "chartId", "userId", "name", "memo", "areaSum", "drawType", "deviceAddr",
        "originalData", "currentData", "pictureData" }.Concat(Counts).ToArray();

    class ChartRec { public Dictionary<string, string> F = new(); public long Created, Updated, Seq; }

    readonly object gate = new();
    readonly Dictionary<string, ChartRec> charts = new();
    readonly Dictionary<string, Dictionary<string, string>> areas = new();
    long seq;

    static long Now() => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

    public Dictionary<string, object?> UploadChart(Dictionary<string, string> form)
    {
        string F(string k) => form.TryGetValue(k, out var v) ? v : "";
        if (F("chartId") == "" || F("userId") == "")
            return R.Fail(400, "保存失败", "缺少户型编号或用户编号");
        foreach (var k in new[] { "originalData", "currentData", "pictureData" })
            if (!IsBase64(F(k)))
                return R.Fail(400, "保存失败", k + " 不是 base64 文本");
        lock (gate)
        {
            if (charts.TryGetValue(F("chartId"), out var old) && old.F["userId"] != F("userId"))
                return R.Fail(403, "保存失败", "户型属于其他用户");
            var now = Now();
            var rec = new ChartRec { Created = old?.Created ?? now, Updated = now, Seq = ++seq };
            foreach (var k in Kept) rec.F[k] = F(k);
            charts[rec.F["chartId"]] = rec;
            return R.Ok("保存成功", "户型“" + rec.F["name"] + "”已" + (old == null ? "保存" : "更新"));
        }
    }

    public Dictionary<string, object?> GetCharts(string userId, string currentPage, string pageSize)
    {
        if (userId == "")
            return R.Fail(400, "获取户型列表失败", "缺少用户编号");
        if (!int.TryParse(currentPage, out var page) || !int.TryParse(pageSize, out var size) || size < 1)
            return R.Fail(400, "获取户型列表失败", "页码或每页数量无效");
        page = Math.Max(page, 1);
        lock (gate)
        {
            var mine = charts.Values.Where(c => c.F["userId"] == userId).OrderByDescending(c => c.Seq).ToList();
            var r = R.Ok("获取成功", "共 " + mine.Count + " 个户型", mine.Skip((int)Math.Min((long)(page - 1) * size, int.MaxValue)).Take(size)
                .Select(c => new Dictionary<string, object>
                {
                    ["chartId"] = c.F["chartId"], ["name"] = c.F["name"], ["memo"] = c.F["memo"],
                    ["updated"] = c.Updated, ["created"] = c.Created, ["pictureUrl"] = "",
                }).ToArray());
            r["pageCount"] = (mine.Count + size - 1) / size;
            r["recordCount"] = mine.Count;
            return r;
        }
    }

    public Dictionary<string, object?> GetChart(string chartId)
    {
        lock (gate)
        {
            if (!charts.TryGetValue(chartId, out var c))
                // data {} so a client that reads data.originalDataZip even on failure (WebService.getChart does) finds an empty Chart.
                return R.Fail(404, "读取失败", "户型不存在（" + chartId + "）", new Dictionary<string, string>());
            var data = new Dictionary<string, object>
            {
                ["chartId"] = c.F["chartId"], ["name"] = c.F["name"], ["memo"] = c.F["memo"],
                ["originalDataZip"] = c.F["originalData"], ["currentDataZip"] = c.F["currentData"],
                ["updated"] = c.Updated, ["created"] = c.Created,
                // Not in the client's Chart class (JsonUtility skips them); kept here so what was stored can be seen.
                ["userId"] = c.F["userId"], ["areaSum"] = c.F["areaSum"], ["drawType"] = c.F["drawType"],
                ["deviceAddr"] = c.F["deviceAddr"], ["pictureDataZip"] = c.F["pictureData"],
            };
            foreach (var k in Counts) data[k] = c.F[k];
            return R.Ok("读取成功", "已读取户型“" + c.F["name"] + "”", data);
        }
    }

    public Dictionary<string, object?> RemoveChart(string chartId)
    {
        lock (gate)
        {
            if (!charts.Remove(chartId, out var c))
                return R.Fail(404, "删除失败", "户型不存在（" + chartId + "）");
            return R.Ok("删除成功", "已删除户型“" + c.F["name"] + "”");
        }
    }

    public Dictionary<string, object?> UploadArea(Dictionary<string, string> form)
    {
        string F(string k) => form.TryGetValue(k, out var v) ? v : "";
        if (F("chartId") == "" || F("areaId") == "" || F("userId") == "")
            return R.Fail(400, "上传区域失败", "缺少户型、区域或用户编号");
        lock (gate)
        {
            areas[F("areaId")] = new Dictionary<string, string>(form) { ["received"] = Now().ToString() };
            var n = areas.Values.Count(a => a["chartId"] == F("chartId"));
            return R.Ok("上传成功", "区域“" + F("label") + "”已保存，该户型共 " + n + " 条区域记录");
        }
    }

    static bool IsBase64(string s) => s == "" || Convert.TryFromBase64String(s, new byte[s.Length], out _);
}

/// <summary>Command-line options.</summary>
class Options
{
    public int Port = 9091;
    public string? User, Password, UserId = Guid.NewGuid().ToString("N"), LatestText, UpdateFile, UpdatePath;
    public int[]? Latest;

    const string Usage = "usage: Server [--port N] [--user NAME --password PW [--user-id ID]] [--latest-version V --update-file PATH]";

    public static Options? Parse(string[] args)
    {
        var o = new Options();
        for (int i = 0; i < args.Length; i++)
        {
            string Next() => i + 1 < args.Length ? args[++i] : throw new ArgumentException(args[i] + " needs a value");
            try
            {
                switch (args[i])
                {
                    case "--port": o.Port = int.Parse(Next()); break;
                    case "--user": o.User = Next(); break;
                    case "--password": o.Password = Next(); break;
                    case "--user-id": o.UserId = Next(); break;
                    case "--latest-version": o.LatestText = Next(); break;
                    case "--update-file": o.UpdateFile = Next(); break;
                    case "-h": case "--help": Console.WriteLine(Usage); return null;
                    default: throw new ArgumentException("unknown option " + args[i]);
                }
            }
            catch (Exception e) when (e is ArgumentException or FormatException or OverflowException)
            {
                Console.Error.WriteLine(e.Message + "\n" + Usage);
                return null;
            }
        }
        string? error = null;
        if (o.Port is < 1 or > 65535) error = "--port must be 1..65535";
        else if ((o.User == null) != (o.Password == null)) error = "--user and --password go together";
        else if ((o.LatestText == null) != (o.UpdateFile == null)) error = "--latest-version and --update-file go together";
        else if (o.LatestText != null && (o.Latest = ParseVersion(o.LatestText)) == null) error = "--latest-version is not a version: " + o.LatestText;
        else if (o.UpdateFile != null && !File.Exists(o.UpdateFile)) error = "--update-file not found: " + o.UpdateFile;
        if (error != null) { Console.Error.WriteLine(error + "\n" + Usage); return null; }
        if (o.UpdateFile != null)
        {
            o.UpdateFile = Path.GetFullPath(o.UpdateFile);
            o.UpdatePath = "/update/" + Uri.EscapeDataString(Path.GetFileName(o.UpdateFile));
        }
        return o;
    }

    /// <summary>"1.2.10" → [1, 2, 10]; null unless every dot-separated part is a number.</summary>
    public static int[]? ParseVersion(string v)
    {
        var parts = v.Trim().Split('.');
        var n = new int[parts.Length];
        for (int i = 0; i < parts.Length; i++)
            if (!int.TryParse(parts[i], System.Globalization.NumberStyles.None, null, out n[i])) return null;
        return n;
    }

    /// <summary>Compares part by part; missing parts count as 0 ("1.2" equals "1.2.0").</summary>
    public static int Compare(int[] a, int[] b)
    {
        for (int i = 0; i < Math.Max(a.Length, b.Length); i++)
        {
            int x = i < a.Length ? a[i] : 0, y = i < b.Length ? b[i] : 0;
            if (x != y) return x.CompareTo(y);
        }
        return 0;
    }
}
