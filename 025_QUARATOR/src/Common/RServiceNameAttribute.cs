/*
 * Attributes that link classes and properties to stored-procedure parameters.
 * RServiceNameAttribute passes a procedure name to RProcedureAttribute, and
 * RNonServicePropertyAttribute is a marker with no data. RServicePropertyAttribute keeps a
 * parameter's name, type, size and direction in an ROraParamDefinition. By default the name is
 * empty and the direction is Input.
 */
using System;

namespace QUARATOR.Common
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class RServiceNameAttribute : RProcedureAttribute
    {
        public RServiceNameAttribute(string procname) : base(procname)
        {
           
        }
    }

    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class RNonServicePropertyAttribute : Attribute
    {
        public RNonServicePropertyAttribute()
        {
        }

    }

    /// <summary>
    /// AllowMultiple lets one class or property carry several parameter descriptions.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Class, AllowMultiple = true)]
    public class RServicePropertyAttribute : Attribute
    {
        /// <summary>
        /// Every property except Value and IsDefault reads and writes this definition.
        /// </summary>
        private ROraParamDefinition _Param=new ROraParamDefinition();
        private bool m_IsDefault;
        
        public RServicePropertyAttribute()
        {
            this.Name = string.Empty;
            this.Direction = System.Data.ParameterDirection.Input;
            
        }
        /// <summary>
        /// Only this internal constructor can set IsDefault; every public constructor leaves it
        /// false.
        /// </summary>
        internal RServicePropertyAttribute(bool isDefault)
        {
            m_IsDefault = isDefault;
            this.Name = string.Empty;
            this.Direction = System.Data.ParameterDirection.Input;
        }
        public RServicePropertyAttribute(string name)

            : this()
        {
            this.Name = name;
        }

        public RServicePropertyAttribute(string name, DbParameterType outDbType)
            : this(name)
        {
            this.OutDbType = outDbType;
        }

        /// <summary>
        /// Class-level form: a named value describing the service (see RGenerateServiceAttribute).
        /// </summary>
        public RServicePropertyAttribute(string name, string value)
            : this(name)
        {
            this.Value = value;
        }

        /// <summary>
        /// Value is set only by the (name, value) constructor and is null otherwise.
        /// </summary>
        public string Value { get; private set; }
     
        public DbParameterType OutDbType
        {
            get { return _Param.OraType; }
            set { _Param.OraType = value; }
        }
        

        internal bool IsDefault
        {
            get { return m_IsDefault; }
        }

        public string Name
        {
            get { return _Param.Name; }
            set { _Param.Name = value; }
        }

        public int Size
        {
            get { return _Param.Size; }
            set { _Param.Size = value; }
        }

        public System.Data.ParameterDirection Direction
        {
            get { return this._Param.Direct; }
            set { this._Param.Direct = value; }
        }

        /// <summary>
        /// LoadDirection is another name for Direction, so setting either one changes both.
        /// </summary>
        public System.Data.ParameterDirection LoadDirection
        {
            get { return this.Direction; }
            set { this.Direction = value; }
        }
    }
}
