// Stand-in for the setup engine library's parts graph (Siemens.Automation.Setup.Sia.Engine.Inventory),
// written from its callers in this program.
using System;
using System.Collections.Generic;
using System.Data;

namespace Siemens.Automation.Setup.Sia.Engine.Inventory
{
    public enum SoftPartType
    {
        Unknown,
        Edition,
        SetupPro,
        SetupEin,
        SetupEtc,
        Bundle
    }

    /// <summary>
    /// The inventory: a Part table and a Relation table (ParentId, ChildId).
    /// </summary>
    public class InventoryDS : DataSet
    {
        public InventoryDS()
            : base("InventoryDS")
        {
            DataTable part = Tables.Add("Part");
            foreach (string column in new string[] { "UniqueId", "PartType", "Name", "EditionMain", "DisplayName", "DisplayVersion", "Release", "SetupType", "ClientEntry" })
            {
                part.Columns.Add(column);
            }
            part.PrimaryKey = new DataColumn[] { part.Columns["UniqueId"] };
            DataTable relation = Tables.Add("Relation");
            relation.Columns.Add("ParentId");
            relation.Columns.Add("ChildId");
        }
    }

    /// <summary>
    /// One row of the Part table.
    /// </summary>
    public class PartRow
    {
        private readonly DataRow m_row;

        public PartRow(DataRow row)
        {
            m_row = row;
        }

        public string UniqueId { get { return Get("UniqueId"); } }
        public string PartType { get { return Get("PartType"); } }
        public string Name { get { return Get("Name"); } }
        public string EditionMain { get { return Get("EditionMain"); } }
        public string DisplayName { get { return Get("DisplayName"); } }
        public string DisplayVersion { get { return Get("DisplayVersion"); } }
        public string Release { get { return Get("Release"); } }
        public string SetupType { get { return Get("SetupType"); } }
        public string ClientEntry { get { return Get("ClientEntry"); } }

        private string Get(string column)
        {
            return m_row.IsNull(column) ? null : (string)m_row[column];
        }
    }

    public class SoftPart
    {
        public SoftPart(PartRow row)
        {
            Row = row;
            ChildParts = new Dictionary<string, SoftPart>(StringComparer.OrdinalIgnoreCase);
            ParentParts = new Dictionary<string, SoftPart>(StringComparer.OrdinalIgnoreCase);
        }

        protected PartRow Row { get; private set; }
        public string UniqueId { get { return Row.UniqueId; } }
        public string Name { get { return Row.Name; } }
        public string EditionMain { get { return Row.EditionMain; } }
        public SoftPartType PartType { get { return (SoftPartType)Enum.Parse(typeof(SoftPartType), Row.PartType); } }
        public Dictionary<string, SoftPart> ChildParts { get; private set; }
        public Dictionary<string, SoftPart> ParentParts { get; private set; }

        public override string ToString()
        {
            return string.Format("{0} '{1}' [{2}]", PartType, Name, UniqueId);
        }
    }

    public class SoftEdition : SoftPart
    {
        public SoftEdition(PartRow row) : base(row) { }
        public PartRow EditionRow { get { return Row; } }
    }

    public class SoftSePro : SoftPart
    {
        public SoftSePro(PartRow row) : base(row) { }
        public PartRow ProductRow { get { return Row; } }
    }

    public class SoftSePa : SoftPart
    {
        public SoftSePa(PartRow row) : base(row) { }
        public PartRow SetupUnitRow { get { return Row; } }
    }

    public class SoftSeBu : SoftPart
    {
        public SoftSeBu(PartRow row) : base(row) { }
    }

    public static class InventoryHelper
    {
        /// <summary>
        /// One part per row, keyed by UniqueId, linked through ChildParts and ParentParts. An
        /// edition holds its products but is no client of them, so it is not among their parents.
        /// </summary>
        public static Dictionary<string, SoftPart> CreatePartsGraph(InventoryDS ds)
        {
            Dictionary<string, SoftPart> parts = new Dictionary<string, SoftPart>(StringComparer.OrdinalIgnoreCase);
            foreach (DataRow dataRow in ds.Tables["Part"].Rows)
            {
                PartRow row = new PartRow(dataRow);
                SoftPart part;
                switch ((SoftPartType)Enum.Parse(typeof(SoftPartType), row.PartType))
                {
                    case SoftPartType.Edition: part = new SoftEdition(row); break;
                    case SoftPartType.SetupPro: part = new SoftSePro(row); break;
                    case SoftPartType.SetupEin: part = new SoftSePa(row); break;
                    case SoftPartType.Bundle: part = new SoftSeBu(row); break;
                    default: part = new SoftPart(row); break;
                }
                parts[part.UniqueId] = part;
            }
            foreach (DataRow relation in ds.Tables["Relation"].Rows)
            {
                SoftPart parent, child;
                if (parts.TryGetValue((string)relation["ParentId"], out parent) && parts.TryGetValue((string)relation["ChildId"], out child))
                {
                    parent.ChildParts[child.UniqueId] = child;
                    if (!(parent is SoftEdition))
                    {
                        child.ParentParts[parent.UniqueId] = parent;
                    }
                }
            }
            return parts;
        }

        /// <summary>
        /// The ids of units, products and bundles, every parent before its children.
        /// </summary>
        public static List<string> GetUninstallOrder(InventoryDS ds)
        {
            List<string> order = new List<string>();
            HashSet<SoftPart> visited = new HashSet<SoftPart>();
            foreach (SoftPart part in CreatePartsGraph(ds).Values)
            {
                AddParentsFirst(part, order, visited);
            }
            return order;
        }

        private static void AddParentsFirst(SoftPart part, List<string> order, HashSet<SoftPart> visited)
        {
            if (visited.Add(part))
            {
                foreach (SoftPart parent in part.ParentParts.Values)
                {
                    AddParentsFirst(parent, order, visited);
                }
                if (part.PartType == SoftPartType.SetupEin || part.PartType == SoftPartType.SetupPro || part.PartType == SoftPartType.Bundle)
                {
                    order.Add(part.UniqueId);
                }
            }
        }
    }
}
