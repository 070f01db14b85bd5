/*
 * Shows a window whose button starts the Steamworks wrapper through the shared SWManager, writes
 * success or a failure hint into a read-only text box, and shuts the wrapper down again on the
 * same click.
 */
namespace SteamWorksWrapper 
{
    using System;
    using System.Drawing;
    using System.ComponentModel;
    using System.Windows.Forms;

    class Form1 : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Label statusLabel;
        private System.Windows.Forms.TextBox statusBox;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        public Form1()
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
            this.button1 = new System.Windows.Forms.Button();
            this.statusLabel = new System.Windows.Forms.Label();
            this.statusBox = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(27, 23);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(120, 56);
            this.button1.TabIndex = 0;
            this.button1.Text = "Call Steam init";
            this.button1.Click += new System.EventHandler(this.button1_Click);
            
            // 
            // statusLabel
            // 
            this.statusLabel.AutoSize = true;
            this.statusLabel.Location = new System.Drawing.Point(24, 96);
            this.statusLabel.Name = "statusLabel";
            this.statusLabel.Size = new System.Drawing.Size(37, 13);
            this.statusLabel.TabIndex = 1;
            this.statusLabel.Text = "Status";
            
            // 
            // statusBox
            // 
            this.statusBox.Location = new System.Drawing.Point(27, 124);
            this.statusBox.Multiline = true;
            this.statusBox.Name = "statusBox";
            this.statusBox.ReadOnly = true;
            this.statusBox.Size = new System.Drawing.Size(519, 171);
            this.statusBox.TabIndex = 2;
            
            // 
            // Form1
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(576, 322);
            this.Controls.Add(this.statusBox);
            this.Controls.Add(this.statusLabel);
            this.Controls.Add(this.button1);
            this.Name = "Form1";
            this.Text = "Form1";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
		#endregion

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main() 
        {
            System.Windows.Forms.Application.Run( new Form1() );
        }

        private void button1_Click(object sender, EventArgs e)
        {
            SWManager sw = SWManager.instance();

            // Both launchSteam and doInitCEG are false, so init skips the restart check and CEG
            // setup and only calls the native Init when Steam does not already report itself
            // initialized.
            bool bSuccess = sw.init(false, false, 241600);

            // Short-circuits, so isInited is only asked when init returned true; it re-reads the
            // native state, because init can return true without calling the native Init.
            bSuccess = bSuccess && sw.isInited();

            statusBox.Text = bSuccess ? 
                "SteamWorks inited!" : 
                "SteamWorks failed.  Steam must be running for program to " + 
                    "run and the steam_appid.txt must be same place as " + 
                    "executable for debugging purposes";

            // Runs on every click whatever the outcome; init has already set m_initCalled, so this
            // always reaches the native Shutdown.
            sw.shutdown();
        }
    }
}
