/*
 * Each frame writes the energy count, the countdown to one more energy and the time left on
 * infinite energy into whichever of the three texts are assigned.
 */
using TMPro;
using UnityEngine;
using Common.Managers;

public class EnergyShower : MonoBehaviour
{
	public TextMeshProUGUI textComponent;
    public TextMeshProUGUI timer;
    public TextMeshProUGUI infinityCounter;

	void Start ()
	{
	}

	void Update ()
	{
		if (textComponent != null)
		{
			textComponent.SetText(Manager.Get<EnergyManager>().GetEnergyString());
		}
		if (timer != null)
		{
            var span = Manager.Get<EnergyManager>().GetTimeToEnergy();
			timer.SetText(string.Format(Manager.Get<TranslationsManager>().GetText("energy.one.recovery", " +1 {0:00}:{1:00}后"), span.Minutes, span.Seconds));
		}
        if (infinityCounter != null) {
            var span = Manager.Get<EnergyManager>().GetTimeToInfinityEnd();
            // Above 24 hours only whole hours are shown, so 30.5 hours becomes 30h; otherwise the
            // span's hours, minutes and seconds fill the translated format.
            if (span.TotalHours > 24) {
                infinityCounter.SetText($"{(int)span.TotalHours}h");
            }else {
              infinityCounter.SetText( string.Format(Manager.Get<TranslationsManager>().GetText("energy.infinity.timer", "{0:00}:{1:00}:{2:00}"), span.Hours, span.Minutes, span.Seconds));
            }
        }
    }
}
