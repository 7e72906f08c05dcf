using Baseline.Logic.Data;
using System;

namespace Baseline.Controls.Common.Events
{
    /// <summary>
    /// Raised by FileSelect when its selection changes: the chosen item (a map layer or a history
    /// entry), or null when a path was typed or browsed, and the path shown.
    /// </summary>
    public class FileSelectedEventArgs : EventArgs
    {
        public BaselineComboItem? Item { get; }

        public string File { get; }

        public FileSelectedEventArgs(BaselineComboItem? item, string file)
        {
            Item = item;
            File = file;
        }
    }
}
