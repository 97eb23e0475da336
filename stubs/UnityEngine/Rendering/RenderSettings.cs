// Stand-in for Unity's UnityEngine.RenderSettings (engine not available): the scene's fog colour and skybox
// material as values (nothing is drawn).
namespace UnityEngine
{
	public static class RenderSettings
	{
		public static Color fogColor { get; set; } = new Color(0.5f, 0.5f, 0.5f, 1f);
		public static Material skybox { get; set; } = new Material(Shader.Find("Skybox/Procedural")) { name = "Skybox" };
	}
}
