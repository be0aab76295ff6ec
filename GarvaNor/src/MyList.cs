/*
 * Keeps a wish list of product IDs with their tracked prices, stored as XML in a MyList folder
 * under the app data path and exposed through one lazily created shared instance. The Instance
 * getter loads the XML on first use, and if loading fails it writes an empty list instead. Add and
 * remove calls save right away. UpdatePrice queries a product catalog for each item, using a
 * market and language derived from the default input language. It then moves each item's lowest
 * and current prices forward and sets a notification flag before saving.
 */
#pragma warning disable 0414
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Windows.Storage;
using Windows.Storage.Streams;
using System.Xml.Serialization;
using System.Threading.Tasks;
using Common;
using LogMgr;
using Windows.Data.Json;
using System.Net.Http;
using System.IO;

namespace GarvaNor
{
    /// <summary>
    /// Serialized as a MyList root with one App element per item and UpdateDate and Market as
    /// attributes.
    /// </summary>
    [XmlRoot("MyList")]
    public class MyList
    {
        /// <summary>
        /// Null after plain construction until LoadMyListXML assigns it or deserialization fills
        /// it.
        /// </summary>
        [XmlElement("App")]
        public List<WishItem> applicationList { get; set; }
        [XmlAttribute("UpdateDate")]
        public string updateDate;

        [XmlAttribute("Market")]
        public string market;

        /// <summary>
        /// File name inside the MyList folder, shared by load and save.
        /// </summary>
        private const string MyXMLFILE = "MyList.xml";
        private static MyList _instance;
        public static MyList Instance
        {
            get
            {
                // The first access creates the instance and blocks on the async load through
                // Task.Run(...).Wait(), so callers get a ready list.
                if (_instance == null)
                {
                    try
                    {
                        _instance = new MyList();
                        Task.Run(async () =>
                        {
                            await _instance.LoadMyListXML();
                        }).Wait();
                    }
                    catch
                    {
                        // Load failures surface here wrapped by Wait. LoadMyListXML has already
                        // given the new instance an empty list, so this save writes an empty file.
                        Task.Run(async () =>
                        {
                            await _instance.SaveMyListXML();
                        }).Wait();
                    }
                }
                return _instance;
            }
        }
        public MyList()
        {
        }



        /// <summary>
        /// Stored prices only make sense for the market they were fetched in. A market change
        /// resets every item to the -1 unset state so UpdatePrice starts its tracking again.
        /// </summary>
        private void CheckMarketChange()
        {
            if (market != GetMarket())
            {
                foreach (WishItem item in applicationList)
                {
                    item.lowestPrice = -1;
                    item.currentPrice = -1;
                    item.needPushNotification = false;
                }
            }

            // Writes to the shared instance, not to this, so it only records the market correctly
            // when called on Instance.
            _instance.market = GetMarket();
        }


        public async Task LoadMyListXML()
        {
            try
            {
                // Set before any file access so the fallback path in Instance still has a non-null
                // list if the file is missing.
                applicationList = new List<WishItem>();
                StorageFolder myListFolder = await StorageFolder.GetFolderFromPathAsync(Common.Common.appdataPath + @"\MyList");
                StorageFile XMLFile = await myListFolder.GetFileAsync(MyXMLFILE);
                IRandomAccessStream accessStream = await XMLFile.OpenAsync(FileAccessMode.ReadWrite);
                Stream inStream = accessStream.GetInputStreamAt(0).AsStreamForRead();
                XmlSerializer serializer = new XmlSerializer(typeof(MyList));
                // Deserialization builds a separate object and replaces _instance with it. The
                // object this method runs on keeps only the empty list.
                _instance = (MyList)serializer.Deserialize(inStream);
                accessStream.Dispose();
                inStream.Dispose();
            }
            catch(Exception ex)
            {
                Common.Common._Log.WriteLog(LogLevel.ENUM_Info, "[WishItem] LoadMyListXML() ex : " + ex);
                // Rethrown so the Instance getter can fall back to saving.
                throw ex;
            }
        }

        public async Task SaveMyListXML()
        {
            try
            {
                // MyListFolder creates the folder if needed, and ReplaceExisting overwrites any
                // earlier file.
                var rootFolder = await MyListFolder();
                StorageFile sampleFile = await rootFolder.CreateFileAsync(MyXMLFILE, CreationCollisionOption.ReplaceExisting);
                IRandomAccessStream accessStream = await sampleFile.OpenAsync(FileAccessMode.ReadWrite);
                IOutputStream outStream = accessStream.GetOutputStreamAt(0);
                XmlSerializer serializer = new XmlSerializer(typeof(MyList));
                serializer.Serialize(outStream.AsStreamForWrite(), this);
                accessStream.Dispose();
                await outStream.FlushAsync();
                outStream.Dispose();
                outStream = null;
            }
            catch(Exception ex)
            {
                // Save errors are only logged, so callers such as AddApplication carry on without
                // knowing the write failed.
                Common.Common._Log.WriteLog(LogLevel.ENUM_Info, "[WishItem] SaveMyListXML() ex : " + ex);
            }
        }

        /// <summary>
        /// Does not check for duplicates, so adding the same ID twice stores two entries.
        /// </summary>
        public void AddApplication(string productID)
        {
            applicationList.Add(new WishItem(productID));

            Task.Run(async () =>
                {
                    await this.SaveMyListXML();
                }).Wait();
        }

        public void RemoveApplication(string productID)
        {
            // Removes every entry with this ID, including any duplicates.
            applicationList.RemoveAll(x => x.productID == productID);

            Task.Run(async () =>
                {
                    await this.SaveMyListXML();
                }).Wait();
        }

        public MyListStatus Islike(String productID)
        {

            // LIKE means at least one stored entry has a matching product ID.
            if (applicationList.Find((x) => { return x.productID == productID; }) != null)
            {
                return MyListStatus.LIKE;
            }
            else
            {
                return MyListStatus.DISLIKE;
            }
        }

        /// <summary>
        /// Returns the raw JSON body as a UTF-8 string, or null on any failure, because every
        /// exception is swallowed.
        /// </summary>
        public static async Task<String> GetMicrosoftProductsData(string productID, string market, string language)
        {
            HttpClient httpClient = new HttpClient(new HttpClientHandler());
            string HOST_NAME = "displaycatalog.md.mp.microsoft.com";

            httpClient.BaseAddress = new Uri(string.Format("http://{0}/", HOST_NAME));
            httpClient.MaxResponseContentBufferSize = 100000;
            try
            {
                string url = string.Format("v7.0/products/{0}?market={1}&languages={2}&fieldsTemplate=StoreSDK&MS-CV=UniqueIdenitifierForRequestingParty0",
                    productID, market, language);
                var request = new HttpRequestMessage(HttpMethod.Get, url);
                httpClient.Timeout = new TimeSpan(0, 0, 30);
                // ResponseHeadersRead returns once headers arrive, and the body is then pulled
                // from the stream below.
                var response = await httpClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead);
                try
                {
                    byte[] responseBuffer = new byte[100000];
                    var responseStream = await response.Content.ReadAsStreamAsync();
                    int bytesRead;
                    List<byte> FinalBuffer = new List<byte>();
                    // Copies each chunk of up to 100000 bytes into one growing list until a read
                    // returns 0, which marks the end of the body.
                    while ((bytesRead = await responseStream.ReadAsync(responseBuffer, 0, responseBuffer.Length)) != 0)
                    {
                        for (int i = 0; i < bytesRead; i++)
                        {
                            FinalBuffer.Add(responseBuffer[i]);
                        }
                    }
                    return Encoding.UTF8.GetString(FinalBuffer.ToArray());
                }
                catch (Exception)
                {
                }
            }
            catch (HttpRequestException)
            {
            }
            catch (Exception)
            {
            }
            return null;
        }



        /// <summary>
        /// Runs CheckMarketChange first so that prices from an earlier market are cleared before
        /// new ones are compared.
        /// </summary>
        public async Task UpdatePrice()
        {
            // 마켓 정보 체크
            Common.Common._Log.WriteLog(LogLevel.ENUM_Info, "[MyListStatus] UpdatePrice() Start");
            Common.Common._Log.WriteLog(LogLevel.ENUM_Info, "[MyListStatus] UpdatePrice() Market : " + _instance.market);
            CheckMarketChange();
            Common.Common._Log.WriteLog(LogLevel.ENUM_Info, "[MyListStatus] UpdatePrice() Market : " + _instance.market);

            JsonObject jobj;
            foreach (WishItem item in applicationList)
            {
                try
                {
                    // For a market such as "ko-KR", characters 3 to 4 give "KR" for the market and
                    // characters 0 to 1 give "ko" for the language. A two-letter name throws here,
                    // and that error is caught per item.
                    string result = await GetMicrosoftProductsData(item.productID, GetMarket().Substring(3, 2), GetMarket().Substring(0, 2));
                    // A null result from a failed request throws here. The catch logs it and moves
                    // on to the next item.
                    jobj = JsonValue.Parse(result).GetObject();
                    if (jobj.ContainsKey("Product"))
                    {

                        string listPrice = jobj.GetNamedObject("Product").GetNamedArray("DisplaySkuAvailabilities").GetObjectAt(0).GetNamedArray("Availabilities").GetObjectAt(0).GetNamedObject("OrderManagementData").GetNamedObject("Price").GetNamedValue("ListPrice").ToString();
                        string msrp = jobj.GetNamedObject("Product").GetNamedArray("DisplaySkuAvailabilities").GetObjectAt(0).GetNamedArray("Availabilities").GetObjectAt(0).GetNamedObject("OrderManagementData").GetNamedObject("Price").GetNamedValue("MSRP").ToString();
                        // The tracked price is the smaller of ListPrice and MSRP, both parsed with
                        // the invariant culture.
                        double price = (double.Parse(listPrice, System.Globalization.CultureInfo.InvariantCulture) < double.Parse(msrp, System.Globalization.CultureInfo.InvariantCulture)) ? double.Parse(listPrice, System.Globalization.CultureInfo.InvariantCulture) : double.Parse(msrp, System.Globalization.CultureInfo.InvariantCulture);

                        // Prices move in stages. The first fetch fills lowestPrice, the second
                        // fills currentPrice, and later fetches move the old current price into
                        // lowest if it is lower before storing the new one.
                        if (item.lowestPrice == -1)
                        {
                            item.lowestPrice = price;
                        }
                        else
                        {
                            if (item.currentPrice == -1)
                            {
                                item.currentPrice = price;
                            }
                            else
                            {
                                if (item.lowestPrice > item.currentPrice)
                                {
                                    item.lowestPrice = item.currentPrice;
                                }
                                item.currentPrice = price;
                            }
                        }
                        // Example: lowest 10, current -1, fetch 8 gives current 8 and a
                        // notification. Fetching 8 again moves lowest to 8, so the flag clears.
                        if (item.lowestPrice > item.currentPrice &&
                            item.currentPrice != -1)
                        {
                            item.needPushNotification = true;
                        }
                        else
                        {
                            item.needPushNotification = false;
                        }

                    }
                }
                catch (Exception ex)
                {
                    Common.Common._Log.WriteLog(LogLevel.ENUM_Error, "UpdatePrice() ex : " + ex.Message);
                }
            }

            // Formatted with the en-US culture so the stored date text does not depend on the
            // user's locale.
            updateDate = DateTime.Now.ToString(new System.Globalization.CultureInfo("en-US"));
            await this.SaveMyListXML();
        }

        /// <summary>
        /// Returns a culture name such as "ja-JP", taken from the default input language. It falls
        /// back to "en-US" if reading that throws.
        /// </summary>
        private static string GetMarket()
        {
            try
            {
                string[] Markets = new string[] { "ba-RU", "bg-BG", "cs-CZ", "da-DK", "el-GR", "fi-FI", "hr-HR",
                                                "hu-HU", "ja-JP", "ko-KR", "lv-LV", "nb-NO", "pl-PL", "ru-RU",
                                                "ro-RO", "sk-SK", "sl-SI", "th-TH", "tr-TR"};
                string cultureName = System.Windows.Forms.InputLanguage.DefaultInputLanguage.Culture.Name;
                // Neutral Norwegian codes all map to "nb-NO".
                if (cultureName.ToLower().Equals("nb") || cultureName.ToLower().Equals("no") || cultureName.ToLower().Equals("nn"))
                {
                    cultureName = "nb-NO";
                }
                else if (cultureName.Length == 2)
                {
                    // A bare two-letter code takes the first table entry containing it, for
                    // example "ja" becomes "ja-JP". Codes not in the table stay two letters long.
                    foreach (string candidate in Markets)
                    {
                        if (candidate.Contains(cultureName))
                        {
                            cultureName = candidate;
                            break;
                        }
                    }
                }
                return cultureName;
            }
            catch
            {
                return "en-US";
            }
        }


        /// <summary>
        /// Opens the MyList subfolder, creating it if it does not exist yet.
        /// </summary>
        public static async Task<StorageFolder> MyListFolder()
        {
            StorageFolder appdata = await StorageFolder.GetFolderFromPathAsync(Common.Common.appdataPath);
            StorageFolder myListfolder = await appdata.CreateFolderAsync("MyList", CreationCollisionOption.OpenIfExists);
            return myListfolder;
        }
    }
}
