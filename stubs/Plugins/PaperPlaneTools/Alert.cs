// Stand-in for PaperPlaneTools' native alert dialog (PaperPlaneTools.Alert): Show prints the title, message and buttons
// to stdout, and the dialog waits until the host picks a button with Alert.HostChoose.
using System;
using System.Collections.Generic;
using System.Linq;

namespace PaperPlaneTools
{
    public interface IAlertPlatformOptions { }

    public class AlertIOSOptions : IAlertPlatformOptions
    {
        public Alert.ButtonType PreferableButton { get; set; }
        public Alert.ButtonType[] ButtonsAddOrder { get; set; }
    }

    public class Alert
    {
        public enum ButtonType { Positive, Negative, Neutral }

        readonly string title, message;
        readonly Dictionary<ButtonType, (string label, Action action)> buttons = new Dictionary<ButtonType, (string, Action)>();

        // The dialog on screen, or null.
        static Alert current;

        public Alert(string title, string message) { this.title = title; this.message = message; }

        public Alert SetPositiveButton(string label, Action action = null) { buttons[ButtonType.Positive] = (label, action); return this; }
        public Alert SetNegativeButton(string label, Action action = null) { buttons[ButtonType.Negative] = (label, action); return this; }
        public Alert SetNeutralButton(string label, Action action = null) { buttons[ButtonType.Neutral] = (label, action); return this; }

        /// <summary>Platform presentation options; they change nothing here.</summary>
        public Alert AddOptions(IAlertPlatformOptions option) => this;

        public void Show()
        {
            current = this;
            Console.WriteLine("[Alert] " + title + (string.IsNullOrEmpty(message) ? "" : " - " + message) + " [" + string.Join("] [", buttons.Values.Select(b => b.label)) + "]");
        }

        /// <summary>Host API (not the plug-in's): presses the button of the shown dialog whose label is given; false when
        /// no dialog is shown or it has no such button.</summary>
        public static bool HostChoose(string buttonLabel)
        {
            Alert a = current;
            if (a == null) return false;
            foreach (var b in a.buttons.Values)
            {
                if (b.label != buttonLabel) continue;
                current = null;
                Console.WriteLine("[Alert] chosen: " + buttonLabel);
                b.action?.Invoke();
                return true;
            }
            return false;
        }
    }
}
