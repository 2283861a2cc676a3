/*
 * Small dialog with a public multiline text box for the caller to fill and one Close button; on
 * load it takes its caption and button label from the controller's translations.
 */
using System;
using System.Windows.Forms;

namespace IController
{
    public class FrmInfor : Form
    {
        private IFCController _controller;

        public IFCController controller
        {
            get { return _controller; }
            set { _controller = value; }
        }

        private System.ComponentModel.IContainer components = null;

        private Button btnClose;

        public TextBox txtErrors;

        public FrmInfor(IFCController Controller)
        {
            InitializeComponent();
            _controller = Controller;
        }

        private void setTexts()
        {
            // A missing key or a null controller throws and the catch keeps the captions from
            // InitializeComponent; if the first key fails, the button label is not tried.
            try
            {
                this.Text = controller.translations["Infors"];
                btnClose.Text = controller.translations["Close"];
            }
            catch (Exception)
            {
            }
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void FrmInfor_Load(object sender, EventArgs e)
        {
            setTexts();
        }

        private void InitializeComponent()
        {
            this.txtErrors = new System.Windows.Forms.TextBox();
            this.btnClose = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // txtErrors
            // 
            this.txtErrors.Location = new System.Drawing.Point(12, 12);
            this.txtErrors.Multiline = true;
            this.txtErrors.Name = "txtErrors";
            this.txtErrors.Size = new System.Drawing.Size(488, 186);
            this.txtErrors.TabIndex = 0;
            // 
            // btnClose
            // 
            this.btnClose.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnClose.Location = new System.Drawing.Point(425, 204);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(75, 23);
            this.btnClose.TabIndex = 1;
            this.btnClose.Text = "Close";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // FrmInfor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(512, 237);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.txtErrors);
            this.Name = "FrmInfor";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Infos";
            this.Load += new System.EventHandler(this.FrmInfor_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
