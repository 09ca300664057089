// Stand-in for Apple's GameController: the host attaches a keyboard and sends its key changes through KeyChangedHandler.
namespace GameController;

public enum GCKeyCode
{
	LeftShift = 225,
	LeftAlt = 226,
	RightShift = 229,
	RightAlt = 230,
}

public class GCKeyboard
{
	public static GCKeyboard? CoalescedKeyboard { get; set; }
	public GCKeyboardInput KeyboardInput { get; } = new();
}

public class GCKeyboardInput
{
	public Action<GCKeyboardInput, object?, GCKeyCode, bool>? KeyChangedHandler { get; set; }
}
