//
// STAND-IN: the XAML user interface of UWP (Windows.UI.Xaml controls, ContentDialog, MessageDialog,
// the file pickers) cannot be had here.  These classes render nothing (headless): a ContentDialog
// raises Loaded when shown and its ShowAsync ends when it is hidden, a MessageDialog writes its title
// and content to the standard error stream and answers with its first command (as a user pressing
// Enter), a picker picks no file (as a user cancelling), and with no UI thread to dispatch on a
// DispatcherTimer never ticks.  Tests press a button through its automation peer.  Only the members
// that the UWP licensing library's dialogs call are here.
//
using System.Collections.Generic;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Storage;
using Windows.UI.Core;
using Windows.UI.Popups;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace Windows.Foundation
{
    /// <summary>
    /// An event handler with a typed sender
    /// </summary>
    public delegate void TypedEventHandler<TSender, TResult>(TSender sender, TResult args);
}

namespace Windows.UI.Core
{
    /// <summary>
    /// The window of the app
    /// </summary>
    public sealed class CoreWindow
    {
        /// <summary>
        /// The mouse pointer shown over the window
        /// </summary>
        public CoreCursor PointerCursor { get; set; }
    }

    /// <summary>
    /// A mouse pointer
    /// </summary>
    public sealed class CoreCursor
    {
        /// <summary>
        /// Create a pointer of a kind
        /// </summary>
        public CoreCursor(CoreCursorType type, uint id)
        {
        }
    }

    /// <summary>
    /// The kinds of mouse pointers
    /// </summary>
    public enum CoreCursorType
    {
        /// <summary>The arrow</summary>
        Arrow,
        /// <summary>The wait pointer</summary>
        Wait
    }
}

namespace Windows.UI.Xaml
{
    /// <summary>
    /// The window of the app
    /// </summary>
    public sealed class Window
    {
        /// <summary>
        /// The window of the running app
        /// </summary>
        public static Window Current { get; } = new Window();

        /// <summary>
        /// The core window
        /// </summary>
        public CoreWindow CoreWindow { get; } = new CoreWindow();
    }

    /// <summary>
    /// The data of a routed event
    /// </summary>
    public class RoutedEventArgs : global::System.EventArgs
    {
    }

    /// <summary>
    /// The handler of a routed event
    /// </summary>
    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    /// <summary>
    /// A timer that ticks on the UI thread (here there is none, so it never ticks)
    /// </summary>
    public sealed class DispatcherTimer
    {
        /// <summary>
        /// The time between ticks
        /// </summary>
        public global::System.TimeSpan Interval { get; set; }

        /// <summary>
        /// Raised at each tick
        /// </summary>
        public event global::System.EventHandler<object> Tick
        {
            add { }
            remove { }
        }

        /// <summary>
        /// Start ticking
        /// </summary>
        public void Start()
        {
        }

        /// <summary>
        /// Stop ticking
        /// </summary>
        public void Stop()
        {
        }
    }
}

namespace Windows.UI.Xaml.Navigation
{
    /// <summary>
    /// The data of a navigation (the dialogs import this namespace and use nothing of it)
    /// </summary>
    public sealed class NavigationEventArgs
    {
    }
}

namespace Windows.UI.Xaml.Controls
{
    /// <summary>
    /// A dialog shown over the app
    /// </summary>
    public class ContentDialog
    {
        private TaskCompletionSource<ContentDialogResult> _shown;

        /// <summary>
        /// Raised when the dialog is shown
        /// </summary>
        public event RoutedEventHandler Loaded;

        /// <summary>
        /// Raised when the dialog is about to close
        /// </summary>
        public event TypedEventHandler<ContentDialog, ContentDialogClosingEventArgs> Closing;

        /// <summary>
        /// Show the dialog; the task ends when it closes
        /// </summary>
        public Task<ContentDialogResult> ShowAsync()
        {
            _shown = new TaskCompletionSource<ContentDialogResult>();
            Loaded?.Invoke(this, new RoutedEventArgs());
            return _shown.Task;
        }

        /// <summary>
        /// Close the dialog unless a Closing handler cancels it
        /// </summary>
        public void Hide()
        {
            ContentDialogClosingEventArgs args = new ContentDialogClosingEventArgs();
            Closing?.Invoke(this, args);
            if (!args.Cancel && _shown != null)
            {
                _shown.TrySetResult(ContentDialogResult.None);
            }
        }
    }

    /// <summary>
    /// The data of the Closing event
    /// </summary>
    public sealed class ContentDialogClosingEventArgs
    {
        /// <summary>
        /// Set to keep the dialog open
        /// </summary>
        public bool Cancel { get; set; }
    }

    /// <summary>
    /// The button a dialog was closed with
    /// </summary>
    public enum ContentDialogResult
    {
        /// <summary>None (the dialog was hidden)</summary>
        None
    }

    /// <summary>
    /// A text label
    /// </summary>
    public sealed class TextBlock
    {
        /// <summary>
        /// The text
        /// </summary>
        public string Text { get; set; }
    }

    /// <summary>
    /// A text box
    /// </summary>
    public sealed class TextBox
    {
        private string _text = "";

        /// <summary>
        /// The text; a change raises <see cref="TextChanged"/>
        /// </summary>
        public string Text
        {
            get { return _text; }
            set
            {
                if (_text == (value ?? "")) return;
                _text = value ?? "";
                TextChanged?.Invoke(this, new TextChangedEventArgs());
            }
        }

        /// <summary>
        /// Whether the text can hold line breaks
        /// </summary>
        public bool AcceptsReturn { get; set; }

        /// <summary>
        /// Whether the user cannot edit the text
        /// </summary>
        public bool IsReadOnly { get; set; }

        /// <summary>
        /// Raised when the text changes
        /// </summary>
        public event TextChangedEventHandler TextChanged;

        /// <summary>
        /// Select all the text
        /// </summary>
        public void SelectAll()
        {
        }
    }

    /// <summary>
    /// The data of the TextChanged event
    /// </summary>
    public sealed class TextChangedEventArgs : RoutedEventArgs
    {
    }

    /// <summary>
    /// The handler of the TextChanged event
    /// </summary>
    public delegate void TextChangedEventHandler(object sender, TextChangedEventArgs e);

    /// <summary>
    /// A button
    /// </summary>
    public sealed class Button
    {
        /// <summary>
        /// Whether the button can be pressed
        /// </summary>
        public bool IsEnabled { get; set; } = true;

        /// <summary>
        /// Raised when the button is pressed
        /// </summary>
        public event RoutedEventHandler Click;

        internal void OnClick()
        {
            Click?.Invoke(this, new RoutedEventArgs());
        }
    }

    /// <summary>
    /// A panel of controls
    /// </summary>
    public sealed class StackPanel
    {
    }
}

namespace Windows.UI.Xaml.Automation.Peers
{
    /// <summary>
    /// The automation peer of a button, with which tests press it
    /// </summary>
    public sealed class ButtonAutomationPeer
    {
        private Button _owner;

        /// <summary>
        /// Create the peer of a button
        /// </summary>
        public ButtonAutomationPeer(Button owner)
        {
            _owner = owner;
        }

        /// <summary>
        /// Press the button (a disabled button cannot be pressed)
        /// </summary>
        public void Invoke()
        {
            if (!_owner.IsEnabled) throw new global::System.InvalidOperationException("The button is not enabled");
            _owner.OnClick();
        }
    }
}

namespace Windows.UI.Popups
{
    /// <summary>
    /// A message box
    /// </summary>
    public sealed class MessageDialog
    {
        private string _content;
        private string _title;

        /// <summary>
        /// Create a message box
        /// </summary>
        public MessageDialog(string content, string title)
        {
            _content = content;
            _title = title;
        }

        /// <summary>
        /// Its buttons
        /// </summary>
        public IList<IUICommand> Commands { get; } = new List<IUICommand>();

        /// <summary>
        /// Show the message; the answer is the first command (a Close command when there is none)
        /// </summary>
        public Task<IUICommand> ShowAsync()
        {
            global::System.Console.Error.WriteLine(_title);
            global::System.Console.Error.WriteLine(_content);
            return Task.FromResult(Commands.Count > 0 ? Commands[0] : new UICommand("Close"));
        }
    }

    /// <summary>
    /// A command of a message box
    /// </summary>
    public interface IUICommand
    {
        /// <summary>
        /// The ID of the command
        /// </summary>
        object Id { get; set; }
    }

    /// <summary>
    /// A command of a message box
    /// </summary>
    public sealed class UICommand : IUICommand
    {
        /// <summary>
        /// Create a command with a label
        /// </summary>
        public UICommand(string label)
        {
        }

        /// <summary>
        /// Create a command with a label, a handler and an ID
        /// </summary>
        public UICommand(string label, UICommandInvokedHandler action, object commandId)
        {
            Id = commandId;
        }

        /// <summary>
        /// The ID of the command
        /// </summary>
        public object Id { get; set; }
    }

    /// <summary>
    /// The handler of a command
    /// </summary>
    public delegate void UICommandInvokedHandler(IUICommand command);
}

namespace Windows.Storage.Pickers
{
    /// <summary>
    /// The dialog to choose a file to save
    /// </summary>
    public sealed class FileSavePicker
    {
        /// <summary>
        /// The extension given to a file named without one
        /// </summary>
        public string DefaultFileExtension { get; set; }

        /// <summary>
        /// The text of the button that saves
        /// </summary>
        public string CommitButtonText { get; set; }

        /// <summary>
        /// The file name suggested
        /// </summary>
        public string SuggestedFileName { get; set; }

        /// <summary>
        /// The kinds of files offered, by name, with their extensions
        /// </summary>
        public IDictionary<string, IList<string>> FileTypeChoices { get; } = new Dictionary<string, IList<string>>();

        /// <summary>
        /// Let the user choose a file (null when none is chosen)
        /// </summary>
        public Task<StorageFile> PickSaveFileAsync()
        {
            return Task.FromResult<StorageFile>(null);
        }
    }

    /// <summary>
    /// The dialog to choose a file to open
    /// </summary>
    public sealed class FileOpenPicker
    {
        /// <summary>
        /// The text of the button that opens
        /// </summary>
        public string CommitButtonText { get; set; }

        /// <summary>
        /// The extensions of the files shown
        /// </summary>
        public IList<string> FileTypeFilter { get; } = new List<string>();

        /// <summary>
        /// Let the user choose a file (null when none is chosen)
        /// </summary>
        public Task<StorageFile> PickSingleFileAsync()
        {
            return Task.FromResult<StorageFile>(null);
        }
    }
}
