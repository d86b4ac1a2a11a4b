/*
 * Gives a system user record one-to-many navigation collections of process session, process
 * trigger, product, product association, product price level and product substitute records, each
 * marked with its relationship schema name. Every property follows one pattern: the getter passes
 * a key and a null entity role to the SDK's GetRelatedEntities, and the setter passes the same key
 * to SetRelatedEntities between OnPropertyChanging and OnPropertyChanged. The key in each accessor
 * is the result of a dx.ars call with a fixed integer, and within one property all four calls use
 * the same integer, so a value written is the value read back. The properties hold no fields of
 * their own and work only through the related-entity collection inherited from the SDK Entity
 * base.
 */
namespace CrmDataProvider.CRMWebService
{
    public partial class SystemUser : Microsoft.Xrm.Sdk.Entity, System.ComponentModel.INotifyPropertyChanging, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// 1:N, lk_processsession_createdby
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_processsession_createdby")]
        public global::System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.ProcessSession> lk_processsession_createdby
        {
            // Reads the ProcessSession records attached to this object under the key from
            // -1282595145; GetRelatedEntities looks in the entity's local related-entity
            // collection and does not query the server, so it returns only what was loaded or
            // assigned earlier, and may give null rather than an empty sequence when nothing was
            // attached.
            get
            {
                // The null role chooses neither end of the relationship; a role only matters when
                // a relationship links an entity type to itself, and here a user links to
                // sessions.
                return this.GetRelatedEntities<CrmDataProvider.CRMWebService.ProcessSession>(dx.ars(-1282595145), default(System.Nullable<Microsoft.Xrm.Sdk.EntityRole>));
            }

            // Assignment replaces the whole collection stored for this relationship rather than
            // adding to it; to append one session, read the current sequence, extend it and assign
            // the result back.
            set
            {
                // Runs before the write, so anything this call triggers still sees the old
                // collection through the getter.
                this.OnPropertyChanging(dx.ars(-1282595145));
                // Uses the same -1282595145 as the getter; if the integer were changed in only one
                // accessor, a collection assigned here would no longer come back from the getter.
                this.SetRelatedEntities<CrmDataProvider.CRMWebService.ProcessSession>(dx.ars(-1282595145), default(System.Nullable<Microsoft.Xrm.Sdk.EntityRole>), value);
                // Runs after the write, so by this point the getter already returns the newly
                // assigned collection.
                this.OnPropertyChanged(dx.ars(-1282595145));
            }
        }

        /// <summary>
        /// 1:N, lk_processsession_executedby
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_processsession_executedby")]
        public global::System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.ProcessSession> lk_processsession_executedby
        {
            // Same read path as the created-by sessions but with its own integer, -1282595179,
            // even though both properties hold ProcessSession records.
            get
            {
                return this.GetRelatedEntities<CrmDataProvider.CRMWebService.ProcessSession>(dx.ars(-1282595179), default(System.Nullable<Microsoft.Xrm.Sdk.EntityRole>));
            }

            // Writing here goes through the key from -1282595179 only; the created-by sessions are
            // passed a different integer.
            set
            {
                // Keep the changing call before the write; moving it after would let handlers see
                // the new value where they expect the old one.
                this.OnPropertyChanging(dx.ars(-1282595179));
                this.SetRelatedEntities<CrmDataProvider.CRMWebService.ProcessSession>(dx.ars(-1282595179), default(System.Nullable<Microsoft.Xrm.Sdk.EntityRole>), value);
                this.OnPropertyChanged(dx.ars(-1282595179));
            }
        }

        /// <summary>
        /// 1:N, lk_processsession_modifiedby
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_processsession_modifiedby")]
        public global::System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.ProcessSession> lk_processsession_modifiedby
        {
            // Returns sessions under the key from -1282595464, converted to ProcessSession by the
            // SDK call before they reach the caller.
            get
            {
                return this.GetRelatedEntities<CrmDataProvider.CRMWebService.ProcessSession>(dx.ars(-1282595464), default(System.Nullable<Microsoft.Xrm.Sdk.EntityRole>));
            }

            // Example: assigning a list of two sessions here and reading this property back
            // returns those two sessions, because both accessors pass -1282595464.
            set
            {
                this.OnPropertyChanging(dx.ars(-1282595464));
                this.SetRelatedEntities<CrmDataProvider.CRMWebService.ProcessSession>(dx.ars(-1282595464), default(System.Nullable<Microsoft.Xrm.Sdk.EntityRole>), value);
                // The changed call uses the same integer as the changing call, so the pair always
                // brackets one property's write.
                this.OnPropertyChanged(dx.ars(-1282595464));
            }
        }

        /// <summary>
        /// 1:N, lk_processsession_startedby
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_processsession_startedby")]
        public global::System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.ProcessSession> lk_processsession_startedby
        {
            // Reads sessions under the key from -1282595733, the fourth ProcessSession collection
            // so far, each with its own integer.
            get
            {
                return this.GetRelatedEntities<CrmDataProvider.CRMWebService.ProcessSession>(dx.ars(-1282595733), default(System.Nullable<Microsoft.Xrm.Sdk.EntityRole>));
            }

            // Passes the assigned sequence to SetRelatedEntities after announcing the change,
            // under the same integer the getter uses.
            set
            {
                this.OnPropertyChanging(dx.ars(-1282595733));
                this.SetRelatedEntities<CrmDataProvider.CRMWebService.ProcessSession>(dx.ars(-1282595733), default(System.Nullable<Microsoft.Xrm.Sdk.EntityRole>), value);
                this.OnPropertyChanged(dx.ars(-1282595733));
            }
        }

        /// <summary>
        /// 1:N, lk_processsessionbase_createdonbehalfby
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_processsessionbase_createdonbehalfby")]
        public global::System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.ProcessSession> lk_processsessionbase_createdonbehalfby
        {
            // The attribute schema name carries a base segment that the four session properties
            // before it lack; the SDK's query provider maps the property by that text, so it must
            // match the server's relationship name exactly as written.
            get
            {
                // Reads under the key from -1282595767, again with a null role because the
                // relationship is not from one entity type to itself.
                return this.GetRelatedEntities<CrmDataProvider.CRMWebService.ProcessSession>(dx.ars(-1282595767), default(System.Nullable<Microsoft.Xrm.Sdk.EntityRole>));
            }

            set
            {
                // Announces the pending change before the collection is replaced, keeping the same
                // order as every other setter here.
                this.OnPropertyChanging(dx.ars(-1282595767));
                // Stores the whole assigned sequence under -1282595767; any sessions previously
                // held for this property are replaced, not merged.
                this.SetRelatedEntities<CrmDataProvider.CRMWebService.ProcessSession>(dx.ars(-1282595767), default(System.Nullable<Microsoft.Xrm.Sdk.EntityRole>), value);
                this.OnPropertyChanged(dx.ars(-1282595767));
            }
        }

        /// <summary>
        /// 1:N, lk_processsessionbase_modifiedonbehalfby
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_processsessionbase_modifiedonbehalfby")]
        public global::System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.ProcessSession> lk_processsessionbase_modifiedonbehalfby
        {
            // Reads the last ProcessSession collection, under the key from -1282595781.
            get
            {
                return this.GetRelatedEntities<CrmDataProvider.CRMWebService.ProcessSession>(dx.ars(-1282595781), default(System.Nullable<Microsoft.Xrm.Sdk.EntityRole>));
            }

            set
            {
                // The three calls in this setter share -1282595781, and that integer must stay in
                // step with the getter's.
                this.OnPropertyChanging(dx.ars(-1282595781));
                this.SetRelatedEntities<CrmDataProvider.CRMWebService.ProcessSession>(dx.ars(-1282595781), default(System.Nullable<Microsoft.Xrm.Sdk.EntityRole>), value);
                this.OnPropertyChanged(dx.ars(-1282595781));
            }
        }

        /// <summary>
        /// 1:N, lk_processtriggerbase_createdby
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_processtriggerbase_createdby")]
        public global::System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.ProcessTrigger> lk_processtriggerbase_createdby
        {
            // The element type switches to ProcessTrigger here; the SDK call turns each stored
            // record into that type, so the entry keyed from -1282592173 is read as trigger
            // records.
            get
            {
                return this.GetRelatedEntities<CrmDataProvider.CRMWebService.ProcessTrigger>(dx.ars(-1282592173), default(System.Nullable<Microsoft.Xrm.Sdk.EntityRole>));
            }

            // Passes ProcessTrigger as the type argument, matching the getter, so the property
            // reads and writes the same kind of record.
            set
            {
                // Change notifications for this property are raised with the key from -1282592173,
                // bracketing the write below.
                this.OnPropertyChanging(dx.ars(-1282592173));
                this.SetRelatedEntities<CrmDataProvider.CRMWebService.ProcessTrigger>(dx.ars(-1282592173), default(System.Nullable<Microsoft.Xrm.Sdk.EntityRole>), value);
                this.OnPropertyChanged(dx.ars(-1282592173));
            }
        }

        /// <summary>
        /// 1:N, lk_processtriggerbase_createdonbehalfby
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_processtriggerbase_createdonbehalfby")]
        public global::System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.ProcessTrigger> lk_processtriggerbase_createdonbehalfby
        {
            // Reads trigger records under the key from -1282592203, with no entity role given.
            get
            {
                return this.GetRelatedEntities<CrmDataProvider.CRMWebService.ProcessTrigger>(dx.ars(-1282592203), default(System.Nullable<Microsoft.Xrm.Sdk.EntityRole>));
            }

            set
            {
                // Keep this changing, set and changed order; the same three steps appear in every
                // setter in this class.
                this.OnPropertyChanging(dx.ars(-1282592203));
                this.SetRelatedEntities<CrmDataProvider.CRMWebService.ProcessTrigger>(dx.ars(-1282592203), default(System.Nullable<Microsoft.Xrm.Sdk.EntityRole>), value);
                this.OnPropertyChanged(dx.ars(-1282592203));
            }
        }

        /// <summary>
        /// 1:N, lk_processtriggerbase_modifiedby
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_processtriggerbase_modifiedby")]
        public global::System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.ProcessTrigger> lk_processtriggerbase_modifiedby
        {
            // Reads trigger records under the key from -1282592025; the integers of the trigger
            // properties are not in the same order as the properties themselves.
            get
            {
                return this.GetRelatedEntities<CrmDataProvider.CRMWebService.ProcessTrigger>(dx.ars(-1282592025), default(System.Nullable<Microsoft.Xrm.Sdk.EntityRole>));
            }

            set
            {
                // The setter replaces the stored trigger collection under -1282592025 between the
                // two notifications.
                this.OnPropertyChanging(dx.ars(-1282592025));
                this.SetRelatedEntities<CrmDataProvider.CRMWebService.ProcessTrigger>(dx.ars(-1282592025), default(System.Nullable<Microsoft.Xrm.Sdk.EntityRole>), value);
                this.OnPropertyChanged(dx.ars(-1282592025));
            }
        }

        /// <summary>
        /// 1:N, lk_processtriggerbase_modifiedonbehalfby
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_processtriggerbase_modifiedonbehalfby")]
        public global::System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.ProcessTrigger> lk_processtriggerbase_modifiedonbehalfby
        {
            // Reads the last ProcessTrigger collection, keyed from -1282592050.
            get
            {
                return this.GetRelatedEntities<CrmDataProvider.CRMWebService.ProcessTrigger>(dx.ars(-1282592050), default(System.Nullable<Microsoft.Xrm.Sdk.EntityRole>));
            }

            set
            {
                // Uses -1282592050 in all three calls so the notification keys and the stored key
                // agree.
                this.OnPropertyChanging(dx.ars(-1282592050));
                this.SetRelatedEntities<CrmDataProvider.CRMWebService.ProcessTrigger>(dx.ars(-1282592050), default(System.Nullable<Microsoft.Xrm.Sdk.EntityRole>), value);
                this.OnPropertyChanged(dx.ars(-1282592050));
            }
        }

        /// <summary>
        /// 1:N, lk_product_createdonbehalfby
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_product_createdonbehalfby")]
        public global::System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.Product> lk_product_createdonbehalfby
        {
            // Product records begin here; the getter asks for Product under the key from
            // -1282591698 and returns them as that type.
            get
            {
                return this.GetRelatedEntities<CrmDataProvider.CRMWebService.Product>(dx.ars(-1282591698), default(System.Nullable<Microsoft.Xrm.Sdk.EntityRole>));
            }

            // Replaces the Product collection for this relationship; to add one product, read,
            // extend and assign back.
            set
            {
                // Signals the change with the key from -1282591698 before the stored products are
                // replaced.
                this.OnPropertyChanging(dx.ars(-1282591698));
                this.SetRelatedEntities<CrmDataProvider.CRMWebService.Product>(dx.ars(-1282591698), default(System.Nullable<Microsoft.Xrm.Sdk.EntityRole>), value);
                this.OnPropertyChanged(dx.ars(-1282591698));
            }
        }

        /// <summary>
        /// 1:N, lk_product_modifiedonbehalfby
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_product_modifiedonbehalfby")]
        public global::System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.Product> lk_product_modifiedonbehalfby
        {
            // Reads products under the key from -1282591731, the second Product collection with
            // its own integer.
            get
            {
                return this.GetRelatedEntities<CrmDataProvider.CRMWebService.Product>(dx.ars(-1282591731), default(System.Nullable<Microsoft.Xrm.Sdk.EntityRole>));
            }

            set
            {
                // Keep all three calls in this setter on -1282591731 so they match the getter.
                this.OnPropertyChanging(dx.ars(-1282591731));
                this.SetRelatedEntities<CrmDataProvider.CRMWebService.Product>(dx.ars(-1282591731), default(System.Nullable<Microsoft.Xrm.Sdk.EntityRole>), value);
                this.OnPropertyChanged(dx.ars(-1282591731));
            }
        }

        /// <summary>
        /// 1:N, lk_ProductAssociate_createdby
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_ProductAssociate_createdby")]
        public global::System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.ProductAssociation> lk_ProductAssociate_createdby
        {
            // The property and its schema name say ProductAssociate while the element type is
            // ProductAssociation; leave the name as it stands, because the attribute text must
            // match the server's relationship name.
            get
            {
                return this.GetRelatedEntities<CrmDataProvider.CRMWebService.ProductAssociation>(dx.ars(-1282602336), default(System.Nullable<Microsoft.Xrm.Sdk.EntityRole>));
            }

            // Writes ProductAssociation records under the key from -1282602336, the same integer
            // the getter reads.
            set
            {
                this.OnPropertyChanging(dx.ars(-1282602336));
                this.SetRelatedEntities<CrmDataProvider.CRMWebService.ProductAssociation>(dx.ars(-1282602336), default(System.Nullable<Microsoft.Xrm.Sdk.EntityRole>), value);
                this.OnPropertyChanged(dx.ars(-1282602336));
            }
        }

        /// <summary>
        /// 1:N, lk_ProductAssociation_createdonbehalfby
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_ProductAssociation_createdonbehalfby")]
        public global::System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.ProductAssociation> lk_ProductAssociation_createdonbehalfby
        {
            // Reads product association records under the key from -1282602364, with a null role
            // as elsewhere.
            get
            {
                return this.GetRelatedEntities<CrmDataProvider.CRMWebService.ProductAssociation>(dx.ars(-1282602364), default(System.Nullable<Microsoft.Xrm.Sdk.EntityRole>));
            }

            set
            {
                // Announces the change under -1282602364 before the association collection is
                // replaced.
                this.OnPropertyChanging(dx.ars(-1282602364));
                this.SetRelatedEntities<CrmDataProvider.CRMWebService.ProductAssociation>(dx.ars(-1282602364), default(System.Nullable<Microsoft.Xrm.Sdk.EntityRole>), value);
                this.OnPropertyChanged(dx.ars(-1282602364));
            }
        }

        /// <summary>
        /// 1:N, lk_ProductAssociation_modifiedby
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_ProductAssociation_modifiedby")]
        public global::System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.ProductAssociation> lk_ProductAssociation_modifiedby
        {
            // Reads association records under the key from -1282602634.
            get
            {
                return this.GetRelatedEntities<CrmDataProvider.CRMWebService.ProductAssociation>(dx.ars(-1282602634), default(System.Nullable<Microsoft.Xrm.Sdk.EntityRole>));
            }

            set
            {
                // The three calls here share -1282602634; changing only one would split
                // notification and storage keys.
                this.OnPropertyChanging(dx.ars(-1282602634));
                this.SetRelatedEntities<CrmDataProvider.CRMWebService.ProductAssociation>(dx.ars(-1282602634), default(System.Nullable<Microsoft.Xrm.Sdk.EntityRole>), value);
                this.OnPropertyChanged(dx.ars(-1282602634));
            }
        }

        /// <summary>
        /// 1:N, lk_ProductAssociation_modifiedonbehalfby
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_ProductAssociation_modifiedonbehalfby")]
        public global::System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.ProductAssociation> lk_ProductAssociation_modifiedonbehalfby
        {
            // Reads the last ProductAssociation collection, keyed from -1282602663.
            get
            {
                return this.GetRelatedEntities<CrmDataProvider.CRMWebService.ProductAssociation>(dx.ars(-1282602663), default(System.Nullable<Microsoft.Xrm.Sdk.EntityRole>));
            }

            set
            {
                // Raises the changing call first so handlers see the association collection as it
                // stood before the assignment.
                this.OnPropertyChanging(dx.ars(-1282602663));
                this.SetRelatedEntities<CrmDataProvider.CRMWebService.ProductAssociation>(dx.ars(-1282602663), default(System.Nullable<Microsoft.Xrm.Sdk.EntityRole>), value);
                this.OnPropertyChanged(dx.ars(-1282602663));
            }
        }

        /// <summary>
        /// 1:N, lk_productbase_createdby
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_productbase_createdby")]
        public global::System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.Product> lk_productbase_createdby
        {
            // Another Product collection, keyed from -1282591503; its schema name carries the base
            // segment, unlike the two product properties above.
            get
            {
                return this.GetRelatedEntities<CrmDataProvider.CRMWebService.Product>(dx.ars(-1282591503), default(System.Nullable<Microsoft.Xrm.Sdk.EntityRole>));
            }

            set
            {
                // Replaces the products stored under -1282591503 after the changing call.
                this.OnPropertyChanging(dx.ars(-1282591503));
                this.SetRelatedEntities<CrmDataProvider.CRMWebService.Product>(dx.ars(-1282591503), default(System.Nullable<Microsoft.Xrm.Sdk.EntityRole>), value);
                this.OnPropertyChanged(dx.ars(-1282591503));
            }
        }

        /// <summary>
        /// 1:N, lk_productbase_modifiedby
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_productbase_modifiedby")]
        public global::System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.Product> lk_productbase_modifiedby
        {
            // Reads products under the key from -1282591536, the last Product collection in this
            // class.
            get
            {
                return this.GetRelatedEntities<CrmDataProvider.CRMWebService.Product>(dx.ars(-1282591536), default(System.Nullable<Microsoft.Xrm.Sdk.EntityRole>));
            }

            set
            {
                // Keep -1282591536 the same in all three setter calls and in the getter.
                this.OnPropertyChanging(dx.ars(-1282591536));
                this.SetRelatedEntities<CrmDataProvider.CRMWebService.Product>(dx.ars(-1282591536), default(System.Nullable<Microsoft.Xrm.Sdk.EntityRole>), value);
                this.OnPropertyChanged(dx.ars(-1282591536));
            }
        }

        /// <summary>
        /// 1:N, lk_productpricelevel_createdonbehalfby
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_productpricelevel_createdonbehalfby")]
        public global::System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.ProductPriceLevel> lk_productpricelevel_createdonbehalfby
        {
            // ProductPriceLevel records start here; the getter reads them under the key from
            // -1282601153.
            get
            {
                return this.GetRelatedEntities<CrmDataProvider.CRMWebService.ProductPriceLevel>(dx.ars(-1282601153), default(System.Nullable<Microsoft.Xrm.Sdk.EntityRole>));
            }

            // Assigning replaces the stored price level collection rather than merging with
            // records already there.
            set
            {
                // Signals the change under -1282601153 before the write.
                this.OnPropertyChanging(dx.ars(-1282601153));
                this.SetRelatedEntities<CrmDataProvider.CRMWebService.ProductPriceLevel>(dx.ars(-1282601153), default(System.Nullable<Microsoft.Xrm.Sdk.EntityRole>), value);
                this.OnPropertyChanged(dx.ars(-1282601153));
            }
        }

        /// <summary>
        /// 1:N, lk_productpricelevel_modifiedonbehalfby
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_productpricelevel_modifiedonbehalfby")]
        public global::System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.ProductPriceLevel> lk_productpricelevel_modifiedonbehalfby
        {
            // Reads price level records under the key from -1282600984.
            get
            {
                return this.GetRelatedEntities<CrmDataProvider.CRMWebService.ProductPriceLevel>(dx.ars(-1282600984), default(System.Nullable<Microsoft.Xrm.Sdk.EntityRole>));
            }

            set
            {
                // All three setter calls pass -1282600984, matching the getter, so a value written
                // here reads back unchanged.
                this.OnPropertyChanging(dx.ars(-1282600984));
                this.SetRelatedEntities<CrmDataProvider.CRMWebService.ProductPriceLevel>(dx.ars(-1282600984), default(System.Nullable<Microsoft.Xrm.Sdk.EntityRole>), value);
                this.OnPropertyChanged(dx.ars(-1282600984));
            }
        }

        /// <summary>
        /// 1:N, lk_productpricelevelbase_createdby
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_productpricelevelbase_createdby")]
        public global::System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.ProductPriceLevel> lk_productpricelevelbase_createdby
        {
            // Reads price level records under the key from -1282600998, with a null role.
            get
            {
                return this.GetRelatedEntities<CrmDataProvider.CRMWebService.ProductPriceLevel>(dx.ars(-1282600998), default(System.Nullable<Microsoft.Xrm.Sdk.EntityRole>));
            }

            set
            {
                // Keep the changing call before SetRelatedEntities here, as in every other setter.
                this.OnPropertyChanging(dx.ars(-1282600998));
                this.SetRelatedEntities<CrmDataProvider.CRMWebService.ProductPriceLevel>(dx.ars(-1282600998), default(System.Nullable<Microsoft.Xrm.Sdk.EntityRole>), value);
                this.OnPropertyChanged(dx.ars(-1282600998));
            }
        }

        /// <summary>
        /// 1:N, lk_productpricelevelbase_modifiedby
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_productpricelevelbase_modifiedby")]
        public global::System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.ProductPriceLevel> lk_productpricelevelbase_modifiedby
        {
            // Reads the last ProductPriceLevel collection, keyed from -1282601085.
            get
            {
                return this.GetRelatedEntities<CrmDataProvider.CRMWebService.ProductPriceLevel>(dx.ars(-1282601085), default(System.Nullable<Microsoft.Xrm.Sdk.EntityRole>));
            }

            set
            {
                // Notification and storage for this property all use -1282601085.
                this.OnPropertyChanging(dx.ars(-1282601085));
                this.SetRelatedEntities<CrmDataProvider.CRMWebService.ProductPriceLevel>(dx.ars(-1282601085), default(System.Nullable<Microsoft.Xrm.Sdk.EntityRole>), value);
                this.OnPropertyChanged(dx.ars(-1282601085));
            }
        }

        /// <summary>
        /// 1:N, lk_ProductSubstitute_createdby
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_ProductSubstitute_createdby")]
        public global::System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.ProductSubstitute> lk_ProductSubstitute_createdby
        {
            // ProductSubstitute records start here; the getter reads them under the key from
            // -1282601888 and returns them as that type.
            get
            {
                return this.GetRelatedEntities<CrmDataProvider.CRMWebService.ProductSubstitute>(dx.ars(-1282601888), default(System.Nullable<Microsoft.Xrm.Sdk.EntityRole>));
            }

            set
            {
                // Announces the change with -1282601888 before the substitute collection is
                // replaced.
                this.OnPropertyChanging(dx.ars(-1282601888));
                this.SetRelatedEntities<CrmDataProvider.CRMWebService.ProductSubstitute>(dx.ars(-1282601888), default(System.Nullable<Microsoft.Xrm.Sdk.EntityRole>), value);
                this.OnPropertyChanged(dx.ars(-1282601888));
            }
        }

        /// <summary>
        /// 1:N, lk_ProductSubstitute_createdonbehalfby
        /// </summary>
        [Microsoft.Xrm.Sdk.RelationshipSchemaNameAttribute("lk_ProductSubstitute_createdonbehalfby")]
        public global::System.Collections.Generic.IEnumerable<CrmDataProvider.CRMWebService.ProductSubstitute> lk_ProductSubstitute_createdonbehalfby
        {
            // Reads the last collection in this class, product substitutes under the key from
            // -1282601915, with no entity role given.
            get
            {
                return this.GetRelatedEntities<CrmDataProvider.CRMWebService.ProductSubstitute>(dx.ars(-1282601915), default(System.Nullable<Microsoft.Xrm.Sdk.EntityRole>));
            }

            set
            {
                // The changing call comes first, so anything it triggers still reads the old
                // substitutes.
                this.OnPropertyChanging(dx.ars(-1282601915));
                this.SetRelatedEntities<CrmDataProvider.CRMWebService.ProductSubstitute>(dx.ars(-1282601915), default(System.Nullable<Microsoft.Xrm.Sdk.EntityRole>), value);
                // Raised after the write, so the getter already returns the newly assigned
                // substitutes when this runs.
                this.OnPropertyChanged(dx.ars(-1282601915));
            }
        }
    }
}
