/*
 * Builds a split button whose drop-down lists the SharePoint lists of the host control's current
 * web, loading them over the CSOM connection when one exists, else over the REST connection. Every
 * list option's Click goes to NavigateTo, which either forwards to handlers attached through
 * IhookToNavigateTo or, when none are attached, restyles the button with the clicked item's text
 * and image. NavigateUsingPartialPath searches the whole menu tree depth-first, first by title,
 * then by server-relative URL. A generic immutable pair with value equality is also declared here.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using Microsoft.SharePoint.Client;
using SP = Microsoft.SharePoint.Client;

using SharepointRESTAPI;
using SharepointRESTAPI.Sharepoint.EndPoints;
using SharepointRESTAPI.Sharepoint.EndPoints.Requests;
using SharepointRESTAPI.DataObjects;
using ALVORIA.CrmDataProvider;

namespace ALVORIA.CrmDataProvider.UserControls
{
    #region Helper Classes
    /// <summary>
    /// Represents the individual drop downs that will make up the SharePoint navigational path / breadcrumbs
    /// </summary>
    internal sealed class NavigationDropDown : ToolStripSplitButton, IScopeControl
    {
        #region Statics
        /// <summary>
        /// Read once when the type is first used and shared by every instance, so the host's
        /// ImageList must already hold a "Root" image by then.
        /// </summary>
        private static Image myDropDownRootImage = ALVORIA.CrmDataProvider.UserControls.ucSharepointNew.ImageList.Images["Root"];
        #endregion

        /// <summary>ctor</summary>
        /// <param name="myUserControlHost"></param>
        public NavigationDropDown(ucSharepointNew myUserControlHost)
        {
            this.Image = myDropDownRootImage;
            this.UserControlHost(myUserControlHost);
            this.Text = "/";
            this.Width = 66;

            // CSOM takes precedence over REST; if neither connection exists the button keeps its
            // "/" text and an empty drop-down.
            if (myUserControlHost.SharepointConnection.CsomConnection() != null)
            {
                this.ClientContext(myUserControlHost.CurrentWeb);//create a local copy - may have changed!
                // A CSOM collection cannot be enumerated until it has been loaded and ExecuteQuery
                // has run, so both calls must come before the foreach; they run on the
                // connection's context, not on the stored web.
                ListCollection myLists = this.SPWebLevelClientContext().Lists;
                ((ClientRuntimeContext)myUserControlHost.SharepointConnection.CsomConnection().clientContext).Load(myLists);
                ((ClientRuntimeContext)myUserControlHost.SharepointConnection.CsomConnection().clientContext).ExecuteQuery();

                foreach (SP.List myChildSPList in myLists)
                {
                    // The CSOM list goes in the first argument and the REST slot is null; the REST
                    // branch below does the reverse.
                    ListToMenuOption myListMenuOption = new ListToMenuOption(myChildSPList, null, this);
                    myListMenuOption.Click += new EventHandler(NavigateTo);
                    this.DropDownItems.Add(myListMenuOption);
                }
            }
            else if (myUserControlHost.SharepointConnection.RestConnection() != null)
            {
                foreach (var myRESTSharepointList in myUserControlHost.SharepointConnection.RestConnection().Lists(null, default(FilterItemBase.eFilterConcatinator)))
                {
                    // The cast on null picks the constructor overload whose first parameter is a
                    // SharePoint client List.
                    ListToMenuOption myListMenuOption = new ListToMenuOption((SP.List)null, myRESTSharepointList, this);
                    myListMenuOption.Click += new EventHandler(NavigateTo);
                    this.DropDownItems.Add(myListMenuOption);
                }
            }
        }



        /// <summary>If this is set then the event will be fired broader than just the menu, otherwise it will just restyle the root menu item</summary>
        private EventHandler myNavigateTo;
        /// <summary>Allow others to hook into the NaviageteTo event</summary>
        /// <param name="myEventHandler">Any other event handler</param>
        public void IhookToNavigateTo(EventHandler myEventHandler)
        {
            // Combine builds a multicast delegate, so hooking the same handler twice makes it run
            // twice per navigation; once any handler is attached, NavigateTo forwards instead of
            // restyling this button.
            this.myNavigateTo = (EventHandler)EventHandler.Combine(this.myNavigateTo,
                                                    myEventHandler);
        }
        /// <summary>Remove items that may be hooked to the NaviageteTo event</summary>
        /// <param name="myEventHandler">Any event handler previously attached</param>
        public void UnHookNavigateTo(EventHandler myEventHandler)
        {
            // Remove drops the last matching occurrence; when nothing is left the delegate becomes
            // null and NavigateTo goes back to restyling the button itself.
            this.myNavigateTo = (EventHandler)EventHandler.Remove(this.myNavigateTo, myEventHandler);
        }


        /// <summary>Get the SharePoint web the drop down lists belong to</summary>
        /// <returns>Web</returns>
        public Microsoft.SharePoint.Client.Web SPWebLevelClientContext()
        {
            return this.myClientContext;
        }
        private void ClientContext(Microsoft.SharePoint.Client.Web myClientContext)
        {
            this.myClientContext = myClientContext;
        }

        /// <summary>The hosting user control</summary>
        /// <returns>ucSharepointNew</returns>
        public ucSharepointNew UserControlHost()
        {
            return this.myUserControlHost;
        }
        private void UserControlHost(ucSharepointNew myUserControlHost)
        {
            this.myUserControlHost = myUserControlHost;
        }


        /// <summary>
        /// Setting a non-null item routes through NavigateTo, so with hooked handlers the item is
        /// forwarded to them as sender; setting null only clears the field and leaves the look
        /// unchanged.
        /// </summary>
        public ToolStripItem NavigatetToMenuOption
        {
            get { return this.myNavigatetToMenuOption; }
            set
            {
                this.myNavigatetToMenuOption = value;
                if (this.myNavigatetToMenuOption != null)
                {
                    //the root menu item has a new Text at this point so resync the look
                    NavigateTo(this.myNavigatetToMenuOption, new EventArgs());
                }
            }
        }

        /// <summary>
        /// Depth-first search returning the first item in menu order that matches, or null; with
        /// iMatchLabels true it compares list and web titles, otherwise their server-relative URLs,
        /// always through Like.
        /// </summary>
        private ToolStripItem Navigate(ToolStripItemCollection myToolStripItemCollection, string myLabel, bool iMatchLabels)
        {
            foreach (ToolStripItem myToolStripItem in myToolStripItemCollection)
            {
                ToolStripItem myFoundMenuItem;

                if (iMatchLabels)
                {
                    myFoundMenuItem = (ToolStripItem)myToolStripItem;
                    if ((myFoundMenuItem is ListToMenuOption)) 
                    {
                        if (System.Extensions.Like(((ListToMenuOption)myFoundMenuItem).SharepointList().Title(), myLabel))
                        {
                            return myFoundMenuItem;
                        }
                    }

                    if ((myFoundMenuItem is WebToMenuOption))
                    {
                        if (System.Extensions.Like(((WebToMenuOption)myFoundMenuItem).CurrentWeb.Title, myLabel))
                        {
                            return myFoundMenuItem;
                        }
                    }
                } else
                {
                    myFoundMenuItem = (ToolStripItem)myToolStripItem;

                    if ((myFoundMenuItem is ListToMenuOption))
                    {
                        var mySharepointList = ((ListToMenuOption)myFoundMenuItem).SharepointList();

                        string sCleanedListURL = string.Empty;
                        // The check is case-sensitive. Example: "/sites/a/Shared Documents/forms"
                        // is cut at the last "/forms" and trimmed to "sites/a/Shared Documents";
                        // "/sites/a/Lists/Tasks/" only loses its slashes and becomes
                        // "sites/a/Lists/Tasks".
                        if (mySharepointList.ServerRelativeUrl().EndsWith("/forms"))
                        {
                            sCleanedListURL = mySharepointList.ServerRelativeUrl().Substring(0, mySharepointList.ServerRelativeUrl().LastIndexOf("/forms")).Trim(new char[] { '/' });
                        } else
                        {
                            sCleanedListURL = mySharepointList.ServerRelativeUrl().Trim(new char[] { '/' });
                        }

                        if (System.Extensions.Like(sCleanedListURL, myLabel))
                        {
                            return myFoundMenuItem;
                        }
                    }

                    if ((myFoundMenuItem is WebToMenuOption))
                    {
                        // Unlike list URLs, the web URL is compared as returned, with its slashes
                        // intact.
                        if (System.Extensions.Like(((WebToMenuOption)myFoundMenuItem).CurrentWeb.ServerRelativeUrl, myLabel))
                        {
                            return myFoundMenuItem;
                        }                        
                    }
                }




                // Reached only when the current item itself did not match; the cast requires every
                // item in the tree to be a ToolStripMenuItem.
                ToolStripItem foundToolStripItem = Navigate(((ToolStripMenuItem)myToolStripItem).DropDownItems, myLabel, iMatchLabels);
                if (foundToolStripItem != null)
                {
                    return foundToolStripItem;
                }
            }
            return null;
        }
        public ToolStripItem NavigateUsingPartialPath(string path)
        {
            // The title pass covers the whole tree before the URL pass starts, so a title match
            // anywhere wins over a URL match found earlier in menu order.
            ToolStripItem foundToolStripItem = Navigate(this.DropDownItems, path, true);
            if (foundToolStripItem == null)
            {
                foundToolStripItem = Navigate(this.DropDownItems, path, false);
            }
            return foundToolStripItem;
        }


        /// <summary>Fires as part of the normal drop down behaviour, can respond back to the host user control</summary>
        /// <param name="sender">ListToMenuOption or NavigationDropDown</param>
        /// <param name="e">EventArgs</param>
        public void NavigateTo(object sender, EventArgs e)
        {
            // Hooked handlers get the original sender, so the button's own text and image stay as
            // they were until something sets them.
            if (myNavigateTo != null)
            {
                this.myNavigateTo((Object)sender, e);
            }
            else
            {
                this.Text = ((ToolStripItem)sender).Text;
                this.Image = ((ToolStripItem)sender).Image;
                // The field is written directly rather than through the property, because the
                // property setter calls back into NavigateTo.
                this.myNavigatetToMenuOption = (ToolStripItem)sender;//override any setting from the Property setter
            }
        }

        #region Fields and Properties


        /// <summary>
        /// Holds the Web captured in the constructor, returned by SPWebLevelClientContext.
        /// </summary>
        private Microsoft.SharePoint.Client.Web myClientContext;


        /// <summary>
        /// Set once in the constructor and exposed through UserControlHost.
        /// </summary>
        private ucSharepointNew myUserControlHost;


        /// <summary>
        /// The last item navigated to; written by both the property setter and NavigateTo.
        /// </summary>
        private ToolStripItem myNavigatetToMenuOption;

        #endregion
    }
    #endregion
    #region Helper Classes
    /// <summary>Immutable pair of values</summary>
    /// <typeparam name="FirstType">Type of the first value</typeparam>
    /// <typeparam name="SecondType">Type of the second value</typeparam>
    internal sealed class FileBytes<FirstType, SecondType>
    {
        /// <summary>Creates the pair</summary>
        /// <param name="FirstObject">First value</param>
        /// <param name="SecondObject">Second value</param>
        [DebuggerHidden()]
        public FileBytes(FirstType FirstObject, SecondType SecondObject)
        {
            this.FirstObject = FirstObject;
            this.SecondObject = SecondObject;
        }
        public FirstType First()
        {
            return this.FirstObject;
        }
        public SecondType Second()
        {
            return this.SecondObject;
        }
        [DebuggerHidden()]
        public override bool Equals(object obj)
        {
            // The as cast yields null for null or for any object that is not this exact generic
            // instantiation, so both cases return false.
            FileBytes<FirstType, SecondType> myFileBytes = default(FileBytes<FirstType, SecondType>);
            myFileBytes = obj as FileBytes<FirstType, SecondType>;
            if (myFileBytes != null)
            {
                // Each member is compared with its type's default comparer, so two null members
                // count as equal.
                return EqualityComparer<FirstType>.Default.Equals(this.FirstObject, myFileBytes.FirstObject) && EqualityComparer<SecondType>.Default.Equals(this.SecondObject, myFileBytes.SecondObject);
            }
            return false;
        }
        [DebuggerHidden()]
        public override int GetHashCode()
        {
            // Combines both members' default hash codes, so pairs that are equal under Equals get
            // the same hash.
            return (((-328720246 + EqualityComparer<FirstType>.Default.GetHashCode(this.FirstObject)) * -1521134295 + EqualityComparer<SecondType>.Default.GetHashCode(this.SecondObject)));
        }
        [DebuggerHidden()]
        public override string ToString()
        {
            // A null member is passed as a null argument, which string.Format writes as empty, so
            // a pair of "a" and null prints as ('a', '').
            return string.Format(null, "(\'{0}\', \'{1}\')", ((object)this.FirstObject != null ? this.FirstObject.ToString() : null), ((object)this.SecondObject != null ? this.SecondObject.ToString() : null));
        }
        //readonly variables help guarantee that an object is immutable
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly FirstType FirstObject;
        /// <summary>
        /// Both readonly fields are set only in the constructor and hidden from the debugger's
        /// variable view.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly SecondType SecondObject;
    }

    #endregion
}
