// Stand-in for the school's servers, run on this machine over HTTPS for the tests:
// the register under /Naplo/V3, the file service, the institute list and the version detail.
// Usage: StandInServer <data.json> <storage folder> <certificate file> --urls https://localhost:PORT
// The data file holds Lessons, Enums, Institutes, Version and MaxUploads; the certificate it makes at
// start is written (DER) to the certificate file so that a client can trust it.
using System.Collections.Concurrent;
using System.Globalization;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;
using System.Text.Json.Nodes;

string dataPath = args[0];
string storagePath = args[1];
string certificatePath = args[2];

JsonObject data = JsonNode.Parse(File.ReadAllText(dataPath)).AsObject();
int maxUploads = data["MaxUploads"].GetValue<int>();
// Uploads recorded per orarendElemUid, and the files the file service holds.
ConcurrentDictionary<string, int> uploads = new ConcurrentDictionary<string, int>();
ConcurrentDictionary<Guid, string> files = new ConcurrentDictionary<Guid, string>();

X509Certificate2 certificate = CreateCertificate();
File.WriteAllBytes(certificatePath, certificate.Export(X509ContentType.Cert));

WebApplicationBuilder builder = WebApplication.CreateBuilder(args.Skip(3).ToArray());
builder.WebHost.ConfigureKestrel(k => k.ConfigureHttpsDefaults(h => h.ServerCertificate = certificate));
WebApplication app = builder.Build();

// The register and the file service answer only requests that carry an Authorization header.
app.Use(async (context, next) =>
{
    bool guarded = context.Request.Path.StartsWithSegments("/Naplo/V3") || context.Request.Path.StartsWithSegments("/fajlok");
    if (guarded && string.IsNullOrEmpty(context.Request.Headers.Authorization))
    {
        context.Response.StatusCode = StatusCodes.Status401Unauthorized;
        return;
    }
    await next();
});

int Left(string uid) => maxUploads - uploads.GetValueOrDefault(uid);

app.MapGet("/Naplo/V3/Orarend", (string datumTol, string datumIg) =>
{
    DateTime from = ParseUtc(datumTol);
    DateTime to = ParseUtc(datumIg);
    return Results.Text(new JsonArray(data["Lessons"].AsArray()
        .Where(l => ParseUtc(l["Kezdete"].GetValue<string>()) is DateTime start && start >= from && start <= to)
        .Select(l => l.DeepClone()).ToArray()).ToJsonString(), "application/json");
});

app.MapGet("/Naplo/V3/Enum/NaploEnum", () => Results.Text(data["Enums"].ToJsonString(), "application/json"));

app.MapGet("/Naplo/V3/OpenBoard/FeltolthetoFajlokSzama", (string orarendElemUid) => Results.Json(Left(orarendElemUid)));

app.MapPost("/Naplo/V3/OpenBoard/FajlFeltoltes", async (HttpRequest request) =>
{
    IFormCollection form = await request.ReadFormAsync();
    string uid = form["OrarendElemUid"];
    if (string.IsNullOrEmpty(uid) || !Guid.TryParse(form["FajlAzonosito"], out Guid fileId) || !files.ContainsKey(fileId))
    {
        return Results.BadRequest("Unknown file");
    }
    if (Left(uid) <= 0)
    {
        return Results.BadRequest("No uploads left");
    }
    uploads.AddOrUpdate(uid, 1, (_, count) => count + 1);
    return Results.Json(Left(uid));
});

app.MapPost("/fajlok/ideiglenes/feltoltes", async (HttpRequest request) =>
{
    IFormCollection form = await request.ReadFormAsync();
    IFormFile file = form.Files.FirstOrDefault();
    string utvonal = form["utvonal"];
    if (file == null || string.IsNullOrEmpty(utvonal))
    {
        return Results.BadRequest("File and utvonal are needed");
    }
    string folder = Path.Combine(storagePath, utvonal);
    Directory.CreateDirectory(folder);
    string target = Path.Combine(folder, Path.GetFileName(file.FileName));
    using (FileStream stream = File.Create(target))
    {
        await file.CopyToAsync(stream);
    }
    Guid fileId = Guid.NewGuid();
    files[fileId] = target;
    return Results.Json(new { fajlAzonosito = fileId, utvonal, fajlMeretByteLength = file.Length });
});

app.MapGet("/intezmenyek", () => Results.Text(data["Institutes"].ToJsonString(), "application/json"));

app.MapGet("/version", () => Results.Text(data["Version"].ToJsonString(), "application/json"));

app.Run();

static DateTime ParseUtc(string text) =>
    DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);

static X509Certificate2 CreateCertificate()
{
    using RSA rsa = RSA.Create(2048);
    CertificateRequest request = new CertificateRequest("CN=localhost", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
    SubjectAlternativeNameBuilder names = new SubjectAlternativeNameBuilder();
    names.AddDnsName("localhost");
    request.CertificateExtensions.Add(names.Build());
    using X509Certificate2 created = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(30));
    return X509CertificateLoader.LoadPkcs12(created.Export(X509ContentType.Pfx), null);
}
