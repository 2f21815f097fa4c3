/*
 * Binding contract that pairs each BindingInfo with a Func<object> value getter.
 */
using System;

namespace Cleaner.Lib.Localization
{
  public interface IBinder
  {
    void Bind(BindingInfo bindingInfo, Func<object> getValue);

    void Unbind(BindingInfo bindingInfo);

    bool SetValue(BindingInfo bindingInfo);
  }
}
