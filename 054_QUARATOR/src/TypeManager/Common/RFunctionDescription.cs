/*
 * Describes a condition function stored as a P15 setting object of type 744. Scalar columns hold
 * the name, description, flags and result domain, and the P15TXML column holds the parameters and
 * script expressions as XML. VirtLoad reads a row and hands that XML to LoadBody; the export
 * constructor feeds LoadBody the same element, which also carries header attributes. GetBodyXml
 * builds the reverse XML: without the header for storage through SaveFunctionDescriptionAdapter,
 * and with it for export. Saving and deleting go through the two adapters below, and both set
 * RBaseFunction.IsChanded.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Globalization;
using System.Xml;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.TypeManager.Common
{
    /// <summary>
    /// Описание функции условий (объект настройки P15 типа 744): имя, описание, домен
    /// результата, параметры и выражения на языках сценариев.
    /// Параметры и выражения хранятся в P15TXML в виде
    /// &lt;Function FunctionType="" Tags=""&gt;&lt;Parameters&gt;&lt;Parameter Name="" Domain=""/&gt;...&lt;/Parameters&gt;
    /// &lt;Expressions&gt;&lt;Expression Language="" IsNeedValueForEvaluate=""&gt;текст&lt;/Expression&gt;...&lt;/Expressions&gt;&lt;/Function&gt;;
    /// выгрузка в файл - тот же узел с атрибутами Name, Description, Domain, Flags, GroupName.
    /// </summary>
    public class RFunctionDescription : RVariableDescription, IFunctionDescription
    {
        /// <summary>
        /// Тип объекта настройки "функция"
        /// </summary>
        internal const long FunctionTypeID = 744;

        public RFunctionDescription()
        {
            // Every constructor marks the object with the function type 744.
            TypeID = FunctionTypeID;
        }

        public RFunctionDescription(decimal id, string name, string comment, IDomain domain)
            : base(id, name, comment, domain)
        {
            TypeID = FunctionTypeID;
        }

        /// <summary>
        /// Функция из выгрузки
        /// </summary>
        public RFunctionDescription(string xml, bool forEdit)
        {
            TypeID = FunctionTypeID;
            _IsLoad = true;
            ForEdit = forEdit;
            XmlDocument document = new XmlDocument();
            document.LoadXml(xml);
            XmlElement root = document.DocumentElement;
            // An imported function has no key of its own: ID -1 and New mean the first save passes
            // PNEW and receives the generated ID back.
            ID = -1;
            New = true;
            Name = root.GetAttribute("Name");
            Description = root.GetAttribute("Description");
            Domain = RDomainPull.GetDomain(root.GetAttribute("Domain"));
            if (root.HasAttribute("Flags"))
                Flags = (RFunctionDescriptionFlags)Enum.Parse(typeof(RFunctionDescriptionFlags), root.GetAttribute("Flags"));
            if (root.HasAttribute("GroupName"))
                GroupName = root.GetAttribute("GroupName");
            // Parameters and expressions are only appended here, which is enough because a freshly
            // built object has none yet.
            LoadBody(root);
        }

        private RFunctionDescriptionFlags _flags;
        public RFunctionDescriptionFlags Flags
        {
            get { return _flags; }
            set
            {
                // IsStandart and IsParams are views over the same bits, so every change of Flags
                // announces all three properties.
                _flags = value;
                NotifyPropertyChanged("Flags");
                NotifyPropertyChanged("IsStandart");
                NotifyPropertyChanged("IsParams");
            }
        }

        /// <summary>
        /// Поставляемая функция
        /// </summary>
        public bool IsStandart
        {
            get { return (_flags & RFunctionDescriptionFlags.IsStandart) != 0; }
            // Setting one bit keeps the others. For example, with both IsStandart and IsParams
            // set, IsStandart = false leaves only IsParams, and the change goes through Flags so
            // its notifications fire.
            set { Flags = value ? _flags | RFunctionDescriptionFlags.IsStandart : _flags & ~RFunctionDescriptionFlags.IsStandart; }
        }

        /// <summary>
        /// Последний параметр может повторяться
        /// </summary>
        public bool IsParams
        {
            get { return (_flags & RFunctionDescriptionFlags.IsParams) != 0; }
            set { Flags = value ? _flags | RFunctionDescriptionFlags.IsParams : _flags & ~RFunctionDescriptionFlags.IsParams; }
        }

        private FunctionPresentationType _functionType;
        public FunctionPresentationType FunctionType
        {
            get { return _functionType; }
            set
            {
                _functionType = value;
                NotifyPropertyChanged("FunctionType");
            }
        }

        private FunctionTags _tags;
        public FunctionTags Tags
        {
            get { return _tags; }
            set
            {
                _tags = value;
                NotifyPropertyChanged("Tags");
            }
        }

        private readonly ObservableCollection<INamedValueDescription> _parameters = new ObservableCollection<INamedValueDescription>();
        /// <summary>
        /// Параметры функции по порядку
        /// </summary>
        public IList<INamedValueDescription> Parameters
        {
            get { return _parameters; }
        }

        #region Хранение

        protected override void VirtLoad(IRSaveProvider provider)
        {
            // Reads one row by key and type 744; a missing row raises an exception instead of
            // leaving the object half filled.
            RBaseCommand command = new RBaseCommand("select * from P15 where P15OBID = :ID and P15OBTP = :TYP");
            command.Parameters.Add("ID", ID);
            command.Parameters.Add("TYP", FunctionTypeID);
            using (IDataReader reader = provider.ExecuteReader(command.SQL, command.Parameters))
            {
                if (!reader.Read())
                    throw new Exception("Не найдена функция с ID=" + ID);
                VirtLoad(reader);
            }
        }

        protected override void VirtLoad(IDataRecord row)
        {
            SetID(Convert.ToDecimal(row["P15OBID"]));
            Name = Convert.ToString(row["P15NAME"]);
            object value = row["P15COMM"];
            Description = value == DBNull.Value ? string.Empty : Convert.ToString(value);
            value = row["P15FLAG"];
            // NULL flags mean none; stored values are unsigned, matching the uint cast in
            // SaveFunctionDescriptionAdapter.
            Flags = value == DBNull.Value ? 0 : (RFunctionDescriptionFlags)Convert.ToUInt32(value);
            value = row["P15RETT"];
            // A NULL result type leaves the current Domain unchanged.
            if (value != DBNull.Value)
                Domain = RDomainPull.GetDomain(Convert.ToInt64(value));
            // Both lists are cleared before parsing, so reloading does not duplicate parameters or
            // expressions; an empty or NULL P15TXML leaves them empty.
            _parameters.Clear();
            Expressions.Clear();
            value = row["P15TXML"];
            if (value != DBNull.Value && !string.IsNullOrWhiteSpace(Convert.ToString(value)))
            {
                XmlDocument document = new XmlDocument();
                document.LoadXml(Convert.ToString(value));
                LoadBody(document.DocumentElement);
            }
            // After loading, the object counts as stored, so the next save passes PNEW as false.
            New = false;
        }

        private void LoadBody(XmlElement root)
        {
            // An absent FunctionType or Tags attribute keeps the current value; a present one must
            // parse as an enum name or number, otherwise Enum.Parse throws.
            if (root.HasAttribute("FunctionType"))
                FunctionType = (FunctionPresentationType)Enum.Parse(typeof(FunctionPresentationType), root.GetAttribute("FunctionType"));
            if (root.HasAttribute("Tags"))
                Tags = (FunctionTags)Enum.Parse(typeof(FunctionTags), root.GetAttribute("Tags"));
            // Each Parameter node becomes an RVariableDescription in document order, which is the
            // order of Parameters.
            foreach (XmlNode node in root.SelectNodes("Parameters/Parameter"))
                _parameters.Add(new RVariableDescription(node));
            foreach (XmlElement node in root.SelectNodes("Expressions/Expression"))
            {
                RExecutingExpression expression = new RExecutingExpression(
                    (LanguagesOfScript)Enum.Parse(typeof(LanguagesOfScript), node.GetAttribute("Language")), node.InnerText);
                // A missing value, or any value other than true in any letter case, gives false;
                // GetBodyXml always writes true or false.
                expression.IsNeedValueForEvaluate = string.Equals(node.GetAttribute("IsNeedValueForEvaluate"), "true", StringComparison.OrdinalIgnoreCase);
                Expressions.Add(expression);
            }
        }

        /// <summary>
        /// Параметры и выражения в виде хранимого XML; withHeader - с атрибутами самой функции
        /// (для выгрузки в файл).
        /// </summary>
        internal string GetBodyXml(bool withHeader)
        {
            XmlDocument document = new XmlDocument();
            XmlElement root = document.CreateElement("Function");
            document.AppendChild(root);
            // These header attributes are the ones the export constructor reads. Stored XML leaves
            // them out because the P15 columns already hold those values.
            if (withHeader)
            {
                root.SetAttribute("Name", Name);
                root.SetAttribute("Description", Description);
                // A missing domain is written as an empty name, here and for each parameter below.
                root.SetAttribute("Domain", Domain == null ? string.Empty : Domain.Name);
                root.SetAttribute("Flags", Flags.ToString());
                root.SetAttribute("GroupName", GroupName);
            }
            root.SetAttribute("FunctionType", FunctionType.ToString());
            root.SetAttribute("Tags", Tags.ToString());
            XmlElement parameters = document.CreateElement("Parameters");
            root.AppendChild(parameters);
            foreach (INamedValueDescription parameter in _parameters)
            {
                XmlElement node = document.CreateElement("Parameter");
                node.SetAttribute("Name", parameter.Name);
                node.SetAttribute("Domain", parameter.Domain == null ? string.Empty : parameter.Domain.Name);
                parameters.AppendChild(node);
            }
            XmlElement expressions = document.CreateElement("Expressions");
            root.AppendChild(expressions);
            foreach (IExecutingExpression expression in Expressions)
            {
                XmlElement node = document.CreateElement("Expression");
                node.SetAttribute("Language", expression.Language.ToString());
                node.SetAttribute("IsNeedValueForEvaluate", expression.IsNeedValueForEvaluate ? "true" : "false");
                // InnerText escapes markup characters in the script text, and LoadBody gets the
                // text back through InnerText.
                node.InnerText = expression.Expression;
                expressions.AppendChild(node);
            }
            return document.OuterXml;
        }

        protected override void VirtSave(IRSaveProvider provider)
        {
            SaveFunctionDescriptionAdapter adapter = new SaveFunctionDescriptionAdapter(this);
            adapter.Execute(provider);
            // Only a new function takes the key returned through the InputOutput ID parameter.
            if (New)
                SetID(adapter.ID);
            // The flag is set after every save, whether or not the function was new, and the same
            // happens after a delete.
            RBaseFunction.IsChanded = true;
        }

        protected override void VirtDelete(IRSaveProvider provider)
        {
            new DeleteFunctionDescriptionAdapter(this).Execute(provider);
            RBaseFunction.IsChanded = true;
        }

        #endregion
    }

    /// <summary>
    /// Сохраняет функцию как объект настройки P15
    /// </summary>
    [RServiceName("TUNE_OBJECTS.Save", AutoAddErrorParam = true)]
    internal class SaveFunctionDescriptionAdapter : RExecServiceAdapter
    {
        public SaveFunctionDescriptionAdapter(RFunctionDescription function)
        {
            ID = function.ID;
            TypeID = RFunctionDescription.FunctionTypeID;
            New = function.New;
            Name = function.Name;
            Comment = function.Description;
            // Flags pass through uint before decimal, so the value sent as FLAG is the unsigned
            // one that VirtLoad reads back with Convert.ToUInt32.
            Flags = (decimal)(uint)function.Flags;
            // A function without a domain sends 0 as RETTYPE.
            ReturnType = function.Domain == null ? 0 : function.Domain.ID;
            Body = function.GetBodyXml(false);
        }

        /// <summary>
        /// Input carries the current ID; after Execute, the returned value is in this property, and
        /// VirtSave adopts it only for new functions.
        /// </summary>
        [RServiceProperty("ID", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Decimal)]
        public decimal ID { get; set; }

        [RServiceProperty("TYPEID")]
        public long TypeID { get; set; }

        [RServiceProperty("PNEW")]
        public bool New { get; set; }

        [RServiceProperty("PNAME")]
        public string Name { get; set; }

        [RServiceProperty("COMM")]
        public string Comment { get; set; }

        [RServiceProperty("FLAG")]
        public decimal Flags { get; set; }

        [RServiceProperty("RETTYPE")]
        public decimal ReturnType { get; set; }

        [RServiceProperty("EXTPARAM", OutDbType = DbParameterType.NClob)]
        public string Body { get; set; }

        // The other parameters that RTuneObject passes to the same procedure; a function leaves them empty
        [RServiceProperty("PSTAT")]
        public int State { get; set; }

        [RServiceProperty("SOURCEID")]
        public decimal? SourceID { get; set; }

        [RServiceProperty("SOURCETYPE")]
        public long? SourceType { get; set; }

        [RServiceProperty("BLOK")]
        public string Block { get; set; }

        [RServiceProperty("MAXR")]
        public decimal? MaxValue { get; set; }

        [RServiceProperty("MINR")]
        public decimal? MinValue { get; set; }
    }

    /// <summary>
    /// Удаляет функцию
    /// </summary>
    [RServiceName("TUNE_OBJECTS.DELETE_P15", AutoAddErrorParam = false)]
    internal class DeleteFunctionDescriptionAdapter : RExecServiceAdapter
    {
        public DeleteFunctionDescriptionAdapter(RFunctionDescription function)
        {
            // The delete call identifies the row by key and type 744 only.
            ID = function.ID;
            TypeID = RFunctionDescription.FunctionTypeID;
        }

        [RServiceProperty("POBID")]
        public decimal ID { get; set; }

        [RServiceProperty("POBTP")]
        public long TypeID { get; set; }
    }
}
