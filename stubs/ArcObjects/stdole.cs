// Stand-in for the OLE automation types (stdole) that the project's code calls.
using System;

namespace stdole
{
    public partial interface IFont
    {
        string Name { get; set; }
    }

    public partial interface IFontDisp { }

    public partial class StdFontClass : IFont, IFontDisp
    {
        public string Name { get; set; }
    }
}
