/*
 * Records a real-money purchase as a "purchase" event, cutting its text fields to fixed lengths at
 * construction and writing all nine values into the event table when its data is gathered.
 */
using System.Collections;

namespace SoltaVex.Services.Mentor
{
    /// <summary>
    /// A real-money purchase: its price and currency, the store's transaction, and what was bought.
    /// </summary>
    public class PurchaseEvent : MentorEvent
    {
        /// <summary>
        /// The cap for text fields; the transaction id gets twice this, 128 characters. A null or
        /// empty value becomes an empty string.
        /// </summary>
        private const int FIELD_SIZE = 64;

        private string _currencyCode;
        private float _price;
        private string _transactionId;
        private string _source;
        private string _subsource;
        private string _productId;
        private int _itemAmount;
        private int _itemCount;
        private string _itemName;

        public PurchaseEvent(string currencyCode, float price, string transactionId, string source, string subsource,
                             string productId, int itemAmount, int itemCount, string itemName)
            : base("purchase")
        {
            _currencyCode = FormatString(currencyCode, FIELD_SIZE);
            // The price and the two item numbers are stored as given, with no formatting.
            _price = price;
            _transactionId = FormatString(transactionId, FIELD_SIZE * 2);
            _source = FormatString(source, FIELD_SIZE);
            _subsource = FormatString(subsource, FIELD_SIZE);
            _productId = FormatString(productId, FIELD_SIZE);
            _itemAmount = itemAmount;
            _itemCount = itemCount;
            _itemName = FormatString(itemName, FIELD_SIZE);
        }

        public override void AddEventData(Hashtable data)
        {
            // The base fills "event" and any currency lists first, so the keys below land in the
            // same table.
            base.AddEventData(data);

            data["currencyCode"] = _currencyCode;
            data["price"] = _price;
            data["transactionId"] = _transactionId;
            data["source"] = _source;
            data["subsource"] = _subsource;
            data["productId"] = _productId;
            data["itemAmount"] = _itemAmount;
            data["itemCount"] = _itemCount;
            data["itemName"] = _itemName;
        }
    }
}
