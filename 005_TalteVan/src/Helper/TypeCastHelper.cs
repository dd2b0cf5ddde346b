/*
 * Turns an object array, such as one returned by a COM call, into a typed list. A null array gives
 * an empty list and null elements are skipped; any other element that is not a T makes the cast
 * throw.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace TalteVan.Helper
{
    internal sealed class TypeCastHelper
    {
        public TypeCastHelper()
        {
        }

        internal static List<T> CastObjectCollectionTo<T>(object[] objectCollection)
        {
            List<T> newCollection = new List<T>();

            if (objectCollection != null)
            {
                foreach (object obj in objectCollection)
                {
                    if (obj != null)
                    {
                        T newObj = (T)RuntimeHelpers.GetObjectValue(obj);
                        newCollection.Add(newObj);
                    }
                }
            }

            return newCollection;
        }

    }
}
