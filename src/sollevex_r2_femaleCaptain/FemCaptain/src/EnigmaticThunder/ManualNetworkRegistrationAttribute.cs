/*
 * Declares an empty marker attribute with no data that can be applied only to classes.
 */
using System;

namespace EnigmaticThunder.Util
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ManualNetworkRegistrationAttribute : Attribute { }
}
