// Example of the app's calls into GarvaNor and LogMgr: gift cards, gift-card toasts, and the wish
// list with its price watch against the display catalog (or its stand-in, through http_proxy).
// Usage: mono Example.exe [GiftCard.xml] [GiftCardToast.xml]
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using GarvaNor;
using LogMgr;

namespace Example
{
    public class Program
    {
        static void Main(string[] args)
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            string giftCardPath = args.Length > 0 ? args[0] : Path.Combine(folder, "GiftCard.xml");
            string toastPath = args.Length > 1 ? args[1] : Path.Combine(folder, "GiftCardToast.xml");
            // This must run before UpdatePrice, which reads the market from the default input
            // language.
            SetDefaultInputLanguage(CultureInfo.CurrentCulture.Name);
            // The first use of Common creates the data folder.
            Common.Common._Log.WriteLog(LogLevel.ENUM_Info, "[Example] Start.");

            GiftCard._Instance.LoadGiftCardXML(giftCardPath);
            GiftCard.GiftCardContent card = null;
            // Walks the ring once and ends on the last card, so Previous then gives the card
            // before it. With 3 cards the indexes are 0, 1, 2, then 1. This needs at least one
            // current card.
            for (int i = 0; i < GiftCard._Instance.GetGiftCardCount(); i++)
            {
                card = GiftCard._Instance.Next();
                Console.WriteLine("Next gift card: " + card.id + " " + card.title);
            }
            card = GiftCard._Instance.Previous();
            Console.WriteLine("Previous gift card: " + card.id + " " + card.title);

            // This is a round trip: the id saved here should read back as sent.
            GiftCardToast._Instance.GiftCardToastSentList.Add(new GiftCardToast.GiftCardToastContent(card.id));
            GiftCardToast._Instance.SaveGiftCardToastXML(toastPath);
            GiftCardToast._Instance.LoadGiftCardToastXML(toastPath);
            Console.WriteLine("Toast " + card.id + " sent: " + GiftCardToast._Instance.ContainIdInSentList(card.id));

            foreach (string productID in new string[] { "9WZDNCRFJ3TJ", "9NBLGGH4NNS1" })
            {
                // AddApplication doesn't check for duplicates, so the check is made here first.
                if (MyList.Instance.Islike(productID) == MyListStatus.DISLIKE)
                {
                    MyList.Instance.AddApplication(productID);
                }
            }
            // Each run moves every item's price state one step, so repeated runs fill lowest first
            // and then current.
            MyList.Instance.UpdatePrice().Wait();
            foreach (WishItem item in MyList.Instance.applicationList)
            {
                Console.WriteLine(item.productID + ": lowest " + item.lowestPrice + ", current " + item.currentPrice + ", notify " + item.needPushNotification);
            }
            // Keeps only the first product listed for the next run.
            MyList.Instance.RemoveApplication("9NBLGGH4NNS1");
            Common.Common._Log.WriteLog(LogLevel.ENUM_Info, "[Example] End.");
        }

        // Mono's InputLanguage always reports the invariant culture as the default input language,
        // where Windows reports the user's, which MyList reads as the market: give it that language.
        // Windows has no such field and is left as it is.
        public static void SetDefaultInputLanguage(string cultureName)
        {
            FieldInfo culture = typeof(InputLanguage).GetField("culture", BindingFlags.NonPublic | BindingFlags.Instance);
            if (culture != null)
            {
                culture.SetValue(InputLanguage.DefaultInputLanguage, new CultureInfo(cultureName));
            }
        }
    }
}
