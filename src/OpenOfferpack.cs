using UnityEngine.UI;
using TMPro;

/// <summary>
/// HUD button for the timed double offer; hidden unless the offer has been shown before and is
/// still eligible.
/// </summary>
public class OpenOfferpack : UnityEngine.MonoBehaviour
{
    public TextMeshProUGUI timer;

    public void Init()
    {
        if (!DoubleOffer.WasOfferShown())
        {
            gameObject.SetActive(false);
            return;
        }

        // Visibility follows the offer state, so a button left active from a previous Init is
        // hidden again here.
        bool showOffer = DoubleOffer.ShouldShowOffer(true);
        gameObject.SetActive(showOffer);
        if (!showOffer)
        {
            return;
        }

        // The listener replaces the one of an earlier call, so a tap pushes the offer state once.
        GetComponent<Button>().AddClickListener(delegate
        {
            Common.Managers.Manager.Get<Common.Managers.StateMachineManager>().PushState<DoubleOffer>(null);
        }, true);

        timer.text = DoubleOffer.GetTimeToEndString();
    }

    /// <summary>
    /// Refreshes the countdown every frame while the button is active.
    /// </summary>
    private void Update()
    {
        timer.text = DoubleOffer.GetTimeToEndString();
    }
}
