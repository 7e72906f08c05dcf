/*
 * Holds a fixed name and an on/off flag, and raises PropertyChanged on each write to Enabled so
 * that bound views refresh.
 */
using System.ComponentModel;

namespace Baseline.Controls.Controls.Items
{
    public class CheckBoxItem : INotifyPropertyChanged
    {
        private bool enabled;

        public string Name { get; }

        /// <summary>
        /// The event fires on every assignment, even when the value does not change.
        /// </summary>
        public bool Enabled { get { return enabled; } set { enabled = value; this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(this.Enabled))); } }

        public event PropertyChangedEventHandler PropertyChanged;

        public CheckBoxItem(string name, bool enabled)
        {
            this.Name = name;
            this.Enabled = enabled;
        }
    }
}
