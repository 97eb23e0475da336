// Stand-in for ootii's Message Dispatcher com.ootii.Messages.IMessage (library not available): a message
// that the dispatcher hands to the listeners of its Type.
namespace com.ootii.Messages
{
	public interface IMessage
	{
		string Type { get; set; }
	}
}
