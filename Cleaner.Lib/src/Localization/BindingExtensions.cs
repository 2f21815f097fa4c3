/*
 * Ties one property of an object to a value source: a lambda picks the property, the object and
 * property are paired in a BindingInfo, and the pair is handed to the shared binder from
 * ServiceLocator to store or drop.
 */
using System;
using Cleaner.Lib.Helper;

namespace Cleaner.Lib.Localization
{
    public static class BindingExtensions
    {
        public static void Bind<T>(this T obj, System.Linq.Expressions.Expression<Func<T, object>> property, Func<object> getValue)
        {
            var prop = Reflect<T>.GetProperty(property);

            var bindingInfo = new BindingInfo
                                  {
                                      Object = obj,
                                      Property = prop,
                                  };

            ServiceLocator.Binder.Bind(bindingInfo, getValue);
        }

        public static void Unbind<T>(this T obj, System.Linq.Expressions.Expression<Func<T, object>> property)
        {
            var prop = Reflect<T>.GetProperty(property);
            // A new BindingInfo is enough for removal, because BindingInfo equality compares the
            // object reference and the property name, not the instance.
            var bindingInfo = new BindingInfo
                                  {
                                      Object = obj,
                                      Property = prop,
                                  };
            ServiceLocator.Binder.Unbind(bindingInfo);
        }
    }
}
