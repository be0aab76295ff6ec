/*
 * Checks the GiftCard and GiftCardToast singletons through temp XML files: loading keeps only
 * cards whose date range covers today, Next and Previous wrap around the loaded cards, and both
 * toast lists survive a save and load. Card dates and popup times go through the th-TH culture,
 * whose Thai Buddhist calendar counts years 543 higher, so passing shows that parsing does not
 * follow the current culture. Each test loads its own file into the shared instance, replacing
 * what an earlier test left.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using GarvaNor;
using Xunit;

namespace Tests
{
    public class GiftCardTests
    {
        /// <summary>
        /// Joins the Card fragments in order inside one GiftCard root, writes them to a fresh temp
        /// file and returns its path.
        /// </summary>
        static string GiftCardFile(params string[] cards)
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, "<GiftCard GiftcardDateVersion=\"1\">" + string.Concat(cards) + "</GiftCard>");
            return path;
        }

        /// <summary>
        /// Builds a Card with every child element, empty except ID, the two dates and
        /// SpecialTagOnly; dates are formatted yyyy-MM-dd with the invariant culture so the file
        /// text never depends on the current culture; tags is inner XML such as Tag elements.
        /// </summary>
        static string Card(string id, DateTime start, DateTime end, string tags = "")
        {
            return "<Card><ID>" + id + "</ID><Image/><Name/><Title/><Description/><LinkText/><Link/>"
                + "<StartDate>" + start.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + "</StartDate><EndDate>" + end.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + "</EndDate>"
                + "<ToastTimeStamp/><ToastTitle/><ToastDescription/><SpecialTagOnly>" + tags + "</SpecialTagOnly></Card>";
        }

        [Fact]
        public void LoadKeepsOnlyTheCardsOfToday()
        {
            DateTime today = DateTime.Today;
            CultureInfo culture = CultureInfo.CurrentCulture;
            // the card dates are read alike under a culture with another calendar
            CultureInfo.CurrentCulture = new CultureInfo("th-TH");
            // NOW spans just today, ENDED stopped yesterday and LATER starts tomorrow, so with
            // start and end days inclusive only NOW must remain.
            GiftCard._Instance.LoadGiftCardXML(GiftCardFile(
                Card("NOW", today, today, "<Tag>Gamer</Tag><Tag>Student</Tag>"),
                Card("ENDED", today.AddDays(-9), today.AddDays(-1)),
                Card("LATER", today.AddDays(1), today.AddDays(9))));
            // Restored right after loading, so only the parse runs under th-TH.
            CultureInfo.CurrentCulture = culture;

            GiftCard.GiftCardContent card = Assert.Single(GiftCard._Instance.GetGiftCardList());
            Assert.Equal("NOW", card.id);
            // The Tag children of SpecialTagOnly come back as strings in file order.
            Assert.Equal(new[] { "Gamer", "Student" }, card.specialTagOnly);
            Assert.True(GiftCard._Instance.ContainGiftcardID("NOW"));
            Assert.False(GiftCard._Instance.ContainGiftcardID("ENDED"));

            // A file whose root is not GiftCard must leave no cards, so a load replaces the
            // earlier list instead of adding to it.
            string notGiftCards = Path.GetTempFileName();
            File.WriteAllText(notGiftCards, "<GiftcardToast><Sent/></GiftcardToast>");
            GiftCard._Instance.LoadGiftCardXML(notGiftCards);
            Assert.Equal(0, GiftCard._Instance.GetGiftCardCount());
        }

        [Fact]
        public void NextAndPreviousWrapAround()
        {
            // A runs from today to tomorrow and B from yesterday to today, so both are current and
            // kept in file order.
            GiftCard._Instance.LoadGiftCardXML(GiftCardFile(Card("A", DateTime.Today, DateTime.Today.AddDays(1)), Card("B", DateTime.Today.AddDays(-1), DateTime.Today)));

            // The first Next gives the first card, so the cursor starts before A; after B it wraps
            // to A, and Previous from A wraps back to B.
            Assert.Equal("A", GiftCard._Instance.Next().id);
            Assert.Equal("B", GiftCard._Instance.Next().id);
            Assert.Equal("A", GiftCard._Instance.Next().id);
            Assert.Equal("B", GiftCard._Instance.Previous().id);
            Assert.Equal("A", GiftCard._Instance.Previous().id);
            Assert.Equal("B", GiftCard._Instance.Previous().id);
        }

        [Fact]
        public void SavedToastsAreLoadedBack()
        {
            GiftCardToast toast = GiftCardToast._Instance;
            DateTime popupTime = new DateTime(2026, 12, 24, 18, 30, 0);
            // The sent entry has only an ID; the unsent one also carries a popup time, a timestamp
            // string and texts, all of which must come back.
            toast.GiftCardToastSentList = new List<GiftCardToast.GiftCardToastContent> { new GiftCardToast.GiftCardToastContent("SENT") };
            toast.GiftCardToastUnSentList = new List<GiftCardToast.GiftCardToastContent> { new GiftCardToast.GiftCardToastContent("UNSENT", popupTime, "12/24/2026", "Title", "Description") };
            string path = Path.GetTempFileName();

            CultureInfo culture = CultureInfo.CurrentCulture;
            // the popup time is read back alike under a culture with another calendar
            CultureInfo.CurrentCulture = new CultureInfo("th-TH");
            toast.SaveGiftCardToastXML(path);
            toast.LoadGiftCardToastXML(path);
            CultureInfo.CurrentCulture = culture;

            // Each ID must be found only in the list it was saved in.
            Assert.True(toast.ContainIdInSentList("SENT"));
            Assert.False(toast.ContainIdInSentList("UNSENT"));
            Assert.True(toast.ContainIdInUnSentList("UNSENT"));
            Assert.False(toast.ContainIdInUnSentList("SENT"));
            GiftCardToast.GiftCardToastContent unsent = Assert.Single(toast.GiftCardToastUnSentList);
            Assert.Equal(popupTime, unsent.popupTime);
            // The timestamp is kept as the text given, not parsed as a date.
            Assert.Equal("12/24/2026", unsent.toastTimeStamp);
            Assert.Equal("Title", unsent.toastTitle);
            Assert.Equal("Description", unsent.toastDescription);
        }
    }
}
