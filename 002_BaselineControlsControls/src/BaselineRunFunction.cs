/*
 * Runs the function behind its DataContext and reports progress and messages while the run lasts.
 * A run click starts the run only when the DataContext implements IRunFunction. It clears old
 * messages, shows an indeterminate progress bar and disables the button, then passes the
 * function's log to RunAsync. The finally block puts the controls back. Messages published through
 * the event aggregator go to OnEventHandler, which shows them only while the progress bar is
 * visible, and ShowMessage keeps at most five at a time. The help and log buttons open the help
 * PDF for the view model's HelpId and the last log.
 */
using ArcGIS.Desktop.Framework.Contracts;
using ArcGIS.Desktop.Internal.Framework.Controls;
using Baseline.Controls.Common.Interfaces;
using Baseline.Controls.Common.ViewModels;
using Baseline.EventAggregator;
using Baseline.EventAggregator.Events;
using Baseline.Logic;
using Baseline.Logic.Data;
using Baseline.Logic.Helpers;
using Baseline.Logic.Logic;
using Baseline.Logic.Util;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace Baseline.Controls.Controls
{
    /// <summary>
    /// Interaction logic for BaselineRunFunction.xaml
    /// </summary>
    public partial class BaselineRunFunction : UserControl, ISubscriber<MessageEventArgs>
    {
        public static readonly DependencyProperty RunNameProperty = DependencyProperty.Register("RunName", typeof(string), typeof(BaselineRunFunction), new PropertyMetadata("Ok"));
        public string RunName
        {
            get
            {
                return (string)GetValue(RunNameProperty);
            }
            set
            {
                SetValue(RunNameProperty, value);
            }
        }

        public static readonly DependencyProperty HelpVisibilityProperty = DependencyProperty.Register("HelpVisibility", typeof(Visibility), typeof(BaselineRunFunction), new PropertyMetadata(Visibility.Visible));
        public Visibility HelpVisibility
        {
            get
            {
                return (Visibility)GetValue(HelpVisibilityProperty);
            }
            set
            {
                SetValue(HelpVisibilityProperty, value);
            }
        }

        /// <summary>
        /// List&lt;T&gt; does not notify WPF of changes, so every change reassigns
        /// icMessages.ItemsSource, and ShowMessage replaces this list with a new one.
        /// </summary>
        public List<Message> Messages { get; set; } = new();

        public BaselineRunFunction()
        {
            // Registers this instance so OnEventHandler receives every published MessageEventArgs.
            EventAggregator.EventAggregator.Instance.SubsribeEvent(this);
            InitializeComponent();
        }

        private async void OnRunClickAsync(object sender, RoutedEventArgs e)
        {
            var baselineViewModel = DataContext;
            if (baselineViewModel is IRunFunction runFunction)
            {
                // Clearing and rebinding removes the previous run's messages before the new run
                // starts.
                Messages.Clear();
                icMessages.ItemsSource = Messages;

                pbProgress.Visibility = Visibility.Visible;
                pbProgress.IsIndeterminate = true;
                btnRun.IsEnabled = false;

                var log = await runFunction.GetLogAsync();
                try
                {
                    // The dock pane is hidden only when the run returns true, CloseToolAfterRun is
                    // set, and the DataContext is also a DockPane.
                    if (await runFunction.RunAsync(log))
                    {
                        if (LocalSettings.Instance.CloseToolAfterRun && DataContext is DockPane dockpane)
                        {
                            dockpane.Hide();
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogLogic.Instance.Error(ex);
                    ShowMessage("Failed to run function, see the log for more details", MessageType.Error);
                }
                finally
                {
                    // This runs after success and after a caught failure alike, so the progress
                    // bar is hidden again and the button is re-enabled.
                    await Dispatcher.InvokeAsync(() =>
                    {
                        pbProgress.Visibility = Visibility.Hidden;
                        pbProgress.IsIndeterminate = false;
                        btnRun.IsEnabled = true;
                    });
                }
            }
        }

        private void ShowMessage(string message, MessageType type)
        {
            Dispatcher.Invoke(() =>
            {
                if (message != string.Empty)
                {
                    // Four kept plus the new one caps the list at five: with m1 to m5 shown, m2 to
                    // m5 stay and the new message is added. A new list is bound so the display
                    // refreshes, and empty messages are dropped.
                    var items = Messages.TakeLast(4).ToList();
                    items.Add(new Message(message, type));
                    icMessages.ItemsSource = items;
                    Messages = items;
                }
            });
        }

        public void OnEventHandler(MessageEventArgs e)
        {
            // Messages are published from worker threads too, so the controls are read and
            // changed on the UI thread.
            Dispatcher.Invoke(() =>
            {
            // Only a visible progress bar, meaning a run is in progress, lets messages through, so
            // anything published outside a run is ignored. Clear set to true empties the display
            // instead.
            if (pbProgress.Visibility == Visibility.Visible)
            {
                if (e.Clear == false)
                {
                    ShowMessage(e.Message, e.MessageType);
                }
                else
                {
                    icMessages.ItemsSource = new List<Message>();
                    Messages.Clear();
                }
            }
            });
        }

        private void HelpClick(object sender, RoutedEventArgs e)
        {
            var baselineViewModel = DataContext;
            if (baselineViewModel is BaselineToolViewModel view)
            {
                // Opening the PDF runs on a pool thread without being awaited, so the click
                // handler returns at once.
                _ = Task.Run(() => HelpLogic.OpenHelpPdf("Baseline7_Help.pdf", view.HelpId));
            }
        }

        private void OpenLog(object sender, RoutedEventArgs e)
        {
            LogLogic.OpenLastLog();
        }
    }
}
