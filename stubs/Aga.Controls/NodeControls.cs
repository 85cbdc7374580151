// Stands in for Aga.Controls' node controls (NodeTextBox, NodeCheckBox), which no registry here
// serves: each shows one value of a node's tag, the public field or property named DataPropertyName,
// in its ParentColumn of a TreeViewAdv.
using System;
using System.Drawing;

namespace Aga.Controls.Tree.NodeControls
{
    public abstract class NodeControl
    {
        public string DataPropertyName { get; set; }

        public TreeColumn ParentColumn { get; set; }

        public int LeftMargin { get; set; }

        public bool IncrementalSearchEnabled { get; set; }

        internal object GetValue(TreeNodeAdv node)
        {
            var type = node.Tag?.GetType();
            var field = type?.GetField(DataPropertyName ?? string.Empty);
            if (field != null) return field.GetValue(node.Tag);
            return type?.GetProperty(DataPropertyName ?? string.Empty)?.GetValue(node.Tag, null);
        }

        internal void SetValue(TreeNodeAdv node, object value)
        {
            var type = node.Tag?.GetType();
            var field = type?.GetField(DataPropertyName ?? string.Empty);
            if (field != null) field.SetValue(node.Tag, value);
            else type?.GetProperty(DataPropertyName ?? string.Empty)?.SetValue(node.Tag, value, null);
        }
    }

    public class NodeTextBox : NodeControl
    {
        public StringTrimming Trimming { get; set; }
    }

    /// <summary>
    /// Shows a bool value as the row's check box. When EditEnabled, a click stores the new value in
    /// the tag and raises CheckStateChanged with the node's path.
    /// </summary>
    public class NodeCheckBox : NodeControl
    {
        public event EventHandler<TreePathEventArgs> CheckStateChanged;

        public bool EditEnabled { get; set; }

        internal void OnCheckStateChanged(TreePathEventArgs args)
        {
            CheckStateChanged?.Invoke(this, args);
        }
    }
}
