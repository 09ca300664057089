/*
 * Connects a MAUI app running on the Mac to keyboard and menu input. Notification observers keep a
 * shared editing flag and re-hook the Option/Shift handler whenever a keyboard connects.
 * KeyCommands reads that flag and offers shortcuts only for the MacKeyboard callbacks that are
 * set, and each exported selector forwards to its callback. BuildMenu replaces the stock About and
 * Preferences items with actions routed through MacMenu. DockIcon sets the dock image through raw
 * Objective-C messages to NSApplication.
 */
using Foundation;
using UIKit;
using ObjCRuntime;
using GameController;

namespace Stereomonoizer;

[Register("AppDelegate")]
public class AppDelegate : MauiUIApplicationDelegate
{
	protected override MauiApp CreateMauiApp() => MauiProgram.CreateMauiApp();

	public override bool FinishedLaunching(UIApplication application, NSDictionary launchOptions)
	{
		var nc = NSNotificationCenter.DefaultCenter;
		// Begin and end notifications for both fields and text views flip
		// MacKeyboard.IsEditingText, which KeyCommands checks to hide every shortcut while typing.
		nc.AddObserver(new NSString("UITextFieldTextDidBeginEditingNotification"), _ => MacKeyboard.IsEditingText = true);
		nc.AddObserver(new NSString("UITextFieldTextDidEndEditingNotification"), _ => MacKeyboard.IsEditingText = false);
		nc.AddObserver(new NSString("UITextViewTextDidBeginEditingNotification"), _ => MacKeyboard.IsEditingText = true);
		nc.AddObserver(new NSString("UITextViewTextDidEndEditingNotification"), _ => MacKeyboard.IsEditingText = false);
		// HookOptionKey runs both now and on each keyboard connection, since no keyboard may exist
		// at launch; each call assigns the handler rather than adding one.
		nc.AddObserver(new NSString("GCKeyboardDidConnectNotification"), _ => HookOptionKey());
		HookOptionKey();
		return base.FinishedLaunching(application, launchOptions);
	}

	static void HookOptionKey()
	{
		var input = GCKeyboard.CoalescedKeyboard?.KeyboardInput;
		if (input is null) return;   // no hardware keyboard attached
		// Option presses update SelectionInput.Option and fire OnOptionChanged, Shift only updates
		// SelectionInput.Shift, and all other keys are ignored.
		input.KeyChangedHandler = (_, _, keyCode, pressed) =>
		{
			if (keyCode == GCKeyCode.LeftAlt || keyCode == GCKeyCode.RightAlt)
			{
				SelectionInput.Option = pressed;
				MacKeyboard.OnOptionChanged?.Invoke(pressed);
			}
			else if (keyCode == GCKeyCode.LeftShift || keyCode == GCKeyCode.RightShift)
				SelectionInput.Shift = pressed;
		};
	}

	public override UIKeyCommand?[] KeyCommands
	{
		get
		{
			// While a text-entry control is being edited, leave every shortcut to UIKit's own text editing.
			if (MacKeyboard.IsEditingText) return null;

			// The capacity is only a starting size; with every callback set the list holds nine
			// commands.
			var list = new List<UIKeyCommand?>(3);
			if (MacKeyboard.OnSpace != null)
				list.Add(UIKeyCommand.Create(new NSString(" "), (UIKeyModifierFlags)0, new Selector("sm_space:")));
			if (MacKeyboard.OnDelete != null)
			{
				// Backspace and DEL both map to sm_delete:, so either code from the keyboard
				// reaches OnDelete.
				list.Add(UIKeyCommand.Create(new NSString("\b"), (UIKeyModifierFlags)0, new Selector("sm_delete:")));
				list.Add(UIKeyCommand.Create(new NSString("\x7f"), (UIKeyModifierFlags)0, new Selector("sm_delete:")));
			}
			if (MacKeyboard.OnSelectAll != null)
				list.Add(UIKeyCommand.Create(new NSString("a"), UIKeyModifierFlags.Command, new Selector("sm_selectAll:")));
			// Command-Shift-A differs from Command-A only by the Shift flag, so the two never
			// trigger each other.
			if (MacKeyboard.OnDeselectAll != null)
				list.Add(UIKeyCommand.Create(new NSString("a"),
					UIKeyModifierFlags.Command | UIKeyModifierFlags.Shift, new Selector("sm_deselectAll:")));
			if (MacKeyboard.OnMoveSelection != null)
			{
				// Arrow commands ask for priority so UIKit hands these keys to the app ahead of
				// its built-in arrow handling.
				list.Add(PriorityCommand(UIKeyCommand.UpArrow, (UIKeyModifierFlags)0, "sm_up:"));
				list.Add(PriorityCommand(UIKeyCommand.DownArrow, (UIKeyModifierFlags)0, "sm_down:"));
				list.Add(PriorityCommand(UIKeyCommand.UpArrow, UIKeyModifierFlags.Shift, "sm_shiftUp:"));
				list.Add(PriorityCommand(UIKeyCommand.DownArrow, UIKeyModifierFlags.Shift, "sm_shiftDown:"));
			}
			return list.ToArray();
		}
	}

	static UIKeyCommand PriorityCommand(NSString input, UIKeyModifierFlags modifiers, string selector)
	{
		var cmd = UIKeyCommand.Create(input, modifiers, new Selector(selector));
		cmd.WantsPriorityOverSystemBehavior = true;
		return cmd;
	}

	/// <summary>
	/// Each selector string must match the one used in KeyCommands, or the shortcut has no
	/// receiver.
	/// </summary>
	[Export("sm_space:")]
	public void HandleSpace(UIKeyCommand cmd) => MacKeyboard.OnSpace?.Invoke();

	[Export("sm_delete:")]
	public void HandleDelete(UIKeyCommand cmd) => MacKeyboard.OnDelete?.Invoke();

	[Export("sm_selectAll:")]
	public void HandleSelectAll(UIKeyCommand cmd) => MacKeyboard.OnSelectAll?.Invoke();

	[Export("sm_deselectAll:")]
	public void HandleDeselectAll(UIKeyCommand cmd) => MacKeyboard.OnDeselectAll?.Invoke();

	/// <summary>
	/// The first argument is the step, -1 for up and 1 for down; the flag is true when Shift
	/// extends the selection.
	/// </summary>
	[Export("sm_up:")]
	public void HandleUp(UIKeyCommand cmd) => MacKeyboard.OnMoveSelection?.Invoke(-1, false);

	[Export("sm_down:")]
	public void HandleDown(UIKeyCommand cmd) => MacKeyboard.OnMoveSelection?.Invoke(1, false);

	[Export("sm_shiftUp:")]
	public void HandleShiftUp(UIKeyCommand cmd) => MacKeyboard.OnMoveSelection?.Invoke(-1, true);

	[Export("sm_shiftDown:")]
	public void HandleShiftDown(UIKeyCommand cmd) => MacKeyboard.OnMoveSelection?.Invoke(1, true);

	public override void BuildMenu(IUIMenuBuilder builder)
	{
		// The base call runs first so the stock menus exist before they are removed or extended.
		base.BuildMenu(builder);
		// Any exception is swallowed, so items already removed or inserted before the failure stay
		// that way.
		try
		{
			// Replace the stock About and Preferences items with the app's own.
			builder.RemoveMenu(UIMenuIdentifier.About.GetConstant()!);
			builder.RemoveMenu(UIMenuIdentifier.Preferences.GetConstant()!);

			// An empty title with DisplayInline puts the four actions straight into the
			// Application menu instead of a submenu.
			var appMenu = UIMenu.Create(string.Empty, null, default, UIMenuOptions.DisplayInline,
				UIAction.Create("About StereoMonoizer", null, null, _ => MacMenu.OnAbout?.Invoke()),
				UIAction.Create("Preferences…", null, null, _ => MacMenu.OnPreferences?.Invoke()),
				UIAction.Create("License…", null, null, _ => MacMenu.OnLicense?.Invoke()),
				UIAction.Create("Check for Updates…", null, null, _ => MacMenu.OnCheckUpdates?.Invoke()));
			builder.InsertChildMenuAtStart(appMenu, UIMenuIdentifier.Application.GetConstant()!);
			var helpMenu = UIMenu.Create(string.Empty, null, default, UIMenuOptions.DisplayInline,
				UIAction.Create("StereoMonoizer Help", null, null, _ => MacMenu.OnHelp?.Invoke()));
			builder.InsertChildMenuAtStart(helpMenu, UIMenuIdentifier.Help.GetConstant()!);
		}
		catch
		{
		}
	}
}

/// <summary>
/// Sets the application's dock icon through NSApplication, reached via the Objective-C runtime.
/// </summary>
static class DockIcon
{
	/// <summary>
	/// The three objc_msgSend imports share one entry point and differ only in argument and return
	/// shape.
	/// </summary>
	const string ObjC = "/usr/lib/libobjc.dylib";
	[System.Runtime.InteropServices.DllImport(ObjC)] static extern nint objc_getClass(string name);
	[System.Runtime.InteropServices.DllImport(ObjC)] static extern nint sel_registerName(string name);
	[System.Runtime.InteropServices.DllImport(ObjC, EntryPoint = "objc_msgSend")] static extern nint objc_msgSend(nint receiver, nint selector);
	[System.Runtime.InteropServices.DllImport(ObjC, EntryPoint = "objc_msgSend")] static extern nint objc_msgSendPtr(nint receiver, nint selector, nint arg);
	[System.Runtime.InteropServices.DllImport(ObjC, EntryPoint = "objc_msgSend")] static extern void objc_msgSendVoidPtr(nint receiver, nint selector, nint arg);

	/// <summary>
	/// True only when the NSApplication class resolves in this process.
	/// </summary>
	internal static bool IsAvailable => objc_getClass("NSApplication") != 0;

	internal static void Set(byte[] pngBytes)
	{
		try
		{
			var nsApp = objc_getClass("NSApplication");
			if (nsApp == 0) return;
			var shared = objc_msgSend(nsApp, sel_registerName("sharedApplication"));
			if (shared == 0) return;
			// Null or empty bytes leave the image at 0, so a null image is sent to the setter.
			nint nsImage = 0;
			if (pngBytes != null && pngBytes.Length > 0)
				using (var data = Foundation.NSData.FromArray(pngBytes))
					nsImage = objc_msgSendPtr(objc_msgSend(objc_getClass("NSImage"), sel_registerName("alloc")),
						sel_registerName("initWithData:"), data.Handle);
			objc_msgSendVoidPtr(shared, sel_registerName("setApplicationIconImage:"), nsImage);
			// The alloc/init pair returns an owned reference, and this release balances it once
			// the setter has been called.
			if (nsImage != 0) objc_msgSend(nsImage, sel_registerName("release"));
		}
		catch { }
	}
}
