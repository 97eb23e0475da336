using Common.Offerpacks;
using Common.Utils;
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;

namespace Offerpacks
{
    /// <summary>
    /// Class that contains data about current offerpacks, runtime object that saved
    /// activeOfferpacks - the current offerpacks player has. These offerpacks dont disapear
    /// boughtOfferpacks - the offerpacks player has already bought. This one reset after every active offerpack has changed. Never reset after it has been created until buying starts
    /// endedOfferpacks - offepacks player has alredy ended. The timer is ended and its time to generate activeOfferpacks
    /// currrentOfferPack - current showed offerpacks that has not ended. Can have the timer
    /// activePackShowedCounter - Special counter to track how many pack for player has been showed. This used if there is cooldown for the pack
    /// offerpacksEnds - Last time player closed the offerpacks. Needed to track the start time for it
    /// </summary>
    public class OfferpacksRuntime
    {
        /// <summary>
        /// PlayerPrefs key under which this whole object is stored as JSON.
        /// </summary>
        public const string OFFERPACK_DATA_KEY = "offerpacks_data";
        public List<string> activeOfferpacks;
        public List<string> boughtOfferpacks;
        public List<string> endedOfferpacks;
        public HashSet<string> endedGenericks;
        public string currrentOfferPack;
        public string eventOfferpack;
        public string lastOfferpackShown;
        public double cooldownEnd;
        public double lastGenericReset;
        public Dictionary<string, OfferpackRuntime> offerpacksEnds;
        public int activePackShowedCounter;
        /// <summary>
        /// Parameterless constructor used by JSON deserialization; its lists stay null unless
        /// CreateClear or the stored data fill them.
        /// </summary>
        public OfferpacksRuntime()
        {

        }

        /// <summary>
        /// Fresh state with empty collections, with the generic reset timer starting now.
        /// </summary>
        public static OfferpacksRuntime CreateClear()
        {
            return new OfferpacksRuntime
            {
                activeOfferpacks = new List<string>(),
                boughtOfferpacks = new List<string>(),
                endedOfferpacks = new List<string>(),
                endedGenericks = new HashSet<string>(),
                offerpacksEnds = new Dictionary<string, OfferpackRuntime>(),
                lastGenericReset = Misc.GetTimeStampDouble(),
            };
        }

        /// <summary>
        /// Generic packs are also marked as ended so that TryToResetGenerics can free them later.
        /// This method does not save.
        /// </summary>
        public void AtBuy(string uiq, bool isGeneric)
        {
            boughtOfferpacks.Add(uiq);
            if (isGeneric)
            {
                endedGenericks.Add(uiq);
            }
        }

        /// <summary>
        /// A different pack restarts the show counter and its cooldown; showing the same pack again
        /// only increases the counter.
        /// </summary>
        public void AtShow(Offerpack shownOfferpack)
        {
            if (lastOfferpackShown != shownOfferpack.uiq)
            {
                activePackShowedCounter = 0;
                lastOfferpackShown = shownOfferpack.uiq;
                // The cooldown is counted from this first show, e.g. a cooldown of 3600 shown at
                // time T ends at T + 3600.
                cooldownEnd = shownOfferpack.cooldown + Misc.GetTimeStampDouble();
                Debug.LogError($"{shownOfferpack.cooldown} {Misc.UnixTimeStampToDateTimeDouble(cooldownEnd)}");
            }
            activePackShowedCounter++;
            Save();
        }

        public void Save()
        {
            PlayerPrefs.SetString(OFFERPACK_DATA_KEY, JsonConvert.SerializeObject(this));
        }

        /// <summary>
        /// With no stored data, clear state is returned; it is only written once Save is called.
        /// </summary>
        public static OfferpacksRuntime Load()
        {
            string loadedString = PlayerPrefs.GetString(OFFERPACK_DATA_KEY, "");

            if (string.IsNullOrEmpty(loadedString))
            {
                return CreateClear();
            }
            else
            {
                return JsonConvert.DeserializeObject<OfferpacksRuntime>(loadedString);
            }
        }

        /// <summary>
        /// After timeToReset seconds have passed since the last reset, the end records of ended
        /// generic packs are dropped so they can be offered again.
        /// </summary>
        public void TryToResetGenerics(int timeToReset)
        {
            if (timeToReset + lastGenericReset < Misc.GetTimeStampDouble())
            {
                lastGenericReset = Misc.GetTimeStampDouble();
                foreach (string s in endedGenericks)
                {
                    offerpacksEnds.Remove(s);
                }
                endedGenericks = new HashSet<string>();
                Save();
            }
        }
    }
}
