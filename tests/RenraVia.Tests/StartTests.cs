/*
 * Checks that BusinessLogic starts and ends the board process named by the OpenBoardPath setting,
 * and that LorbevanLogic's loaded institute list is searched case-insensitively and resolves names
 * by id.
 */
using RenraVia.Logic;
using RenraVia.LorbevanDependencies;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace RenraVia.Tests
{
    [Collection(StandInServerCollection.Name)]
    public class StartTests
    {
        [Fact]
        public void BoardIsStartedAndEnded()
        {
            string boardName = Path.GetFileNameWithoutExtension(System.Configuration.ConfigurationManager.AppSettings["OpenBoardPath"]);
            // Ending first clears any leftover process, so Assert.Single counts only the new one.
            BusinessLogic.EndOpenBoard();
            BusinessLogic.StartOpenBoard();
            // Polls up to 100 times, 100 ms apart, about ten seconds.
            for (int i = 0; i < 100 && Process.GetProcessesByName(boardName).Length == 0; i++)
            {
                System.Threading.Thread.Sleep(100);
            }
            Assert.Single(Process.GetProcessesByName(boardName));

            BusinessLogic.EndOpenBoard();

            // Checked without waiting, so EndOpenBoard must end the process before returning.
            Assert.Empty(Process.GetProcessesByName(boardName));
        }

        [Fact]
        public void InstituteListLoadsAndIsSearchedWhateverTheCase()
        {
            LorbevanLogic.LoadInstitutesInfo();

            Assert.Equal(new[] { "Petőfi Sándor Általános Iskola" }, LorbevanLogic.GetInstituteListByPattern("ISKOLA").ToArray());
            Assert.Equal(2, LorbevanLogic.GetInstituteListByPattern("I").Count());
            Assert.Equal("Minta Gimnázium", LorbevanLogic.GetInstituteNameById("MINTAGIMN"));
        }
    }
}
