/*
 * Synchronises player progress with a remote data service. Each save method sends the current
 * value of one area (currencies, boosters, levels, minigame level, tutorial, events), keyed by
 * game name and player id. When the server answers 205, the response body is treated as a full
 * player record and applied locally. PlayerData deserialises that record, pushes each non-empty
 * field into its manager, then has the managers persist locally. Init resolves the service URL
 * and, on the first launch tracked in PlayerPrefs, pulls the full record; ClearData erases the
 * server record and all local prefs, then quits.
 */
using Common.Managers;
using Common.Utils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class PlayerDataManager : Manager
{
    public string url;
    /// <summary>
    /// Route prefix; each request goes to controllerUrl/action, e.g. "match/setcurrency".
    /// </summary>
    public string controllerUrl = "match";

    const string FIRST_INIT_KEY = "first_init";

    /// <summary>
    /// True while the stored flag is 0 or missing. The setter maps true to 1, so assigning true
    /// makes later reads return false.
    /// </summary>
    bool isFirstInit
    {
        get { return PlayerPrefs.GetInt(FIRST_INIT_KEY, 0) == 0; }
        set { PlayerPrefs.SetInt(FIRST_INIT_KEY, value ? 1 : 0); }
    }

    public override void Init()
    {
        url = Manager.Get<ConnectionInfoManager>().GetUrl("data");

        // Recovery is asynchronous; Init returns before the server data arrives.
        if (isFirstInit)
        {
            RecoverData();
        }
    }

    /// <summary>
    /// Returns the status from the STATUS response header, or 0 after logging when the headers or
    /// that key are missing, so 0 never matches the 205 checks.
    /// </summary>
    static int getResponseCode(WWW request)
    {
        if (request.responseHeaders == null)
        {
            Debug.LogError("no response headers.");
        }
        else if (!request.responseHeaders.ContainsKey("STATUS"))
        {
            Debug.LogError("response headers has no STATUS.");
        }
        else
        {
            return parseResponseCode(request.responseHeaders["STATUS"]);
        }

        return 0;
    }

    /// <summary>
    /// Takes the second space-separated token: "HTTP/1.1 205 Reset Content" gives 205. Fewer than
    /// three tokens, or a non-numeric code, logs and returns 0, because TryParse sets ret to 0 on
    /// failure.
    /// </summary>
    static int parseResponseCode(string statusLine)
    {
        int ret = 0;

        // e.g. "HTTP/1.1 200 OK"
        string[] components = statusLine.Split(' ');
        if (components.Length < 3)
        {
            Debug.LogError("invalid response status: " + statusLine);
        }
        else if (!int.TryParse(components[1], out ret))
        {
            Debug.LogError("invalid response code: " + components[1]);
        }

        return ret;
    }

    /// <summary>
    /// Fires six independent requests; they may complete in any order, and each can trigger its own
    /// recovery on a 205.
    /// </summary>
    public void DebugSaveAll()
    {
        SaveBoosters();
        SaveHC();
        SaveSC();
        SaveLevels();
        SaveMinigame();
        SaveTutorial();
    }

    public void ClearData()
    {
        SimpleRequestMaker.MakeRequest(url, string.Format("{0}/{1}", controllerUrl, "ClearPlayer"), new Dictionary<string, object>()
        {
            { "gamename", Manager.Get<ConnectionInfoManager>().gameName },
            { "playerId", PlayerId.GetDataId() }        
        }, (www) =>
        {
            // Runs only on success. Wiping prefs also resets first_init, so the next launch pulls
            // from the server again.
            PlayerPrefs.DeleteAll();
            PlayerPrefs.Save();
            Application.Quit();
        }, error =>
        {
            Debug.LogError(error);
        });
    }

    public void RecoverData()
    {
        // The setter stores 1 here, so Init will not call recovery on later launches, even if this
        // request fails.
        isFirstInit = true;
        AsyncGetFullData((playerData) =>
        {
            // A null result, e.g. from a body of "null", leaves local data untouched; on request
            // errors the callback is never called at all.
            if (playerData == null)
                return;

            playerData.SetPlayerData();
        });
    }

    void RecoverData(string rawData)
    {
        // Applies the record the same way as the public overload, but from a body already in hand
        // after a 205 save response.
        var playerData = JsonConvert.DeserializeObject<PlayerData>(rawData);
        if (playerData == null)
            return;

        playerData.SetPlayerData();
    }

    public void AsyncGetFullData(Action<PlayerData> onFinish)
    {
        SimpleRequestMaker.MakeRequest(url, string.Format("{0}/{1}", controllerUrl, "getfullplayerdata"), new Dictionary<string, object>()
        {
            { "gamename", Manager.Get<ConnectionInfoManager>().gameName },
            { "playerId", PlayerId.GetDataId() }
        }, (www) =>
        {
            var playerData = JsonConvert.DeserializeObject<PlayerData>(www.text);   
            onFinish(playerData);
        }, error =>
        {
            Debug.LogError(error);
        });
    }

    public void SaveCurrency()
    {
        // Sends both currencies in one call, unlike SaveHC and SaveSC, which use setcurrency with
        // a type field.
        SimpleRequestMaker.MakeRequest(url, string.Format("{0}/{1}", controllerUrl, "setfullcurrency"), new Dictionary<string, object>()
        {
            { "gamename", Manager.Get<ConnectionInfoManager>().gameName },
            { "playerId", PlayerId.GetDataId() },
            { "hc", Manager.Get<CurrencyManager>().hardCurrency.Value },
            { "sc", Manager.Get<CurrencyManager>().currency.Value },
        }, (www) =>
        {
            // A 205 response's body is parsed as a full PlayerData and overwrites local state.
            if (getResponseCode(www) == 205)
            {
                RecoverData(www.text);
            }
        }, error =>
        {
            Debug.LogError(error);
        });
    }

    public void SaveHC()
    {
        SimpleRequestMaker.MakeRequest(url, string.Format("{0}/{1}", controllerUrl, "setcurrency"), new Dictionary<string, object>()
        {
            { "gamename", Manager.Get<ConnectionInfoManager>().gameName },
            { "playerId", PlayerId.GetDataId() },
            { "value", Manager.Get<CurrencyManager>().hardCurrency.Value },
            { "type", "hc" },
        }, (www) =>
        {
            if (getResponseCode(www) == 205)
            {
                RecoverData(www.text);
            }
        }, error =>
        {
            Debug.LogError(error);
        });
    }

    public void SaveSC()
    {
        SimpleRequestMaker.MakeRequest(url, string.Format("{0}/{1}", controllerUrl, "setcurrency"), new Dictionary<string, object>()
        {
            { "gamename", Manager.Get<ConnectionInfoManager>().gameName },
            { "playerId", PlayerId.GetDataId() },
            { "value", Manager.Get<CurrencyManager>().currency.Value },
            { "type", "sc" },
        }, (www) =>
        {
            if (getResponseCode(www) == 205)
            {
                RecoverData(www.text);
            }
        }, error =>
        {
            Debug.LogError(error);
        });
    }

    public void SaveLevels()
    {
        SendSavePost("setLevelsPost", Manager.Get<LevelManager>().GetPlayerLevels());
    }

    public void SaveMinigame()
    {
        SendSaveRequest("setminigameprogress", Manager.Get<MinigameManager>().currentData.currentLevel);
    }

    public void SaveBoosters()
    {
        SendSavePost("setBoostersPost", Manager.Get<BoosterManager>().GetPlayerBoosterJson());
    }

    public void SaveTutorial()
    {
        SendSaveRequest("settutorialfinished", Manager.Get<TutorialManager>().IsFinished());
    }

    public void SaveEventsData(string eventsData)
    {
        SendSaveRequest("setevents", eventsData);
    }

    /// <summary>
    /// Sends value's ToString() as the POST body alongside the game and player ids. This path reads
    /// responseCode and the download handler's text directly rather than the STATUS header.
    /// </summary>
    private void SendSavePost(string request, object value)
    {
        SimpleRequestMaker.MakePost(url, string.Format("{0}/{1}", controllerUrl, request), new Dictionary<string, object>()
        {
            { "gamename", Manager.Get<ConnectionInfoManager>().gameName },
            { "playerId", PlayerId.GetDataId() },
        },
       value.ToString(),
        (www) =>
        {
            if (www.responseCode == 205)
            {
                RecoverData(www.downloadHandler.text);
            }
        }, (error) =>
        {
            Debug.LogErrorFormat("{0} {1}", request, error);
        });
    }

    /// <summary>
    /// Sends value as an ordinary request field named value; the request name goes into the error
    /// log to tell the calls apart.
    /// </summary>
    private void SendSaveRequest(string request, object value)
    {
        SimpleRequestMaker.MakeRequest(url, string.Format("{0}/{1}", controllerUrl, request), new Dictionary<string, object>()
        {
            { "gamename", Manager.Get<ConnectionInfoManager>().gameName },
            { "playerId", PlayerId.GetDataId() },
            { "value", value },
        }, (www) =>
        {
            if (getResponseCode(www) == 205)
            {
                RecoverData(www.text);
            }
        }, error =>
        {
            Debug.LogErrorFormat("{0} {1}", request, error);
        });
    }

    /// <summary>
    /// Server record in which every field arrives as a string and is parsed here, so empty or
    /// unparsable fields leave the matching local state as it was.
    /// </summary>
    public class PlayerData
    {
        public string sc;
        public string hc;
        public string boosters;
        public string levels;
        public string minigame_progress;
        public string tutorial;
        public string events;

        public void SetPlayerData()
        {
            // Currency is applied only when both sc and hc are non-empty. Each is then parsed on
            // its own, so sc "12" with hc "x" sets only soft currency.
            if (CheckCurrency())
            {
                int sc;
                if (int.TryParse(this.sc, out sc))
                {
                    Manager.Get<CurrencyManager>().currency.Value = sc;
                }

                int hc;
                if (int.TryParse(this.hc, out hc))
                {
                    Manager.Get<CurrencyManager>().hardCurrency.Value = hc;
                }
            }

            int minigameProgress;
            if (!string.IsNullOrEmpty(minigame_progress) &&
                int.TryParse(minigame_progress, out minigameProgress))
            {
                Manager.Get<MinigameManager>().currentData.currentLevel = minigameProgress;
            }

            if (!string.IsNullOrEmpty(boosters))
            {
                Manager.Get<BoosterManager>().ForceLoadPlayerBoosters(boosters);
            }

            if (!string.IsNullOrEmpty(levels))
            {
                Manager.Get<LevelManager>().LoadPlayerLevels(levels);
            }

            bool isTutorialFinished;
            if (!string.IsNullOrEmpty(tutorial) &&
                bool.TryParse(tutorial, out isTutorialFinished))
            {
                // Only a parsed true skips the tutorial; "false" leaves current progress
                // unchanged.
                if (isTutorialFinished)
                    Manager.Get<TutorialManager>().Skip();
            }

            // After applying, each manager persists its now-current state locally; currency is
            // saved only under the same both-present condition.
            if (CheckCurrency())
            {
                Manager.Get<CurrencyManager>().Save(false);
            }
            Manager.Get<MinigameManager>().Save();
            Manager.Get<BoosterManager>().Save(false);
            Manager.Get<TutorialManager>().Save();
            Manager.Get<LevelManager>().SaveLevels();
            // events is passed through even when it is null or empty.
            Manager.Get<EventManager>().InitEvents(events);
        }

        public bool CheckCurrency()
        {
            return !string.IsNullOrEmpty(sc) && !string.IsNullOrEmpty(hc);
        }
    }
}
