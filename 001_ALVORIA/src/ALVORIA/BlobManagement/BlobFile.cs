/*
 * Wraps one XML listing element as a blob file and exposes the children of its Properties element
 * as a name-to-text dictionary, built on first read and then cached.
 */
using System;
using System.Collections.Generic;


using System.Xml.Linq;

namespace ALVORIA.BlobManagement
{
    public class BlobFile :BlobItem 
    {
        Dictionary<String, String> properties;

        public BlobFile(XElement source) : base(source, BlobItemType.File)
        {
        }

        public BlobFile() : base(null, BlobItemType.File)
        {
        }

        public Dictionary<String, String> Properties
        {
            get
            {
                if (properties==null)
                {

                    // Without source XML, a fresh empty dictionary is returned on each read and
                    // nothing is cached.
                    if ( this._source == null)
                    {
                        return new Dictionary<string, string>();
                    }

                    properties = new Dictionary<string, string>();
                    XElement el;
                    // Descendants() takes elements at any depth under every Properties element. A
                    // repeated local name makes Dictionary.Add throw ArgumentException.
                    foreach (var prop in _source.Descendants("Properties").Descendants())
                    {
                        el = prop;
                        properties.Add(el.Name.LocalName, el.Value);
                    }
                }
                return properties;
            }
        }

        

    }
}
