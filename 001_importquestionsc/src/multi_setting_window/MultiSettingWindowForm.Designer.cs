namespace import_questions_c.multi_setting_window
{
    partial class MultiSettingWindowForm
    {
        private System.ComponentModel.IContainer components = null;

        private EO.WebBrowser.WinForm.WebControl webControl1;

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
            this.webControl1 = new EO.WebBrowser.WinForm.WebControl();
            this.multiSettingWebView = new EO.WebBrowser.WebView();
            this.SuspendLayout();
            // 
            // webControl1
            // 
            this.webControl1.BackColor = System.Drawing.Color.White;
            this.webControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.webControl1.Location = new System.Drawing.Point(0, 0);
            this.webControl1.Name = "webControl1";
            this.webControl1.Size = new System.Drawing.Size(1011, 536);
            this.webControl1.TabIndex = 0;
            this.webControl1.Text = "webControl1";
            this.webControl1.WebView = this.multiSettingWebView;
            // 
            // MultiSettingWindowForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1011, 536);
            this.Controls.Add(this.webControl1);
            this.Name = "MultiSettingWindowForm";
            this.Text = "试题信息";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MultiSettingWindowForm_FormClosing);
            this.ResumeLayout(false);
        }
    }
}
