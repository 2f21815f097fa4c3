/*
 * Pairs an object with one of its properties so a binder can write a computed value into it and
 * find the pair again as a dictionary key.
 */
using System;
using System.Reflection;

namespace Cleaner.Lib.Localization
{
    public class BindingInfo
    {
        public object Object { get; set; }
        public PropertyInfo Property { get; set; }

        public void SetValue(Func<object> getValue)
        {
            Property.SetValue(Object, getValue.Invoke(), null);
        }

        public override int GetHashCode()
        {
            return Property.Name.GetHashCode() ^ Object.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }

            var bindingInfoObj = (BindingInfo)obj;
            // Object is compared with == on object type, which is reference equality, so two equal
            // but distinct instances count as different bindings.
            return bindingInfoObj.Object == Object && bindingInfoObj.Property.Name == Property.Name;
        }
    }
}
