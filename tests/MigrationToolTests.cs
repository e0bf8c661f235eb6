/*
 * xUnit tests that drive the MigrationTool window as a user would and check the results in its
 * controls and in the farm file. Each test gets a new instance. The constructor copies the sample
 * farm.xml to its own temporary file, points SHAREPOINT_FARM at that copy, starts a timer that
 * records and closes message boxes, and shows the window. Tests set control texts, raise button
 * clicks, and then read the lists back with XDocument, so they check only what the window saved.
 * Parallel runs are switched off because the environment variable and Application.OpenForms are
 * shared by the whole process.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MongoMigrationTool.Tests
{
	/// <summary>
	/// Drives the real MigrationTool window, as a user does, against a scratch copy of the sample
	/// farm, and reads the results back from the controls and the farm file.
	/// </summary>
	public class MigrationToolTests : IDisposable
	{
		/// <summary>
		/// This is the URL that txtURL must show when Main opens the window. Tests that change
		/// txtURL set it back to this value before loading lists.
		/// </summary>
		const string Site = "http://localhost/sites/demo/projects";
		/// <summary>
		/// The file name includes a new Guid, so each test instance gets its own copy and File.Copy
		/// never finds the target already there.
		/// </summary>
		readonly string farmPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
		readonly MigrationTool form = new MigrationTool();
		/// <summary>
		/// The text of every message box that the window showed; the timer closes each one.
		/// </summary>
		readonly List<string> messages = new List<string>();
		/// <summary>
		/// This is a Windows Forms timer, so it ticks on the UI thread. Its ticks still fire while
		/// a message box runs its modal loop, which lets a box be closed without blocking the test.
		/// </summary>
		readonly Timer closer = new Timer { Interval = 50 };

		public MigrationToolTests()
		{
			File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "farm.xml"), farmPath);
			// The stub's SPFarm reads this variable each time it is created, which happens on
			// every SPSite. Setting it before the window loads anything sends every read and save
			// to the copy.
			Environment.SetEnvironmentVariable("SHAREPOINT_FARM", farmPath);
			closer.Tick += delegate
			{
				// The matching forms are copied into a list before any is closed, because closing
				// a form changes Application.OpenForms while it is being enumerated. The type name
				// and the private msgbox_text field tie the tests to the WinForms implementation
				// that has them.
				foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
				{
					messages.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
					box.Close();
				}
			};
			// The timer is started before Show, so a box raised while the window loads is also
			// recorded. The test without defaultSite expects exactly one such box.
			closer.Start();
			form.Show();
		}

		/// <summary>
		/// xUnit calls this after each test. The file is deleted last, once the timer and window
		/// that use it are gone.
		/// </summary>
		public void Dispose()
		{
			closer.Dispose();
			form.Dispose();
			File.Delete(farmPath);
		}

		T Find<T>(string name, Form window = null) where T : Control
		{
			// The search includes nested controls. Single throws when a name matches no control or
			// several, so a renamed control fails the test here.
			return (T)(window ?? form).Controls.Find(name, true).Single();
		}

		void Click(string button)
		{
			// This calls the protected OnClick through reflection, which raises the button's Click
			// handlers as a user's click would.
			typeof(Button).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Find<Button>(button), new object[] { EventArgs.Empty });
		}

		/// <summary>
		/// Only the combo box Text is set, so this works even before the drop-downs are filled. The
		/// destination is always "Projects Archive".
		/// </summary>
		void LoadSource(string source = "Projects")
		{
			Find<ComboBox>("ddlListasI").Text = source;
			Find<ComboBox>("ddlListasF").Text = "Projects Archive";
			Click("cmdCargarCampos");
		}

		List<string> Texts(System.Collections.IEnumerable items)
		{
			return items.Cast<object>().Select(i => i.ToString()).ToList();
		}

		XElement List(string title)
		{
			// The file is read again on each call, so assertions see what the window last saved.
			// Single throws if no list, or more than one, has that title.
			return XDocument.Load(farmPath).Descendants("List").Single(l => (string)l.Attribute("Title") == title);
		}

		/// <summary>
		/// The window reads the farm anew on each load, so an edit made before a click is seen by
		/// that click.
		/// </summary>
		void EditFarm(Action<XDocument> edit)
		{
			XDocument farm = XDocument.Load(farmPath);
			edit(farm);
			farm.Save(farmPath);
		}

		static IEnumerable<string> Settings(XElement element)
		{
			// Attributes are compared as sorted "name=value" strings, which ignores their order.
			// Id is left out so that fields with different Ids but equal settings still compare
			// equal.
			return element.Attributes().Where(a => a.Name != "Id").Select(a => a.ToString()).OrderBy(a => a);
		}

		static XElement Field(XElement list, string title)
		{
			// This returns null when no field has the title, which the Attachments check relies
			// on. It throws if two fields share a title.
			return list.Elements("Field").SingleOrDefault(f => (string)f.Attribute("Title") == title);
		}

		[Fact]
		public void StartOpensTheWindowWithTheDefaultSite()
		{
			string title = null, url = null;
			// Main blocks inside Application.Run. This timer fires in that message loop after 200
			// ms, reads the new window, and closes it, which lets Run and the Invoke below return.
			Timer probe = new Timer { Interval = 200 };
			probe.Tick += delegate
			{
				// The fixture's own window is also open, so it is skipped.
				Form window = Application.OpenForms.OfType<MigrationTool>().First(f => f != form);
				probe.Stop();
				title = window.Text;
				url = Find<TextBox>("txtURL", window).Text;
				window.Close();
			};
			probe.Start();
			// Program and Main are not public, so they are reached by name through reflection.
			typeof(MigrationTool).Assembly.GetType("MongoMigrationTool.Program").GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
			Assert.Equal("Mongo Migration Tool 1.0", title);
			Assert.Equal(Site, url);
		}

		/// <summary>
		/// Opens the window in an application domain whose config file lacks defaultSite.
		/// </summary>
		[Fact]
		public void WithoutDefaultSiteTheLoadReportsAnErrorAndKeepsTheDesignerUrl()
		{
			string config = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".config");
			File.WriteAllText(config, "<configuration />");
			// The new domain shares this base directory, so the assemblies and the sample farm.xml
			// resolve as before. Its configuration file is the empty one written above.
			AppDomain domain = AppDomain.CreateDomain("without defaultSite", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = config });
			try
			{
				WindowProbe probe = (WindowProbe)domain.CreateInstanceAndUnwrap(typeof(WindowProbe).Assembly.FullName, typeof(WindowProbe).FullName);
				Assert.Equal("http://|1", probe.Open());
			}
			finally
			{
				// This runs in finally, so the domain is unloaded and the config file deleted even
				// when the assertion fails.
				AppDomain.Unload(domain);
				File.Delete(config);
			}
		}

		/// <summary>
		/// Opens a window in the domain it lives in, and tells its URL and how many boxes it showed.
		/// </summary>
		public class WindowProbe : MarshalByRefObject
		{
			/// <summary>
			/// The probe derives from MarshalByRefObject, so this method runs inside the other
			/// domain and only the resulting string crosses back. The using block disposes the
			/// fixture there.
			/// </summary>
			public string Open()
			{
				using (MigrationToolTests window = new MigrationToolTests())
				{
					return window.Find<TextBox>("txtURL").Text + "|" + window.messages.Count;
				}
			}
		}

		[Fact]
		public void LoadListsFillsBothDropDowns()
		{
			Click("cmdCargarListas");
			// The second click must refill the drop-downs rather than add to them. Otherwise each
			// would hold four entries.
			Click("cmdCargarListas");
			Assert.Equal(new[] { "Projects", "Projects Archive" }, Texts(Find<ComboBox>("ddlListasI").Items));
			Assert.Equal(new[] { "Projects", "Projects Archive" }, Texts(Find<ComboBox>("ddlListasF").Items));
			Assert.Empty(messages);
		}

		[Fact]
		public void UnknownUrlOrListReportsAnErrorAndLoadsNothing()
		{
			Find<TextBox>("txtURL").Text = "http://nowhere/sites/demo/projects/";
			Click("cmdCargarListas");
			Assert.Empty(Find<ComboBox>("ddlListasI").Items);
			// The unknown URL gives exactly one box, and that box names the URL. The drop-down
			// stays empty.
			Assert.Contains("http://nowhere/sites/demo/projects", messages.Single());

			Find<TextBox>("txtURL").Text = Site;
			LoadSource("Missing list");
			Assert.Empty(Find<CheckedListBox>("clbColumns").Items);
			// A missing source list adds the second box and loads no columns.
			Assert.Equal(2, messages.Count);
		}

		[Fact]
		public void LoadSourceColumnsChecksOwnColumnsAndEveryView()
		{
			LoadSource();
			CheckedListBox columns = Find<CheckedListBox>("clbColumns");
			IEnumerable<XElement> fields = List("Projects").Elements("Field");
			// Each column entry reads "Title|Id|InternalName", in the order of the list's Field
			// elements.
			Assert.Equal(fields.Select(f => f.Attribute("Title").Value + "|" + f.Attribute("Id").Value + "|" + f.Attribute("InternalName").Value), Texts(columns.Items));
			// The expected checked columns are the fields with no FromBaseType attribute. This
			// depends on loading not saving the farm, because the stub writes that attribute on
			// every field whenever it saves.
			Assert.Equal(fields.Where(f => f.Attribute("FromBaseType") == null).Select(f => f.Attribute("Title").Value), Texts(columns.CheckedItems).Select(c => c.Split('|')[0]));
			Assert.Equal(new[] { "All Items", "Active Projects" }, Texts(Find<CheckedListBox>("clbVistas").CheckedItems));
		}

		[Fact]
		public void LoadDestinationColumnsAndViewsReplacesTheBoxes()
		{
			// The "stale" entries show that loading clears the boxes rather than appending to
			// them.
			Find<ListBox>("lbColumnasDestino").Items.Add("stale");
			Find<ListBox>("lbVistasEnDestino").Items.Add("stale");
			Find<ComboBox>("ddlListasF").Text = "Projects Archive";
			Click("cmdCargarCamposDestino");
			Assert.Equal(new[] { "ID", "Title", "Attachments", "Priority" }, Texts(Find<ListBox>("lbColumnasDestino").Items));
			Assert.Equal(new[] { "All Items" }, Texts(Find<ListBox>("lbVistasEnDestino").Items));
		}

		[Fact]
		public void CheckRequiredChecksOnlyRequiredColumns()
		{
			LoadSource();
			Click("cmdMarcarRequeridas");
			CheckedListBox columns = Find<CheckedListBox>("clbColumns");
			Assert.Equal(14, columns.Items.Count);
			// Out of 14 columns, only these four are checked.
			Assert.Equal(new[] { "Title", "Project Code", "Manager", "Priority" }, Texts(columns.CheckedItems).Select(c => c.Split('|')[0]));
		}

		[Fact]
		public void CheckAllAndCleanSelectionSetEveryColumn()
		{
			LoadSource();
			CheckedListBox columns = Find<CheckedListBox>("clbColumns");
			Click("cmdSeleccionarTodas");
			Assert.Equal(columns.Items.Count, columns.CheckedItems.Count);
			Click("cmdLimpiarSeleccion");
			Assert.Empty(columns.CheckedItems);
		}

		[Fact]
		public void UncheckAllViewsUnchecksEveryView()
		{
			LoadSource();
			Click("cmdLimpiarSeleccionVistas");
			Assert.Equal(2, Find<CheckedListBox>("clbVistas").Items.Count);
			Assert.Empty(Find<CheckedListBox>("clbVistas").CheckedItems);
		}

		/// <summary>
		/// Runs a replicate button with every column checked, after taking the skipped Attachments
		/// type off the destination, and checks that each copied type arrived with the source's
		/// settings and, for Tags, exactly the source's choices.
		/// </summary>
		XElement ReplicateColumns(string button)
		{
			// The Attachments field is removed from the destination, the last list, before
			// loading. The later null check then shows that replicating does not create that type.
			EditFarm(farm => Field(farm.Descendants("List").Last(), "Attachments").Remove());
			LoadSource();
			Click("cmdSeleccionarTodas");
			Click(button);
			XElement source = List("Projects"), destination = List("Projects Archive");
			// The first three source fields are skipped. Priority is skipped too, because it
			// already exists in the destination and each caller checks it differently.
			foreach (XElement field in source.Elements("Field").Skip(3).Where(f => f.Attribute("Title").Value != "Priority"))
			{
				Assert.Equal(Settings(field), Settings(Field(destination, field.Attribute("Title").Value)));
			}
			Assert.Null(Field(destination, "Attachments"));
			// Tags must end with exactly the source's three choices, with none repeated.
			Assert.Equal(new[] { "Web", "Mobile", "Data" }, Field(destination, "Tags").Element("Choices").Elements().Select(c => c.Value));
			Assert.Equal("Process Completed", messages.Single());
			return Field(destination, "Priority");
		}

		[Fact]
		public void ReplicateColumnsAddsColumnsAndOverwritesExistingSettings()
		{
			XElement priority = ReplicateColumns("cmdReplicarColumnas");
			// Overwriting makes Priority's settings equal to the source's, and its choices become
			// the source's full set.
			Assert.Equal(Settings(Field(List("Projects"), "Priority")), Settings(priority));
			Assert.Equal(new[] { "High", "Normal", "Low" }, priority.Element("Choices").Elements().Select(c => c.Value));
		}

		[Fact]
		public void ReplicateNotExistingColumnsLeavesExistingColumnsAlone()
		{
			XElement priority = ReplicateColumns("cmdReplicarColumnasNoExistentes");
			// Priority keeps the destination's own default, Required flag and two choices.
			Assert.Equal("Low", (string)priority.Attribute("DefaultValue"));
			Assert.Equal("False", (string)priority.Attribute("Required"));
			Assert.Equal(new[] { "High", "Low" }, priority.Element("Choices").Elements().Select(c => c.Value));
		}

		[Fact]
		public void ReplicateDataCopiesTheInclusiveRangeInIdOrderWithAttachments()
		{
			EditFarm(farm =>
			{
				XElement source = farm.Descendants("List").First();
				// The list's folder name now differs from its title, so attachments can be found
				// only through RootFolder.Name. The items are also written in reverse, so the file
				// order runs from the highest ID down.
				source.SetAttributeValue("Folder", "ProjectList");
				List<XElement> items = source.Elements("Item").ToList();
				items.ForEach(i => i.Remove());
				items.Reverse();
				source.Add(items);
			});
			LoadSource();
			Click("cmdSeleccionarTodas");
			// Columns are replicated first so that the destination has the fields that the copied
			// values refer to.
			Click("cmdReplicarColumnas");
			Find<TextBox>("txtIDInicial").Text = "2";
			// The padded end ID still selects up to ID 3. The range 2..3 includes both ends.
			Find<TextBox>("txtIDFinal").Text = " 3 ";
			Click("cmdRreplicarDatosDeColumnasS");

			List<XElement> copied = List("Projects Archive").Elements("Item").ToList();
			// The destination starts empty, so the stub numbers the copies 1 and 2. They must
			// arrive in source ID order, 2 then 3, even though the file lists those items in
			// reverse.
			Assert.Equal(new[] { "1", "2" }, copied.Select(i => i.Attribute("ID").Value));
			foreach (string id in new[] { "2", "3" })
			{
				XElement original = List("Projects").Elements("Item").Single(i => i.Attribute("ID").Value == id);
				// Source ID 2 maps to copy index 0, and source ID 3 to index 1.
				XElement copy = copied[int.Parse(id) - 2];
				// The Value and Attachment elements must match one for one, including the field Id
				// in each Value.
				Assert.Equal(original.Elements().Select(e => e.ToString()).OrderBy(e => e), copy.Elements().Select(e => e.ToString()).OrderBy(e => e));
			}
			Assert.Equal(2, copied[0].Elements("Attachment").Count());
			// The bar's maximum equals the number of items copied, and the bar is reset to 0
			// afterwards.
			Assert.Equal(2, Find<ProgressBar>("pgbItems").Maximum);
			Assert.Equal(0, Find<ProgressBar>("pgbItems").Value);
			// One box comes from replicating the columns, and one from replicating the data.
			Assert.Equal(new[] { "Process Completed", "Process Completed" }, messages);
		}

		[Fact]
		public void ReplicateDataCreatesNothingWithoutColumnsOrWithANonNumericId()
		{
			LoadSource();
			Find<TextBox>("txtIDInicial").Text = "1";
			Find<TextBox>("txtIDFinal").Text = "4";
			Click("cmdLimpiarSeleccion");
			Click("cmdRreplicarDatosDeColumnasS");
			Assert.Empty(List("Projects Archive").Elements("Item"));
			// With no columns checked, nothing is created, yet the run still reports completion.
			Assert.Equal(new[] { "Process Completed" }, messages);

			Click("cmdSeleccionarTodas");
			Find<TextBox>("txtIDFinal").Text = "four";
			Click("cmdRreplicarDatosDeColumnasS");
			Assert.Empty(List("Projects Archive").Elements("Item"));
			Assert.Equal(3, messages.Count);
			// The non-numeric end ID adds two boxes and still creates no items. The second box of
			// this run is the completion message.
			Assert.Equal("Process Completed", messages[2]);
		}

		[Fact]
		public void CopyViewsCreatesMissingViewsWithTheFieldsTheDestinationHas()
		{
			LoadSource();
			Click("cmdCopiarVistasSeleccionadas");
			XElement source = List("Projects"), destination = List("Projects Archive");
			Assert.Equal(new[] { "All Items", "Active Projects" }, destination.Elements("View").Select(v => v.Attribute("Title").Value));
			// The destination's existing "All Items" view keeps its first place and its RowLimit
			// of 100.
			Assert.Equal("100", destination.Element("View").Attribute("RowLimit").Value);
			XElement copied = destination.Elements("View").Last();
			Assert.Equal(Settings(source.Elements("View").Last()), Settings(copied));
			// The copied view's fields shrink to those the destination has, here only Title.
			Assert.Equal(new[] { "Title" }, copied.Element("ViewFields").Elements().Select(f => f.Value));
			Assert.Equal("Process Completed", messages.Single());
		}
	}
}
