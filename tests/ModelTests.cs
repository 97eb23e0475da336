using Common.Managers;
using Xunit;

/// <summary>
/// ModelManager's modules read the remote settings: the server's value when it sent one, else the
/// module's ModelDescription default; the last answer stands in while the server is unreachable.
/// </summary>
public class ModelTests
{
	[Fact]
	public void ModulesReadTheServerValueElseTheDescriptionDefaultAndTheLastAnswerOffline()
	{
		CommonScene.Reset();
		var server = GameServer.Server.Start();
		string url = server.BaseUrl;
		try
		{
			server.SetSetting("energy.cost", 321);
			server.SetSetting("social.edit.profile.price", null); // not sent
			CommonScene.Managers(url, typeof(ModelManager));
			var model = Manager.Get<ModelManager>();
			Assert.True(CommonScene.RunUntil(() => model.modelDownloaded));

			Assert.Equal(321, model.energy.energyCost);
			// The description's default is 100; the getter's own fallback (10) is not reached.
			Assert.Equal(100, model.social.editProfilePrice);
		}
		finally
		{
			server.Stop();
		}

		// The game starts again with the server gone: the cached answer is read at once, and the
		// game goes on once the download has failed.
		CommonScene.Reset(keepPrefs: true);
		CommonScene.Managers(url, typeof(ModelManager));
		var restarted = Manager.Get<ModelManager>();
		Assert.Equal(321, restarted.energy.energyCost);
		Assert.True(CommonScene.RunUntil(() => restarted.modelDownloaded));
		Assert.Equal(321, restarted.energy.energyCost);
	}

	[Fact]
	public void WithNoServerAndNoCacheTheModulesGetTheDefaultsAndTheGameGoesOn()
	{
		CommonScene.Reset();
		CommonScene.Managers(CommonScene.Offline, typeof(ModelManager));
		var model = Manager.Get<ModelManager>();

		Assert.True(CommonScene.RunUntil(() => model.modelDownloaded));
		Assert.Equal(200, model.energy.energyCost);
		Assert.Equal(100, model.social.editProfilePrice);
	}
}
