/*
 * Pairs a display title with any object; GetItemAsLayer hands back that object only when it is a
 * Layer.
 */
using ArcGIS.Desktop.Mapping;

namespace Baseline.Logic.Data;

public class BaselineComboItem
{
    public string Title { get; set; }

    public object Item { get; set; }

    public BaselineComboItem(string title, object item)
    {
        Title = title;
        Item = item;
    }

    public object GetItemAsLayer()
    {
        // Any item that is not a Layer, including a null Item, yields null.
        if (Item is Layer item)
        {
            return item;
        }

        return null;
    }
}
