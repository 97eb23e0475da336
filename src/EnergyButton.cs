
/*
 * Sends a click on the assigned button to a newly pushed get-more-lives state when social features
 * are active, and otherwise tries to open the shop.
 */
using Common.Managers;
using Common.Managers.States;

using SocialEngine;

using UnityEngine;
using UnityEngine.UI;

#pragma warning disable 0649
public class EnergyButton : MonoBehaviour
{
	public Button button;

	void Start()
	{
		button.AddClickListener(OnClick);
	}

	private void OnClick()
	{
		if (Manager.Get<GameSocialManager>().IsSocialActive())
		{
			Manager.Get<StateMachineManager>().PushState<GetMoreLivesState>();
		}
		else
		{
			BookmarkShop.TryToOpenShop();
		}
	}
}
