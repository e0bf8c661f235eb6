// Stand-in for the SharePoint server object model: fields (columns) and their settings, kept in
// the farm file.
using System;
using System.Collections.Specialized;

namespace Microsoft.SharePoint
{
	/// <summary>
	/// This stub's enum has only these members, numbered from 0 in this order, so its values differ
	/// from SharePoint's SPFieldType, which also has members such as Invalid and Integer.
	/// </summary>
	public enum SPFieldType
	{
		Counter,
		Text,
		Note,
		DateTime,
		Number,
		Currency,
		Boolean,
		Choice,
		MultiChoice,
		Lookup,
		User,
		Calculated,
		Attachments,
		Computed
	}

	/// <summary>
	/// A list's fields in order; found by Id, or by title and then internal name.
	/// </summary>
	public class SPFieldCollection : SPCollection<SPField>
	{
		SPList list;

		internal SPFieldCollection(SPList list)
		{
			this.list = list;
		}

		public SPField this[Guid id]
		{
			get { return Find(f => f.Id == id, id); }
		}

		public SPField this[string name]
		{
			get
			{
				foreach (SPField field in items) if (field.Title == name) return field;
				return Find(f => f.InternalName == name, name);
			}
		}

		public bool ContainsField(string name)
		{
			return items.Exists(f => f.InternalName == name || f.Title == name);
		}

		/// <summary>
		/// Adds a copy of the field's schema: same Id, names, type and settings.
		/// </summary>
		public string Add(SPField field)
		{
			return Store(SPFarm.ReadField(SPFarm.WriteProperties(field, "Field"), list));
		}

		/// <summary>
		/// Adds a new field of that type, with a new Id and the name as internal name and title.
		/// </summary>
		public string Add(string name, SPFieldType type, bool required)
		{
			SPField field = SPField.Create(type);
			field.ParentList = list;
			field.Id = Guid.NewGuid();
			// In this stub the name becomes the internal name unchanged, whereas SharePoint
			// encodes characters such as spaces in the internal name it creates and returns.
			field.InternalName = name;
			field.Title = name;
			field.Required = required;
			return Store(field);
		}

		string Store(SPField field)
		{
			items.Add(field);
			list.ParentWeb.Farm.Save();
			return field.InternalName;
		}
	}

	/// <summary>
	/// A field and the settings that every type has.
	/// </summary>
	public class SPField
	{
		internal SPList ParentList;
		public Guid Id { get; internal set; }
		public string InternalName { get; internal set; }
		public string Title { get; set; }
		public SPFieldType Type { get; set; }
		public bool FromBaseType { get; internal set; }
		public string Description { get; set; }
		public string AggregationFunction { get; set; }
		public string DefaultFormula { get; set; }
		public string DefaultValue { get; set; }
		public string DisplaySize { get; set; }
		public bool ReadOnlyField { get; set; }
		public bool Hidden { get; set; }
		public bool Required { get; set; }

		/// <summary>
		/// Saves the field's settings.
		/// </summary>
		public void Update()
		{
			ParentList.ParentWeb.Farm.Save();
		}

		/// <summary>
		/// A new field of the class that belongs to the type.
		/// </summary>
		internal static SPField Create(SPFieldType type)
		{
			SPField field;
			switch (type)
			{
				case SPFieldType.Text: field = new SPFieldText(); break;
				case SPFieldType.Note: field = new SPFieldMultiLineText(); break;
				case SPFieldType.DateTime: field = new SPFieldDateTime(); break;
				case SPFieldType.Number: field = new SPFieldNumber(); break;
				case SPFieldType.Currency: field = new SPFieldCurrency(); break;
				case SPFieldType.Boolean: field = new SPFieldBoolean(); break;
				case SPFieldType.Choice: field = new SPFieldChoice(); break;
				case SPFieldType.MultiChoice: field = new SPFieldMultiChoice(); break;
				case SPFieldType.Lookup: field = new SPFieldLookup(); break;
				case SPFieldType.User: field = new SPFieldUser(); break;
				case SPFieldType.Calculated: field = new SPFieldCalculated(); break;
				case SPFieldType.Attachments: field = new SPFieldAttachments(); break;
				case SPFieldType.Computed: field = new SPFieldComputed(); break;
				default: field = new SPField(); break;
			}
			field.Type = type;
			return field;
		}
	}

	public class SPFieldText : SPField
	{
		public int MaxLength { get; set; }
	}

	public class SPFieldMultiLineText : SPField
	{
		public bool AllowHyperlink { get; set; }
		public bool AppendOnly { get; set; }
		public int DifferencingLimit { get; set; }
		public bool IsolateStyles { get; set; }
		public int NumberOfLines { get; set; }
		public int PreviewValueSize { get; set; }
		public bool RestrictedMode { get; set; }
		public bool RichText { get; set; }
		public string RichTextMode { get; set; }
		public bool UnlimitedLengthInDocumentLibrary { get; set; }
	}

	public class SPFieldDateTime : SPField
	{
		public string DisplayFormat { get; set; }
	}

	public class SPFieldNumber : SPField
	{
		public string DisplayFormat { get; set; }
		public bool ShowAsPercentage { get; set; }
		public double MaximumValue { get; set; }
		public double MinimumValue { get; set; }
	}

	public class SPFieldCurrency : SPFieldNumber
	{
		public string Currency { get; set; }
		public int CurrencyLocaleId { get; set; }
	}

	public class SPFieldBoolean : SPField
	{
		public string JumpToNoField { get; set; }
		public string JumpToYesField { get; set; }
	}

	public class SPFieldMultiChoice : SPField
	{
		public StringCollection Choices { get; } = new StringCollection();
		public bool FillInChoice { get; set; }
	}

	public class SPFieldChoice : SPFieldMultiChoice
	{
		public StringCollection ChoicesJumpTo { get; } = new StringCollection();
		public string EditFormat { get; set; }
		public string FillinChoiceJumpTo { get; set; }
	}

	public class SPFieldLookup : SPField
	{
		public bool AllowMultipleValues { get; set; }
		public string LookupField { get; set; }
		public string LookupList { get; set; }
		public Guid LookupWebId { get; set; }
		public bool UnlimitedLengthInDocumentLibrary { get; set; }
		public bool CountRelated { get; set; }
	}

	public class SPFieldUser : SPFieldLookup
	{
		public bool Presence { get; set; }
		public int SelectionGroup { get; set; }
		public string SelectionMode { get; set; }
	}

	public class SPFieldCalculated : SPField
	{
		public string Formula { get; set; }
		public SPFieldType OutputType { get; set; }
		public string DisplayFormat { get; set; }
		public string DateFormat { get; set; }
		public string Currency { get; set; }
		public int CurrencyLocaleId { get; set; }
	}

	public class SPFieldAttachments : SPField
	{
	}

	public class SPFieldComputed : SPField
	{
	}
}
