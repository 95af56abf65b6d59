using System;
using System.ComponentModel;
using System.Data;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Threading;
using System.Xml;
using System.Xml.Serialization;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Collection;
using QUARATOR.Collection.Builder;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.BusinessFactory;
using QUARATOR.Interfaces;
using QUARATOR.Interfaces.Repository;
using QUARATOR.Print;
using QUARATOR.Unity.Core;
using QUARATOR.Unity.Services;
using QUARATOR.View.Core;
using QUARATOR.TypeManager;
using QUARATOR.TypeManager.Report;


namespace QUARATOR.Business.TypeManager.Report
{
	/// <summary>
	/// Абстрактный класс который объедиянет функции классов с отчетов с атрибутом Baml (Формы, Таблицы) 
	/// </summary>
	public abstract class RReportXamlForm:RReportForm
	{
		/// <summary>
		/// Compiled form bytes, only stored and returned through Baml.
		/// </summary>
		byte[]  _baml;
		/// <summary>
		/// Shared dirty flag, set by subclasses' instruction-collection handlers and read by
		/// NeedToSave. It is cleared after a successful instruction load and after a committed
		/// save.
		/// </summary>
		protected bool _columnReferencesCollectionChanged = false;

	    /// <summary>
	    /// Setting this raises change notification. When it is false, subclasses ignore stored
	    /// instruction XML on load.
	    /// </summary>
	    public bool UsingInstruction
	    {
			get { return _usingInstruction; }
			set
			{
				_usingInstruction = value;
				this.RaisePropertyChanged(() => UsingInstruction);
			}
	    }
		
		/// <summary>
		/// Параметризированная инструкция по построению формы отчета
		/// </summary>
		public string Xml
		{
			get
			{
				// Example: "<Grid/>¤<Cols/>" splits into "<Grid/>" and "<Cols/>", so Xml is
				// "<Cols/>". With no separator in the text, Xml is empty.
				string[] arr= XamlOrInstr.Split('¤');
				if (arr.Length>1)
				{
					return arr[1];
				}
				else
				{
					return string.Empty;
				}
			}
			set
			{
				// A blank value drops the instruction part, so "A¤B" becomes "A". Otherwise "A" or
				// "A¤B" with value "C" becomes "A¤C". Any text after a second separator is lost
				// when the value is rewritten.
				string[] arr= XamlOrInstr.Split('¤');
				if (string.IsNullOrWhiteSpace(value))
				{
					if (arr.Length>1)
					{
						XamlOrInstr=arr[0];
					}
				}
				else
				{
					if (arr.Length>0)
					{
						XamlOrInstr=String.Format("{0}¤{1}",arr[0],value);
					}
					else
					{
						XamlOrInstr = String.Format("¤{0}", value);
					}
				}
			}
		}
        /// <summary>
        /// Описание формы отчета знаково понятное обычному XAML.Используется для штатного типа форм
        /// </summary>
		public string Xaml
		{
			get
			{
				// Returns the part before the first separator, or the whole string when there is
				// none.
				string[] arr= XamlOrInstr.Split('¤');
				if (arr.Length>0)
				{
					return arr[0];
				}
				else
				{
					return string.Empty;
				}
			}
			set
			{

				// Writing Xaml keeps any instruction part. With Xml "B", setting "X" gives "X¤B";
				// with no instruction part, the text becomes just "X".
				if (string.IsNullOrEmpty(Xml))
				{
					XamlOrInstr = value;
				}
				else
				{
					XamlOrInstr=String.Format("{0}¤{1}",value,Xml);
				}
                
                // In edit mode, the new text is checked for the rpt namespace declaration
                // appearing more than once. Two or more occurrences register an error under the
                // XAML key; otherwise that error is removed.
                if (ForEdit)
                {
                    Regex regex = new Regex("xmlns:rpt=\"http://xaml.vendor.example/presentation\"");
                    MatchCollection matches = regex.Matches(value);
                    if (matches.Count > 1)
                    {
                        this.AddError("XAML", "", false, "Дублирование в форме " + Name + "  xmlns:rpt=\"http://xaml.vendor.example/presentation\" может привести к ошибкам выполнения !");
                    }
                    else
                    {
                        this.RemoveError("XAML", "");
                    }
                }
                NotifyPropertyChanged(()=>Xaml);
			}

		}
		/// <summary>
		/// Скомпилированная форма отчета
		/// </summary>
		public byte[] Baml
		{
			get{
				return _baml;
			}
			set{
				_baml=value;
			}
		}
		/// <summary>
		/// Instructions are used unless turned off.
		/// </summary>
		bool _usingInstruction = true;

		#region Конструкторы
		/// <summary>
		/// конструктор чтения
		/// </summary>
		/// <param name="report">Отчет</param>
		public RReportXamlForm(CydaLixReport report):base(report)
		{
		}
		#endregion

		#region Методы
		/// <summary>
		/// Материализует форму отчета: сначала ищет её в кэше, а если её там нет, разбирает описание и кладёт в кэш.
		/// </summary>
		/// <param name="error">Текст ошибки разбора</param>
		/// <returns></returns>
		public System.Windows.FrameworkElement GetElement(out string error)
		{
			error = String.Empty;
			FrameworkElement fe = null;
			string key_Element=null;

            IXAMLParsingService parsingService = QUARATOR.Unity.Core.ServiceLocator.Instance.Resolve<IXAMLParsingService>();
			if (!Report.ForEdit)
			{
				// The cache key combines report ID, concrete form type and form name, for example
				// "42;RReportTableForm;Main". In edit mode no key is built and the cache is not
				// consulted, so edited text is always reparsed.
				key_Element = String.Format("{0};{1};{2}", Convert.ToInt64(Report.ID), GetType().Name, Name);
				fe=parsingService.GetByKey(key_Element);
			}
			if (fe==null)
			{
				string xaml = string.Empty;
				bool ya_pidoras_i_pomenyal_code = false;

				// With autogeneration on, the stored XAML is ignored and the default below is
				// used.
				if (!this.UseAutogeneratedXaml)
				{
					xaml = this.Xaml;
				}
				if (string.IsNullOrWhiteSpace(xaml))
				{
					// The local flag records that default XAML is now in use. As a result, no
					// second default attempt and no user-facing error for stored text follow.
					ya_pidoras_i_pomenyal_code = true;
					// These are exact type checks, so a subclass of these types matches none of
					// them and keeps an empty text. RReportFormForm gets the form XAML, not the
					// filter XAML, even though it derives from RReportFilterForm.
					if (GetType() == typeof(RReportTableForm))
					{
						xaml = XamlBuilder.CreateXamlTable(this as RReportTableForm);
					}
					if (this.GetType() == typeof(RReportFilterForm))
					{
						xaml = this.Report.GetDefaultFilterXAML();
					}
					if (this.GetType() == typeof(RReportFormForm))
					{
						xaml = this.Report.GetDefaultFormXAML();
					}
				}
					
				try
				{
                    try
                    {
                        // In edit mode the text is parsed by source without caching; otherwise it
                        // is parsed and stored under the key.
                        if (Report.ForEdit)
                        {
                            fe = parsingService.GetBySource(xaml);

                        }
                        else
                        {
                            fe = parsingService.GetByKey(key_Element, xaml);
                        }
                    }
                    catch (Exception ex)
                    {
                        // On failure, the text is converted with ChangeXamlForFramework4 and
                        // parsed once more. A failure there goes to the outer catch.
                        QUARATOR.Common.REnvironment.Current.Protocol.PutExceptionMessage(new Exception("ошибка парсинга попробуем убрать ссылки на toolkit  и запустим еще раз", ex));
                        if (Report.ForEdit)
                        {
                            fe = parsingService.GetBySource(xaml.ChangeXamlForFramework4());
                        }
                        else
                        {
                            fe = parsingService.GetByKey(key_Element, xaml.ChangeXamlForFramework4());
                        }
                    }
				}
				catch(Exception ex)
				{
					// Only stored XAML is reported. If the default text fails in this first
					// attempt, fe stays null, no message is shown and error is unchanged.
					if (!ya_pidoras_i_pomenyal_code)
					{
						error+=ex.ToString();
						QUARATOR.Common.REnvironment.Current.ShowExceptionMessage(new Exception("Ошибка описания XAML в отчете \n"+ex.ToString()));
					}
				}
				// Stored XAML that could not be parsed is replaced by the default for the form's
				// type and tried once, without the conversion retry.
				if (fe==null && !ya_pidoras_i_pomenyal_code)
				{
					ya_pidoras_i_pomenyal_code=true;
					if (GetType() == typeof(RReportTableForm))
					{
						xaml = XamlBuilder.CreateXamlTable(this as RReportTableForm);
					}
					if (this.GetType() == typeof(RReportFilterForm))
					{
						xaml = this.Report.GetDefaultFilterXAML();
					}
					if (this.GetType() == typeof(RReportFormForm))
					{
						xaml = this.Report.GetDefaultFormXAML();
					}
					
					try
					{
						if (Report.ForEdit)
						{
							fe = parsingService.GetBySource(xaml);
						}
						else
						{
							fe = parsingService.GetByKey(key_Element, xaml);
						}
					}
					catch(Exception ex)
					{
						error+=ex.ToString();
						QUARATOR.Common.REnvironment.Current.ShowExceptionMessage(new Exception("Ошибка автогенерации XAML в отчете \n"+ex.ToString()));
					}
				}
			}
			return fe;
		}
		/// <summary>
		/// Parses the text with the conversion applied. It returns null on success. On failure it
		/// logs the XAML, leaves form null, and returns the given error text joined with the
		/// exception message.
		/// </summary>
		static protected string ReadXaml(out FrameworkElement form,string xaml,string error)
		{
			form =null;
			try
			{
                form = XamlReader.Parse(xaml.ChangeXamlForFramework4()) as FrameworkElement;

			}
 			catch(Exception ex)
			{
				REnvironment.Current.Protocol.PutExceptionMessage(new Exception(xaml+" "+error+" "+ex.Message));
				return error+" "+ex.Message;
			}
			return null;
		}
		public void AutoGenerateXaml()
		{
			// Overwrites the stored XAML part with the subclass's generated text while keeping the
			// instruction part.
			this.Xaml = GetAutoXaml();
		}

		#endregion

		#region Enums and Object
		#endregion

		#region Virt methods
		protected override void  VirtLoad(IDataRecord row)
		{
			base.VirtLoad(row);
			this.PropertyChanged +=new PropertyChangedEventHandler(RReportXamlForm_PropertyChanged);

			try
			{
				// Instructions are rebuilt from the just-loaded Xml part. A failure is logged and
				// leaves the change flag as it was.
				LoadInstructionFromXML(Xml);
				_columnReferencesCollectionChanged=false;
			}
			catch(Exception ex)
			{
				REnvironment.Current.Protocol.PutExceptionMessage(new Exception("Загрузка инструкции по построению XAML к форме отчета ",ex));
			}
			
			// The edit-mode step runs after instructions are loaded.
			if(this.ForEdit)
			{
				SavedPropColl.SetDinProp(this);
			}
		}

        internal abstract void LoadInstructionFromXML(string xml);
        public abstract string GetAutoXaml();
		protected override void VirtSave(IRSaveProvider pConnection)
		{
			base.VirtSave(pConnection);
		}

		#endregion

		void RReportXamlForm_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
		}

		protected override void SetNodes(XmlNode node)
		{
			base.SetNodes(node);

			// When the applied node is XAML, instructions are reloaded from the Xml part after the
			// base has applied the node.
			if(node.Name=="XAML")
			{
				LoadInstructionFromXML(Xml);
			}
		}

        public override bool NeedToSave
        {
            get
            {
                // The form is dirty when the base says so or when instructions changed since load
                // or the last commit.
                return base.NeedToSave || _columnReferencesCollectionChanged;
            }
        }

	}
}
