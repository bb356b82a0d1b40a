/*
 * Static session state and helpers for a remote service, built on OIDC login through an embedded
 * WPF browser. LorbevanLogin stores the tokens, builds CurrentUser from JWT claims, sets
 * EnumDownloadEndpoint and UserAgent, and then loads the lessons. Later calls build per-institute
 * URLs through CreateUrl from CurrentUser.InstituteCode and send the stored token, so they depend
 * on a successful login. Institute lookups work on a list that LoadInstitutesInfo must fill first.
 * Failures are logged with OpenBoardLogger and returned as false, 0 or null rather than thrown.
 */
using IdentityModel.OidcClient;
using RenraVia.Logic;
using RenraVia.Logic.FileUpload;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Configuration;
using System.Diagnostics;
using System.Globalization;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;

namespace RenraVia.LorbevanDependencies
{
    class LorbevanLogic
    {
        /// <summary>
        /// Hosts are built by plain concatenation: HostName follows "idp" or an institute code
        /// directly, and its first character is dropped when building RedirectUri.
        /// </summary>
        public static readonly string Protocoll = "https://";
        public static readonly string NaploSubRoot = "/Naplo/V3";

        /// <summary>
        /// These are read once when the type initializes, and a missing key gives null. A null
        /// HostName makes LorbevanLogin throw at Substring, because the options are built outside
        /// its try block.
        /// </summary>
        public static readonly string ClientId = ConfigurationManager.AppSettings["ClientId"];
        public static readonly string HostName = ConfigurationManager.AppSettings["HostName"];
        public static readonly string Scope = ConfigurationManager.AppSettings["Scope"];
        public static readonly string IntezmenyListaURL = ConfigurationManager.AppSettings["IntezmenyListaURL"];

        /// <summary>
        /// Created by each LorbevanLogin call and reused by logout and refresh. Before any login it
        /// is null, so LorbevanLogout ends up in its catch and returns false.
        /// </summary>
        private static OidcClient _oidcClient;

        #region Private Property's
        /// <summary>
        /// Stays null until LoadInstitutesInfo succeeds. A failed reload keeps the previous list.
        /// </summary>
        private static ObservableCollection<Institute> InstituteList { get; set; }
        #endregion

        #region Public Property's
        /// <summary>
        /// Set by LoadLessonInfo and not cleared by logout.
        /// </summary>
        public static List<OrarendElem> Lessons { get; set; }
        public static User CurrentUser { get; set; }
        public static OrarendElem CurrentLesson { get; set; }
        /// <summary>
        /// Replaced on login, updated in place on refresh, and set to null on a successful logout.
        /// </summary>
        public static Token UserToken { get; set; }
        /// <summary>
        /// Set only at login from the token's institute code, and left unchanged by logout.
        /// </summary>
        public static string EnumDownloadEndpoint { get; set; }
        public static string UserAgent { get; set; }
        #endregion


        #region Login Logout Async

        /// <summary>
        /// Returns true only when the login result has no error. The captured success flag is set
        /// inside the continuation, and awaiting ContinueWith waits for that continuation to
        /// finish, so the value read at the return is final.
        /// </summary>
        public static async Task<bool> LorbevanLogin()
        {
            OidcClientOptions options = new OidcClientOptions
            {
                Authority = Protocoll + "idp" + HostName,
                ClientId = ClientId,
                Scope = Scope,
                RedirectUri = Protocoll + HostName.Substring(1) + "/openboard",
                Browser = new WpfEmbeddedBrowser()
            };
            _oidcClient = new OidcClient(options);
            bool success = false;

            try
            {
                // If LoginAsync faults, x.Result rethrows inside the continuation. The awaited
                // task then faults, and the outer catch logs the error and returns false.
                await _oidcClient.LoginAsync().ContinueWith(x =>
                {
                    var loginResult = x.Result;
                    if (loginResult.IsError)
                    {
                        // A user cancel returns false without logging anything.
                        if (loginResult.Error != "UserCancel")
                        {
                            OpenBoardLogger.Error(loginResult.Error);
                        }
                    }
                    else
                    {
                        JwtSecurityToken jwtToken = new JwtSecurityToken(loginResult.AccessToken);
                        // A missing claim gives null here, which leaves the institute code out of
                        // every URL built afterwards.
                        string instCode = jwtToken.Claims.FirstOrDefault(y => y.Type == "lorbevan:institute_code")?.Value;
                        string username = jwtToken.Claims.FirstOrDefault(y => y.Type == "lorbevan:user_name")?.Value;
                        
                        UserToken = new Token();
                        UserToken.refresh_token = loginResult.RefreshToken;
                        UserToken.identity_token = loginResult.IdentityToken;
                        UserToken.access_token = loginResult.AccessToken;
                        UserToken.expires_in = loginResult.TokenResponse.ExpiresIn.ToString();
                        UserToken.token_type = loginResult.TokenResponse.TokenType;
                        // Uses the same protocol, institute code, host and sub-root pattern as
                        // CreateUrl.
                        EnumDownloadEndpoint = Protocoll + instCode + HostName + NaploSubRoot + "/Enum/NaploEnum";
                        FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
                        // Taken from the file version of the executing assembly and sent as the
                        // user-agent header on the lesson and upload requests.
                        UserAgent = "hu.ekreta.openboard/" + versionInfo.FileVersion;
                        CurrentUser = new User
                        {
                            Id = Guid.NewGuid().ToString(),
                            Name = username,
                            InstituteCode = instCode,
                        };
                        // Runs synchronously inside the continuation and must come after the
                        // token, user and UserAgent are set, because it reads all three. Login
                        // still returns true when this fails, since LoadLessonInfo logs and
                        // swallows its own errors.
                        LoadLessonInfo();
                        success = true;

                    }
                });
            } catch(Exception e)
            {
                OpenBoardLogger.Error(e);
            }
            return success;
        }
        /// <summary>
        /// Only a successful logout clears the token, the user and the current lesson; a failed one
        /// leaves them all in place.
        /// </summary>
        public static async Task<bool> LorbevanLogout()
        {
            bool success = false;
            try
            {
                await _oidcClient.LogoutAsync().ContinueWith(x =>
                {
                    LogoutResult result = x.Result;

                    success = !result.IsError;
                    if (success)
                    {
                        UserToken = null;
                        CurrentUser = null;
                        CurrentLesson = null;
                    }
                    else
                    {
                        OpenBoardLogger.Error(result.Error);
                    }
                });


            }
            catch (Exception e)
            {
                OpenBoardLogger.Error(e);
            }
            return success;
        }
        /// <summary>
        /// Refreshes the tokens in place and keeps token_type from the login. The guard
        /// dereferences CurrentUser whenever UserToken is set, which holds after a login because
        /// both are assigned together.
        /// </summary>
        public static async Task<bool> GetAccessToken()
        {
            bool success = false;
            if (UserToken != null && CurrentUser.InstituteCode != null && UserToken.refresh_token != null)
            {
                try
                {
                    await _oidcClient.RefreshTokenAsync(UserToken.refresh_token).ContinueWith(x =>
                    {
                        var result = x.Result;

                        if (result.IsError)
                        {
                            if (result.Error != "UserCancel")
                            {
                                OpenBoardLogger.Error(result.Error);
                            }
                        }
                        else
                        {
                            UserToken.refresh_token = result.RefreshToken;
                            UserToken.identity_token = result.IdentityToken;
                            UserToken.access_token = result.AccessToken;
                            // Stored as a string, like expires_in at login.
                            UserToken.expires_in = result.ExpiresIn.ToString();
                            success = true;
                        }
                    });
                } catch(Exception e)
                {
                    OpenBoardLogger.Error(e);
                }
            }

            return success;
        }
        #endregion
        /// <summary>
        /// Local midnight of today converted to UTC. For example, in UTC+1 today's 00:00 local time
        /// becomes 23:00 of the previous day in UTC.
        /// </summary>
        public static DateTime GetSystemDateNow()
        {
            return DateTime.Today.ToUniversalTime();
        }

        #region Load Lessons
        public static void LoadLessonInfo()
        {
            using (WebClient client = new WebClient())
            {
                try
                {
                    client.Encoding = Encoding.UTF8;
                    // Because the value is UTC, the K specifier renders as "Z". The end bound is
                    // start + 24 h − 1 ms, which prints at second precision as 23:59:59 after the
                    // start, so the window covers one local day.
                    client.QueryString.Add("datumTol", GetSystemDateNow().ToString("yyyy-MM-dd'T'HH:mm:ssK", CultureInfo.InvariantCulture));
                    client.QueryString.Add("datumIg", GetSystemDateNow().AddHours(24).AddMilliseconds(-1).ToString("yyyy-MM-dd'T'HH:mm:ssK", CultureInfo.InvariantCulture));
                    // The header value is the token type, a space, then the access token; a null
                    // UserToken throws here and is logged by the catch.
                    client.Headers.Add("Authorization", UserToken.token_type + " " + UserToken.access_token);
                    client.Headers.Add("user-agent", UserAgent);
                    string url = CreateUrl("/Orarend");
                    string json = client.DownloadString(url);
                    Lessons = JsonConvert.DeserializeObject<List<OrarendElem>>(json);

                    //Csak azokat a leckéket vesszük figyelembe, melyek nem elmaradtak (a TanoraAllapotaEnum nevű típusban az Elmaradt tétel azonosítóval rendelkezik)
                    var elmaradtId = EnumHelper.GetLorbevanEnumId("TanoraAllapotaEnum", "Elmaradt").Id;
                    // If the enum lookup above throws, Lessons keeps the unfiltered, unsorted list
                    // from the previous line. Otherwise the lessons with the Elmaradt state are
                    // removed and the rest are sorted by Oraszam, lowest first.
                    Lessons = Lessons.Where(l => l.Allapot != elmaradtId).OrderBy(i => i.Oraszam).ToList();
                    
                }
                catch (Exception ex)
                {
                    OpenBoardLogger.Error(ex);
                }
            }
        }
        #endregion
        #region LoadINstituteList
        /// <summary>
        /// Matches case-insensitively by substring: "ab" matches a name containing "AB", and an
        /// empty pattern matches every name. It returns null if the list was never loaded, throws
        /// on a null Pattern, and is evaluated lazily against the list as it is when enumerated.
        /// </summary>
        public static IEnumerable<string> GetInstituteListByPattern(string Pattern)
        {
            string pattern = Pattern.ToLower();
            return InstituteList?.Where(r => r.nev.ToLower().Contains(pattern)).Select(r => r.nev);
        }
        /// <summary>
        /// Replaces InstituteList with the list downloaded from IntezmenyListaURL. On any failure
        /// it logs and keeps the old list.
        /// </summary>
        public static void LoadInstitutesInfo()
        {
            try
            {
                using(WebClient client = new WebClient())
                {
                    client.Encoding = Encoding.UTF8;
                    string json = client.DownloadString(IntezmenyListaURL);
                    InstituteList = JsonConvert.DeserializeObject<ObservableCollection<Institute>>(json);
                }
            }
            catch(Exception e)
            {
                OpenBoardLogger.Error(e);
            }
            
        }

        /// <summary>
        /// Compares the azonosito case-insensitively. With no match, or no loaded list, inst.nev
        /// throws, and the catch logs the error and returns null.
        /// </summary>
        public static string GetInstituteNameById(string id)
        {
            try
            {
                var inst = InstituteList.AsEnumerable().FirstOrDefault(r => r.azonosito.ToLower().Equals(id.ToLower()));


                return inst.nev;
            } catch(Exception e)
            {
                OpenBoardLogger.Error(e);
            }
            return null;



        }
        /// <summary>
        /// Reverse of GetInstituteNameById, matching nev case-insensitively. A missing name or an
        /// unloaded list also ends in a logged null.
        /// </summary>
        public static string GetInstituteCodeByName(string name)
        {
            try
            {
                var inst = InstituteList.AsEnumerable().FirstOrDefault(r => r.nev.ToLower().Equals(name.ToLower()));


                return inst.azonosito;
            }
            catch (Exception e)
            {
                OpenBoardLogger.Error(e);
            }
            return null;
        }

        #endregion

        #region ImageFeltoltes Async
        /// <summary>
        /// Reads an integer from the service for the given lesson UID. Any failure returns 0, which
        /// looks the same as a real count of zero.
        /// </summary>
        public static int GetFeltolthetoFajlokSzama(string oraUId)
        {
            using (WebClient client = new WebClient())
            {
                try
                {
                    client.Encoding = Encoding.UTF8;
                    client.QueryString.Add("orarendElemUid", oraUId);
                    client.Headers.Add("Authorization", UserToken.token_type + " " + UserToken.access_token);
                    client.Headers.Add("user-agent", UserAgent);
                    string url = CreateUrl("/OpenBoard/FeltolthetoFajlokSzama");
                    string json = client.DownloadString(url);
                    return JsonConvert.DeserializeObject<int>(json);
                }
                catch (Exception e)
                {
                    OpenBoardLogger.Error(e);
                    return 0;
                }
            }
        }

        /// <summary>
        /// Works in two steps. It first sends the image bytes to the file service through
        /// Ideiglenes, then posts the stored file's metadata to OpenBoard/FajlFeltoltes and returns
        /// the integer that endpoint replies with. Any failure in either step is logged and gives
        /// 0.
        /// </summary>
        public static int PostFajlFeltoltes(string base64EncodedString, string oraUId, int feltoltottFajlokSzama)
        {
            using (WebClient client = new WebClient())
            {
                try
                {
                    FileServiceClientConfiguration configuration = (FileServiceClientConfiguration)ConfigurationManager.GetSection("FileServiceClientConfiguration");

                    DateTime created = DateTime.Now;
                    int fileIndex = feltoltottFajlokSzama + 1;
                    // With feltoltottFajlokSzama = 2, the name starts "Kep_3_" followed by the
                    // local date and time to the minute. Two uploads with the same count in the
                    // same minute therefore get the same name.
                    string filename = string.Format("Kep_{0}_{1}", fileIndex, created.ToString("yyyyMMdd_HHmm"));

                    JwtSecurityToken jwtToken = new JwtSecurityToken(UserToken.access_token);
                    string intezmenyUnique = jwtToken.Claims.FirstOrDefault(x => x.Type == "lorbevan:institute_unique_id")?.Value;
                    // A missing claim formats as an empty segment in the path below, because
                    // string.Format writes null arguments as empty text.
                    string tanev = jwtToken.Claims.FirstOrDefault(x => x.Type == "lorbevan:school_year_id")?.Value;
                    OrarendElemUid orarendElemUid = new OrarendElemUid(oraUId);
                    string exactPath = string.Format("OpenBoard/{0}/{1}/{2}/{3}", intezmenyUnique, tanev, orarendElemUid.Tipus, orarendElemUid.Id);

                    FileServiceHelper BinaryClient = new FileServiceHelper(configuration, UserToken.access_token);
                    // Only the JPEG data-URL prefix is removed, and the content is always labelled
                    // image/jpeg with a .jpeg name. Any other prefix leaves non-base64 characters,
                    // so FromBase64String throws, and the result is a logged 0.
                    FileUploadResponse fileUploadResponse = BinaryClient.Ideiglenes(new FileUploadRequest(filename + ".jpeg", Convert.FromBase64String(base64EncodedString.Replace("data:image/jpeg;base64,", "")), "image/jpeg", exactPath));
                    if (fileUploadResponse.IsSuccess)
                    {
                        NameValueCollection valueCollection = new NameValueCollection
                        {
                            { "OrarendElemUid", oraUId },
                            { "FajlAzonosito", fileUploadResponse.FajlAzonosito.ToString() },
                            { "Utvonal", fileUploadResponse.Utvonal },
                            { "FajlMeretByteLength", fileUploadResponse.FajlMeretByteLength.ToString() },
                            { "CreatedDate", created.ToString() },
                            { "FajlNev", filename }
                        };
                        client.Headers.Add("Authorization", UserToken.token_type + " " + UserToken.access_token);
                        client.Headers.Add("user-agent", UserAgent);
                        string url = CreateUrl("/OpenBoard/FajlFeltoltes");
                        // UploadValues sends the collection as a URL-encoded form body.
                        byte[] response = client.UploadValues(url, "POST", valueCollection);
                        string json = Encoding.UTF8.GetString(response);
                        return JsonConvert.DeserializeObject<int>(json);
                    }
                    // A failed file-service upload is turned into an exception so that it takes
                    // the same logging path and also returns 0.
                    throw new Exception("Fájl feltöltése sikertelen!");
                }
                catch (Exception e)
                {
                    OpenBoardLogger.Error(e);
                    return 0;
                }
            }
        }

        #endregion

        private static string CreateUrl(string functionName)
        {
            return Protocoll + CurrentUser.InstituteCode + HostName + NaploSubRoot + functionName;
        }
    }
}
