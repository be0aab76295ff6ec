/*
 * Keeps one shared, in-memory list of gift cards read from an XML file and lets callers step
 * through it as a ring. LoadGiftCardXML clears the list and the cursor, then adds only the cards
 * whose StartDate to EndDate range covers today. Next and Previous then move a single shared index
 * forward or back, wrapping at either end. Load before navigating, since an empty list makes both
 * steppers return null.
 */
using GarvaNor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace GarvaNor
{
    public class GiftCard
    {
        /// <summary>
        /// Cursor into GiftCardTableList; -1 means nothing has been returned yet, so the first Next
        /// lands on index 0 and the first Previous on the last card.
        /// </summary>
        private int GiftCardIndex = -1;
        private string version;

        /// <summary>
        /// Public and replaced with a new list on every load, so references taken earlier keep
        /// pointing at the old cards.
        /// </summary>
        public List<GiftCardContent> GiftCardTableList = new List<GiftCardContent>();

        private static GiftCard _instance;
        /// <summary>
        /// Creates the shared object on the first read and returns that same object afterward.
        /// </summary>
        public static GiftCard _Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new GiftCard();
                }
                return _instance;
            }
        }
        public class GiftCardContent
        {
            public string id;
            public string image;
            public string name;
            public string title;
            public string description;
            public string linkText;
            public string link;

            // for toast
            public string toastTimeStamp;
            public string toastTitle;
            public string toastDescription;
            public List<string> specialTagOnly;

            public GiftCardContent(string id, string image, string name, string title, string description, string linkText, string link, string toastTimeStamp, string toastTitle, string toastDescription, List<string> specialTagOnly)
            {
                this.id = id;
                this.image = image;
                this.name = name;
                this.title = title;
                this.description = description;
                this.linkText = linkText;
                this.link = link;
                this.toastTimeStamp = toastTimeStamp;
                this.toastTitle = toastTitle;
                this.toastDescription = toastDescription;
                this.specialTagOnly = specialTagOnly;
            }
        }

        private void AddGiftCard(string id, string image, string name, string title, string description, string linkText, string link, string toastTimeStamp, string toastTitle, string toastDescription, List<string> specialTagOnly)
        {
            GiftCardTableList.Add(new GiftCardContent(id, image, name, title, description, linkText, link, toastTimeStamp, toastTitle, toastDescription, specialTagOnly));
        }

        /// <summary>
        /// Advances with wrap-around: with three cards, repeated calls return indexes 0, 1, 2, 0.
        /// On an empty list it returns null without moving the cursor.
        /// </summary>
        public GiftCardContent Next()
        {
            if (GiftCardTableList.Count == 0)
            {
                return null;
            }

            GiftCardIndex++;
            if (GiftCardIndex >= GiftCardTableList.Count)
            {
                GiftCardIndex = 0;
            }

            return GiftCardTableList[GiftCardIndex];
        }

        /// <summary>
        /// Steps back with wrap-around: from the starting -1 the index becomes -2, which is below
        /// 0, so with three cards index 2 is returned, then 1, 0, 2.
        /// </summary>
        public GiftCardContent Previous()
        {
            if (GiftCardTableList.Count == 0)
            {
                return null;
            }

            GiftCardIndex--;
            if (GiftCardIndex < 0)
            {
                GiftCardIndex = GiftCardTableList.Count - 1;
            }
            return GiftCardTableList[GiftCardIndex];
        }

        public int GetGiftCardCount()
        {
            return GiftCardTableList.Count();
        }

        /// <summary>
        /// Returns the live list, not a copy, so a caller's changes alter what Next and Previous
        /// walk.
        /// </summary>
        public List<GiftCardContent> GetGiftCardList()
        {
            return GiftCardTableList;
        }

        public void LoadGiftCardXML(string path)
        {
            GiftCardIndex = -1;
            version = null;
            GiftCardTableList = new List<GiftCardContent>();

            // Any exception is swallowed: a missing file, root or version attribute leaves an
            // empty list, and a card lacking a read element or with an unparsable date stops
            // parsing there, keeping the cards already added.
            try
            {
                var xml = XDocument.Load(path);
                if (xml == null)
                {
                    return;
                }

                version = xml.Root.Attribute("GiftcardDateVersion").Value;

                // Parse Xml
                foreach (XElement card in xml.Root.Elements("Card"))
                {
                    // specify the date range
                    DateTime StartDate = Convert.ToDateTime(card.Element("StartDate").Value, new System.Globalization.CultureInfo("en-US"));
                    // Both dates are parsed with en-US rules, so numeric forms read month before
                    // day.
                    DateTime EndDate = Convert.ToDateTime(card.Element("EndDate").Value, new System.Globalization.CultureInfo("en-US"));
                    // DateTime.Today is today's midnight, so an EndDate at today's midnight gives
                    // 0 hours and is kept, while a StartDate later in today's hours gives a
                    // negative span and is not.
                    if ((DateTime.Today - StartDate).TotalHours >= 0 && (EndDate - DateTime.Today).TotalHours >= 0)
                    {
                        // SpecialTagOnly must be present, even if empty; each child's text,
                        // whatever the child's name, becomes one tag.
                        List<string> specialTagOnly = card.Element("SpecialTagOnly").Elements().Select(i => i.Value).ToList();
                        _instance.AddGiftCard(card.Element("ID").Value,
                            card.Element("Image").Value,
                            card.Element("Name").Value,
                            card.Element("Title").Value,
                            card.Element("Description").Value,
                            card.Element("LinkText").Value,
                            card.Element("Link").Value,
                            card.Element("ToastTimeStamp").Value,
                            card.Element("ToastTitle").Value,
                            card.Element("ToastDescription").Value,
                            specialTagOnly);
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Exact, case-sensitive id comparison; an empty list gives false.
        /// </summary>
        public bool ContainGiftcardID(string id)
        {
            if (GiftCardTableList.Any(item => item.id == id))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
