namespace XbimXplorer.Controls
{
    partial class IfcTree
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(IfcTree));
            this._tree = new Aga.Controls.Tree.TreeViewAdv();
            this._typeCol = new Aga.Controls.Tree.TreeColumn();
            this._nameCol = new Aga.Controls.Tree.TreeColumn();
            this._idCol = new Aga.Controls.Tree.TreeColumn();
            this._renderNode = new Aga.Controls.Tree.NodeControls.NodeCheckBox();
            this._typeNode = new Aga.Controls.Tree.NodeControls.NodeTextBox();
            this._nameNode = new Aga.Controls.Tree.NodeControls.NodeTextBox();
            this._idNode = new Aga.Controls.Tree.NodeControls.NodeTextBox();
            this._boderPanel = new System.Windows.Forms.Panel();
            this._treePanel = new System.Windows.Forms.Panel();
            this._toolbar = new System.Windows.Forms.ToolStrip();
            this._expandAllButton = new System.Windows.Forms.ToolStripButton();
            this._collapseAllButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this._initialStateButton = new System.Windows.Forms.ToolStripButton();
            this._colapseParentButton = new System.Windows.Forms.ToolStripButton();
            this._contextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this._colunmsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._typeColMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._nameColMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._idColMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._boderPanel.SuspendLayout();
            this._treePanel.SuspendLayout();
            this._toolbar.SuspendLayout();
            this._contextMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // _tree
            // 
            this._tree.BackColor = System.Drawing.Color.White;
            this._tree.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this._tree.Columns.Add(this._typeCol);
            this._tree.Columns.Add(this._nameCol);
            this._tree.Columns.Add(this._idCol);
            this._tree.DefaultToolTipProvider = null;
            this._tree.Dock = System.Windows.Forms.DockStyle.Fill;
            this._tree.DragDropMarkColor = System.Drawing.Color.Black;
            this._tree.FullRowSelect = true;
            this._tree.FullRowSelectActiveColor = System.Drawing.SystemColors.Highlight;
            this._tree.FullRowSelectInactiveColor = System.Drawing.SystemColors.GradientInactiveCaption;
            this._tree.Indent = 10;
            this._tree.LineColor = System.Drawing.Color.FromArgb(((int)(((byte)(218)))), ((int)(((byte)(218)))), ((int)(((byte)(218)))));
            this._tree.LoadOnDemand = true;
            this._tree.Location = new System.Drawing.Point(0, 0);
            this._tree.Margin = new System.Windows.Forms.Padding(92, 6, 5, 6);
            this._tree.Model = null;
            this._tree.Name = "_tree";
            this._tree.NodeControls.Add(this._renderNode);
            this._tree.NodeControls.Add(this._typeNode);
            this._tree.NodeControls.Add(this._nameNode);
            this._tree.NodeControls.Add(this._idNode);
            this._tree.NodeFilter = null;
            this._tree.RowHeight = 18;
            this._tree.SelectedNode = null;
            this._tree.Size = new System.Drawing.Size(793, 676);
            this._tree.TabIndex = 1;
            this._tree.UseColumns = true;
            this._tree.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Tree_MouseDown);
            // 
            // _typeCol
            // 
            this._typeCol.Header = "Tipo";
            this._typeCol.Sortable = true;
            this._typeCol.SortOrder = System.Windows.Forms.SortOrder.None;
            this._typeCol.TooltipText = null;
            this._typeCol.Width = 180;
            // 
            // _nameCol
            // 
            this._nameCol.Header = "Nome";
            this._nameCol.Sortable = true;
            this._nameCol.SortOrder = System.Windows.Forms.SortOrder.None;
            this._nameCol.TooltipText = null;
            this._nameCol.Width = 150;
            // 
            // _idCol
            // 
            this._idCol.Header = "Id";
            this._idCol.IsVisible = false;
            this._idCol.Sortable = true;
            this._idCol.SortOrder = System.Windows.Forms.SortOrder.None;
            this._idCol.TooltipText = null;
            this._idCol.Width = 56;
            // 
            // _renderNode
            // 
            this._renderNode.DataPropertyName = "Render";
            this._renderNode.EditEnabled = true;
            this._renderNode.IncrementalSearchEnabled = true;
            this._renderNode.LeftMargin = 3;
            this._renderNode.ParentColumn = this._typeCol;
            // 
            // _typeNode
            // 
            this._typeNode.DataPropertyName = "IfcType";
            this._typeNode.IncrementalSearchEnabled = true;
            this._typeNode.LeftMargin = 3;
            this._typeNode.ParentColumn = this._typeCol;
            this._typeNode.Trimming = System.Drawing.StringTrimming.EllipsisCharacter;
            // 
            // _nameNode
            // 
            this._nameNode.DataPropertyName = "IfcName";
            this._nameNode.IncrementalSearchEnabled = true;
            this._nameNode.LeftMargin = 3;
            this._nameNode.ParentColumn = this._nameCol;
            this._nameNode.Trimming = System.Drawing.StringTrimming.EllipsisCharacter;
            // 
            // _idNode
            // 
            this._idNode.DataPropertyName = "IfcLabel";
            this._idNode.IncrementalSearchEnabled = true;
            this._idNode.LeftMargin = 3;
            this._idNode.ParentColumn = this._idCol;
            this._idNode.Trimming = System.Drawing.StringTrimming.EllipsisCharacter;
            // 
            // _boderPanel
            // 
            this._boderPanel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(172)))), ((int)(((byte)(172)))), ((int)(((byte)(172)))));
            this._boderPanel.Controls.Add(this._treePanel);
            this._boderPanel.Controls.Add(this._toolbar);
            this._boderPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._boderPanel.Location = new System.Drawing.Point(0, 0);
            this._boderPanel.Margin = new System.Windows.Forms.Padding(5, 6, 5, 6);
            this._boderPanel.Name = "_boderPanel";
            this._boderPanel.Padding = new System.Windows.Forms.Padding(2);
            this._boderPanel.Size = new System.Drawing.Size(797, 724);
            this._boderPanel.TabIndex = 2;
            // 
            // _treePanel
            // 
            this._treePanel.Controls.Add(this._tree);
            this._treePanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._treePanel.Location = new System.Drawing.Point(2, 46);
            this._treePanel.Margin = new System.Windows.Forms.Padding(5, 6, 5, 6);
            this._treePanel.Name = "_treePanel";
            this._treePanel.Size = new System.Drawing.Size(793, 676);
            this._treePanel.TabIndex = 3;
            // 
            // _toolbar
            // 
            this._toolbar.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this._toolbar.ImageScalingSize = new System.Drawing.Size(28, 28);
            this._toolbar.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._expandAllButton,
            this._collapseAllButton,
            this.toolStripSeparator1,
            this._initialStateButton,
            this._colapseParentButton});
            this._toolbar.Location = new System.Drawing.Point(2, 2);
            this._toolbar.Name = "_toolbar";
            this._toolbar.Padding = new System.Windows.Forms.Padding(2, 0, 2, 2);
            this._toolbar.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this._toolbar.Size = new System.Drawing.Size(793, 44);
            this._toolbar.TabIndex = 2;
            // 
            // _expandAllButton
            // 
            this._expandAllButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._expandAllButton.Image = global::XbimXplorer.Properties.Resources.Expand_all;
            this._expandAllButton.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this._expandAllButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._expandAllButton.Name = "_expandAllButton";
            this._expandAllButton.Padding = new System.Windows.Forms.Padding(1, 0, 0, 1);
            this._expandAllButton.Size = new System.Drawing.Size(40, 36);
            this._expandAllButton.Text = "Expandir Todos";
            this._expandAllButton.Click += new System.EventHandler(this.ExpandAllButton_Click);
            // 
            // _collapseAllButton
            // 
            this._collapseAllButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._collapseAllButton.Image = ((System.Drawing.Image)(resources.GetObject("_collapseAllButton.Image")));
            this._collapseAllButton.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this._collapseAllButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._collapseAllButton.Name = "_collapseAllButton";
            this._collapseAllButton.Size = new System.Drawing.Size(40, 36);
            this._collapseAllButton.Text = "Contrair Todos";
            this._collapseAllButton.Click += new System.EventHandler(this.CollapseAllButton_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 42);
            // 
            // _initialStateButton
            // 
            this._initialStateButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._initialStateButton.Image = global::XbimXplorer.Properties.Resources.Default_all;
            this._initialStateButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._initialStateButton.Name = "_initialStateButton";
            this._initialStateButton.Size = new System.Drawing.Size(40, 36);
            this._initialStateButton.Text = "Visualização Padrão";
            this._initialStateButton.Click += new System.EventHandler(this.InitialStateButton_Click);
            // 
            // _colapseParentButton
            // 
            this._colapseParentButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._colapseParentButton.Enabled = false;
            this._colapseParentButton.Image = global::XbimXplorer.Properties.Resources.Default_Grey_all;
            this._colapseParentButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._colapseParentButton.Name = "_colapseParentButton";
            this._colapseParentButton.Size = new System.Drawing.Size(40, 36);
            this._colapseParentButton.Text = "Contrair";
            this._colapseParentButton.Click += new System.EventHandler(this.ColapseParentButton_Click);
            // 
            // _contextMenu
            // 
            this._contextMenu.ImageScalingSize = new System.Drawing.Size(24, 24);
            this._contextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._colunmsMenuItem});
            this._contextMenu.Name = "_contextMenu";
            this._contextMenu.Size = new System.Drawing.Size(161, 40);
            // 
            // _colunmsMenuItem
            // 
            this._colunmsMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._typeColMenuItem,
            this._nameColMenuItem,
            this._idColMenuItem});
            this._colunmsMenuItem.Name = "_colunmsMenuItem";
            this._colunmsMenuItem.Size = new System.Drawing.Size(160, 36);
            this._colunmsMenuItem.Text = "Colunas";
            // 
            // _typeColMenuItem
            // 
            this._typeColMenuItem.Checked = true;
            this._typeColMenuItem.CheckOnClick = true;
            this._typeColMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this._typeColMenuItem.Name = "_typeColMenuItem";
            this._typeColMenuItem.Size = new System.Drawing.Size(188, 40);
            this._typeColMenuItem.Text = "Tipo";
            this._typeColMenuItem.CheckStateChanged += new System.EventHandler(this.ColunmsMenuItem_CheckStateChanged);
            // 
            // _nameColMenuItem
            // 
            this._nameColMenuItem.Checked = true;
            this._nameColMenuItem.CheckOnClick = true;
            this._nameColMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this._nameColMenuItem.Name = "_nameColMenuItem";
            this._nameColMenuItem.Size = new System.Drawing.Size(188, 40);
            this._nameColMenuItem.Text = "Nome";
            this._nameColMenuItem.CheckStateChanged += new System.EventHandler(this.ColunmsMenuItem_CheckStateChanged);
            // 
            // _idColMenuItem
            // 
            this._idColMenuItem.CheckOnClick = true;
            this._idColMenuItem.Name = "_idColMenuItem";
            this._idColMenuItem.Size = new System.Drawing.Size(188, 40);
            this._idColMenuItem.Text = "Id";
            this._idColMenuItem.CheckStateChanged += new System.EventHandler(this.ColunmsMenuItem_CheckStateChanged);
            // 
            // IfcTree
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(11F, 24F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._boderPanel);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "IfcTree";
            this.Size = new System.Drawing.Size(797, 724);
            this._boderPanel.ResumeLayout(false);
            this._boderPanel.PerformLayout();
            this._treePanel.ResumeLayout(false);
            this._toolbar.ResumeLayout(false);
            this._toolbar.PerformLayout();
            this._contextMenu.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private Aga.Controls.Tree.TreeViewAdv _tree;
        private Aga.Controls.Tree.TreeColumn _typeCol;
        private Aga.Controls.Tree.TreeColumn _nameCol;
        private Aga.Controls.Tree.NodeControls.NodeTextBox _typeNode;
        private Aga.Controls.Tree.NodeControls.NodeTextBox _nameNode;
        private Aga.Controls.Tree.NodeControls.NodeCheckBox _renderNode;
        private System.Windows.Forms.Panel _boderPanel;
        private Aga.Controls.Tree.TreeColumn _idCol;
        private Aga.Controls.Tree.NodeControls.NodeTextBox _idNode;
        private System.Windows.Forms.ContextMenuStrip _contextMenu;
        private System.Windows.Forms.ToolStripMenuItem _colunmsMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _typeColMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _nameColMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _idColMenuItem;
        private System.Windows.Forms.ToolStrip _toolbar;
        private System.Windows.Forms.ToolStripButton _expandAllButton;
        private System.Windows.Forms.ToolStripButton _collapseAllButton;
        private System.Windows.Forms.Panel _treePanel;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton _initialStateButton;
        private System.Windows.Forms.ToolStripButton _colapseParentButton;
    }
}
