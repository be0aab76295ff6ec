/*
 * Holds one wish-list product's id, lowest and current price and a push-notification flag, each
 * mapped by XmlSerializer to an XML attribute of the given name.
 */
using System.Xml;
using System.Xml.Serialization;

namespace GarvaNor
{
    public class WishItem
    {
        [XmlAttribute("ProductID")]
        public string productID;

        [XmlAttribute("LowestPrice")]
        public double lowestPrice;

        [XmlAttribute("CurrentPrice")]
        public double currentPrice;

        [XmlAttribute("NeedPushNotification")]
        public bool needPushNotification;

        /// <summary>
        /// XmlSerializer needs this public parameterless constructor to create items before filling
        /// their attributes.
        /// </summary>
        public WishItem()
        {
        }

        /// <summary>
        /// Starts both prices at -1 and the notification flag off.
        /// </summary>
        public WishItem(string productID)
        {
            this.productID = productID;
            this.lowestPrice = -1;
            this.currentPrice = -1;
            this.needPushNotification = false;
        }

        public WishItem(string productID, double lowestPrice, double currentPrice, bool needPushNotification)
        {
            this.productID = productID;
            this.lowestPrice = lowestPrice;
            this.currentPrice = currentPrice;
            this.needPushNotification = needPushNotification;
        }
    }
}
