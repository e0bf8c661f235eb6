// Stand-in for the SharePoint server object model: the farm, its site collections and webs, kept
// in an XML farm file (SHAREPOINT_FARM, else farm.xml in the current directory).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
	/// <summary>
	/// Runs code "elevated"; there are no identities here, so the code simply runs.
	/// </summary>
	public static class SPSecurity
	{
		public delegate void CodeToRunElevated();

		public static void RunWithElevatedPrivileges(CodeToRunElevated secureCode)
		{
			secureCode();
		}
	}

	/// <summary>
	/// The site collection whose URL is the longest prefix of the given URL, read anew from the
	/// farm file.
	/// </summary>
	public class SPSite : IDisposable
	{
		public SPSite(string requestUrl)
		{
			foreach (KeyValuePair<string, SPWeb> site in SPFarm.Load().Sites)
			{
				if (requestUrl.StartsWith(site.Key, StringComparison.OrdinalIgnoreCase) && (Url == null || site.Key.Length > Url.Length))
				{
					Url = site.Key;
					RootWeb = site.Value;
				}
			}
			if (Url == null) throw new FileNotFoundException("No site collection is found at " + requestUrl);
		}

		public string Url { get; private set; }
		public SPWeb RootWeb { get; private set; }

		public void Dispose()
		{
		}
	}

	/// <summary>
	/// A web with its child webs and lists.
	/// </summary>
	public class SPWeb : IDisposable
	{
		internal SPFarm Farm;
		internal string Name;
		public SPWebCollection Webs { get; } = new SPWebCollection();
		public SPListCollection Lists { get; } = new SPListCollection();

		/// <summary>
		/// The folder tree that holds attachments: Lists/&lt;list folder name&gt;/Attachments/&lt;item ID&gt;,
		/// whose Files are that item's attachments. An item without attachments has no folder.
		/// </summary>
		public Dictionary<string, SPFolder> Folders
		{
			get
			{
				SPFolder lists = new SPFolder();
				foreach (SPList list in Lists)
				{
					SPFolder attachments = new SPFolder();
					foreach (SPListItem item in list.Items)
					{
						if (item.Attachments.Count > 0) attachments.SubFolders.Add(item.ID.ToString(), new SPFolder { Files = item.Attachments.files });
					}
					SPFolder listFolder = new SPFolder();
					listFolder.SubFolders.Add("Attachments", attachments);
					lists.SubFolders.Add(list.RootFolder.Name, listFolder);
				}
				return new Dictionary<string, SPFolder> { { "Lists", lists } };
			}
		}

		public void Dispose()
		{
		}
	}

	/// <summary>
	/// A folder with its subfolders by name, and its files.
	/// </summary>
	public class SPFolder
	{
		public string Name { get; internal set; }
		public Dictionary<string, SPFolder> SubFolders { get; } = new Dictionary<string, SPFolder>(StringComparer.OrdinalIgnoreCase);
		public List<SPFile> Files { get; internal set; } = new List<SPFile>();
	}

	/// <summary>
	/// A stored file, such as an item's attachment.
	/// </summary>
	public class SPFile
	{
		internal byte[] content;

		internal SPFile(string name, byte[] content)
		{
			Name = name;
			this.content = content;
		}

		public string Name { get; private set; }

		public byte[] OpenBinary()
		{
			return (byte[])content.Clone();
		}
	}

	/// <summary>
	/// Base of the collections: enumerates its items and finds one, else throws ArgumentException.
	/// </summary>
	public abstract class SPCollection<T> : IEnumerable<T>
	{
		internal List<T> items = new List<T>();

		public int Count
		{
			get { return items.Count; }
		}

		public IEnumerator<T> GetEnumerator()
		{
			return items.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return items.GetEnumerator();
		}

		internal T Find(Predicate<T> match, object key)
		{
			foreach (T item in items) if (match(item)) return item;
			throw new ArgumentException(typeof(T).Name + " not found: " + key);
		}
	}

	public class SPWebCollection : SPCollection<SPWeb>
	{
		public SPWeb this[string name]
		{
			get { return Find(w => string.Equals(w.Name, name, StringComparison.OrdinalIgnoreCase), name); }
		}
	}

	public class SPListCollection : SPCollection<SPList>
	{
		public SPList this[string title]
		{
			get { return Find(l => l.Title == title, title); }
		}
	}

	/// <summary>
	/// Reads the farm file into site collections, and writes all of them back on every change.
	/// Fields and views are read and written through their public properties: a plain value is an
	/// attribute, a StringCollection an element with one String element per entry.
	/// </summary>
	internal class SPFarm
	{
		internal string Path = Environment.GetEnvironmentVariable("SHAREPOINT_FARM") ?? "farm.xml";
		internal Dictionary<string, SPWeb> Sites = new Dictionary<string, SPWeb>();

		internal static SPFarm Load()
		{
			SPFarm farm = new SPFarm();
			foreach (XElement site in XDocument.Load(farm.Path).Root.Elements("Site"))
			{
				farm.Sites.Add((string)site.Attribute("Url"), farm.ReadWeb(site.Element("Web")));
			}
			return farm;
		}

		internal void Save()
		{
			XElement farm = new XElement("Farm");
			foreach (KeyValuePair<string, SPWeb> site in Sites)
			{
				farm.Add(new XElement("Site", new XAttribute("Url", site.Key), WriteWeb(site.Value)));
			}
			farm.Save(Path);
		}

		SPWeb ReadWeb(XElement element)
		{
			SPWeb web = new SPWeb { Farm = this, Name = (string)element.Attribute("Name") ?? "" };
			foreach (XElement child in element.Elements("Web")) web.Webs.items.Add(ReadWeb(child));
			foreach (XElement listElement in element.Elements("List"))
			{
				SPList list = new SPList(web, (string)listElement.Attribute("Title"));
				list.RootFolder.Name = (string)listElement.Attribute("Folder") ?? list.Title;
				foreach (XElement field in listElement.Elements("Field")) list.Fields.items.Add(ReadField(field, list));
				foreach (XElement viewElement in listElement.Elements("View"))
				{
					SPView view = new SPView { ParentList = list };
					ReadProperties(view, viewElement);
					list.Views.items.Add(view);
				}
				foreach (XElement itemElement in listElement.Elements("Item"))
				{
					SPListItem item = new SPListItem(list) { ID = (int)itemElement.Attribute("ID") };
					foreach (XElement value in itemElement.Elements("Value")) item.values[new Guid((string)value.Attribute("Field"))] = value.Value;
					foreach (XElement file in itemElement.Elements("Attachment")) item.Attachments.files.Add(new SPFile((string)file.Attribute("Name"), Convert.FromBase64String(file.Value)));
					list.Items.items.Add(item);
				}
				web.Lists.items.Add(list);
			}
			return web;
		}

		static XElement WriteWeb(SPWeb web)
		{
			XElement element = new XElement("Web", new XAttribute("Name", web.Name));
			foreach (SPWeb child in web.Webs) element.Add(WriteWeb(child));
			foreach (SPList list in web.Lists)
			{
				XElement listElement = new XElement("List", new XAttribute("Title", list.Title), new XAttribute("Folder", list.RootFolder.Name));
				foreach (SPField field in list.Fields) listElement.Add(WriteProperties(field, "Field"));
				foreach (SPView view in list.Views) listElement.Add(WriteProperties(view, "View"));
				foreach (SPListItem item in list.Items)
				{
					XElement itemElement = new XElement("Item", new XAttribute("ID", item.ID));
					foreach (KeyValuePair<Guid, object> value in item.values)
					{
						if (value.Value != null) itemElement.Add(new XElement("Value", new XAttribute("Field", value.Key), Convert.ToString(value.Value, CultureInfo.InvariantCulture)));
					}
					foreach (SPFile file in item.Attachments.files) itemElement.Add(new XElement("Attachment", new XAttribute("Name", file.Name), Convert.ToBase64String(file.content)));
					listElement.Add(itemElement);
				}
				element.Add(listElement);
			}
			return element;
		}

		/// <summary>
		/// Makes the field of the class that its Type attribute names, with the element's settings.
		/// </summary>
		internal static SPField ReadField(XElement element, SPList list)
		{
			SPField field = SPField.Create((SPFieldType)Enum.Parse(typeof(SPFieldType), (string)element.Attribute("Type")));
			field.ParentList = list;
			ReadProperties(field, element);
			return field;
		}

		static void ReadProperties(object target, XElement element)
		{
			foreach (PropertyInfo property in target.GetType().GetProperties())
			{
				if (property.PropertyType == typeof(StringCollection))
				{
					foreach (XElement entry in element.Elements(property.Name).Elements()) ((StringCollection)property.GetValue(target)).Add(entry.Value);
				}
				else if (property.CanWrite && element.Attribute(property.Name) != null)
				{
					property.SetValue(target, TypeDescriptor.GetConverter(property.PropertyType).ConvertFromInvariantString(element.Attribute(property.Name).Value));
				}
			}
		}

		internal static XElement WriteProperties(object source, string name)
		{
			XElement element = new XElement(name);
			foreach (PropertyInfo property in source.GetType().GetProperties())
			{
				object value = property.GetValue(source);
				if (value is StringCollection)
				{
					XElement entries = new XElement(property.Name);
					foreach (string entry in (StringCollection)value) entries.Add(new XElement("String", entry));
					element.Add(entries);
				}
				else if (value != null)
				{
					element.Add(new XAttribute(property.Name, TypeDescriptor.GetConverter(property.PropertyType).ConvertToInvariantString(value)));
				}
			}
			return element;
		}
	}
}
