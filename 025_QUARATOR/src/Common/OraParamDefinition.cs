using System;
using System.Data;
using QUARATOR.Common;

namespace QUARATOR.Common
{
	/// <summary>
	/// Class for param description
	/// дублирует часть информации RSavedParam (Для проверки RSavedException.CheckParams)
	/// </summary>
	public class ROraParamDefinition : IOraParamDefinition
	{
		/// <summary>
		/// Empty constructor
		/// </summary>
		public ROraParamDefinition()
		{
		}
		
		/// <summary>
		/// Initialize class
		/// </summary>
		/// <param name="pname"></param>
		/// <param name="direct"></param>
		/// <param name="dtype"></param>
		public ROraParamDefinition( string pname, ParameterDirection direct, DbParameterType dtype) 
		{ 
			// Size starts at zero here; constructors that know a size overwrite it afterwards.
			Name = pname;
			Direct = direct;
			Size = 0;
			OraType = dtype;
		}

		#region IOraParamDefinition Members

		/// <summary>
		/// Returns Property name
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// Returns legal Oracle type dbType value.
		/// </summary>
		public DbParameterType OraType { get; set; }
		
		/// <summary>
		/// Returns size for editing
		/// </summary>
		public int Size { get; set; }
		
		/// <summary>
		/// Returns parameters direction
		/// </summary>
		public ParameterDirection Direct { get; set; }
		
		/// <summary>
		/// Returns either parameter is output
		/// </summary>
		public bool IsOutput
		{
			// Anything other than Input counts as output, so InputOutput and ReturnValue report
			// true as well.
			get
			{
				return (this.Direct != ParameterDirection.Input);
			}
		}

		#endregion
	}

    /// <summary>
    /// Class for SaveProvider parameters description
    /// </summary>
    public class RSavedParam : ROraParamDefinition, ISavedParam
    {
        /// <summary>
        /// Represent parameter transport type
        /// </summary>
        public TransportTypes TransportType
        {
            get { return _TransportType; }
            set { _TransportType = value; }
        }

        /// <summary>
        /// Parameters start as NotRegular until a caller sets another transport type.
        /// </summary>
        private TransportTypes _TransportType = TransportTypes.NotRegular;

        /// <summary>
        /// Holds the input value and, for output parameters, the value returned after the call.
        /// </summary>
        private Object _Value = null; // value for output value

        /// <summary>
        /// Created for the NVARCHAR2 limit, becouse of UTF-8 symbols.
        /// </summary>
        private Type _TypeVal = null; 

        /// <summary>
        /// Initialize an empty class
        /// </summary>
        public RSavedParam()
        {
        }

        /// <summary>
        /// Initialize a new instance class
        /// </summary>
        /// <param name="name"></param>
        /// <param name="paramType">Parameter type</param>
        /// <param name="size"></param>
        /// <param name="direction"></param>
        public RSavedParam(string name, DbParameterType paramType, int size, ParameterDirection direction)
            : base(name, direction, paramType)
        {
            // The base constructor sets Size to zero, so this assignment must run after it.
            Size = size;
        }

        /// <summary>
        /// Initialize a new instance class
        /// </summary>
        /// <param name="def">ROraParamDefinition definition</param>
        /// <param name="val">Value</param>
        public RSavedParam(ROraParamDefinition def, object val)
            : base(def.Name, def.Direct, def.OraType)
        {
            Size = def.Size;
            // Size and direction are copied from the definition; only the value comes from the
            // caller.
            Value = val;
        }

        /// <summary>
        /// Created for cases of input parameters
        /// </summary>
        /// <param name="pname">Parameter name</param>
        /// <param name="val">Parameter value</param>
        public RSavedParam(string pname, object val)
            : base(pname, ParameterDirection.Input, 0)
        {
            // The type is passed to the base as literal 0, the enum member with value zero, since
            // no type is supplied.
            Size = 0;
            Value = val;
        }

        /// <summary>
        /// Created for cases of input parameters
        /// </summary>
        /// <param name="pname">Parameter name</param>
        /// <param name="paramType">Parameter type</param>
        /// <param name="val">Parameter value</param>
        public RSavedParam(string pname, DbParameterType paramType, object val)
            : base(pname, ParameterDirection.Input, paramType)
        {
            Size = 0;
            Value = val;
        }

        #region ISavedParam Members
        /// <summary>
        /// Returns parameter value
        /// </summary>
        public object Value
        {
            get { return _Value; }
            set { _Value = value; }
        }
        /// <summary>
        /// Returns parameter type value (string, int)
        /// </summary>
        public Type TypeVal
        {
            get { return _TypeVal; }
            set { _TypeVal = value; }
        }

        #endregion
    }
}
