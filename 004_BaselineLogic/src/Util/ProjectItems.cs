/*
 * Holds process-wide shared state in static members: a History collection that can be observed for
 * changes, the active item and name, and the last log text.
 */
using Baseline.Logic.Data;

using System.Collections.ObjectModel;

namespace Baseline.Logic.Util;
public static class ProjectItems
{
	public static ObservableCollection<BaselineComboItem> History { get; } = new();
	private static string _activeItem = string.Empty;
	private static string _activeName = string.Empty;
	private static string _lastLog = string.Empty;

	public static event EventHandler? ActiveItemChanged;
	public static event EventHandler? ActiveNameChanged;

	public static string? LastLog { get => _lastLog; set => _lastLog = value; }
	public static string ActiveItem
	{
		get => _activeItem;
		set
		{
			_activeItem = value;
			// The event fires on every assignment, even when the value is unchanged, and its
			// sender is null because there is no instance.
			ActiveItemChanged?.Invoke(null, new());
		}
	}
	public static string ActiveName
	{
		get => _activeName;
		set
		{
			_activeName = value;
			ActiveNameChanged?.Invoke(null, new());
		}
	}
	public static void AddItem(BaselineComboItem item) => History.Add(item);
	public static void AddItem(string title, object item) => History.Add(new BaselineComboItem(title, item));
}
