/*
 * Builds a change-requests section whose Content is a typed change-requests data table; either
 * constructor sets the header, type and an empty table, and AddCRItem then appends one row per
 * request.
 */
using System;
using OOXMLGenerator.Enums;

namespace OOXMLGenerator.DataStructure
{
    public class CRSectionContent : SectionContent
    {
        public CRSectionContent()
        {
            Header = Properties.Resources.Header_ChangeRequests;
            Type = PartContentType.ChangeRequests;
            Content = new PartDataSet.PartChangeRequestsDataTable();
        }
        public CRSectionContent(string header)
        {
            Header = header;
            Type = PartContentType.ChangeRequests;
            Content = new PartDataSet.PartChangeRequestsDataTable();
        }

        public void AddCRItem(DateTime? date, string requested, string description, string state)
        {
            // The new row carries the table's schema but stays detached until added at the end.
            var item = ((PartDataSet.PartChangeRequestsDataTable)Content).NewPartChangeRequestsRow();

            // A null date leaves the date column unassigned.
            if (date != null)
                item.date = (DateTime)date;

            item.requested = requested;
            item.description = description;
            item.state = state;

            ((PartDataSet.PartChangeRequestsDataTable)Content).AddPartChangeRequestsRow(item);
        }
    }

}
