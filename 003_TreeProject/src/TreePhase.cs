/*
 * Provides a phase that opens the main window, two small value holders, and two dialogs that edit
 * or add numbered file-selection queries. Both dialogs scan every file type's Query string, where
 * the text before the first '^' is a comma-separated list of query numbers. Each type whose list
 * contains the dialog's number has its position stored in masIndex, and the filled part of
 * masIndex ends at the first -1. The list box shows those types in masIndex order. Double-clicking
 * an entry activates a matching open FileEditForm or opens a new one, and closing that form
 * rebuilds the list from masIndex. Database work goes through AlgFormationFiles, using the
 * connection given to each dialog's constructor.
 */
using System;
using QUARATOR.OperationEngine;
using QUARATOR.Core.OperationEngine;
using System.Windows.Forms;
using System.Drawing;
using QUARATOR.CYDALIX;
namespace TreeProject
{
	public class TreeProjectPhase : TypicalPhaseRealization
	{
		/// <summary>
		/// Builds Form1 with the current environment's debug flag and hands it to SetPhaseWindow.
		/// It then calls CreateControl on VisualComponent before returning it as the phase window.
		/// </summary>
		public System.Windows.Forms.Form OpenWindow(IScriptState SS)
		{
			SetPhaseWindow(new Form1(QUARATOR.Common.REnvironment.Current.IsDebug));
			((Form)VisualComponent).CreateControl();
			return (Form)VisualComponent;
		}
	}
	
	/// <summary>
	/// Holds three mutable values set together by the constructor; nothing here checks or links
	/// them.
	/// </summary>
	public class GridInfo 
	{
		private int gNumberFormat;
		private string gNameInFormat;
		private string gEntity;
		
		public GridInfo (int gnumberF, string gnameInF, string gentity)
		{
			gEntity=gentity;
			gNameInFormat=gnameInF;
			gNumberFormat=gnumberF;
		}
		
		public int GNumberFormat 
		{
			get {return gNumberFormat;}
			set {gNumberFormat=value;}
		}
		
		public string GNameInFormat 
		{
			get {return gNameInFormat;}
			set {gNameInFormat=value;}
		}
		
		public string GEntity 
		{
			get {return gEntity;}
			set {gEntity=value;}
		}	
	}
	
	/// <summary>
	/// A new instance reports IsNull false with value 0, so callers must set IsNull to true to mark
	/// it empty. Assigning value always clears the null mark, while setting IsNull leaves the
	/// stored number as it was.
	/// </summary>
	public class RNullableInt
	{
		private int val;
		private bool isnull;
		
		public int value
		{
			get
			{
				return val;
			}
			set
			{
				val=value;
				isnull=false;
			}
		}
		public bool IsNull 
		{
			get 
			{
				return isnull;
			} 
			set
			{
				isnull=value;
			}
		}

	}
	
	public class NQEditFile : QUARATOR.Controls.RForm
	{
	   protected bool operationMode;
	   private StructTypeOfFile tofFile;
	   private ConcreteFiles cfiles;
       protected CYDALIXConnection oracleCon1;
       /// <summary>
       /// Positions in typesfile of the file types that list this query's number, filled from slot
       /// 0 with -1 in every unused slot; list box rows map one-to-one onto these slots.
       /// </summary>
       private int[] masIndex;
       private TypeOfFiles typesfile;
       private FormatDataExchange formatDE;
       private Form1 ownerOfThis;
			
		public bool OperationMode
		{
			get{return operationMode;}
			set{operationMode=value;}
		}
		
		public StructTypeOfFile TofFile
		{
			get{return tofFile;}
			set{tofFile=value;}
		}
		
		public ConcreteFiles Cfiles
		{
			get{return cfiles;}
			set{cfiles=value;}
		}
		
		public Form1 OwnerOfThis
		{
			get{return ownerOfThis;}
			set{ownerOfThis=value;}
		}
			   
		/// <summary>
		/// Init must be called before the form is shown, because cfiles and masIndex stay null
		/// until then and the button and list handlers read them.
		/// </summary>
		public NQEditFile(FormatDataExchange format, TypeOfFiles typesF, CYDALIXConnection oracleCon, bool opMode)
		{
			oracleCon1=oracleCon;
			InitializeComponent();
			operationMode=opMode;
			typesfile=typesF;
			formatDE=format;
		}
		
		public void Init(int mainNumber)
		{
			AlgFormationFiles aff1;	
			
			aff1=new AlgFormationFiles();
			
			cfiles=new ConcreteFiles();
			// The empty ConcreteFiles created above is replaced at once by the object GetQuery
			// returns for mainNumber.
			cfiles=aff1.GetQuery(mainNumber, oracleCon1);
			
			TBNumber.Text=mainNumber.ToString();
			TBQuery.Text=cfiles.Query;
			
			masIndex=new int[200];
			
			for (int i=0; i<masIndex.Length; i++) masIndex[i]=-1;
			
			int j=0;
			
			LBPlaces.Items.Clear();
			
			for (int i=0; i<masIndex.Length; i++)
			{
				masIndex[i]=-1;
			}
			
			for (int i=0; i<typesfile.Count; i++)
			{
				StructTypeOfFile fileType=typesfile.GetByIndex(i);
				string typeQuery=fileType.Query;
				string queryNumbers;
				// Example: a Query of "12,45^x" gives "12,45" and then the entries "12" and "45";
				// if cfiles.Code is 45, this type's position i goes into masIndex. An empty entry,
				// as in "12,,45", makes int.Parse throw.
				queryNumbers=typeQuery.Split('^')[0];
				// An empty prefix, from an empty Query or one starting with '^', means the type
				// lists no query numbers and is skipped.
				if (queryNumbers!="")
				{
					string[] numbers;
					
					numbers=queryNumbers.Split(',');
					
					for (int h=0; h<numbers.Length; h++)
					{
						if (int.Parse(numbers[h].ToString())==cfiles.Code)
						{
							masIndex[j++]=i;
							// Leaving after the first hit records each type once, even when its
							// list repeats the number.
							break;
						}
					}
				}
			}
			
			// Stops at the first -1, so exactly the j positions recorded above are shown, in
			// typesfile order.
			for (int i=0; !(masIndex[i]==-1); i++)
			{
				StructTypeOfFile structz=typesfile.GetByIndex(masIndex[i]);
				LBPlaces.Items.Add("Тип файла - "+structz.Name+"---eftp="+structz.Index.ToString()+"---fltp="+structz.NameInFormat.ToString()+"---toft="+structz.TypeForm.ToString());
			}
		}
		
		void button1_Click(object sender, EventArgs e)
		{
			// Saving requires a code of at least 500 unless operationMode is set. Otherwise the
			// click does nothing and the dialog stays open. A code of exactly 500 passes here,
			// while the add dialog requires more than 500.
			if (cfiles.Code>=500||operationMode)
			{
		       AlgFormationFiles aff1=new AlgFormationFiles();
						
				aff1.EditQuery(cfiles.Code, TBQuery.Text, oracleCon1);
				this.Close();
			} 
		}
		
		void button2_Click(object sender, EventArgs e)
		{
			this.Close();
		}
		
		void LBPlaces_DoubleClick(object sender, System.EventArgs e)
		{
			if (LBPlaces.SelectedIndex<0) return;
			
			// The selected row index equals the masIndex slot, because both lists are filled in
			// the same order.
			StructTypeOfFile selectedType=typesfile.GetByIndex(masIndex[LBPlaces.SelectedIndex]);
			
			int y = 0;
			while (y < Application.OpenForms.Count)
			{
				// f is false only for a form named "FileEditForm" whose PFiles1 has the same Index
				// and the same NameInFormat as the selected type; every other form gives true. The
				// cast relies on forms with that name being FileEditForm instances.
				bool f=(Application.OpenForms[y].Name == "FileEditForm" && selectedType.Index.Equals(((FileEditForm)Application.OpenForms[y]).PFiles1.Index)) ? !selectedType.NameInFormat.Equals (((FileEditForm)Application.OpenForms[y]).PFiles1.NameInFormat) : true;
				
				if (!f)
				{
					Application.OpenForms[y].Activate();
					break;
				}
				y++;
			}
			
			// y reaches the count only when the loop ran to the end without a break, that is, when
			// no matching editor is open.
			if (y == Application.OpenForms.Count)
			{
				FileEditForm formC=new FileEditForm( typesfile, formatDE, oracleCon1, operationMode);
				formC.Name="FileEditForm";
				formC.MdiParent=MdiParent;
				
				formC.InitForm(selectedType.Index,selectedType.NameInFormat);
				
				// Handlers run in subscription order on closing, so the owner's forConcreteFiles
				// runs before this list is rebuilt; ownerOfThis must be set before a double-click
				// or this line throws.
				formC.FormClosing+=new FormClosingEventHandler(ownerOfThis.forConcreteFiles);
				formC.FormClosing+=new FormClosingEventHandler(RenewList);
				
				formC.ShowForm();
			}
		}
		
		/// <summary>
		/// Rebuilds the rows from the existing masIndex without rescanning Query strings. Changed
		/// names or formats show up, but which types use the query is not recomputed.
		/// </summary>
		void RenewList(object sender, EventArgs e)
		{
			LBPlaces.Items.Clear();
			for (int i=0; !(masIndex[i]==-1); i++)
			{
				StructTypeOfFile structz=typesfile.GetByIndex(masIndex[i]);
				LBPlaces.Items.Add("Тип файла - "+structz.Name+"---eftp="+structz.Index.ToString()+"---fltp="+structz.NameInFormat.ToString()+"---toft="+structz.TypeForm.ToString());
			}
		}
		
		private System.Windows.Forms.TextBox TBQuery;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox TBNumber;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Button button2;
		private System.Windows.Forms.ListBox LBPlaces;
		private System.Windows.Forms.Label label3;
  		private System.ComponentModel.IContainer components = null;
		
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		
		private void InitializeComponent()
		{
			TBQuery = new System.Windows.Forms.TextBox();
			label1 = new System.Windows.Forms.Label();
			TBNumber = new System.Windows.Forms.TextBox();
			label2 = new System.Windows.Forms.Label();
			button1 = new System.Windows.Forms.Button();
			button2 = new System.Windows.Forms.Button();
			LBPlaces = new System.Windows.Forms.ListBox();
			label3 = new System.Windows.Forms.Label();
			SuspendLayout();
			//
			// TBQuery
			//
			TBQuery.Location = new System.Drawing.Point(12, 51);
			TBQuery.Multiline = true;
			TBQuery.Name = "TBQuery";
			TBQuery.Size = new System.Drawing.Size(680, 231);
			TBQuery.TabIndex = 0;
			//
			// label1
			//
			label1.AutoSize = true;
			label1.Location = new System.Drawing.Point(12, 35);
			label1.Name = "label1";
			label1.Size = new System.Drawing.Size(178, 13);
			label1.TabIndex = 1;
			label1.Text = "Текст запроса на выборку файла";
			//
			// TBNumber
			//
			TBNumber.Location = new System.Drawing.Point(200, 12);
			TBNumber.Name = "TBNumber";
			TBNumber.Size = new System.Drawing.Size(100, 20);
			TBNumber.TabIndex = 2;
			//
			// label2
			//
			label2.AutoSize = true;
			label2.Location = new System.Drawing.Point(12, 15);
			label2.Name = "label2";
			label2.Size = new System.Drawing.Size(182, 13);
			label2.TabIndex = 3;
			label2.Text = "Номер запроса на выборку файла";
			//
			// button1
			//
			button1.Location = new System.Drawing.Point(222, 415);
			button1.Name = "button1";
			button1.Size = new System.Drawing.Size(103, 23);
			button1.TabIndex = 4;
			button1.Text = "ОК";
			button1.UseVisualStyleBackColor = true;
			button1.Click += new System.EventHandler(button1_Click);
			//
			// button2
			//
			button2.Location = new System.Drawing.Point(400, 415);
			button2.Name = "button2";
			button2.Size = new System.Drawing.Size(103, 23);
			button2.TabIndex = 5;
			button2.Text = "Отмена";
			button2.UseVisualStyleBackColor = true;
			button2.Click += new System.EventHandler(button2_Click);
			//
			// LBPlaces
			//
			LBPlaces.FormattingEnabled = true;
			LBPlaces.HorizontalScrollbar = true;
			LBPlaces.Location = new System.Drawing.Point(15, 301);
			LBPlaces.Name = "LBPlaces";
			LBPlaces.Size = new System.Drawing.Size(677, 108);
			LBPlaces.TabIndex = 9;
			LBPlaces.DoubleClick += new System.EventHandler(LBPlaces_DoubleClick);
			//
			// label3
			//
			label3.AutoSize = true;
			label3.Location = new System.Drawing.Point(12, 285);
			label3.Name = "label3";
			label3.Size = new System.Drawing.Size(165, 13);
			label3.TabIndex = 10;
			label3.Text = "Места использования запроса";
			//
			// NQEditFile
			//
			AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			ClientSize = new System.Drawing.Size(704, 450);
			Controls.Add(label3);
			Controls.Add(button2);
			Controls.Add(button1);
			Controls.Add(label2);
			Controls.Add(TBNumber);
			Controls.Add(label1);
			Controls.Add(TBQuery);
			Controls.Add(LBPlaces);
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			Name = "NQEditFile";
			Text = "Редактирование запроса на выборку файла";
		    ResumeLayout(false);
			PerformLayout();
		}
	}
	
	/// <summary>
	/// Lets the user pick or generate a new query number, see which file types already list it, and
	/// add the query to the database. It can add the query alone or also attach it to the file type
	/// held in TofFile.
	/// </summary>
	public class NQAddFile : QUARATOR.Controls.RForm
	{
  		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ListBox LBPlaces;
		private System.Windows.Forms.Button button2;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Button button3;
		private System.Windows.Forms.CheckBox CHBExist;
		private System.Windows.Forms.TextBox TBText;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox TBNumber;
		private System.Windows.Forms.Button BGenerate;
  		private System.ComponentModel.IContainer components = null;
		protected bool operationMode;
        protected CYDALIXConnection oracleCon1;
		private Form1 ownerOfThis;
        private StructTypeOfFile tofFile;
		/// <summary>
		/// Set from TBNumber on each valid text change; the add buttons store this value, not a
		/// fresh parse of the field.
		/// </summary>
		protected int numberQ;
		private TypeOfFiles typesfile;
		private FormatDataExchange formatDE;
		private int[] masIndex;
		/// <summary>
		/// Init sets this to false, and it is set to true just before closing after a successful
		/// add, so after the dialog closes it is true only if an add took place.
		/// </summary>
		public bool flag1;
		
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		
		private void InitializeComponent()
		{
			label2 = new System.Windows.Forms.Label();
			LBPlaces = new System.Windows.Forms.ListBox();
			button2 = new System.Windows.Forms.Button();
			button1 = new System.Windows.Forms.Button();
			button3 = new System.Windows.Forms.Button();
			CHBExist = new System.Windows.Forms.CheckBox();
			TBText = new System.Windows.Forms.TextBox();
			label1 = new System.Windows.Forms.Label();
			label3 = new System.Windows.Forms.Label();
			TBNumber = new System.Windows.Forms.TextBox();
			BGenerate = new System.Windows.Forms.Button();
			SuspendLayout();
			//
			// label2
			//
			label2.AutoSize = true;
			label2.Location = new System.Drawing.Point(9, 341);
			label2.Name = "label2";
			label2.Size = new System.Drawing.Size(165, 13);
			label2.TabIndex = 9;
			label2.Text = "Места использования запроса";
			//
			// LBPlaces
			//
			LBPlaces.FormattingEnabled = true;
			LBPlaces.HorizontalScrollbar = true;
			LBPlaces.Location = new System.Drawing.Point(12, 357);
			LBPlaces.Name = "LBPlaces";
			LBPlaces.Size = new System.Drawing.Size(498, 95);
			LBPlaces.TabIndex = 8;
			LBPlaces.DoubleClick += new System.EventHandler(LBPlaces_DoubleClick);
			//
			// button2
			//
			button2.Location = new System.Drawing.Point(52, 458);
			button2.Name = "button2";
			button2.Size = new System.Drawing.Size(103, 23);
			button2.TabIndex = 6;
			button2.Text = "Добавить";
			button2.UseVisualStyleBackColor = true;
			button2.Click += new System.EventHandler(button2_Click);
			//
			// button1
			//
			button1.Location = new System.Drawing.Point(375, 458);
			button1.Name = "button1";
			button1.Size = new System.Drawing.Size(103, 23);
			button1.TabIndex = 5;
			button1.Text = "Отмена";
			button1.UseVisualStyleBackColor = true;
			button1.Click += new System.EventHandler(button1_Click);
			//
			// button3
			//
			button3.Location = new System.Drawing.Point(187, 458);
			button3.Name = "button3";
			button3.Size = new System.Drawing.Size(153, 23);
			button3.TabIndex = 10;
			button3.Text = "Добавить только в базу";
			button3.UseVisualStyleBackColor = true;
			button3.Click += new System.EventHandler(button3_Click);
			//
			// CHBExist
			//
			CHBExist.AutoSize = true;
			CHBExist.Location = new System.Drawing.Point(385, 340);
			CHBExist.Name = "CHBExist";
			CHBExist.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
			CHBExist.Size = new System.Drawing.Size(125, 17);
			CHBExist.TabIndex = 11;
			CHBExist.Text = "Запрос существует";
			CHBExist.UseVisualStyleBackColor = true;
			//
			// TBText
			//
			TBText.Location = new System.Drawing.Point(12, 45);
			TBText.Multiline = true;
			TBText.Name = "TBText";
			TBText.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			TBText.Size = new System.Drawing.Size(498, 289);
			TBText.TabIndex = 12;
			//
			// label1
			//
			label1.AutoSize = true;
			label1.Location = new System.Drawing.Point(12, 29);
			label1.Name = "label1";
			label1.Size = new System.Drawing.Size(178, 13);
			label1.TabIndex = 13;
			label1.Text = "Текст запроса на выборку файла";
			//
			// label3
			//
			label3.AutoSize = true;
			label3.Location = new System.Drawing.Point(12, 9);
			label3.Name = "label3";
			label3.Size = new System.Drawing.Size(182, 13);
			label3.TabIndex = 15;
			label3.Text = "Номер запроса на выборку файла";
			//
			// TBNumber
			//
			TBNumber.Location = new System.Drawing.Point(200, 6);
			TBNumber.MaxLength = 10;
			TBNumber.Name = "TBNumber";
			TBNumber.Size = new System.Drawing.Size(100, 20);
			TBNumber.TabIndex = 14;
			//
			// BGenerate
			//
			BGenerate.Location = new System.Drawing.Point(375, 4);
			BGenerate.Name = "BGenerate";
			BGenerate.Size = new System.Drawing.Size(135, 23);
			BGenerate.TabIndex = 16;
			BGenerate.Text = "Сгенерировать номер";
			BGenerate.UseVisualStyleBackColor = true;
			BGenerate.Click += new System.EventHandler(BGenerate_Click);
			//
			// NQAddFile
			//
			AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			ClientSize = new System.Drawing.Size(522, 489);
			Controls.Add(BGenerate);
			Controls.Add(label3);
			Controls.Add(TBNumber);
			Controls.Add(label1);
			Controls.Add(TBText);
			Controls.Add(CHBExist);
			Controls.Add(button3);
			Controls.Add(label2);
			Controls.Add(LBPlaces);
			Controls.Add(button2);
			Controls.Add(button1);
			Name = "NQAddFile";
Text = "Форма добавления запроса на выборку файла";
			ResumeLayout(false);
			PerformLayout();
		}
		
		public bool OperationMode
		{
			get{return operationMode;}
			set{operationMode=value;}
		}
		
		public StructTypeOfFile TofFile
		{
			get{return tofFile;}
			set{tofFile=value;}
		}
		
		public Form1 OwnerOfThis
		{
			get{return ownerOfThis;}
			set{ownerOfThis=value;}
		}
		
		public int NumberQ
		{
			get{return numberQ;}
			set{numberQ=value;}
		}
	
		   
		/// <summary>
		/// Leaves the connection, type list and masIndex null and attaches no TextChanged handler,
		/// so only the layout is usable.
		/// </summary>
		public NQAddFile()
		{
			InitializeComponent();
		}
		
		public NQAddFile(CYDALIXConnection oracleCon, TypeOfFiles typesfile1, FormatDataExchange format, bool opMode)
		{
			typesfile=typesfile1;
			oracleCon1=oracleCon;
			InitializeComponent();
			operationMode=opMode;
			// The checkbox only reports whether the number exists in the database; it is disabled
			// so the user cannot change it.
			CHBExist.Enabled=false;
			TBNumber.TextChanged+=new EventHandler(TBNumber_TextChanged);
			formatDE=format;
		}
		
		/// <summary>
		/// Runs on every edit of the number, so typing "7" then "73" rescans all types and queries
		/// the database twice. Init must have run first, because masIndex is used here.
		/// </summary>
		protected void TBNumber_TextChanged(object sender, EventArgs e)
		{
			AlgFormationFiles aff1=new AlgFormationFiles();
			int parsedNumber=0;
			if (TBNumber.Text.ToString()!="")
			{
				if (!int.TryParse(TBNumber.Text.ToString(), out parsedNumber))
				{
					// A non-numeric entry only shows a message; numberQ, the list and the text
					// keep their previous values.
					MessageBox.Show("Неверно заполнено поле идентификатора запроса");
				}
				else
				{
					numberQ=int.Parse(TBNumber.Text.ToString());
					
					int j=0;
					
					LBPlaces.Items.Clear();
					
					for (int i=0; i<masIndex.Length; i++)
					{
						masIndex[i]=-1;
					}
			
					for (int i=0; i<typesfile.Count; i++)
					{
						StructTypeOfFile fileType=typesfile.GetByIndex(i);
						string typeQuery=fileType.Query;
						string queryNumbers;
						queryNumbers=typeQuery.Split('^')[0];
						if (queryNumbers!="")
						{
							string[] numbers;
					
							numbers=queryNumbers.Split(',');
					
							for (int h=0; h<numbers.Length; h++)
							{
								if (int.Parse(numbers[h].ToString())==numberQ)
								{
									masIndex[j++]=i;
									break;
								}
							}
						}
					}
			
					for (int i=0; !(masIndex[i]==-1); i++)
					{
						StructTypeOfFile structz=typesfile.GetByIndex(masIndex[i]);
						LBPlaces.Items.Add("Тип файла - "+structz.Name+"---eftp="+structz.Index.ToString()+"---fltp="+structz.NameInFormat.ToString()+"---toft="+structz.TypeForm.ToString());
					}
					// For an existing number the stored text replaces whatever was typed; for an
					// unknown number the text box is cleared.
					if (aff1.isExist(int.Parse(TBNumber.Text.ToString()), oracleCon1))
					{
						CHBExist.Checked=true;
						TBText.Text=aff1.GetQuery(numberQ, oracleCon1).Query;
					}
					else
					{
						CHBExist.Checked=false;
						TBText.Text="";
					}
				}
			}
			else
			{
				// Clearing the field resets the list, masIndex, checkbox and text to their empty
				// state.
				LBPlaces.Items.Clear();
				for (int i=0; i<masIndex.Length; i++)
				{
					masIndex[i]=-1;
				}
				CHBExist.Checked=false;
				TBText.Text="";
			}
		} 
		
		public void Init()
		{
			flag1=false;
			masIndex=new int[200];
			for (int i=0; i<masIndex.Length; i++)
				masIndex[i]=-1;
		}
		
		 void button2_Click(object sender, EventArgs e)
		{
			// The checks run in order: field filled, integer, number above 500 or operationMode,
			// and query not already existing. Each failure shows its own message and keeps the
			// dialog open.
			if (TBNumber.Text!="")
			{
				int parsedNumber=0;
				if (int.TryParse(TBNumber.Text, out parsedNumber))
				{
					if (int.Parse(TBNumber.Text)>500||operationMode)
					{
						if (!CHBExist.Checked)
						{
							for (int i=0; i<typesfile.Count; i++)
							{
								StructTypeOfFile fileType=typesfile.GetByIndex(i);
								// The type is found by matching both Index and NameInFormat with
								// tofFile, which must be set before this click. If no type
								// matches, nothing is added and the dialog stays open.
								if (fileType.Index==tofFile.Index)
									if (fileType.NameInFormat==tofFile.NameInFormat)
									{
										AlgFormationFiles aff1=new AlgFormationFiles();
										
										aff1.AddQuery(numberQ, TBText.Text, oracleCon1);
										
										string typeQuery=tofFile.Query;
										string[] queryParts=typeQuery.Split('^');
										// Example: a Query of "12,45^x" with numberQ 73 gives
										// "12,45,73" as the new first part.
										queryParts[0]=queryParts[0]+","+numberQ.ToString();
										tofFile.Query=queryParts[0];
										// The '^' parts are appended to fileType.Query while only
										// the first part is stored in tofFile.Query; what this
										// produces depends on whether both refer to the same
										// object.
										for (int j=1; j<queryParts.Length; j++)
											fileType.Query=fileType.Query+"^"+queryParts[j];
										// Passes the modified fileType together with the record
										// Read returns for the same Index and NameInFormat.
										typesfile.Redact(fileType, typesfile.Read(fileType.Index, fileType.NameInFormat, oracleCon1), oracleCon1);
										flag1=true;
										this.Close();
									}
							}
						}
						else MessageBox.Show("Запрос уже существует");
					}
					else MessageBox.Show("У вас нет прав на добавление данного номера запроса");
				}
				else MessageBox.Show("Поле номера запроса заполнено не корректно");
			}
			else MessageBox.Show("Поле номера запроса не заполнено");
		}
		
		 void button1_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}
		
		/// <summary>
		/// Runs the same checks as the add button but only stores the query text; no file type's
		/// Query is changed.
		/// </summary>
		void button3_Click(object sender, EventArgs e)
		{
			if (TBNumber.Text!="")
			{
				int parsedNumber=0;
				if (int.TryParse(TBNumber.Text, out parsedNumber))
				{
					if (int.Parse(TBNumber.Text)>500||operationMode)
					{
						if (!CHBExist.Checked)
						{
							AlgFormationFiles aff1=new AlgFormationFiles();
										
							aff1.AddQuery(numberQ, TBText.Text, oracleCon1);
							 
							this.flag1=true;
							this.Close();
						}
						else MessageBox.Show("Запрос уже существует");
					}
					else MessageBox.Show("У вас нет прав на добавление данного номера запроса");
				}
				else MessageBox.Show("Поле номера запроса заполнено не корректно");
			}
			else MessageBox.Show("Поле номера запроса не заполнено");
		}
		
		void BGenerate_Click(object sender, System.EventArgs e)
		{
			AlgFormationFiles aff1=new AlgFormationFiles();
			
			int number;
			
			// The generated value plus one goes into TBNumber, and the text change refreshes the
			// list and existence check at once; for example, 812 becomes "813".
			number=aff1.GenerateNewNumber(oracleCon1, operationMode)+1;
			
			TBNumber.Text=number.ToString();
		}
				
		/// <summary>
		/// Works like the edit dialog's handler: it activates an open FileEditForm for the same
		/// Index and NameInFormat, or opens a new one hooked to the owner and to RenewList.
		/// </summary>
		void LBPlaces_DoubleClick(object sender, System.EventArgs e)
		{
			if (LBPlaces.SelectedIndex<0) return;
			
			StructTypeOfFile selectedType=typesfile.GetByIndex(masIndex[LBPlaces.SelectedIndex]);
			
			int y = 0;
			while (y < Application.OpenForms.Count)
			{
				bool f=(Application.OpenForms[y].Name == "FileEditForm" && selectedType.Index.Equals(((FileEditForm)Application.OpenForms[y]).PFiles1.Index)) ? !selectedType.NameInFormat.Equals (((FileEditForm)Application.OpenForms[y]).PFiles1.NameInFormat) : true;
				
				if (!f)
				{
					Application.OpenForms[y].Activate();
					break;
				}
				y++;
			}
			
			if (y == Application.OpenForms.Count)
			{
				FileEditForm formC=new FileEditForm( typesfile, formatDE, oracleCon1, operationMode);
				formC.Name="FileEditForm";
				formC.MdiParent=MdiParent;
				
				formC.InitForm(selectedType.Index,selectedType.NameInFormat);
				
				formC.FormClosing+=new FormClosingEventHandler(ownerOfThis.forConcreteFiles);
				formC.FormClosing+=new FormClosingEventHandler(RenewList);
				
				formC.ShowForm();
			}
		}
		
		/// <summary>
		/// Redraws from the masIndex filled by the last valid number change, without rescanning or
		/// querying the database.
		/// </summary>
		void RenewList(object sender, EventArgs e)
		{
			LBPlaces.Items.Clear();
			for (int i=0; !(masIndex[i]==-1); i++)
			{
				StructTypeOfFile structz=typesfile.GetByIndex(masIndex[i]);
				LBPlaces.Items.Add("Тип файла - "+structz.Name+"---eftp="+structz.Index.ToString()+"---fltp="+structz.NameInFormat.ToString()+"---toft="+structz.TypeForm.ToString());
			}
		}
		
	}
}
