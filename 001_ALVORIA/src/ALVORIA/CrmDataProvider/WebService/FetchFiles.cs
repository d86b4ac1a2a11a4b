/*
 * Rewrites FetchXML queries and their XML results so that the body field of the entities listed in
 * s_filePostProcessingInfos is loaded by a separate query instead of inline. PreProcFetch finds
 * matching entity and link-entity elements, strips their body attribute when
 * RemoveBodyAttributeFromQuery is set, ensures an id attribute and returns one AliasMap per
 * affected element. PostProcessFetch takes those maps and the result XML, reads the ids from each
 * row, fetches the bodies through the supplied query handler with one query per map, and appends
 * body elements to the rows. Without the map list from PreProcFetch, post-processing returns the
 * result untouched. The version helpers decide separately whether the handling applies.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml;
using System.Linq;
using System.Reflection.Emit;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Metadata;
using Microsoft.Xrm.Sdk.Messages;
using Microsoft.Xrm.Sdk.Query;
using ALVORIA.CrmDataProvider.PerfectCoding;

namespace ALVORIA.CrmDataProvider.WebService
{
    /// <summary>
    /// Provides FetchFile functionality
    /// </summary>
    public class FetchFiles
    {
        /// <summary>
        ///  Gets or sets a value indicating whether the par3fetch_body attribute should be removed from the query
        /// </summary>
        public static bool RemoveBodyAttributeFromQuery { get; set; } = true;

        /// <summary>
        ///  Gets a value indicating whether the settings for the OData.Value tag should be 
        ///  configured for external use
        /// </summary>
        public static bool SuppressODataValueTagExternal( Version inCrmVersion ) => inCrmVersion >= new Version( 9, 2, 21023, 0);

        /// <summary>
        /// Returns true when FetchFile handling is required 
        /// </summary>
        /// <param name="inCrmVersion"></param>
        /// <returns></returns>
        public static bool FileFetchHandlingRequired( Version inCrmVersion )
        {
            // Always return true: does not harm and simplifies 
            return 0 != ( int )FetchMethods.IntegratedFileFetch; 
        }

        internal static bool RequestRequireFileFetchHandling( Version inCrmVersion )
        {
            return ( inCrmVersion >= new Version( 9, 1, 0, 8000 ) )
                && ( inCrmVersion <= new Version( 9, 1, 0, 9600 ) );
        }

        /// <summary>
        /// PreProcFetch walks these descriptors in order; each LogicalName selects the elements to
        /// rewrite, and the AliasMap built from a descriptor supplies the body field through its
        /// MetaData.
        /// </summary>
        private static List< FetchFilePostProcessingInfo > s_filePostProcessingInfos = new List< FetchFilePostProcessingInfo >() {
            new AnnotationPostProcessingInfo()
            , new ActivityMimeAttachmentPostProcessingInfo()
        };

        /// <summary>
        /// Adds the id attribute to the node, unless it is already present.
        /// </summary>
        /// <param name="inNode"></param>
        /// <param name="inIdAttributeName"></param>
        /// <returns>true if the id attribute was added</returns>
        private static bool RequestHasNoteBodyAttribute( XmlNode inNode, string inIdAttributeName = null )
        {
            // A newtlink-value descendant makes this overload report that nothing was added,
            // leaving the node as it is.
            if( inNode.SelectNodes( $"descendant::newtlink-value" ).Count > 0 )
            {
                return false; 
            }

            // The default id name is derived from this value, so an empty name is rejected.
            if( String.IsNullOrEmpty( inNode.Attributes[ "name" ].Value ) )
            {
                throw new ArgumentException( "The node should have a name-attribute!", "name" );
            }

            // The default is the element's name plus "id", so name="x" gives "xid". PreProcFetch
            // passes this default explicitly for entity elements and omits it for link-entity
            // elements, so both get the same name.
            string inAliasedIdAttribute = inIdAttributeName ?? 
                ( inNode.Attributes[ "name" ].Value + "id" ); 

            // The search covers all descendants, so a matching attribute anywhere below the node
            // counts as present.
            if( inNode.SelectNodes( $"descendant::attribute[@name='{inAliasedIdAttribute}']" ).Count > 0 )
            {
                return false;
            }

            // The new element is created from the node's own document, which is required before it
            // can be appended there.
            XmlNode idNode = inNode.OwnerDocument.CreateElement( "attribute" );
            idNode.Attributes.Append( inNode.OwnerDocument.CreateAttribute( "name" ) );
            idNode.Attributes[ "name" ].Value = inAliasedIdAttribute;

            inNode.AppendChild( idNode );

            // PreProcFetch stores this result in IdAddedToQuery.
            return true;
        }
        /// <summary>
        /// Reports whether the node requests the body field and, when RemoveBodyAttributeFromQuery
        /// is set, strips those requests. Unlike the other overload, a newtlink-value descendant
        /// yields true here.
        /// </summary>
        private static bool RequestHasNoteBodyAttribute( XmlNode inNode, AliasMap inAliasMap )
        {
            if( inNode.SelectNodes( $"descendant::newtlink-value" ).Count > 0 )
            {
                return true; 
            }

            if( String.IsNullOrEmpty( inNode.Attributes[ "name" ].Value ) )
            {
                throw new ArgumentException( "The node should have a name-attribute!", "name" );
            }

            string bodyField = inAliasMap.MetaData.BodyField; 

            if( inNode.SelectNodes( $"descendant::attribute[@name='{bodyField}']" ).Count > 0 )
            {
                if( RemoveBodyAttributeFromQuery )
                {
                    /* remove implicit inclusion */
                    var nodesToRemove = new List< XmlNode >() ; 
                    // Matches are copied into a list first, so the node list from SelectNodes is
                    // not modified while it is being enumerated.
                    foreach( XmlNode child in inNode.SelectNodes( $"descendant::attribute[@name='{bodyField}']" ))
                    {
                        nodesToRemove.Add( child ); 
                    }
                    foreach( XmlNode node in nodesToRemove )
                    {
                        node.ParentNode?.RemoveChild( node );                       
                    }
                }

                // Also true when the attribute stays in the query; PostProcessFetch then skips
                // rows that already carry the body.
                return true;
            }

            // No body requested: PreProcFetch skips this element and adds no id.
            return false;
        }

        /// <summary>
        /// Pre-Process the Fetch XML. 
        /// Purpose: Should there be a body attribute included in a note or attachment entity, remove it 
        /// and add the id attribute (if not present).
        /// </summary>
        /// <param name="inFetchXML"></param>
        /// <returns>Tuple of processed Fetch XML <see cref="string"/> and the <see cref="AliasMap">AliasMaps</see> 
        /// that are added and need post-processing</returns>
        public static Tuple< string, List< AliasMap > > PreProcFetch( ref string inFetchXML )
        {
            // One AliasMap per element that requested a body; PostProcessFetch needs this list.
            var idAliases = new List< AliasMap >();
            // The text check is a cheap pre-filter that skips XML parsing when the query names
            // none of the note or attachment entities handled below; such a query is returned
            // unchanged with an empty alias list.
            if( !s_filePostProcessingInfos.Select( pppi => pppi.LogicalName ).Any( inFetchXML.Contains ) )
            {
                return new Tuple< string, List< AliasMap > >( inFetchXML, idAliases );
            }
            try
            {
                var doc = new XmlDocument();
                doc.LoadXml( inFetchXML );

                foreach( FetchFilePostProcessingInfo pppi in s_filePostProcessingInfos )
                {
                    // Only exact name matches are handled; entity elements get an alias map
                    // without an alias.
                    foreach( XmlNode node in doc.SelectNodes( $"descendant::entity[@name='{pppi.LogicalName}']" ) )
                    {
                        string defaultAlias = node.Attributes[ "name" ].Value + "id";
                        var aliasMap = new AliasMap( null, defaultAlias, pppi ); 
                        // The body check runs first and may strip the body attribute, so the id is
                        // added only to elements that requested the body.
                        if( !RequestHasNoteBodyAttribute( node, aliasMap ) )
                        {
                            continue;
                        }

                        aliasMap.IdAddedToQuery = RequestHasNoteBodyAttribute( node, defaultAlias );
                        // Contains relies on AliasMap equality, so elements yielding equal maps
                        // add one entry.
                        if( !idAliases.Contains( aliasMap ) )
                        {
                            idAliases.Add( aliasMap );
                        }
                    }

                    foreach( XmlNode node in doc.SelectNodes( $"descendant::link-entity[@name='{pppi.LogicalName}']" ) )
                    {
                        string defaultAlias = node.Attributes[ "name" ].Value + "id";
                        // The alias attribute wins; otherwise the provider-specific attribute is
                        // used, and without either the alias stays null.
                        string alias = node.Attributes[ "alias" ]?.Value ?? node.Attributes[ "CrmDataProvider.Provider.CrmDataProvider.LinkEntityAlias" ]?.Value;
                        var aliasMap = new AliasMap( alias, defaultAlias, pppi ); 

                        if( !RequestHasNoteBodyAttribute( node, aliasMap ) )
                        {
                            continue;
                        }

                        aliasMap.IdAddedToQuery = RequestHasNoteBodyAttribute( node );
                        if( !idAliases.Contains( aliasMap ) )
                        {
                            idAliases.Add( aliasMap );
                        }
                    }
                }

                return new Tuple< string, List< AliasMap > >( doc.OuterXml, idAliases );
            }
            catch( Exception )
            {
                // Any failure, such as unparsable XML, returns the input text together with the
                // alias maps gathered before the failure.
                return new Tuple< string, List< AliasMap > >( inFetchXML, idAliases );
            }
        }

        /// <summary>
        /// Post-Process Fetch Result: Set the body attribute using the id attribute
        /// </summary>
        /// <param name="fetchresult"></param>
        /// <returns></returns>
        public static string PostProcessFetch( 
            Func< QueryBase, EntityCollection > inQueryExpressionHandler,
            ref string fetchresult,
            List< AliasMap > idAliases,
            IDebugger inDebug )
        {
            // Timed first over loading and collecting, then restarted for each body query.
            var stopWatch = new Stopwatch(); 
            try
            {
                inDebug?.Information( "Beginning post-processing." );
                stopWatch.Start(); 

                // 1) Exit immediately, if there is no information
                if( idAliases == null || idAliases.Count == 0 )
                {
                    // With no alias maps there is nothing to restore, so the result is returned
                    // without parsing.
                    return fetchresult;
                }

                // 2) Read XML 
                var xResult = new XmlDocument();
                xResult.LoadXml( fetchresult );

                // Keyed by the row element object (the id element's parent), holding the id and
                // alias pairs whose bodies that row needs.
                var dNodesToAttach = new Dictionary< XmlNode, List< KeyValuePair< Guid, AliasMap > > >(); 
                inDebug?.Information( "  Loaded XML for result set processing" );

                // 3) Collect all nodes that need to be replaced 
                foreach( AliasMap am in idAliases )
                {
                    // Result elements are matched by name, so AliasedIdFieldName must equal the
                    // element name used in the result XML.
                    foreach( XmlNode node in xResult.SelectNodes( "descendant::" + am.AliasedIdFieldName ) )
                    {
                        if( node.ParentNode.SelectNodes( "descendant::" + am.AliasedBodyFieldName ).Count > 0 )
                        {
                            /* may happen in the "implicit" case */
                            continue; 
                        }

                        if( !dNodesToAttach.ContainsKey( node.ParentNode ) )
                        {
                            dNodesToAttach.Add( node.ParentNode, new List< KeyValuePair< Guid, AliasMap > >() );
                        }
                        // new Guid throws on text that is not a GUID, and the outer catch then
                        // returns the unprocessed result.
                        dNodesToAttach[ node.ParentNode ].Add( 
                            new KeyValuePair< Guid, AliasMap >( new Guid( node.InnerText ), am ) ); 
                    }
                }

                inDebug?.Information( "  Identified the nodes that may require note-body insertion" );
                // Deduplicates ids per alias map so each body is fetched once: two rows both
                // holding id G for map A give requests[A] = { G: null }, one query for one id, and
                // both rows later receive the same body.
                var requests = new Dictionary< AliasMap, Dictionary< Guid, string > >(); 
                foreach( List< KeyValuePair< Guid, AliasMap > > lKvp in dNodesToAttach.Values )
                {
                    foreach( var kvp in lKvp )
                    {
                        if( !requests.ContainsKey( kvp.Value ) )
                        {
                            requests.Add( kvp.Value, new Dictionary< Guid, string > () );
                        }
                        if( !requests[ kvp.Value ].ContainsKey( kvp.Key ) )
                        {
                            requests[ kvp.Value ].Add( kvp.Key, null ); 
                        }
                    }
                }

                stopWatch.Stop(); 
                inDebug?.Information( $"  Data collected in {stopWatch.ElapsedMilliseconds} ms" );

                // Import Body Attributes 
                foreach( var kvp in requests )
                {
                    inDebug?.Information( $"  Issuing {kvp.Key.MetaData.LogicalName} fetch request. IDs include: {kvp.Value.Count} items" );

                    /* retrieve entity objects */

                    stopWatch.Restart(); 

                    // One query per alias map, with an In condition over all its collected ids,
                    // selecting the id, the body field, createdon and modifiedon.
                    var request = new QueryExpression( kvp.Key.MetaData.LogicalName ); 
                    request.ColumnSet = new ColumnSet( kvp.Key.IdAttributeName, kvp.Key.MetaData.BodyField, "createdon", "modifiedon" ); 
                    request.Criteria.AddCondition( kvp.Key.IdAttributeName, ConditionOperator.In, 
                        kvp.Value.Keys.Select( i => ( object )i ).ToArray() ); 

                    EntityCollection entities = inQueryExpressionHandler?.Invoke( request ); 

                    stopWatch.Stop();
                    inDebug?.Information( $"  Request complete in {stopWatch.ElapsedMilliseconds} ms. There are {entities.Entities.Count} results:" +
                        $"{String.Join( ",", entities.Entities.Select( e => ( object )e.Id ))}" );

                    /* process entity objects */
                    foreach( Microsoft.Xrm.Sdk.Entity entity in entities.Entities )
                    {
                        // Bodies are stored under each returned entity's Id; ids with no returned
                        // entity keep null.
                        kvp.Value[ entity.Id ] = entity.GetAttributeValue< string >( kvp.Key.MetaData.BodyField );
                    };
                }
                inDebug?.Information( $"  Processed the results" );

                /* insert new nodes */
                foreach( KeyValuePair< XmlNode, List< KeyValuePair< Guid, AliasMap > > > kvp in dNodesToAttach )
                {
                    /* insert every sibling node and create a new one if a dictionary match exists. */
                    foreach( var iKvp in kvp.Value )
                    {
                        // The element is named after the map's aliased body field and created in
                        // the result document.
                        XmlNode newBodyNode = kvp.Key.OwnerDocument.CreateElement( iKvp.Value.AliasedBodyFieldName ); 
                        newBodyNode.InnerText = requests[ iKvp.Value ][ iKvp.Key ]; 

                        // Empty or whitespace-only bodies add no element, so rows whose record was
                        // not returned get no body node.
                        if( !String.IsNullOrWhiteSpace( newBodyNode.InnerText ) )
                        {
                            kvp.Key.AppendChild( newBodyNode );
                        }
                    }
                }
                inDebug?.Information( $"  Attached the new nodes" );

                // The success path returns here, before the closing log message.
                return xResult.OuterXml; 
            }
            catch( Exception e )
            {
                // The error is logged, and the unmodified result is returned below.
                inDebug?.Error( "Post-processing of the Fetch-result failed", e );
            }

            // Reached only after a caught exception.
            inDebug?.Information( $"  Processing complete." );
            return fetchresult;
        }
    }
}
