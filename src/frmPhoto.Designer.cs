namespace PhotoEditor
{
    partial class frmPhoto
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
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.tsslMsg = new System.Windows.Forms.ToolStripStatusLabel();
            this.tsslID = new System.Windows.Forms.ToolStripStatusLabel();
            this.picView = new System.Windows.Forms.PictureBox();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.tsmiPastePic = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiLocaPicFile = new System.Windows.Forms.ToolStripMenuItem();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.statusStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picView)).BeginInit();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // statusStrip1
            // 
            this.statusStrip1.ImageScalingSize = new System.Drawing.Size(32, 32);
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsslMsg,
            this.tsslID});
            this.statusStrip1.Location = new System.Drawing.Point(0, 609);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(764, 36);
            this.statusStrip1.TabIndex = 2;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // tsslMsg
            // 
            this.tsslMsg.Name = "tsslMsg";
            this.tsslMsg.Size = new System.Drawing.Size(62, 31);
            this.tsslMsg.Text = "消息";
            // 
            // tsslID
            // 
            this.tsslID.Name = "tsslID";
            this.tsslID.Size = new System.Drawing.Size(62, 31);
            this.tsslID.Text = "标识";
            // 
            // picView
            // 
            this.picView.ContextMenuStrip = this.contextMenuStrip1;
            this.picView.BackColor = System.Drawing.Color.FromArgb(224, 224, 224);
            this.picView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.picView.Location = new System.Drawing.Point(0, 0);
            this.picView.Name = "picView";
            this.picView.Size = new System.Drawing.Size(764, 609);
            this.picView.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.picView.TabIndex = 12;
            this.picView.TabStop = false;
            this.picView.DragDrop += new System.Windows.Forms.DragEventHandler(this.frmPhoto_DragDrop);
            this.picView.DragEnter += new System.Windows.Forms.DragEventHandler(this.frmPhoto_DragEnter);
            this.picView.DoubleClick += new System.EventHandler(this.picView_DoubleClick);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.ImageScalingSize = new System.Drawing.Size(32, 32);
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiPastePic,
            this.tsmiLocaPicFile});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(185, 76);
            // 
            // tsmiPastePic
            // 
            this.tsmiPastePic.Name = "tsmiPastePic";
            this.tsmiPastePic.Size = new System.Drawing.Size(184, 36);
            this.tsmiPastePic.Text = "粘贴图片";
            this.tsmiPastePic.Click += new System.EventHandler(this.tsmiPastePic_Click);
            // 
            // tsmiLocaPicFile
            // 
            this.tsmiLocaPicFile.Name = "tsmiLocaPicFile";
            this.tsmiLocaPicFile.Size = new System.Drawing.Size(184, 36);
            this.tsmiLocaPicFile.Text = "本地文件";
            this.tsmiLocaPicFile.Click += new System.EventHandler(this.tsmiLocaPicFile_Click);
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.FileName = "openFileDialog1";
            // 
            // frmPhoto
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(12F, 24F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(764, 645);
            this.Controls.Add(this.picView);
            this.Controls.Add(this.statusStrip1);
            this.Name = "frmPhoto";
            this.Text = "图片上传";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmPhoto_FormClosing);
            this.Load += new System.EventHandler(this.frmPhoto_Load);
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picView)).EndInit();
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel tsslMsg;
        private System.Windows.Forms.ToolStripStatusLabel tsslID;
        private System.Windows.Forms.PictureBox picView;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem tsmiPastePic;
        private System.Windows.Forms.ToolStripMenuItem tsmiLocaPicFile;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
    }
}
