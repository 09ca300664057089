// Stand-in for Apple's Foundation: what src/ calls.
using System.Runtime.InteropServices;

namespace Foundation;

public class NSObject
{
}

public class NSString(string value) : NSObject
{
	public override string ToString() => value;
}

public class NSDictionary : NSObject
{
}

public class NSNotification : NSObject
{
}

public class NSNotificationCenter
{
	public static NSNotificationCenter DefaultCenter { get; } = new();
	readonly List<(string Name, Action<NSNotification> Notify)> observers = [];

	public void AddObserver(NSString name, Action<NSNotification> notify) => observers.Add((name.ToString(), notify));

	public void PostNotificationName(string name, NSObject? obj)
	{
		// Observers get a new NSNotification without the name or obj in this stub, unlike
		// Foundation, whose notifications carry both.
		foreach (var observer in observers.Where(o => o.Name == name).ToList())
			observer.Notify(new NSNotification());
	}
}

/// <summary>
/// Its handle points at the length, then the bytes, as the stand-in Objective-C runtime reads them.
/// </summary>
public class NSData : NSObject, IDisposable
{
	public nint Handle { get; private set; }

	public static NSData FromArray(byte[] bytes)
	{
		var data = new NSData { Handle = Marshal.AllocHGlobal(8 + bytes.Length) };
		Marshal.WriteInt64(data.Handle, bytes.Length);
		Marshal.Copy(bytes, 0, data.Handle + 8, bytes.Length);
		return data;
	}

	public void Dispose()
	{
		Marshal.FreeHGlobal(Handle);
		Handle = 0;
	}
}

public class RegisterAttribute(string name) : Attribute
{
	public string Name => name;
}

public class ExportAttribute(string selector) : Attribute
{
	public string Selector => selector;
}
