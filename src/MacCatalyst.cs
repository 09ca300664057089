/*
 * Holds static callback slots for keyboard and menu actions, which stay null until assigned, plus
 * a gesture delegate that allows simultaneous recognition.
 */
using System;
using Foundation;
using UIKit;

namespace Stereomonoizer
{
    internal static class MacKeyboard
    {
        public static Action? OnSpace;
        public static Action? OnDelete;
        public static Action? OnSelectAll;
        public static Action? OnDeselectAll;
        public static Action<int, bool>? OnMoveSelection;
        public static Action<bool>? OnOptionChanged;
        public static bool IsEditingText;
    }

    internal sealed class SimultaneousTapDelegate : UIGestureRecognizerDelegate
    {
        /// <summary>
        /// Returning true for every pair lets this recognizer fire together with any other, so
        /// neither blocks the other.
        /// </summary>
        public override bool ShouldRecognizeSimultaneously(UIGestureRecognizer gestureRecognizer, UIGestureRecognizer otherGestureRecognizer) => true;
    }

    internal static class MacMenu
    {
        public static Action? OnAbout, OnPreferences, OnLicense, OnCheckUpdates, OnHelp;
    }
}
