/*
 * Extension methods that read and change, through reflection, the Browsable, ReadOnly and
 * DisplayName attribute values that TypeDescriptor reports for a named property of any object.
 * Each method gets the object's property descriptors, picks one by name, and reads or writes a
 * non-public instance field fetched from the attribute type with GetField. The setters first pass
 * the descriptor to MyOwnAttribute, which can swap a shared static attribute instance for a clone
 * held only by that descriptor, so the write does not reach the static instance. The getters read
 * the attribute in place and never clone.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Forms;

namespace RenveLix.Tools
{
    public static class ObjectProperty
    {
        /// <summary>
        /// 对具有指定属性的对象设置可见性
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="propertyName"></param>
        /// <param name="visible"></param>
        public static void MysetPropertyVisibility(this object obj, string propertyName, bool visible)
        {
            Type type = typeof(BrowsableAttribute);
            var properties = TypeDescriptor.GetProperties(obj);
            // PropertyDescriptorCollection's indexer gives null for a name it does not hold, so an
            // unknown propertyName throws NullReferenceException here before anything is changed.
            AttributeCollection attributeCollection = properties[propertyName].Attributes;
            var FieldInfo = type.GetField("", System.Reflection.BindingFlags.NonPublic |
                System.Reflection.BindingFlags.Instance);
            // The write goes to the instance MyOwnAttribute returns, not to
            // attributeCollection[type]. A shared static instance is therefore replaced by a clone
            // before its field is set.
            FieldInfo.SetValue(MyOwnAttribute(properties[propertyName], type), visible);
        }

        /// <summary>
        /// 根据指定的属性，检查改对象是否可见
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        public static bool MygetPropertyVisibility(this object obj, string propertyName)
        {
            Type type = typeof(BrowsableAttribute);
            var properties = TypeDescriptor.GetProperties(obj);
            AttributeCollection attributeCollection = properties[propertyName].Attributes;
            var FieldInfo = type.GetField("", System.Reflection.BindingFlags.NonPublic |
                System.Reflection.BindingFlags.Instance);
            // Reads whatever attribute instance the descriptor holds now, without cloning, so a
            // get never changes the descriptor.
            return (bool)FieldInfo.GetValue(attributeCollection[type]);
        }

        /// <summary>
        /// 为指定的对象设置是否只读
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="propertyName"></param>
        /// <param name="readOnly"></param>
        public static void MysetPropertyReadOnly(this object obj, string propertyName, bool readOnly)
        {
            Type type = typeof(ReadOnlyAttribute);
            var properties = TypeDescriptor.GetProperties(obj);
            AttributeCollection attributeCollection = properties[propertyName].Attributes;
            var FieldInfo = type.GetField("", System.Reflection.BindingFlags.NonPublic |
                System.Reflection.BindingFlags.Instance |System.Reflection.BindingFlags.CreateInstance);
            FieldInfo.SetValue(MyOwnAttribute(properties[propertyName], type), readOnly);
        }

        /// <summary>
        /// 根据指定的属性,检查对象是否是只读的
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        public static bool MygetPropertyReadOnly(this object obj, string propertyName)
        {
            Type type = typeof(ReadOnlyAttribute);
            var properties = TypeDescriptor.GetProperties(obj);
            AttributeCollection attributeCollection = properties[propertyName].Attributes;
            var FieldInfo = type.GetField("", System.Reflection.BindingFlags.NonPublic |
                System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.CreateInstance);
            return (bool)FieldInfo.GetValue(attributeCollection[type]);
        }
        /// <summary>
        /// 设置改对象的指定属性的显示名称
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="propertyName"></param>
        /// <param name="displayName"></param>
        public static void MysetPropertyDisplayName(this object obj, string propertyName, string displayName)
        {
            Type type = typeof(DisplayNameAttribute);
            var properties = TypeDescriptor.GetProperties(obj);
            AttributeCollection attributeCollection = properties[propertyName].Attributes;
            var FieldInfo = type.GetField("", System.Reflection.BindingFlags.NonPublic |
                System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.CreateInstance);
            FieldInfo.SetValue(MyOwnAttribute(properties[propertyName], type), displayName);
        }

        /// <summary>
        /// 根据指定的属性,获得改对象的指定属性的显示名称
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        public static string MygetPropertyDisplayName(this object obj, string propertyName)
        {
            Type type = typeof(DisplayNameAttribute);
            var properties = TypeDescriptor.GetProperties(obj);
            AttributeCollection attributeCollection = properties[propertyName].Attributes;
            var FieldInfo = type.GetField("", System.Reflection.BindingFlags.NonPublic |
                System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.CreateInstance);
            return (string)FieldInfo.GetValue(attributeCollection[type]);
        }

        /// <summary>
        /// Returns an instance of the given attribute type that can be changed for this descriptor
        /// alone. For example, if the property carries BrowsableAttribute.Yes, the loop finds the
        /// public static field Yes holding that same reference. The descriptor's attribute array
        /// then gets a clone in its place, and the clone is returned.
        /// </summary>
        private static Attribute MyOwnAttribute(PropertyDescriptor descriptor, Type type)
        {
            Attribute current = descriptor.Attributes[type];
            foreach (System.Reflection.FieldInfo shared in type.GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static))
            {
                // Only reference identity counts: an attribute equal in value but created
                // separately is not treated as shared and is returned without cloning.
                if (!ReferenceEquals(shared.GetValue(null), current))
                    continue;
                // AttributeArray is a non-public property of MemberDescriptor; writing a new array
                // back through it is how the clone enters the descriptor.
                var arrayProperty = typeof(MemberDescriptor).GetProperty("AttributeArray", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                var list = new System.Collections.Generic.List<Attribute>((Attribute[])arrayProperty.GetValue(descriptor, null));
                // Removes every attribute of this type, so after the Add below the array holds
                // exactly one of them, the clone.
                list.RemoveAll(a => type.IsInstanceOfType(a));
                // MemberwiseClone is protected, so it is invoked through reflection; the shallow
                // copy starts with the same field values as the shared instance.
                Attribute copy = (Attribute)typeof(object).GetMethod("MemberwiseClone", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(current, null);
                list.Add(copy);
                arrayProperty.SetValue(descriptor, list.ToArray(), null);
                return copy;
            }
            // No public static field held this instance, so the caller changes it in place.
            return current;
        }

    }
}
