namespace LanveVio
{
    partial class LorroviaWndControl
    {
        /// <summary> 
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 组件设计器生成的代码

        /// <summary> 
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LorroviaWndControl));
            this.imageListPick = new System.Windows.Forms.ImageList(this.components);
            this.SuspendLayout();
            // 
            // imageListPick
            // 
            this.imageListPick.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListPick.ImageStream")));
            this.imageListPick.TransparentColor = System.Drawing.Color.Transparent;
            this.imageListPick.Images.SetKeyName(0, "1.bmp");
            // 
            // LorroviaWndControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.BackColor = System.Drawing.Color.White;
            this.ImageDrawBack = ((System.Drawing.Bitmap)(resources.GetObject("$this.ImageDrawBack")));
            this.Name = "EzdWndControl";
            this.Size = new System.Drawing.Size(313, 261);
            this.Load += new System.EventHandler(this.EzdWndControl_Load);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ImageList imageListPick;



    }
}
