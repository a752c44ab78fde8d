// Stand-in for Google.ProtocolBuffers, which MenuManager.cs only names in a using.
namespace Google.ProtocolBuffers
{
	public class ProtocolBuffersPlaceholder
	{
	}
}
