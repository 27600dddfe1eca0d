/*
 * Lets a user load an inventory XML file and browse it. Loading builds a parts graph and fills the
 * tree with one node per edition. Each edition node holds its root products, with one level of
 * child products under each. Selecting a node lists the setup units found under that part in the
 * grid. Foreign and Patch units and repeated UniqueIds are left out, and rows are sorted by name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using System.IO;
using System.Xml;

using Siemens.Automation.Setup.Sia.Engine.Inventory;

using Siemens.Automation.Setup.Inventory.Worker.Grid;

namespace Siemens.Automation.Setup.Inventory.Worker
{
    public partial class frmWizard : Form
    {
        public frmWizard()
        {
            InitializeComponent();

            // Keeps the selected tree node highlighted while focus is in the grid.
            trvProducts.HideSelection = false;
            // Without this the grid would add a column for every table column, including the
            // UniqueId column that is kept only for duplicate checks.
            grdComponents.AutoGenerateColumns = false;
            // These column names match the table columns built in SelectNode. Name fills the
            // remaining width, while Version and Release are sized to their content.
            List<DataGridColumnDecorator> lst = new List<DataGridColumnDecorator>(new DataGridColumnDecorator[]{
                new DataGridColumnDecorator("Name")
                {
                    AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill,
                },
                new DataGridColumnDecorator("Version")
                {
                    AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells,
                },
                new DataGridColumnDecorator("Release")
                {
                    AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells,
                },
            });
            DataGridColumnDecorator.DecorateGrid(grdComponents, lst);

            mnuDataLoad.Click += new EventHandler(mnuDataLoad_Click);
            // Both events feed SelectNode. AfterSelect also covers keyboard selection, and
            // NodeMouseClick still fires when an already selected node is clicked again.
            trvProducts.NodeMouseClick += new TreeNodeMouseClickEventHandler(trvProducts_NodeMouseClick);
            trvProducts.AfterSelect += new TreeViewEventHandler(trvProducts_AfterSelect);
        }

        private void trvProducts_AfterSelect(object sender, TreeViewEventArgs e)
        {
            SelectNode(e.Node);
        }

        private void trvProducts_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            SelectNode(e.Node);
        }

        private void SelectNode(TreeNode nod)
        {
            // The grid is cleared first, so a node whose Tag is not a SoftPart leaves it empty.
            grdComponents.DataSource = null;
            if (nod != null)
            {
                SoftPart part = nod.Tag as SoftPart;
                if (part != null)
                {
                    DataTable dt = new DataTable("components");
                    dt.Columns.Add(new DataColumn("UniqueId", typeof(string)));
                    dt.Columns.Add(new DataColumn("Name", typeof(string)));
                    dt.Columns.Add(new DataColumn("Version", typeof(string)));
                    dt.Columns.Add(new DataColumn("Release", typeof(string)));
                    // Only descendants of the selected part are listed, never the part itself.
                    foreach (SoftPart child in part.ChildParts.Values)
                    {
                        AddSePaToTableRecursive(child, dt);
                    }
                    // The sort applies to the DefaultView, which is what the grid shows when it is
                    // bound to the table.
                    dt.DefaultView.Sort = "Name";
                    grdComponents.DataSource = dt;
                }
            }
        }

        /// <summary>
        /// Depth-first walk that adds one row per distinct setup unit. Parts that are not SoftSePa
        /// add no row, but their children are still visited.
        /// </summary>
        private void AddSePaToTableRecursive(SoftPart part, DataTable dt)
        {
            SoftSePa sepa = part as SoftSePa;
            if (sepa != null)
            {
                // Foreign and Patch units get no row, yet the walk continues into their children.
                if (sepa.SetupUnitRow.SetupType != "Foreign" && sepa.SetupUnitRow.SetupType != "Patch")
                {
                    // Single quotes are doubled for the filter expression, so the id a'b is
                    // searched as 'a''b'. A null UniqueId is matched as an empty string.
                    if (dt.Select("UniqueId='" + (sepa.UniqueId ?? string.Empty).Replace("'", "''") + "'").Length == 0)
                    {
                        DataRow dr = dt.NewRow();
                        dr["UniqueId"] = sepa.UniqueId;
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
                    else
                    {
                        // A unit already in the table stops the walk here, because its children
                        // were visited when it was first added. This keeps parts shared by several
                        // parents from being walked again.
                        return;
                    }
                }
            }
            if (part.ChildParts != null)
            {
                foreach (SoftPart child in part.ChildParts.Values)
                {
                    AddSePaToTableRecursive(child, dt);
                }
            }
        }

        void mnuDataLoad_Click(object sender, EventArgs e)
        {
            InventoryDS ds = null;
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.AddExtension = true;
            ofd.CheckFileExists = true;
            ofd.DefaultExt = "xml";
            ofd.FileName = "Inventory.xml";
            ofd.Filter = "XML files (*.xml)|*.xml|All files (*.*)|*.*";
            ofd.Multiselect = false;
            ofd.RestoreDirectory = true;
            ofd.Title = "Please select the file to open";
            // Cancelling the dialog leaves the tree and grid unchanged.
            if (ofd.ShowDialog() == DialogResult.OK)
            {
                ds = new InventoryDS();
                XmlReaderSettings settings = new XmlReaderSettings();
                // With DTDs prohibited and no resolver, no external content is fetched, and a file
                // containing a DTD makes reading throw.
                settings.DtdProcessing = DtdProcessing.Prohibit;
                settings.XmlResolver = null;
                using (XmlReader reader = XmlReader.Create(ofd.FileName, settings))
                {
                    ds.ReadXml(reader);
                }
                // Marks all loaded rows as unchanged.
                ds.AcceptChanges();

                LoadData(ds);
            }
        }

        private void LoadData(InventoryDS data)
        {
            // Each load replaces the whole tree.
            trvProducts.Nodes.Clear();
            Dictionary<string, SoftPart> parts = InventoryHelper.CreatePartsGraph(data);
            foreach (SoftPart part in parts.Values)
            {
                SoftEdition ed = part as SoftEdition;
                if (ed != null)
                {
                    // An edition without EditionMain is keyed GLOBAL and shown as CLASSIC.
                    // Otherwise the node is keyed by EditionMain and shows the edition's display
                    // name.
                    string name = string.IsNullOrEmpty(ed.EditionMain) ? "GLOBAL" : ed.EditionMain;
                    TreeNode edition = new TreeNode(
                        string.IsNullOrEmpty(ed.EditionMain) ? "CLASSIC" : ed.EditionRow.DisplayName);
                    edition.Name = name;
                    // Edition nodes show image 1 (closed folder) and image 2 (open folder) when
                    // selected. Product nodes keep the tree default, image 0.
                    edition.SelectedImageIndex = 2;
                    edition.ImageIndex = 1;
                    edition.Tag = ed;

                    //First we need to create all root programs
                    foreach (SoftPart pgm in ed.ChildParts.Values)
                    {
                        SoftSePro pr = pgm as SoftSePro;
                        if (pr != null)
                        {
                            bool hasProductParent = false;
                            // A product with any product parent is not a root. It appears only as
                            // a child of a root product, and products nested two or more levels
                            // deep are not added.
                            foreach (SoftPart prnt in pr.ParentParts.Values)
                            {
                                if (prnt is SoftSePro)
                                {
                                    hasProductParent = true; break;
                                }
                            }
                            if (hasProductParent == false)
                            {
                                TreeNode productNode = GetProductNode(pr);
                                edition.Nodes.Add(productNode);
                                foreach (SoftPart childPart in pr.ChildParts.Values)
                                {
                                    SoftSePro childProduct = childPart as SoftSePro;
                                    if (childProduct != null)
                                    {
                                        productNode.Nodes.Add(GetProductNode(childProduct));
                                    }
                                }
                            }
                        }
                    }
                    trvProducts.Nodes.Add(edition);
                }
                trvProducts.ExpandAll();
            }
        }

        private TreeNode GetProductNode(SoftSePro prod)
        {
            // Node text is the display name and version, such as "Tool 1.0". Name holds the
            // UniqueId, and Tag holds the product that SelectNode reads.
            return new TreeNode(string.Format("{0} {1}", prod.ProductRow.DisplayName, prod.ProductRow.DisplayVersion))
            {
                Name = prod.UniqueId,
                Tag = prod
            };
        }

    }
}
