using System;
using System.Runtime;

using QUARATOR.Core;
using QUARATOR.Interfaces;

namespace QUARATOR.Common
{
    /// <summary>
    /// Contexte Paramètre
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RContextParameterAttribute : Attribute
    {
        /// <summary>
        /// 初始化 <see cref="RContextParameterAttribute" /> 类的新实例.
        /// </summary>
        public RContextParameterAttribute() {}

        /// <summary>
        /// 初始化 <see cref="RContextParameterAttribute" /> 类的新实例.
        /// </summary>
        /// <param name="contextParameter">Paramètre</param>
        /// <param name="saveParameterName">saveParameterName</param>
        /// <param name="deleteParameterName">deleteParameterName</param>
        public RContextParameterAttribute(RContextParameter contextParameter, string saveParameterName, string deleteParameterName)
        {
            // The context parameter comes first in the argument list. The save name and delete
            // name are kept exactly as passed.
            ContextParameter = contextParameter;
            SaveParameterName = saveParameterName;
            // No names are validated here, so either name may be null or empty. The two-argument
            // constructor always leaves the delete name null, so readers must treat null as "no
            // delete parameter". AllowMultiple lets one class carry several of these attributes.
            DeleteParameterName = deleteParameterName;
        }

        /// <summary>
        /// 初始化 <see cref="RContextParameterAttribute" /> 类的新实例.
        /// </summary>
        /// <param name="contextParameter">Paramètre</param>
        /// <param name="saveParameterName">saveParameterName</param>
        public RContextParameterAttribute(RContextParameter contextParameter, string saveParameterName)
            :this(contextParameter, saveParameterName, null)
        {

        }


        /// <summary>
        /// 上下文参数
        /// </summary>
        public RContextParameter ContextParameter { get; set; }
        
        /// <summary>
        /// 保存参数
        /// </summary>
        public string SaveParameterName { get; set; }
        
        /// <summary>
        /// 删除参数
        /// </summary>
        public string DeleteParameterName { get; set; }
    }
}
