/*
 * Copies SharePoint list structure and content between two lists of one subsite, driven from a
 * Windows Forms window: column definitions, item data with attachments, and views. The user loads
 * list titles from the URL box first. Then the source and destination columns and views are loaded
 * into list boxes, and the copy actions work from the entries checked there. Each SharePoint
 * handler builds a delegate and runs it through SPSecurity.RunWithElevatedPrivileges; the delegate
 * opens the site collection, the subsite and the lists by name. The SPSite and SPWeb it opens are
 * kept in handler locals so the finally block can dispose them. Any exception is shown in a
 * message box instead of being rethrown.
 */
using System;
using System.Collections.Specialized;
using System.Security;
using System.Windows.Forms;
using Microsoft.SharePoint;
using System.Configuration;


namespace MongoMigrationTool
{
    /// <summary>
    /// Main window of the tool. It keeps no state of its own beyond the designer's controls, so
    /// every handler reads the URL, the two list titles, the ID range and the checked items from
    /// the controls at the moment it is clicked.
    /// </summary>
    public class MigrationTool : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.TabPage tabPage2;
        /// <summary>
        /// Source columns, one entry per field in the form "Title|Id|InternalName". The replicate
        /// handlers split entries on '|' and read index 0 as the title, 1 as the Guid and 2 as the
        /// internal name, so any code that fills this box must keep that order.
        /// </summary>
        private System.Windows.Forms.CheckedListBox clbColumns;
        private System.Windows.Forms.Button cmdReplicarColumnas;
        private System.Windows.Forms.TextBox txtURL;
        /// <summary>
        /// Title of the source list. Every handler that reads the source looks the list up by this
        /// text, so it must match an existing list title exactly.
        /// </summary>
        private System.Windows.Forms.ComboBox ddlListasI;
        /// <summary>
        /// Title of the destination list. The list is looked up by this text in the same way as the
        /// source.
        /// </summary>
        private System.Windows.Forms.ComboBox ddlListasF;
        /// <summary>
        /// Lower bound of the item ID range that the data copy reads. The value is inserted,
        /// XML-escaped, into a CAML Geq condition.
        /// </summary>
        private System.Windows.Forms.TextBox txtIDInicial;
        /// <summary>
        /// Upper bound of the item ID range, used in the matching Leq condition. Both bounds are
        /// inclusive.
        /// </summary>
        private System.Windows.Forms.TextBox txtIDFinal;
        private System.Windows.Forms.Button cmdCargarListas;
        private System.Windows.Forms.Button cmdCargarCampos;
        /// <summary>
        /// Read-only display of the destination list's column titles. It is cleared by its load
        /// handler because the filling method only appends.
        /// </summary>
        private System.Windows.Forms.ListBox lbColumnasDestino;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Button cmdCargarCamposDestino;
        private System.Windows.Forms.Button cmdLimpiarSeleccion;
        private System.Windows.Forms.Button cmdRreplicarDatosDeColumnasS;
        private System.Windows.Forms.Button cmdMarcarRequeridas;
        /// <summary>
        /// Source view titles. Each title is looked up again in the source list's Views collection
        /// when views are copied.
        /// </summary>
        private System.Windows.Forms.CheckedListBox clbVistas;
        private System.Windows.Forms.ListBox lbVistasEnDestino;
        private System.Windows.Forms.Button cmdLimpiarSeleccionVistas;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Button cmdCopiarVistasSeleccionadas;
        private System.Windows.Forms.Label label9;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
		/// <summary>
		/// Progress of the item copy. It is sized to the number of items the query returned and
		/// advanced by one per copied item.
		/// </summary>
		private System.Windows.Forms.ProgressBar pgbItems;
		private System.Windows.Forms.Button cmdReplicarColumnasNoExistentes;
		private System.Windows.Forms.Button cmdSeleccionarTodas;

        /// <summary>
        /// Builds the controls. The URL box holds the designer's default text until the Load
        /// handler replaces it.
        /// </summary>
        public MigrationTool()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
		}

		/// <summary>
		/// Puts the configured default site address into the URL box when the window opens.
		/// </summary>
		private void MigrationTool_Load(object sender, System.EventArgs e)
		{
			try
			{
				// For a missing defaultSite key the AppSettings indexer yields null, so ToString
				// throws. The catch then shows the error and the URL box keeps its designer text.
				txtURL.Text = ConfigurationManager.AppSettings["defaultSite"].ToString();
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message + " < - > " + ex.StackTrace);
			}
			finally
			{
			}
		}

		/// <summary>
		/// Fills both list drop-downs with the titles of all lists in the subsite named by the URL
		/// box. These are the titles every later handler uses to find the source and destination
		/// lists.
		/// </summary>
		private void cmdCargarListas_Click(object sender, System.EventArgs e)
		{
			SPSecurity.CodeToRunElevated codeToElevate = null;
			SPSite mossSite = null;
			SPWeb mossWeb = null;
			SPListCollection mossLists = null;

			if ( txtURL.Text.EndsWith("/") ) txtURL.Text = txtURL.Text.Substring(0, txtURL.Text.Length - 1);

			// The delegate writes into the handler's locals, so the finally block below can
			// dispose whatever it managed to open, even if it failed halfway.
			codeToElevate = new SPSecurity.CodeToRunElevated(
				delegate()
				{
					mossSite = new SPSite(txtURL.Text);
					mossWeb = mossSite.RootWeb.Webs[txtURL.Text.Remove(0,mossSite.Url.Length + 1)];
					
					// The list collection is handed to the populate method while the web is still
					// open. It is read inside the elevated delegate.
					mossLists = mossWeb.Lists;

					// Replaces the titles in both combo boxes with this subsite's lists.
					PopulateListsDropDowns(ref mossLists);

				}
			);

			try
			{
				// RunWithElevatedPrivileges runs the delegate synchronously on this thread. Its
				// assignments to the locals are therefore complete by the time the finally block
				// runs.
				SPSecurity.RunWithElevatedPrivileges(codeToElevate);
			}
			catch( Exception ex )
			{
				// Any failure in opening the site, finding the subsite or reading the lists ends
				// up here and is shown with its stack trace. Nothing is rethrown.
				MessageBox.Show(ex.Message + " < - > " + ex.StackTrace);
			}
			finally
			{
				// Both objects are disposed only when the delegate got far enough to create them.
				if ( mossSite != null ) mossSite.Dispose();
				mossSite = null;
				if ( mossWeb != null ) mossWeb.Dispose();
				mossWeb = null;
				mossLists = null;
			}
		}

		/// <summary>
		/// Loads the source list's columns into the checked column box and its views into the
		/// checked view box. Custom columns and all views start checked.
		/// </summary>
		private void cmdCargarCampos_Click(object sender, System.EventArgs e)
		{
			SPSecurity.CodeToRunElevated codeToElevate = null;
			SPSite mossSite = null;
			SPWeb mossWeb = null;

			if ( txtURL.Text.EndsWith("/") ) txtURL.Text = txtURL.Text.Substring(0, txtURL.Text.Length - 1);

			codeToElevate = new SPSecurity.CodeToRunElevated(
				delegate()
				{
					SPList mossList = null;
					SPFieldCollection mossFields = null;
					SPViewCollection mossViews = null;

					// Site and subsite are opened in the same way as the list loader does, from
					// the trimmed URL box.
					mossSite = new SPSite(txtURL.Text);
					mossWeb = mossSite.RootWeb.Webs[txtURL.Text.Remove(0,mossSite.Url.Length + 1)];
					
					// The SPListCollection string indexer finds the list by title. If the source
					// drop-down is empty or holds an unknown title, it throws, and the catch below
					// shows the error.
					mossList = mossWeb.Lists[ddlListasI.Text];
					mossFields = mossList.Fields;
					mossViews = mossList.Views;

					// Replaces the column entries with "Title|Id|InternalName" strings for every
					// field of the source list.
					PopulateFieldsList(ref mossFields);
					// Replaces the view entries with every view title of the source list.
					PopulateViewList(ref mossViews);
				}
				);

			try
			{
				SPSecurity.RunWithElevatedPrivileges(codeToElevate);
			}
			catch( Exception ex )
			{
				MessageBox.Show(ex.Message + " < - > " + ex.StackTrace);
			}
			finally
			{
				if ( mossSite != null ) mossSite.Dispose();
				mossSite = null;
				if ( mossWeb != null ) mossWeb.Dispose();
				mossWeb = null;
			}
		}

		/// <summary>
		/// Creates each checked source column on the destination list when the destination lacks
		/// its internal name. It then overwrites the destination column's settings with the
		/// source's, for new and already existing columns alike. Each column is committed with its
		/// own Update call, so a failure partway leaves the earlier columns changed.
		/// </summary>
		private void cmdReplicarColumnas_Click(object sender, System.EventArgs e)
		{
			SPSecurity.CodeToRunElevated codeToElevate = null;
			SPSite mossSite = null;
			SPWeb mossWeb = null;

			if ( txtURL.Text.EndsWith("/") ) txtURL.Text = txtURL.Text.Substring(0, txtURL.Text.Length - 1);

			codeToElevate = new SPSecurity.CodeToRunElevated(
				delegate()
				{
					SPList mossList = null;
					SPList mossDestList = null;
					SPFieldCollection mossFields = null;

					// One typed variable per supported field kind. Each case resets and fills only
					// its own variable.
					SPFieldText			mossFieldT = null;
					SPFieldNumber		mossFieldN = null;
					SPFieldCalculated	mossFieldC = null;
					SPFieldDateTime		mossFieldD = null;
					SPFieldLookup		mossFieldL = null;
					SPFieldUser			mossFieldU = null;
					SPFieldBoolean		mossFieldB = null;
					SPFieldChoice		mossFieldCh = null;
					SPFieldCurrency		mossFieldCu = null;
					SPFieldMultiChoice  mossFieldMC = null;
					SPFieldMultiLineText mossFieldMLT = null;
					// Starts as the empty Guid and is replaced for each checked entry before any
					// use.
					Guid				mossFieldID = new Guid();
					string				mossFieldTitle = "";
					string				mossFieldName = "";
					

					mossSite = new SPSite(txtURL.Text);
					mossWeb = mossSite.RootWeb.Webs[txtURL.Text.Remove(0,mossSite.Url.Length + 1)];
					
					mossList = mossWeb.Lists[ddlListasI.Text];
					// The destination list is found by title in the same subsite as the source.
					// Both lists must live in the web named by the URL box.
					mossDestList = mossWeb.Lists[ddlListasF.Text];
					mossFields = mossList.Fields;

					// Walks the checked entries in the order the box lists them. Each entry is
					// handled independently through the switch below.
					foreach ( object objColumn in clbColumns.CheckedItems )
					{

						// Entry parsing relies on the "Title|Id|InternalName" layout. A '|' inside
						// a column title shifts the parts, and the Guid constructor then throws,
						// which ends the whole run.
						mossFieldTitle = objColumn.ToString().Split('|')[0];   
						mossFieldID    = new Guid(objColumn.ToString().Split('|')[1]);
						mossFieldName  = objColumn.ToString().Split('|')[2];

						// The source field is found by its Id, which is stable, rather than by
						// title. Field types without a case below fall to default and are skipped
						// without any change.
						switch ( mossList.Fields[mossFieldID].Type )
						{
							case SPFieldType.Text:
								mossFieldT = null;
								// Presence on the destination is tested by internal name. A column
								// whose title was changed there is therefore still recognised and
								// not added a second time.
								if( !mossDestList.Fields.ContainsField(mossFieldName) )
									{
										// Adds the source field definition itself to the
										// destination's field collection.
										mossDestList.Fields.Add(mossList.Fields[mossFieldID]);
									}

								// When title and internal name differ, the copy is looked up by
								// title first. If that lookup throws, it is found by internal name
								// instead, so either way of naming the added column is covered.
								if ( mossFieldName != mossFieldTitle )
								{
									try
									{
										// The SPFieldCollection string indexer looks a field up by
										// display name. A missing name throws, which is what sends
										// control to the catch.
										mossFieldT = (SPFieldText)mossDestList.Fields[mossFieldTitle];
									}
									catch
									{
										mossFieldT = (SPFieldText)mossDestList.Fields[mossFieldName];
									}
								}
								else
									mossFieldT = (SPFieldText)mossDestList.Fields[mossFieldTitle];

								// The title is copied first, so later lookups by the source title
								// match this column after Update.
								mossFieldT.Title                    = mossList.Fields[mossFieldID].Title;
								mossFieldT.AggregationFunction      = mossList.Fields[mossFieldID].AggregationFunction;
								mossFieldT.Description              = mossList.Fields[mossFieldID].Description;
								mossFieldT.MaxLength				= ((SPFieldText)mossList.Fields[mossFieldID]).MaxLength;
								mossFieldT.Type                     = ((SPFieldText)mossList.Fields[mossFieldID]).Type;
								mossFieldT.DefaultFormula			= ((SPFieldText)mossList.Fields[mossFieldID]).DefaultFormula;
								mossFieldT.DefaultValue				= ((SPFieldText)mossList.Fields[mossFieldID]).DefaultValue;
								mossFieldT.ReadOnlyField            = mossList.Fields[mossFieldID].ReadOnlyField;
								mossFieldT.Hidden                   = mossList.Fields[mossFieldID].Hidden;
								mossFieldT.Required                 = mossList.Fields[mossFieldID].Required;
								// Update commits every property set above for this column in one
								// write. Nothing set on the field object is stored before this
								// call.
								mossFieldT.Update();
								break;


							// Number columns are added in the same way. The copy is then fetched
							// by title only, with no fallback to the internal name.
							case SPFieldType.Number:
								mossFieldN = null;
								if( !mossDestList.Fields.ContainsField(mossFieldName) )
								{
									mossDestList.Fields.Add(mossList.Fields[mossFieldID]);
								}
									
								// The lookup by title requires the destination column to carry the
								// same display name as the source entry's title part.
								mossFieldN = (SPFieldNumber)mossDestList.Fields[mossFieldTitle];
								mossFieldN.Title                    = mossList.Fields[mossFieldID].Title;
								mossFieldN.AggregationFunction      = mossList.Fields[mossFieldID].AggregationFunction;
								mossFieldN.Description              = mossList.Fields[mossFieldID].Description;
								mossFieldN.DisplayFormat			= ((SPFieldNumber)mossList.Fields[mossFieldID]).DisplayFormat;
								mossFieldN.DisplaySize              = ((SPFieldNumber)mossList.Fields[mossFieldID]).DisplaySize;
								mossFieldN.ShowAsPercentage         = ((SPFieldNumber)mossList.Fields[mossFieldID]).ShowAsPercentage;
								mossFieldN.Type                     = ((SPFieldNumber)mossList.Fields[mossFieldID]).Type;
								mossFieldN.DefaultFormula			= ((SPFieldNumber)mossList.Fields[mossFieldID]).DefaultFormula;
								mossFieldN.DefaultValue				= ((SPFieldNumber)mossList.Fields[mossFieldID]).DefaultValue;
								// The range limits are copied along with the display settings, so
								// the destination keeps the same accepted value range.
								mossFieldN.MaximumValue             = ((SPFieldNumber)mossList.Fields[mossFieldID]).MaximumValue;
								mossFieldN.MinimumValue             = ((SPFieldNumber)mossList.Fields[mossFieldID]).MinimumValue; 
								mossFieldN.ReadOnlyField            = mossList.Fields[mossFieldID].ReadOnlyField;
								mossFieldN.Hidden                   = mossList.Fields[mossFieldID].Hidden;
								mossFieldN.Required                 = mossList.Fields[mossFieldID].Required;
								mossFieldN.Update();
								break;


							// Date and time columns are added and fetched by title like number
							// columns. The display format setting carries the source's choice
							// between date only and date with time.
							case SPFieldType.DateTime:
								mossFieldD = null;
								if( !mossDestList.Fields.ContainsField(mossFieldName) )
									{
										mossDestList.Fields.Add(mossList.Fields[mossFieldID]);
									}
								
								mossFieldD = (SPFieldDateTime)mossDestList.Fields[mossFieldTitle];
								mossFieldD.Title                    = mossList.Fields[mossFieldID].Title;
								mossFieldD.AggregationFunction      = mossList.Fields[mossFieldID].AggregationFunction;
								mossFieldD.Description              = mossList.Fields[mossFieldID].Description;
								mossFieldD.DisplayFormat			= ((SPFieldDateTime)mossList.Fields[mossFieldID]).DisplayFormat;
								mossFieldD.DisplaySize              = ((SPFieldDateTime)mossList.Fields[mossFieldID]).DisplaySize;
								mossFieldD.Type                     = ((SPFieldDateTime)mossList.Fields[mossFieldID]).Type;
								mossFieldD.DefaultFormula			= ((SPFieldDateTime)mossList.Fields[mossFieldID]).DefaultFormula;
								mossFieldD.DefaultValue				= ((SPFieldDateTime)mossList.Fields[mossFieldID]).DefaultValue;
								mossFieldD.ReadOnlyField            = mossList.Fields[mossFieldID].ReadOnlyField;
								mossFieldD.Hidden                   = mossList.Fields[mossFieldID].Hidden;
								mossFieldD.Required                 = mossList.Fields[mossFieldID].Required;
								mossFieldD.Update();
								break;


							// Calculated columns are not added from the source definition. A new
							// calculated column named after the internal name is created instead,
							// not required, and its formula and output settings are copied onto it
							// below.
							case SPFieldType.Calculated:
								mossFieldC = null;
								if( !mossDestList.Fields.ContainsField(mossFieldName) )
									{
										mossDestList.Fields.Add(mossFieldName,SPFieldType.Calculated,false);
										// The new calculated column is fetched by the name it was
										// just created with. An existing one is fetched by title
										// instead.
										mossFieldC = (SPFieldCalculated)mossDestList.Fields[mossFieldName];
									}
								else
									mossFieldC = (SPFieldCalculated)mossDestList.Fields[mossFieldTitle];
								

								mossFieldC.Title                    = mossList.Fields[mossFieldID].Title;
								mossFieldC.AggregationFunction      = mossList.Fields[mossFieldID].AggregationFunction;
								mossFieldC.Description              = mossList.Fields[mossFieldID].Description;
								mossFieldC.DisplayFormat			= ((SPFieldCalculated)mossList.Fields[mossFieldID]).DisplayFormat;
								mossFieldC.DisplaySize              = ((SPFieldCalculated)mossList.Fields[mossFieldID]).DisplaySize;
								mossFieldC.Type                     = ((SPFieldCalculated)mossList.Fields[mossFieldID]).Type;
								mossFieldC.ReadOnlyField            = mossList.Fields[mossFieldID].ReadOnlyField;
								mossFieldC.Hidden                   = mossList.Fields[mossFieldID].Hidden;
								mossFieldC.Required                 = mossList.Fields[mossFieldID].Required;
								mossFieldC.DateFormat               = ((SPFieldCalculated)mossList.Fields[mossFieldID]).DateFormat;
								mossFieldC.DefaultFormula			= ((SPFieldCalculated)mossList.Fields[mossFieldID]).DefaultFormula;
								mossFieldC.DefaultValue				= ((SPFieldCalculated)mossList.Fields[mossFieldID]).DefaultValue;
								// The formula is copied as text. It can only refer to columns that
								// the destination list also has.
								mossFieldC.Formula                  = ((SPFieldCalculated)mossList.Fields[mossFieldID]).Formula;
								mossFieldC.Currency                 = ((SPFieldCalculated)mossList.Fields[mossFieldID]).Currency;
								mossFieldC.CurrencyLocaleId         = ((SPFieldCalculated)mossList.Fields[mossFieldID]).CurrencyLocaleId;
								// The output type decides how the formula's result is stored and
								// shown. It is copied after the formula, together with the
								// currency settings that apply to currency results.
								mossFieldC.OutputType               = ((SPFieldCalculated)mossList.Fields[mossFieldID]).OutputType;
								mossFieldC.Update();
								break;


							// Lookup columns are added from the source definition. The looked-up
							// column name and the multiple-value flag are copied as well.
							case SPFieldType.Lookup:
								mossFieldL = null;
								if( !mossDestList.Fields.ContainsField(mossFieldName) )
								{
									mossDestList.Fields.Add(mossList.Fields[mossFieldID]);
								}
									
								mossFieldL = (SPFieldLookup)mossDestList.Fields[mossFieldTitle];
								mossFieldL.Title                    = mossList.Fields[mossFieldID].Title;
								mossFieldL.AggregationFunction      = mossList.Fields[mossFieldID].AggregationFunction;
								mossFieldL.Description              = mossList.Fields[mossFieldID].Description;
								mossFieldL.DisplaySize              = ((SPFieldLookup)mossList.Fields[mossFieldID]).DisplaySize;
								mossFieldL.Type                     = ((SPFieldLookup)mossList.Fields[mossFieldID]).Type;
								mossFieldL.ReadOnlyField            = mossList.Fields[mossFieldID].ReadOnlyField;
								mossFieldL.Hidden                   = mossList.Fields[mossFieldID].Hidden;
								mossFieldL.Required                 = mossList.Fields[mossFieldID].Required;
								mossFieldL.DefaultFormula			= ((SPFieldLookup)mossList.Fields[mossFieldID]).DefaultFormula;
								mossFieldL.DefaultValue				= ((SPFieldLookup)mossList.Fields[mossFieldID]).DefaultValue;
								mossFieldL.AllowMultipleValues      = ((SPFieldLookup)mossList.Fields[mossFieldID]).AllowMultipleValues;
								// Only the looked-up column's name is set here. The list the
								// lookup points at comes with the added definition.
								mossFieldL.LookupField              = ((SPFieldLookup)mossList.Fields[mossFieldID]).LookupField;
								mossFieldL.UnlimitedLengthInDocumentLibrary      = ((SPFieldLookup)mossList.Fields[mossFieldID]).UnlimitedLengthInDocumentLibrary;
								mossFieldL.CountRelated             = ((SPFieldLookup)mossList.Fields[mossFieldID]).CountRelated;
								mossFieldL.Update();
								break;


							// User columns receive the lookup settings plus the people-picker
							// settings: the group to pick from and the selection mode.
							case SPFieldType.User:
								mossFieldU = null;
								if( !mossDestList.Fields.ContainsField(mossFieldName) )
								{
									mossDestList.Fields.Add(mossList.Fields[mossFieldID]);
								}
								
								mossFieldU = (SPFieldUser)mossDestList.Fields[mossFieldTitle];
								mossFieldU.Title                    = mossList.Fields[mossFieldID].Title;
								mossFieldU.AggregationFunction      = mossList.Fields[mossFieldID].AggregationFunction;
								mossFieldU.Description              = mossList.Fields[mossFieldID].Description;
								mossFieldU.DisplaySize              = ((SPFieldUser)mossList.Fields[mossFieldID]).DisplaySize;
								mossFieldU.Type                     = ((SPFieldUser)mossList.Fields[mossFieldID]).Type;
								mossFieldU.ReadOnlyField            = mossList.Fields[mossFieldID].ReadOnlyField;
								mossFieldU.Hidden                   = mossList.Fields[mossFieldID].Hidden;
								mossFieldU.Required                 = mossList.Fields[mossFieldID].Required;
								mossFieldU.DefaultFormula			= ((SPFieldUser)mossList.Fields[mossFieldID]).DefaultFormula;
								mossFieldU.DefaultValue				= ((SPFieldUser)mossList.Fields[mossFieldID]).DefaultValue;
								mossFieldU.AllowMultipleValues		= ((SPFieldUser)mossList.Fields[mossFieldID]).AllowMultipleValues;
								mossFieldU.LookupField				= ((SPFieldUser)mossList.Fields[mossFieldID]).LookupField;
								// The target list and web of the user lookup are copied from the
								// source field, so both columns read from the same user
								// information list.
								mossFieldU.LookupList				= ((SPFieldUser)mossList.Fields[mossFieldID]).LookupList;
								mossFieldU.LookupWebId				= ((SPFieldUser)mossList.Fields[mossFieldID]).LookupWebId;
								mossFieldU.Presence					= ((SPFieldUser)mossList.Fields[mossFieldID]).Presence;
								mossFieldU.SelectionGroup			= ((SPFieldUser)mossList.Fields[mossFieldID]).SelectionGroup;
								mossFieldU.SelectionMode			= ((SPFieldUser)mossList.Fields[mossFieldID]).SelectionMode;
								// SPFieldUser derives from SPFieldLookup, so the cast to
								// SPFieldLookup succeeds for a user field.
								mossFieldU.UnlimitedLengthInDocumentLibrary      = ((SPFieldLookup)mossList.Fields[mossFieldID]).UnlimitedLengthInDocumentLibrary;
								mossFieldU.Update();
								break;


							// Yes/no columns copy the two jump-to settings along with the common
							// ones.
							case SPFieldType.Boolean:
								mossFieldB = null;
								if( !mossDestList.Fields.ContainsField(mossFieldName) )
								{
									mossDestList.Fields.Add(mossList.Fields[mossFieldID]);
								}
								
								mossFieldB = (SPFieldBoolean)mossDestList.Fields[mossFieldTitle];
								mossFieldB.Title                    = mossList.Fields[mossFieldID].Title;
								mossFieldB.AggregationFunction      = mossList.Fields[mossFieldID].AggregationFunction;
								mossFieldB.Description              = mossList.Fields[mossFieldID].Description;
								mossFieldB.DisplaySize              = ((SPFieldBoolean)mossList.Fields[mossFieldID]).DisplaySize;
								mossFieldB.Type                     = ((SPFieldBoolean)mossList.Fields[mossFieldID]).Type;
								mossFieldB.ReadOnlyField            = mossList.Fields[mossFieldID].ReadOnlyField;
								mossFieldB.Hidden                   = mossList.Fields[mossFieldID].Hidden;
								mossFieldB.Required                 = mossList.Fields[mossFieldID].Required;
								mossFieldB.DefaultFormula			= ((SPFieldBoolean)mossList.Fields[mossFieldID]).DefaultFormula;
								mossFieldB.DefaultValue				= ((SPFieldBoolean)mossList.Fields[mossFieldID]).DefaultValue;
								mossFieldB.JumpToNoField			= ((SPFieldBoolean)mossList.Fields[mossFieldID]).JumpToNoField;
								mossFieldB.JumpToYesField			= ((SPFieldBoolean)mossList.Fields[mossFieldID]).JumpToYesField;
								mossFieldB.Update();
								break;


							// Choice columns are added and fetched by title. Their option lists
							// are then rebuilt from the source.
							case SPFieldType.Choice:
								mossFieldCh = null;
								if( !mossDestList.Fields.ContainsField(mossFieldName))
								{
									mossDestList.Fields.Add(mossList.Fields[mossFieldID]);
								}
								
								mossFieldCh = (SPFieldChoice)mossDestList.Fields[mossFieldTitle];
								mossFieldCh.Title                    = mossList.Fields[mossFieldID].Title;
								mossFieldCh.AggregationFunction      = mossList.Fields[mossFieldID].AggregationFunction;
								mossFieldCh.Description              = mossList.Fields[mossFieldID].Description;
								mossFieldCh.DisplaySize              = ((SPFieldChoice)mossList.Fields[mossFieldID]).DisplaySize;
								mossFieldCh.Type                     = ((SPFieldChoice)mossList.Fields[mossFieldID]).Type;
								mossFieldCh.ReadOnlyField            = mossList.Fields[mossFieldID].ReadOnlyField;
								mossFieldCh.Hidden                   = mossList.Fields[mossFieldID].Hidden;
								mossFieldCh.Required                 = mossList.Fields[mossFieldID].Required;
								mossFieldCh.DefaultFormula           = ((SPFieldChoice)mossList.Fields[mossFieldID]).DefaultFormula;
								mossFieldCh.DefaultValue			= ((SPFieldChoice)mossList.Fields[mossFieldID]).DefaultValue;
								// The destination column ends with exactly the source's choices.
								mossFieldCh.Choices.Clear();
								foreach(string item in ((SPFieldChoice)mossList.Fields[mossFieldID]).Choices)
								{
									mossFieldCh.Choices.Add( item);
								}
								// The jump-to list is rebuilt in the same clear-then-add order as
								// the choices, so it ends equal to the source's.
								mossFieldCh.ChoicesJumpTo.Clear();
								foreach(string item in ((SPFieldChoice)mossList.Fields[mossFieldID]).ChoicesJumpTo)
								{
									mossFieldCh.ChoicesJumpTo.Add(item);
								}
								// The edit format and the fill-in settings complete the choice
								// configuration before the single Update.
								mossFieldCh.EditFormat				= ((SPFieldChoice)mossList.Fields[mossFieldID]).EditFormat;
								mossFieldCh.FillInChoice			= ((SPFieldChoice)mossList.Fields[mossFieldID]).FillInChoice;
								mossFieldCh.FillinChoiceJumpTo		= ((SPFieldChoice)mossList.Fields[mossFieldID]).FillinChoiceJumpTo;
								mossFieldCh.Update();
								break;


							// Multi-choice columns rebuild their options the same way as choice
							// columns. There is no jump-to list to copy here.
							case SPFieldType.MultiChoice:
								mossFieldMC = null;
								if( !mossDestList.Fields.ContainsField(mossFieldName) )
								{
									mossDestList.Fields.Add(mossList.Fields[mossFieldID]);
								}

								mossFieldMC = (SPFieldMultiChoice)mossDestList.Fields[mossFieldTitle];
								mossFieldMC.Title                    = mossList.Fields[mossFieldID].Title;
								mossFieldMC.AggregationFunction      = mossList.Fields[mossFieldID].AggregationFunction;
								mossFieldMC.Description              = mossList.Fields[mossFieldID].Description;
								mossFieldMC.DisplaySize              = ((SPFieldMultiChoice)mossList.Fields[mossFieldID]).DisplaySize;
								mossFieldMC.Type                     = ((SPFieldMultiChoice)mossList.Fields[mossFieldID]).Type;
								mossFieldMC.ReadOnlyField            = mossList.Fields[mossFieldID].ReadOnlyField;
								mossFieldMC.Hidden                   = mossList.Fields[mossFieldID].Hidden;
								mossFieldMC.Required                 = mossList.Fields[mossFieldID].Required;
								mossFieldMC.DefaultFormula			= ((SPFieldMultiChoice)mossList.Fields[mossFieldID]).DefaultFormula;
								mossFieldMC.DefaultValue			= ((SPFieldMultiChoice)mossList.Fields[mossFieldID]).DefaultValue;
								// The existing options are cleared before the source's are added.
								// Without the clear, options already on the destination would
								// remain next to the copied ones.
								mossFieldMC.Choices.Clear();
								foreach (string item in ((SPFieldMultiChoice)mossList.Fields[mossFieldID]).Choices)
								{
									mossFieldMC.Choices.Add( item);
								}
								mossFieldMC.FillInChoice			= ((SPFieldMultiChoice)mossList.Fields[mossFieldID]).FillInChoice;
								mossFieldMC.Update();
								break;


							// Note is the multiple-lines-of-text type. Its text-format settings,
							// such as rich text, append-only and number of lines, are copied along
							// with the common ones.
							case SPFieldType.Note:
								mossFieldMLT = null;
								if( !mossDestList.Fields.ContainsField(mossFieldName) )
								{
									mossDestList.Fields.Add(mossList.Fields[mossFieldID]);
								}

								mossFieldMLT = (SPFieldMultiLineText)mossDestList.Fields[mossFieldTitle];
								mossFieldMLT.Title                    = mossList.Fields[mossFieldID].Title;
								mossFieldMLT.AggregationFunction      = mossList.Fields[mossFieldID].AggregationFunction;
								mossFieldMLT.Description              = mossList.Fields[mossFieldID].Description;
								mossFieldMLT.DisplaySize              = ((SPFieldMultiLineText)mossList.Fields[mossFieldID]).DisplaySize;
								mossFieldMLT.Type                     = ((SPFieldMultiLineText)mossList.Fields[mossFieldID]).Type;
								mossFieldMLT.ReadOnlyField            = mossList.Fields[mossFieldID].ReadOnlyField;
								mossFieldMLT.Hidden                   = mossList.Fields[mossFieldID].Hidden;
								mossFieldMLT.Required                 = mossList.Fields[mossFieldID].Required;
								mossFieldMLT.DefaultFormula			= ((SPFieldMultiLineText)mossList.Fields[mossFieldID]).DefaultFormula;
								mossFieldMLT.DefaultValue			= ((SPFieldMultiLineText)mossList.Fields[mossFieldID]).DefaultValue;
								mossFieldMLT.AllowHyperlink			= ((SPFieldMultiLineText)mossList.Fields[mossFieldID]).AllowHyperlink;
								mossFieldMLT.AppendOnly				= ((SPFieldMultiLineText)mossList.Fields[mossFieldID]).AppendOnly;
								mossFieldMLT.DifferencingLimit		= ((SPFieldMultiLineText)mossList.Fields[mossFieldID]).DifferencingLimit;
								mossFieldMLT.IsolateStyles			= ((SPFieldMultiLineText)mossList.Fields[mossFieldID]).IsolateStyles;
								mossFieldMLT.NumberOfLines			= ((SPFieldMultiLineText)mossList.Fields[mossFieldID]).NumberOfLines;
								mossFieldMLT.PreviewValueSize		= ((SPFieldMultiLineText)mossList.Fields[mossFieldID]).PreviewValueSize;
								mossFieldMLT.RestrictedMode			= ((SPFieldMultiLineText)mossList.Fields[mossFieldID]).RestrictedMode;
								// The rich text flag and the rich text mode are both copied, so
								// the destination edits text in the same way as the source.
								mossFieldMLT.RichText				= ((SPFieldMultiLineText)mossList.Fields[mossFieldID]).RichText;
								mossFieldMLT.RichTextMode			= ((SPFieldMultiLineText)mossList.Fields[mossFieldID]).RichTextMode;
								mossFieldMLT.UnlimitedLengthInDocumentLibrary      = ((SPFieldMultiLineText)mossList.Fields[mossFieldID]).UnlimitedLengthInDocumentLibrary;
								mossFieldMLT.Update();
								break;


							// Currency columns copy the currency locale, the display format and
							// the range limits.
							case SPFieldType.Currency:
								mossFieldCu = null;
								if( !mossDestList.Fields.ContainsField(mossFieldName) )
								{
									mossDestList.Fields.Add(mossList.Fields[mossFieldID]);
								}

								mossFieldCu = (SPFieldCurrency)mossDestList.Fields[mossFieldTitle];
								mossFieldCu.Title                    = mossList.Fields[mossFieldID].Title;
								mossFieldCu.AggregationFunction      = mossList.Fields[mossFieldID].AggregationFunction;
								mossFieldCu.Description              = mossList.Fields[mossFieldID].Description;
								mossFieldCu.DisplaySize              = ((SPFieldCurrency)mossList.Fields[mossFieldID]).DisplaySize;
								mossFieldCu.Type                     = ((SPFieldCurrency)mossList.Fields[mossFieldID]).Type;
								mossFieldCu.ReadOnlyField            = mossList.Fields[mossFieldID].ReadOnlyField;
								mossFieldCu.Hidden                   = mossList.Fields[mossFieldID].Hidden;
								mossFieldCu.Required                 = mossList.Fields[mossFieldID].Required;
								mossFieldCu.DefaultFormula			= ((SPFieldCurrency)mossList.Fields[mossFieldID]).DefaultFormula;
								mossFieldCu.DefaultValue			= ((SPFieldCurrency)mossList.Fields[mossFieldID]).DefaultValue;
								mossFieldCu.Currency				= ((SPFieldCurrency)mossList.Fields[mossFieldID]).Currency; 
								mossFieldCu.CurrencyLocaleId		= ((SPFieldCurrency)mossList.Fields[mossFieldID]).CurrencyLocaleId;
								mossFieldCu.DisplayFormat			= ((SPFieldCurrency)mossList.Fields[mossFieldID]).DisplayFormat;
								mossFieldCu.MaximumValue			= ((SPFieldCurrency)mossList.Fields[mossFieldID]).MaximumValue;
								mossFieldCu.MinimumValue			= ((SPFieldCurrency)mossList.Fields[mossFieldID]).MinimumValue;
								mossFieldCu.ShowAsPercentage		= ((SPFieldCurrency)mossList.Fields[mossFieldID]).ShowAsPercentage;
								mossFieldCu.Update();
								break;


							// Any other field type is left alone: it is neither added to nor
							// changed on the destination.
							default:
								break;
						}
					}
				}
				);
			try
			{
				SPSecurity.RunWithElevatedPrivileges(codeToElevate);
			}
			catch( Exception ex )
			{
				// An exception stops the loop at the failing column. Columns processed before it
				// keep their committed changes.
				MessageBox.Show(ex.Message + " < - > " + ex.StackTrace);
			}
			finally
			{
				if ( mossSite != null ) mossSite.Dispose();
				mossSite = null;
				if ( mossWeb != null ) mossWeb.Dispose();
				mossWeb = null;
				// Sits in finally, so "Process Completed" appears even after an error has been
				// shown.
				MessageBox.Show("Process Completed");
			}
		}

		/// <summary>
		/// Shows the destination list's column titles and view titles in the two read-only boxes,
		/// so the user can compare them with the source.
		/// </summary>
		private void cmdCargarCamposDestino_Click(object sender, System.EventArgs e)
		{
			SPSecurity.CodeToRunElevated codeToElevate = null;
			SPSite mossSite = null;
			SPWeb mossWeb = null;

			if ( txtURL.Text.EndsWith("/") ) txtURL.Text = txtURL.Text.Substring(0, txtURL.Text.Length - 1);

			codeToElevate = new SPSecurity.CodeToRunElevated(
				delegate()
				{
					SPList mossList = null;
					SPFieldCollection mossFields = null;
					SPViewCollection mossViews = null;

					mossSite = new SPSite(txtURL.Text);
					mossWeb = mossSite.RootWeb.Webs[txtURL.Text.Remove(0,mossSite.Url.Length + 1)];
					
					// The destination list is looked up from the second drop-down by title.
					mossList = mossWeb.Lists[ddlListasF.Text];
					mossFields = mossList.Fields;
					mossViews = mossList.Views;

					// This method only appends titles. The clears before the elevated call are
					// what keep repeated clicks from piling up duplicates.
					PopulateDestinationFieldsList(ref mossFields);
					PopulateDestinationViewList(ref mossViews);
				}
				);

			// Clearing happens before elevation, so after a failed load the boxes stay empty
			// rather than showing an older list's entries.
			lbColumnasDestino.Items.Clear();
			lbVistasEnDestino.Items.Clear();
			try
			{
				SPSecurity.RunWithElevatedPrivileges(codeToElevate);
			}
			catch( Exception ex )
			{
				MessageBox.Show(ex.Message + " < - > " + ex.StackTrace);
			}
			finally
			{
				if ( mossSite != null ) mossSite.Dispose();
				mossSite = null;
				if ( mossWeb != null ) mossWeb.Dispose();
				mossWeb = null;
			}
		}

		/// <summary>
		/// Copies the items whose IDs fall in the typed range from the source list into new items
		/// on the destination list, one new item per source item. Only the checked columns are
		/// written, then every attachment of the item. Running it twice for the same range creates
		/// the items twice.
		/// </summary>
		private void cmdRreplicarDatosDeColumnasS_Click(object sender, System.EventArgs e)
		{
			SPSecurity.CodeToRunElevated codeToElevate = null;
			SPSite mossSite = null;
			SPWeb mossWeb = null;

			if ( txtURL.Text.EndsWith("/") ) txtURL.Text = txtURL.Text.Substring(0, txtURL.Text.Length - 1);

			codeToElevate = new SPSecurity.CodeToRunElevated(
				delegate()
				{
					SPList mossList = null;
					SPList mossDestList = null;
					SPListItemCollection mossListItems = null;
					SPQuery mossQuery = null;
					SPListItem	mossListItem;
					Guid		mossFieldID;
					string		mossFieldTitle = "";
					string		mossFieldName = "";
					// Assigned for each item, inside its own try, so a failure to reach one item's
					// attachment folder does not stop the item loop.
					SPFolder		sourceItemAttachmentsFolder;
					// Holds one attachment's bytes at a time and is cleared after each file.
					byte[] binFile =  null;

					mossSite = new SPSite(txtURL.Text);
					mossWeb = mossSite.RootWeb.Webs[txtURL.Text.Remove(0,mossSite.Url.Length + 1)];
					
					mossList = mossWeb.Lists[ddlListasI.Text];

					mossQuery = new SPQuery();
					// Builds a CAML filter of ID >= initial and ID <= final, with both bounds
					// inclusive. For example, 10 and 20 select the items with IDs 10 to 20.
					// SecurityElement.Escape replaces XML special characters in the typed text, so
					// the input cannot break the query markup.
					mossQuery.Query =	"<Where><And><Geq><FieldRef Name='ID' /><Value Type='Counter'>" + 
										SecurityElement.Escape(txtIDInicial.Text.Trim()) + 
										"</Value></Geq><Leq><FieldRef Name='ID' /><Value Type='Counter'>" + 
										SecurityElement.Escape(txtIDFinal.Text.Trim()) + 
										"</Value></Leq></And></Where>";
					// The ordering is appended after the Where element, so items are read and
					// copied in ascending ID order. The new items receive their own IDs in that
					// same order.
					mossQuery.Query +=	"<OrderBy><FieldRef Name='ID' /></OrderBy>";
					mossListItems = mossList.GetItems(mossQuery);

					mossDestList = mossWeb.Lists[ddlListasF.Text];

					// With no column checked, the handler returns before touching the progress bar
					// and no item is created. The finally block still reports "Process Completed".
					if ( clbColumns.CheckedItems.Count == 0 ) return;

					// The bar runs from 0 to the number of items the query returned, one step per
					// item. For example, 25 items give Maximum 25, and the bar is full after the
					// last item.
					pgbItems.Maximum = mossListItems.Count;
					pgbItems.Minimum = 0;
					pgbItems.Value = 0;
					pgbItems.Step = 1;
					
					foreach( SPListItem item in mossListItems)
					{
						mossListItem = null;
						// Each source item gets a fresh destination item. Nothing is matched
						// against items already on the destination.
						mossListItem = mossDestList.Items.Add();

						// For this item, every checked column is visited. Columns the destination
						// lacks, and columns whose values cannot be written, are skipped below.
						foreach ( object objColumn in clbColumns.CheckedItems )
						{

							mossFieldTitle = objColumn.ToString().Split('|')[0];   
							mossFieldID    = new Guid(objColumn.ToString().Split('|')[1]);
							mossFieldName  = objColumn.ToString().Split('|')[2];

							// Tested by internal name. A column the destination does not have is
							// skipped without error, so data copy can run before, or without,
							// replicating columns.
							if( !mossDestList.Fields.ContainsField(mossFieldName) ) 
							{
								continue;
							}

							// Calculated, attachments and computed fields are not written.
							// Attachments are copied separately below.
							if( mossList.Fields[mossFieldID] is SPFieldCalculated || mossList.Fields[mossFieldID] is SPFieldAttachments || mossList.Fields[mossFieldID] is SPFieldComputed)
							{
								continue;
							}

							// The destination item is indexed by the source field's Id. The write
							// therefore relies on the destination column having that same Id, as
							// it does when the column was added from the source definition.
							mossListItem[mossFieldID] = item[mossFieldID];
						}
						// The new item is saved before its attachments are added, so it already
						// exists when AddNow writes files to it.
						mossListItem.Update();

						// Adjuntos
						sourceItemAttachmentsFolder = null;
						try
						{
							// Attachments live in Lists/<list folder name>/Attachments/<item ID>. The
							// folder name comes from the list's URL and can differ from its title.
							sourceItemAttachmentsFolder = item.Web.Folders["Lists"].SubFolders[item.ParentList.RootFolder.Name].SubFolders["Attachments"].SubFolders[item.ID.ToString()];
							
							// Each file is read fully into memory and attached to the new item
							// under its original name. AddNow stores it at once, without a further
							// item Update.
							foreach(SPFile aFile in sourceItemAttachmentsFolder.Files)
							{
								binFile = null;
								binFile =aFile.OpenBinary(); 
								mossListItem.Attachments.AddNow(aFile.Name,binFile);
								binFile = null;
							}
						}
						catch( Exception ex )
						{
							// An item without attachments has no folder; any other failure is shown.
							if ( item.Attachments.Count > 0 ) MessageBox.Show(ex.Message + " < - > " + ex.StackTrace);
						}
						// Clearing both references before the next item keeps a failed attachment
						// step from touching the previous item.
						mossListItem = null;
						sourceItemAttachmentsFolder = null;

						// Advances the bar by its Step of 1 after the item and its attachments are
						// done, including when attachment copying failed.
						pgbItems.PerformStep();
					}
				}
				);
			try
			{
				SPSecurity.RunWithElevatedPrivileges(codeToElevate);
			}
			catch( Exception ex )
			{
				// A failure outside the attachment block stops the whole run. Items already
				// created stay on the destination.
				MessageBox.Show(ex.Message + " < - > " + ex.StackTrace);
			}
			finally
			{
				if ( mossSite != null ) mossSite.Dispose();
				mossSite = null;
				if ( mossWeb != null ) mossWeb.Dispose();
				mossWeb = null;
				// Resets the bar once the run ends or fails, so the next run starts from empty.
				pgbItems.Value = 0;
				pgbItems.Refresh();
				// Reported from finally, so it also follows a failed run or the early return taken
				// when no column is checked.
				MessageBox.Show("Process Completed");
			}
		}

		/// <summary>
		/// Unchecks every source column entry by index, from 0 to Count - 1. An empty box does
		/// nothing.
		/// </summary>
		private void cmdLimpiarSeleccion_Click(object sender, System.EventArgs e)
		{
			try
			{
				for( int i = 0; i <= clbColumns.Items.Count - 1; i++)
				{
					clbColumns.SetItemChecked(i,false);
				}
			}
			catch(Exception)
			{
			}
			finally
			{
			}
		}

		/// <summary>
		/// Reloads the source column box with every field of the source list, checking only the
		/// required ones. Any earlier checks are lost, because the box is rebuilt from scratch.
		/// </summary>
		private void cmdMarcarRequeridas_Click(object sender, System.EventArgs e)
		{
			SPSecurity.CodeToRunElevated codeToElevate = null;
			SPSite mossSite = null;
			SPWeb mossWeb = null;

			if ( txtURL.Text.EndsWith("/") ) txtURL.Text = txtURL.Text.Substring(0, txtURL.Text.Length - 1);

			codeToElevate = new SPSecurity.CodeToRunElevated(
				delegate()
				{
					SPList mossList = null;
					SPFieldCollection mossFields = null;

					mossSite = new SPSite(txtURL.Text);
					mossWeb = mossSite.RootWeb.Webs[txtURL.Text.Remove(0,mossSite.Url.Length + 1)];
					
					// The source list is looked up from the first drop-down, in the same way as
					// the column loader does.
					mossList = mossWeb.Lists[ddlListasI.Text];
					mossFields = mossList.Fields;

					// Rebuilds the box with the same "Title|Id|InternalName" entries, so the
					// replicate handlers can parse them as usual.
					PopulateRequiredFieldsList(ref mossFields);

				}
			);

			try
			{
				SPSecurity.RunWithElevatedPrivileges(codeToElevate);
			}
			catch( Exception ex )
			{
				MessageBox.Show(ex.Message + " < - > " + ex.StackTrace);
			}
			finally
			{
				if ( mossSite != null ) mossSite.Dispose();
				mossSite = null;
				if ( mossWeb != null ) mossWeb.Dispose();
				mossWeb = null;
			}
		}

		/// <summary>
		/// Unchecks every entry in the source view box by index. An empty box does nothing.
		/// </summary>
		private void cmdLimpiarSeleccionVistas_Click(object sender, System.EventArgs e)
		{
			try
			{
				for( int i = 0; i <= clbVistas.Items.Count - 1; i++)
				{
					clbVistas.SetItemChecked(i,false);
				}
			}
			catch(Exception)
			{
			}
			finally
			{
			}

		}

		/// <summary>
		/// Creates on the destination list each checked source view whose title the destination
		/// does not already have. Only columns the destination contains are kept, and the query,
		/// row limit, paging, aggregations and scope are copied. Views whose title already exists
		/// on the destination are left untouched.
		/// </summary>
		private void cmdCopiarVistasSeleccionadas_Click(object sender, System.EventArgs e)
		{
			SPSecurity.CodeToRunElevated codeToElevate = null;
			StringCollection sourceViewFields = null;
			SPSite mossSite = null;
			SPWeb mossWeb = null;

			if ( txtURL.Text.EndsWith("/") ) txtURL.Text = txtURL.Text.Substring(0, txtURL.Text.Length - 1);

			codeToElevate = new SPSecurity.CodeToRunElevated(
				delegate()
				{
					StringCollection targetViews = null;
					SPList targetList = null;
					SPList sourceList = null;
					SPView sourceView = null;
					SPView newView = null;


					mossSite = new SPSite(txtURL.Text);
					mossWeb = mossSite.RootWeb.Webs[txtURL.Text.Remove(0,mossSite.Url.Length + 1)];
					
					sourceList = mossWeb.Lists[ddlListasI.Text];
					targetList = mossWeb.Lists[ddlListasF.Text];

					// The destination's view titles are gathered once, before any view is added.
					// Titles added during this run are therefore not part of this set.
					targetViews = new StringCollection();

					foreach(SPView existingView in targetList.Views)
					{
						targetViews.Add(existingView.Title);
					}

					// Walks the checked view titles by index, from 0 to CheckedItems.Count - 1.
					for( int i = 0; i <= clbVistas.CheckedItems.Count - 1 ; i++)
					{
						sourceView = null;
						// The source view is found by its title through the SPViewCollection
						// string indexer. A title missing from the source makes the indexer throw,
						// which ends the run.
						sourceView = sourceList.Views[clbVistas.CheckedItems[i].ToString()];

						sourceViewFields = null;
						sourceViewFields = new StringCollection();
						// ViewFields yields internal column names. Names the destination lacks are
						// dropped, so the new view shows only columns that exist there.
						foreach(string fieldName in sourceView.ViewFields)
						{
							if(!targetList.Fields.ContainsField(fieldName))
							{
								continue;
							}
							sourceViewFields.Add(fieldName);
						}

						newView = null;
						// Title comparison is an exact match against the set gathered before the
						// loop. A destination view with the same title blocks the copy entirely;
						// it is not updated.
						if(!targetViews.Contains(sourceView.Title))
						{
							// The last argument keeps the new view from becoming the destination's
							// default view. The query is copied as CAML text, so it can only
							// filter and sort on columns the destination also has.
							newView = targetList.Views.Add(sourceView.Title,sourceViewFields,sourceView.Query,sourceView.RowLimit,sourceView.Paged,false);
							// The aggregation settings are copied only when the source has them,
							// which keeps null from being written onto the new view.
							if(sourceView.Aggregations != null) newView.Aggregations = sourceView.Aggregations;
							if(sourceView.AggregationsStatus != null) newView.AggregationsStatus = sourceView.AggregationsStatus;
							// Scope decides whether the view shows items from folders. It is
							// copied before Update so that it is stored together with the
							// aggregations.
							newView.Scope = sourceView.Scope;
							newView.Update();
						}
						newView = null;
						sourceView = null;
					}
				}
			);

			try
			{
				SPSecurity.RunWithElevatedPrivileges(codeToElevate);
			}
			catch( Exception ex )
			{
				MessageBox.Show(ex.Message + " < - > " + ex.StackTrace);
			}
			finally
			{
				// The field-name collection lives outside the delegate and is cleared here with
				// the site objects.
				sourceViewFields = null;
				if ( mossSite != null ) mossSite.Dispose();
				mossSite = null;
				if ( mossWeb != null ) mossWeb.Dispose();
				mossWeb = null;
				// Reported from finally, so the message appears even after a failed view copy.
				MessageBox.Show("Process Completed");
			}
		}

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Only an explicit Dispose releases the designer's components. Finalizer calls skip
            // them and only reach the base class.
            if( disposing )
            {
                if( components != null )
                    components.Dispose();
            }
            // The base Form disposal runs in both cases, after the components are released.
            base.Dispose( disposing );
        }

		#region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
			this.label6 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabPage1 = new System.Windows.Forms.TabPage();
			this.cmdMarcarRequeridas = new System.Windows.Forms.Button();
			this.cmdRreplicarDatosDeColumnasS = new System.Windows.Forms.Button();
			this.cmdLimpiarSeleccion = new System.Windows.Forms.Button();
			this.label7 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.lbColumnasDestino = new System.Windows.Forms.ListBox();
			this.cmdReplicarColumnas = new System.Windows.Forms.Button();
			this.clbColumns = new System.Windows.Forms.CheckedListBox();
			this.tabPage2 = new System.Windows.Forms.TabPage();
			this.cmdCopiarVistasSeleccionadas = new System.Windows.Forms.Button();
			this.label9 = new System.Windows.Forms.Label();
			this.lbVistasEnDestino = new System.Windows.Forms.ListBox();
			this.cmdLimpiarSeleccionVistas = new System.Windows.Forms.Button();
			this.label8 = new System.Windows.Forms.Label();
			this.clbVistas = new System.Windows.Forms.CheckedListBox();
			this.txtURL = new System.Windows.Forms.TextBox();
			this.ddlListasI = new System.Windows.Forms.ComboBox();
			this.ddlListasF = new System.Windows.Forms.ComboBox();
			this.txtIDInicial = new System.Windows.Forms.TextBox();
			this.txtIDFinal = new System.Windows.Forms.TextBox();
			this.cmdCargarListas = new System.Windows.Forms.Button();
			this.cmdCargarCampos = new System.Windows.Forms.Button();
			this.cmdCargarCamposDestino = new System.Windows.Forms.Button();
			this.pgbItems = new System.Windows.Forms.ProgressBar();
			this.cmdReplicarColumnasNoExistentes = new System.Windows.Forms.Button();
			this.cmdSeleccionarTodas = new System.Windows.Forms.Button();
			this.tabControl1.SuspendLayout();
			this.tabPage1.SuspendLayout();
			this.tabPage2.SuspendLayout();
			this.SuspendLayout();
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.Location = new System.Drawing.Point(12, 118);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(46, 13);
			this.label6.TabIndex = 34;
			this.label6.Text = "Final ID:";
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(12, 92);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(48, 13);
			this.label5.TabIndex = 33;
			this.label5.Text = "Initial ID:";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(12, 63);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(76, 17);
			this.label1.TabIndex = 32;
			this.label1.Text = "Dest. List:";
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(12, 37);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(76, 17);
			this.label4.TabIndex = 31;
			this.label4.Text = "List:";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(12, 9);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(76, 17);
			this.label2.TabIndex = 30;
			this.label2.Text = "URL:";
			// 
			// tabControl1
			// 
			this.tabControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.tabControl1.Appearance = System.Windows.Forms.TabAppearance.FlatButtons;
			this.tabControl1.Controls.Add(this.tabPage1);
			this.tabControl1.Controls.Add(this.tabPage2);
			this.tabControl1.Location = new System.Drawing.Point(15, 145);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(765, 416);
			this.tabControl1.TabIndex = 35;
			// 
			// tabPage1
			// 
			this.tabPage1.Controls.Add(this.cmdSeleccionarTodas);
			this.tabPage1.Controls.Add(this.cmdReplicarColumnasNoExistentes);
			this.tabPage1.Controls.Add(this.cmdMarcarRequeridas);
			this.tabPage1.Controls.Add(this.cmdRreplicarDatosDeColumnasS);
			this.tabPage1.Controls.Add(this.cmdLimpiarSeleccion);
			this.tabPage1.Controls.Add(this.label7);
			this.tabPage1.Controls.Add(this.label3);
			this.tabPage1.Controls.Add(this.lbColumnasDestino);
			this.tabPage1.Controls.Add(this.cmdReplicarColumnas);
			this.tabPage1.Controls.Add(this.clbColumns);
			this.tabPage1.Location = new System.Drawing.Point(4, 25);
			this.tabPage1.Name = "tabPage1";
			this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
			this.tabPage1.Size = new System.Drawing.Size(757, 387);
			this.tabPage1.TabIndex = 0;
			this.tabPage1.Text = "Columns";
			this.tabPage1.UseVisualStyleBackColor = true;
			// 
			// cmdMarcarRequeridas
			// 
			this.cmdMarcarRequeridas.Location = new System.Drawing.Point(92, 22);
			this.cmdMarcarRequeridas.Name = "cmdMarcarRequeridas";
			this.cmdMarcarRequeridas.Size = new System.Drawing.Size(95, 23);
			this.cmdMarcarRequeridas.TabIndex = 7;
			this.cmdMarcarRequeridas.Text = "Check Required";
			this.cmdMarcarRequeridas.UseVisualStyleBackColor = true;
			this.cmdMarcarRequeridas.Click += new System.EventHandler(this.cmdMarcarRequeridas_Click);
			// 
			// cmdRreplicarDatosDeColumnasS
			// 
			this.cmdRreplicarDatosDeColumnasS.Location = new System.Drawing.Point(621, 84);
			this.cmdRreplicarDatosDeColumnasS.Name = "cmdRreplicarDatosDeColumnasS";
			this.cmdRreplicarDatosDeColumnasS.Size = new System.Drawing.Size(130, 51);
			this.cmdRreplicarDatosDeColumnasS.TabIndex = 6;
			this.cmdRreplicarDatosDeColumnasS.Text = "Replicate data from the selected columns";
			this.cmdRreplicarDatosDeColumnasS.UseVisualStyleBackColor = true;
			this.cmdRreplicarDatosDeColumnasS.Click += new System.EventHandler(this.cmdRreplicarDatosDeColumnasS_Click);
			// 
			// cmdLimpiarSeleccion
			// 
			this.cmdLimpiarSeleccion.Location = new System.Drawing.Point(10, 22);
			this.cmdLimpiarSeleccion.Name = "cmdLimpiarSeleccion";
			this.cmdLimpiarSeleccion.Size = new System.Drawing.Size(75, 23);
			this.cmdLimpiarSeleccion.TabIndex = 5;
			this.cmdLimpiarSeleccion.Text = "Clean Sel.";
			this.cmdLimpiarSeleccion.UseVisualStyleBackColor = true;
			this.cmdLimpiarSeleccion.Click += new System.EventHandler(this.cmdLimpiarSeleccion_Click);
			// 
			// label7
			// 
			this.label7.AutoSize = true;
			this.label7.Location = new System.Drawing.Point(291, 4);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(103, 13);
			this.label7.TabIndex = 4;
			this.label7.Text = "Destination Columns";
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(7, 4);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(84, 13);
			this.label3.TabIndex = 3;
			this.label3.Text = "Source Columns";
			// 
			// lbColumnasDestino
			// 
			this.lbColumnasDestino.FormattingEnabled = true;
			this.lbColumnasDestino.Location = new System.Drawing.Point(291, 45);
			this.lbColumnasDestino.Name = "lbColumnasDestino";
			this.lbColumnasDestino.Size = new System.Drawing.Size(279, 329);
			this.lbColumnasDestino.TabIndex = 2;
			// 
			// cmdReplicarColumnas
			// 
			this.cmdReplicarColumnas.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.cmdReplicarColumnas.Location = new System.Drawing.Point(621, 6);
			this.cmdReplicarColumnas.Name = "cmdReplicarColumnas";
			this.cmdReplicarColumnas.Size = new System.Drawing.Size(130, 23);
			this.cmdReplicarColumnas.TabIndex = 1;
			this.cmdReplicarColumnas.Text = "Replicate columns";
			this.cmdReplicarColumnas.UseVisualStyleBackColor = true;
			this.cmdReplicarColumnas.Click += new System.EventHandler(this.cmdReplicarColumnas_Click);
			// 
			// clbColumns
			// 
			this.clbColumns.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
			this.clbColumns.CheckOnClick = true;
			this.clbColumns.FormattingEnabled = true;
			this.clbColumns.Location = new System.Drawing.Point(6, 51);
			this.clbColumns.Name = "clbColumns";
			this.clbColumns.Size = new System.Drawing.Size(279, 319);
			this.clbColumns.TabIndex = 0;
			// 
			// tabPage2
			// 
			this.tabPage2.Controls.Add(this.cmdCopiarVistasSeleccionadas);
			this.tabPage2.Controls.Add(this.label9);
			this.tabPage2.Controls.Add(this.lbVistasEnDestino);
			this.tabPage2.Controls.Add(this.cmdLimpiarSeleccionVistas);
			this.tabPage2.Controls.Add(this.label8);
			this.tabPage2.Controls.Add(this.clbVistas);
			this.tabPage2.Location = new System.Drawing.Point(4, 25);
			this.tabPage2.Name = "tabPage2";
			this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
			this.tabPage2.Size = new System.Drawing.Size(757, 387);
			this.tabPage2.TabIndex = 1;
			this.tabPage2.Text = "Views";
			this.tabPage2.UseVisualStyleBackColor = true;
			// 
			// cmdCopiarVistasSeleccionadas
			// 
			this.cmdCopiarVistasSeleccionadas.Location = new System.Drawing.Point(581, 48);
			this.cmdCopiarVistasSeleccionadas.Name = "cmdCopiarVistasSeleccionadas";
			this.cmdCopiarVistasSeleccionadas.Size = new System.Drawing.Size(165, 23);
			this.cmdCopiarVistasSeleccionadas.TabIndex = 5;
			this.cmdCopiarVistasSeleccionadas.Text = "Copy Selected Views";
			this.cmdCopiarVistasSeleccionadas.UseVisualStyleBackColor = true;
			this.cmdCopiarVistasSeleccionadas.Click += new System.EventHandler(this.cmdCopiarVistasSeleccionadas_Click);
			// 
			// label9
			// 
			this.label9.AutoSize = true;
			this.label9.Location = new System.Drawing.Point(291, 7);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(91, 13);
			this.label9.TabIndex = 4;
			this.label9.Text = "Destination Views";
			// 
			// lbVistasEnDestino
			// 
			this.lbVistasEnDestino.FormattingEnabled = true;
			this.lbVistasEnDestino.Location = new System.Drawing.Point(291, 48);
			this.lbVistasEnDestino.Name = "lbVistasEnDestino";
			this.lbVistasEnDestino.Size = new System.Drawing.Size(279, 329);
			this.lbVistasEnDestino.TabIndex = 3;
			// 
			// cmdLimpiarSeleccionVistas
			// 
			this.cmdLimpiarSeleccionVistas.Location = new System.Drawing.Point(10, 24);
			this.cmdLimpiarSeleccionVistas.Name = "cmdLimpiarSeleccionVistas";
			this.cmdLimpiarSeleccionVistas.Size = new System.Drawing.Size(118, 23);
			this.cmdLimpiarSeleccionVistas.TabIndex = 2;
			this.cmdLimpiarSeleccionVistas.Text = "Uncheck all";
			this.cmdLimpiarSeleccionVistas.UseVisualStyleBackColor = true;
			this.cmdLimpiarSeleccionVistas.Click += new System.EventHandler(this.cmdLimpiarSeleccionVistas_Click);
			// 
			// label8
			// 
			this.label8.AutoSize = true;
			this.label8.Location = new System.Drawing.Point(7, 7);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(73, 13);
			this.label8.TabIndex = 1;
			this.label8.Text = "Original Views";
			// 
			// clbVistas
			// 
			this.clbVistas.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
			this.clbVistas.CheckOnClick = true;
			this.clbVistas.FormattingEnabled = true;
			this.clbVistas.Location = new System.Drawing.Point(6, 51);
			this.clbVistas.Name = "clbVistas";
			this.clbVistas.Size = new System.Drawing.Size(279, 319);
			this.clbVistas.TabIndex = 0;
			// 
			// txtURL
			// 
			this.txtURL.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
			this.txtURL.Location = new System.Drawing.Point(78, 6);
			this.txtURL.Name = "txtURL";
			this.txtURL.Size = new System.Drawing.Size(573, 20);
			this.txtURL.TabIndex = 36;
			this.txtURL.Text = "http://";
			// 
			// ddlListasI
			// 
			this.ddlListasI.FormattingEnabled = true;
			this.ddlListasI.Location = new System.Drawing.Point(78, 33);
			this.ddlListasI.Name = "ddlListasI";
			this.ddlListasI.Size = new System.Drawing.Size(365, 21);
			this.ddlListasI.TabIndex = 37;
			// 
			// ddlListasF
			// 
			this.ddlListasF.FormattingEnabled = true;
			this.ddlListasF.Location = new System.Drawing.Point(78, 60);
			this.ddlListasF.Name = "ddlListasF";
			this.ddlListasF.Size = new System.Drawing.Size(365, 21);
			this.ddlListasF.TabIndex = 38;
			// 
			// txtIDInicial
			// 
			this.txtIDInicial.Location = new System.Drawing.Point(78, 87);
			this.txtIDInicial.Name = "txtIDInicial";
			this.txtIDInicial.Size = new System.Drawing.Size(365, 20);
			this.txtIDInicial.TabIndex = 39;
			// 
			// txtIDFinal
			// 
			this.txtIDFinal.Location = new System.Drawing.Point(78, 111);
			this.txtIDFinal.Name = "txtIDFinal";
			this.txtIDFinal.Size = new System.Drawing.Size(365, 20);
			this.txtIDFinal.TabIndex = 40;
			// 
			// cmdCargarListas
			// 
			this.cmdCargarListas.Location = new System.Drawing.Point(658, 6);
			this.cmdCargarListas.Name = "cmdCargarListas";
			this.cmdCargarListas.Size = new System.Drawing.Size(29, 23);
			this.cmdCargarListas.TabIndex = 41;
			this.cmdCargarListas.Text = "...";
			this.cmdCargarListas.UseVisualStyleBackColor = true;
			this.cmdCargarListas.Click += new System.EventHandler(this.cmdCargarListas_Click);
			// 
			// cmdCargarCampos
			// 
			this.cmdCargarCampos.Location = new System.Drawing.Point(450, 33);
			this.cmdCargarCampos.Name = "cmdCargarCampos";
			this.cmdCargarCampos.Size = new System.Drawing.Size(29, 23);
			this.cmdCargarCampos.TabIndex = 42;
			this.cmdCargarCampos.Text = "...";
			this.cmdCargarCampos.UseVisualStyleBackColor = true;
			this.cmdCargarCampos.Click += new System.EventHandler(this.cmdCargarCampos_Click);
			// 
			// cmdCargarCamposDestino
			// 
			this.cmdCargarCamposDestino.Location = new System.Drawing.Point(450, 60);
			this.cmdCargarCamposDestino.Name = "cmdCargarCamposDestino";
			this.cmdCargarCamposDestino.Size = new System.Drawing.Size(29, 23);
			this.cmdCargarCamposDestino.TabIndex = 43;
			this.cmdCargarCamposDestino.Text = "...";
			this.cmdCargarCamposDestino.UseVisualStyleBackColor = true;
			this.cmdCargarCamposDestino.Click += new System.EventHandler(this.cmdCargarCamposDestino_Click);
			// 
			// pgbItems
			// 
			this.pgbItems.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.pgbItems.ForeColor = System.Drawing.Color.ForestGreen;
			this.pgbItems.Location = new System.Drawing.Point(19, 567);
			this.pgbItems.Name = "pgbItems";
			this.pgbItems.Size = new System.Drawing.Size(757, 23);
			this.pgbItems.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
			this.pgbItems.TabIndex = 44;
			// 
			// cmdReplicarColumnasNoExistentes
			// 
			this.cmdReplicarColumnasNoExistentes.Location = new System.Drawing.Point(621, 35);
			this.cmdReplicarColumnasNoExistentes.Name = "cmdReplicarColumnasNoExistentes";
			this.cmdReplicarColumnasNoExistentes.Size = new System.Drawing.Size(130, 43);
			this.cmdReplicarColumnasNoExistentes.TabIndex = 8;
			this.cmdReplicarColumnasNoExistentes.Text = "Replicate not existing columns";
			this.cmdReplicarColumnasNoExistentes.UseVisualStyleBackColor = true;
			this.cmdReplicarColumnasNoExistentes.Click += new System.EventHandler(this.cmdReplicarColumnasNoExistentes_Click);
			// 
			// cmdSeleccionarTodas
			// 
			this.cmdSeleccionarTodas.Location = new System.Drawing.Point(194, 22);
			this.cmdSeleccionarTodas.Name = "cmdSeleccionarTodas";
			this.cmdSeleccionarTodas.Size = new System.Drawing.Size(91, 23);
			this.cmdSeleccionarTodas.TabIndex = 9;
			this.cmdSeleccionarTodas.Text = "Check All";
			this.cmdSeleccionarTodas.UseVisualStyleBackColor = true;
			this.cmdSeleccionarTodas.Click += new System.EventHandler(this.cmdSeleccionarTodas_Click);
			// 
			// MigrationTool
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(792, 595);
			this.Controls.Add(this.pgbItems);
			this.Controls.Add(this.cmdCargarCamposDestino);
			this.Controls.Add(this.cmdCargarCampos);
			this.Controls.Add(this.cmdCargarListas);
			this.Controls.Add(this.txtIDFinal);
			this.Controls.Add(this.txtIDInicial);
			this.Controls.Add(this.ddlListasF);
			this.Controls.Add(this.ddlListasI);
			this.Controls.Add(this.txtURL);
			this.Controls.Add(this.tabControl1);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.label2);
			this.Name = "MigrationTool";
			this.Text = "Mongo Migration Tool 1.0";
			this.Load += new System.EventHandler(this.MigrationTool_Load);
			this.tabControl1.ResumeLayout(false);
			this.tabPage1.ResumeLayout(false);
			this.tabPage1.PerformLayout();
			this.tabPage2.ResumeLayout(false);
			this.tabPage2.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

        }
		#endregion

		#region Methods

		/// <summary>
		/// Rebuilds both drop-downs with every list title of the web. A null collection leaves them
		/// untouched.
		/// </summary>
		private void PopulateListsDropDowns(ref SPListCollection mossLists)
		{
			// Rebuilds both drop-downs with every list title of the web. A null collection returns
			// early and leaves them untouched.
			try
			{
				// The return inside try still passes through the empty finally. The drop-downs
				// keep their old items.
				if ( mossLists == null ) return;
				ddlListasI.Items.Clear();
				ddlListasF.Items.Clear();

				// The two boxes receive the same titles in the same order, so any list can be
				// chosen as source or destination.
				foreach(SPList aList in mossLists)
				{
					ddlListasI.Items.Add(aList.Title);
					ddlListasF.Items.Add(aList.Title);
				}
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message + " < - > " + ex.StackTrace);
			}
			finally
			{
			}
		}


		/// <summary>
		/// Replaces the source column entries with one "Title|Id|InternalName" string per field.
		/// Fields that do not come from the list's base type start checked; inherited ones start
		/// unchecked. A null collection leaves the box unchanged.
		/// </summary>
		private void PopulateFieldsList(ref SPFieldCollection mossFields)
		{
			try
			{
				if ( mossFields == null ) return;
				// The highlight is cleared before the items, so no stale selected index remains in
				// the emptied box.
				clbColumns.ClearSelected();
				clbColumns.Items.Clear();
				foreach(SPField aField in mossFields)
				{
					// FromBaseType is false for columns added to the list itself. Those are
					// checked, so a default replicate run touches only custom columns.
					if( aField.FromBaseType == false )
					{
						// The Guid's ToString gives the hyphenated form, which the replicate
						// handlers turn back into a Guid with its string constructor.
						clbColumns.Items.Add(aField.Title + "|" + aField.Id + "|" + aField.InternalName, true);
					}
					else
					{
						clbColumns.Items.Add(aField.Title + "|" + aField.Id + "|" + aField.InternalName, false);
					}
				}
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message + " < - > " + ex.StackTrace);
			}
			finally
			{
			}
		}

		/// <summary>
		/// Builds the same entries as the field loader, but checks exactly the fields marked
		/// required. A null collection returns early and leaves the box unchanged.
		/// </summary>
		private void PopulateRequiredFieldsList(ref SPFieldCollection mossFields)
		{
			try
			{
				if ( mossFields == null ) return;
				clbColumns.ClearSelected();
				clbColumns.Items.Clear();
				foreach(SPField aField in mossFields)
				{
					// Required is the only test, so required built-in fields are checked too,
					// unlike in the default load.
					if( aField.Required == true )
					{
						clbColumns.Items.Add(aField.Title + "|" + aField.Id + "|" + aField.InternalName, true);
					}
					else
					{
						clbColumns.Items.Add(aField.Title + "|" + aField.Id + "|" + aField.InternalName, false);
					}
				}
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message + " < - > " + ex.StackTrace);
			}
			finally
			{
			}
		}

		/// <summary>
		/// Appends every destination field title to the read-only box. It does not clear the box,
		/// so its caller empties it first.
		/// </summary>
		private void PopulateDestinationFieldsList(ref SPFieldCollection mossFields)
		{
			try
			{
				if ( mossFields == null ) return;
				foreach(SPField aField in mossFields)
				{
					lbColumnasDestino.Items.Add(aField.Title);
				}

			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message + " < - > " + ex.StackTrace);
			}
			finally
			{
			}
		}

		/// <summary>
		/// Replaces the source view entries with every view title of the source, all checked. There
		/// is no null test: a null collection makes foreach throw, and the catch shows it after the
		/// box has already been cleared.
		/// </summary>
		private void PopulateViewList(ref SPViewCollection mossViews)
		{
			try
			{
				clbVistas.Items.Clear();
				foreach(SPView item in mossViews)
				{
					// Every view starts checked, so copying views without touching the box copies
					// all of them.
					clbVistas.Items.Add(item.Title,true);
				}

			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message + " < - > " + ex.StackTrace);
			}
			finally
			{
			}
		}

		/// <summary>
		/// Replaces the destination view titles shown in the read-only box. A null collection
		/// throws after the box has been cleared, and the catch shows the error.
		/// </summary>
		private void PopulateDestinationViewList(ref SPViewCollection mossViews)
		{
			try
			{
				lbVistasEnDestino.Items.Clear();
				foreach(SPView item in mossViews)
				{
					lbVistasEnDestino.Items.Add(item.Title);
				}

			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message + " < - > " + ex.StackTrace);
			}
			finally
			{
			}
		}

		
		#endregion

		/// <summary>
		/// Like the replicate columns handler, but settings are copied only onto columns this run
		/// adds. Columns already on the destination are not changed.
		/// </summary>
		private void cmdReplicarColumnasNoExistentes_Click(object sender, System.EventArgs e)
		{

            // Follows the same column-by-column flow as the replicate columns handler. The
            // difference is that every property copy and Update sits inside the not-present test,
            // so existing destination columns are neither read nor written.
            SPSecurity.CodeToRunElevated codeToElevate = null;
            SPSite mossSite = null;
            SPWeb mossWeb = null;

            if (txtURL.Text.EndsWith("/")) txtURL.Text = txtURL.Text.Substring(0, txtURL.Text.Length - 1);

            codeToElevate = new SPSecurity.CodeToRunElevated(
                delegate()
                {
                    SPList mossList = null;
                    SPList mossDestList = null;
                    SPFieldCollection mossFields = null;

                    SPFieldText mossFieldT = null;
                    SPFieldNumber mossFieldN = null;
                    SPFieldCalculated mossFieldC = null;
                    SPFieldDateTime mossFieldD = null;
                    SPFieldLookup mossFieldL = null;
                    SPFieldUser mossFieldU = null;
                    SPFieldBoolean mossFieldB = null;
                    SPFieldChoice mossFieldCh = null;
                    SPFieldCurrency mossFieldCu = null;
                    SPFieldMultiChoice mossFieldMC = null;
                    SPFieldMultiLineText mossFieldMLT = null;
                    Guid mossFieldID = new Guid();
                    string mossFieldTitle = "";
                    string mossFieldName = "";


                    mossSite = new SPSite(txtURL.Text);
                    mossWeb = mossSite.RootWeb.Webs[txtURL.Text.Remove(0, mossSite.Url.Length + 1)];

                    mossList = mossWeb.Lists[ddlListasI.Text];
                    mossDestList = mossWeb.Lists[ddlListasF.Text];
                    mossFields = mossList.Fields;

                    // Indexes CheckedItems instead of using foreach. It visits the same entries in
                    // the same order.
                    for (int colIndex = 0; colIndex <= clbColumns.CheckedItems.Count - 1; colIndex++)
                    {
                        object objColumn = clbColumns.CheckedItems[colIndex];
                        mossFieldTitle = objColumn.ToString().Split('|')[0];
                        mossFieldID = new Guid(objColumn.ToString().Split('|')[1]);
                        mossFieldName = objColumn.ToString().Split('|')[2];

                        // Source field type picks the case. Unsupported types, like columns
                        // already present, fall through with no change.
                        switch (mossList.Fields[mossFieldID].Type)
                        {
                            case SPFieldType.Text:
                                mossFieldT = null;
                                // Presence is tested by internal name. A column present under that
                                // name is skipped entirely, even if its settings differ from the
                                // source.
                                if (!mossDestList.Fields.ContainsField(mossFieldName))
                                {
                                    mossDestList.Fields.Add(mossList.Fields[mossFieldID]);
                                    // Same title-then-internal-name fallback as in the replicate
                                    // handler. A text column that got a different name on add is
                                    // still found.
                                    if (mossFieldName != mossFieldTitle)
                                    {
                                        try
                                        {
                                            mossFieldT = (SPFieldText)mossDestList.Fields[mossFieldTitle];
                                        }
                                        catch
                                        {
                                            mossFieldT = (SPFieldText)mossDestList.Fields[mossFieldName];
                                        }
                                    }
                                    else
                                        mossFieldT = (SPFieldText)mossDestList.Fields[mossFieldTitle];

                                    mossFieldT.Title = mossList.Fields[mossFieldID].Title;
                                    mossFieldT.AggregationFunction = mossList.Fields[mossFieldID].AggregationFunction;
                                    mossFieldT.Description = mossList.Fields[mossFieldID].Description;
                                    mossFieldT.MaxLength = ((SPFieldText)mossList.Fields[mossFieldID]).MaxLength;
                                    mossFieldT.Type = ((SPFieldText)mossList.Fields[mossFieldID]).Type;
                                    mossFieldT.DefaultFormula = ((SPFieldText)mossList.Fields[mossFieldID]).DefaultFormula;
                                    mossFieldT.DefaultValue = ((SPFieldText)mossList.Fields[mossFieldID]).DefaultValue;
                                    mossFieldT.ReadOnlyField = mossList.Fields[mossFieldID].ReadOnlyField;
                                    mossFieldT.Hidden = mossList.Fields[mossFieldID].Hidden;
                                    mossFieldT.Required = mossList.Fields[mossFieldID].Required;
                                    mossFieldT.Update();
                                }
                                // Reached for present and newly added text columns alike. Only the
                                // added ones have had Update called.
                                break;
                            case SPFieldType.Number:
                                mossFieldN = null;
                                if (!mossDestList.Fields.ContainsField(mossFieldName))
                                {
                                    mossDestList.Fields.Add(mossList.Fields[mossFieldID]);
                                    mossFieldN = (SPFieldNumber)mossDestList.Fields[mossFieldTitle];
                                    mossFieldN.Title = mossList.Fields[mossFieldID].Title;
                                    mossFieldN.AggregationFunction = mossList.Fields[mossFieldID].AggregationFunction;
                                    mossFieldN.Description = mossList.Fields[mossFieldID].Description;
                                    mossFieldN.DisplayFormat = ((SPFieldNumber)mossList.Fields[mossFieldID]).DisplayFormat;
                                    mossFieldN.DisplaySize = ((SPFieldNumber)mossList.Fields[mossFieldID]).DisplaySize;
                                    mossFieldN.ShowAsPercentage = ((SPFieldNumber)mossList.Fields[mossFieldID]).ShowAsPercentage;
                                    mossFieldN.Type = ((SPFieldNumber)mossList.Fields[mossFieldID]).Type;
                                    mossFieldN.DefaultFormula = ((SPFieldNumber)mossList.Fields[mossFieldID]).DefaultFormula;
                                    mossFieldN.DefaultValue = ((SPFieldNumber)mossList.Fields[mossFieldID]).DefaultValue;
                                    mossFieldN.MaximumValue = ((SPFieldNumber)mossList.Fields[mossFieldID]).MaximumValue;
                                    mossFieldN.MinimumValue = ((SPFieldNumber)mossList.Fields[mossFieldID]).MinimumValue;
                                    mossFieldN.ReadOnlyField = mossList.Fields[mossFieldID].ReadOnlyField;
                                    mossFieldN.Hidden = mossList.Fields[mossFieldID].Hidden;
                                    mossFieldN.Required = mossList.Fields[mossFieldID].Required;
                                    mossFieldN.Update();
                                }
                                break;
                            case SPFieldType.DateTime:
                                mossFieldD = null;
                                if (!mossDestList.Fields.ContainsField(mossFieldName))
                                {
                                    mossDestList.Fields.Add(mossList.Fields[mossFieldID]);
                                    mossFieldD = (SPFieldDateTime)mossDestList.Fields[mossFieldTitle];
                                    mossFieldD.Title = mossList.Fields[mossFieldID].Title;
                                    mossFieldD.AggregationFunction = mossList.Fields[mossFieldID].AggregationFunction;
                                    mossFieldD.Description = mossList.Fields[mossFieldID].Description;
                                    mossFieldD.DisplayFormat = ((SPFieldDateTime)mossList.Fields[mossFieldID]).DisplayFormat;
                                    mossFieldD.DisplaySize = ((SPFieldDateTime)mossList.Fields[mossFieldID]).DisplaySize;
                                    mossFieldD.Type = ((SPFieldDateTime)mossList.Fields[mossFieldID]).Type;
                                    mossFieldD.DefaultFormula = ((SPFieldDateTime)mossList.Fields[mossFieldID]).DefaultFormula;
                                    mossFieldD.DefaultValue = ((SPFieldDateTime)mossList.Fields[mossFieldID]).DefaultValue;
                                    mossFieldD.ReadOnlyField = mossList.Fields[mossFieldID].ReadOnlyField;
                                    mossFieldD.Hidden = mossList.Fields[mossFieldID].Hidden;
                                    mossFieldD.Required = mossList.Fields[mossFieldID].Required;
                                    mossFieldD.Update();
                                }
                                break;
                            case SPFieldType.Calculated:
                                mossFieldC = null;
                                // A calculated column is created new under the internal name, as
                                // in the replicate handler, and fetched by that same name. It is
                                // never fetched by title here.
                                if (!mossDestList.Fields.ContainsField(mossFieldName))
                                {
                                    mossDestList.Fields.Add(mossFieldName, SPFieldType.Calculated, false);
                                    mossFieldC = (SPFieldCalculated)mossDestList.Fields[mossFieldName];
                                    mossFieldC.Title = mossList.Fields[mossFieldID].Title;
                                    mossFieldC.AggregationFunction = mossList.Fields[mossFieldID].AggregationFunction;
                                    mossFieldC.Description = mossList.Fields[mossFieldID].Description;
                                    mossFieldC.DisplayFormat = ((SPFieldCalculated)mossList.Fields[mossFieldID]).DisplayFormat;
                                    mossFieldC.DisplaySize = ((SPFieldCalculated)mossList.Fields[mossFieldID]).DisplaySize;
                                    mossFieldC.Type = ((SPFieldCalculated)mossList.Fields[mossFieldID]).Type;
                                    mossFieldC.ReadOnlyField = mossList.Fields[mossFieldID].ReadOnlyField;
                                    mossFieldC.Hidden = mossList.Fields[mossFieldID].Hidden;
                                    mossFieldC.Required = mossList.Fields[mossFieldID].Required;
                                    mossFieldC.DateFormat = ((SPFieldCalculated)mossList.Fields[mossFieldID]).DateFormat;
                                    mossFieldC.DefaultFormula = ((SPFieldCalculated)mossList.Fields[mossFieldID]).DefaultFormula;
                                    mossFieldC.DefaultValue = ((SPFieldCalculated)mossList.Fields[mossFieldID]).DefaultValue;
                                    // The copied formula must refer to columns the destination
                                    // has, which is why columns are usually replicated before
                                    // calculated ones in the checked order.
                                    mossFieldC.Formula = ((SPFieldCalculated)mossList.Fields[mossFieldID]).Formula;
                                    mossFieldC.Currency = ((SPFieldCalculated)mossList.Fields[mossFieldID]).Currency;
                                    mossFieldC.CurrencyLocaleId = ((SPFieldCalculated)mossList.Fields[mossFieldID]).CurrencyLocaleId;
                                    mossFieldC.OutputType = ((SPFieldCalculated)mossList.Fields[mossFieldID]).OutputType;
                                    mossFieldC.Update();
                                }
                                break;
                            case SPFieldType.Lookup:
                                mossFieldL = null;
                                if (!mossDestList.Fields.ContainsField(mossFieldName))
                                {
                                    mossDestList.Fields.Add(mossList.Fields[mossFieldID]);
                                    mossFieldL = (SPFieldLookup)mossDestList.Fields[mossFieldTitle];
                                    mossFieldL.Title = mossList.Fields[mossFieldID].Title;
                                    mossFieldL.AggregationFunction = mossList.Fields[mossFieldID].AggregationFunction;
                                    mossFieldL.Description = mossList.Fields[mossFieldID].Description;
                                    mossFieldL.DisplaySize = ((SPFieldLookup)mossList.Fields[mossFieldID]).DisplaySize;
                                    mossFieldL.Type = ((SPFieldLookup)mossList.Fields[mossFieldID]).Type;
                                    mossFieldL.ReadOnlyField = mossList.Fields[mossFieldID].ReadOnlyField;
                                    mossFieldL.Hidden = mossList.Fields[mossFieldID].Hidden;
                                    mossFieldL.Required = mossList.Fields[mossFieldID].Required;
                                    mossFieldL.DefaultFormula = ((SPFieldLookup)mossList.Fields[mossFieldID]).DefaultFormula;
                                    mossFieldL.DefaultValue = ((SPFieldLookup)mossList.Fields[mossFieldID]).DefaultValue;
                                    mossFieldL.AllowMultipleValues = ((SPFieldLookup)mossList.Fields[mossFieldID]).AllowMultipleValues;
                                    mossFieldL.LookupField = ((SPFieldLookup)mossList.Fields[mossFieldID]).LookupField;
                                    mossFieldL.UnlimitedLengthInDocumentLibrary = ((SPFieldLookup)mossList.Fields[mossFieldID]).UnlimitedLengthInDocumentLibrary;
                                    mossFieldL.CountRelated = ((SPFieldLookup)mossList.Fields[mossFieldID]).CountRelated;
                                    mossFieldL.Update();
                                }
                                break;
                            case SPFieldType.User:
                                mossFieldU = null;
                                if (!mossDestList.Fields.ContainsField(mossFieldName))
                                {
                                    mossDestList.Fields.Add(mossList.Fields[mossFieldID]);
                                    mossFieldU = (SPFieldUser)mossDestList.Fields[mossFieldTitle];
                                    mossFieldU.Title = mossList.Fields[mossFieldID].Title;
                                    mossFieldU.AggregationFunction = mossList.Fields[mossFieldID].AggregationFunction;
                                    mossFieldU.Description = mossList.Fields[mossFieldID].Description;
                                    mossFieldU.DisplaySize = ((SPFieldUser)mossList.Fields[mossFieldID]).DisplaySize;
                                    mossFieldU.Type = ((SPFieldUser)mossList.Fields[mossFieldID]).Type;
                                    mossFieldU.ReadOnlyField = mossList.Fields[mossFieldID].ReadOnlyField;
                                    mossFieldU.Hidden = mossList.Fields[mossFieldID].Hidden;
                                    mossFieldU.Required = mossList.Fields[mossFieldID].Required;
                                    mossFieldU.DefaultFormula = ((SPFieldUser)mossList.Fields[mossFieldID]).DefaultFormula;
                                    mossFieldU.DefaultValue = ((SPFieldUser)mossList.Fields[mossFieldID]).DefaultValue;
                                    mossFieldU.AllowMultipleValues = ((SPFieldUser)mossList.Fields[mossFieldID]).AllowMultipleValues;
                                    mossFieldU.LookupField = ((SPFieldUser)mossList.Fields[mossFieldID]).LookupField;
                                    mossFieldU.LookupList = ((SPFieldUser)mossList.Fields[mossFieldID]).LookupList;
                                    mossFieldU.LookupWebId = ((SPFieldUser)mossList.Fields[mossFieldID]).LookupWebId;
                                    mossFieldU.Presence = ((SPFieldUser)mossList.Fields[mossFieldID]).Presence;
                                    mossFieldU.SelectionGroup = ((SPFieldUser)mossList.Fields[mossFieldID]).SelectionGroup;
                                    mossFieldU.SelectionMode = ((SPFieldUser)mossList.Fields[mossFieldID]).SelectionMode;
                                    mossFieldU.UnlimitedLengthInDocumentLibrary = ((SPFieldLookup)mossList.Fields[mossFieldID]).UnlimitedLengthInDocumentLibrary;
                                    mossFieldU.Update();
                                }
                                break;
                            case SPFieldType.Boolean:
                                mossFieldB = null;
                                if (!mossDestList.Fields.ContainsField(mossFieldName))
                                {
                                    mossDestList.Fields.Add(mossList.Fields[mossFieldID]);
                                    mossFieldB = (SPFieldBoolean)mossDestList.Fields[mossFieldTitle];
                                    mossFieldB.Title = mossList.Fields[mossFieldID].Title;
                                    mossFieldB.AggregationFunction = mossList.Fields[mossFieldID].AggregationFunction;
                                    mossFieldB.Description = mossList.Fields[mossFieldID].Description;
                                    mossFieldB.DisplaySize = ((SPFieldBoolean)mossList.Fields[mossFieldID]).DisplaySize;
                                    mossFieldB.Type = ((SPFieldBoolean)mossList.Fields[mossFieldID]).Type;
                                    mossFieldB.ReadOnlyField = mossList.Fields[mossFieldID].ReadOnlyField;
                                    mossFieldB.Hidden = mossList.Fields[mossFieldID].Hidden;
                                    mossFieldB.Required = mossList.Fields[mossFieldID].Required;
                                    mossFieldB.DefaultFormula = ((SPFieldBoolean)mossList.Fields[mossFieldID]).DefaultFormula;
                                    mossFieldB.DefaultValue = ((SPFieldBoolean)mossList.Fields[mossFieldID]).DefaultValue;
                                    mossFieldB.JumpToNoField = ((SPFieldBoolean)mossList.Fields[mossFieldID]).JumpToNoField;
                                    mossFieldB.JumpToYesField = ((SPFieldBoolean)mossList.Fields[mossFieldID]).JumpToYesField;
                                    mossFieldB.Update();
                                }
                                break;
                            case SPFieldType.Choice:
                                mossFieldCh = null;
                                if (!mossDestList.Fields.ContainsField(mossFieldName))
                                {
                                    mossDestList.Fields.Add(mossList.Fields[mossFieldID]);
                                    mossFieldCh = (SPFieldChoice)mossDestList.Fields[mossFieldTitle];
                                    mossFieldCh.Title = mossList.Fields[mossFieldID].Title;
                                    mossFieldCh.AggregationFunction = mossList.Fields[mossFieldID].AggregationFunction;
                                    mossFieldCh.Description = mossList.Fields[mossFieldID].Description;
                                    mossFieldCh.DisplaySize = ((SPFieldChoice)mossList.Fields[mossFieldID]).DisplaySize;
                                    mossFieldCh.Type = ((SPFieldChoice)mossList.Fields[mossFieldID]).Type;
                                    mossFieldCh.ReadOnlyField = mossList.Fields[mossFieldID].ReadOnlyField;
                                    mossFieldCh.Hidden = mossList.Fields[mossFieldID].Hidden;
                                    mossFieldCh.Required = mossList.Fields[mossFieldID].Required;
                                    mossFieldCh.DefaultFormula = ((SPFieldChoice)mossList.Fields[mossFieldID]).DefaultFormula;
                                    mossFieldCh.DefaultValue = ((SPFieldChoice)mossList.Fields[mossFieldID]).DefaultValue;
                                    // The option list is cleared and rebuilt only for a freshly
                                    // added column. Existing choice columns keep their own
                                    // options.
                                    mossFieldCh.Choices.Clear();
                                    foreach (string item in ((SPFieldChoice)mossList.Fields[mossFieldID]).Choices)
                                    {
                                        mossFieldCh.Choices.Add(item);
                                    }
                                    mossFieldCh.ChoicesJumpTo.Clear();
                                    foreach (string item in ((SPFieldChoice)mossList.Fields[mossFieldID]).ChoicesJumpTo)
                                    {
                                        mossFieldCh.ChoicesJumpTo.Add(item);
                                    }
                                    mossFieldCh.EditFormat = ((SPFieldChoice)mossList.Fields[mossFieldID]).EditFormat;
                                    mossFieldCh.FillInChoice = ((SPFieldChoice)mossList.Fields[mossFieldID]).FillInChoice;
                                    mossFieldCh.FillinChoiceJumpTo = ((SPFieldChoice)mossList.Fields[mossFieldID]).FillinChoiceJumpTo;
                                    mossFieldCh.Update();
                                }
                                break;
                            case SPFieldType.MultiChoice:
                                mossFieldMC = null;
                                if (!mossDestList.Fields.ContainsField(mossFieldName))
                                {
                                    mossDestList.Fields.Add(mossList.Fields[mossFieldID]);
                                    mossFieldMC = (SPFieldMultiChoice)mossDestList.Fields[mossFieldTitle];
                                    mossFieldMC.Title = mossList.Fields[mossFieldID].Title;
                                    mossFieldMC.AggregationFunction = mossList.Fields[mossFieldID].AggregationFunction;
                                    mossFieldMC.Description = mossList.Fields[mossFieldID].Description;
                                    mossFieldMC.DisplaySize = ((SPFieldMultiChoice)mossList.Fields[mossFieldID]).DisplaySize;
                                    mossFieldMC.Type = ((SPFieldMultiChoice)mossList.Fields[mossFieldID]).Type;
                                    mossFieldMC.ReadOnlyField = mossList.Fields[mossFieldID].ReadOnlyField;
                                    mossFieldMC.Hidden = mossList.Fields[mossFieldID].Hidden;
                                    mossFieldMC.Required = mossList.Fields[mossFieldID].Required;
                                    mossFieldMC.DefaultFormula = ((SPFieldMultiChoice)mossList.Fields[mossFieldID]).DefaultFormula;
                                    mossFieldMC.DefaultValue = ((SPFieldMultiChoice)mossList.Fields[mossFieldID]).DefaultValue;
                                    // Same clear-then-add rebuild for multi-choice options,
                                    // limited to columns added in this run.
                                    mossFieldMC.Choices.Clear();
                                    foreach (string item in ((SPFieldMultiChoice)mossList.Fields[mossFieldID]).Choices)
                                    {
                                        mossFieldMC.Choices.Add(item);
                                    }
                                    mossFieldMC.FillInChoice = ((SPFieldMultiChoice)mossList.Fields[mossFieldID]).FillInChoice;
                                    mossFieldMC.Update();
                                }
                                break;
                            case SPFieldType.Note:
                                mossFieldMLT = null;
                                if (!mossDestList.Fields.ContainsField(mossFieldName))
                                {
                                    mossDestList.Fields.Add(mossList.Fields[mossFieldID]);
                                    mossFieldMLT = (SPFieldMultiLineText)mossDestList.Fields[mossFieldTitle];
                                    mossFieldMLT.Title = mossList.Fields[mossFieldID].Title;
                                    mossFieldMLT.AggregationFunction = mossList.Fields[mossFieldID].AggregationFunction;
                                    mossFieldMLT.Description = mossList.Fields[mossFieldID].Description;
                                    mossFieldMLT.DisplaySize = ((SPFieldMultiLineText)mossList.Fields[mossFieldID]).DisplaySize;
                                    mossFieldMLT.Type = ((SPFieldMultiLineText)mossList.Fields[mossFieldID]).Type;
                                    mossFieldMLT.ReadOnlyField = mossList.Fields[mossFieldID].ReadOnlyField;
                                    mossFieldMLT.Hidden = mossList.Fields[mossFieldID].Hidden;
                                    mossFieldMLT.Required = mossList.Fields[mossFieldID].Required;
                                    mossFieldMLT.DefaultFormula = ((SPFieldMultiLineText)mossList.Fields[mossFieldID]).DefaultFormula;
                                    mossFieldMLT.DefaultValue = ((SPFieldMultiLineText)mossList.Fields[mossFieldID]).DefaultValue;
                                    mossFieldMLT.AllowHyperlink = ((SPFieldMultiLineText)mossList.Fields[mossFieldID]).AllowHyperlink;
                                    mossFieldMLT.AppendOnly = ((SPFieldMultiLineText)mossList.Fields[mossFieldID]).AppendOnly;
                                    mossFieldMLT.DifferencingLimit = ((SPFieldMultiLineText)mossList.Fields[mossFieldID]).DifferencingLimit;
                                    mossFieldMLT.IsolateStyles = ((SPFieldMultiLineText)mossList.Fields[mossFieldID]).IsolateStyles;
                                    mossFieldMLT.NumberOfLines = ((SPFieldMultiLineText)mossList.Fields[mossFieldID]).NumberOfLines;
                                    mossFieldMLT.PreviewValueSize = ((SPFieldMultiLineText)mossList.Fields[mossFieldID]).PreviewValueSize;
                                    mossFieldMLT.RestrictedMode = ((SPFieldMultiLineText)mossList.Fields[mossFieldID]).RestrictedMode;
                                    mossFieldMLT.RichText = ((SPFieldMultiLineText)mossList.Fields[mossFieldID]).RichText;
                                    mossFieldMLT.RichTextMode = ((SPFieldMultiLineText)mossList.Fields[mossFieldID]).RichTextMode;
                                    mossFieldMLT.UnlimitedLengthInDocumentLibrary = ((SPFieldMultiLineText)mossList.Fields[mossFieldID]).UnlimitedLengthInDocumentLibrary;
                                    mossFieldMLT.Update();
                                }
                                break;
                            case SPFieldType.Currency:
                                mossFieldCu = null;
                                if (!mossDestList.Fields.ContainsField(mossFieldName))
                                {
                                    mossDestList.Fields.Add(mossList.Fields[mossFieldID]);
                                    mossFieldCu = (SPFieldCurrency)mossDestList.Fields[mossFieldTitle];
                                    mossFieldCu.Title = mossList.Fields[mossFieldID].Title;
                                    mossFieldCu.AggregationFunction = mossList.Fields[mossFieldID].AggregationFunction;
                                    mossFieldCu.Description = mossList.Fields[mossFieldID].Description;
                                    mossFieldCu.DisplaySize = ((SPFieldCurrency)mossList.Fields[mossFieldID]).DisplaySize;
                                    mossFieldCu.Type = ((SPFieldCurrency)mossList.Fields[mossFieldID]).Type;
                                    mossFieldCu.ReadOnlyField = mossList.Fields[mossFieldID].ReadOnlyField;
                                    mossFieldCu.Hidden = mossList.Fields[mossFieldID].Hidden;
                                    mossFieldCu.Required = mossList.Fields[mossFieldID].Required;
                                    mossFieldCu.DefaultFormula = ((SPFieldCurrency)mossList.Fields[mossFieldID]).DefaultFormula;
                                    mossFieldCu.DefaultValue = ((SPFieldCurrency)mossList.Fields[mossFieldID]).DefaultValue;
                                    mossFieldCu.Currency = ((SPFieldCurrency)mossList.Fields[mossFieldID]).Currency;
                                    mossFieldCu.CurrencyLocaleId = ((SPFieldCurrency)mossList.Fields[mossFieldID]).CurrencyLocaleId;
                                    mossFieldCu.DisplayFormat = ((SPFieldCurrency)mossList.Fields[mossFieldID]).DisplayFormat;
                                    mossFieldCu.MaximumValue = ((SPFieldCurrency)mossList.Fields[mossFieldID]).MaximumValue;
                                    mossFieldCu.MinimumValue = ((SPFieldCurrency)mossList.Fields[mossFieldID]).MinimumValue;
                                    mossFieldCu.ShowAsPercentage = ((SPFieldCurrency)mossList.Fields[mossFieldID]).ShowAsPercentage;
                                    mossFieldCu.Update();
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }
                );
            try
            {
                SPSecurity.RunWithElevatedPrivileges(codeToElevate);
            }
            catch (Exception ex)
            {
                // A failure stops the loop at the failing column. Columns already added and
                // updated stay on the destination.
                MessageBox.Show(ex.Message + " < - > " + ex.StackTrace);
            }
            finally
            {
                if (mossSite != null) mossSite.Dispose();
                mossSite = null;
                if (mossWeb != null) mossWeb.Dispose();
                mossWeb = null;
                // Reported from finally, so it also follows a failure.
                MessageBox.Show("Process Completed");
            }

        }

		/// <summary>
		/// Checks every source column entry, so the next replicate or data copy covers all the
		/// source's fields.
		/// </summary>
		private void cmdSeleccionarTodas_Click(object sender, System.EventArgs e)
		{
			try
			{
				for( int i = 0; i <= clbColumns.Items.Count - 1; i++)
				{
					// Each SetSelected call moves the highlight to index i. After the loop the
					// last entry is the selected one.
					clbColumns.SetSelected(i, true);
					// Checking goes by index over the whole box, from 0 to Count - 1. An empty box
					// does nothing.
					clbColumns.SetItemChecked(i,true);
				}
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message + " < - > " + ex.StackTrace);
			}
			finally
			{
			}
		}

    }
}
