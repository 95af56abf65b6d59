namespace QUARATOR.OperationEngine.Resources {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Для добавления или удаления члена измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой VS-проект.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, используемый этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("QUARATOR.OperationEngine.Resources.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгой типизацией.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на DECLARE
        ///	P_N0001 PKG_GLOBAL.NUM_ARRAY;
        ///	V_ARR_ERROR PKG_ERROR.ERROR_ARRAY;
        ///	E_HOLE_IN_ARRAY EXCEPTION;
        ///	
        ///BEGIN
        ///	IF F > 0 THEN	
        ///		FOR I IN 1 .. F LOOP
        ///			BEGIN
        ///			    
        ///			    BEGIN
        ///                    SELECT N05AMID BULK COLLECT INTO P_N0001 FROM OPBOX WHERE N02DFID = :d AND N05ACCT = &quot;N05ACCT&quot; AND N05STAT = &quot;N05STAT&quot;;
        ///			    IF SQLCODE = - 06533 THEN
        ///    [остаток строки не показан].
        /// </summary>
        internal static string SQL_BULKCREATEDOCUMENTS {
            get {
                return ResourceManager.GetString("SQL_BULKCREATEDOCUMENTS", resourceCulture);
            }
        }
    }
}
