/*
 * Base for objects that turn a report column or parameter into XAML while holding display settings
 * persisted through RSavedProperty: name, visibility, usage, size, editability, header, tooltip,
 * order and AutoXaml. Assigning RefObject to an RBaseObject subscribes to its PropertyChanged and
 * runs the setRefObj hook, through which subclasses copy values from it. GetXaml either
 * regenerates through the subclass's VirtGetXaml or appends the stored Xaml text. CreateXaml runs
 * GetXaml and stores the formatted result back in Xaml.
 */
using System.Text;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Interfaces;
using QUARATOR.Unity.Core;
using System.Xml.Serialization;

namespace QUARATOR.TypeManager
{
    /// <typeparam name="T">Обьект</typeparam>
    public  abstract class RXamlBildingInstruction<T> : RBaseViewObject, IXamlInstruction where T : QUARATOR.Business.Core.IObject
    {

       

        public RXamlBildingInstruction()
        {
            _IsLoad = true;

        }
       

        public RXamlBildingInstruction(T refObject  )
        {
            _IsLoad = true;
            RefObject = refObject;
            setRefObj();
            SetSaveProp();
             
            
        }
        private  void reportColumn_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only renames of the referenced object are mirrored, which keeps Name in step with
            // its source.
            if (e.PropertyName== "Name")
            {
                QUARATOR.Business.Core.IName col = sender as QUARATOR.Business.Core.IName;
                Name = col.Name;
            }
        }

        int _currRow;
        public int CurrRow {

            get { return _currRow; }
            set { _currRow = value; }
        }
        bool _isVisible = true;
        [RSavedProperty("Name")]
        public  new  string Name
        {
            get
            {
                string retStr = base.Name;
              
                // An unset or empty own name falls back to the referenced object's name, so the
                // name tracks the source until one is set explicitly.
                if (RefObject != null &&  string.IsNullOrEmpty(base.Name))
                {
                    retStr = RefObject.Name;
                } 
                
                return retStr;
            }
            set
            {
                base.Name = value; 

            }
        }

        /// <summary>
        /// Признак видимости строки  в случае RColumnXamlBildingInstruction - колонки
        /// </summary>
        [RSavedProperty("IsVisible")]
        public bool IsVisible
        {
            get
            {
                return _isVisible; 
            }
            set
            {
                _isVisible = value;

                NotifyPropertyChanged(() => IsVisible);
            }
        }

        bool _using = true;

        [RSavedProperty("Using")]
        public bool Using
        {
            get
            {
                return _using;
            }
            set
            {
                _using = value;

                NotifyPropertyChanged(() => Using);
            }
        }
        int _width;
        [RSavedProperty("Width")]
        public int Width
        {
            get { return _width; }
            set { _width = value; NotifyPropertyChanged(() => Width); }
        }
        int _height;
        [RSavedProperty("Height")]
        public int Height
        {
            get { return _height; }
            set { _height = value; NotifyPropertyChanged(() => Height); }
        }
        bool _isEditable;
        [RSavedProperty("IsEditable")]
        public bool IsEditable
        {
            get { return _isEditable; }
            set { _isEditable = value; NotifyPropertyChanged(() => IsEditable); }
        }
         
 
         string _header;
        [RSavedProperty("Header")]
        public string Header
        {
            get { return _header; }
            set { _header = value; NotifyPropertyChanged(() => Header); }
        }
        /// <summary>
        /// Собственно Заголовок Откуда сформирован
        /// 
        /// 
        /// </summary>
        internal void SetHeader()
        {
            #region  Если Нет Заголовка формируем по Умолчанию
            var refCol = RefObject as RReportColumn;
            if(refCol!= null && string.IsNullOrEmpty(Header))
            {
                Header = string.IsNullOrWhiteSpace(refCol.Caption) ? refCol.Name : refCol.Caption;
            }
            var refParam = RefObject as RReportParameter;
            if (refParam != null && string.IsNullOrEmpty(Header))
            {
                Header = string.IsNullOrWhiteSpace(refParam.Caption) ? refParam.Name : refParam.Caption;
            }

            #endregion
        }
        string _ToolTip;
        [RSavedProperty("ToolTip")]
        public string ToolTip
        {
            get { return _ToolTip; }
            set { _ToolTip = value; }
        }
        int _order;


         [RSavedProperty("Order")]
        public int Order
        {
            get { return _order; }
            set { _order = value; NotifyPropertyChanged(() => Order); }
        }
        
       
        T _refObject;
        /// <summary>
        /// Исходный обьект
        /// </summary>
        [XmlIgnore]
        public T RefObject
        {
            get 
            { 
                return _refObject;
      
            }
            set
            {
              


                _refObject = value;
                // The subscription and the setRefObj call happen only for RBaseObject values. For
                // other values only the field is stored.
                var refObj = (value as RBaseObject);
                if (refObj != null)
                {
                    refObj.PropertyChanged += reportColumn_PropertyChanged;
                     
                    setRefObj();
                }
            }
        }

        protected virtual void setRefObj()
        {
            
        }
        #region Xaml
        /// <summary>
        /// Сформировать по Шаблону
        /// </summary>
        [RSavedProperty("AutoXaml") ]
        public bool AutoXaml
        {
            get { return _autoXaml; }
            set { _autoXaml = value; NotifyPropertyChanged(() => AutoXaml); }
        }

        bool _autoXaml = true;

        protected abstract void VirtGetXaml(StringBuilder parameterXaml);
        string _xaml;
        public string Xaml
        {
            get { return _xaml; }
            set { _xaml = value;

            RaisePropertyChanged(() => Xaml);

            }
            
        }
        #endregion
        /// <summary>
        /// SetSaveProp
        /// </summary>
        internal void SetSaveProp()
        {
            // SetDinProp runs only in edit mode, but New is cleared in every case.
            if(ForEdit)
                SavedPropColl.SetDinProp(this);
            New = false;
        }
        
 
        public override bool Equals(object obj)
        {
            return base.TrueEquals(obj);
        }
        public void GetXaml(System.Text.StringBuilder parameterXaml)
        {
            // Regeneration happens when AutoXaml is on (the default) or no Xaml is stored. For
            // example, AutoXaml false with stored text "<Grid/>" appends exactly "<Grid/>".
            if (AutoXaml || string.IsNullOrWhiteSpace(Xaml))
            {
                VirtGetXaml(parameterXaml);
            }
            else
            {
                parameterXaml.Append(Xaml);
            }
           
        }
        public void CreateXaml()
        {
            var stb = new StringBuilder();

            GetXaml(stb);
            // The stored result is formatted, but while AutoXaml stays true a later GetXaml
            // regenerates instead of reusing it.
            Xaml = XMLHelper.FormatXml (stb.ToString());
        }
       
    }
}
