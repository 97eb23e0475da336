/*
 * Checks the Manager lookup on managers that CommonScene builds with chosen components. Get is
 * expected to return a component through its own type or a base type, and Contains and Get to
 * report a manager that was never added. A ModelManager run against the GameServer test server is
 * expected to request its model exactly once.
 */
using System;
using Common.Managers;
using Common.Managers.IAP;
using UnityEngine;
using Xunit;

public class ManagersTests
{
	[Fact]
	public void GetFindsTheManagerByABaseTypeAndNullWhenThereIsNone()
	{
		CommonScene.Reset();
		GameObject managers = CommonScene.Managers(CommonScene.Offline, typeof(IAPManager), typeof(ModelManager));

		Assert.Same(managers.GetComponent<IAPManager>(), Manager.Get<AbstractIAPManager>());
		// The one IAPManager component is expected to answer lookups by both of these types.
		Assert.Same(managers.GetComponent<IAPManager>(), Manager.Get<RemoteValidationIAPManager>());
		Assert.Same(managers.GetComponent<ModelManager>(), Manager.Get<AbstractModelManager>());
		Assert.False(Manager.Contains<PlayerDataManager>());
		Assert.Null(Manager.Get<PlayerDataManager>());
	}

	[Fact]
	public void EachManagerIsInitialisedOnce()
	{
		CommonScene.Reset();
		var server = GameServer.Server.Start();
		try
		{
			CommonScene.Managers(server.BaseUrl, typeof(ModelManager));
			// Asked for again after the container's Awake, and through its Start on the first frame.
			var model = Manager.Get<AbstractModelManager>();
			Assert.True(CommonScene.RunUntil(() => model.modelDownloaded));
			// The extra half second after the download lets a second Init show up as a second
			// request before they are counted.
			EngineHost.Run(0.5f);

			// ModelManager.Init starts the model download: once.
			Assert.Single(server.Requests, r => r.StartsWith("GET /settings/GetModel?", StringComparison.Ordinal));
		}
		finally
		{
			server.Stop();
		}
	}
}
