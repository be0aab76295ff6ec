using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using GarvaNor;
using Xunit;

namespace Tests
{
    public class MyListTests : IDisposable
    {
        /// <summary>
        /// Set only by StartCatalog; stays null when a test never starts the catalog.
        /// </summary>
        private Process catalog;
        /// <summary>
        /// Captured at construction so Dispose can undo any culture a test sets.
        /// </summary>
        private CultureInfo culture = CultureInfo.CurrentCulture;

        public MyListTests()
        {
            Common.Common.appdataPath = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            // each test starts as the app does, before its first MyList.Instance
            typeof(MyList).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        public void Dispose()
        {
            CultureInfo.CurrentCulture = culture;
            if (catalog != null)
            {
                catalog.Kill();
                catalog.Dispose();
            }
        }

        /// <summary>
        /// Reads MyList.xml back into the live instance, so asserts see what was saved, not only
        /// what stayed in memory.
        /// </summary>
        static MyList Reload()
        {
            MyList.Instance.LoadMyListXML().Wait();
            return MyList.Instance;
        }

        // Starts the display catalog stand-in on a free port, serving the products given,
        // and sends MyList's requests through it with the standard proxy setting.
        string StartCatalog(string products)
        {
            string productsPath = Path.Combine(Common.Common.appdataPath, "products.json");
            File.WriteAllText(productsPath, products);
            // Port 0 lets the system pick a free port, which is read and released for the catalog
            // to bind.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            catalog = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DisplayCatalog.exe") + "\" " + port + " \"" + productsPath + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            // Waits for the Listening line so no request goes out before the catalog listens;
            // later lines are the GET targets it prints.
            catalog.StandardOutput.ReadLine();
            // The variable stays set for the rest of the process, so later MyList requests also go
            // through this catalog.
            Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + port);
            return productsPath;
        }

        [Fact]
        public void WishListIsKeptInMyListXml()
        {
            MyList list = MyList.Instance;
            // Getting Instance alone must create MyList\MyList.xml under the app-data folder, with
            // an empty list.
            Assert.True(File.Exists(Path.Combine(Common.Common.appdataPath, "MyList", "MyList.xml")));
            Assert.Empty(list.applicationList);

            list.AddApplication("KEPT");
            list.AddApplication("REMOVED");
            list.RemoveApplication("REMOVED");
            // After reload KEPT is liked, REMOVED is not, and the new item starts with both prices
            // at -1 and no notification.
            list = Reload();

            Assert.Equal(MyListStatus.LIKE, list.Islike("KEPT"));
            Assert.Equal(MyListStatus.DISLIKE, list.Islike("REMOVED"));
            WishItem item = Assert.Single(list.applicationList);
            Assert.Equal(-1, item.lowestPrice);
            Assert.Equal(-1, item.currentPrice);
            Assert.False(item.needPushNotification);
        }

        [Fact]
        public void UpdatePriceKeepsLowestAndCurrentPrice()
        {
            // The market is taken from the default input language, so en-US pins it whatever the
            // machine has.
            Example.Program.SetDefaultInputLanguage("en-US");
            // the catalog's prices are read alike where the decimal separator is a comma
            CultureInfo.CurrentCulture = new CultureInfo("ru-RU");
            string products = StartCatalog("{\"APP\":{\"ListPrice\":4.5,\"MSRP\":6}}");
            MyList.Instance.AddApplication("APP");
            MyList.Instance.AddApplication("UNKNOWN");

            // From ListPrice 4.5 and MSRP 6 the first pass sets lowest to 4.5 and leaves current
            // at -1; UNKNOWN gets no Product and keeps -1.
            MyList.Instance.UpdatePrice().Wait();
            WishItem item = MyList.Instance.applicationList[0];
            Assert.Equal(4.5, item.lowestPrice);
            Assert.Equal(-1, item.currentPrice);
            Assert.False(item.needPushNotification);

            // With ListPrice 5 and MSRP 3 the current price is expected to be 3, below the kept
            // lowest 4.5, which stays 4.5 and flags a notification.
            File.WriteAllText(products, "{\"APP\":{\"ListPrice\":5,\"MSRP\":3}}");
            MyList.Instance.UpdatePrice().Wait();
            MyList list = Reload();

            Assert.NotNull(list.updateDate);
            // The WishItem held from before and the reloaded one must agree, so the update changes
            // items in place and saves them.
            foreach (WishItem saved in new[] { item, list.applicationList[0] })
            {
                Assert.Equal(4.5, saved.lowestPrice);
                Assert.Equal(3, saved.currentPrice);
                Assert.True(saved.needPushNotification);
            }
            Assert.Equal(-1, list.applicationList[1].lowestPrice);
            Assert.Equal(-1, list.applicationList[1].currentPrice);
        }

        [Fact]
        public void UpdatePriceUnderAnotherMarketResetsPrices()
        {
            Example.Program.SetDefaultInputLanguage("en-US");
            StartCatalog("{\"APP\":{\"ListPrice\":2,\"MSRP\":2}}");
            MyList.Instance.AddApplication("APP");
            MyList.Instance.UpdatePrice().Wait();
            // Two passes under en-US: the first sets lowest to 2, the second current to 2.
            MyList.Instance.UpdatePrice().Wait();
            Assert.Equal(2, MyList.Instance.applicationList[0].currentPrice);

            Example.Program.SetDefaultInputLanguage("ja-JP");
            // Switching to ja-JP makes this pass ask for market JP and language ja; current goes
            // back to -1 while lowest stays 2.
            MyList.Instance.UpdatePrice().Wait();

            Assert.Equal("ja-JP", MyList.Instance.market);
            Assert.Equal(2, MyList.Instance.applicationList[0].lowestPrice);
            Assert.Equal(-1, MyList.Instance.applicationList[0].currentPrice);
            // The catalog prints one GET line per request: two en-US passes, then the ja-JP one;
            // the second line is skipped.
            Assert.Contains("market=US&languages=en", catalog.StandardOutput.ReadLine());
            catalog.StandardOutput.ReadLine();
            Assert.Contains("/v7.0/products/APP?market=JP&languages=ja", catalog.StandardOutput.ReadLine());
        }
    }
}
