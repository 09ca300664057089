// Stand-in for Apple's UIKit: the launch, responders, key commands, gesture delegates and the menu builder.
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Loader;
using Foundation;
using Microsoft.Maui;
using ObjCRuntime;

namespace UIKit;

public class UIResponder : NSObject
{
	public virtual UIKeyCommand?[]? KeyCommands => null;

	public virtual void BuildMenu(IUIMenuBuilder builder)
	{
	}
}

public class UIApplication : UIResponder
{
	public static UIApplication SharedApplication { get; } = new();
	public MauiUIApplicationDelegate? Delegate { get; private set; }

	/// <summary>
	/// Launches as UIKit does and prints what shows, then returns: no event loop runs here.
	/// </summary>
	public static void Main(string[] args, Type? principalClass, Type delegateClass)
	{
		// UIKit's Main does not do this: the stub redirects the libobjc.dylib imports to a
		// libobjc.so beside the assembly.
		AssemblyLoadContext.Default.ResolvingUnmanagedDll += (_, name) => name == "/usr/lib/libobjc.dylib"
			? NativeLibrary.Load(Path.Combine(AppContext.BaseDirectory, "libobjc.so")) : 0;
		var app = SharedApplication.Delegate = (MauiUIApplicationDelegate)Activator.CreateInstance(delegateClass)!;
		app.FinishedLaunching(SharedApplication, new NSDictionary());
		Console.WriteLine($"Launched {app.Application.GetType().Name}, its window showing {app.Application.Windows[0].Content?.GetType().Name}");
		var builder = new UIMenuBuilder();
		app.BuildMenu(builder);
		foreach (var menu in builder.Root.Children)
			Console.WriteLine($"{menu.Title}: {string.Join(", ", ((UIMenu)menu).Children.SelectMany(Titles))}");
	}

	static IEnumerable<string> Titles(UIMenuElement element) => element is UIMenu menu && menu.Options.HasFlag(UIMenuOptions.DisplayInline)
		? menu.Children.SelectMany(Titles) : [element.Title];

	/// <summary>
	/// Calls the target's method exported under the selector, as UIKit's responder chain does.
	/// </summary>
	public bool SendAction(Selector action, NSObject target, NSObject? sender, object? forEvent)
	{
		// Only the target's public methods are searched here, each called with the sender as its
		// sole argument, whereas UIKit reaches any method exported under the selector.
		var method = target.GetType().GetMethods().FirstOrDefault(m => m.GetCustomAttribute<ExportAttribute>()?.Selector == action.Name);
		method?.Invoke(target, [sender]);
		return method != null;
	}
}

[Flags]
public enum UIKeyModifierFlags
{
	Shift = 1,
	Command = 2,
}

public class UIKeyCommand(NSString input, UIKeyModifierFlags modifierFlags, Selector action) : NSObject
{
	public static readonly NSString UpArrow = new("UIKeyInputUpArrow"), DownArrow = new("UIKeyInputDownArrow");
	public NSString Input => input;
	public UIKeyModifierFlags ModifierFlags => modifierFlags;
	public Selector Action => action;
	public bool WantsPriorityOverSystemBehavior { get; set; }

	public static UIKeyCommand Create(NSString input, UIKeyModifierFlags modifierFlags, Selector action) => new(input, modifierFlags, action);
}

public class UIGestureRecognizer : NSObject
{
}

public class UIGestureRecognizerDelegate : NSObject
{
	public virtual bool ShouldRecognizeSimultaneously(UIGestureRecognizer gestureRecognizer, UIGestureRecognizer otherGestureRecognizer) => false;
}

public enum UIMenuIdentifier
{
	None,
	Root,
	Application,
	About,
	Preferences,
	Help,
}

public static class UIMenuIdentifierExtensions
{
	/// <summary>
	/// Gives the member's own name in this stub, whereas UIKit's identifiers are its reverse-domain
	/// strings.
	/// </summary>
	public static string? GetConstant(this UIMenuIdentifier identifier) => identifier.ToString();
}

[Flags]
public enum UIMenuOptions
{
	DisplayInline = 1,
}

public abstract class UIMenuElement(string title) : NSObject
{
	public string Title => title;
}

public class UIMenu(string title, UIMenuIdentifier identifier, UIMenuOptions options, UIMenuElement[] children) : UIMenuElement(title)
{
	public UIMenuIdentifier Identifier => identifier;
	public UIMenuOptions Options => options;
	/// <summary>
	/// A mutable list in this stub, so the builder edits menus in place; UIKit's menus are
	/// immutable and its builder replaces them.
	/// </summary>
	public List<UIMenuElement> Children { get; } = [.. children];

	public static UIMenu Create(string title, object? image, UIMenuIdentifier identifier, UIMenuOptions options, params UIMenuElement[] children)
		=> new(title, identifier, options, children);
}

public class UIAction(string title, Action<UIAction> handler) : UIMenuElement(title)
{
	public Action<UIAction> Handler => handler;

	public static UIAction Create(string title, object? image, string? identifier, Action<UIAction> handler) => new(title, handler);
}

public interface IUIMenuBuilder
{
	void RemoveMenu(string removedIdentifier);
	void InsertChildMenuAtStart(UIMenu childMenu, string parentIdentifier);
}

/// <summary>
/// The host's builder, holding the stock menu bar as UIKit builds it before the app adds to it.
/// </summary>
public class UIMenuBuilder : IUIMenuBuilder
{
	public UIMenu Root { get; } = UIMenu.Create("", null, UIMenuIdentifier.Root, default,
		UIMenu.Create("Application", null, UIMenuIdentifier.Application, default,
			UIMenu.Create("", null, UIMenuIdentifier.About, UIMenuOptions.DisplayInline, UIAction.Create("About", null, null, _ => { })),
			UIMenu.Create("", null, UIMenuIdentifier.Preferences, UIMenuOptions.DisplayInline, UIAction.Create("Settings…", null, null, _ => { })),
			UIAction.Create("Quit", null, null, _ => { })),
		UIMenu.Create("Help", null, UIMenuIdentifier.Help, default));

	public void RemoveMenu(string removedIdentifier)
	{
		var (parent, menu) = Find(removedIdentifier);
		parent.Children.Remove(menu);
	}

	public void InsertChildMenuAtStart(UIMenu childMenu, string parentIdentifier) => Find(parentIdentifier).Menu.Children.Insert(0, childMenu);

	(UIMenu Parent, UIMenu Menu) Find(string identifier) => Find(Root, identifier) ?? throw new ArgumentException($"No menu {identifier}");

	static (UIMenu Parent, UIMenu Menu)? Find(UIMenu parent, string identifier)
	{
		foreach (var menu in parent.Children.OfType<UIMenu>())
		{
			if (menu.Identifier.GetConstant() == identifier)
				return (parent, menu);
			if (Find(menu, identifier) is { } found)
				return found;
		}
		return null;
	}
}
