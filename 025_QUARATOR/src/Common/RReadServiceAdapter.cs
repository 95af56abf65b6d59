/*
 * Reads a dynamic property collection through the provider in a fixed order. It first gathers the
 * input parameters from the adapter's properties, then runs the base read, then writes output
 * parameters back, and finally assigns the ref-cursor results to the returned collection.
 */
using QUARATOR.Core;

namespace QUARATOR.Common
{
    //Сервисный класс обертка для чтения в коллекции. 
    public class RReadServiceAdapter : RBaseReadServiceAdapter
    {
        public RReadServiceAdapter ()
            : base()
        {
        }
        
        public RDynamicPropertyCollection Read(IRSaveProvider provider)
        {
            // Input parameters must be gathered before BaseRead, and outputs are only available to
            // copy back after it.
            this.GetAdapterPropertys(provider);            
            RDynamicPropertyCollection result = this.BaseRead(provider);            
            this.SetAdapterPropertys();       //Коллекция может ссылаться на класс, специфичными свойствами. Имеем проблему  вытащить куда-то  выходные параметры
            this.SetRefCursorPropertys(result);
            return result;
        }
    }
}
