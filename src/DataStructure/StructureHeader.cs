/*
 * Holds a header's logo image and a string-to-string attribute map. The parameterless constructor
 * leaves Logo null and starts with an empty map, while the other two constructors either take both
 * values as given or copy them from another header.
 */
namespace OOXMLGenerator.DataStructure
{
    using System.Drawing;
    using System.Collections.Generic;

    internal class StructureHeader
    {
        Image logo;

        Dictionary<string, string> attributes;

        public Image Logo
        {
            get { return logo; }
            set { logo = value; }
        }

              public Dictionary<string, string> Attributes
        {
            get { return attributes; }
            set { attributes = value; }
        }
      
        public StructureHeader()
        {
            Attributes = new Dictionary<string, string>();
         
        }
        
        public StructureHeader(Image logo, Dictionary<string, string> attributes)
        {
            Logo = logo;
            Attributes = attributes;
        }

        public StructureHeader(StructureHeader structureHeader)
        {
            this.Logo = structureHeader.Logo;
            // The entries are copied into a new dictionary, so later changes to either header's
            // attributes don't show in the other; the Logo image object itself is shared.
            this.Attributes = new Dictionary<string, string>(structureHeader.Attributes);
        }
    }
}
