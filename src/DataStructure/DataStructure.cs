namespace OOXMLGenerator.DataStructure
{
    using System.Collections.Generic;
    using System.Drawing;

    /// <summary>
    /// Report data: logo, header and a list of sections.
    /// </summary>
    internal class DataStructure
    {
        /* Attributes */
        Image _companylogo;

        StructureHeader _header;


        List<SectionContent> _content;

        public Image CompanyLogo
        {
            get { return _companylogo; }
            set { _companylogo = value; }
        }

        public StructureHeader Header
        {
            get { return _header; }
            set { _header = value; }
        }

        public List<SectionContent>Content
        {
            get { return _content; }
            set { _content = value; }
        }
        /// <summary>
        /// Initializes an empty DataStructure with an empty header and no content
        /// </summary>
        public DataStructure()
        {
            Header = new StructureHeader();
            Content = new List<SectionContent>();
        }

        /// <summary>
        /// Sets up the structure with its logo, header and content
        /// </summary>
        /// <param name="companyLogo">Logo of the company</param>
        /// <param name="header">Header to be used with this structure</param>
        /// <param name="content">Sections of the structure</param>
        public DataStructure(Image companyLogo, StructureHeader header, List<SectionContent> content)
        {
            CompanyLogo = companyLogo;
            Header = header;
            // Stores the given references as they are; nulls are accepted and not replaced with
            // empty values.
            Content = content;
        }

        // Copy constructor.
        public DataStructure(DataStructure dataStructure)
        {
            // Shallow copy. The header and content list are the same objects as in the source, so
            // changes through either structure show up in both.
            CompanyLogo = dataStructure.CompanyLogo;
            Header = dataStructure.Header;
            Content = dataStructure.Content;
        }
    }
}
