/*
 * Reads a Part and its related data through an Aras IOM Innovator connection and turns the results
 * into typed DataTables for the section classes. The query helpers build and apply IOM requests;
 * the table builders call them, walk each result item by index and copy properties into new typed
 * rows, leaving a column unset when its value does not parse. Each catch rethrows, so exceptions
 * reach the caller, while an IOM error result yields an empty table. GetPartAttributes copies
 * named properties of one part into a dictionary.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using Aras.IOM;
using OOXMLGenerator.DataStructure;
using OOXMLGenerator.Enums;

namespace OOXMLGenerator.Utils
{
    class IOMUtil
    {
        /// <summary>
        /// Returns null only when innovator is null; otherwise the applied result comes back as is,
        /// which may be an error item the caller has to check.
        /// </summary>
        internal static Item GetPart(Innovator innovator, string id)
        {
            Item item = null;

            try
            {
                if (innovator != null)
                {
                    Item queryItem = innovator.newItem("Part", "get");
                    queryItem.setID(id);
                    item = queryItem.apply();
                    return item;
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            return item;
        }

        internal static Item GetPartBOM(Innovator innovator, string id)
        {
            Item item = null;

            try
            {
                // Matches Part BOM relationships whose source_id equals the part id, so the result
                // holds one item per BOM line.
                var prt = innovator.newItem("Part BOM", "get");
                prt.setProperty("source_id", id);
                prt.setPropertyCondition("source_id", "eq");
                item = prt.apply();
            }
            catch (Exception e)
            {
                throw e;
            }
            return item;
        }

        /// <summary>
        /// Runs in two stages: it reads the part's config_id into the out parameter, then queries
        /// Simple ECOs whose affected items lead to a new Part with that config_id. If the first
        /// query errors, item stays null and configId stays empty.
        /// </summary>
        internal static Item GetPartECOHistory(Innovator innovator, string id, out string configId)
        {
            Item item = null;
            configId = string.Empty;

            try
            {
                Item queryItem = innovator.newItem("Part", "get");
                queryItem.setID(id);
                queryItem.setAttribute("select", "config_id");
                queryItem = queryItem.apply();

                if (queryItem != null && !queryItem.isError())
                {
                    // A part without config_id gives "none" rather than an empty string.
                    configId = queryItem.getProperty("config_id", "none");
                    item = innovator.newItem("Simple ECO", "get");
                    item.setAttribute("select", "item_number,description,state,release_date");

                    // Nests the criteria from Simple ECO to Simple ECO Affected Item to Affected
                    // Item to the new_item_id Part, so only ECOs whose new item carries this
                    // config_id match; the select lists limit each level to the fields
                    // GetECOHistory reads.
                    queryItem = item.createRelationship("Simple ECO Affected Item", "get");
                    queryItem.setAttribute("select", "related_id");

                    queryItem = queryItem.createRelatedItem("Affected Item", "get");
                    queryItem.setAttribute("select", "action,affected_id(item_number,major_rev,config_id),new_item_id");

                    queryItem = queryItem.createPropertyItem("new_item_id", "Part", "get");
                    queryItem.setAttribute("select", "item_number,major_rev,config_id");
                    queryItem.setProperty("config_id", configId);

                    // Only the outer Simple ECO item is applied; the nested relationship and
                    // property items travel inside its request.
                    item = item.apply();
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            return item;
        }

        /// <summary>
        /// Gets the part itself with its Part SPDoc relationships and their related SPDoc items, so
        /// the documents come back as relationships of the returned part rather than as separate
        /// items.
        /// </summary>
        internal static Item GetPartDocuments(Innovator innovator, string id)
        {
            Item item = null;

            try
            {
                Item spDoc = innovator.newItem("SPDoc", "get");

                Item documentRelationship = innovator.newItem("Part SPDoc", "get");
                documentRelationship.setRelatedItem(spDoc);

                Item part = innovator.newItem("Part", "get");
                part.setID(id);
                part.addRelationship(documentRelationship);

                item = part.apply();
            }
            catch (Exception e)
            {
                throw e;
            }
            return item;
        }

        /// <summary>
        /// Returns an empty dictionary when innovator is null or the part query returns null. Empty
        /// names and repeated names are skipped, so ["name", "", "name"] yields a single key.
        /// </summary>
        internal static Dictionary<string, string> GetPartAttributes(Innovator innovator, List<string> attributes, string id)
        {
            var attributeValues = new Dictionary<string, string>();
            try
            {
                if (innovator != null)
                {
                    Item queryPartItem = GetPart(innovator, id);

                    if (queryPartItem != null)
                    {
                        //Assigns part attributes key value
                        for(int i = 0; i < attributes.Count; i++)
                            if (!string.IsNullOrEmpty(attributes[i]) && !attributeValues.ContainsKey(attributes[i]))
                                attributeValues.Add(attributes[i], queryPartItem.getProperty(attributes[i]));
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return attributeValues;
        }

        /// <summary>
        /// Builds one row per Part BOM relationship: sort_order and quantity come from the
        /// relationship, item number, name and revision from its related part. A null or error
        /// result gives an empty table.
        /// </summary>
        internal static DataTable GetBOM(Innovator innovator, string id)
        {
            var bomTable = new PartDataSet.PartBOMDataTable();
            try
            {
                Item queryBOMItem = IOMUtil.GetPartBOM(innovator, id);

                if (queryBOMItem != null && !queryBOMItem.isError())
                {
                    Item bomItem = null;
                    Item partItem = null;

                    for (int i = 0; i < queryBOMItem.getItemCount(); i++)
                    {
                        var dataRow = bomTable.NewPartBOMRow();

                        bomItem = queryBOMItem.getItemByIndex(i);
                        partItem = queryBOMItem.getItemByIndex(i).getRelatedItem();

                        // A missing or non-integer sort_order leaves the column unset instead of
                        // failing.
                        if (int.TryParse(bomItem.getProperty(PartBOM.sort_order.ToString()), out int sortOrder))
                            dataRow.sort_order = sortOrder;

                        // When the relationship has no related part, the three part columns stay
                        // unset.
                        if (partItem != null)
                        {
                            dataRow.item_number = partItem.getProperty(PartBOM.item_number.ToString());
                            dataRow.name = partItem.getProperty(PartBOM.name.ToString());
                            dataRow.major_rev = partItem.getProperty(PartBOM.major_rev.ToString());
                        }

                        // Parsed with the invariant culture, allowing thousands separators and
                        // exponents, so "1,250.5" gives 1250.5 whatever the machine's locale.
                        if (double.TryParse(bomItem.getProperty(PartBOM.quantity.ToString()), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double quantity))
                            dataRow.quantity = quantity;

                        bomTable.AddPartBOMRow(dataRow);
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }

            return bomTable;
        }

        /// <summary>
        /// Builds one row per ECO returned for the part's config_id: the revision comes from the
        /// matching part under the ECO, and description, state and release date from the ECO
        /// itself.
        /// </summary>
        internal static DataTable GetECOHistory(Innovator innovator, string id)
        {
            var ecoTable = new PartDataSet.PartECOHistoryDataTable();
            try
            {
                string configId = string.Empty;
                Item queryECOItem = IOMUtil.GetPartECOHistory(innovator, id, out configId);


                if (queryECOItem != null && !queryECOItem.isError())
                {
                    Item ecoItem, affectedItem;

                    for (int i = 0; i < queryECOItem.getItemCount(); i++)
                    {
                        var dataRow = ecoTable.NewPartECOHistoryRow();

                        ecoItem = queryECOItem.getItemByIndex(i);

                        // With an empty configId no search is made and major_rev stays unset.
                        if (!string.IsNullOrEmpty(configId))
                        {
                            // Searches all descendants of the ECO for an Item whose config_id
                            // equals the part's and takes the first match in document order.
                            affectedItem = ecoItem.getItemsByXPath(".//Item[config_id='" + configId + "']").getItemByIndex(0);
                            dataRow.major_rev = affectedItem.getProperty(PartECOHistory.major_rev.ToString());
                        }

                        dataRow.description = ecoItem.getProperty(PartECOHistory.description.ToString());
                        dataRow.state = ecoItem.getProperty(PartECOHistory.state.ToString());

                        // DateTime.TryParse here uses the current culture; an empty or unparsable
                        // release date leaves the column unset.
                        if (DateTime.TryParse(ecoItem.getProperty(PartECOHistory.release_date.ToString()), out DateTime releaseDate))
                            dataRow.release_date = releaseDate;

                        ecoTable.AddPartECOHistoryRow(dataRow);
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }

            return ecoTable;
        }

        /// <summary>
        /// Walks each returned part item and, inside it, each relationship, adding one row per Part
        /// SPDoc relationship.
        /// </summary>
        internal static DataTable GetDocuments(Innovator innovator, string id)
        {
            var docsTable = new PartDataSet.PartDocumentsDataTable();
            try
            {
                Item queryDocItem = IOMUtil.GetPartDocuments(innovator, id);

                if (queryDocItem != null && !queryDocItem.isError())
                {
                    int sortOrder;
                    Item partItem, relatedItems, relItem;

                    for (int i = 0; i < queryDocItem.getItemCount(); i++)
                    {
                        partItem = queryDocItem.getItemByIndex(i);
                        relatedItems = partItem.getRelationships();

                        for (int j = 0; j < relatedItems.getItemCount(); j++)
                        {
                            var dataRow = docsTable.NewPartDocumentsRow();

                            relItem = relatedItems.getItemByIndex(j);

                            if (int.TryParse(relItem.getProperty(PartDocuments.sort_order.ToString()), out sortOrder))
                                dataRow.sort_order = sortOrder;

                            // The document column takes the keyed_name attribute of related_id
                            // rather than the id value itself, while major_rev is read from the
                            // relationship item.
                            dataRow.related_id = relItem.getPropertyAttribute(PartDocuments.related_id.ToString(), "keyed_name");
                            dataRow.major_rev = relItem.getProperty(PartDocuments.major_rev.ToString());

                            docsTable.AddPartDocumentsRow(dataRow);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            return docsTable;
        }
    }
}
