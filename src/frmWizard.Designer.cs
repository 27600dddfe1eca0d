namespace Siemens.Automation.Setup.Inventory.Worker
{
    partial class frmWizard
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmWizard));
            this.components = new System.ComponentModel.Container();
            this.mnuMain = new System.Windows.Forms.MenuStrip();
            this.mnuData = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuDataLoad = new System.Windows.Forms.ToolStripMenuItem();
            this.ctlSplit = new System.Windows.Forms.SplitContainer();
            this.trvProducts = new System.Windows.Forms.TreeView();
            this.ctlImageList = new System.Windows.Forms.ImageList(this.components);
            this.grdComponents = new System.Windows.Forms.DataGridView();
            this.mnuMain.SuspendLayout();
            this.ctlSplit.Panel1.SuspendLayout();
            this.ctlSplit.Panel2.SuspendLayout();
            this.ctlSplit.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grdComponents)).BeginInit();
            this.SuspendLayout();
            // 
            // mnuMain
            // 
            this.mnuMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuData});
            this.mnuMain.Location = new System.Drawing.Point(0, 0);
            this.mnuMain.Name = "mnuMain";
            this.mnuMain.Size = new System.Drawing.Size(1113, 24);
            this.mnuMain.TabIndex = 0;
            this.mnuMain.Text = "Menu";
            // 
            // mnuData
            // 
            this.mnuData.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuDataLoad});
            this.mnuData.Name = "mnuData";
            this.mnuData.Size = new System.Drawing.Size(43, 20);
            this.mnuData.Text = "&Data";
            // 
            // mnuDataLoad
            // 
            this.mnuDataLoad.Name = "mnuDataLoad";
            this.mnuDataLoad.Size = new System.Drawing.Size(189, 22);
            this.mnuDataLoad.Text = "Load Inventory XML...";
            // 
            // ctlSplit
            // 
            this.ctlSplit.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ctlSplit.Location = new System.Drawing.Point(0, 24);
            this.ctlSplit.Name = "ctlSplit";
            // 
            // ctlSplit.Panel1
            // 
            this.ctlSplit.Panel1.Controls.Add(this.trvProducts);
            // 
            // ctlSplit.Panel2
            // 
            this.ctlSplit.Panel2.Controls.Add(this.grdComponents);
            this.ctlSplit.Size = new System.Drawing.Size(1113, 831);
            this.ctlSplit.SplitterDistance = 384;
            this.ctlSplit.TabIndex = 1;
            // 
            // trvProducts
            // 
            this.trvProducts.Dock = System.Windows.Forms.DockStyle.Fill;
            this.trvProducts.ImageIndex = 0;
            this.trvProducts.ImageList = this.ctlImageList;
            this.trvProducts.Location = new System.Drawing.Point(0, 0);
            this.trvProducts.Name = "trvProducts";
            this.trvProducts.SelectedImageIndex = 0;
            this.trvProducts.Size = new System.Drawing.Size(384, 831);
            this.trvProducts.TabIndex = 3;
            // 
            // ctlImageList
            // 
            this.ctlImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ctlImageList.ImageStream")));
            this.ctlImageList.TransparentColor = System.Drawing.Color.Transparent;
            this.ctlImageList.Images.SetKeyName(0, "ICO_PE_SetupNotInstalled.ico");
            this.ctlImageList.Images.SetKeyName(1, "Treeview_Folder_Close.Png");
            this.ctlImageList.Images.SetKeyName(2, "Treeview_Folder_Open.Png");
            // 
            // grdComponents
            // 
            this.grdComponents.AllowUserToAddRows = false;
            this.grdComponents.AllowUserToDeleteRows = false;
            this.grdComponents.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.grdComponents.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grdComponents.Location = new System.Drawing.Point(0, 0);
            this.grdComponents.Name = "grdComponents";
            this.grdComponents.ReadOnly = true;
            this.grdComponents.Size = new System.Drawing.Size(725, 831);
            this.grdComponents.TabIndex = 0;
            // 
            // frmWizard
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1113, 855);
            this.Controls.Add(this.ctlSplit);
            this.Controls.Add(this.mnuMain);
            this.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.mnuMain;
            this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.Name = "frmWizard";
            this.Text = "Installed Software";
            this.mnuMain.ResumeLayout(false);
            this.mnuMain.PerformLayout();
            this.ctlSplit.Panel1.ResumeLayout(false);
            this.ctlSplit.Panel2.ResumeLayout(false);
            this.ctlSplit.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.grdComponents)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.MenuStrip mnuMain;
        private System.Windows.Forms.ToolStripMenuItem mnuData;
        private System.Windows.Forms.ToolStripMenuItem mnuDataLoad;
        private System.Windows.Forms.SplitContainer ctlSplit;
        private System.Windows.Forms.TreeView trvProducts;
        private System.Windows.Forms.DataGridView grdComponents;
        private System.Windows.Forms.ImageList ctlImageList;
    }
}
