/*
 * Collects analytics events and posts them in batches. Update drains each reporter every frame,
 * then calls Send when no request is in flight, stats are waiting and nextSendTime has passed.
 * Send and its callbacks share queue, sending and nextSendTime, and both callbacks restart the
 * interval when the request ends.
 */
using System.Collections.Generic;
using Common.Utils;
using Newtonsoft.Json;
using UnityEngine;

namespace Common.Managers
{
    /// <summary>
    /// Analytics: stats are queued, reporters polled every frame, and the queue is sent to the
    /// "stats" server every few seconds as one POST. A batch that fails goes back to the front of
    /// the queue and is sent again with the next one.
    /// </summary>
    public class StatsManager : Manager
    {
        /// <summary>
        /// One event. serversideId names it for the server; its public fields are its values.
        /// </summary>
        public class Stat
        {
            public string serversideId;
        }

        private class PaymentStat : Stat
        {
            /// <summary>
            /// Newtonsoft serializes public fields under their own names, so this goes out as the
            /// JSON key product_id.
            /// </summary>
            public string product_id;

            public PaymentStat(string serversideId, string productId)
            {
                this.serversideId = serversideId;
                product_id = productId;
            }
        }

        /// <summary>
        /// Seconds on Time.realtimeSinceStartup, so Time.timeScale does not slow sending.
        /// </summary>
        public float sendInterval = 5f;

        private readonly List<Stat> queue = new List<Stat>();
        private readonly List<StatReporter> reporters = new List<StatReporter>();
        /// <summary>
        /// True while a POST is in flight; blocks a second batch until a callback clears it.
        /// </summary>
        private bool sending;
        private float nextSendTime;

        public override void Init()
        {
            nextSendTime = Time.realtimeSinceStartup + sendInterval;
        }

        public void EnqueueStat(Stat stat)
        {
            queue.Add(stat);
        }

        public void AddReporter(StatReporter reporter)
        {
            if (!reporters.Contains(reporter))
            {
                reporters.Add(reporter);
            }
        }

        public void PaymentInit(string productId)
        {
            EnqueueStat(new PaymentStat("paymentInit", productId));
        }

        public void PaymentSuccess(string productId)
        {
            EnqueueStat(new PaymentStat("paymentSuccess", productId));
        }

        public void RewardedAdShown()
        {
            EnqueueStat(new Stat { serversideId = "rewardedAdShown" });
        }

        void Update()
        {
            // Iterates a copy so a reporter added during polling does not break the loop; it is
            // polled from the next frame.
            foreach (var reporter in reporters.ToArray())
            {
                while (reporter.UpdateAndCheck())
                {
                    EnqueueStat(reporter.GetStat());
                }
            }

            // Example: a request ending at 12s with sendInterval 5 sets the next send to 17s.
            if (!sending && queue.Count > 0 && Time.realtimeSinceStartup >= nextSendTime)
            {
                Send();
            }
        }

        private void Send()
        {
            // Copying then clearing sends stats queued during the request in the next batch.
            var batch = new List<Stat>(queue);
            queue.Clear();
            sending = true;

            var connection = Get<ConnectionInfoManager>();
            SimpleRequestMaker.MakePost(connection.GetUrl("stats"), "Stats/AddStats", new Dictionary<string, object>
            {
                { "gamename", connection.gameName },
                { "playerId", PlayerId.GetId() },
                { "platform", FormFactory.GetPlatform() }
            }, JsonConvert.SerializeObject(batch), request =>
            {
                sending = false;
                nextSendTime = Time.realtimeSinceStartup + sendInterval;
            }, request =>
            {
                Debug.LogWarningFormat("Stats not sent ({0}); {1} kept for the next try", request.error, batch.Count);
                // Inserting at the front keeps the failed stats ahead of newer ones.
                queue.InsertRange(0, batch);
                sending = false;
                nextSendTime = Time.realtimeSinceStartup + sendInterval;
            });
        }
    }
}
