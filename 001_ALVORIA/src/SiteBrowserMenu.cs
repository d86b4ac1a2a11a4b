/*
 * A split-button menu for browsing SharePoint sites. Its drop-down holds one item per subsite plus
 * the folder items from SiteRootMenu, and choosing an item copies that item's text and image onto
 * the button. Choosing a site item first pops entries off the panel's menu stack and removes them
 * from the parent until this menu is on top. It then appends a new SiteBrowserMenu for that site's
 * subsites. FindItem searches the drop-down tree by title first, then by URL.
 */
using Microsoft.SharePoint.Client;
using ALVORIA.CrmDataProvider.UserControls;
using System;
using System.Windows.Forms;

internal sealed class SiteBrowserMenu : ToolStripSplitButton, IToolStripHost
{
	private ISharePointContext context;

	private ToolStripItem selectedItem;

	public SiteBrowserMenu(ISharePointContext context, WebCollection webs = null)
	{
		this.SetContext(context);
		ToolStripItem[] dropDownItems;
		// If listing is on and no collection was passed, the web's own subsites are used. The
		// customizer's Sites replace them when that call succeeds; a failure keeps the earlier
		// collection.
		if (context.GetPanel().ListSites && webs == null)
		{
			webs = context.GetWeb().Webs;
		}
		if (context.GetPanel().ListSites)
		{
			try
			{
				webs = context.GetCustomizer().Sites;
			}
			catch
			{
			}
		}
		this.Text = "New Sites";
		this.Width = 66;
		// This temporary button only collects the site items, so they can be counted and copied
		// before deciding where they go.
		ToolStripSplitButton toolStripSplitButton = new ToolStripSplitButton("New Sites", ucSharepointNew.GetImageList().Images["folder-tree.png"]);
		if (context.GetPanel().ListSites)
		{
			foreach (Microsoft.SharePoint.Client.Web web in webs)
			{
				WebMenuItem item = new WebMenuItem(web, this);
				item.Click += new EventHandler(this.OnItemClick);
				toolStripSplitButton.DropDownItems.Add(item);
			}
		}
		SiteRootMenu rootMenu = new SiteRootMenu(this.GetContext());
		rootMenu.AddItemClickHandler(new EventHandler(this.OnItemClick));
		{
			int folderCount = rootMenu.DropDownItems.Count;
			int siteCount = toolStripSplitButton.DropDownItems.Count;
			try
			{
				WebMenuItem[] siteItems = new WebMenuItem[toolStripSplitButton.DropDownItems.Count];
				dropDownItems = siteItems;
				toolStripSplitButton.DropDownItems.CopyTo(dropDownItems, 0);
				// Sites go in flat when there is at most one site or no folders; otherwise they
				// are grouped under a submenu. With 3 sites and 2 folders, both sites and folders
				// end up in submenus.
				if (siteCount <= 1 || folderCount == 0)
				{
					dropDownItems = siteItems;
					this.DropDownItems.AddRange(dropDownItems);
				}
				else
				{
					ToolStripMenuItem siteMenu = new ToolStripMenuItem(toolStripSplitButton.Text, toolStripSplitButton.Image);
					toolStripSplitButton.Tag = siteMenu;
					dropDownItems = siteItems;
					siteMenu.DropDownItems.AddRange(dropDownItems);
					this.DropDownItems.Add(siteMenu);
				}
			}
			catch
			{
			}
			try
			{
				FolderMenuItem[] folderItems = new FolderMenuItem[rootMenu.DropDownItems.Count];
				dropDownItems = folderItems;
				rootMenu.DropDownItems.CopyTo(dropDownItems, 0);
				// Folders follow the same rule: flat when there is at most one folder or no sites.
				if (folderCount <= 1 || siteCount == 0)
				{
					dropDownItems = folderItems;
					this.DropDownItems.AddRange(dropDownItems);
				}
				else
				{
					ToolStripMenuItem folderMenu = new ToolStripMenuItem(rootMenu.Text, rootMenu.Image);
					rootMenu.Tag = folderMenu;
					dropDownItems = folderItems;
					folderMenu.DropDownItems.AddRange(dropDownItems);
					this.DropDownItems.Add(folderMenu);
				}
			}
			catch
			{
			}
		}
	}

	public ISharePointContext GetContext()
	{
		return this.context;
	}

	private void SetContext(ISharePointContext value)
	{
		this.context = value;
	}

	public ToolStripItem GetItem()
	{
		return this.selectedItem;
	}

	public void SetItem(ToolStripItem value)
	{
		this.selectedItem = value;
		// Setting a non-null item replays a click, so the button text, the image and the menu
		// chain update as if the user chose it.
		if (this.selectedItem != null)
		{
			this.OnItemClick(this.selectedItem, new EventArgs());
		}
	}

	/// <summary>
	/// Depth-first search: an item matches by name or title when matchTitles is set, and by URL
	/// otherwise. Items that don't match have their drop-downs searched, and the first hit ends the
	/// search.
	/// </summary>
	private ToolStripItem FindItem(ToolStripItemCollection items, string pattern, bool matchTitles)
	{
		ToolStripItem found = null;
		foreach (ToolStripItem item in items)
		{
			if (matchTitles)
			{
				if (item is FolderMenuItem && ((FolderMenuItem)item).GetResource().GetName().Like(pattern))
				{
					return item;
				}
				if (item is WebMenuItem && ((WebMenuItem)item).GetWeb().Title.Like(pattern))
				{
					return item;
				}
			}
			else
			{
				if (item is FolderMenuItem)
				{
					ResourceInfo resource = ((FolderMenuItem)item).GetResource();
					string text = string.Empty;
					// For a team home page such as '/teams/x/x-home', the last segment is dropped
					// and the slashes trimmed, so 'teams/x' is compared; other URLs are only
					// slash-trimmed.
					if (resource.GetUrl().EndsWith("-home") && resource.GetUrl().ToLower().Contains("/teams/"))
					{
						text = resource.GetUrl().Substring(0, resource.GetUrl().LastIndexOf("/")).Trim(new char[]
						{
							'/'
						});
					}
					else
					{
						text = resource.GetUrl().Trim(new char[]
						{
							'/'
						});
					}
					if (text.Like(pattern))
					{
						return item;
					}
					// Because the text has lost its slashes, a second comparison uses the pattern
					// with a slash in front.
					if (text.Like("/" + pattern))
					{
						return item;
					}
				}
				if (item is WebMenuItem && ((WebMenuItem)item).GetWeb().ServerRelativeUrl.Like(pattern))
				{
					return item;
				}
			}
			found = this.FindItem(((ToolStripMenuItem)item).DropDownItems, pattern, matchTitles);
			if (found != null)
			{
				break;
			}
		}
		return found;
	}

	public ToolStripItem FindItem(string pattern)
	{
		// Title matches anywhere in the tree win over URL matches, because the URL pass runs only
		// when the whole title pass finds nothing.
		ToolStripItem toolStripItem = this.FindItem(this.DropDownItems, pattern, true);
		if (toolStripItem == null)
		{
			toolStripItem = this.FindItem(this.DropDownItems, pattern, false);
		}
		return toolStripItem;
	}

	public void OnItemClick(object sender, EventArgs e)
	{
		this.Text = ((ToolStripItem)sender).Text;
		this.Image = ((ToolStripItem)sender).Image;
		this.selectedItem = (ToolStripItem)sender;
		// Menus added after this one are removed, so a new choice replaces the deeper part of the
		// chain.
		while ((object)this.GetContext().GetPanel().GetMenuStack().Peek() != (object)this)
		{
			this.Parent.Items.Remove(this.GetContext().GetPanel().GetMenuStack().Pop());
		}
		if (sender is WebMenuItem)
		{
			// The clicked WebMenuItem serves as the new menu's context, and its subsites are
			// passed in for the constructor to list.
			SiteBrowserMenu value = new SiteBrowserMenu((WebMenuItem)sender, ((WebMenuItem)sender).GetWeb().Webs)
			{
				Text = "New Sites"
			};
			this.Parent.Items.Add(value);
		}
	}
}
