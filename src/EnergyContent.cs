/*
 * Refreshes an energy panel every frame with a translated countdown to the next energy, the life
 * label and a fixed +1 text. It also sets up a request button that opens the social state and is
 * shown only while social features are active.
 */
using SocialEngine;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Common.Managers;
using Common.Managers.States;

public class EnergyContent : MonoBehaviour
{
    public TextMeshProUGUI energy;
    public TextMeshProUGUI energyText;
    public MultipleText addEnergy;
    public Button requestButton;

    void Update()
	{
		EnergyManager energyManager = Manager.Get<EnergyManager>();

		string iconText = "\"energyIcon\"";
		int index = 0;
		string spriteTag = "<sprite={0} index={1}>";

		// The template, or its translation, must keep {0} for the sprite asset name, {1} for the
		// sprite index and {2} for the minutes:seconds countdown, such as 04:07.
		string text = "Next  <size=60>" + spriteTag + "</size> in: <size=60><b>{2}</b>";

		var time = energyManager.GetTimeToEnergy();
		var textToEdit = string.Format(Manager.Get<TranslationsManager>().GetText("popup.next.energy", text),
							iconText, index, string.Format("{0:00}:{1:00}", time.Minutes, time.Seconds));

		var currentEnergy = Manager.Get<TranslationsManager>().GetText("life", "LIFE");
		if (energyText)
			energyText.SetText(currentEnergy);

		if (energy)
			energy.SetText(textToEdit);

		if (addEnergy)
			addEnergy.SetText("+1");

		requestButton.AddClickListener(OpenSocial, true);
		requestButton.gameObject.SetActive(Manager.Get<GameSocialManager>().IsSocialActive());
	}

	private void OpenSocial()
	{
		// The pushed state's close action pops the state machine, which returns to the state below
		// it.
		Manager.Get<StateMachineManager>().PushState<SocialState>(new SocialStateParameter
		{
			onClose = Manager.Get<StateMachineManager>().PopState
		});
	}
}
