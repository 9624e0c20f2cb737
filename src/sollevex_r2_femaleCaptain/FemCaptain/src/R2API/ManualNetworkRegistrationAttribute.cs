/*
 * Declares a memberless marker attribute; its AttributeUsage lets it be placed only on classes.
 */
using System;

namespace R2API.Utils
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ManualNetworkRegistrationAttribute : Attribute { }
}
