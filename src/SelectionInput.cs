/*
 * Static flags recording whether Option and Shift are currently held down.
 */
namespace Stereomonoizer;

internal static class SelectionInput
{
	public static bool Option;
	public static bool Shift;
}
