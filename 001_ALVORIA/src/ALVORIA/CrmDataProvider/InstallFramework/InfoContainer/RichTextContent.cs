/*
 * Collects an ordered, mixed list of content pieces: plain strings for text and two-element string
 * arrays holding text and target for links. Blank text and incomplete links are dropped, while
 * AddWhiteSpace always appends one space.
 */
using System;
using System.Collections.Generic;

namespace ALVORIA.CrmDataProvider.InstallFramework.InfoContainer
{
    public class RichTextContent
    {
        internal List<Object> _Content = new List<object>();

        public void AddText(string inText)
        {
            if (!String.IsNullOrWhiteSpace(inText))
            {
                _Content.Add(inText);
            }
        }

        public void AddLink(string inLinkText, string inLinkTarget)
        {
            if (!String.IsNullOrWhiteSpace(inLinkText) && !String.IsNullOrWhiteSpace(inLinkTarget))
            {
                _Content.Add(new string[] { inLinkText, inLinkTarget });
            }
        }

        public void AddWhiteSpace()
        {
            _Content.Add(" ");
        }
    }
}
