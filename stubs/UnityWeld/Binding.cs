// Stand-in for UnityWeld's [Binding]: marks a view model and its members for data binding.
using System;

namespace UnityWeld.Binding
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Method)]
    public class BindingAttribute : Attribute { }
}
