namespace BmsSabunSuggester
{
    partial class Form1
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
            this.btnCopy = new System.Windows.Forms.Button();
            this.listBox1 = new System.Windows.Forms.ListBox();
            this.btnLoad = new System.Windows.Forms.Button();
            this.labelDropedInfo = new System.Windows.Forms.Label();
            this.labelSelectedInfo = new System.Windows.Forms.Label();
            this.buttonSave = new System.Windows.Forms.Button();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.labelStatus = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // btnCopy
            // 
            this.btnCopy.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.btnCopy.Font = new System.Drawing.Font("Osaka", 9F);
            this.btnCopy.Location = new System.Drawing.Point(411, 202);
            this.btnCopy.Name = "btnCopy";
            this.btnCopy.Size = new System.Drawing.Size(225, 23);
            this.btnCopy.TabIndex = 4;
            this.btnCopy.Text = "ここへインストール";
            this.btnCopy.UseVisualStyleBackColor = true;
            this.btnCopy.Click += new System.EventHandler(this.btnCopy_Click);
            // 
            // listBox1
            // 
            this.listBox1.AllowDrop = true;
            this.listBox1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.listBox1.Font = new System.Drawing.Font("Osaka", 9F);
            this.listBox1.FormattingEnabled = true;
            this.listBox1.ItemHeight = 15;
            this.listBox1.Location = new System.Drawing.Point(15, 42);
            this.listBox1.Name = "listBox1";
            this.listBox1.Size = new System.Drawing.Size(621, 154);
            this.listBox1.TabIndex = 3;
            this.listBox1.DragOver += new System.Windows.Forms.DragEventHandler(this.listBox1_DragOver);
            this.listBox1.SelectedIndexChanged += new System.EventHandler(this.listBox1_SelectedIndexChanged);
            this.listBox1.DragDrop += new System.Windows.Forms.DragEventHandler(this.listBox1_DragDrop);
            // 
            // btnLoad
            // 
            this.btnLoad.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.btnLoad.Font = new System.Drawing.Font("Osaka", 9F);
            this.btnLoad.Location = new System.Drawing.Point(411, 355);
            this.btnLoad.Name = "btnLoad";
            this.btnLoad.Size = new System.Drawing.Size(225, 23);
            this.btnLoad.TabIndex = 5;
            this.btnLoad.Text = "BMSディレクトリ情報 読み込み";
            this.btnLoad.UseVisualStyleBackColor = true;
            this.btnLoad.Click += new System.EventHandler(this.btnLoad_Click);
            // 
            // labelDropedInfo
            // 
            this.labelDropedInfo.AutoSize = true;
            this.labelDropedInfo.Font = new System.Drawing.Font("Osaka", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.labelDropedInfo.Location = new System.Drawing.Point(12, 9);
            this.labelDropedInfo.Name = "labelDropedInfo";
            this.labelDropedInfo.Size = new System.Drawing.Size(140, 15);
            this.labelDropedInfo.TabIndex = 0;
            this.labelDropedInfo.Text = "落とされたBMSファイル";
            // 
            // labelSelectedInfo
            // 
            this.labelSelectedInfo.AutoSize = true;
            this.labelSelectedInfo.Font = new System.Drawing.Font("Osaka", 9F);
            this.labelSelectedInfo.Location = new System.Drawing.Point(12, 199);
            this.labelSelectedInfo.Name = "labelSelectedInfo";
            this.labelSelectedInfo.Size = new System.Drawing.Size(296, 15);
            this.labelSelectedInfo.TabIndex = 1;
            this.labelSelectedInfo.Text = "選ばれたディレクトリに含まれるBMSファイルの情報";
            // 
            // buttonSave
            // 
            this.buttonSave.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.buttonSave.Font = new System.Drawing.Font("Osaka", 9F);
            this.buttonSave.Location = new System.Drawing.Point(411, 384);
            this.buttonSave.Name = "buttonSave";
            this.buttonSave.Size = new System.Drawing.Size(225, 23);
            this.buttonSave.TabIndex = 6;
            this.buttonSave.Text = "BMSディレクトリ情報 保存";
            this.buttonSave.UseVisualStyleBackColor = true;
            this.buttonSave.Click += new System.EventHandler(this.buttonSave_Click);
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.FileName = "openFileDialog1";
            // 
            // labelStatus
            // 
            this.labelStatus.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.labelStatus.AutoSize = true;
            this.labelStatus.BackColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.labelStatus.Font = new System.Drawing.Font("Osaka", 9F);
            this.labelStatus.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.labelStatus.Location = new System.Drawing.Point(12, 380);
            this.labelStatus.Name = "labelStatus";
            this.labelStatus.Size = new System.Drawing.Size(127, 30);
            this.labelStatus.TabIndex = 2;
            this.labelStatus.Text = "ステータスメッセージ\r\nなの。";
            // 
            // Form1
            // 
            this.AllowDrop = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(648, 419);
            this.Controls.Add(this.listBox1);
            this.Controls.Add(this.buttonSave);
            this.Controls.Add(this.btnLoad);
            this.Controls.Add(this.btnCopy);
            this.Controls.Add(this.labelStatus);
            this.Controls.Add(this.labelSelectedInfo);
            this.Controls.Add(this.labelDropedInfo);
            this.Name = "Form1";
            this.Text = "BMS差分譜面のインストール先を探してくれるソフト";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.DragDrop += new System.Windows.Forms.DragEventHandler(this.listBox1_DragDrop);
            this.DragOver += new System.Windows.Forms.DragEventHandler(this.listBox1_DragOver);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Button btnCopy;
        private System.Windows.Forms.ListBox listBox1;
        private System.Windows.Forms.Button btnLoad;
        private System.Windows.Forms.Label labelDropedInfo;
        private System.Windows.Forms.Label labelSelectedInfo;
        private System.Windows.Forms.Button buttonSave;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private System.Windows.Forms.SaveFileDialog saveFileDialog1;
        private System.Windows.Forms.Label labelStatus;
    }
}
