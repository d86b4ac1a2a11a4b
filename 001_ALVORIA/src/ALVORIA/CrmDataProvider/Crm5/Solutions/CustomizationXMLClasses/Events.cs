/*
 * Wraps an XML element that holds the event entries of an owner, which is either an Entity or an
 * EntityForm, and exposes them as Event objects. The owner's lowercased name is captured once at
 * construction. EventsList builds the list of Event wrappers from the element's children on first
 * access and keeps it. Lookup, creation and removal then work on that cached list and on the XML
 * together. Removing the last event asks the owner to drop its whole events container.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace ALVORIA.CrmDataProvider.Crm5.Solutions.CustomizationXMLClasses
{

    public class Events
    {

        /// <summary>
        /// Container element whose child nodes become Event objects; when it is null the list stays
        /// empty.
        /// </summary>
        private XmlNode eventsNode = null;
        /// <summary>
        /// Lowercased name of the owning entity, or of the form's entity; it stays null for any
        /// other owner type.
        /// </summary>
        private string ownerName = null;
        private object owner;
        /// <summary>
        /// Cached Event wrappers, null until EventsList first runs; CreateEvent and RemoveEvent
        /// keep it in step with the XML children.
        /// </summary>
        private List<Event> mEvents = null;

        /// <summary>
        /// For an EntityForm the name comes from FindForm(), so a form owner and its entity report
        /// the same ParentEntityName.
        /// </summary>
        internal Events(XmlNode node, object inOwner)
        {
            if (PerfectCoding.Debugger.DebuggingIsActive == true)
            {
                ManagedConnection.Instance.DebugMsg(this.ToString());
            }

            eventsNode = node;

            owner = inOwner;

            if (owner is Entity)
            {
                ownerName = ((Entity)owner).Name.ToLower();
            }
            else if (owner is EntityForm)
            {
                ownerName = ((EntityForm)owner).FindForm().Name.ToLower();
            }
        }

        /// <summary>
        /// Resolves the owner's own event node, falling back to null for unknown owner types;
        /// CreateEvent uses it only to reach the owning XmlDocument.
        /// </summary>
        private XmlNode EventNode
        {
            get
            {
                if (owner is Entity) return ((Entity)owner).EventNodes;

                if (owner is EntityForm) return ((EntityForm)owner).FindForm().EventNodes;

                return null;
            }
        }

        internal object Owner
        {
            get
            {
                return owner;
            }
        }

        public string ParentEntityName
        {
            get
            {
                return ownerName;
            }
        }

        internal XmlNode EventsNode
        {
            get
            {
                return eventsNode;
            }
        }

        /// <summary>
        /// Built once, in child-node order. If an Event constructor throws, the exception is
        /// swallowed and the events added before it are returned.
        /// </summary>
        public List<Event> EventsList
        {
            get
            {
                try
                {
                    if (mEvents == null)
                    {
                        mEvents = new List<Event>();

                        if (eventsNode != null)
                        {
                            foreach (XmlNode node in eventsNode.ChildNodes)
                            {
                                Event loadedEvent = new Event(node, this);


                                mEvents.Add(loadedEvent);
                            }
                        }
                    }
                }
                catch (Exception x)
                {
                }

                return mEvents;
            }
        }

        /// <summary>
        /// Linear search with an exact, case-sensitive comparison; the first match is returned, and
        /// null if none matches.
        /// </summary>
        public Event RetrieveEvent(string inName)
        {
            foreach (Event i in this.EventsList)
            {
                if (i.Name == inName)
                {
                    return i;
                }
            }

            return null;
        }

        /// <summary>
        /// Calling RetrieveEvent first also fills mEvents through EventsList, which the Add below
        /// relies on. A name that already exists returns the existing event unchanged, and inActive
        /// is ignored.
        /// </summary>
        public Event CreateEvent(string inName, bool inActive)
        {
            Event evnt = RetrieveEvent(inName);
            if (evnt != null)
            {
                return evnt;
            }

            XmlNode node = EventNode.OwnerDocument.CreateElement("event");
            eventsNode.AppendChild(node);

            evnt = new Event(node, this);
            evnt.Name = inName;
            evnt.Active = inActive;

            mEvents.Add(evnt);

            return evnt;
        }

        /// <summary>
        /// Matches by name, not by reference, so any Event with the same name removes the stored
        /// one.
        /// </summary>
        public void RemoveEvent(Event inLibrary)
        {
            Event evt = RetrieveEvent(inLibrary.Name);

            if (evt != null)
            {
                eventsNode.RemoveChild(evt._xmlNode);
                mEvents.Remove(evt);

                if (mEvents.Count == 0)
                {
                    if (owner is Entity)
                    {
                        ((Entity)owner).RemoveEvents();
                    }
                    else if (owner is EntityForm)
                    {
                        ((EntityForm)owner).RemoveEvents();
                    }
                }
            }
        }

        /// <summary>
        /// Reading this property adds an active "onload" element to the XML when none exists.
        /// </summary>
        public Event OnLoadEvent
        {
            get
            {
                Event retVal = RetrieveEvent("onload");

                if (retVal == null)
                {
                    retVal = CreateEvent("onload", true);
                }

                return retVal;


            }
        }

    }


}
