// STAND-IN: the two WPF members that BaseExchangeModel (001) uses, Clipboard.SetText and
// UserControl. WPF needs a Windows target and does not run on this machine; this clipboard keeps
// the text in this process, and UserControl is an empty control class.
namespace System.Windows
{
    /// <summary>
    /// The process's own clipboard text.
    /// </summary>
    public static class Clipboard
    {
        private static string text = string.Empty;

        public static void SetText(string text) => Clipboard.text = text ?? throw new ArgumentNullException(nameof(text));

        public static string GetText() => text;
    }
}

namespace System.Windows.Controls
{
    /// <summary>
    /// A control that a connector's filter view derives from.
    /// </summary>
    public class UserControl
    {
    }
}
