using Common.Managers;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Placeholder for the social button. Clicking it only shows a message naming the level that
/// unlocks the feature.
/// </summary>
public class FakeSocialButton : MonoBehaviour
{
    public Button button;
    private SocialModel socialModel;

    void Start()
    {
        socialModel = Manager.Get<ModelManager>().social;
        button.AddClickListener(OnClick);
    }

    void OnClick()
    {
        // The translated text must keep the {0} placeholder, which receives
        // socialModel.levelUnlocked.
        string msg = string.Format(
            Manager.Get<TranslationsManager>().GetText("social.inactive", "You need to finish level {0} to unlock this"),
            socialModel.levelUnlocked);

        Manager.Get<OverlayManager>().ShowTextOverlayContent(msg);
    }
}
