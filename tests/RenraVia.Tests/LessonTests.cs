/*
 * Checks lesson loading, remaining-upload counts, enum lookup and uid round-tripping against the
 * StandInServer process shared through the collection fixture. The constructor signs in again
 * before each test, because one test replaces the static token and all tests in the collection
 * share LorbevanLogic's static state.
 */
using RenraVia.LorbevanDependencies;
using System;
using System.Linq;
using Xunit;

namespace RenraVia.Tests
{
    [Collection(StandInServerCollection.Name)]
    public class LessonTests
    {
        public LessonTests()
        {
            StandInServerFixture.SignIn();
        }

        [Fact]
        public void TodaysLessonsAreListedWithoutTheCancelledOneInPeriodOrder()
        {
            // Lessons is cleared first so the assertion sees only what LoadLessonInfo sets.
            LorbevanLogic.Lessons = null;

            LorbevanLogic.LoadLessonInfo();

            // The fixture gives the 9:00 lesson period 2 and the 8:00 lesson period 1, so period
            // order reverses TodaysLessonUids. The cancelled 10:00 lesson and the lessons of
            // yesterday and tomorrow are expected to be left out.
            Assert.Equal(new[] { StandInServerFixture.TodaysLessonUids[1], StandInServerFixture.TodaysLessonUids[0] }, LorbevanLogic.Lessons.Select(l => l.Uid));
            Assert.Equal(new int?[] { 1, 2 }, LorbevanLogic.Lessons.Select(l => l.Oraszam));
        }

        [Fact]
        public void UploadsLeftComeFromTheRegister()
        {
            Assert.Equal(StandInServerFixture.MaxUploads, LorbevanLogic.GetFeltolthetoFajlokSzama(StandInServerFixture.CancelledLessonUid));
        }

        [Fact]
        public void RegisterCallWithoutTokenGivesZero()
        {
            // With an empty token the register call is expected to fail, and the count is expected
            // to come back as 0.
            LorbevanLogic.UserToken = new Token();

            Assert.Equal(0, LorbevanLogic.GetFeltolthetoFajlokSzama(StandInServerFixture.CancelledLessonUid));
        }

        [Fact]
        public void MissingEnumItemThrows()
        {
            // The enum exists in the fixture data but has no item of this name, so First throws
            // InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => EnumHelper.GetLorbevanEnumId("TanoraAllapotaEnum", "Ismeretlen"));
        }

        [Fact]
        public void LessonUidIsParsedBackFromItsText()
        {
            DateTime datum = DateTime.Today;
            OrarendElemUid made = new OrarendElemUid(4711, CalendarOraTypeEnum.OrarendiOra, datum);

            OrarendElemUid parsed = new OrarendElemUid(made.UidRaw);

            Assert.Equal(4711, parsed.Id);
            Assert.Equal(CalendarOraTypeEnum.OrarendiOra, parsed.Tipus);
            Assert.Equal(datum, parsed.Datum);
            Assert.True(parsed.Equals(made, parsed));
        }
    }
}
