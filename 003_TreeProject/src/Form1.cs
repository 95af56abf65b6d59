/*
 * Shows exchange formats and their file types as a two-level tree and opens editor forms for them
 * inside this window. The constructor takes a connection, or one from the provider pool, builds
 * the format and file type collections and fills the tree. Each format node's Tag holds its
 * StructFormatsOfFile and each child node's Tag holds a StructTypeOfFile. The context menu
 * handlers take the selected Tag and open a child form through ShowChild, passing the shared
 * collections, the connection and the operation mode. When an editor closes, FillTree runs again,
 * and for file type editors typesF.Read runs first.
 */
using System;
using System.Windows.Forms;
using QUARATOR.Common;
using QUARATOR.Controls;
using QUARATOR.CYDALIX;

namespace TreeProject
{
	/// <summary>
	/// Main window of the file exchange settings: the tree of exchange formats with their file
	/// types, from which the format, file type, query and filter forms open as MDI children.
	/// </summary>
	public class Form1 : RForm
	{
		/// <summary>
		/// Set once in the constructor and passed unchanged to every child form that takes a mode.
		/// </summary>
		private bool operationMode;
		/// <summary>
		/// One connection shared by this window and all its child forms; Dispose releases it, so
		/// this window owns it.
		/// </summary>
		private CYDALIXConnection oracleCon1;
		/// <summary>
		/// Shared by reference with the child forms; FillTree reads whatever state it holds at that
		/// moment.
		/// </summary>
		private FormatDataExchange formatsF;
		private TypeOfFiles typesF;

		private System.ComponentModel.IContainer components = null;
		private TreeView TVFormats;
		private ContextMenuStrip contextMenuStrip1;

		/// <summary>
		/// In debug mode the forms work in operation mode, where system formats, numbers and
		/// messages may be changed.
		/// </summary>
		public Form1(bool isDebug)
			: this(isDebug, REnvironment.Current.SaveProviderPool.GetProvider() as CYDALIXConnection)
		{
		}

		/// <summary>
		/// InitializeComponent must run before FillTree, because FillTree uses TVFormats, and
		/// typesF.Read must run before it so that the child nodes can be built.
		/// </summary>
		public Form1(bool isDebug, CYDALIXConnection oracleCon)
		{
			operationMode = isDebug;
			oracleCon1 = oracleCon;
			InitializeComponent();
			formatsF = new FormatDataExchange(oracleCon1);
			typesF = new TypeOfFiles();
			typesF.Read(oracleCon1);
			FillTree();
		}

		public bool OperationMode
		{
			get { return operationMode; }
		}

		public FormatDataExchange FormatsF
		{
			get { return formatsF; }
		}

		public TypeOfFiles TypesF
		{
			get { return typesF; }
		}

		public TreeView Tree
		{
			get { return TVFormats; }
		}

		/// <summary>
		/// A file type editor that closes may have changed, added or deleted file types, so the
		/// list is read again and the tree rebuilt.
		/// </summary>
		public void forConcreteFiles(object sender, FormClosingEventArgs e)
		{
			// Hooked to FormClosing of the file add and edit forms; the arguments are ignored and
			// Cancel is never set, so the child form still closes.
			typesF.Read(oracleCon1);
			FillTree();
		}

		/// <summary>
		/// One node a format ("number - name"), under it one node a file type of that format.
		/// </summary>
		public void FillTree()
		{
			// BeginUpdate and EndUpdate stop redrawing while the tree is rebuilt; Clear also drops
			// the current selection.
			TVFormats.BeginUpdate();
			TVFormats.Nodes.Clear();
			for (int i = 0; i < formatsF.Count; i++)
			{
				StructFormatsOfFile format = formatsF.GetByIndex(i);
				// For example, a format with Index 5 and Name "ABC" gets the label "5 - ABC"; Tag
				// keeps the object so SelectedFormat can read it back.
				TreeNode node = TVFormats.Nodes.Add(format.Index.ToString() + " - " + format.Name);
				node.Tag = format;
				// Every type is checked against every format, so F formats and T types take F×T
				// comparisons; a type whose Index matches no format never appears in the tree.
				for (int j = 0; j < typesF.Count; j++)
				{
					StructTypeOfFile type = typesF.GetByIndex(j);
					if (type.Index == format.Index)
						node.Nodes.Add(new TreeNode(type.Name + " (" + type.NameInFormat + ")") { Tag = type });
				}
			}
			TVFormats.EndUpdate();
		}

		private StructFormatsOfFile SelectedFormat
		{
			get
			{
				// Returns null when nothing is selected. On a file type node it climbs to the
				// parent, so the format actions work from either level.
				TreeNode node = TVFormats.SelectedNode;
				if (node == null)
					return null;
				if (node.Parent != null)
					node = node.Parent;
				return node.Tag as StructFormatsOfFile;
			}
		}

		private StructTypeOfFile SelectedType
		{
			// On a format node the Tag is not a StructTypeOfFile, so this gives null and every
			// file type action returns without doing anything.
			get { return TVFormats.SelectedNode == null ? null : TVFormats.SelectedNode.Tag as StructTypeOfFile; }
		}

		private void ShowChild(RForm form)
		{
			// MdiParent is set before ShowForm so the child opens inside this window.
			form.MdiParent = this;
			form.ShowForm();
		}

		/// <summary>
		/// Rebuilds from the collections as they are, without reading file types again.
		/// </summary>
		private void RenewTree(object sender, FormClosedEventArgs e)
		{
			FillTree();
		}

		private void AddFormat_Click(object sender, EventArgs e)
		{
			FormatForm form = new FormatForm(formatsF, oracleCon1, operationMode);
			form.FormClosed += new FormClosedEventHandler(RenewTree);
			ShowChild(form);
		}

		private void EditFormat_Click(object sender, EventArgs e)
		{
			StructFormatsOfFile format = SelectedFormat;
			if (format == null)
				return;
			FormatEditForm form = new FormatEditForm(formatsF, oracleCon1, operationMode);
			// Both EFormInit overloads are called: first with the name and type, then with the
			// number.
			form.EFormInit(format.Name, format.Type);
			form.EFormInit(format.Index);
			form.FormClosed += new FormClosedEventHandler(RenewTree);
			ShowChild(form);
		}

		private void DeleteFormat_Click(object sender, EventArgs e)
		{
			StructFormatsOfFile format = SelectedFormat;
			if (format == null)
				return;
			// Only a Yes answer goes on; any other answer leaves the data unchanged.
			if (MessageBox.Show("Удалить формат " + format.Name + "?", Text, MessageBoxButtons.YesNo) != DialogResult.Yes)
				return;
			formatsF.Delete(format.Index, oracleCon1);
			// FillTree rebuilds from formatsF and the current typesF; the file types are not read
			// again here.
			FillTree();
		}

		private void AddFile_Click(object sender, EventArgs e)
		{
			StructFormatsOfFile format = SelectedFormat;
			if (format == null)
				return;
			FileAddForm form = new FileAddForm(typesF, formatsF, oracleCon1, operationMode);
			// The selected format's number is passed so the new file type belongs to that format.
			form.Init(format.Index);
			form.FormClosing += new FormClosingEventHandler(forConcreteFiles);
			ShowChild(form);
		}

		private void EditFile_Click(object sender, EventArgs e)
		{
			StructTypeOfFile type = SelectedType;
			if (type == null)
				return;
			FileEditForm form = new FileEditForm(typesF, formatsF, oracleCon1, operationMode);
			form.Name = "FileEditForm";
			// Index and NameInFormat together select the file type, the same pair that Delete and
			// Read take.
			form.InitForm(type.Index, type.NameInFormat);
			form.FormClosing += new FormClosingEventHandler(forConcreteFiles);
			ShowChild(form);
		}

		private void DeleteFile_Click(object sender, EventArgs e)
		{
			StructTypeOfFile type = SelectedType;
			if (type == null)
				return;
			if (MessageBox.Show("Удалить тип файла " + type.Name + "?", Text, MessageBoxButtons.YesNo) != DialogResult.Yes)
				return;
			typesF.Delete(type.Index, type.NameInFormat, oracleCon1);
			FillTree();
		}

		/// <summary>
		/// Opens the query of the file type: the first number of its list before '^', or a new
		/// query for the type when the list is empty.
		/// </summary>
		private void FileQuery_Click(object sender, EventArgs e)
		{
			StructTypeOfFile type = SelectedType;
			if (type == null)
				return;
			// Worked example: Query "12,15^x" gives "12,15" before '^', then "12" before ',' and
			// Init(12). A null Query, or one that starts with '^', gives "" and opens NQAddFile.
			// int.Parse throws if the first piece is not a number, such as "a,1".
			string numbers = type.Query == null ? "" : type.Query.Split('^')[0];
			if (numbers != "")
			{
				NQEditFile form = new NQEditFile(formatsF, typesF, oracleCon1, operationMode);
				form.OwnerOfThis = this;
				form.TofFile = type;
				form.Init(int.Parse(numbers.Split(',')[0]));
				ShowChild(form);
			}
			else
			{
				NQAddFile form = new NQAddFile(oracleCon1, typesF, formatsF, operationMode);
				form.OwnerOfThis = this;
				form.TofFile = type;
				form.Init();
				ShowChild(form);
			}
		}

		/// <summary>
		/// A new message type of the selected file type: its algorithm and name in the format are
		/// filled in, and the fields follow the file type's way of forming them.
		/// </summary>
		private void AddMessageType_Click(object sender, EventArgs e)
		{
			StructTypeOfFile type = SelectedType;
			if (type == null)
				return;
			// When the file type's way of forming fields is null, 0 is passed to the form.
			StructAddTypeOfFile addType = typesF.Read(type.Index, type.NameInFormat, oracleCon1);
			MessageType messageTypes = new MessageType();
			// Message types are read by the type's form algorithm, which also becomes the new
			// message's Aform, while NameInFormat becomes its Ftype.
			messageTypes.Read(type.TypeForm, oracleCon1);
			StructMessageOfFile message = new StructMessageOfFile();
			message.Aform = type.TypeForm;
			message.Ftype = type.NameInFormat;
			MessageTypeAddForm form = new MessageTypeAddForm(oracleCon1, operationMode, messageTypes);
			form.Init(message, addType.WayFormFieldsS.IsNull ? 0 : addType.WayFormFields);
			ShowChild(form);
		}

		private void AddMessage_Click(object sender, EventArgs e)
		{
			StructTypeOfFile type = SelectedType;
			if (type == null)
				return;
			MessageFile messages = new MessageFile();
			messages.Read(type.TypeForm, oracleCon1);
			StructContMessage message = new StructContMessage();
			message.Aform = type.TypeForm;
			message.Ftype = type.NameInFormat;
			MessageAddForm form = new MessageAddForm(oracleCon1, operationMode, messages);
			form.Init(message);
			ShowChild(form);
		}

		private void AddIncMessage_Click(object sender, EventArgs e)
		{
			StructTypeOfFile type = SelectedType;
			if (type == null)
				return;
			// The add form gets two lists, both read by the same form algorithm: incoming message
			// types and messages.
			IncTypeMessage incMessages = new IncTypeMessage();
			incMessages.Read(type.TypeForm, oracleCon1);
			MessageFile messages = new MessageFile();
			messages.Read(type.TypeForm, oracleCon1);
			StructIncMOfFile message = new StructIncMOfFile();
			message.Aform = type.TypeForm;
			message.Ftype = type.NameInFormat;
			IncMesAddForm form = new IncMesAddForm(oracleCon1, operationMode, incMessages, messages);
			form.Init(message);
			ShowChild(form);
		}

		private void Filter_Click(object sender, EventArgs e)
		{
			// The filter form gets the shared collections and connection but no operation mode.
			ShowChild(new FiltrForm(formatsF, typesF, oracleCon1));
		}

		protected override void Dispose(bool disposing)
		{
			// Only when disposing: components holds the context menu. Nulling oracleCon1 makes a
			// second Dispose skip the connection.
			if (disposing)
			{
				if (components != null)
					components.Dispose();
				if (oracleCon1 != null)
					oracleCon1.Dispose();
				oracleCon1 = null;
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			TVFormats = new TreeView();
			contextMenuStrip1 = new ContextMenuStrip(components);
			SuspendLayout();
			//
			// contextMenuStrip1
			//
			contextMenuStrip1.Items.Add("Добавить формат", null, new EventHandler(AddFormat_Click));
			contextMenuStrip1.Items.Add("Редактировать формат", null, new EventHandler(EditFormat_Click));
			contextMenuStrip1.Items.Add("Удалить формат", null, new EventHandler(DeleteFormat_Click));
			contextMenuStrip1.Items.Add(new ToolStripSeparator());
			contextMenuStrip1.Items.Add("Добавить тип файла", null, new EventHandler(AddFile_Click));
			contextMenuStrip1.Items.Add("Редактировать тип файла", null, new EventHandler(EditFile_Click));
			contextMenuStrip1.Items.Add("Удалить тип файла", null, new EventHandler(DeleteFile_Click));
			contextMenuStrip1.Items.Add("Запрос на выборку файла", null, new EventHandler(FileQuery_Click));
			contextMenuStrip1.Items.Add("Добавить тип сообщения", null, new EventHandler(AddMessageType_Click));
			contextMenuStrip1.Items.Add("Добавить сообщение", null, new EventHandler(AddMessage_Click));
			contextMenuStrip1.Items.Add("Добавить входящее сообщение", null, new EventHandler(AddIncMessage_Click));
			contextMenuStrip1.Items.Add(new ToolStripSeparator());
			contextMenuStrip1.Items.Add("Фильтр", null, new EventHandler(Filter_Click));
			//
			// TVFormats
			//
			TVFormats.ContextMenuStrip = contextMenuStrip1;
			TVFormats.Dock = DockStyle.Left;
			TVFormats.HideSelection = false;
			TVFormats.Name = "TVFormats";
			TVFormats.Size = new System.Drawing.Size(300, 600);
			TVFormats.NodeMouseDoubleClick += delegate(object sender, TreeNodeMouseClickEventArgs e)
			{
				TVFormats.SelectedNode = e.Node;
				if (e.Node.Tag is StructTypeOfFile)
					EditFile_Click(sender, e);
			};
			//
			// Form1
			//
			ClientSize = new System.Drawing.Size(1000, 600);
			Controls.Add(TVFormats);
			IsMdiContainer = true;
			Name = "Form1";
			Text = "Форматы и типы файлов";
			ResumeLayout(false);
		}
	}
}
