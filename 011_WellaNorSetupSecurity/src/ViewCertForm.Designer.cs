namespace WellaNor.Setup.Security
{
    public partial class ViewCertForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.RichTextBox internetInformationServiceViewCertRichTextBox;
        private System.Windows.Forms.Button internetInformationServiceViewCertButton;
        private System.Windows.Forms.Label internetInformationServiceViewCertInfoLabel;
        private System.Windows.Forms.Label internetInformationServiceViewCertIssuedToLabel;
        private System.Windows.Forms.Label internetInformationServiceViewCertIssuedByLabel;
        private System.Windows.Forms.Label internetInformationServiceViewCertValidFromLabel;
        public System.Windows.Forms.Label internetInformationServiceViewCertIssuedToTextLabel;
        public System.Windows.Forms.Label internetInformationServiceViewCertIssuedByTextLabel;
        public System.Windows.Forms.Label internetInformationServiceViewCertValidFromTextLabel;
        public System.Windows.Forms.Label internetInformationServiceViewCertFriendlyNameLabel;
        public System.Windows.Forms.Label internetInformationServiceViewCertThumbprintLabel;
        public System.Windows.Forms.Label internetInformationServiceViewCertFriendlyNameTextLabel;
        public System.Windows.Forms.Label internetInformationServiceViewCertThumbprintTextLabel;
        #region Windows Form Designer generated code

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

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.internetInformationServiceViewCertRichTextBox = new System.Windows.Forms.RichTextBox();
            this.internetInformationServiceViewCertButton = new System.Windows.Forms.Button();
            this.internetInformationServiceViewCertInfoLabel = new System.Windows.Forms.Label();
            this.internetInformationServiceViewCertIssuedToLabel = new System.Windows.Forms.Label();
            this.internetInformationServiceViewCertIssuedByLabel = new System.Windows.Forms.Label();
            this.internetInformationServiceViewCertValidFromLabel = new System.Windows.Forms.Label();
            this.internetInformationServiceViewCertIssuedToTextLabel = new System.Windows.Forms.Label();
            this.internetInformationServiceViewCertIssuedByTextLabel = new System.Windows.Forms.Label();
            this.internetInformationServiceViewCertValidFromTextLabel = new System.Windows.Forms.Label();
            this.internetInformationServiceViewCertFriendlyNameLabel = new System.Windows.Forms.Label();
            this.internetInformationServiceViewCertThumbprintLabel = new System.Windows.Forms.Label();
            this.internetInformationServiceViewCertFriendlyNameTextLabel = new System.Windows.Forms.Label();
            this.internetInformationServiceViewCertThumbprintTextLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // internetInformationServiceViewCertRichTextBox
            // 
            this.internetInformationServiceViewCertRichTextBox.BackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.internetInformationServiceViewCertRichTextBox.Location = new System.Drawing.Point(12, 12);
            this.internetInformationServiceViewCertRichTextBox.Name = "internetInformationServiceViewCertRichTextBox";
            this.internetInformationServiceViewCertRichTextBox.ReadOnly = true;
            this.internetInformationServiceViewCertRichTextBox.Size = new System.Drawing.Size(430, 320);
            this.internetInformationServiceViewCertRichTextBox.TabIndex = 1;
            this.internetInformationServiceViewCertRichTextBox.Text = "";
            // 
            // internetInformationServiceViewCertButton
            // 
            this.internetInformationServiceViewCertButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.internetInformationServiceViewCertButton.Location = new System.Drawing.Point(367, 344);
            this.internetInformationServiceViewCertButton.Name = "internetInformationServiceViewCertButton";
            this.internetInformationServiceViewCertButton.Size = new System.Drawing.Size(75, 23);
            this.internetInformationServiceViewCertButton.TabIndex = 0;
            this.internetInformationServiceViewCertButton.Text = "OK";
            this.internetInformationServiceViewCertButton.UseVisualStyleBackColor = true;
            // 
            // internetInformationServiceViewCertInfoLabel
            // 
            this.internetInformationServiceViewCertInfoLabel.AutoSize = true;
            this.internetInformationServiceViewCertInfoLabel.BackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.internetInformationServiceViewCertInfoLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.internetInformationServiceViewCertInfoLabel.Location = new System.Drawing.Point(58, 71);
            this.internetInformationServiceViewCertInfoLabel.Name = "internetInformationServiceViewCertInfoLabel";
            this.internetInformationServiceViewCertInfoLabel.Size = new System.Drawing.Size(158, 16);
            this.internetInformationServiceViewCertInfoLabel.TabIndex = 2;
            this.internetInformationServiceViewCertInfoLabel.Text = "Certificate Information";
            // 
            // internetInformationServiceViewCertIssuedToLabel
            // 
            this.internetInformationServiceViewCertIssuedToLabel.AutoSize = true;
            this.internetInformationServiceViewCertIssuedToLabel.BackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.internetInformationServiceViewCertIssuedToLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.internetInformationServiceViewCertIssuedToLabel.Location = new System.Drawing.Point(58, 159);
            this.internetInformationServiceViewCertIssuedToLabel.Name = "internetInformationServiceViewCertIssuedToLabel";
            this.internetInformationServiceViewCertIssuedToLabel.Size = new System.Drawing.Size(63, 13);
            this.internetInformationServiceViewCertIssuedToLabel.TabIndex = 3;
            this.internetInformationServiceViewCertIssuedToLabel.Text = "Issued to:";
            // 
            // internetInformationServiceViewCertIssuedByLabel
            // 
            this.internetInformationServiceViewCertIssuedByLabel.AutoSize = true;
            this.internetInformationServiceViewCertIssuedByLabel.BackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.internetInformationServiceViewCertIssuedByLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.internetInformationServiceViewCertIssuedByLabel.Location = new System.Drawing.Point(58, 187);
            this.internetInformationServiceViewCertIssuedByLabel.Name = "internetInformationServiceViewCertIssuedByLabel";
            this.internetInformationServiceViewCertIssuedByLabel.Size = new System.Drawing.Size(65, 13);
            this.internetInformationServiceViewCertIssuedByLabel.TabIndex = 4;
            this.internetInformationServiceViewCertIssuedByLabel.Text = "Issued by:";
            // 
            // internetInformationServiceViewCertValidFromLabel
            // 
            this.internetInformationServiceViewCertValidFromLabel.AutoSize = true;
            this.internetInformationServiceViewCertValidFromLabel.BackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.internetInformationServiceViewCertValidFromLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.internetInformationServiceViewCertValidFromLabel.Location = new System.Drawing.Point(58, 216);
            this.internetInformationServiceViewCertValidFromLabel.Name = "internetInformationServiceViewCertValidFromLabel";
            this.internetInformationServiceViewCertValidFromLabel.Size = new System.Drawing.Size(67, 13);
            this.internetInformationServiceViewCertValidFromLabel.TabIndex = 5;
            this.internetInformationServiceViewCertValidFromLabel.Text = "Valid from:";
            // 
            // internetInformationServiceViewCertIssuedToTextLabel
            // 
            this.internetInformationServiceViewCertIssuedToTextLabel.AutoSize = true;
            this.internetInformationServiceViewCertIssuedToTextLabel.BackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.internetInformationServiceViewCertIssuedToTextLabel.Location = new System.Drawing.Point(155, 159);
            this.internetInformationServiceViewCertIssuedToTextLabel.Name = "internetInformationServiceViewCertIssuedToTextLabel";
            this.internetInformationServiceViewCertIssuedToTextLabel.Size = new System.Drawing.Size(47, 13);
            this.internetInformationServiceViewCertIssuedToTextLabel.TabIndex = 6;
            this.internetInformationServiceViewCertIssuedToTextLabel.Text = " Issue to";
            // 
            // internetInformationServiceViewCertIssuedByTextLabel
            // 
            this.internetInformationServiceViewCertIssuedByTextLabel.AutoSize = true;
            this.internetInformationServiceViewCertIssuedByTextLabel.BackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.internetInformationServiceViewCertIssuedByTextLabel.Location = new System.Drawing.Point(155, 188);
            this.internetInformationServiceViewCertIssuedByTextLabel.Name = "internetInformationServiceViewCertIssuedByTextLabel";
            this.internetInformationServiceViewCertIssuedByTextLabel.Size = new System.Drawing.Size(46, 13);
            this.internetInformationServiceViewCertIssuedByTextLabel.TabIndex = 7;
            this.internetInformationServiceViewCertIssuedByTextLabel.Text = "Issue by";
            // 
            // internetInformationServiceViewCertValidFromTextLabel
            // 
            this.internetInformationServiceViewCertValidFromTextLabel.AutoSize = true;
            this.internetInformationServiceViewCertValidFromTextLabel.BackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.internetInformationServiceViewCertValidFromTextLabel.Location = new System.Drawing.Point(155, 217);
            this.internetInformationServiceViewCertValidFromTextLabel.Name = "internetInformationServiceViewCertValidFromTextLabel";
            this.internetInformationServiceViewCertValidFromTextLabel.Size = new System.Drawing.Size(53, 13);
            this.internetInformationServiceViewCertValidFromTextLabel.TabIndex = 8;
            this.internetInformationServiceViewCertValidFromTextLabel.Text = "Valid from";
            // 
            // internetInformationServiceViewCertFriendlyNameLabel
            // 
            this.internetInformationServiceViewCertFriendlyNameLabel.AutoSize = true;
            this.internetInformationServiceViewCertFriendlyNameLabel.BackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.internetInformationServiceViewCertFriendlyNameLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.internetInformationServiceViewCertFriendlyNameLabel.Location = new System.Drawing.Point(58, 104);
            this.internetInformationServiceViewCertFriendlyNameLabel.Name = "internetInformationServiceViewCertFriendlyNameLabel";
            this.internetInformationServiceViewCertFriendlyNameLabel.Size = new System.Drawing.Size(89, 13);
            this.internetInformationServiceViewCertFriendlyNameLabel.TabIndex = 9;
            this.internetInformationServiceViewCertFriendlyNameLabel.Text = "Friendly name:";
            // 
            // internetInformationServiceViewCertThumbprintLabel
            // 
            this.internetInformationServiceViewCertThumbprintLabel.AutoSize = true;
            this.internetInformationServiceViewCertThumbprintLabel.BackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.internetInformationServiceViewCertThumbprintLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.internetInformationServiceViewCertThumbprintLabel.Location = new System.Drawing.Point(58, 132);
            this.internetInformationServiceViewCertThumbprintLabel.Name = "internetInformationServiceViewCertThumbprintLabel";
            this.internetInformationServiceViewCertThumbprintLabel.Size = new System.Drawing.Size(74, 13);
            this.internetInformationServiceViewCertThumbprintLabel.TabIndex = 10;
            this.internetInformationServiceViewCertThumbprintLabel.Text = "Thumbprint:";
            // 
            // internetInformationServiceViewCertFriendlyNameTextLabel
            // 
            this.internetInformationServiceViewCertFriendlyNameTextLabel.AutoSize = true;
            this.internetInformationServiceViewCertFriendlyNameTextLabel.BackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.internetInformationServiceViewCertFriendlyNameTextLabel.Location = new System.Drawing.Point(155, 106);
            this.internetInformationServiceViewCertFriendlyNameTextLabel.Name = "internetInformationServiceViewCertFriendlyNameTextLabel";
            this.internetInformationServiceViewCertFriendlyNameTextLabel.Size = new System.Drawing.Size(72, 13);
            this.internetInformationServiceViewCertFriendlyNameTextLabel.TabIndex = 11;
            this.internetInformationServiceViewCertFriendlyNameTextLabel.Text = "Friendly name";
            // 
            // internetInformationServiceViewCertThumbprintTextLabel
            // 
            this.internetInformationServiceViewCertThumbprintTextLabel.AutoSize = true;
            this.internetInformationServiceViewCertThumbprintTextLabel.BackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.internetInformationServiceViewCertThumbprintTextLabel.Location = new System.Drawing.Point(155, 133);
            this.internetInformationServiceViewCertThumbprintTextLabel.Name = "internetInformationServiceViewCertThumbprintTextLabel";
            this.internetInformationServiceViewCertThumbprintTextLabel.Size = new System.Drawing.Size(60, 13);
            this.internetInformationServiceViewCertThumbprintTextLabel.TabIndex = 12;
            this.internetInformationServiceViewCertThumbprintTextLabel.Text = "Thumbprint";
            // 
            // ViewCertForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(454, 377);
            this.Controls.Add(this.internetInformationServiceViewCertThumbprintTextLabel);
            this.Controls.Add(this.internetInformationServiceViewCertFriendlyNameTextLabel);
            this.Controls.Add(this.internetInformationServiceViewCertThumbprintLabel);
            this.Controls.Add(this.internetInformationServiceViewCertFriendlyNameLabel);
            this.Controls.Add(this.internetInformationServiceViewCertValidFromTextLabel);
            this.Controls.Add(this.internetInformationServiceViewCertIssuedByTextLabel);
            this.Controls.Add(this.internetInformationServiceViewCertIssuedToTextLabel);
            this.Controls.Add(this.internetInformationServiceViewCertValidFromLabel);
            this.Controls.Add(this.internetInformationServiceViewCertIssuedByLabel);
            this.Controls.Add(this.internetInformationServiceViewCertIssuedToLabel);
            this.Controls.Add(this.internetInformationServiceViewCertInfoLabel);
            this.Controls.Add(this.internetInformationServiceViewCertButton);
            this.Controls.Add(this.internetInformationServiceViewCertRichTextBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(470, 415);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(470, 415);
            this.Name = "ViewCertForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Certificate Information";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
