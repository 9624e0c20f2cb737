// Stand-in for MonoMod.RuntimeDetour: no IL is patched. The methods hooked are the other stand-ins' own,
// which run their body through Hook.Chain, so a hook applied to one of them runs in its place.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace MonoMod.RuntimeDetour
{
    public class Hook
    {
        private static readonly List<Hook> applied = new List<Hook>();
        private readonly MethodBase from;
        private readonly MethodInfo to;

        /// <summary>
        /// Here a new Hook does nothing until Apply; MonoMod's applies when constructed.
        /// </summary>
        public Hook(MethodBase from, MethodInfo to)
        {
            this.from = from;
            this.to = to;
        }

        public void Apply()
        {
            applied.Add(this);
        }

        public void Undo()
        {
            applied.Remove(this);
        }

        // The original wrapped in the hooks applied to from, the last applied outermost; each hook's
        // method takes the delegate it wraps first, then the call's own instance and arguments
        internal static T Chain<T>(MethodBase from, T original) where T : Delegate
        {
            Delegate call = original;
            foreach (Hook hook in applied.Where(hook => hook.from == from).ToList())
            {
                call = hook.to.CreateDelegate(typeof(T), call);
            }
            return (T)call;
        }
    }
}
