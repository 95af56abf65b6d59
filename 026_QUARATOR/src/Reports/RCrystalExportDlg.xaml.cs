/*
 * Modal window where the user picks an export format and a target, either the application or a
 * file. DataContext is the window itself, so the XAML binds to Formats and Methods for the lists
 * and to SelectedFormat and SelectedMethod for the choices. FormatViewModel turns each format
 * value into a caption, a file extension and a system icon looked up from that extension. The two
 * buttons set DialogResult, which closes the dialog and tells the caller whether to use the
 * selection.
 */
using System;
using System.Collections.Generic;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using QUARATOR.Reports;

namespace QUARATOR.Reports
{
	/// <summary>
	/// Interaction logic for CrystalExportDialog.xaml
	/// </summary>
	partial class CrystalExportDialog : System.Windows.Window
	{
		private RAvailableExportFormats m_SelectedFormat;
		private int m_SelectedMethod;

		public CrystalExportDialog()
		{
			InitializeComponent();
			// The default 2 matches the "Файл" (file) entry in Methods, so export to a file is
			// preselected.
			this.SelectedMethod = 2;

			// Set after InitializeComponent so bindings resolve against this window's own
			// properties.
			DataContext = this;
		}

		/// <summary>
		/// Builds a new list on every read, with ten formats in a fixed order. TabSeparatedText is
		/// handled by the captions but is not offered here.
		/// </summary>
		public System.Collections.IEnumerable Formats
		{
			get
			{
				return new List<FormatViewModel>() {
					new FormatViewModel(RAvailableExportFormats.PlainText),
					new FormatViewModel(RAvailableExportFormats.CrystalReport),
					new FormatViewModel(RAvailableExportFormats.PortableDocFormat),
					new FormatViewModel(RAvailableExportFormats.CharSeparatedValues),
					new FormatViewModel(RAvailableExportFormats.Excel),
					new FormatViewModel(RAvailableExportFormats.ExcelRecord),
					new FormatViewModel(RAvailableExportFormats.WordForWindows),
					new FormatViewModel(RAvailableExportFormats.RichText),
					new FormatViewModel(RAvailableExportFormats.XML),
					new FormatViewModel(RAvailableExportFormats.HTML32),
				};
			}
		}

		/// <summary>
		/// A plain field with no change notification, so the binding must write to it. Code that
		/// sets it later does not update the UI.
		/// </summary>
		public RAvailableExportFormats SelectedFormat
		{
			get { return m_SelectedFormat; }
			set { m_SelectedFormat = value; }
		}

		/// <summary>
		/// 1 stands for the application and 2 for a file, matching the IDs in Methods.
		/// </summary>
		public int SelectedMethod
		{
			get { return m_SelectedMethod; }
			set { m_SelectedMethod = value; }
		}

		public System.Collections.IEnumerable Methods
		{
			get
			{
				return new List<MethodViewModel>() {
					new MethodViewModel(1,"Приложение"),
					new MethodViewModel(2,"Файл"),
				};
			}
		}

		/// <summary>
		/// Setting DialogResult closes a window shown with ShowDialog and returns true to the
		/// caller.
		/// </summary>
		private void Button_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = true;
		}

		private void Button_Click_1(object sender, RoutedEventArgs e)
		{
			DialogResult = false;
		}

		#region Вспомогательные классы
		class FormatViewModel
		{
			RAvailableExportFormats m_Format;
			
			public FormatViewModel(RAvailableExportFormats format)
			{
				m_Format = format;
			}

			public RAvailableExportFormats Format
			{
				get
				{
					return m_Format;
				}
			}

			/// <summary>
			/// PlainText and TabSeparatedText share the caption "Текст". A format value outside the
			/// switch yields null.
			/// </summary>
			public string Caption
			{
				get
				{ 
					string caption = null;
					switch (m_Format)
					{
						case QUARATOR.Reports.RAvailableExportFormats.PlainText:
						case QUARATOR.Reports.RAvailableExportFormats.TabSeparatedText:
							caption = "Текст";
							break;
						case QUARATOR.Reports.RAvailableExportFormats.CrystalReport:
							caption = "Crystal Reports";
							break;
						case RAvailableExportFormats.PortableDocFormat:
							caption = "Portable Document Format";
							break;
						case RAvailableExportFormats.CharSeparatedValues:
							caption = "Character Separated Values";
							break;
						case RAvailableExportFormats.Excel:
							caption = "Microsoft Excel";
							break;
						case RAvailableExportFormats.ExcelRecord:
							caption = "Microsoft Excel - только данные";
							break;
						case RAvailableExportFormats.WordForWindows:
							caption = "Microcoft Word";
							break;
						case RAvailableExportFormats.RichText:
							caption = "Rich Text Format";
							break;
						case RAvailableExportFormats.XML:
							caption = "XML";
							break;
						case RAvailableExportFormats.HTML32:
							caption = "HTML";
							break;							
					}
					return caption;
				}
			}

			/// <summary>
			/// Excel maps to XLS and ExcelRecord to XLSX. The value has no leading dot and is null
			/// for unlisted formats. Icon uses it as its lookup key.
			/// </summary>
			public string Extension
			{
				get
				{
					string extension = null;
					switch (m_Format)
					{
						case QUARATOR.Reports.RAvailableExportFormats.PlainText:
						case QUARATOR.Reports.RAvailableExportFormats.TabSeparatedText:
							extension = "TXT";
							break;
						case QUARATOR.Reports.RAvailableExportFormats.CrystalReport:
							extension = "RPT";
							break;
						case RAvailableExportFormats.PortableDocFormat:
							extension = "PDF";
							break;
						case RAvailableExportFormats.CharSeparatedValues:
							extension = "CSV";
							break;
						case RAvailableExportFormats.Excel:
							extension = "XLS";
							break;
						case RAvailableExportFormats.ExcelRecord:
							extension = "XLSX";
							break;
						case RAvailableExportFormats.WordForWindows:
							extension = "DOC";
							break;
						case RAvailableExportFormats.RichText:
							extension = "RTF";
							break;
						case RAvailableExportFormats.XML:
							extension = "XML";
							break;
						case RAvailableExportFormats.HTML32:
							extension = "HTML";
							break;
					}
					return extension;
				}
			}

			/// <summary>
			/// Any failure in the icon lookup is swallowed and gives null, so a missing icon never
			/// stops the dialog from opening.
			/// </summary>
			public System.Windows.Media.ImageSource Icon
			{
				get
				{
					System.Windows.Media.ImageSource icon = null;
					try
					{
						icon = QUARATOR.Controls.IconsHelper.ImageSourceFromExtension(Extension, QUARATOR.Controls.IconsHelper.SystemIconSize.Small);
					}
					catch (System.Exception)
					{
					}
					return icon;
				}
			}
		}

		/// <summary>
		/// Pairs a target ID with its caption; the IDs are the values stored in SelectedMethod.
		/// </summary>
		class MethodViewModel
		{
			public MethodViewModel(int method,string caption)
			{
				MethodID = method;
				Caption = caption;
			}

			public int MethodID { get; set; }

			public string Caption { get; set; }
		}
		#endregion

	}
}
