using System;

namespace XbimXplorer.Control
{
    /// <summary>
    /// One row of the project panel or the inspector: a named value under a property set
    /// heading. A row that is not read-only hands the typed text to HandleValueChange, which
    /// returns the text to show.
    /// </summary>
    public class PropertyItem
    {
        public string PropertySetName { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
        public bool IsReadOnlyLabel { get; set; } = true;
        public int IfcLabel { get; set; }
        public Func<string, string> HandleValueChange { get; set; }
    }
}
