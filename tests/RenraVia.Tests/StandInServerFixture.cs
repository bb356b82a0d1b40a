/*
 * Sets up one StandInServer process for the whole test collection. It writes the server's data
 * file into a new temp folder, finds the built server under the solution root, starts it with
 * dotnet, and waits until it listens. It then accepts TLS only for the exact certificate the
 * server wrote. SignIn fills LorbevanLogic's static fields directly, so tests can call it again
 * after changing them. Dispose ends the process and deletes the temp folder together with the
 * stored uploads.
 */
using Newtonsoft.Json;
using RenraVia.LorbevanDependencies;
using System;
using System.Diagnostics;
using System.IdentityModel.Tokens.Jwt;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Claims;
using System.Threading;
using Xunit;

namespace RenraVia.Tests
{
    /// <summary>
    /// Starts the stand-in server (stubs/StandInServer) with the data below on the port that the
    /// tests' App.config names, trusts the certificate it makes, and signs LorbevanLogic in as a
    /// teacher of the institute "localhost".
    /// </summary>
    public sealed class StandInServerFixture : IDisposable
    {
        /// <summary>
        /// Also used in the version's DownloadUrl and in the TCP probe of WaitForServer.
        /// </summary>
        public const int Port = 47443;
        /// <summary>
        /// Written into the data file as the server's per-lesson limit; tests use it as the
        /// starting count.
        /// </summary>
        public const int MaxUploads = 10;
        /// <summary>
        /// Both ids go into the token's claims, and SaveTests expects them as folder names under
        /// the storage path.
        /// </summary>
        public const string InstituteUniqueId = "intezmeny-1";
        public const string SchoolYearId = "2026";

        /// <summary>
        /// Read once, so every uid and lesson time in a run uses the same day, even across
        /// midnight.
        /// </summary>
        public static readonly DateTime Today = DateTime.Today;
        /// <summary>
        /// The 9:00 lesson comes first here, so a result sorted by period differs from this order.
        /// </summary>
        public static readonly string[] TodaysLessonUids =
        {
            new OrarendElemUid(102, CalendarOraTypeEnum.TanitasiOra, Today.AddHours(9)).UidRaw,
            new OrarendElemUid(101, CalendarOraTypeEnum.TanitasiOra, Today.AddHours(8)).UidRaw,
        };
        /// <summary>
        /// Its lesson is given state 2, which the enum data names Elmaradt.
        /// </summary>
        public static readonly string CancelledLessonUid = new OrarendElemUid(103, CalendarOraTypeEnum.TanitasiOra, Today.AddHours(10)).UidRaw;

        private readonly Process server;
        /// <summary>
        /// Collects the server's console output so startup failures can show it in the exception
        /// message.
        /// </summary>
        private readonly System.Text.StringBuilder output = new System.Text.StringBuilder();

        public string WorkPath { get; }

        public string StoragePath { get; }

        public StandInServerFixture()
        {
            WorkPath = Path.Combine(Path.GetTempPath(), "renravia-tests-" + Guid.NewGuid().ToString("N"));
            StoragePath = Path.Combine(WorkPath, "storage");
            Directory.CreateDirectory(StoragePath);
            string dataPath = Path.Combine(WorkPath, "data.json");
            string certificatePath = Path.Combine(WorkPath, "server.cer");
            // Yesterday's and tomorrow's lessons fall outside a query for today. The institute
            // with azonosito "localhost" matches the institute_code claim that SignIn puts into
            // the token.
            System.IO.File.WriteAllText(dataPath, JsonConvert.SerializeObject(new
            {
                MaxUploads,
                Lessons = new[]
                {
                    Lesson(TodaysLessonUids[0], 2, Today.AddHours(9), 1),
                    Lesson(TodaysLessonUids[1], 1, Today.AddHours(8), 1),
                    Lesson(CancelledLessonUid, 3, Today.AddHours(10), 2),
                    Lesson(new OrarendElemUid(104, CalendarOraTypeEnum.TanitasiOra, Today.AddDays(-1).AddHours(8)).UidRaw, 1, Today.AddDays(-1).AddHours(8), 1),
                    Lesson(new OrarendElemUid(105, CalendarOraTypeEnum.TanitasiOra, Today.AddDays(1).AddHours(8)).UidRaw, 1, Today.AddDays(1).AddHours(8), 1),
                },
                Enums = new
                {
                    TanoraAllapotaEnum = new[] { new { Id = 1, Nev = "Megtartott" }, new { Id = 2, Nev = "Elmaradt" } },
                },
                Institutes = new[]
                {
                    new { id = "1", azonosito = "localhost", nev = "Petőfi Sándor Általános Iskola" },
                    new { id = "2", azonosito = "mintagimn", nev = "Minta Gimnázium" },
                },
                Version = new { Version = "1.2.0.0", DownloadUrl = "https://localhost:" + Port + "/RenraViaSetup.msi" },
            }));

            string root = AppDomain.CurrentDomain.BaseDirectory;
            // Climbs one folder per step from the test binaries' folder until one holds
            // RenraVia.sln. BaseDirectory ends with a separator, and without TrimEnd,
            // GetDirectoryName would return the same folder instead of its parent.
            while (!System.IO.File.Exists(Path.Combine(root, "RenraVia.sln")))
            {
                root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
            }
            // Uses the first StandInServer.dll found anywhere under bin, whichever build
            // configuration produced it.
            string serverDll = Directory.GetFiles(Path.Combine(root, "stubs", "StandInServer", "bin"), "StandInServer.dll", SearchOption.AllDirectories).First();
            // The paths are quoted in case they hold spaces. Arguments after the first three go to
            // the web host, where --urls sets the HTTPS address.
            server = Process.Start(new ProcessStartInfo("dotnet", $"\"{serverDll}\" \"{dataPath}\" \"{StoragePath}\" \"{certificatePath}\" --urls https://localhost:{Port}")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            });
            // Both redirected streams are read asynchronously into the buffer, so the server does
            // not block on a full pipe.
            server.OutputDataReceived += (o, args) => output.AppendLine(args.Data);
            server.ErrorDataReceived += (o, args) => output.AppendLine(args.Data);
            server.BeginOutputReadLine();
            server.BeginErrorReadLine();
            // Waiting must come before the certificate file is read, because the server writes
            // that file only at start.
            WaitForServer(certificatePath);

            byte[] certificate = System.IO.File.ReadAllBytes(certificatePath);
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            // The callback accepts a server certificate only when its raw bytes equal the written
            // file. ServicePointManager settings are process-wide, so they apply to every such
            // HTTPS call in the test run.
            ServicePointManager.ServerCertificateValidationCallback = (o, presented, chain, errors) => presented != null && presented.GetRawCertData().SequenceEqual(certificate);

            SignIn();
        }

        /// <summary>
        /// The state that a successful LorbevanLogin leaves, with an access token that carries the
        /// institute and school year claims.
        /// </summary>
        public static void SignIn()
        {
            // The JWT carries only claims and no signing credentials. The client is expected to
            // read the institute and school year from it.
            string accessToken = new JwtSecurityTokenHandler().WriteToken(new JwtSecurityToken(claims: new[]
            {
                new Claim("lorbevan:institute_code", "localhost"),
                new Claim("lorbevan:institute_unique_id", InstituteUniqueId),
                new Claim("lorbevan:school_year_id", SchoolYearId),
            }));
            LorbevanLogic.UserToken = new Token { access_token = accessToken, token_type = "Bearer" };
            LorbevanLogic.CurrentUser = new User { Id = Guid.NewGuid().ToString(), Name = "Teszt Tanár", InstituteCode = "localhost" };
            LorbevanLogic.UserAgent = "renravia-tests";
            // The enum address is built from LorbevanLogic's protocol, the institute code
            // "localhost", the host name and the register root, and ends in the path the server
            // maps for enums.
            LorbevanLogic.EnumDownloadEndpoint = LorbevanLogic.Protocoll + "localhost" + LorbevanLogic.HostName + LorbevanLogic.NaploSubRoot + "/Enum/NaploEnum";
        }

        /// <summary>
        /// Builds one lesson in the shape of the server's data. Times keep their local offset,
        /// which the server converts to UTC when it filters by date, and the end is 45 minutes
        /// after the start.
        /// </summary>
        private static object Lesson(string uid, int oraszam, DateTime kezdete, int allapot)
        {
            return new
            {
                Uid = uid,
                Oraszam = oraszam,
                Kezdete = kezdete.ToString("yyyy-MM-dd'T'HH:mm:sszzz"),
                Vege = kezdete.AddMinutes(45).ToString("yyyy-MM-dd'T'HH:mm:sszzz"),
                Allapot = allapot,
                OsztalyCsoportNev = "5.a",
                TantargyNev = "Matematika",
            };
        }

        private void WaitForServer(string certificatePath)
        {
            // Polls up to 300 times at 100 ms, about 30 seconds. It fails early, with the server's
            // output, if the process has ended.
            for (int i = 0; i < 300; i++)
            {
                if (server.HasExited)
                {
                    throw new InvalidOperationException("The stand-in server ended: " + output);
                }
                // The certificate file must exist first; then a TCP connect shows the server is
                // listening. A refused connect is recorded in the output and the loop tries again.
                if (System.IO.File.Exists(certificatePath))
                {
                    try
                    {
                        using (TcpClient client = new TcpClient("localhost", Port))
                        {
                            return;
                        }
                    }
                    catch (SocketException e)
                    {
                        output.AppendLine(e.Message);
                    }
                }
                Thread.Sleep(100);
            }
            throw new TimeoutException("The stand-in server did not start: " + output);
        }

        public void Dispose()
        {
            // Kill is called only while the process runs, since Kill throws on an exited process.
            // The folder is deleted after the process has exited.
            if (!server.HasExited)
            {
                server.Kill();
                server.WaitForExit();
            }
            Directory.Delete(WorkPath, true);
        }
    }

    /// <summary>
    /// Binds the fixture to the collection name, so every class marked with it shares one server
    /// and their tests do not run in parallel with each other.
    /// </summary>
    [CollectionDefinition(Name)]
    public class StandInServerCollection : ICollectionFixture<StandInServerFixture>
    {
        public const string Name = "Stand-in server";
    }
}
