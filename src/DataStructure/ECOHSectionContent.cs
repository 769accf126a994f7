/*
 * Builds an ECO-history section whose Content is a typed PartECOHistory table and whose Type is
 * ECOHistory, with the header taken from resources or from the caller. AddECOHItem appends one row
 * per call, putting the title into description and the status into state.
 */
using System;
using OOXMLGenerator.Enums;

namespace OOXMLGenerator.DataStructure
{
    public class ECOHSectionContent : SectionContent
    {
        public ECOHSectionContent()
        {
            Header = Properties.Resources.Header_ECOHistory;
            Type = PartContentType.ECOHistory;
            Content = new PartDataSet.PartECOHistoryDataTable();
        }

        public ECOHSectionContent(string header)
        {
            Header = header;
            Type = PartContentType.ECOHistory;
            Content = new PartDataSet.PartECOHistoryDataTable();
        }

        public void AddECOHItem(string revision, string title, string status, DateTime? releaseDate)
        {
            var ecoItem = (Content as PartDataSet.PartECOHistoryDataTable).NewPartECOHistoryRow();
            ecoItem.major_rev = revision;
            ecoItem.description = title;
            ecoItem.state = status;
            // A null release date leaves release_date unassigned.
            if (releaseDate != null)
                ecoItem.release_date = releaseDate.Value;
            (Content as PartDataSet.PartECOHistoryDataTable).AddPartECOHistoryRow(ecoItem);
        }
    }
}
