/// <summary>
/// The onboarding step, saved as its number in the "tutorial_state" JSON. TutorialManager.StepProgress
/// moves one step on and stops at Finish (4). The steps in play order: the level chooser's
/// enter button animates (AnimateEnter), the first room's zoom dialogue until an item is bought
/// (DialogZoom), a buy attempt that ends in the no-money flow (ShowWall), then step 3, the first
/// minigame, which no code names, and its win ends the tutorial (Finish).
/// </summary>
public enum TutorialEnum
{
    AnimateEnter = 0,
    DialogZoom = 1,
    ShowWall = 2,
    Finish = 4
}
