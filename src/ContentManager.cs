/*
 * Builds popup content and runs the popup flows that use it. Init maps each ContentType value, by
 * position, to a resource path from contentItems and preloads every prefab; sprites load lazily
 * and are cached by name. Each Get…Content call instantiates a new copy of a cached prefab and
 * initialises its component, and the caller owns that copy. The Show… methods push GenericPopup or
 * dedicated states, choosing between an ad path and a diamond-priced path from currency model
 * flags. When diamonds run short they chain into the no-diamonds popup and the shop, retrying the
 * purchase when the shop closes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Common.Managers;
using Common.Managers.States;
using UniRx;

/// <summary>
/// The declaration order matters: entry i of contentItems becomes the path for the value numbered
/// i, so reordering either list shifts every path.
/// </summary>
public enum ContentType
{
    BuyBooster,
    Goal,
    Image,
    Text,
    DontGiveUp,
    NoDiamonds,
    NoInternet,
    OutOfMoves,
    OutOfEnergy,
    ExitLevel,
    WinCoins,
    WinCurrency,
    Retry,
    NoConnection
}

public class ContentManager : Manager
{

    /// <summary>
    /// Emits true each time the connection-error popup is shown; noInternetEvent exposes the same
    /// stream read-only.
    /// </summary>
    public Subject<bool> noInternet = new Subject<bool>();
    public IObservable<bool> noInternetEvent => noInternet.AsObservable();

    public List<string> contentItems;

    public Dictionary<ContentType, string> contentTypes;
    private Dictionary<ContentType, GameObject> loadedContent;

    public string pathToSprites;
    private Dictionary<string, Sprite> nameToSprite;

    public GameObject popupHeader;

    public void RiseNoInternetEvent()
    {
        noInternet.OnNext(true);
    }

    public override void Init()
    {
        loadedContent = new Dictionary<ContentType, GameObject>();
        contentTypes = new Dictionary<ContentType, string>();
        // contentItems needs an entry for every enum value, or PreloadContent's dictionary lookup
        // throws KeyNotFoundException for the missing type.
        for (int i = 0; i < contentItems.Count; i++)
        {
            contentTypes[(ContentType)i] = contentItems[i];
        }

        PreloadContent();
        // Creates the sprite cache, so GetContentSprite works only after Init.
        PrepareSprites();
    }

    private void PrepareSprites()
    {
        nameToSprite = new Dictionary<string, Sprite>();
    }

    public Sprite GetContentSprite(string name)
    {
        return LoadSprite(name);
    }

    private Sprite LoadSprite(string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            return null;
        }
        // A cached null, such as a failed load, is retried on every call. Example: pathToSprites
        // "Icons" with name "star" loads "Icons/star".
        if (!nameToSprite.ContainsKey(name) || nameToSprite[name] == null)
        {
            var loadedSprite = Resources.Load<Sprite>(string.Format("{0}/{1}", pathToSprites, name));
            nameToSprite[name] = loadedSprite;
        }
        return nameToSprite[name];
    }

    public GameObject LoadContent(ContentType type)
    {
        if (!loadedContent.ContainsKey(type))
        {
            // Unlike sprites, a null load result is cached here and never retried.
            loadedContent[type] = Resources.Load<GameObject>(contentTypes[type]);
        }
        return loadedContent[type];
    }

    private void PreloadContent()
    {
        // Runs LoadContent for every enum value, so all prefabs are in memory after Init.
        foreach (var i in Enum.GetValues(typeof(ContentType)))
        {
            LoadContent((ContentType)i);
        }
    }

    public GameObject GetBuyBoosterContent(IBooster booster)
    {
        var go = UnityEngine.Object.Instantiate(LoadContent(ContentType.BuyBooster));
        go.GetComponent<BuyBoosterContent>().Init(booster);
        return go;
    }

    public GameObject GetGoalsContent(LevelDesign design, int timesBought = 0)
    {
        var go = UnityEngine.Object.Instantiate(LoadContent(ContentType.Goal));
        // The Goal prefab serves both goals and failure; GetFailContent below passes false for
        // both flags where this passes true.
        go.GetComponent<GoalContent>().Init(true, true, design, timesBought);
        return go;
    }

    public GameObject GetFailContent(LevelDesign design, int timesBought = 0) {
        var go = UnityEngine.Object.Instantiate(LoadContent(ContentType.Goal));
        go.GetComponent<GoalContent>().Init(false, false, design, timesBought);
        return go;
    }

    public GameObject GetImageContent(Sprite sprite)
    {
        var go = UnityEngine.Object.Instantiate(LoadContent(ContentType.Image));
        go.GetComponent<ImageContent>().Init(sprite);
        return go;
    }

    public GameObject GetTextContent(string text)
    {
        var go = UnityEngine.Object.Instantiate(LoadContent(ContentType.Text));
        go.GetComponent<TextContent>().Init(text);
        return go;
    }

    public GameObject GetOutOffMovesContent(bool showAddMoves, LevelDesign design, int timesBought)
    {
        var go = UnityEngine.Object.Instantiate(LoadContent(ContentType.OutOfMoves));
        // Reuses the GoalContent component on the OutOfMoves prefab, with the caller choosing
        // whether the add-moves option shows.
        go.GetComponent<GoalContent>().Init(false, showAddMoves, design, timesBought);
        return go;
    }

    public GameObject GetOutOfEnergyContent()
    {
        var go = UnityEngine.Object.Instantiate(LoadContent(ContentType.OutOfEnergy));
        return go;
    }

    public GameObject GetOutOfExitContent(Dictionary<string, int> possibleLiveOps)
    {
        var go = UnityEngine.Object.Instantiate(LoadContent(ContentType.ExitLevel));
        go.GetComponent<ExitContent>().Init(possibleLiveOps);
        return go;
    }

    public GameObject GetNoDiamondsContent()
    {
        return UnityEngine.Object.Instantiate(LoadContent(ContentType.NoDiamonds));
    }
    /// <summary>
    /// Uses the NoConnection entry.
    /// </summary>
    public GameObject GetNoIntenet()
    {
        return UnityEngine.Object.Instantiate(LoadContent(ContentType.NoConnection));
    }

    public GameObject GetWinContent(MinigameModel.LevelReward reward)
    {
        return GetWinContent(reward.soft, reward.hard);
    }

    public GameObject GetWinContent(int coins, int diamonds)
    {
        // Diamonds select the combined popup. Example: (50, 0) gives the coin popup and (50, 2)
        // the currency popup.
        if (diamonds > 0)
        {
            return GetCurrencyContent(coins, diamonds);
        }
        return GetCoinContent(coins);
    }

    public GameObject GetCoinContent(int coins)
    {
        GameObject go = UnityEngine.Object.Instantiate(LoadContent(ContentType.WinCoins));
        go.GetComponentInChildren<CoinContent>().Animate(coins);
        return go;
    }

    public GameObject GetCurrencyContent(int coins, int diamonds)
    {
        GameObject go = UnityEngine.Object.Instantiate(LoadContent(ContentType.WinCurrency));
        go.GetComponentInChildren<CurrencyContent>().Animate(coins, diamonds);
        return go;
    }

    public GameObject GetDontGiveUpContent(Dictionary<string, int> possibleLiveOps)
    {
        var go = UnityEngine.Object.Instantiate(LoadContent(ContentType.DontGiveUp));
        go.GetComponent<DontGiveUpContent>().Init(possibleLiveOps);
        return go;
    }

    public GameObject GetRetryContent()
    {
        return UnityEngine.Object.Instantiate(LoadContent(ContentType.Retry));
    }

    #region Popups Creators
    public void ShowOutOfEnergy(Action onSuccess)
    {
        // The currency model flag chooses between the ad offer and the diamond offer.
        if (Manager.Get<ModelManager>().currency.IsExtraEnergyForAd())
        {
            ShowOutOfEnergyAD(onSuccess);
        }
        else
        {
            ShowOutOfEnergyHC(onSuccess);
        }
    }

    public void ShowOutOfEnergyHC(Action onSuccess)
    {
        int costOfEnergy = Manager.Get<ModelManager>().currency.extraEnergyPrice;
        // The header is formatted with the displayed level number, so the translation may hold a
        // {0} placeholder; the button shows the cost followed by an inline diamond sprite tag.
        GenericPopup.GenericPopupParam param = new GenericPopup.GenericPopupParam(
           String.Format(Manager.Get<TranslationsManager>().GetText("gameplay.noenergy","OUT OF ENERGY"), Manager.Get<MinigameManager>().GetLevelNumberToShow()),
           String.Format("{0} <sprite=\"diamondIcon\" index=0>", costOfEnergy),
           Manager.Get<ContentManager>().GetOutOfEnergyContent(),
               null,
               (bool b) =>
               {
                   // Only a true result starts the purchase; false does nothing.
                   if (b)
                   {
                       if (Manager.Get<CurrencyManager>().TryToBuyHardCurrency(costOfEnergy))
                       {
                           onSuccess();
                           // The stat is sent only after onSuccess, with the diamond cost as its
                           // last argument.
                           MatchStatSender.get.OnAdRequest("buy_energy_hc", 0, costOfEnergy);
                       }
                       else
                       {
                           // When diamonds are short, the no-diamonds button first pops the top
                           // state and then opens the shop. No shop parameter is passed, so
                           // closing the shop does not retry the energy purchase.
                           ShowNoDiamonds((bool value) => { }, null, true, () =>
                            {
                                Manager.Get<StateMachineManager>().PopState();
                            });
                       }
                   }
               },
               () =>
               {
                   // The other callback of the popup simply pops the top state.
                   Manager.Get<StateMachineManager>().PopState();
               },
               1,
               GenericPopup.RibbonColor.Red);
        Manager.Get<StateMachineManager>().PushState<GenericPopup>(param);
    }

    public void ShowOutOfEnergyAD(Action onSuccess)
    {
        // Energy is granted only when the ad is watched; a failed ad gives nothing.
        Action atFinish = () =>
        {
            onSuccess();
        };
        States.WatchAd.WatchAdStartParameter adParam =
            new States.WatchAd.WatchAdStartParameter(
                atFinish,
                null, 
                null);

        GenericPopup.GenericPopupParam param = new GenericPopup.GenericPopupParam(
           String.Format(Manager.Get<TranslationsManager>().GetText("gameplay.noenergy", "OUT OF ENERGY"), Manager.Get<MinigameManager>().GetLevelNumberToShow()),
           Manager.Get<TranslationsManager>().GetText("gameplay.noenergy.watchad", "WATCH AD"),
           Manager.Get<ContentManager>().GetOutOfEnergyContent(),
               null,
               (bool b) =>
               {
                   if (b)
                   {
                       // The stat is sent before the ad state is pushed.
                       MatchStatSender.get.OnAdRequest("buy_energy", 1, 0);
                       Manager.Get<StateMachineManager>().PushState<States.WatchAd>(adParam);
                   }
               },
               () =>
               {
                   Manager.Get<StateMachineManager>().PopState();
               },
               1,
               GenericPopup.RibbonColor.Red);
        Manager.Get<StateMachineManager>().PushState<GenericPopup>(param);
    }

    public void ShowDontGiveUp(Dictionary<string, int> possibleLiveOps, Action atStart, Action onSuccess, Action onFail, LevelDesign design, int timesBought)
    {
        // atStart runs before the price is computed and the state is pushed.
        atStart();
        // The price depends on how many times moves were already bought.
        var outOfMovesCost = Manager.Get<ModelManager>().minigame.GetStepPriceMinigame(timesBought);

        Manager.Get<StateMachineManager>().PushState<DontGiveUpState>(
            new DontGiveUpStateStartParameter()
            {
                headerText = Manager.Get<TranslationsManager>().GetText("dont.give.up.header", "Don't give up!"),
                buttonText = String.Format(Manager.Get<TranslationsManager>().GetText("dont.give.up.button", "Keep playing for {0} <sprite=\"diamondIcon\" index=0>"), outOfMovesCost),
                timesBought = timesBought,
                possiveLiveOps = possibleLiveOps,
                onAnimationFinish = (bool b) =>
                {
                    // Only a true result tries to buy; cancelling goes to onFail.
                    if (b)
                    {
                        BuyHardCurrency(onSuccess, onFail, outOfMovesCost, "dont_give_up_hc");
                    }
                },
                onCancel = () =>
                {
                    onFail();
                }
            });
    }

    /// <summary>
    /// Tries the purchase once. If diamonds are short, it shows the no-diamonds popup with a shop
    /// parameter that retries on shop close. On that retry, success pops the top state, calls
    /// onSuccess and sends the stat; a second failure calls onFail. adReason is the label sent with
    /// the stat.
    /// </summary>
    private void BuyHardCurrency(Action onSuccess, Action onFail, int costOfMoves, string adReason)
    {
        if (Manager.Get<CurrencyManager>().TryToBuyHardCurrency(costOfMoves))
        {
            onSuccess();
            MatchStatSender.get.OnAdRequest(adReason, 0, costOfMoves);
        }
        else
        {
            States.ShopStartParam shopParam = new States.ShopStartParam(() =>
            {
                if (Manager.Get<CurrencyManager>().TryToBuyHardCurrency(costOfMoves))
                {
                    Manager.Get<StateMachineManager>().PopState();
                    onSuccess();
                    MatchStatSender.get.OnAdRequest(adReason, 0, costOfMoves);
                }
                else
                {
                    onFail();
                }
            });
            // The shop's close button pops the shop and then calls this parameter's OnClose.
            ShowNoDiamonds((bool value) => { }, shopParam);
        }
    }

    public void ShowOutOfMoves(Action atStart, Action onSuccess, Action onFail, LevelDesign design, int timesBought)
    {
        // The currency model flag picks the ad path over the diamond path.
        if (Manager.Get<ModelManager>().currency.IsMoreMovesForAd())
        {
            ShowOutOfMovesWindowAD(atStart, onSuccess, onFail, design, timesBought);
        }
        else
        {
            ShowOutOfMovesHC(atStart, onSuccess, onFail, design, timesBought);
        }
    }

    void ShowOutOfMovesWindowAD(Action atStart, Action onSuccess, Action onFail, LevelDesign design, int timesBought)
    {
        atStart();
        // A watched ad gives the moves, a failed one loses the level; the middle callback only
        // resets the game camera depth.
        States.WatchAd.WatchAdStartParameter adParam =
            new States.WatchAd.WatchAdStartParameter(
                onSuccess,
                () => GameCamera.camera.depth = 1f,
                onFail);

        // Both out-of-moves variants fill the same fields and differ only in the button text and
        // in what a confirm does.
        Manager.Get<StateMachineManager>().PushState<OutOfMovesState>(
            new OutOfMovesStateStartParameter()
            {
                action = null,
                buttonText = Manager.Get<TranslationsManager>().GetText("minigame.level.watchadd", "WATCH ADD <sprite=\"tvIcon\" index=0>"),
                design = design,
                headerText = Manager.Get<TranslationsManager>().GetText("minigame.level.outofmoves", "OUT OF MOVES"),
                initial = false,
                onAnimationFinish = (bool b) =>
                {
                    if (b)
                    {
                        MatchStatSender.get.OnAdRequest("buy_moves", 0, 0);
                        Manager.Get<StateMachineManager>().PushState<States.WatchAd>(adParam);
                    }
                },
                onCancel = () =>
                {
                    onFail();
                },
                showAddMoves = true,
                timesBought = timesBought
            });
    }

    void ShowOutOfMovesHC(Action atStart, Action onSuccess, Action onFail, LevelDesign design, int timesBought)
    {
        atStart();
        // The same price is shown on the button and charged in BuyHardCurrency.
        int costOfMoves = Manager.Get<ModelManager>().minigame.GetStepPriceMinigame(timesBought);
        Manager.Get<StateMachineManager>().PushState<OutOfMovesState>(
            new OutOfMovesStateStartParameter()
            {
                action = null,
                buttonText = String.Format(Manager.Get<TranslationsManager>().GetText("out.of.moves.button.text","{0} <sprite=\"diamondIcon\" index=0>"), costOfMoves),
                design = design,
                headerText = Manager.Get<TranslationsManager>().GetText("minigame.level.outofmoves", "OUT OF MOVES"),
                initial = false,
                onAnimationFinish = (bool b) =>
                {
                    if (b)
                    {
                        BuyHardCurrency(onSuccess, onFail, costOfMoves, "buy_moves_hc");
                    }
                },
                onCancel = () =>
                {
                    onFail();
                },
                showAddMoves = true,
                timesBought = timesBought
            });
    }

    public void ShowNoDiamonds(Action<bool> onFinish, States.ShopStartParam shopParam = null, bool goToShop = true, Action onStart = null)
    {
        GenericPopup.GenericPopupParam param = new GenericPopup.GenericPopupParam(
           Manager.Get<TranslationsManager>().GetText("no.diamonds.header", "NO DIAMONDS"),
           Manager.Get<TranslationsManager>().GetText("no.diamonds.button", "GO TO SHOP"),
           GetNoDiamondsContent(),
           () =>
           {
               // onStart runs before the shop is requested, so a caller can pop its own popup
               // first.
               if (onStart != null)
               {
                   onStart();
               }
               if (goToShop)
               {
                   // The shop opens only when in-app purchases are valid; otherwise the
                   // connection-error popup is pushed on top instead.
                   BookmarkShop.TryToOpenShop(shopParam);
               }

           },
               onFinish,
               null,
               0,
               GenericPopup.RibbonColor.Red);
        Manager.Get<StateMachineManager>().PushState<GenericPopup>(param);
    }

    public void ShowNoInternetConnection(Action<bool> onFinish)
    {
        GenericPopup.GenericPopupParam param = new GenericPopup.GenericPopupParam(
           Manager.Get<TranslationsManager>().GetText("connection.error", "CONNECTION ERROR"),
           Manager.Get<TranslationsManager>().GetText("connection.error.button", "OK"),
           GetNoIntenet(),
               null,
               onFinish,
               null,
               0,
               GenericPopup.RibbonColor.Red);
        Manager.Get<StateMachineManager>().PushState<GenericPopup>(param);
        // The event fires after the popup is pushed, so subscribers react with the popup already
        // on the stack.
        RiseNoInternetEvent();
    }

    #endregion
}
