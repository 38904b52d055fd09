// Stand-in for the maker's web services: the SMS gateway, the interview message server, the resume upload and the files they serve (wwwroot/).
// Run with `dotnet run --project stubs/WebServer`; it listens on http://127.0.0.1:8080 (src/App.config points there).
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

var builder = WebApplication.CreateBuilder(args);
builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
var app = builder.Build();
string uploads = Path.Combine(app.Environment.WebRootPath, "data", "uploads_bizresume");

// 요청마다 한 줄
app.Use(async (context, next) =>
{
    await next();
    Console.WriteLine($"{DateTime.Now:HH:mm:ss} {context.Request.Method} {context.Request.Path} -> {context.Response.StatusCode}");
});

// SMS 게이트웨이: sms = 키 10자 + Base64(AES-256-CBC("<phone>||#<number>")), 키는 SHA-256(ASCII 키), IV는 0 16바이트
app.MapGet("/link.php", (HttpRequest request) =>
{
    // '+'가 공백이 되지 않도록 원래 쿼리에서 읽는다
    string query = request.QueryString.Value ?? "";
    int start = query.IndexOf("sms=", StringComparison.Ordinal);
    string payload = start < 0 ? "" : Uri.UnescapeDataString(query.Substring(start + 4).Split('&')[0]);
    try
    {
        using Aes aes = Aes.Create();
        aes.Key = SHA256.HashData(Encoding.ASCII.GetBytes(payload.Substring(0, 10)));
        string[] plain = Encoding.ASCII.GetString(aes.DecryptCbc(Convert.FromBase64String(payload.Substring(10)), new byte[16], PaddingMode.PKCS7)).Split("||#");
        Console.WriteLine($"SMS -> {plain[0]}: 인증번호 [{plain[1]}]");
        return Results.Text("OK");
    }
    catch (Exception ex) when (ex is ArgumentException || ex is FormatException || ex is CryptographicException || ex is IndexOutOfRangeException)
    {
        Console.WriteLine("SMS: 잘못된 요청 (" + ex.Message + ")");
        return Results.BadRequest();
    }
});

// 메시지 서버: 지원자에게 A.I. 면접 요청 발송
app.MapPost("/interview/send", async (HttpRequest request) =>
{
    var form = await request.ReadFormAsync();
    Console.WriteLine($"A.I. 면접 요청 발송: ap_idx={form["ap_idx"]}");
    return Results.Ok();
});

// 이력서 업로드: wwwroot/data/uploads_bizresume/<key>.pdf
app.MapPost("/app/resume.php", async (HttpRequest request) =>
{
    var form = await request.ReadFormAsync();
    string key = Path.GetFileName(form["key"].ToString());
    IFormFile file = form.Files["file"];
    if (key == "" || file == null)
        return Results.BadRequest();
    Directory.CreateDirectory(uploads);
    string path = Path.Combine(uploads, key + ".pdf");
    using (FileStream stream = File.Create(path))
        await file.CopyToAsync(stream);
    Console.WriteLine($"이력서 저장: {path} ({file.Length} bytes)");
    return Results.Ok();
});

// 그 밖의 GET: wwwroot 아래 파일, 없으면 404
app.UseStaticFiles();

app.Run("http://127.0.0.1:8080");
