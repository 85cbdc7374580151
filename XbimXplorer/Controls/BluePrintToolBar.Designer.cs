namespace XbimXplorer.Controls
{
    partial class BluePrintToolBar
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
            this._toolbar = new System.Windows.Forms.ToolStrip();
            this._expandAllButton = new System.Windows.Forms.ToolStripButton();
            this._toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this._initialStateButton = new System.Windows.Forms.ToolStripButton();
            this._colapseParentButton = new System.Windows.Forms.ToolStripButton();
            this._toolbar.SuspendLayout();
            this.SuspendLayout();
            // 
            // _toolbar
            // 
            this._toolbar.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this._toolbar.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._expandAllButton,
            this._toolStripSeparator1,
            this._initialStateButton,
            this._colapseParentButton});
            this._toolbar.Location = new System.Drawing.Point(0, 0);
            this._toolbar.Name = "_toolbar";
            this._toolbar.Padding = new System.Windows.Forms.Padding(2, 0, 2, 2);
            this._toolbar.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this._toolbar.Size = new System.Drawing.Size(434, 35);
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
            this._expandAllButton.Size = new System.Drawing.Size(34, 28);
            this._expandAllButton.Text = "Expandir Todos";
            // 
            // _toolStripSeparator1
            // 
            this._toolStripSeparator1.Name = "_toolStripSeparator1";
            this._toolStripSeparator1.Size = new System.Drawing.Size(6, 33);
            // 
            // _initialStateButton
            // 
            this._initialStateButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._initialStateButton.Image = global::XbimXplorer.Properties.Resources.Default_all;
            this._initialStateButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._initialStateButton.Name = "_initialStateButton";
            this._initialStateButton.Size = new System.Drawing.Size(34, 28);
            this._initialStateButton.Text = "Visualização Padrão";
            // 
            // _colapseParentButton
            // 
            this._colapseParentButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._colapseParentButton.Enabled = false;
            this._colapseParentButton.Image = global::XbimXplorer.Properties.Resources.Default_Grey_all;
            this._colapseParentButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._colapseParentButton.Name = "_colapseParentButton";
            this._colapseParentButton.Size = new System.Drawing.Size(34, 28);
            this._colapseParentButton.Text = "Contrair";
            // 
            // BluePrintToolBar
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._toolbar);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "BluePrintToolBar";
            this.Size = new System.Drawing.Size(434, 37);
            this._toolbar.ResumeLayout(false);
            this._toolbar.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ToolStrip _toolbar;
        private System.Windows.Forms.ToolStripButton _expandAllButton;
        private System.Windows.Forms.ToolStripSeparator _toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton _initialStateButton;
        private System.Windows.Forms.ToolStripButton _colapseParentButton;
    }
}
