/*
 * Checks that DockIcon.Set shows PNG bytes as the dock icon and that empty bytes clear it, reading
 * the icon back through direct Objective-C runtime calls.
 */
using System.Runtime.InteropServices;

namespace Stereomonoizer.Tests;

public class DockIconTests
{
	[DllImport("/usr/lib/libobjc.dylib")] static extern nint objc_getClass(string name);
	[DllImport("/usr/lib/libobjc.dylib")] static extern nint sel_registerName(string name);
	[DllImport("/usr/lib/libobjc.dylib")] static extern nint objc_msgSend(nint receiver, nint selector);

	static byte[]? Icon()
	{
		var shared = objc_msgSend(objc_getClass("NSApplication"), sel_registerName("sharedApplication"));
		var image = objc_msgSend(shared, sel_registerName("applicationIconImage"));
		if (image == 0)
			return null;
		// The image's memory holds a count at offset 0, the byte length at 8 and the bytes from
		// 16.
		Assert.Equal(1, Marshal.ReadInt64(image));   // the application alone owns it
		var bytes = new byte[Marshal.ReadInt64(image + 8)];
		Marshal.Copy(image + 16, bytes, 0, bytes.Length);
		return bytes;
	}

	[Fact]
	public void SetPutsThePngOnTheDockAndEmptyBytesResetIt()
	{
		// Launching first registers the resolver that maps libobjc.dylib, which the imports above
		// need.
		_ = Launched.Delegate;
		Assert.True(DockIcon.IsAvailable);
		byte[] png = [0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 1, 2, 3];
		DockIcon.Set(png);
		Assert.Equal(png, Icon());
		DockIcon.Set([]);
		Assert.Null(Icon());
	}
}
