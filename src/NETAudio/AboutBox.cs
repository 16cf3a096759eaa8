/*
 * Fixed-size About dialog with four text labels, all built by the designer method below; the
 * constructor only calls InitializeComponent, and the player opens it modally from its info
 * button.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using ZeroconfService;
using Un4seen.Bass;
using Un4seen.Bass.AddOn.Tags;
using Un4seen.Bass.AddOn.Wma;

namespace NETAudio
{
    /// <summary>
    /// Summary description for AboutBox.
    /// </summary>
    public class AboutBox : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label productNameLabel;
        private System.Windows.Forms.Label copyrighLabel1;
        private System.Windows.Forms.Label mainTitle;
        private System.Windows.Forms.Label label3;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// The label fields stay null until InitializeComponent has run.
        /// </summary>
        public AboutBox()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // The designer container is released only on a disposing call and only if it was
            // created; the base form is disposed either way.
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AboutBox));
            this.productNameLabel = new System.Windows.Forms.Label();
            this.copyrighLabel1 = new System.Windows.Forms.Label();
            this.mainTitle = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // productNameLabel
            // 
            this.productNameLabel.BackColor = System.Drawing.SystemColors.Control;
            this.productNameLabel.Font = new System.Drawing.Font("Elephant", 30F);
            this.productNameLabel.ForeColor = System.Drawing.SystemColors.InfoText;
            this.productNameLabel.Location = new System.Drawing.Point(14, -2);
            this.productNameLabel.Name = "productNameLabel";
            this.productNameLabel.Size = new System.Drawing.Size(202, 48);
            this.productNameLabel.TabIndex = 1;
            this.productNameLabel.Text = "NETAudio";
            this.productNameLabel.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            // 
            // copyrighLabel1
            // 
            this.copyrighLabel1.BackColor = System.Drawing.SystemColors.Control;
            this.copyrighLabel1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.copyrighLabel1.ForeColor = System.Drawing.SystemColors.InfoText;
            this.copyrighLabel1.Location = new System.Drawing.Point(27, 44);
            this.copyrighLabel1.Name = "copyrighLabel1";
            this.copyrighLabel1.Size = new System.Drawing.Size(176, 31);
            this.copyrighLabel1.TabIndex = 3;
            this.copyrighLabel1.Text = "BASS licensed to Jordan Sample";
            this.copyrighLabel1.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            // 
            // mainTitle
            // 
            this.mainTitle.BackColor = System.Drawing.SystemColors.Control;
            this.mainTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.mainTitle.ForeColor = System.Drawing.SystemColors.InfoText;
            this.mainTitle.Location = new System.Drawing.Point(21, 31);
            this.mainTitle.Name = "mainTitle";
            this.mainTitle.Size = new System.Drawing.Size(184, 12);
            this.mainTitle.TabIndex = 2;
            this.mainTitle.Text = "NETAudio";
            this.mainTitle.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            // 
            // label3
            // 
            this.label3.BackColor = System.Drawing.SystemColors.Control;
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label3.ForeColor = System.Drawing.SystemColors.InfoText;
            this.label3.Location = new System.Drawing.Point(21, 95);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(184, 12);
            this.label3.TabIndex = 4;
            this.label3.Text = "Program written by:";
            this.label3.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            // 
            // AboutBox
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(227, 131);
            this.Controls.Add(this.productNameLabel);
            this.Controls.Add(this.copyrighLabel1);
            this.Controls.Add(this.mainTitle);
            this.Controls.Add(this.label3);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AboutBox";
            this.ShowInTaskbar = false;
            this.Text = "About NETAudio";
            this.ResumeLayout(false);

        }
        #endregion
    }
}
