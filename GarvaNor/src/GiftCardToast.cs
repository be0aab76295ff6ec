/*
 * Tracks which gift-card toasts have already been shown and which are still waiting, and stores
 * both sets in an XML file. LoadGiftCardToastXML replaces both lists with what the file holds,
 * keeping only ids for sent entries and full text plus a popup time for unsent ones.
 * SaveGiftCardToastXML writes the current lists back in the same layout, so a later load returns
 * the same ids and text, with popup times to the second. The Contain methods check either list for
 * an id, and _Instance gives every caller the same object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace GarvaNor
{
    public class GiftCardToast
    {
        private static GiftCardToast _instance;
        public static GiftCardToast _Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new GiftCardToast();
                }
                return _instance;
            }
        }

        /// <summary>
        /// The id-only constructor is what sent entries use; it leaves popupTime at
        /// DateTime.MinValue and the text fields null.
        /// </summary>
        public class GiftCardToastContent
        {
            public string id;
            public string toastTimeStamp;
            public string toastTitle;
            public string toastDescription;

            public DateTime popupTime;

            public GiftCardToastContent(string id)
            {
                this.id = id;
            }

            public GiftCardToastContent(string id, string popupTime, string toastTimeStamp, string toastTitle, string toastDescription)
            {
                this.id = id;
                // Parses with en-US rules, which also read the yyyy-MM-dd HH:mm:ss form that
                // SaveGiftCardToastXML writes; a bad value throws and stops the load loop.
                this.popupTime = DateTime.Parse(popupTime, new System.Globalization.CultureInfo("en-US"));
                this.toastTimeStamp = toastTimeStamp;
                this.toastTitle = toastTitle;
                this.toastDescription = toastDescription;
            }

            public GiftCardToastContent(string id, DateTime popupTime, string toastTimeStamp, string toastTitle, string toastDescription)
            {
                this.id = id;
                this.popupTime = popupTime;
                this.toastTimeStamp = toastTimeStamp;
                this.toastTitle = toastTitle;
                this.toastDescription = toastDescription;
            }
        }

        /// <summary>
        /// Both lists are public and replaced with new ones on each load.
        /// </summary>
        public List<GiftCardToastContent> GiftCardToastSentList = new List<GiftCardToastContent>();
        public List<GiftCardToastContent> GiftCardToastUnSentList = new List<GiftCardToastContent>();

        public void LoadGiftCardToastXML(string path)
        {
            GiftCardToastSentList = new List<GiftCardToastContent>();
            GiftCardToastUnSentList = new List<GiftCardToastContent>();

            // Exceptions are swallowed: a missing file or Sent element leaves both lists empty,
            // and a bad Unsent entry stops parsing there, keeping the entries already added.
            try
            {
                var xml = XDocument.Load(path);
                if (xml == null)
                {
                    return;
                }

                // Parse Sent
                foreach (XElement id in xml.Root.Element("Sent").Elements("ID"))
                {
                    GiftCardToastSentList.Add(new GiftCardToastContent(id.Value));
                }

                // Parse Unsent
                foreach (XElement item in xml.Root.Element("Unsent").Elements("Notification"))
                {
                    GiftCardToastUnSentList.Add(new GiftCardToastContent(item.Element("ID").Value,
                                                                   item.Element("PopupTime").Value,
                                                                   item.Element("ToastTimeStamp").Value,
                                                                   item.Element("ToastTitle").Value,
                                                                   item.Element("ToastDescription").Value
                                                                  ));
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Builds a GiftcardToast root holding a Sent element of bare ID children and an Unsent
        /// element of Notification children, the layout LoadGiftCardToastXML reads.
        /// </summary>
        public void SaveGiftCardToastXML(string path)
        {
            XDocument xDocument = new XDocument();
            XElement xmlTreeRoot = new XElement("GiftcardToast");

            // Any error while building or saving is swallowed, so the caller gets no signal of a
            // failed save.
            try
            {
                xmlTreeRoot.Add(new XElement("Sent"));
                foreach (GiftCardToastContent item in GiftCardToastSentList)
                {
                    xmlTreeRoot.Element("Sent").Add(
                        new XElement("ID", item.id)
                    );
                }

                xmlTreeRoot.Add(new XElement("Unsent"));
                foreach (GiftCardToastContent item in GiftCardToastUnSentList)
                {
                    var notification = new XElement("Notification");
                    notification.Add(new XElement("ID", item.id));
                    // Fractions of a second are dropped, so a reloaded popupTime can be up to a
                    // second earlier than the one in memory.
                    notification.Add(new XElement("PopupTime", item.popupTime.ToString("yyyy-MM-dd HH:mm:ss", new System.Globalization.CultureInfo("en-US"))));
                    notification.Add(new XElement("ToastTimeStamp", item.toastTimeStamp));
                    notification.Add(new XElement("ToastTitle", item.toastTitle));
                    notification.Add(new XElement("ToastDescription", item.toastDescription));
                    xmlTreeRoot.Element("Unsent").Add(notification);
                }

                xDocument.Add(xmlTreeRoot);
                xDocument.Save(path);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Exact, case-sensitive id match over the waiting toasts; an empty list gives false.
        /// </summary>
        public bool ContainIdInUnSentList(string id)
        {
            if (GiftCardToastUnSentList.Any(item => item.id == id))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// The same exact match over sent ids; nothing here stops one id from sitting in both
        /// lists.
        /// </summary>
        public bool ContainIdInSentList(string id)
        {
            if (GiftCardToastSentList.Any(item => item.id == id))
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
