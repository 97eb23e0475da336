/// <summary>
/// The onboarding funnel's events, in the order a new player meets them; each is sent by its name
/// (ToString) through HomeDesignFunnel.RaiseFunnelEvent.
/// </summary>
public enum HomeDesignFunnelType
{
    GAME_LOADED,
    RODO_SHOWN,
    RODO_OK,
    ENTER_FIRST_HOUSE_SELECTED,
    FIRST_HOUSE_ENTERED,
    TUTORIAL_DIALOG_STARTED,
    ZOOM_ON_SOFA,
    ITEM_BOUGHT,
    NO_MONEY_FAIL,
    SHOW_MINIGAME_BUTTON,
    MINIGAME_STARTED,
    MINIGAME_TUTORIAL_ENDED,
    TUTORIAL_FINISHED,
    SECOND_MINIGAME_ATTEMPT
}
