/*
 * Offers data field names as standard values for a DataBinding property. The names come from the
 * binding's owning collection owner, but only when that owner implements INameListSource.
 */
#pragma warning disable 1591

namespace App.Internal
{
	using System.ComponentModel;

    internal class DataMemberConverter : TypeConverter
    {
        // Return true to indicate that GetStandardValues should be called.
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        /// <summary>
        /// Any other case yields an empty array, never null: an object that is not a DataBinding, a
        /// missing owner collection or owner, or an owner that is not a name source.
        /// </summary>
        internal static string[] GetDataFieldNames(object obj)
        {
            if (obj is VELTELIX.Web.DataBinding)
            {
                VELTELIX.Web.DataBinding db = (VELTELIX.Web.DataBinding)obj;
                if (db.ownerCollection != null)
                {
                    if (db.ownerCollection.owner != null)
                    {
                        object owner = db.ownerCollection.owner;
                        INameListSource source = owner as INameListSource;
                        if (source != null)
                        {
                            return source.GetNames();
                        }
                    }
                }
            }

            return new string[0];
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            // A null context passes a null instance, which gives an empty list.
            return new StandardValuesCollection(
                GetDataFieldNames(context == null ? null : context.Instance));
        }
    }
}
