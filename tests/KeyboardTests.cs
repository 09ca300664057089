/*
 * Drives the launched delegate's keyboard handling: the MacKeyboard hooks decide which key
 * commands it offers, sending a command reaches its hook, text editing withdraws all commands, and
 * a connected keyboard updates SelectionInput. The hooks are static and shared, so each test sets
 * the ones it relies on.
 */
using Foundation;
using GameController;
using UIKit;

namespace Stereomonoizer.Tests;

public class KeyboardTests
{
	static void SetHooks(List<string> calls)
	{
		MacKeyboard.OnSpace = () => calls.Add("space");
		MacKeyboard.OnDelete = () => calls.Add("delete");
		MacKeyboard.OnSelectAll = () => calls.Add("selectAll");
		MacKeyboard.OnDeselectAll = () => calls.Add("deselectAll");
		MacKeyboard.OnMoveSelection = (direction, extend) => calls.Add($"move {direction} {extend}");
	}

	[Fact]
	public void EachSetHookGetsItsShortcutsAndSendingThemCallsIt()
	{
		var calls = new List<string>();
		SetHooks(calls);
		var commands = Launched.Delegate.KeyCommands!.Select(c => c!).ToList();
		// Each command reads input|modifiers|priority; backspace and forward delete both map to
		// the delete hook, and only the arrows take priority over system behaviour.
		Assert.Equal([" |0|False", "\b|0|False", "\x7f|0|False", "a|Command|False", "a|Shift, Command|False", "UIKeyInputUpArrow|0|True",
			"UIKeyInputDownArrow|0|True", "UIKeyInputUpArrow|Shift|True", "UIKeyInputDownArrow|Shift|True"],
			commands.Select(c => $"{c.Input}|{c.ModifierFlags}|{c.WantsPriorityOverSystemBehavior}"));

		Assert.All(commands, c => Assert.True(UIApplication.SharedApplication.SendAction(c.Action, Launched.Delegate, c, null)));
		// Calls line up with the commands: up moves by -1, down by 1, and Shift extends the
		// selection.
		Assert.Equal(["space", "delete", "delete", "selectAll", "deselectAll", "move -1 False", "move 1 False", "move -1 True", "move 1 True"], calls);

		MacKeyboard.OnSpace = MacKeyboard.OnDelete = MacKeyboard.OnSelectAll = MacKeyboard.OnDeselectAll = null;
		MacKeyboard.OnMoveSelection = null;
		// With no hooks the delegate offers an empty array, unlike the null it gives while text is
		// being edited.
		Assert.Empty(Launched.Delegate.KeyCommands!);
	}

	[Fact]
	public void EditingTextLeavesEveryKeyToTheTextControl()
	{
		SetHooks([]);
		var center = NSNotificationCenter.DefaultCenter;
		center.PostNotificationName("UITextViewTextDidBeginEditingNotification", null);
		Assert.Null(Launched.Delegate.KeyCommands);
		center.PostNotificationName("UITextViewTextDidEndEditingNotification", null);
		Assert.Equal(9, Launched.Delegate.KeyCommands!.Length);
	}

	[Fact]
	public void AKeyboardAttachedAfterLaunchCarriesOptionAndShift()
	{
		var option = new List<bool>();
		MacKeyboard.OnOptionChanged = option.Add;
		// Launch registers the connect observer; the keyboard is picked up only when the connect
		// notification is posted.
		_ = Launched.Delegate;
		GCKeyboard.CoalescedKeyboard = new GCKeyboard();
		NSNotificationCenter.DefaultCenter.PostNotificationName("GCKeyboardDidConnectNotification", null);
		var input = GCKeyboard.CoalescedKeyboard.KeyboardInput;

		input.KeyChangedHandler!(input, null, GCKeyCode.LeftAlt, true);
		input.KeyChangedHandler(input, null, GCKeyCode.RightShift, true);
		Assert.True(SelectionInput.Option && SelectionInput.Shift);
		input.KeyChangedHandler(input, null, GCKeyCode.RightAlt, false);
		input.KeyChangedHandler(input, null, GCKeyCode.LeftShift, false);
		Assert.False(SelectionInput.Option || SelectionInput.Shift);
		// Four key changes give two Option callbacks: Shift changes report none, and releasing
		// RightAlt ends the Option that LeftAlt began.
		Assert.Equal([true, false], option);
	}

	[Fact]
	public void TapsRecognizeAlongsideOthers() =>
		Assert.True(new SimultaneousTapDelegate().ShouldRecognizeSimultaneously(new UIGestureRecognizer(), new UIGestureRecognizer()));
}
