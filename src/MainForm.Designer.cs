namespace SST
{
    partial class MainForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components                            = new System.ComponentModel.Container();
            this.notifyIcon                            = new System.Windows.Forms.NotifyIcon(this.components);
            this.contextMenuStrip                      = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.storeCurrentPositionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exitToolStripMenuItem                 = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            //
            // notifyIcon
            //
            this.notifyIcon.ContextMenuStrip           = this.contextMenuStrip;
            this.notifyIcon.Text                       = "SST";
            this.notifyIcon.Visible                    = true;
            this.notifyIcon.DoubleClick               += new System.EventHandler(this.notifyIcon_DoubleClick);
            //
            // contextMenuStrip
            //
            this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.storeCurrentPositionToolStripMenuItem,
            this.exitToolStripMenuItem});
            this.contextMenuStrip.Name                 = "contextMenuStrip";
            //
            // storeCurrentPositionToolStripMenuItem
            //
            this.storeCurrentPositionToolStripMenuItem.Name   = "storeCurrentPositionToolStripMenuItem";
            this.storeCurrentPositionToolStripMenuItem.Text   = "Store Current Position";
            this.storeCurrentPositionToolStripMenuItem.Click += new System.EventHandler(Utils.storeCurrentPositionToolStripMenuItem_Click);
            //
            // exitToolStripMenuItem
            //
            this.exitToolStripMenuItem.Name            = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Text            = "Exit";
            this.exitToolStripMenuItem.Click          += new System.EventHandler(this.exitToolStripMenuItem_Click);
            //
            // MainForm
            //
            this.ClientSize                            = new System.Drawing.Size(284, 61);
            this.ContextMenuStrip                      = this.contextMenuStrip;
            this.Name                                  = "MainForm";
            this.Text                                  = "SST";
            this.Shown                                += new System.EventHandler(this.MainForm_Shown);
            this.Resize                               += new System.EventHandler(this.MainForm_Resize);
            this.FormClosing                          += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.contextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.NotifyIcon        notifyIcon;
        private System.Windows.Forms.ContextMenuStrip  contextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem storeCurrentPositionToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
    }
}
