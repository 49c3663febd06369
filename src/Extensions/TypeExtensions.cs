/*
 * Reflection helpers that return a type's fields plus, when asked, the fields of its direct base
 * type whose names are not already present. Only one level of base type is added. The two
 * overloads differ only in passing binding flags through to both lookups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace eIDSigner.Shared.Extensions
{
    public static class TypeExtensions
    {
        public static FieldInfo[] GetFields(this Type type, bool includeBaseType)
        {
            var fields = new HashSet<FieldInfo>(type.GetFields());

            if (includeBaseType && type.BaseType != null)
            {
                // Matching is by name only, so a derived field hides any same-named base field
                // whatever its type.
                foreach (var bf in type.BaseType.GetFields().Where(bf => fields.All(f => f.Name != bf.Name)))
                {
                    fields.Add(bf);
                }
            }

            return fields.ToArray();
        }

        public static FieldInfo[] GetFields(this Type type, BindingFlags bindingFlags, bool includeBaseType)
        {
            var fields = new HashSet<FieldInfo>(type.GetFields(bindingFlags));

            if (includeBaseType && type.BaseType != null)
            {
                // The same binding flags filter the base type's fields, so a base field excluded
                // by those flags is not added.
                foreach (var bf in type.BaseType.GetFields(bindingFlags).Where(bf => fields.All(f => f.Name != bf.Name)))
                {
                    fields.Add(bf);
                }
            }

            return fields.ToArray();
        }
    }
}
