// Stand-in for the game server's purchase service (game/...): registerPayment records a payment the
// player is about to make and answers its id, which the game hands the store as the purchase payload;
// a receipt claim is accepted only when the receipt names a payment registered here, by the same
// player, for the same product, not yet claimed. There is no real store, so the server holds no store
// key to check a store signature with: a receipt it cannot tie to its own registration is refused.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public class Payment
    {
        public string id;
        public string provider;
        public string playerId;
        public string productId;
        public string price;
        public string currency;
        public string source;
        public bool claimed;
        public string orderId;

        public Payment Copy()
        {
            return (Payment)MemberwiseClone();
        }
    }

    internal class Iap
    {
        private readonly Dictionary<string, Payment> payments = new Dictionary<string, Payment>();

        public List<Payment> Get(string playerId)
        {
            return payments.Values.Where(p => p.playerId == playerId).Select(p => p.Copy()).ToList();
        }

        /// <summary>
        /// POST (form) game/registerPayment: provider (google|apple), playerId, productId, price,
        /// currency, gamename, source → the payment id as plain text.
        /// POST (form) game/claimGoogleReceipt: signedData (the purchase JSON), signature, deviceId,
        /// gamename → {"success":bool,"error_msg":string}.
        /// POST (form) game/claimAppleReceipt: playerId, productId, payload (base64 purchase JSON),
        /// currency, gamename, deviceId → the same.
        /// </summary>
        public Reply Handle(string action, Request request)
        {
            switch (action)
            {
                case "registerpayment":
                    return Register(request);
                case "claimgooglereceipt":
                    var missing = Reply.Missing(request, "signedData", "deviceId", "gamename");
                    if (missing != null) return missing;
                    return Claim("google", request.Arg("signedData"), request.Arg("deviceId"), null);
                case "claimapplereceipt":
                    missing = Reply.Missing(request, "playerId", "productId", "payload", "gamename");
                    if (missing != null) return missing;
                    string purchase;
                    try
                    {
                        purchase = Encoding.UTF8.GetString(Convert.FromBase64String(request.Arg("payload")));
                    }
                    catch (FormatException)
                    {
                        return Refuse("receipt cannot be verified");
                    }
                    return Claim("apple", purchase, request.Arg("playerId"), request.Arg("productId"));
            }
            return Reply.Error(404, "no purchase action " + action);
        }

        private Reply Register(Request request)
        {
            var missing = Reply.Missing(request, "provider", "playerId", "productId", "gamename");
            if (missing != null) return missing;
            if (request.Arg("provider") != "google" && request.Arg("provider") != "apple")
                return Reply.Error(400, "provider must be google or apple");
            var payment = new Payment
            {
                id = Guid.NewGuid().ToString("N"),
                provider = request.Arg("provider"),
                playerId = request.Arg("playerId"),
                productId = request.Arg("productId"),
                price = request.Arg("price") ?? "",
                currency = request.Arg("currency") ?? "",
                source = request.Arg("source") ?? ""
            };
            payments[payment.id] = payment;
            return Reply.Text(payment.id);
        }

        /// <summary>
        /// purchase is the store's purchase JSON (orderId, productId, purchaseState, developerPayload).
        /// </summary>
        private Reply Claim(string provider, string purchase, string playerId, string productId)
        {
            JObject data;
            try
            {
                data = JObject.Parse(purchase);
            }
            catch (JsonException)
            {
                return Refuse("receipt cannot be verified");
            }

            Payment payment;
            string payload = (string)data["developerPayload"] ?? "";
            if (!payments.TryGetValue(payload, out payment) || payment.provider != provider)
                return Refuse("receipt cannot be verified: no payment registered for it");
            if (payment.playerId != playerId)
                return Refuse("payment registered by another player");
            if ((string)data["productId"] != payment.productId || (productId != null && productId != payment.productId))
                return Refuse("receipt is for another product");
            if ((int?)data["purchaseState"] != 0)
                return Refuse("purchase not completed");
            string orderId = (string)data["orderId"] ?? "";
            if (payment.claimed || payments.Values.Any(p => p.claimed && p.orderId == orderId && orderId != ""))
                return Refuse("receipt already claimed");

            payment.claimed = true;
            payment.orderId = orderId;
            return Reply.Json(new Dictionary<string, object> { { "success", true }, { "error_msg", "" } });
        }

        private static Reply Refuse(string why)
        {
            return Reply.Json(new Dictionary<string, object> { { "success", false }, { "error_msg", why } });
        }
    }
}
