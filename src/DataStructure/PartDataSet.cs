/*
 * Defines the typed tables that hold each report section's rows: bill of materials, documents,
 * change requests and ECO history. Each table's constructor adds its columns through the shared
 * AddColumn helper, and overrides NewRowFromBuilder so that every row it creates is its matching
 * typed row class. The typed rows expose one property per column and index the cell by column
 * name. String getters return null for an empty cell. Value-type getters cast and throw on DBNull,
 * so callers check the matching Is…Null method first.
 */
using System;
using System.Data;

namespace OOXMLGenerator.DataStructure
{
    /// <summary>
    /// Typed tables of the report sections. Column names and order follow the enums in
    /// OOXMLGenerator.Enums, and each Caption is the heading printed above its column. Rows read
    /// their columns by name, so a table made by DataTable.Copy() keeps working typed rows.
    /// </summary>
    public class PartDataSet : DataSet
    {
        /// <summary>
        /// The column name stays the key that the row accessors index by, while the caption is
        /// separate text for the heading. Adding a second column with a name already in the table
        /// throws DuplicateNameException.
        /// </summary>
        private static void AddColumn(DataTable table, string name, Type type, string caption)
        {
            table.Columns.Add(new DataColumn(name, type) { Caption = caption });
        }

        public class PartBOMDataTable : DataTable
        {
            /// <summary>
            /// The table name goes to the base constructor. The order of the AddColumn calls below
            /// sets the position of each column.
            /// </summary>
            public PartBOMDataTable() : base("PartBOM")
            {
                AddColumn(this, "sort_order", typeof(int), "Sequence");
                AddColumn(this, "item_number", typeof(string), "Part Number");
                AddColumn(this, "name", typeof(string), "Name");
                AddColumn(this, "major_rev", typeof(string), "Revision");
                AddColumn(this, "quantity", typeof(double), "Quantity");
            }

            /// <summary>
            /// NewRow builds its row through NewRowFromBuilder, so this cast always succeeds. The
            /// row stays detached from the table until AddPartBOMRow adds it.
            /// </summary>
            public PartBOMRow NewPartBOMRow() { return (PartBOMRow)NewRow(); }

            public void AddPartBOMRow(PartBOMRow row) { Rows.Add(row); }

            /// <summary>
            /// DataTable creates every row of this table through this override, so Rows only ever
            /// holds PartBOMRow instances.
            /// </summary>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new PartBOMRow(builder); }
        }

        public class PartBOMRow : DataRow
        {
            internal PartBOMRow(DataRowBuilder builder) : base(builder) { }

            /// <summary>
            /// Unboxing with (int) throws InvalidCastException when the cell holds DBNull, so call
            /// Issort_orderNull before reading this property.
            /// </summary>
            public int sort_order { get { return (int)this["sort_order"]; } set { this["sort_order"] = value; } }
            /// <summary>
            /// The `as` cast turns DBNull into null, so the string columns need no null-check
            /// helper.
            /// </summary>
            public string item_number { get { return this["item_number"] as string; } set { this["item_number"] = value; } }
            public string name { get { return this["name"] as string; } set { this["name"] = value; } }
            public string major_rev { get { return this["major_rev"] as string; } set { this["major_rev"] = value; } }
            /// <summary>
            /// Same as sort_order: reading an empty quantity throws, and IsquantityNull guards it.
            /// </summary>
            public double quantity { get { return (double)this["quantity"]; } set { this["quantity"] = value; } }

            /// <summary>
            /// Only the value-typed columns get IsNull helpers, because the string getters already
            /// yield null for an empty cell.
            /// </summary>
            public bool Issort_orderNull() { return IsNull("sort_order"); }
            public bool IsquantityNull() { return IsNull("quantity"); }
        }

        public class PartDocumentsDataTable : DataTable
        {
            public PartDocumentsDataTable() : base("PartDocuments")
            {
                AddColumn(this, "sort_order", typeof(int), "Sequence");
                AddColumn(this, "related_id", typeof(string), "Document");
                AddColumn(this, "major_rev", typeof(string), "Revision");
            }

            public PartDocumentsRow NewPartDocumentsRow() { return (PartDocumentsRow)NewRow(); }

            public void AddPartDocumentsRow(PartDocumentsRow row) { Rows.Add(row); }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new PartDocumentsRow(builder); }
        }

        public class PartDocumentsRow : DataRow
        {
            internal PartDocumentsRow(DataRowBuilder builder) : base(builder) { }

            public int sort_order { get { return (int)this["sort_order"]; } set { this["sort_order"] = value; } }
            public string related_id { get { return this["related_id"] as string; } set { this["related_id"] = value; } }
            public string major_rev { get { return this["major_rev"] as string; } set { this["major_rev"] = value; } }

            public bool Issort_orderNull() { return IsNull("sort_order"); }
        }

        public class PartChangeRequestsDataTable : DataTable
        {
            public PartChangeRequestsDataTable() : base("PartChangeRequests")
            {
                // The date column holds DateTime values. The other columns of this table are text.
                AddColumn(this, "date", typeof(DateTime), "Date");
                AddColumn(this, "requested", typeof(string), "Requested By");
                AddColumn(this, "description", typeof(string), "Description");
                AddColumn(this, "state", typeof(string), "State");
            }

            public PartChangeRequestsRow NewPartChangeRequestsRow() { return (PartChangeRequestsRow)NewRow(); }

            public void AddPartChangeRequestsRow(PartChangeRequestsRow row) { Rows.Add(row); }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new PartChangeRequestsRow(builder); }
        }

        public class PartChangeRequestsRow : DataRow
        {
            internal PartChangeRequestsRow(DataRowBuilder builder) : base(builder) { }

            /// <summary>
            /// The (DateTime) cast throws when the cell is DBNull, so check IsdateNull first.
            /// </summary>
            public DateTime date { get { return (DateTime)this["date"]; } set { this["date"] = value; } }
            public string requested { get { return this["requested"] as string; } set { this["requested"] = value; } }
            public string description { get { return this["description"] as string; } set { this["description"] = value; } }
            public string state { get { return this["state"] as string; } set { this["state"] = value; } }

            public bool IsdateNull() { return IsNull("date"); }
        }

        public class PartECOHistoryDataTable : DataTable
        {
            public PartECOHistoryDataTable() : base("PartECOHistory")
            {
                AddColumn(this, "major_rev", typeof(string), "Revision");
                AddColumn(this, "description", typeof(string), "Description");
                AddColumn(this, "state", typeof(string), "State");
                AddColumn(this, "release_date", typeof(DateTime), "Release Date");
            }

            public PartECOHistoryRow NewPartECOHistoryRow() { return (PartECOHistoryRow)NewRow(); }

            public void AddPartECOHistoryRow(PartECOHistoryRow row) { Rows.Add(row); }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new PartECOHistoryRow(builder); }
        }

        public class PartECOHistoryRow : DataRow
        {
            internal PartECOHistoryRow(DataRowBuilder builder) : base(builder) { }

            public string major_rev { get { return this["major_rev"] as string; } set { this["major_rev"] = value; } }
            public string description { get { return this["description"] as string; } set { this["description"] = value; } }
            public string state { get { return this["state"] as string; } set { this["state"] = value; } }
            /// <summary>
            /// release_date may be empty, and Isrelease_dateNull must be checked before this getter
            /// is read.
            /// </summary>
            public DateTime release_date { get { return (DateTime)this["release_date"]; } set { this["release_date"] = value; } }

            public bool Isrelease_dateNull() { return IsNull("release_date"); }
        }
    }
}
