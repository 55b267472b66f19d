namespace LanveVio
{
    partial class LorroviaPenParamCtrl
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.qPropertyGridCtrl1 = new JczControl.JPropertyGrid.JPropertyGridCtrl();
            this.SuspendLayout();
            // 
            // qPropertyGridCtrl1
            // 
            this.qPropertyGridCtrl1.BackColor = System.Drawing.SystemColors.Window;
            this.qPropertyGridCtrl1.CategoryForeColor = System.Drawing.SystemColors.WindowText;
            this.qPropertyGridCtrl1.CategorySplitterColor = System.Drawing.SystemColors.ControlDark;
            this.qPropertyGridCtrl1.CommandsActiveLinkColor = System.Drawing.SystemColors.Control;
            this.qPropertyGridCtrl1.CommandsBackColor = System.Drawing.SystemColors.WindowText;
            this.qPropertyGridCtrl1.CommandsDisabledLinkColor = System.Drawing.SystemColors.GradientActiveCaption;
            this.qPropertyGridCtrl1.CommandsForeColor = System.Drawing.SystemColors.ControlDark;
            this.qPropertyGridCtrl1.CommandsLinkColor = System.Drawing.Color.White;
            this.qPropertyGridCtrl1.DocCommentDescription.AutoEllipsis = true;
            this.qPropertyGridCtrl1.DocCommentDescription.Cursor = System.Windows.Forms.Cursors.Default;
            this.qPropertyGridCtrl1.DocCommentDescription.Location = new System.Drawing.Point(3, 19);
            this.qPropertyGridCtrl1.DocCommentDescription.Name = "";
            this.qPropertyGridCtrl1.DocCommentDescription.Size = new System.Drawing.Size(266, 36);
            this.qPropertyGridCtrl1.DocCommentDescription.TabIndex = 1;
            this.qPropertyGridCtrl1.DocCommentImage = null;
            this.qPropertyGridCtrl1.DocCommentTitle.Cursor = System.Windows.Forms.Cursors.Default;
            this.qPropertyGridCtrl1.DocCommentTitle.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Bold);
            this.qPropertyGridCtrl1.DocCommentTitle.Location = new System.Drawing.Point(3, 3);
            this.qPropertyGridCtrl1.DocCommentTitle.Name = "";
            this.qPropertyGridCtrl1.DocCommentTitle.Size = new System.Drawing.Size(266, 16);
            this.qPropertyGridCtrl1.DocCommentTitle.TabIndex = 0;
            this.qPropertyGridCtrl1.DocCommentTitle.UseMnemonic = false;
            this.qPropertyGridCtrl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.qPropertyGridCtrl1.LineColor = System.Drawing.SystemColors.ControlLight;
            this.qPropertyGridCtrl1.Location = new System.Drawing.Point(0, 0);
            this.qPropertyGridCtrl1.Name = "qPropertyGridCtrl1";
            this.qPropertyGridCtrl1.PropertySort = System.Windows.Forms.PropertySort.Categorized;
            this.qPropertyGridCtrl1.Size = new System.Drawing.Size(204, 410);
            this.qPropertyGridCtrl1.TabIndex = 2;
            this.qPropertyGridCtrl1.ToolbarVisible = false;
            this.qPropertyGridCtrl1.ToolStrip.AccessibleName = "工具栏";
            this.qPropertyGridCtrl1.ToolStrip.AccessibleRole = System.Windows.Forms.AccessibleRole.ToolBar;
            this.qPropertyGridCtrl1.ToolStrip.AllowMerge = false;
            this.qPropertyGridCtrl1.ToolStrip.AutoSize = false;
            this.qPropertyGridCtrl1.ToolStrip.BackColor = System.Drawing.SystemColors.Window;
            this.qPropertyGridCtrl1.ToolStrip.CanOverflow = false;
            this.qPropertyGridCtrl1.ToolStrip.Dock = System.Windows.Forms.DockStyle.None;
            this.qPropertyGridCtrl1.ToolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.qPropertyGridCtrl1.ToolStrip.Location = new System.Drawing.Point(0, 0);
            this.qPropertyGridCtrl1.ToolStrip.Name = "";
            this.qPropertyGridCtrl1.ToolStrip.Padding = new System.Windows.Forms.Padding(2, 0, 1, 0);
            this.qPropertyGridCtrl1.ToolStrip.TabIndex = 1;
            this.qPropertyGridCtrl1.ToolStrip.TabStop = true;
            this.qPropertyGridCtrl1.ToolStrip.Text = "PropertyGridToolBar";
            this.qPropertyGridCtrl1.ToolStrip.Visible = false;
            this.qPropertyGridCtrl1.Click += new System.EventHandler(this.qPropertyGridCtrl1_Click);
            // 
            // LorroviaPenParamCtrl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.qPropertyGridCtrl1);
            this.Name = "LorroviaPenParamCtrl";
            this.Size = new System.Drawing.Size(204, 410);
            this.Load += new System.EventHandler(this.PenParamCtrl_Load);
            this.Resize += new System.EventHandler(this.PenParamCtrl_Resize);
            this.ResumeLayout(false);

        }

        private JczControl.JPropertyGrid.JPropertyGridCtrl qPropertyGridCtrl1;
    }
}
