/*
 * Runs the save path end to end. The newest JPEG under the configured document folder becomes a
 * data URL, PostFajlFeltoltes sends it through the file service and the register, and the test
 * checks the remaining count and the stored file. A second test checks that a data URL naming
 * another image type is refused before anything is stored or counted.
 */
using RenraVia.Logic;
using RenraVia.LorbevanDependencies;
using System;
using System.Configuration;
using System.IO;
using Xunit;

namespace RenraVia.Tests
{
    [Collection(StandInServerCollection.Name)]
    public class SaveTests
    {
        private readonly StandInServerFixture server;

        public SaveTests(StandInServerFixture server)
        {
            this.server = server;
            StandInServerFixture.SignIn();
        }

        [Fact]
        public void NewestPageIsUploadedToTheLesson()
        {
            // Each test uses its own lesson id, 301 and 302, so their counts on the shared server
            // stay apart.
            string uid = new OrarendElemUid(301, CalendarOraTypeEnum.TanitasiOra, DateTime.Today.AddHours(11)).UidRaw;
            string documentPath = Path.GetFullPath(Environment.ExpandEnvironmentVariables(ConfigurationManager.AppSettings["OpenBoardDocumentPath"]));
            // The folder is emptied first so only the two pages written here can be the newest.
            if (Directory.Exists(documentPath))
            {
                Directory.Delete(documentPath, true);
            }
            Directory.CreateDirectory(Path.Combine(documentPath, "doc-1"));
            byte[] older = { 0xFF, 0xD8, 0xFF, 0xE0, 1, 2, 3, 0xFF, 0xD9 };
            byte[] newest = { 0xFF, 0xD8, 0xFF, 0xE0, 4, 5, 6, 7, 0xFF, 0xD9 };
            string olderPath = Path.Combine(documentPath, "page001.jpg");
            System.IO.File.WriteAllBytes(olderPath, older);
            // The top-level page is backdated by five minutes, so the page in the subfolder is
            // newer; this also checks that the search goes into subfolders.
            System.IO.File.SetLastWriteTimeUtc(olderPath, DateTime.UtcNow.AddMinutes(-5));
            System.IO.File.WriteAllBytes(Path.Combine(documentPath, "doc-1", "page002.jpg"), newest);

            string page = BusinessLogic.SaveLastPage();
            Assert.Equal("data:image/jpeg;base64," + Convert.ToBase64String(newest), page);

            int left = LorbevanLogic.PostFajlFeltoltes(page, uid, 0);

            // One upload out of MaxUploads 10 leaves 9, and the register reports the same count
            // afterwards.
            Assert.Equal(StandInServerFixture.MaxUploads - 1, left);
            Assert.Equal(left, LorbevanLogic.GetFeltolthetoFajlokSzama(uid));
            // The expected folder is OpenBoard, then the institute and school year ids from the
            // token's claims, then the lesson type and id; exactly one file is expected there,
            // named with the Kep_1_ prefix and holding the newest page's bytes.
            string folder = Path.Combine(server.StoragePath, "OpenBoard", StandInServerFixture.InstituteUniqueId, StandInServerFixture.SchoolYearId, "TanitasiOra", "301");
            string[] stored = Directory.GetFiles(folder);
            Assert.Single(stored);
            Assert.StartsWith("Kep_1_", Path.GetFileName(stored[0]));
            Assert.Equal(newest, System.IO.File.ReadAllBytes(stored[0]));
        }

        [Fact]
        public void TextThatIsNoJpegDataUrlIsNotUploaded()
        {
            string uid = new OrarendElemUid(302, CalendarOraTypeEnum.TanitasiOra, DateTime.Today.AddHours(12)).UidRaw;

            // The PNG prefix makes the call return 0; the count stays at MaxUploads and no lesson
            // folder is created.
            Assert.Equal(0, LorbevanLogic.PostFajlFeltoltes("data:image/png;base64,iVBORw0KGgo=", uid, 0));

            Assert.Equal(StandInServerFixture.MaxUploads, LorbevanLogic.GetFeltolthetoFajlokSzama(uid));
            Assert.False(Directory.Exists(Path.Combine(server.StoragePath, "OpenBoard", StandInServerFixture.InstituteUniqueId, StandInServerFixture.SchoolYearId, "TanitasiOra", "302")));
        }
    }
}
