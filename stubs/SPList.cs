// Stand-in for the SharePoint server object model: lists, their items, attachments, queries and
// views, kept in the farm file.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
	/// <summary>
	/// A list with its fields, views and items.
	/// </summary>
	public class SPList
	{
		internal SPWeb ParentWeb;

		internal SPList(SPWeb web, string title)
		{
			ParentWeb = web;
			Title = title;
			Fields = new SPFieldCollection(this);
			Views = new SPViewCollection(this);
			Items = new SPListItemCollection(this);
		}

		public string Title { get; private set; }
		/// <summary>
		/// The list's folder, whose name comes from the list's URL and stays when the title changes.
		/// </summary>
		public SPFolder RootFolder { get; } = new SPFolder();
		public SPFieldCollection Fields { get; private set; }
		public SPViewCollection Views { get; private set; }
		public SPListItemCollection Items { get; private set; }

		/// <summary>
		/// The items that the query's Where accepts, sorted by its OrderBy fields.
		/// </summary>
		public SPListItemCollection GetItems(SPQuery query)
		{
			XElement caml = XElement.Parse("<Query>" + query.Query + "</Query>");
			Func<SPListItem, bool> where = Condition(caml.Element("Where").Elements().Single());
			SPListItemCollection found = new SPListItemCollection(this);
			found.items = Items.Where(where).ToList();
			// OrderBy is stable, so sorting by the last key first leaves the first key leading.
			foreach (XElement order in caml.Elements("OrderBy").Elements("FieldRef").Reverse())
			{
				Guid field = Fields[(string)order.Attribute("Name")].Id;
				found.items = found.items.OrderBy(item => Convert.ToInt64(item[field])).ToList();
			}
			return found;
		}

		/// <summary>
		/// Compiles And, Geq and Leq over a whole-number field; a Value that is not a whole number
		/// throws, as the server's query fails.
		/// </summary>
		Func<SPListItem, bool> Condition(XElement condition)
		{
			if (condition.Name == "And")
			{
				List<Func<SPListItem, bool>> parts = condition.Elements().Select(Condition).ToList();
				return item => parts.All(part => part(item));
			}
			Guid field = Fields[(string)condition.Element("FieldRef").Attribute("Name")].Id;
			long value = long.Parse(condition.Element("Value").Value);
			switch (condition.Name.LocalName)
			{
				case "Geq": return item => Convert.ToInt64(item[field]) >= value;
				case "Leq": return item => Convert.ToInt64(item[field]) <= value;
			}
			throw new NotSupportedException("CAML " + condition.Name);
		}
	}

	public class SPQuery
	{
		public string Query { get; set; }
	}

	public class SPListItemCollection : SPCollection<SPListItem>
	{
		SPList list;

		internal SPListItemCollection(SPList list)
		{
			this.list = list;
		}

		/// <summary>
		/// A new item, which joins the list when it is updated.
		/// </summary>
		public SPListItem Add()
		{
			return new SPListItem(list);
		}
	}

	/// <summary>
	/// An item: its values by field Id, and its attachments.
	/// </summary>
	public class SPListItem
	{
		internal Dictionary<Guid, object> values = new Dictionary<Guid, object>();

		internal SPListItem(SPList list)
		{
			ParentList = list;
			Attachments = new SPAttachmentCollection(this);
		}

		public int ID { get; internal set; }
		public SPList ParentList { get; private set; }
		public SPAttachmentCollection Attachments { get; private set; }

		public SPWeb Web
		{
			get { return ParentList.ParentWeb; }
		}

		/// <summary>
		/// The value of a field of the list; a Counter field reads the item's ID and can't be set.
		/// </summary>
		public object this[Guid fieldId]
		{
			get
			{
				object value;
				if (ParentList.Fields[fieldId].Type == SPFieldType.Counter) return ID;
				values.TryGetValue(fieldId, out value);
				return value;
			}
			set
			{
				if (ParentList.Fields[fieldId].Type != SPFieldType.Counter) values[fieldId] = value;
			}
		}

		/// <summary>
		/// Saves the item; a new one gets the list's next ID and joins the list.
		/// </summary>
		public void Update()
		{
			if (ID == 0)
			{
				ID = ParentList.Items.Select(item => item.ID).DefaultIfEmpty().Max() + 1;
				ParentList.Items.items.Add(this);
			}
			ParentList.ParentWeb.Farm.Save();
		}
	}

	public class SPAttachmentCollection
	{
		SPListItem item;
		internal List<SPFile> files = new List<SPFile>();

		internal SPAttachmentCollection(SPListItem item)
		{
			this.item = item;
		}

		public int Count
		{
			get { return files.Count; }
		}

		/// <summary>
		/// Stores the file on the item at once.
		/// </summary>
		public void AddNow(string fileName, byte[] content)
		{
			files.Add(new SPFile(fileName, content));
			item.Web.Farm.Save();
		}
	}

	/// <summary>
	/// A view: the internal names of its fields, its query and its display settings.
	/// </summary>
	public class SPView
	{
		internal SPList ParentList;
		public string Title { get; internal set; }
		public StringCollection ViewFields { get; } = new StringCollection();
		public string Query { get; set; }
		public int RowLimit { get; set; }
		public bool Paged { get; set; }
		public string Aggregations { get; set; }
		public string AggregationsStatus { get; set; }
		public string Scope { get; set; }

		public void Update()
		{
			ParentList.ParentWeb.Farm.Save();
		}
	}

	public class SPViewCollection : SPCollection<SPView>
	{
		SPList list;

		internal SPViewCollection(SPList list)
		{
			this.list = list;
		}

		public SPView this[string title]
		{
			get { return Find(v => v.Title == title, title); }
		}

		/// <summary>
		/// Creates and stores a view; the stand-in has no default view, so makeDefault changes nothing.
		/// </summary>
		public SPView Add(string title, StringCollection fields, string query, int rowLimit, bool paged, bool makeDefault)
		{
			SPView view = new SPView { ParentList = list, Title = title, Query = query, RowLimit = rowLimit, Paged = paged };
			foreach (string field in fields) view.ViewFields.Add(field);
			items.Add(view);
			list.ParentWeb.Farm.Save();
			return view;
		}
	}
}
