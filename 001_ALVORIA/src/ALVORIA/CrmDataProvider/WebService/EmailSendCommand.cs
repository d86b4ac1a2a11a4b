/*
 * Builds and saves a reply, reply-all or forward email in Dynamics CRM from an existing email that
 * is identified by its id. ExecuteCommand loads the source email and copies its attributes into a
 * new Email entity. It then rebuilds the from, to, cc and bcc party lists through
 * SetActivityPartiesAttribute and rearranges them for the chosen command. After that it sets a
 * translated subject prefix, makes the current CRM user the sender and puts an HTML "original
 * message" header in front of the body. Finally it creates the record and, for forwards only,
 * copies the source's attachments onto it. Every CRM call goes through the ManagedConnection
 * passed to the constructor, and every method logs through the shared Debugger when debugging is
 * active.
 */
using ALVORIA.CrmDataProvider.PerfectCoding;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Query;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using System.Web;

namespace ALVORIA.CrmDataProvider.WebService
{
    /// <summary>
    /// Each instance carries one source email id, one command and one connection, and all of the
    /// work happens in a single ExecuteCommand call.
    /// </summary>
    public class EmailSendCommand
    {
        /// <summary>
        /// The three operations ExecuteCommand knows, which control the recipient handling, the
        /// subject prefix and whether attachments are copied.
        /// </summary>
        public enum eCommand
        {
            eForward,
            eReply,
            eReplyAll

        }

        /// <summary>
        /// Id of the email to reply to or forward; ExecuteCommand retrieves it and reads its
        /// attachments by it.
        /// </summary>
        Guid m_oEmailGuid;
        Guid m_oTemplateGuid;
        /// <summary>
        /// Chosen operation, read several times in ExecuteCommand to pick the branches.
        /// </summary>
        eCommand m_oCommand;
        /// <summary>
        /// Supplies the CRM communicator (Retrieve, RetrieveMultiple, Create, current user) and the
        /// translator for the subject prefixes and header labels.
        /// </summary>
        ManagedConnection m_oConnection;

        /// <summary>
        /// Only stores its arguments; no CRM call is made until ExecuteCommand runs.
        /// </summary>
        public EmailSendCommand(Guid inEmailGuid, eCommand inCommand, ManagedConnection inConnection)
        {
            this.EmailGuid = inEmailGuid;
            this.Command = inCommand;
            this.m_oConnection = inConnection;
        }

        Guid EmailGuid
        {
            get
            {
                return this.m_oEmailGuid;
            }
            set
            {
                this.m_oEmailGuid = value;
            }
        }

        Guid TemplateGuid
        {
            get
            {
                return this.m_oTemplateGuid;
            }
            set
            {
                this.m_oTemplateGuid = value;
            }
        }

        eCommand Command
        {
            get
            {
                return this.m_oCommand;
            }
            set
            {
                this.m_oCommand = value;
            }
        }

        /// <summary>
        /// Replaces the target's party list under inAttribute with a new collection, so the target
        /// never shares the source's collection. Parties whose PartyId is not a "systemuser", and
        /// parties given only by an address, are added, so system users are dropped from from/to/cc/bcc. The
        /// key always exists on the target afterwards, even when the source lacks it. Errors for a
        /// single party are swallowed and the loop goes on.
        /// </summary>
        void SetActivityPartiesAttribute(string inAttribute, Microsoft.Xrm.Sdk.Entity inSourceEmail, Microsoft.Xrm.Sdk.Entity inTargetEmail)
        {
            try
            {
                if (!inTargetEmail.Attributes.ContainsKey(inAttribute))
                    inTargetEmail.Attributes.Add(inAttribute, new Microsoft.Xrm.Sdk.EntityCollection());
                else
                    inTargetEmail.Attributes[inAttribute] = new Microsoft.Xrm.Sdk.EntityCollection();
                if(inSourceEmail.Attributes.ContainsKey(inAttribute))
                {
                    // Each entity in the source collection is cast to ActivityParty; an entity of
                    // another type throws here, the outer catch ends the loop, and the target
                    // keeps only the parties added so far.
                    foreach (global::CrmDataProvider.CRMWebService.ActivityParty party in ((Microsoft.Xrm.Sdk.EntityCollection)inSourceEmail.Attributes[inAttribute]).Entities)
                    {
                        try
                        {
                            if (party.PartyId != null)
                            {
                                if (party.PartyId.LogicalName != "systemuser")
                                {
                                    global::CrmDataProvider.CRMWebService.ActivityParty newParty = new global::CrmDataProvider.CRMWebService.ActivityParty();
                                    // Only the party reference (logical name, id and display name)
                                    // goes into the new party; the source party's other fields,
                                    // such as AddressUsed and ParticipationTypeMask, are not
                                    // copied for referenced parties.
                                    newParty.PartyId = new Microsoft.Xrm.Sdk.EntityReference(party.PartyId.LogicalName, party.PartyId.Id) { Name = party.PartyId.Name };
                                    (inTargetEmail[inAttribute] as Microsoft.Xrm.Sdk.EntityCollection).Entities.Add(newParty);
                                }
                            }
                            else
                            {
                                // For an address-only party, AddressUsed and ParticipationTypeMask
                                // are carried over and the address becomes the reference's display
                                // name.
                                global::CrmDataProvider.CRMWebService.ActivityParty partyWithoutPartyRef = new global::CrmDataProvider.CRMWebService.ActivityParty() { AddressUsed = party.AddressUsed };
                                // The reference is built from the source party's own
                                // ActivityPartyId under the logical name "email"; if that id is
                                // null, Value throws, the inner catch swallows the error and only
                                // this party is skipped.
                                partyWithoutPartyRef.PartyId = new Microsoft.Xrm.Sdk.EntityReference("email", party.ActivityPartyId.Value) { Name = party.AddressUsed };
                                partyWithoutPartyRef.ParticipationTypeMask = party.ParticipationTypeMask;
                                (inTargetEmail[inAttribute] as Microsoft.Xrm.Sdk.EntityCollection).Entities.Add(partyWithoutPartyRef);
                            }
                        }
                        catch { }
                            }
                }
            }

            catch (Exception e)
            {
            }
        }

        string ActivityPartiesToString(string inAttribute, Microsoft.Xrm.Sdk.Entity inEmail)
        {
            string result = string.Empty;

            try
            {
                if (inEmail.Attributes.ContainsKey(inAttribute))
                {
                    // A party with a null PartyId throws inside the loop, and the catch then
                    // returns only the entries built before it.
                    foreach (global::CrmDataProvider.CRMWebService.ActivityParty party in ((Microsoft.Xrm.Sdk.EntityCollection)inEmail.Attributes[inAttribute]).Entities)
                    {
                        result += party.PartyId.Name + " (" + party.AddressUsed + "), ";
                    }
                }
            }

            catch (Exception e)
            {
            }
            // Removes the trailing ", " after the last entry; TrimEnd strips every trailing comma
            // and space, not just one pair.
            return result.TrimEnd(new char[] { ',', ' ' });
        }

        /// <summary>
        /// Scans a text of activityParty/addressUsed fragments for the entry whose part before "
        /// OR" matches inUserId, ignoring case, and returns the text after that space. An empty or
        /// null input returns an empty string at once, and so does a scan with no match.
        /// </summary>
        string GetAdressUsedByPartyId(string inActivityPartyAttribute, string inUserId)
        {

            if (string.IsNullOrEmpty(inActivityPartyAttribute))
                return string.Empty;
                // Splitting on '>' leaves pieces such as "<addressUsed" without their closing
                // bracket; the Replace calls below then strip the remaining tag text and the
                // newlines from each piece.
                string[] items = inActivityPartyAttribute.Split('>');
                for (int i = 0; i < items.Length; i++)
                {
                    items[i] = items[i].Replace("<activityParty>", string.Empty);
                    items[i] = items[i].Replace("</activityParty>", string.Empty);
                    items[i] = items[i].Replace(System.Environment.NewLine, string.Empty);
                    items[i] = items[i].Replace("<addressUsed>", string.Empty);
                    int index = items[i].IndexOf(" OR");
                    if (index != -1)
                    {
                        string addressUsed = items[i].Substring(0, index);
                        string userId = items[i].Substring(index + 1, items[i].Length - (index + 1));
                        if (addressUsed.ToLower() == inUserId.ToLower())
                        return userId;
                    }
                }
                return string.Empty;
        }
    /// <summary>
    /// Looks for the current user's signature with a series of activityparty queries and returns
    /// the partyid text of the first hit. It returns null when the user lookup finds nothing, fails
    /// its check or throws, and an empty string when the user check passes but neither party query
    /// finds a row.
    /// </summary>
    [MethodName("GetUserSignature")]
    string GetDefaultSignature()
        {
            // The debugger session is opened only when debugging is active, and the finally block
            // closes it with the collected output text.
            IDebugger dbg = null;
            if (Debugger.DebuggingIsActive)
                dbg = Debugger.UserDebugger.StartMemberDebugging(MethodInfo.GetCurrentMethod().ToString());
            string strDbgOutput = string.Empty;

            string result = null;


            try
            {
                QueryExpression query;
                Guid userGuid = this.m_oConnection.CrmCommunicator.GetCurrentCrmUser().UserId;
                // Both fetch-XML fragments embed the current user's id in braces format ("B"), and
                // each is later used as a Like pattern on addressused.
                string partyPattern = "<fetch version=\"1.0\" output-format=\"xml-platform\" mapping=\"logical\" distinct=\"false\" count=\"1\"><entity name=\"activityparty\">" +
                                        "<attribute name=\"addressused\" /><filter type=\"and\"><condition attribute=\"partyid\" operator=\"eq\" value=\"" + userGuid.ToString("B");
                userGuid = this.m_oConnection.CrmCommunicator.GetCurrentCrmUser().UserId;

                string userListPattern = "<fetch version=\"1.0\" top=\"1\" mapping=\"logical\"><entity name=\"systemuserlist\">" +
                                                    "<attribute name=\"systemuserid\" /><filter type=\"and\"><condition attribute=\"systemuserid\" operator=\"eq\" value=\"" + userGuid.ToString("B");

                query = new QueryExpression("activityparty");
                query.ColumnSet = new ColumnSet(new string[] { "partyid" });
                // The first query must return a row, and its first row's partyid decides whether
                // the search goes on.
                query.Criteria.AddCondition("addressused", ConditionOperator.Like, userListPattern);
                var users = this.m_oConnection.CrmCommunicator.RetrieveMultiple(query);

                if (users.Entities.Count == 0)
                {
                    if (Debugger.DebuggingIsActive && dbg != null)
                        dbg.Information("Benutzer wurde nicht gefunden");
                    result = null;
                }
                else
                {
                    var user = users[0]["partyid"].ToString();

                    // The search goes on only when the text GetAdressUsedByPartyId finds for the
                    // key "systemuserid=" equals "systemuserlist", ignoring case; otherwise result
                    // stays null.
                    if (GetAdressUsedByPartyId(user, "systemuserid=").ToLower() != "systemuserlist")
                    {
                        if (Debugger.DebuggingIsActive && dbg != null)
                            dbg.Information("Fehler bei der Suche nach dem Benutzer");
                        result = null;
                    }
                    else
                    {

                        query = new QueryExpression("activityparty");
                        query.ColumnSet = new ColumnSet(new string[] { "partyid" });
                        query.Criteria.AddCondition("addressused", ConditionOperator.Like, partyPattern);

                        var parties = this.m_oConnection.CrmCommunicator.RetrieveMultiple(query);



                        // no activityparty was found
                        string strResult = string.Empty;
                        if (parties.Entities.Count == 0)
                        {
                            if (Debugger.DebuggingIsActive && dbg != null)
                                dbg.Information("Activity ist nicht verknüpft");

                            // Fallback search used only when the user-specific pattern found no
                            // party; it matches addressused against the literal pattern "false".
                            query = new QueryExpression("activityparty");
                            query.ColumnSet = new ColumnSet(new string[] { "partyid" });
                            query.Criteria.AddCondition("addressused", ConditionOperator.Like, "false");

                            parties = this.m_oConnection.CrmCommunicator.RetrieveMultiple(query);

                            if (parties.Entities.Count == 0)
                            {
                                if (Debugger.DebuggingIsActive && dbg != null)
                                    dbg.Information("Es konnte auch kein Active-Yser gefunden werden");
                            }
                            else
                            {
                                strResult = parties[0]["partyid"].ToString();
                            }
                        }
                        else
                        {
                            strResult = parties[0]["partyid"].ToString();
                        }

                        // strResult starts as an empty string, so result is empty rather than null
                        // when both party queries come back empty, and the debug text then still
                        // reports a found signature.
                        result = strResult;
                        if (Debugger.DebuggingIsActive && dbg != null)
                            if (result != null)
                                strDbgOutput = "Gefundene Signatur : " + result.ToString();
                            else
                                strDbgOutput = "Keine Signatur gefunden";
                    }
                }
            }
            catch (Exception e)
            {
                // Logs the exception and each nested inner exception, and stores the outer one as
                // the debugger's last exception.
                if (Debugger.DebuggingIsActive && dbg != null)
                {
                    dbg.Error(e);
                    var ee = e.InnerException;
                    while (ee != null)
                    {
                        dbg.InnerError(ee);
                        ee = ee.InnerException;
                    }

                    dbg.LastException = e;
                }

                // With ThrowOnException set, the exception is rethrown to the caller and the lines
                // below are skipped; otherwise the method returns null.
                if (Debugger.ThrowOnException)
                    throw e;

                if (Debugger.DebuggingIsActive && dbg != null)
                    if (result != null)
                        strDbgOutput = "Exception bei Suche nach Signatur, folgende Signatur gefunden";
                    else
                        strDbgOutput = "Exception bei Suche nach Signatur, keine Signatur gefunden";

                result = null;
            }
            finally
            {
                if (Debugger.DebuggingIsActive && dbg != null)
                    dbg.StopMemberDebugging(strDbgOutput);
            }




            return result;
        }

        [MethodName("ExecuteCommand")]
        public global::CrmDataProvider.CRMWebService.Email ExecuteCommand()
        {
            global::CrmDataProvider.CRMWebService.Email oNewEmail;
            IDebugger dbg = null;
            if (Debugger.DebuggingIsActive)
                dbg = Debugger.UserDebugger.StartMemberDebugging(MethodInfo.GetCurrentMethod().ToString());
            
            string strDbgOutput = "";
            try
            {
                global::CrmDataProvider.CRMWebService.Email newEmail = new global::CrmDataProvider.CRMWebService.Email();
                oNewEmail = newEmail;
                // Only these source columns are retrieved and then copied, so the new email starts
                // with exactly these attributes; the party lists among them are rebuilt further
                // down.
                string[] columnSet = new string[]
                {
                    "createdby", "description", "activityid", "subject", "subscriptiontrackingdeferrederroremail", "createdon", "modifiedon", "ownerid",
                      "statecode", "statuscode", "to", "from", "cc", "bcc"
                };
                if (Debugger.DebuggingIsActive)
                {
                    if (dbg != null)
                        dbg.Information("Suche Quell-Email mit GUID : " + EmailGuid);
                }

                // The result is cast with "as", so a retrieved entity that is not an Email type
                // gives null and takes the "no source email" branch.
                global::CrmDataProvider.CRMWebService.Email srcEmail = this.m_oConnection.CrmCommunicator.Retrieve("email", this.EmailGuid, new ColumnSet(columnSet)) as global::CrmDataProvider.CRMWebService.Email;
                if (srcEmail != null)
                {
                    if (Debugger.DebuggingIsActive)
                    {
                        if (dbg != null)
                            dbg.Information("Quell-Email wurde gefunden. Kopiere ausgewählte Attribute in das Antwort/Weiterleitung/Allen antworten -Email");

                    }

                    // Copies every retrieved attribute, including activityid, which is removed
                    // again before Create.
                    foreach (KeyValuePair<string, object> attribute in srcEmail.Attributes)
                    {
                        if (!oNewEmail.Attributes.Contains(attribute.Key))
                            oNewEmail.Attributes.Add(attribute);
                        else
                            oNewEmail.Attributes[attribute.Key] = attribute.Value;

                    }

                    // Subjects longer than 200 characters are cut to their first 199, for example
                    // a 250-character subject becomes 199 characters; the same cut is repeated
                    // after the prefix is added.
                    if (oNewEmail.Attributes.ContainsKey("subject") && oNewEmail.Attributes["subject"].ToString().Length > 200)
                        oNewEmail.Attributes["subject"] = oNewEmail.Attributes["subject"].ToString().Substring(0, 199);
                    if (Debugger.DebuggingIsActive)
                    {
                        if (dbg != null)
                            dbg.Information("Kopiere Attribute : subscriptiontrackingdeferrederroremail, statecode, statuscode");

                    }
                    // Replaces each party list with a fresh collection without system users. After
                    // these calls all four keys exist on the new email, which the indexer reads
                    // and casts below depend on.
                    SetActivityPartiesAttribute("from", srcEmail, oNewEmail);
                    SetActivityPartiesAttribute("to", srcEmail, oNewEmail);
                    SetActivityPartiesAttribute("cc", srcEmail, oNewEmail);
                    SetActivityPartiesAttribute("bcc", srcEmail, oNewEmail);

                    string quotedOriginalSubjectPrefix = string.Empty;

                    // Antworten an Absender oder an alle
                    if (Command == eCommand.eReply || Command == eCommand.eReplyAll)
                    {
                        if (Debugger.DebuggingIsActive)
                        {
                            if (dbg != null)
                                dbg.Information("Verarbeite Kommando : " + Command);
                        }

                        // The prefix is looked up by key through the connection's translator, with
                        // "RE: " passed as the second argument.
                        quotedOriginalSubjectPrefix = this.m_oConnection.DefaultTranslator.TranslateString("Reply_EmailSendCommand", "RE: ");

                        // The lists are read before any are overwritten, so "from" still holds the
                        // original sender when it is copied to "to".
                        object from = oNewEmail.Attributes["from"];
                        object to = oNewEmail.Attributes["to"];
                        object bcc = oNewEmail.Attributes["bcc"];
                        object cc = oNewEmail.Attributes["cc"];

                        if (Command == eCommand.eReply)
                        {
                            if (Debugger.DebuggingIsActive)
                            {
                                if (dbg != null)
                                    dbg.Information("Verarbeite Antwort-Kommando");
                            }

                            // Vorher stand im Empfängerfeld der Person, an die die Nachricht gesendet wurde,
                            // nun setzen wir der ursprünglichen Absender ein:
                            oNewEmail.Attributes["to"] = from;
                            oNewEmail.Attributes["bcc"] = null;
                            oNewEmail.Attributes["cc"] = null;
                        }
                        else
                        {
                            if (Debugger.DebuggingIsActive)
                            {
                                if (dbg != null)
                                    dbg.Information("Verarbeite 'Allen Antworden'-Kommando");
                            }

                            // Reply-all merges the original "to" and "from" parties into the new
                            // "to", keyed by party reference id or, for address-only parties, by
                            // ActivityPartyId. "to" is read first, so for a duplicate key the "to"
                            // entry is kept. For example, to {A, B} and from {A} give {A, B}. cc
                            // and bcc stay as copied.
                            Dictionary<Guid, global::CrmDataProvider.CRMWebService.ActivityParty> dictionary = new Dictionary<Guid, global::CrmDataProvider.CRMWebService.ActivityParty>();

                            foreach (global::CrmDataProvider.CRMWebService.ActivityParty ap in ((Microsoft.Xrm.Sdk.EntityCollection)oNewEmail.Attributes["to"]).Entities)
                            {
                                if (ap.PartyId != null)
                                {
                                    if (!dictionary.ContainsKey(ap.PartyId.Id))
                                        dictionary.Add(ap.PartyId.Id, ap);
                                }
                                else
                                {
                                    // The explicit Guid cast throws when ActivityPartyId is null;
                                    // that exception is not caught per party and ends in the
                                    // method's outer catch.
                                    if (!dictionary.ContainsKey((Guid)ap.ActivityPartyId))
                                        dictionary.Add((Guid)ap.ActivityPartyId, ap);
                                }

                            }
                            foreach (global::CrmDataProvider.CRMWebService.ActivityParty ap in ((Microsoft.Xrm.Sdk.EntityCollection)oNewEmail.Attributes["from"]).Entities)
                            {
                                if (ap.PartyId != null)
                                {
                                    if (!dictionary.ContainsKey(ap.PartyId.Id))
                                        dictionary.Add(ap.PartyId.Id, ap);
                                }
                                else
                                {
                                    if (!dictionary.ContainsKey((Guid)ap.ActivityPartyId))
                                        dictionary.Add((Guid)ap.ActivityPartyId, ap);
                                }
                            }

                            // Dictionary.Values gives the parties to ToList for the new
                            // collection; Dictionary does not document an enumeration order.
                            oNewEmail.Attributes["to"] = new Microsoft.Xrm.Sdk.EntityCollection(dictionary.Values.ToList<Microsoft.Xrm.Sdk.Entity>());
                        }

                        if (Debugger.DebuggingIsActive)
                        {
                            if (dbg != null)
                                dbg.Information("Entferne Absenderkopf");
                        }
                        // Clearing "from" here is temporary, because the current user is set as
                        // the sender after the subject is built.
                        oNewEmail.Attributes["from"] = null;


                    }
                    else
                    {
                        if (this.Command == eCommand.eForward)
                        {
                            if (Debugger.DebuggingIsActive)
                            {
                                if (dbg != null)
                                    dbg.Information("Verarbeite 'Weiterleitung' - Kommando");
                            }

                            // Das Anschreiben ist anders
                            quotedOriginalSubjectPrefix = this.m_oConnection.DefaultTranslator.TranslateString("Forward_EmailSendCommand", "FW: ");

                            // Die Empfänger und der Absender werden geleert:
                            oNewEmail.Attributes["from"] = null;
                            // A forward starts with an empty sender, "to", cc and bcc.
                            oNewEmail.Attributes["to"] = null;
                            // Forward differs from the replies only here and in the attachment
                            // copy below; all recipients must be entered by the user.
                            oNewEmail.Attributes["bcc"] = null;
                            oNewEmail.Attributes["cc"] = null;

                        }

                    }

                    // Attribute hinzufügen falls nicht vohanden
                    if (!oNewEmail.Attributes.ContainsKey("subject"))
                        oNewEmail.Attributes.Add("subject", string.Empty);

                    if (Debugger.DebuggingIsActive)
                    {
                        if (dbg != null)
                            dbg.Information("Füge hinzufügen des Antwort-Präfixes und der Email-Website und den Mail-Body ein. Präfix  : " + quotedOriginalSubjectPrefix);
                    }
                    // Trace: prefix "RE: " and subject "Hello" give "RE: Hello". A null subject
                    // yields just the prefix, because the object is concatenated as an empty
                    // string.
                    oNewEmail["subject"] = quotedOriginalSubjectPrefix + oNewEmail["subject"];

                    if (oNewEmail.Attributes.ContainsKey("subject") && oNewEmail.Attributes["subject"].ToString().Length > 200)
                        oNewEmail.Attributes["subject"] = oNewEmail.Attributes["subject"].ToString().Substring(0, 199);

                    if (Debugger.DebuggingIsActive)
                    {
                        if (dbg != null)
                            dbg.Information("Füge Absender-Kopf ein.");
                    }
                    // The sender is always replaced with one party that refers to the current CRM
                    // user, whatever the command.
                    EntityCollection entityCollection = new EntityCollection();
                    entityCollection.Entities.Add(new global::CrmDataProvider.CRMWebService.ActivityParty()
                    {
                        PartyId = new Microsoft.Xrm.Sdk.EntityReference("systemuser", this.m_oConnection.CrmCommunicator.GetCurrentCrmUser().UserId)
                    });

                    if (Debugger.DebuggingIsActive)
                    {
                        if (dbg != null)
                            dbg.Information("Entferne Attribut from");
                    }

                    oNewEmail.Attributes["from"] = entityCollection;

                    try
                    {
                        // Sets the flag to true on every new email; the empty catch lets the
                        // method go on if setting it throws.
                        oNewEmail.Attributes["subscriptiontrackingdeferrederroremail"] = true;
                    }
                    catch
                    {

                    }

                    string strAnschreiben = null;

                    if (Debugger.DebuggingIsActive)
                    {
                        if (dbg != null)
                            dbg.Information("Prüfe ob Email eine Signatur hat.");
                    }

                    // The returned signature is not stored, and the empty catch keeps its errors
                    // from stopping the command.
                    try
                    {
                        GetDefaultSignature();
                    }
                    catch (Exception ex)
                    {

                    }

                    // strAnschreiben starts as null; string.Concat treats null as empty, so the
                    // header begins with the separator line.
                    strAnschreiben = string.Concat(strAnschreiben, "------------------------------------------------------------------------<br>",
                        this.m_oConnection.DefaultTranslator.TranslateString("OriginalMessage_EmailSendCommand", "Original Message"), "<br>");
                    // The From and To lines are built from the source email, so unlike the new
                    // recipient lists they still include system users; the names are HTML-encoded
                    // before they go into the HTML body.
                    strAnschreiben = string.Concat(strAnschreiben, "<b>", 
                        this.m_oConnection.DefaultTranslator.TranslateString("From_EmailSendCommand", "From"), ":</b> ",
                        HttpUtility.HtmlEncode(this.ActivityPartiesToString("from", srcEmail)), "<br>");
                    // CreatedOn.Value throws when the source has no createdon, which sends control
                    // to the outer catch before anything is created.
                    strAnschreiben = string.Concat(strAnschreiben, "<b>",
                        this.m_oConnection.DefaultTranslator.TranslateString("Sent_EmailSendCommand", "Sent")
                        , ":</b> ", srcEmail.CreatedOn.Value, "<br>");
                    strAnschreiben = string.Concat(strAnschreiben, "<b>",
                        this.m_oConnection.DefaultTranslator.TranslateString("To_EmailSendCommand", "To"),
                        ":</b> ", HttpUtility.HtmlEncode(ActivityPartiesToString("to", srcEmail)), "<br>");
                    strAnschreiben = string.Concat(strAnschreiben, "<b>",
                        this.m_oConnection.DefaultTranslator.TranslateString("Subject_EmailSendCommand", "Subject")
                        , ":</b> ", HttpUtility.HtmlEncode(srcEmail.Subject), "<br>");
                    strAnschreiben = strAnschreiben + "<br>";
                    strAnschreiben = strAnschreiben + "<br>";

                    if (Debugger.DebuggingIsActive)
                    {
                        if (dbg != null)
                            dbg.Information("Füge Anschreiben ein.");
                    }

                    // The header goes before the original body. If description is null or
                    // missing (an email without body), the concatenation yields just the header.
                    oNewEmail.Attributes["description"] = strAnschreiben + oNewEmail.GetAttributeValue<string>("description");
                    // Holds the id that Create returns; the attachment copies below use this value
                    // as their parent email.
                    Guid srcEmailGuid = Guid.NewGuid(); ;

                    try
                    {
                        // activityid was copied from the source in the attribute loop; removing it
                        // lets Create assign a new id instead of reusing the source's.
                        if (oNewEmail.Attributes.ContainsKey("message_id"))
                            oNewEmail.Attributes.Remove("message_id");
                        if (oNewEmail.Attributes.ContainsKey("activityid"))
                            oNewEmail.Attributes.Remove("activityid");

                        if (Debugger.DebuggingIsActive)
                        {
                            if (dbg != null)
                                dbg.Information("Erstelle Email");
                        }

                        // A failed Create is only logged, and the code still goes on to the
                        // attachment copy and the return.
                        srcEmailGuid = this.m_oConnection.CrmCommunicator.Create(oNewEmail);

                        if (Debugger.DebuggingIsActive)
                        {
                            if (dbg != null)
                                dbg.Information("Email erstellt, id = " + srcEmailGuid);
                        }
                        oNewEmail.Id = srcEmailGuid;

                    }
                    catch (Exception exc)
                    {
                        if (Debugger.DebuggingIsActive)
                        {
                            if (dbg != null)
                                dbg.Error("Konnte Email nicht erstellen!", exc);
                        }
                    }
                    // Only forwards get attachments; replies are created without them.
                    if (Command == eCommand.eForward)
                    {
                        if (Debugger.DebuggingIsActive)
                        {
                            if (dbg != null)
                                dbg.Information("Suche Anlagen");
                        }

                        QueryExpression attachmentQuery = new QueryExpression("activitymimeattachment");
                        attachmentQuery.ColumnSet = new ColumnSet(true);
                        // Attachments are looked up by the source email's id; a failed query
                        // leaves attachments null and skips the copy.
                        attachmentQuery.Criteria.AddCondition("activityid", ConditionOperator.Equal, srcEmail.Id);
                        EntityCollection attachments = null;
                        try
                        {
                            attachments = this.m_oConnection.CrmCommunicator.RetrieveMultiple(attachmentQuery);
                        }
                        catch (Exception exc)
                        {
                            if (Debugger.DebuggingIsActive)
                            {
                                if (dbg != null)
                                    dbg.Error("Konnte attachments nicht suchen!", exc);
                            }
                        }

                        if (attachments != null)
                        {
                            // Each returned entity is cast to ActivityMimeAttachment in the
                            // foreach.
                            foreach (global::CrmDataProvider.CRMWebService.ActivityMimeAttachment entity in attachments.Entities)
                            {

                                if (Debugger.DebuggingIsActive)
                                {
                                    if (dbg != null)
                                        dbg.Information("Anlagen gefunden, Name : " + entity.FileName);
                                }

                                // Each copy gets only the file name and body of the original and
                                // is attached to the new email through ObjectId. Each Create call
                                // has its own try, so one failed copy does not stop the others.
                                global::CrmDataProvider.CRMWebService.ActivityMimeAttachment attEmail = new global::CrmDataProvider.CRMWebService.ActivityMimeAttachment()
                                {
                                    ObjectId = new Microsoft.Xrm.Sdk.EntityReference(newEmail.LogicalName, srcEmailGuid),
                                    ObjectTypeCode = "email",
                                    FileName = entity.FileName,
                                    Body = entity.Body
                                };
                                try
                                {
                                    this.m_oConnection.CrmCommunicator.Create(attEmail);
                                }
                                catch (Exception ex)
                                {

                                    if (Debugger.DebuggingIsActive)
                                    {
                                        if (dbg != null)
                                            dbg.Error("Konnte Email nicht erstellen!", ex);
                                    }

                                }
                            }
                        }

                    }
                    if (Debugger.DebuggingIsActive)
                    {
                        if (dbg != null)
                            dbg.Information("Antwort/Allen antworten/Weiterleitung-Email wird zurück gegeben, Activity kann jetzt angelegt werden.");
                    }

                    // newEmail and oNewEmail refer to the same object, so every change above is in
                    // the returned email.
                    return newEmail;
                }
                else
                {
                    if (Debugger.DebuggingIsActive)
                    {
                        if (dbg != null)
                            dbg.Information("Kein Quell-Email gefunden.");
                    }
                    // Reached when Retrieve returns null or a non-Email entity.
                    return (global::CrmDataProvider.CRMWebService.Email)null;
                }


            }
            catch (Exception e)
            {
                // Same exception logging as in GetDefaultSignature: the full inner-exception chain
                // is logged and the outer exception is kept as the last exception.
                if (Debugger.DebuggingIsActive && dbg != null)
                {
                    dbg.Error(e);
                    var ee = e.InnerException;
                    while (ee != null)
                    {
                        dbg.InnerError(ee);
                        ee = ee.InnerException;
                    }

                    dbg.LastException = e;
                }

                if (Debugger.ThrowOnException)
                    throw e;


                if (Debugger.DebuggingIsActive && dbg != null)
                    dbg.Information("Verarbeite Dummy Email");


                // Returns null whenever an exception reaches this catch and is not rethrown, even
                // if the email was already created.
                return null;
            }
            finally
            {
                // Closes the debugger session on every path, including the returns inside the try
                // block.
                if (Debugger.DebuggingIsActive && dbg != null)
                    dbg.StopMemberDebugging();
            } 

        }
    
    }
}
