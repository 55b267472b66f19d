namespace LanveVio
{
    partial class JczLogWndControl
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
            this.SuspendLayout();
            // 
            // JczLogWndControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.DoubleBuffered = true;
            this.Name = "CQLogWndControl";
            this.Size = new System.Drawing.Size(445, 386);
            this.Load += new System.EventHandler(this.CQLogWndControl_Load);
            this.SizeChanged += new System.EventHandler(this.CQLogWndControl_SizeChanged);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.CQLogWndControl_Paint);
            this.MouseWheel += new System.Windows.Forms.MouseEventHandler(this.OnMouseWheel);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnMouseDown);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.OnMouseMove);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.OnMouseUp);
            this.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.OnMouseDoubleClick);
            this.ResumeLayout(false);
        }
    }
}
