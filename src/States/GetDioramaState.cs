/*
 * A state that shows a received diorama sprite with a translated claim button; the button pops
 * this state and then runs the caller's return callback.
 */
using Common.Managers;
using Common.Managers.States;
using UnityEngine;
using UnityEngine.UI;

namespace States
{
	public class GetDioramaState : HomeDesignState<GetDioramaStateConnector>
	{
		public class GetDioramaStartParameter : StartParameter
		{
			public Sprite sprite;
			public System.Action onReturn;

		}

		public override void StartState(StartParameter parameter)
		{
			base.StartState(parameter);
			// The parameter must be a GetDioramaStartParameter with onReturn set; any other type
			// gives null here and fails in Init or on click.
			GetDioramaStartParameter mparam = parameter as GetDioramaStartParameter;
			TranslationsManager tm = Manager.Get<TranslationsManager>();

			connector.tap.text = tm.GetText ("event.get.diorama.ok", "CLAIM");

			connector.tapButton.AddClickListener(() =>
			{
				Manager.Get<StateMachineManager>().PopState();
				mparam.onReturn();
			});
			connector.Init(mparam.sprite);
		}
	}
}
