/*
 * A state whose only work is to initialise its energy shop connector.
 */
using Common.Managers;
using Common.Managers.States;
using UniRx;
using UnityEngine;

namespace States
{
	public class HPShop : HomeDesignState<HPShopConnector>
	{
		public override void StartState(StartParameter startParameter)
		{
			base.StartState(startParameter);

			connector.Init();

		}
	}
}
