/*
 * Reads a member name out of a lambda such as () => Foo, for property-change notifications. Also
 * checks whether a type implements a given interface, and loads embedded resource text or XML by
 * matching the end of the manifest resource name.
 */
using System;
using System.Text;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;
using System.Xml;
using System.IO;
using QUARATOR.Core;

namespace QUARATOR.Core.Extensions
{
    public static class PropertyExtensions
    {
        /// <summary>
        /// The lambda body must be a member access; otherwise memberExpression is null and reading
        /// Member throws NullReferenceException.
        /// </summary>
        public static PropertyChangedEventArgs CreateChangeEventArgs<T>(this Expression<Func<T>> property)
        {
            var memberExpression = property.Body as MemberExpression;
            var memberInfo = memberExpression.Member;
            return new PropertyChangedEventArgs(memberInfo.Name);
        }

        /// <summary>
        /// When the body is a conversion, as for a value-type property read through
        /// Func&lt;object&gt;, the operand of the conversion is used instead.
        /// </summary>
        public static string PropertyName<T>(this Expression<Func<T>> expression)
        {
            var memberExpression = expression.Body as MemberExpression;
            if (memberExpression == null)
                memberExpression = ((UnaryExpression)expression.Body).Operand as MemberExpression;
            return memberExpression.Member.Name;
        }
        /// <summary>
        /// Compares each type from GetInterfaces, which includes inherited interfaces, by exact
        /// equality. A closed generic interface does not match its open definition.
        /// </summary>
        public static bool IsRealizeInterface(this Type typeObject, Type interfaceObject)
        {
            bool found = false;
               Type[] Ifaces = typeObject.GetInterfaces();
               foreach (Type t in Ifaces)
               {
            	if (t == interfaceObject)
            	{
            		found = true;
            		break;
            	}
               }
            return found;
        }
    }
}
namespace QUARATOR.Core.Extensions
{
    public static class LoadResources
    {
        /// <summary>
        /// Without an assembly argument, the default is the assembly of the method that called this
        /// one. The whole resource text is parsed as XML, and its root element is returned.
        /// </summary>
        public static XmlNode GetXmlFromResource(string resourceName, Assembly assembly = null, Encoding encoding = null)
        {

            if (assembly == null)
                assembly = Assembly.GetCallingAssembly();

            var doc = new XmlDocument();

            string resource = GetStringFromResource(assembly, resourceName, encoding);
            doc.LoadXml(resource);
            return doc.DocumentElement;
        }


        /// <summary>
        /// Uses the executing assembly, which is the one containing this class, not the caller's.
        /// </summary>
        public static string GetStringFromResource(string resourceName, Encoding encoding = null)
        {
            return GetStringFromResource(Assembly.GetExecutingAssembly(), resourceName, encoding);
        }


        /// <summary>
        /// Достает текст из embedded resource по его имени
        /// </summary>
        /// <param name="resourceName">может быть или полным например QUARATOR.Presentation.Common.LocalizeEditor.LocalizeEditor.xaml.cs
        /// или с любом окончанием например LocalizeEditor.LocalizeEditor.xaml</param>
        /// <returns>текст </returns>
        public static string GetStringFromResource(Assembly assembly, string resourceName, Encoding encoding = null)
        {
            StreamReader sr = null;

            string[] resourceNames = assembly.GetManifestResourceNames();
            string fullResourceName = null;

            StringBuilder sb1 = new StringBuilder();
            
            foreach (var rn in resourceNames)
            {
                sb1.AppendLine(rn);
                if (rn.EndsWith(resourceName, true, System.Globalization.CultureInfo.InvariantCulture))
                {
                    fullResourceName = rn;
                    break;
                }
            }

            if (fullResourceName == null)
                throw new Exception("В ресурсах длл " + assembly.GetName() + " не найдено " + resourceName + Environment.NewLine +" (ресурс должн  быть с флагом Embedded Resource)  доступные имена:" + Environment.NewLine+" "+sb1);

            sr = new StreamReader(assembly.GetManifestResourceStream(fullResourceName), encoding ?? Encoding.Default);

            return sr.ReadToEnd();

        }
    }
}
