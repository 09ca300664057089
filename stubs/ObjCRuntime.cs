// Stand-in for Apple's ObjCRuntime: a selector is its name.
namespace ObjCRuntime;

public class Selector(string name)
{
	public string Name => name;
}
