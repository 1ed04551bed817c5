// Stand-in for the PlayStation Mobile SDK: Sce.PlayStation.Core.IO is imported by the code but none
// of its types are used; this class only makes the namespace exist.
namespace Sce.PlayStation.Core.IO
{
	internal static class IONamespace
	{
	}
}
