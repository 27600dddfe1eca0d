/*
 * A viewer that lets the user pick an inventory XML file and turns it into a graph of parts with
 * InventoryHelper.CreatePartsGraph. Editions and their products are shown in a tree. Each tree
 * node keeps its part in Tag. Selecting or clicking a node reads that part back and fills the grid
 * with the setup units found anywhere below it, sorted by name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using Siemens.Automation.Setup.Core;
using Siemens.Automation.Setup.Sia.Engine.Inventory;
using Siemens.Automation.Setup.Inventory.Worker.Grid;

namespace Siemens.Automation.Setup.Inventory.Worker
{
    /// <summary>
    /// This is an application-wizard to be used when the inventory user-interface is not available or not wanted.
    /// </summary>
    public class frmWizard : Form
    {
        private System.ComponentModel.IContainer components;
        private MenuStrip mnuMain;
        private ToolStripMenuItem mnuData;
        private ToolStripMenuItem mnuDataLoad;
        private SplitContainer ctlSplit;
        private TreeView trvProducts;
        private DataGridView grdComponents;
        /// <summary>
        /// Holds the folder images that LoadData looks up by key for edition nodes.
        /// </summary>
        private ImageList ctlImageList;

        /// <summary>
        /// Initializes a new instance of the <see cref="frmWizard"/> class.
        /// </summary>
        public frmWizard()
        {
            InitializeComponent();

            // Keeps the selected node highlighted while focus is in the grid, so the user can see
            // which node the grid belongs to.
            this.trvProducts.HideSelection = false;

            this.grdComponents.AutoGenerateColumns = false;
            // Only Name, Version and Release become grid columns, bound by DataPropertyName; the
            // table's UniqueId column stays hidden. Name fills the remaining width, and the other
            // two size to their content.
            List<DataGridColumnDecorator> columnDescriptions = new List<DataGridColumnDecorator>
            {
                new DataGridColumnDecorator("Name") { AutoSizeMode= DataGridViewAutoSizeColumnMode.Fill },
                new DataGridColumnDecorator("Version") { AutoSizeMode= DataGridViewAutoSizeColumnMode.AllCells },
                new DataGridColumnDecorator("Release") { AutoSizeMode= DataGridViewAutoSizeColumnMode.AllCells },
            };
            DataGridColumnDecorator.DecorateGrid(this.grdComponents, columnDescriptions);

            this.mnuDataLoad.Click += new EventHandler(mnuDataLoad_Click);
            // Clicking an already selected node raises no AfterSelect, so the mouse-click handler
            // is what refreshes the grid in that case. SelectNode rebuilds the table from scratch,
            // so running it twice for one click gives the same result.
            this.trvProducts.NodeMouseClick += new TreeNodeMouseClickEventHandler(trvProducts_NodeMouseClick);
            this.trvProducts.AfterSelect += new TreeViewEventHandler(trvProducts_AfterSelect);
        }



        void trvProducts_AfterSelect(object sender, TreeViewEventArgs e)
        {
            SelectNode(e.Node);
        }

        void trvProducts_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            SelectNode(e.Node);
        }

        private void SelectNode(TreeNode nod)
        {
            // Clearing first means a null node, or a node whose Tag is not a SoftPart, leaves an
            // empty grid.
            this.grdComponents.DataSource = null;

            if (nod != null)
            {
                SoftPart sp = nod.Tag as SoftPart;
                if (sp != null)
                {
                    // UniqueId is kept only so that AddSePaToTableRecursive can detect parts
                    // reached through more than one path.
                    DataTable dt = new System.Data.DataTable("components");
                    dt.Columns.Add(new DataColumn("UniqueId", typeof(string)));
                    dt.Columns.Add(new DataColumn("Name", typeof(string)));
                    dt.Columns.Add(new DataColumn("Version", typeof(string)));
                    dt.Columns.Add(new DataColumn("Release", typeof(string)));

                    // The walk starts at the children, so the selected part itself is never
                    // listed.
                    foreach (SoftPart part in sp.ChildParts.Values)
                    {
                        AddSePaToTableRecursive(part, dt);
                    }
                    // Sorting the default view orders the bound grid by display name.
                    dt.DefaultView.Sort = "Name";
                    this.grdComponents.DataSource = dt;
                }
            }
        }

        /// <summary>
        /// Adds one row per SoftSePa found in the subtree, except setup types Foreign and Patch.
        /// Excluded parts are still descended into, so their children can appear.
        /// </summary>
        private void AddSePaToTableRecursive(SoftPart part, DataTable dt)
        {
            SoftSePa sepa = part as SoftSePa;

            if (sepa != null && sepa.SetupUnitRow.SetupType != "Foreign" && sepa.SetupUnitRow.SetupType != "Patch")
            {
                // The id is quoted for the DataTable filter syntax, with single quotes doubled;
                // O'x becomes 'O''x'. A null id is searched as an empty string. On a match the
                // method returns without descending, so that part's subtree is not walked again.
                if (dt.Select("UniqueId='" + (sepa.UniqueId ?? string.Empty).Replace("'", "''") + "'").Length > 0)
                {
                    return;
                }

                DataRow dr = dt.NewRow();
                dr["UniqueId"] = sepa.UniqueId;

                // Falls back to the internal name when no display name is set.
                if (string.IsNullOrEmpty(sepa.SetupUnitRow.DisplayName))
                {
                    dr["Name"] = sepa.SetupUnitRow.Name;
                }
                else
                {
                    dr["Name"] = sepa.SetupUnitRow.DisplayName;
                }

                dr["Version"] = sepa.SetupUnitRow.DisplayVersion;
                dr["Release"] = sepa.SetupUnitRow.Release;

                dt.Rows.Add(dr);
            }
            if (part.ChildParts != null)
            {
                foreach (var item in part.ChildParts.Values)
                {
                    AddSePaToTableRecursive(item, dt);
                }
            }
        }

        /// <summary>
        /// Cancelling the dialog changes nothing. Errors from ReadXml are not caught here and leave
        /// the click handler.
        /// </summary>
        void mnuDataLoad_Click(object sender, EventArgs e)
        {
            InventoryDS ds = null;

            OpenFileDialog dlg = new OpenFileDialog();
            dlg.AddExtension = true;
            dlg.CheckFileExists = true;
            dlg.DefaultExt = "xml";
            dlg.FileName = "Inventory.xml";
            dlg.Filter = "XML files (*.xml)|*.xml|All files (*.*)|*.*";
            dlg.Multiselect = false;
            dlg.RestoreDirectory = true;
            dlg.Title = "Please select the file to open";
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                ds = new InventoryDS();
                ds.ReadXml(dlg.FileName);
                // AcceptChanges marks all loaded rows as unchanged before the graph is built.
                ds.AcceptChanges();
                LoadData(ds);
            }
        }

        void LoadData(InventoryDS data)
        {
            this.trvProducts.Nodes.Clear();

            // Step 1: Create Dictionary
            Dictionary<string, SoftPart> parts = InventoryHelper.CreatePartsGraph(data);

            // Step 2: Add editions
            foreach (SoftPart part in parts.Values)
            {
                SoftEdition edition = part as SoftEdition;
                if (edition != null)
                {
                    // An edition without EditionMain gets the node key GLOBAL and the text
                    // CLASSIC; otherwise it shows its edition row's display name.
                    string idEd = string.IsNullOrEmpty(edition.EditionMain) ? "GLOBAL" : edition.EditionMain;
                    string text = string.IsNullOrEmpty(edition.EditionMain) ? "CLASSIC" : edition.EditionRow.DisplayName;

                    TreeNode editionNode = new TreeNode(text);
                    editionNode.Name = idEd;
                    editionNode.SelectedImageIndex = ctlImageList.Images.IndexOfKey("Treeview_Folder_Open.Png");
                    editionNode.ImageIndex = ctlImageList.Images.IndexOfKey("Treeview_Folder_Close.Png");
                    editionNode.Tag = edition;

                    foreach (SoftPart child in edition.ChildParts.Values)
                    {
                        SoftSePro sepro = child as SoftSePro;
                        if (sepro != null)
                        {
                            // Only products with no product parent become top-level nodes under
                            // the edition. Their direct product children are nested one level
                            // below; products deeper than that get no node of their own.
                            bool hasProductParent = false;
                            foreach (SoftPart productParent in sepro.ParentParts.Values)
                            {
                                if (productParent is SoftSePro)
                                {
                                    hasProductParent = true;
                                    break;
                                }
                            }
                            if (!hasProductParent)
                            {
                                TreeNode productNode = GetProductNode(sepro);

                                editionNode.Nodes.Add(productNode);

                                // Add child se-pro
                                foreach (SoftPart childPart in sepro.ChildParts.Values)
                                {
                                    SoftSePro childSePro = childPart as SoftSePro;
                                    if (childSePro != null)
                                    {
                                        productNode.Nodes.Add(GetProductNode(childSePro));
                                    }
                                }
                            }
                        }
                    }
                    this.trvProducts.Nodes.Add(editionNode);
                }
                this.trvProducts.ExpandAll();
            }
        }

        private TreeNode GetProductNode(SoftSePro prod)
        {
            // Node text is display name and version joined by a space. Tag keeps the product so
            // that SelectNode can list its setup units.
            TreeNode productNode = new TreeNode(string.Format("{0} {1}", prod.ProductRow.DisplayName, prod.ProductRow.DisplayVersion));
            productNode.Name = prod.UniqueId;
            productNode.Tag = prod;

            return productNode;
        }

        /// <summary>
        /// The container owns the image list, so disposing it also frees those images.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmWizard));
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
    }
}
