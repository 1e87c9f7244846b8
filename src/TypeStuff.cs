using System;
using System.ComponentModel;

namespace RenreVex
{
    public class TypeStuff
    {
        /// <summary>
        /// Hands the text of each named property of obj to the handler. A name without a
        /// descriptor, a property with no value and a property whose read throws are skipped.
        /// </summary>
        public static void EnumProps(object obj, IPropHandler<string> handler, PropertyDescriptorCollection prop_descs, params string[] names)
        {
            foreach (string name in names)
            {
                PropertyDescriptor prop = prop_descs.Find(name, false);
                if (null == prop)
                    continue;

                object val;
                try
                {
                    val = prop.GetValue(obj);
                }
                catch (Exception e)
                {
                    Utils.TraceError(e);
                    continue;
                }
                if (null == val)
                    continue;

                handler.Do(prop, val.ToString());
            }
        }
    }
}
