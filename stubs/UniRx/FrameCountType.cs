// Stand-in for UniRx's FrameCountType (library not available): which frame loop counts frames.
// All frame counts run on the engine stand-in's frame start (EngineHost.BeforeUpdate).
namespace UniRx
{
	public enum FrameCountType
	{
		Update,
		FixedUpdate,
		EndOfFrame
	}
}
