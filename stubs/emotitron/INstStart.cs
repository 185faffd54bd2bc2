// Stand-in for emotitron's INstStart (emotitron.NST): told when its object's NetworkSyncTransform starts.
namespace emotitron.NST
{
	public interface INstStart
	{
		void OnNstStart();
	}
}
