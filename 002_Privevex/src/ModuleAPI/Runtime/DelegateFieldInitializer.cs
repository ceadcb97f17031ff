/*
 * Fills the public fields of a type, chosen by its row number, with delegates bound to methods
 * whose tokens come from each field's own metadata token. The static constructor stores this
 * assembly's manifest module first, and every type and method lookup resolves through it.
 */
using System;
using System.Reflection;


namespace ModuleAPI.Runtime
{
    internal class DelegateFieldInitializer
    {
        // Methods
        internal static void InitializeDelegateFields(int typeRow)
        {
            Type type;
            FieldInfo field;
            MethodInfo method;
            FieldInfo[] fields;
            int index;
            // 0x2000000 is the TypeDef table prefix, so typeRow is a row number in that table.
            type = ManifestModule.ResolveType(0x2000000 + typeRow);
            fields = type.GetFields();
            for (index = 0; index < fields.Length; index++)
            {
                field = fields[index];
                // The method token is the field's full metadata token plus 0x6000000, so each
                // field determines which method it gets.
                method = (MethodInfo)ManifestModule.ResolveMethod(0x6000000 + field.MetadataToken);
                // The target is null, so every public field must be static, and the resolved type
                // itself serves as the delegate type.
                field.SetValue(null, Delegate.CreateDelegate(type, method));
            }
        }

        static DelegateFieldInitializer()
        {
            ManifestModule = typeof(DelegateFieldInitializer).Assembly.ManifestModule;
        }


        // Properties
        internal static Module ManifestModule { get; set; }


        // Nested Types
        internal delegate void ObjectCallback(object o);
    }
}
